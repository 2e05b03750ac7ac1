/*
 * Code-behind for an options window that only loads its XAML layout.
 */
using System.Windows;

namespace Honbaco {
    public partial class OptionWindow : Window {
        public OptionWindow() {
            InitializeComponent();
        }
    }
}
