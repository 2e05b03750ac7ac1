/*
 * Dialog for editing four integer display settings. The caller sets the public fields, the Loaded
 * handler copies them into the controls, and the OK handler copies them back and sets
 * DialogResult, so the caller reads the fields only after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;

namespace Honbaco
{
    /// <summary>
    /// BookSetting.xaml の相互作用ロジック
    /// </summary>
    public partial class BookSetting : Window
    {
        public int view_mode;
        public int view_mode2;
        public int bgColor;
        public int topPageSingle;

        public BookSetting()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Only 0 and 1 select a radio button here; any other value checks neither in code.
            if (view_mode == 0) radio1.IsChecked = true;
            if (view_mode == 1) radio2.IsChecked = true;

            if (view_mode2 == 0) radio3.IsChecked = true;
            if (view_mode2 == 1) radio4.IsChecked = true;

            // bgColor is used directly as the list index; -1 clears the selection.
            comboBox1.SelectedIndex = bgColor;

            if (topPageSingle == 1) checkBox.IsChecked = true;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // Each field is reset to 0 first, so an unchecked control maps to 0; IsChecked is
            // nullable, and == true treats null as unchecked.
            view_mode = 0;
            if (radio2.IsChecked == true) view_mode = 1;

            view_mode2 = 0;
            if (radio4.IsChecked == true) view_mode2 = 1;

            // SelectedIndex is -1 when nothing is selected, and that is stored as is.
            bgColor = comboBox1.SelectedIndex;

            topPageSingle = 0;
            if (checkBox.IsChecked == true) topPageSingle = 1;

            DialogResult = true;
        }
    }
}
