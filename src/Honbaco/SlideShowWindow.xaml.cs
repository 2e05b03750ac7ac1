/*
 * Dialog for a slide show interval and loop flag: public fields fill the slider and checkbox on
 * load, and the button click writes them back and sets DialogResult true.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Honbaco
{
    /// <summary>
    /// SlideShowWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SlideShowWindow : Window
    {
        public double interval_timer ;
        /// <summary>
        /// Any nonzero value checks the box on load; the button stores only 0 or 1.
        /// </summary>
        public int    loop ;

        public SlideShowWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // set value from parent window
            slider1.Value = interval_timer;
            checkBox.IsChecked = loop != 0;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // save to parent window
            interval_timer = slider1.Value;
            loop = 0;
            // IsChecked is a nullable bool, so a null (indeterminate) state counts as unchecked
            // here.
            if (checkBox.IsChecked == true)
            {
                loop = 1;
            }
            this.DialogResult = true;
        }
    }
}
