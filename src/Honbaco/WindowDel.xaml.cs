/*
 * Confirmation dialog; only its OK button gives a true result.
 */
using System.Windows;

namespace Honbaco
{
    /// <summary>
    /// WindowDel.xaml の相互作用ロジック
    /// </summary>
    public partial class WindowDel : Window
    {
        public WindowDel()
        {
            InitializeComponent();
        }

        //[OK]ボタンが押された時の処理
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
