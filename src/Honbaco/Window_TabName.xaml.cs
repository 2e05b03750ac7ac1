/*
 * Dialog for renaming eight tabs stored in the main window's setting file under section "設定", keys
 * tab1 to tab8. The caller must set mainWindow before showing the dialog, because loading reads
 * through it. OK writes all eight names back and closes with DialogResult true; closing any other
 * way writes nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Reflection; // Assembly
using System.Diagnostics; //Process

namespace Honbaco
{
    /// <summary>
    /// Window_TabName.xaml の相互作用ロジック
    /// </summary>
    public partial class Window_TabName : Window
    {
        /// <summary>
        /// Must be assigned before the dialog loads, or both handlers fail on a null reference.
        /// </summary>
        public MainWindow mainWindow;

        public Window_TabName()
        {
            InitializeComponent();

        }


        /// <summary>
        /// Runs on a button's Loaded event, so the boxes are filled when that button loads; a
        /// missing key falls back to a placeholder, e.g. tab3 shows "- 3 -".
        /// </summary>
        private void Button_Loaded(object sender, RoutedEventArgs e)
        {
            Tab1.Text = mainWindow.SettingFile.ReadString("設定", "tab1", "- 1 -");
            Tab2.Text = mainWindow.SettingFile.ReadString("設定", "tab2", "- 2 -");
            Tab3.Text = mainWindow.SettingFile.ReadString("設定", "tab3", "- 3 -");
            Tab4.Text = mainWindow.SettingFile.ReadString("設定", "tab4", "- 4 -");
            Tab5.Text = mainWindow.SettingFile.ReadString("設定", "tab5", "- 5 -");
            Tab6.Text = mainWindow.SettingFile.ReadString("設定", "tab6", "- 6 -");
            Tab7.Text = mainWindow.SettingFile.ReadString("設定", "tab7", "- 7 -");
            Tab8.Text = mainWindow.SettingFile.ReadString("設定", "tab8", "- 8 -");
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {

            // All eight keys are written even if unchanged, and an empty box is stored as an empty
            // string.
            mainWindow.SettingFile.WriteString("設定", "tab1", Tab1.Text);
            mainWindow.SettingFile.WriteString("設定", "tab2", Tab2.Text);
            mainWindow.SettingFile.WriteString("設定", "tab3", Tab3.Text);
            mainWindow.SettingFile.WriteString("設定", "tab4", Tab4.Text);
            mainWindow.SettingFile.WriteString("設定", "tab5", Tab5.Text);
            mainWindow.SettingFile.WriteString("設定", "tab6", Tab6.Text);
            mainWindow.SettingFile.WriteString("設定", "tab7", Tab7.Text);
            mainWindow.SettingFile.WriteString("設定", "tab8", Tab8.Text);
            // Setting DialogResult closes the dialog and makes ShowDialog return true.
            DialogResult = true;
        }
    }
}
