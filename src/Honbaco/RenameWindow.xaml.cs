/*
 * Dialog that renames one entry of uc1.dirDataCol. It shows the current title, checks the new one,
 * renames the entry's image list file and returns true. The caller must set uc1 and nSel before
 * showing the dialog, because Window_Loaded reads them at once; after a true result, title holds
 * the new name.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace Honbaco {
    public partial class RenameWindow : Window {
        /// <summary>
        /// Index of the entry being renamed in uc1.dirDataCol.
        /// </summary>
        public int nSel;
        public UserControl1 uc1;
        public string title;
        public RenameWindow() {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e) {
            var data = uc1.dirDataCol[nSel];
            textBox.Text = data.title;
            textBox.Focus();
        }

        private void Button_Click(object sender, RoutedEventArgs e) {
            string t = textBox.Text;
            if (t == "") {
                MessageBox.Show("データを入力してください", "Rename", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // The entry being renamed is skipped, so keeping its own current title is not reported
            // as a duplicate.
            for (int i = 0; i < uc1.dirDataCol.Count; i++) {
                var entry = uc1.dirDataCol[i];
                if (i != nSel && entry.title == t) {
                    MessageBox.Show("登録済みデータです", "Rename", MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
            }
            // Renames the image list file to match the new title and writes the changed entry back
            // into the collection. On a failure the entry stays as it was and the dialog stays
            // open.
            try {
                var data = uc1.dirDataCol[nSel];
                string oldName = data.imageListName;
                string newName = uc1.getImageFileName(t);
                File.Move(oldName, newName);
                data.title = t;
                data.imageListName = newName;
                uc1.dirDataCol[nSel] = data;
                this.title = t;
            }catch (System.Exception e1) {
                MessageBox.Show("リネームエラー" + e1.Message, "Rename", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DialogResult = true;
        }
    }
}
