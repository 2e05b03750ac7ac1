/*
 * Lets code click a WPF Button as a user would, by invoking it through its automation peer; a null
 * button throws ArgumentNullException.
 */
using System;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;

public static class ButtonExtensions {
    public static void PerformClick(this Button button) {
        if (button == null) {
            throw new ArgumentNullException("button");
        }

        ((IInvokeProvider)new ButtonAutomationPeer(button)).Invoke();
    }
}
