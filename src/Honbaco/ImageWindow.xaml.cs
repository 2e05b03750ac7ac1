using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using SharpCompress.Archives;
using Windows.Data.Pdf;
using Windows.Storage;
using Windows.Storage.Streams;

namespace Honbaco
{
    /// <summary>
    /// ImageWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ImageWindow : Window
    {
        public MainWindow mainWindow;
        /// <summary>
        /// 0 = folder, 1 = archive, 2 = PDF, as in UserControl1.DirectoryData.
        /// </summary>
        public int attributes;
        /// <summary>
        /// Each entry is a file path, "archive|entryKey" for an image in an archive, or
        /// "pdf|pageNumber" (1-based, zero-padded) for a PDF page.
        /// </summary>
        public List<string> imgAllList;
        /// <summary>
        /// The entry to open at. On close it is the entry of the page shown, the first page of a
        /// spread.
        /// </summary>
        public string currentImage;
        public string baseFolder;
        /// <summary>
        /// view_mode: 0 one page, 1 spread. view_mode2: 0 right-bound, where the earlier page of a
        /// spread is on the right and the left arrow turns forward, 1 left-bound. topPageSingle: 1
        /// shows the first page alone in a spread. bgColor: 0 black, 1 white, 2 grey.
        /// </summary>
        public int view_mode;
        public int view_mode2;
        public int topPageSingle;
        public int bgColor;
        /// <summary>
        /// 1.0 fits the pages to the window.
        /// </summary>
        public double Zoom;
        /// <summary>
        /// スライドショーの間隔(秒)とループ(0 または 1)
        /// </summary>
        public double interval;
        public int loop;
        /// <summary>
        /// 1 when imgAllList was changed here, so the caller saves it.
        /// </summary>
        public int update;
        /// <summary>
        /// 1 when the user quits the program from the viewer.
        /// </summary>
        public int finish;
        // 表示中のページ(見開きなら先頭ページ)
        private int currentIndex;
        private DispatcherTimer timer = new DispatcherTimer();
        // 最後に開いたPDF
        private string pdfName;
        private PdfDocument pdfDocument;

        public ImageWindow()
        {
            InitializeComponent();
            timer.Tick += timer_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Not found gives -1, and the first page is shown.
            currentIndex = Math.Max(0, imgAllList.IndexOf(currentImage));
            ShowPage();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            timer.Stop();
            if (imgAllList.Count > 0)
            {
                currentImage = imgAllList[currentIndex];
            }
        }

        #region ページ表示
        /// <summary>
        /// Moves n back to the first page of its spread. Pages pair as (0,1), (2,3)..., or as (0),
        /// (1,2), (3,4)... when the first page stands alone.
        /// </summary>
        private int spreadTop(int n)
        {
            if (view_mode != 1) return n;
            if (topPageSingle == 1)
            {
                if (n == 0) return 0;
                return n - (n - 1) % 2;
            }
            return n - n % 2;
        }

        // 表示中のページ数
        private int pagesShown()
        {
            if (view_mode != 1) return 1;
            if (topPageSingle == 1 && currentIndex == 0) return 1;
            return Math.Min(2, imgAllList.Count - currentIndex);
        }

        private async void ShowPage()
        {
            Brush[] colors = { Brushes.Black, Brushes.White, Brushes.Gray };
            scrollViewer.Background = (bgColor >= 0 && bgColor < colors.Length) ? colors[bgColor] : Brushes.Black;
            resizeView();
            if (imgAllList.Count == 0)
            {
                imageLeft.Source = null;
                imageRight.Source = null;
                return;
            }
            currentIndex = spreadTop(Math.Min(currentIndex, imgAllList.Count - 1));
            int n = currentIndex;
            Title = "本箱 - " + imgAllList[n] + "  (" + (n + 1) + " / " + imgAllList.Count + ")";
            BitmapSource first = await LoadImage(imgAllList[n]);
            BitmapSource second = null;
            if (pagesShown() == 2)
            {
                second = await LoadImage(imgAllList[n + 1]);
            }
            // A later page turn has already drawn its own page.
            if (n != currentIndex)
            {
                return;
            }
            // 右綴じは若いページが右
            if (second != null && view_mode2 == 0)
            {
                imageLeft.Source = second;
                imageRight.Source = first;
            }
            else
            {
                imageLeft.Source = first;
                imageRight.Source = second;
            }
        }

        /// <summary>
        /// The view box is the window's size times Zoom, and the pages are fitted into it.
        /// </summary>
        private void resizeView()
        {
            viewbox.Width = scrollViewer.ActualWidth * Zoom;
            viewbox.Height = scrollViewer.ActualHeight * Zoom;
        }

        private void scrollViewer_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            resizeView();
        }

        /// <summary>
        /// Returns null when the file, the archive entry or the PDF page cannot be read, and the
        /// page shows empty.
        /// </summary>
        private async Task<BitmapSource> LoadImage(string name)
        {
            try
            {
                string[] a = name.Split(new char[] { '|' }, 2);
                if (a.Length == 1)
                {
                    return loadBitmap(new MemoryStream(File.ReadAllBytes(name)));
                }
                if (Path.GetExtension(a[0]).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    if (pdfName != a[0])
                    {
                        StorageFile storageFile = await StorageFile.GetFileFromPathAsync(a[0]);
                        pdfDocument = await PdfDocument.LoadFromFileAsync(storageFile);
                        pdfName = a[0];
                    }
                    PdfPage pdfPage = pdfDocument.GetPage(uint.Parse(a[1]) - 1);
                    InMemoryRandomAccessStream stream = new InMemoryRandomAccessStream();
                    await pdfPage.RenderToStreamAsync(stream);
                    return loadBitmap(stream);
                }
                // 圧縮ファイルの中は ZipLink と同じ文字コードで名前を読む
                var options = new SharpCompress.Readers.ReaderOptions();
                var encoding2 = Encoding.Default;
                options.ArchiveEncoding = new SharpCompress.Common.ArchiveEncoding();
                options.ArchiveEncoding.CustomDecoder = (data, x, y) => encoding2.GetString(data);
                using (var archive = ArchiveFactory.Open(a[0], options))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (entry.Key != a[1]) continue;
                        MemoryStream ms = new MemoryStream();
                        entry.WriteTo(ms);
                        ms.Position = 0;
                        return loadBitmap(ms);
                    }
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Reads the whole image at once, so no file stays open or locked.
        /// </summary>
        private BitmapSource loadBitmap(Stream stream)
        {
            BitmapImage bitmap = new BitmapImage();
            bitmap.BeginInit();
            bitmap.CacheOption = BitmapCacheOption.OnLoad;
            bitmap.StreamSource = stream;
            bitmap.EndInit();
            bitmap.Freeze();
            stream.Dispose();
            return bitmap;
        }
        #endregion

        #region ページめくり
        // 次のページ(見開きなら次の見開き)。最後で止まる
        private bool NextPage()
        {
            int n = currentIndex + pagesShown();
            if (n >= imgAllList.Count)
            {
                return false;
            }
            currentIndex = n;
            ShowPage();
            return true;
        }

        // 前のページ。先頭で止まる
        private void PrevPage()
        {
            if (currentIndex == 0)
            {
                return;
            }
            currentIndex = spreadTop(currentIndex - 1);
            ShowPage();
        }

        private void buttonLeft_Click(object sender, RoutedEventArgs e)
        {
            if (view_mode2 == 0) NextPage(); else PrevPage();
        }

        private void buttonRight_Click(object sender, RoutedEventArgs e)
        {
            if (view_mode2 == 0) PrevPage(); else NextPage();
        }

        /// <summary>
        /// The arrow keys press the buttons, so a key and a click take one path.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Left:
                    buttonLeft.PerformClick();
                    break;
                case Key.Right:
                    buttonRight.PerformClick();
                    break;
                case Key.Escape:
                    Close();
                    break;
                case Key.Delete:
                    DeletePage();
                    break;
                default:
                    return;
            }
            e.Handled = true;
        }
        #endregion

        #region DELキー、ゴミ箱へ
        /// <summary>
        /// Only a plain file goes to the recycle bin; an entry inside an archive or a PDF stays.
        /// The entry leaves the list only when the file is gone afterwards.
        /// </summary>
        private void DeletePage()
        {
            if (imgAllList.Count == 0) return;
            string name = imgAllList[currentIndex];
            if (name.IndexOf('|') >= 0) return;
            UserControl1.ごみ箱(name);
            if (File.Exists(name)) return;
            imgAllList.RemoveAt(currentIndex);
            update = 1;
            ShowPage();
        }
        #endregion

        #region メニュー
        private void MenuItem_Click_PageSelect(object sender, RoutedEventArgs e)
        {
            if (imgAllList.Count == 0) return;
            PageSelect pageSelect = new PageSelect();
            pageSelect.Owner = this;
            pageSelect.attributes = attributes;
            pageSelect.imgAllList = imgAllList;
            pageSelect.currentImage = imgAllList[currentIndex];
            pageSelect.baseFolder = baseFolder;
            if (pageSelect.ShowDialog() == true)
            {
                currentIndex = Math.Max(0, imgAllList.IndexOf(pageSelect.currentImage));
                ShowPage();
            }
        }

        private void MenuItem_Click_BookSetting(object sender, RoutedEventArgs e)
        {
            BookSetting bookSetting = new BookSetting();
            bookSetting.Owner = this;
            bookSetting.view_mode = view_mode;
            bookSetting.view_mode2 = view_mode2;
            bookSetting.bgColor = bgColor;
            bookSetting.topPageSingle = topPageSingle;
            if (bookSetting.ShowDialog() == true)
            {
                view_mode = bookSetting.view_mode;
                view_mode2 = bookSetting.view_mode2;
                bgColor = bookSetting.bgColor;
                topPageSingle = bookSetting.topPageSingle;
                ShowPage();
            }
        }

        /// <summary>
        /// The slideshow stops while the dialog is open and starts again only when it returns
        /// true.
        /// </summary>
        private void MenuItem_Click_SlideShow(object sender, RoutedEventArgs e)
        {
            timer.Stop();
            SlideShowWindow slideShow = new SlideShowWindow();
            slideShow.Owner = this;
            slideShow.interval_timer = interval;
            slideShow.loop = loop;
            if (slideShow.ShowDialog() == true)
            {
                interval = slideShow.interval_timer;
                loop = slideShow.loop;
                timer.Interval = TimeSpan.FromSeconds(interval);
                timer.Start();
            }
        }

        // 最後のページの次は、ループなら先頭へ戻り、そうでなければ止まる
        private void timer_Tick(object sender, EventArgs e)
        {
            if (NextPage())
            {
                return;
            }
            if (loop == 1)
            {
                currentIndex = 0;
                ShowPage();
            }
            else
            {
                timer.Stop();
            }
        }

        private void MenuItem_Click_ZoomIn(object sender, RoutedEventArgs e)
        {
            Zoom = Math.Round(Zoom + 0.1, 1);
            resizeView();
        }

        private void MenuItem_Click_ZoomOut(object sender, RoutedEventArgs e)
        {
            if (Zoom > 0.1)
            {
                Zoom = Math.Round(Zoom - 0.1, 1);
                resizeView();
            }
        }

        private void MenuItem_Click_Finish(object sender, RoutedEventArgs e)
        {
            finish = 1;
            Close();
        }
        #endregion
    }
}
