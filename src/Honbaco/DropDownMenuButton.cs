/*
 * A toggle button that opens a context menu below itself when clicked and looks pressed while that
 * menu is open.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Honbaco {
    public sealed class DropDownMenuButton : ToggleButton {

        public DropDownMenuButton() {
            // IsChecked follows the menu's IsOpen through this binding, so the button also pops up
            // when the menu is closed by a click elsewhere.
            var binding = new Binding("DropDownContextMenu.IsOpen") { Source = this };
            this.SetBinding(IsCheckedProperty, binding);
        }

        public static readonly DependencyProperty DropDownContextMenuProperty =
            DependencyProperty.Register("DropDownContextMenu", typeof(ContextMenu), typeof(DropDownMenuButton), new UIPropertyMetadata(null));

        public ContextMenu DropDownContextMenu {
            get { return this.GetValue(DropDownContextMenuProperty) as ContextMenu; }
            set { this.SetValue(DropDownContextMenuProperty, value); }
        }

        /// <summary>
        /// Replaces the toggle's own click handling: with no menu set a click does nothing, and
        /// otherwise it opens or closes the menu.
        /// </summary>
        protected override void OnClick() {
            if (DropDownContextMenu == null) { return; }

            DropDownContextMenu.PlacementTarget = this;
            DropDownContextMenu.Placement = PlacementMode.Bottom;

            DropDownContextMenu.IsOpen = !DropDownContextMenu.IsOpen;
        }
    }
}
