/*
 * About dialog: fills labels from the running assembly file's version resource and shows that
 * file's creation date. OK closes the dialog, and the hyperlink opens its address outside the
 * window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection; // Assembly
using System.Diagnostics; //Process

namespace Honbaco
{
    /// <summary>
    /// VersionWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class VersionWindow : Window
    {
        public VersionWindow()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            Label_Product.Content = ver.ProductName;
            // A ProductVersion of "1.2.0" is shown as "Ver.1.2.0".
            Label_Version.Content = "Ver." + ver.ProductVersion;
            Label_Copyright.Content = ver.LegalCopyright;
            System.IO.FileInfo fi = new System.IO.FileInfo(Assembly.GetExecutingAssembly().Location);
            // This is the file's creation time on disk, not a build time stored in the assembly.
            DateTime dt = fi.CreationTime;
            // The fixed en-US culture makes "/" print as a literal slash whatever the user's
            // locale.
            Label_Date.Content = dt.ToString("yyyy/MM/dd", System.Globalization.CultureInfo.CreateSpecificCulture("en-US"));
        }

        //[OK]ボタンが押された時の処理
        private void button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        //hyperlink が押された時の処理
        private void hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The URL goes to the system's default handler; Handled stops the Hyperlink from also
            // navigating inside the window.
            Process.Start(e.Uri.AbsoluteUri);
            e.Handled = true;
        }
    }
}
