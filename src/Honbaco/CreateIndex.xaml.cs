/*
 * Builds the ordered list of image sources under topDir for a dialog. The scan starts when the
 * window loads, walks the folders on a background thread, and closes the dialog with a result when
 * it is done. Each entry in imgAllList is one of three things: a plain image path, an archive path
 * joined by "|" to an image entry inside it, or a PDF path joined by "|" to a zero-padded page
 * number. The cancel field is shared by the button handler on the UI thread and the walker, which
 * checks it between items and stops early. The current folder and the progress are pushed to the
 * UI through Dispatcher.Invoke.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Windows.Data.Pdf;
using Windows.Storage;

namespace Honbaco {
    public partial class CreateIndex : Window {
        /// <summary>
        /// Created empty when the window loads. Entries are appended in walk order: for each
        /// folder, its sub-folders, archives and PDFs come first, then its loose images.
        /// </summary>
        public List<string> imgAllList;
        /// <summary>
        /// Root folder to scan; it must be set before the window is shown, because Window_Loaded
        /// starts the scan at once.
        /// </summary>
        public string topDir = "";
        /// <summary>
        /// Set nonzero by the cancel button and never reset, so after a cancel the dialog ends with
        /// false.
        /// </summary>
        public int cancel;
        /// <summary>
        /// Handshake between the walker thread and the PDF loader; a new one is made for each PDF.
        /// </summary>
        private Semaphore semaphore;
        public CreateIndex() {
            InitializeComponent();
        }

        /// <summary>
        /// ScanAsync returns at its first await, so the window stays responsive while the walk
        /// runs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e) {
            imgAllList = new List<string>();
            ScanAsync();
        }
        /// <summary>
        /// The directory walk runs off the UI thread. With a folder that cannot be read or no images
        /// found, the dialog returns false, and it returns true only when the scan was not
        /// cancelled.
        /// </summary>
        public async void ScanAsync() {

            this.textBlock.Text = "実行中";
            try {
                await System.Threading.Tasks.Task.Run(() => {
                    getData(this.topDir);
                });
            } catch (Exception e1) {
                MessageBox.Show("フォルダエラー" + e1.Message, "追加", MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
                return;
            }
            this.textBlock.Text = "完了";
            if (imgAllList.Count == 0) {
                MessageBox.Show("画像ファイルが見つかりません", "追加", MessageBoxButton.OK, MessageBoxImage.Error);
                DialogResult = false;
                return;
            }
            DialogResult = (cancel == 0);
        }

        /// <summary>
        /// Recursive walk of one folder. Sub-folders, archives and PDFs are gathered, sorted
        /// together in natural order and handled first. Then every file in the folder is sorted and
        /// tested by extension, and the images are appended. For a folder holding sub-folder "2",
        /// "10.zip" and "a.jpg", the order is the contents of 2, then the images in 10.zip, then
        /// a.jpg.
        /// </summary>
        private void getData(string dir) {
            this.Dispatcher.Invoke(new Action(() => {
                this.textBlock.Text = dir;
            }));

            List<string> fileList1 = new List<string>(Directory.GetDirectories(dir, "*"));
            string[] files1 = Directory.GetFiles(dir, "*.zip");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.rar");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.7z");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.gz");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.tar");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.cbz");
            fileList1.AddRange(files1);
            files1 = Directory.GetFiles(dir, "*.pdf");
            fileList1.AddRange(files1);
            if (fileList1.Count > 0) {
                fileList1.Sort(DirCmp.StrCmpLogicalW);
                for (int i = 0; i < fileList1.Count; i++) {
                    if (cancel != 0) { return; }
                    // PDF is tested before checkCompressFile because that helper does not match
                    // .pdf; anything that is neither a PDF nor an archive here came from
                    // GetDirectories, so it is recursed into.
                    if (Path.GetExtension(fileList1[i]).Equals(".pdf", StringComparison.OrdinalIgnoreCase)) {
                        // The thread blocks until getPdfDataAsync releases, so the pages are added
                        // in order. It releases on every path, also on an error or a cancel.
                        semaphore = new Semaphore(0, 1);
                        getPdfDataAsync(fileList1[i]);
                        semaphore.WaitOne();
                    } else if (MyClass.checkCompressFile(fileList1[i]) == 1){
                        getZipData(fileList1[i]);
                    } else {
                        getData(fileList1[i]);
                    }
                }
            }

            // This second pass lists all files again, including the archives and PDFs handled
            // above; checkImageFile rejects those, so they are not added twice.
            files1 = Directory.GetFiles(dir, "*");
            if (null == files1) {
                return;
            }
            if (files1.Length == 0) {
                return;
            }
            this.Dispatcher.Invoke(new Action(() => {
                this.progressBar.Maximum = files1.Length;
            }));
            List<string> fileList2 = new List<string>(files1);
            fileList2.Sort(DirCmp.StrCmpLogicalW);
            double i2 = 0;
            //毎回画像のサムネイルに必要かを調べるとかなり時間がかかる ファイル数100以上は表示ステップを100に
            int nStep = (files1.Length / 100);
            // Below 100 files the division gives 0, and a step of 0 would never match the test
            // below, so the step is 1. With 250 files the step is 2, and the bar updates at 0, 2,
            // 4 and so on.
            if (files1.Length < 100) nStep = 1;

            foreach (string filename in fileList2) {
                if (cancel != 0) { return; }
                if(i2 % nStep == 0) {
                    this.Dispatcher.Invoke(new Action(() => {
                       this.progressBar.Value = i2;
                    }));
                }
                i2++;
                if (MyClass.checkImageFile(filename) != 0) {
                    imgAllList.Add(filename);
                }
            }
        }

        /// <summary>
        /// Lists the image entries of one archive without extracting them, sorts them naturally and
        /// appends them as "archive|entry". An archive that cannot be opened or read shows an error
        /// and is skipped, and the walk goes on.
        /// </summary>
        private void getZipData(string filename) {
            if (cancel != 0) {
                return;
            }
            List<string> fileList2 = new List<string>();
            try {
                var option = new SharpCompress.Readers.ReaderOptions();
                Encoding enc = System.Text.Encoding.Default;
                option.ArchiveEncoding = new SharpCompress.Common.ArchiveEncoding();
                // Entry names are decoded by passing the whole name byte array to
                // Encoding.Default; the offset and count arguments are not used.
                option.ArchiveEncoding.CustomDecoder = (data, x, y) => enc.GetString(data);
                using (var archive = SharpCompress.Archives.ArchiveFactory.Open(filename, option)) {
                    foreach (var entry in archive.Entries) {
                        if (!entry.IsDirectory) {
                            if (MyClass.checkImageFile(entry.Key) != 0) {
                                fileList2.Add(filename + "|" + entry.Key);
                            }
                        }
                    }
                }

                if (fileList2.Count > 0) {
                    fileList2.Sort(DirCmp.StrCmpLogicalW);
                    imgAllList.AddRange(fileList2);
                }
            } catch (Exception e1) {
                MessageBox.Show("圧縮ファイルエラー" + e1.Message, "追加", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // This checks the whole shared list, not only this archive, so the warning appears
            // only while nothing at all has been found yet.
            if (imgAllList.Count == 0) {
                MessageBox.Show("画像ファイルが見つかりません", "追加", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        /// <summary>
        /// Adds one "pdf|page" entry per page and reads only the page count, not the page images.
        /// Numbers are padded to the width of the page count: 150 pages give "001" to "150", 12
        /// pages give "01" to "12", and 5 pages give "01" to "05".
        /// </summary>
        private async void getPdfDataAsync(string filename) {
            try {
                if (cancel != 0) { return; }

                StorageFile storageFile = await StorageFile.GetFileFromPathAsync(filename);
                PdfDocument pdfDoc = await PdfDocument.LoadFromFileAsync(storageFile);


                int pageCount = (int)pdfDoc.PageCount;
                for (int i = 0; i < pageCount; i++) {
                    string i2;
                    if (pageCount < 100) {
                        i2 = string.Format("{0:00}", i + 1);
                    } else if (pageCount < 1000) {
                        i2 = string.Format("{0:000}", i + 1);
                    } else {
                        i2 = string.Format("{0:0000}", i + 1);
                    }
                    imgAllList.Add(filename + "|" + i2);
                }
            } catch (Exception e1) {
                MessageBox.Show("PDFエラー" + e1.Message, "追加", MessageBoxButton.OK, MessageBoxImage.Error);
            } finally {
                semaphore.Release(1);
            }
        }
        /// <summary>
        /// Only raises the flag; the walker stops at its next check, and ScanAsync then closes the
        /// dialog with false.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e) {
            cancel = 1;
        }
    }
}
