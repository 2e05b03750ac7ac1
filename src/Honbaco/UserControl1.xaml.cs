/*
 * Keeps one tab of a book shelf. Each book is a folder, an archive or a PDF, and its record is
 * stored in title.csv under the user's Documents folder in honbaco\<tab>. Each book's page list is
 * kept in its own text file. loadData reads the records into dirDataCol, and createListData copies
 * them into listData, the sorted list bound to listView. Edits change dirDataCol first, then
 * rebuild listData, rebind the view and call SaveDataFile. Dropped items reach folderLink, ZipLink
 * or pdfLink, which fill the shared imgAllList and hand it to AddRec. A double-click opens
 * ImageWindow with that list and the parsed property string, then stores the viewer's state back
 * in the record.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Media.TextFormatting;
using SharpCompress.Archives;
using System.Windows.Automation.Peers;
using Windows.Data.Pdf;
using Windows.Storage;

namespace Honbaco
{
    /// <summary>
    /// UserControl1.xaml の相互作用ロジック
    /// </summary>
    public partial class UserControl1 : UserControl
    {

        /// <summary>
        /// Owner of every dialog this control opens; it is closed when the viewer reports finish ==
        /// 1.
        /// </summary>
        public MainWindow mainWindow;
        /// <summary>
        /// Selects the honbaco\&lt;tabNo&gt; folder that holds this tab's title.csv and its
        /// page-list files.
        /// </summary>
        public int tabNo;
        /// <summary>
        /// Master records in file order. Indices returned by searchTitle refer to this collection,
        /// not to rows of listView.
        /// </summary>
        public ObservableCollection<DirectoryData> dirDataCol;
        /// <summary>
        /// bookIcon3 is given to records that are newly added or whose source was found on load.
        /// bookIcon2 marks a record whose folder or container file is missing.
        /// </summary>
        public BitmapSource bookIcon1;
        public BitmapSource bookIcon2;
        public BitmapSource bookIcon3;
        /// <summary>
        /// Display copies (title and icon) in sortType order. A selected row is mapped back to
        /// dirDataCol by its title.
        /// </summary>
        private List<listItem> listData;
        // 全画像リスト取得
        private List<string> imgAllList = new List<string>();
        /// <summary>
        /// 0 keeps insertion order, 1 reverses it, and any other value sorts by title. loadData
        /// resets values outside 0 to 2 to 0.
        /// </summary>
        public int sortType;
        // Set when title.csv could not be read, so that SaveDataFile does not overwrite it.
        private bool dataFileError;

        /// <summary>
        /// One book record, stored as eight lines in title.csv by SaveDataFile and read back by
        /// LoadDataFile.
        /// </summary>
        public class DirectoryData
        {
            /// <summary>
            /// AddRec stores 0 for a folder, 1 for an archive and 2 for a PDF. Every value other
            /// than 0 is checked as "container|entry".
            /// </summary>
            public int attributes { get; set; }
            /// <summary>
            /// Set to 1 by LoadDataFile when the source cannot be found, together with the
            /// bookIcon2 icon.
            /// </summary>
            public int notFound { get; set; }
            public string title { get; set; }
            public string fullPath { get; set; }
            public string imageListName { get; set; }
            /// <summary>
            /// For a folder book this is an image path. Otherwise it is "container|entry", or
            /// "file|page number" for a PDF. The viewer opens at this entry.
            /// </summary>
            public string currentImage { get; set; }
            /// <summary>
            /// Comma-separated viewer settings in a fixed seven-field order, parsed and rebuilt by
            /// listView1_MouseDoubleClick.
            /// </summary>
            public string property { get; set; }
            public BitmapSource imgSoc { get; set; }
            /// <summary>
            /// title and fullPath are not set here and stay null until the caller fills them.
            /// </summary>
            public DirectoryData()
            {
                attributes = 0;
                notFound = 0;
                imageListName = "";
                currentImage = "";
                property = "";
                imgSoc = null;
            }
        }
        /// <summary>
        /// Row shown in listView; it holds no link to its DirectoryData other than the shared
        /// title.
        /// </summary>
        private class listItem
        {
            public string title { get; set; }
            public BitmapSource imgSoc { get; set; }

        }

        /// <summary>
        /// The three icons are loaded once from pack URIs in the application's resources and shared
        /// by all records.
        /// </summary>
        public UserControl1()
        {
            InitializeComponent();

            bookIcon1 = new BitmapImage(new Uri("pack://application:,,,/book1.png"));
            bookIcon2 = new BitmapImage(new Uri("pack://application:,,,/book2.png"));
            bookIcon3 = new BitmapImage(new Uri("pack://application:,,,/book3.png"));

        }

        private void listView_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The order matters: LoadDataFile must fill dirDataCol before createListData copies it.
        /// All collections are replaced, so loading a tab starts from empty lists.
        /// </summary>
        public void loadData(int n)
        {
            tabNo = n;
            dirDataCol = new ObservableCollection<DirectoryData>();
            listData = new List<listItem>();
            imgAllList = new List<string>();
            LoadDataFile(tabNo);
            sortType = Honbaco.Properties.Settings.Default.sortType;
            if (sortType < 0 || sortType > 2)
            {
                sortType = 0;
            }
            createListData();
            listView.DataContext = listData;
        }

        #region イベントハンドラ
        private void listView1_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // 選択されたリストビューのインデックスを取得
            int nIndex = listView.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }

            // The row index is turned into a dirDataCol index through the title. This works
            // because getTitleName keeps titles unique by adding "(n)".
            nIndex = searchTitle(listData[nIndex].title);

            if (nIndex < 0)
            {
                return;
            }
            // タイトルデータ取得
            DirectoryData data = dirDataCol[nIndex];
            // 画像リストを読み込み
            LoadImageList(data.imageListName);
            // The return code of LoadImageList is not checked. An empty list here means the list
            // file was missing, unreadable from the start, or empty.
            if (imgAllList.Count == 0)
            {
                System.Windows.MessageBox.Show("画像ファイルが壊れています", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            // 初期設定 1.ポジティブ
            int view_mode = 1;
            // 初期設定
            double x = 1;
            // These defaults apply to any field absent from property: zoom 1, interval 3, loop
            // off, view_mode2 on, background 0, first page not single.
            double y = 3;
            int loop = 0;
            int view_mode2 = 1;
            int bgColor = 0;
            int topPageSingle = 0;
            if (data.property == null)
            {
                data.property = "";
            }
            // Example: "2,1.5,5.0,1,0,2,1" gives view_mode 2, x 1.5, y 5.0, loop 1, view_mode2 0,
            // bgColor 2 and topPageSingle 1. A field that fails TryParse becomes 0, not its
            // default, because TryParse writes 0 on failure.
            if (data.property != "")
            {
                string[] properties = data.property.Split(',');
                if (properties.Length >= 1)
                    int.TryParse(properties[0], out view_mode);
                if (properties.Length >= 2)
                    double.TryParse(properties[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x);
                if (properties.Length >= 3)
                    double.TryParse(properties[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y);
                if (properties.Length >= 4)
                {
                    // Fields 4, 5 and 7 are flags: any value other than "0" counts as 1.
                    loop = 0;
                    if (properties[3] != "0") loop = 1;
                }
                if (properties.Length >= 5)
                {
                    view_mode2 = 0;
                    if (properties[4] != "0") view_mode2 = 1;
                }
                if (properties.Length >= 6)
                {
                    // bgColor is BookSetting's colour index: 0 black, 1 white, 2 grey.
                    int.TryParse(properties[5], out bgColor);
                }
                if (properties.Length >= 7)
                {
                    topPageSingle = 0;
                    if (properties[6] != "0") topPageSingle = 1;
                }
            }
            // The wait cursor is shown only while the existence checks run. Every early return
            // puts the old cursor back.
            Cursor oldCursor = this.Cursor;
            Cursor = Cursors.Wait;
            // フォルダ又はZIPファイルの存在をチェックする
            if (data.attributes == 0)
            {
                // A folder book whose currentImage has no '|' is checked through the parent folder
                // of that image. If it has a '|', the part before it must exist as a file.
                string[] list = data.currentImage.Split('|');
                if (list.Length == 1)
                {
                    if (!Directory.Exists(MyClass.getParent(data.currentImage)))
                    {
                        System.Windows.MessageBox.Show("フォルダが見つかりませんでした", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
                        Cursor = oldCursor;
                        return;
                    }
                }
                else if (!File.Exists(list[0]))
                {
                    System.Windows.MessageBox.Show("圧縮ファイルが見つかりませんでした", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Cursor = oldCursor;
                    return;
                }
            }
            else
            {
                // Archives and PDFs need exactly two parts, "container|entry". Any other count is
                // reported as a missing archive.
                string[] list = data.currentImage.Split('|');
                if (list.Length != 2)
                {
                    System.Windows.MessageBox.Show("圧縮ファイルが見つかりませんでした", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Cursor = oldCursor;
                    return;
                }
                if (!File.Exists(list[0]))
                {
                    System.Windows.MessageBox.Show("圧縮ファイルが見つかりませんでした", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Cursor = oldCursor;
                    return;
                }
            }
            Cursor = oldCursor;

            // ビューワを起動する
            ImageWindow imageWindow = new ImageWindow();
            // Setting Owner keeps the viewer on top of the main window while ShowDialog blocks.
            imageWindow.mainWindow = mainWindow;
            imageWindow.Owner = mainWindow;

            // 画像リストをビューワーにセット
            imageWindow.attributes = data.attributes;
            // The viewer receives this tab's shared working list of pages; the viewer's list is
            // read back below when update is 1.
            imageWindow.imgAllList = imgAllList;
            imageWindow.Zoom = x;
            imageWindow.interval = y;
            imageWindow.loop = loop;
            imageWindow.view_mode = view_mode;
            imageWindow.view_mode2 = view_mode2;
            imageWindow.bgColor = bgColor;
            imageWindow.currentImage = data.currentImage;
            imageWindow.baseFolder = data.fullPath;
            imageWindow.topPageSingle = topPageSingle;

            // ShowDialog blocks until the viewer closes. Only then are its position and settings
            // read back into the record.
            imageWindow.ShowDialog();
            data.currentImage = imageWindow.currentImage;
            // This rebuilds the same seven-field format parsed above, for example
            // "1,1.0,3.0,0,1,0,0". Zoom and interval keep one decimal place, always after a dot.
            data.property = imageWindow.view_mode.ToString() + "," + imageWindow.Zoom.ToString("F1", CultureInfo.InvariantCulture) + ","
                + imageWindow.interval.ToString("F1", CultureInfo.InvariantCulture) + "," + imageWindow.loop.ToString() + "," + imageWindow.view_mode2.ToString() + "," + imageWindow.bgColor.ToString()
                + "," + imageWindow.topPageSingle.ToString();
            // 設定の保存
            SaveDataFile(tabNo);
            // update == 1 means the viewer changed the page list. That list is taken back and
            // written over this book's list file.
            if (imageWindow.update == 1)
            {
                imgAllList = imageWindow.imgAllList;
                SaveImageList(data.imageListName);
            }
            // 終了指示
            if (imageWindow.finish == 1)
            {
                // The viewer's finish request closes the whole application window, after the
                // record has already been saved.
                mainWindow.Close();
            }
        }

        private void listView1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// Handled is true only while the drag carries files.
        /// </summary>
        private void listView1_DragOver(object sender, DragEventArgs e)
        {
            e.Handled = e.Data.GetDataPresent(DataFormats.FileDrop);

        }

        /// <summary>
        /// Dropped paths are handled one at a time. Folders go to folderLink, ".pdf" files to
        /// pdfLink, and other files to ZipLink only when checkAttr can open them as an archive.
        /// Anything else is skipped without a message. pdfLink is awaited, so its use of imgAllList
        /// ends before the next path starts.
        /// </summary>
        private async void listView1_Drop(object sender, DragEventArgs e)
        {
            string[] dropPath = e.Data.GetData(DataFormats.FileDrop) as string[];
            int max = dropPath.Count();
            for (int i = 0; i < max; i++)
            {
                string path = dropPath[i];
                if (Directory.Exists(path))
                {
                    // フォルダが指定されたにチェックを入れる
                    folderLink(0, path);
                    continue;
                }
                if (File.Exists(path))
                {
                    // The extension is checked before checkAttr, so a PDF is never probed as an
                    // archive.
                    if (Path.GetExtension(path).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        await pdfLink(0, path);
                        continue;
                    }
                    else if (checkAttr(path) == 1)
                    {
                        // 圧縮ファイルである
                        // 圧縮ファイルの場合登録ＯＫのボタンを押す
                        ZipLink(0, path);
                        continue;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// The DataContext is set to null before being set again. listData is the same List object,
        /// which raises no change events, so setting the same reference again would not refresh the
        /// view.
        /// </summary>
        public void setSortType(int sort)
        {
            sortType = sort;
            listView.DataContext = null;
            createListData();
            listView.DataContext = listData;
        }

        #region ソート機能
        /// <summary>
        /// Example with records A, B, C added in that order: sortType 0 gives A, B, C; sortType 1
        /// gives C, B, A; any other value gives natural title order, so "Vol2" comes before
        /// "Vol10".
        /// </summary>
        private void createListData()
        {
            listData.Clear();
            if (sortType == 0)
            { // タイトルの追加順にする
                for (int i = 0; i < dirDataCol.Count; i++)
                {
                    listItem item = new listItem();
                    item.title = dirDataCol[i].title;
                    item.imgSoc = dirDataCol[i].imgSoc;
                    listData.Add(item);
                }
            }
            else if (sortType == 1)
            { // タイトル作成で逆順にする
                for (int i = 0; i < dirDataCol.Count; i++)
                {
                    listItem item = new listItem();
                    item.title = dirDataCol[i].title;
                    item.imgSoc = dirDataCol[i].imgSoc;
                    // Inserting each item at the front reverses the order of dirDataCol.
                    listData.Insert(0, item);
                }
            }
            else
            { // タイトル名で昇順ソートする
                for (int i = 0; i < dirDataCol.Count; i++)
                {
                    listItem item = new listItem();
                    item.title = dirDataCol[i].title;
                    item.imgSoc = dirDataCol[i].imgSoc;
                    listData.Add(item);
                }
                // CompareEntries is used as the comparison. Its object parameters accept listItem
                // arguments.
                listData.Sort(CompareEntries);

            }
        }
        #endregion
        /// <summary>
        /// データリストなら指定したタイトルの位置を返す
        /// </summary>
        /// <param name="title"></param>
        /// <returns></returns>
        public int searchTitle(string title)
        {
            // Linear search using exact, case-sensitive string equality. Returns the first
            // matching index, or -1 if none.
            for (int i = 0; i < dirDataCol.Count; i++)
            {
                if (dirDataCol[i].title == title)
                {
                    return i;
                }
            }
            return -1;
        }

        #region 整列処理用関数
        public class DirCmp
        {
            /// <summary>
            /// StrCmpLogicalW is the Windows shell's natural string comparison: it ignores case and
            /// compares runs of digits as numbers.
            /// </summary>
            [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
            public static extern int StrCmpLogicalW(string x, string y);
        }
        /// <summary>
        /// Orders two rows by title using the shell's natural comparison, so "a2" comes before
        /// "a10".
        /// </summary>
        public int CompareEntries(Object x, Object y)
        {
            listItem xx = x as listItem;
            listItem yy = y as listItem;
            return Honbaco.DirCmp.StrCmpLogicalW(xx.title, yy.title);
        }
        #endregion

        #region DELキー、ゴミ箱へ
        /// <summary>
        /// Deletes a file or folder through SHFileOperation with FOF_ALLOWUNDO, which sends it to
        /// the Recycle Bin. pFrom must end in two null characters because it is a null-separated
        /// list. The shell's return code is passed back to the caller.
        /// </summary>
        public static int ごみ箱(string FileName)
        {
            Win32API.SHFILEOPSTRUCT shInfo = new Win32API.SHFILEOPSTRUCT();
            // ファイル削除の指定
            shInfo.wFunc = Win32API.FOFunc.FO_DELETE;
            // 削除対象のファイルのパスを指定
            shInfo.pFrom = FileName + "\0\0";
            shInfo.pTo = null;
            // Undo可能、確認ダイアログ表示、ゴミ箱に捨てる
            shInfo.fFlags = Win32API.FOFlags.FOF_ALLOWUNDO;
            shInfo.fAnyOperationsAborted = false;
            shInfo.hNameMappings = System.IntPtr.Zero;
            shInfo.lpszProgressTitle = "Gomi";
            // A zero hwnd gives the shell operation no owner window.
            shInfo.hwnd = System.IntPtr.Zero;
            return Win32API.SHFileOperation(ref shInfo);
        }
        #endregion

        /// <summary>
        /// フォルダのリンク処理
        /// </summary>
        /// <param name="folderName">フォルダへのパス</param>
        public void folderLink(int type, string folderName)
        {
            // 画像ファイルのリストは存在するか
            string title = getTitleName(folderName);
            // An empty title means the user declined the suggested alternative name in
            // getTitleName, so nothing is registered.
            if (title == "")
            {
                return;
            }

            // The CreateIndex dialog scans topDir. Its imgAllList is used only if the dialog
            // returns true.
            CreateIndex n = new CreateIndex();
            n.Owner = mainWindow;
            n.topDir = folderName;
            bool? x = n.ShowDialog();
            if (x != true)
            {
                return;
            }
            // This list becomes the shared working list that AddRec writes out as the book's page
            // list.
            imgAllList = n.imgAllList;
            AddRec(0, title, folderName);
            // The last registered folder is remembered in the user settings.
            Honbaco.Properties.Settings.Default.folder = folderName;
            Honbaco.Properties.Settings.Default.Save();
        }
        /// <summary>
        /// type 0 registers a new book with a unique title. type 1 only rebuilds imgAllList for an
        /// existing book; MenuItem_Click_2 uses that, and the method returns before AddRec.
        /// </summary>
        public void ZipLink(int type, string filename)
        {
            string title;
            if (type == 0)
            {
                title = getTitleName(filename);
            }
            else
            {
                title = Path.GetFileName(filename);
            }
            if (title == "")
            {
                return;
            }
            // 圧縮したファイルの中から画像ファイルのリストを作る
            imgAllList.Clear();
            try
            {
                var options = new SharpCompress.Readers.ReaderOptions();
                var encoding = Encoding.Default;
                options.ArchiveEncoding = new SharpCompress.Common.ArchiveEncoding();
                // Entry names are decoded through Encoding.Default by this custom decoder.
                options.ArchiveEncoding.CustomDecoder = (data, x, y) => encoding.GetString(data);
                using (var archive = ArchiveFactory.Open(filename, options))
                {
                    foreach (var entry in archive.Entries)
                    {
                        if (entry.IsDirectory == false)
                        {
                            // Directory entries are skipped, and only entries that
                            // MyClass.checkImageFile reports as non-zero are kept.
                            if (MyClass.checkImageFile(entry.Key) != 0)
                            {
                                // イメージファイルとして追加
                                string name = filename + "|" + entry.Key;
                                // Each page is stored as "archive path|entry key", for example
                                // "C:\books\a.zip|img/001.jpg".
                                imgAllList.Add(name);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(filename + "\n圧縮ファイルエラー" + ex.Message, "追加", MessageBoxButton.OK, MessageBoxImage.Hand);
                // A part of the entries read before the error is not kept as the book's list.
                imgAllList.Clear();
                return;
            }

            // An archive with no image entries is reported and not registered.
            if (imgAllList.Count == 0)
            {
                System.Windows.MessageBox.Show(filename + "\n画像ファイルが見つかりません", "追加", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // Natural sort puts "2.jpg" before "10.jpg", giving page order.
            imgAllList.Sort(Honbaco.DirCmp.StrCmpLogicalW);
            if (type == 1)
            {
                return;
            }
            AddRec(1, title, filename);
        }
        /// <summary>
        /// No images are extracted. The list holds "file|page number" entries, 1-based and
        /// zero-padded by page count: 57 pages give "01" to "57", 250 give "001" to "250", and 1200
        /// give "0001" to "1200". type works the same way as in ZipLink.
        /// </summary>
        public async System.Threading.Tasks.Task pdfLink(int type, string filename)
        {
            string title;
            if (type == 0)
            {
                title = getTitleName(filename);
            }
            else
            {
                title = Path.GetFileName(filename);
            }
            if (title == "")
            {
                return;
            }
            imgAllList.Clear();
            try
            {
                var storageFile = await StorageFile.GetFileFromPathAsync(filename);
                var pdfDocument = await PdfDocument.LoadFromFileAsync(storageFile);
                // The page count comes from the WinRT PdfDocument loaded from a StorageFile. Any
                // failure in either await is caught below.
                int pageCount = (int)pdfDocument.PageCount;
                string cadd;
                for (int i = 0; i < pageCount; i++)
                {
                    if (pageCount < 100)
                    {
                        cadd = string.Format("{0:00}", i + 1);
                    }
                    else if (pageCount < 1000)
                    {
                        cadd = string.Format("{0:000}", i + 1);
                    }
                    else
                    {
                        cadd = string.Format("{0:0000}", i + 1);
                    }
                    string name = filename + "|" + cadd;
                    imgAllList.Add(name);
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(filename + "\nPDFエラー" + ex.Message, "追加", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // A PDF reporting zero pages leaves the list empty and is not registered.
            if (imgAllList.Count == 0)
            {
                System.Windows.MessageBox.Show(filename + "\n画像ファイルが見つかりません", "追加", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            if (type == 1)
            {
                return;
            }
            AddRec(2, title, filename);
        }
        /// <summary>
        /// Registers the book from the current imgAllList. It writes the page list to its own file,
        /// adds a record that starts at the first entry, rebuilds and rebinds the view, selects the
        /// new row and saves title.csv. imgAllList[0] needs at least one entry; ZipLink and pdfLink
        /// return earlier when the list is empty.
        /// </summary>
        private void AddRec(int attr, string title, string filename)
        {
            // 保存用ファイル名を作る
            System.Media.SystemSounds.Beep.Play();
            // getImageFileName may ask the user to accept a changed name.
            string imageFileName = getImageFileName(title);
            SaveImageList(imageFileName);
            // 追加するレコドを作る
            DirectoryData record = new DirectoryData();
            record.attributes = attr;
            record.title = title;
            record.fullPath = filename;
            record.imageListName = imageFileName;
            record.currentImage = imgAllList[0];
            record.imgSoc = bookIcon3;
            // 出力データにレコドを追加
            dirDataCol.Add(record);
            createListData();
            // リストの反映
            listView.DataContext = null;
            listView.DataContext = listData;
            // The new row is found by title because the sort order decides where it appears.
            listItem item = searchListData(record.title);
            if (item != null)
            {
                listView.SelectedItem = item;
                listView.ScrollIntoView(item);
            }
            listView.Focus();
            // 設定ファイルを保存
            SaveDataFile(tabNo);

        }


        /// <summary>
        /// PDFファイルかをチェックする
        /// </summary>
        /// <param name="fn"></param>
        public static bool checkPDF(string fn)
        {
            // Reads up to 16 bytes. A shorter file leaves the remaining bytes zero, and the result
            // depends only on the first four matching a fixed signature. Opening throws if the
            // file cannot be read.
            FileStream fs = new FileStream(fn, FileMode.Open, FileAccess.Read);

            byte[] b = new byte[16];
            fs.Read(b, 0, 16);
            fs.Dispose();

            if (b[0] == 0x25 && b[1] == 0x50 && b[2] == 0x44 && b[3] == 0x46)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 圧縮ファイルかを調べる
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static int checkAttr(string filename)
        {
            // Returns 1 when SharpCompress can open the file as an archive and 0 on any exception.
            // The archive is disposed at once because it is only a probe.
            try
            {
                var archive = ArchiveFactory.Open(filename);
                archive.Dispose();
            }
            catch (Exception)
            {
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// タイトル名を決めるためファイル名を引数にクリック処理がある
        /// タイトルが既に存在していないかをチェックし名前を決め戻す
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string getTitleName(string filename)
        {
            // ファイル名を取り出す
            string title = Path.GetFileName(filename);
            // 同じ名前のタイトルがあるか
            int n = searchTitle(title);
            // Example: if "Book" exists, "Book(1)", "Book(2)" and so on are tried, and the first
            // free one up to 899 is kept. The user must then accept it or get "". If 1 to 899 are
            // all taken, the loop ends without changing the title, and that name is still offered.
            if (n < 0)
            {
                return title;
            }
            for (int i = 1; i < 900; i++)
            {
                n = searchTitle(title + string.Format("({0:d})", i));
                if (n < 0)
                {
                    title += string.Format("({0:d})", i);
                    break;
                }
            }
            Win32API.MessageBeepEx(0x00000000);
            MessageBoxResult result = System.Windows.MessageBox.Show("同じ名前が既に存在します。\n\n[はい] 別名 < " + title + " > で保存\n[いいえ] 中止", "追加", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return "";
            }
            return title;
        }
        /// <summary>
        /// Builds the page-list path Documents\honbaco\&lt;tabNo&gt;\&lt;name&gt;.txt. For example,
        /// title "Book" in tab 0 gives "...\Documents\honbaco\0\Book.txt". A name clash goes
        /// through the same suffix-and-confirm steps as getTitleName.
        /// </summary>
        public string getImageFileName(string filename)
        {
            // 標準の文書フォルダを返す
            string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            // 保存フォルダを付与する
            folderName += @"\honbaco\" + tabNo.ToString() + @"\";
            // ファイル名を取り出す
            string name = Path.GetFileName(filename) + ".txt";
            // 同名のファイルがあるか
            if (searchTitle(name) < 0)
            {
                return folderName + name;
            }
            for (int i = 1; i < 900; i++)
            {
                if (searchTitle(name + string.Format("({0:d})", i)) < 0)
                {
                    name += string.Format("({0:d})", i);
                    break;
                }
            }
            Win32API.MessageBeepEx(0x00000000);
            MessageBoxResult result = System.Windows.MessageBox.Show("同じ名前が既に存在します。\n\n[はい] 別名 < " + name + " > で保存\n[いいえ] 中止", "追加", MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result != MessageBoxResult.Yes)
            {
                return "";
            }
            return folderName + name + ".txt";
        }
        /// <summary>
        /// Same title match as searchTitle, but it returns the listItem itself so it can be
        /// selected.
        /// </summary>
        private listItem searchListData(string title)
        {
            for (int i = 0; i < listData.Count; i++)
            {
                if (listData[i].title == title)
                {
                    return listData[i];
                }
            }
            return null;
        }
        #region 設定データの保存取り出し
        /// <summary>
        /// title.csv holds eight lines per record: attributes, title, fullPath, imageListName,
        /// currentImage, property and two spare lines. If the tab folder is missing, it is created
        /// and nothing is loaded.
        /// </summary>
        public void LoadDataFile(int tab)
        {
            // 設定データの存在をチェックする
            string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string folder = folderName + @"\honbaco\" + tab.ToString();
            if (!Directory.Exists(folder))
            {
                // ディレクトリを作成
                Directory.CreateDirectory(folder);
                return;
            }
            string fileName = folderName + @"\honbaco\" + tab.ToString() + @"\title.csv";
            if (!File.Exists(fileName))
            {
                return;
            }
            try
            {
                StreamReader sr = new StreamReader(fileName, Encoding.UTF8);
                while (sr.Peek() != -1)
                {
                    DirectoryData record = new DirectoryData();
                    string txt = sr.ReadLine();
                    int n;
                    // A non-numeric attributes line leaves the default 0, so the record is treated
                    // as a folder.
                    if (int.TryParse(txt, out n))
                    {
                        record.attributes = n;
                    }
                    txt = sr.ReadLine();
                    record.title = txt;
                    // If the file ends inside a record, the loop stops before Add, so that partial
                    // record is dropped.
                    if (sr.Peek() == -1) break;
                    txt = sr.ReadLine();
                    record.fullPath = txt;
                    if (sr.Peek() == -1) break;
                    txt = sr.ReadLine();
                    record.imageListName = txt;
                    if (sr.Peek() == -1) break;
                    txt = sr.ReadLine();
                    record.currentImage = txt;
                    if (sr.Peek() == -1) break;
                    txt = sr.ReadLine();
                    record.property = txt;
                    if (sr.Peek() == -1) break;
                    // The two spare lines are read only to move to the next record.
                    txt = sr.ReadLine();   // 未使用
                    if (sr.Peek() == -1) break;
                    txt = sr.ReadLine();   // 未使用
                    record.imgSoc = bookIcon3;
                    dirDataCol.Add(record);
                }
                sr.Close();
            }
            catch (Exception ex)
            {
                // Records read before the error stay in dirDataCol, but this flag stops
                // SaveDataFile from writing title.csv while this control is in use.
                dataFileError = true;
                System.Windows.MessageBox.Show(fileName + "\n読み込みエラー" + ex.Message + "\nこのタブの変更は保存されません", "image", MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // Applies the same existence rules as the double-click check and marks each missing
            // source with notFound = 1 and bookIcon2.
            for (int i = 0; i < dirDataCol.Count; i++)
            {
                DirectoryData data = dirDataCol[i];
                if (data.attributes == 0)
                {
                    string[] list = data.currentImage.Split('|');
                    if (list.Length == 1)
                    {
                        if (!Directory.Exists(MyClass.getParent(data.currentImage)))
                        {
                            data.notFound = 1;
                            data.imgSoc = bookIcon2;
                        }
                        continue;
                    }
                    if (!File.Exists(list[0]))
                    {
                        data.notFound = 1;
                        data.imgSoc = bookIcon2;
                    }
                }
                else
                {
                    string[] list = data.currentImage.Split('|');
                    if (list.Length != 2)
                    {
                        data.notFound = 1;
                        data.imgSoc = bookIcon2;
                        continue;
                    }
                    if (!File.Exists(list[0]))
                    {
                        data.notFound = 1;
                        data.imgSoc = bookIcon2;
                    }
                }
            }
        }
        /// <summary>
        /// Overwrites title.csv with the eight-line layout read by LoadDataFile, using "\n" endings
        /// that ReadLine accepts. The folder is created even when saving is then skipped because of
        /// dataFileError.
        /// </summary>
        public void SaveDataFile(int tab)
        {
            // 設定データの存在をチェックする
            string folderName = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            string folder = folderName + @"\honbaco\" + tab.ToString();
            if (!Directory.Exists(folder))
            {
                // ディレクトリを作成
                Directory.CreateDirectory(folder);
            }
            string fileName = folderName + @"\honbaco\" + tab.ToString() + @"\title.csv";
            if (dataFileError)
            {
                return;
            }
            StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8);
            for (int i = 0; i < dirDataCol.Count; i++)
            {
                DirectoryData record = dirDataCol[i];
                string txt = record.attributes.ToString() + "\n";
                sw.Write(txt);
                txt = record.title + "\n";
                sw.Write(txt);
                txt = record.fullPath + "\n";
                sw.Write(txt);
                txt = record.imageListName + "\n";
                sw.Write(txt);
                txt = record.currentImage + "\n";
                sw.Write(txt);
                txt = record.property + "\n";
                sw.Write(txt);
                txt = "\n";
                sw.Write(txt);
                txt = "\n";
                sw.Write(txt);
            }
            sw.Close();

        }
        /// <summary>
        /// Reads one entry per line into the shared imgAllList. Returns 0, or -2 on an exception;
        /// in that case the entries read before the failure remain.
        /// </summary>
        public int LoadImageList(string fileName)
        {
            imgAllList.Clear();
            try
            {
                StreamReader sr = new StreamReader(fileName, Encoding.UTF8);
                while (sr.Peek() != -1)
                {
                    string name = sr.ReadLine();
                    imgAllList.Add(name);
                }
                sr.Close();
            }
            catch (Exception)
            {
                return -2;
            }
            return 0;
        }
        /// <summary>
        /// Overwrites the file with one entry per line. It returns 0 when it finishes; an exception
        /// is not caught here and goes to the caller.
        /// </summary>
        public int SaveImageList(string fileName)
        {
            StreamWriter sw = new StreamWriter(fileName, false, Encoding.UTF8);
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string name = imgAllList[i] + "\n";
                sw.Write(name);
            }
            sw.Close();
            return 0;
        }
        /// <summary>
        /// A missing list file is skipped, so deleting a record twice or without a list does not
        /// throw.
        /// </summary>
        public void DeleteImageList(string fileName)
        {
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
        }
        #endregion
        /// <summary>
        /// Opens PageSelect for the chosen book so the user can choose the starting page. title.csv
        /// is saved only when the dialog returns true.
        /// </summary>
        private void MenuItem_Click_0(object sender, RoutedEventArgs e)
        {
            // 選択されたリストビューのインデックスを取得
            int nIndex = listView.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }

            nIndex = searchTitle(listData[nIndex].title);

            if (nIndex < 0)
            {
                return;
            }
            // タイトルデータ取得
            DirectoryData data = dirDataCol[nIndex];
            // 画像リストを読み込み
            LoadImageList(data.imageListName);
            PageSelect pageSelect = new PageSelect();
            pageSelect.Owner = mainWindow;
            pageSelect.attributes = data.attributes;
            pageSelect.imgAllList = imgAllList;
            // An empty currentImage is replaced by the first entry so PageSelect always has a
            // position.
            if(data.currentImage == "")
            {
                data.currentImage = imgAllList[0];
            }
            pageSelect.currentImage = data.currentImage;
            pageSelect.baseFolder = data.fullPath;
            // 選択したページから次回開く
            if (pageSelect.ShowDialog() == true)
            {
                data.currentImage = pageSelect.currentImage;
                SaveDataFile(tabNo);
            }


        }

        /// <summary>
        /// Removes the chosen book after the WindowDel dialog confirms. If its check box is ticked,
        /// the source path also goes to the Recycle Bin. The page-list file is deleted, the record
        /// is removed, and the view and title.csv are rebuilt.
        /// </summary>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // 選択されたリストビューのインデックスを取得
            int nIndex = listView.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }

            // searchTitle gives a dirDataCol index, so RemoveAt removes the right record whatever
            // the sort order.
            nIndex = searchTitle(listData[nIndex].title);

            if (nIndex < 0)
            {
                return;
            }

            // 文書を削除のお知らせダイアログウインドウを表示する
            WindowDel wd = new WindowDel();
            wd.Owner = mainWindow;

            // 文書削除のお知らせでOKしたならば
            bool? result = wd.ShowDialog();
            if (result != true)
            {
                return;
            }
            // タイトルデータ取得
            DirectoryData data = dirDataCol[nIndex];
            // OKボタンが押されチェックボックスが入っているならゴミ箱へ送る
            if (wd.checkBox.IsChecked == true)
            {
                ごみ箱(data.fullPath);
            }
            // 画像リストを削除
            DeleteImageList(data.imageListName);
            // 削除指示があったのでダイレクト情報を削除
            dirDataCol.RemoveAt(nIndex);
            createListData();

            // リストの反映
            listView.DataContext = null;
            listView.DataContext = listData;
            // 設定ファイルを保存
            SaveDataFile(tabNo);
        }

        /// <summary>
        /// Rebuilds the chosen book's page list. A folder is scanned again through CreateIndex,
        /// while an archive or PDF goes through ZipLink or pdfLink with type 1. The new list then
        /// replaces the old list file.
        /// </summary>
        private async void MenuItem_Click_2(object sender, RoutedEventArgs e)
        {
            // 選択されたリストビューのインデックスを取得
            int nIndex = listView.SelectedIndex;
            if (nIndex < 0)
            {
                return;
            }
            nIndex = searchTitle(listData[nIndex].title);
            if (nIndex < 0)
            {
                return;
            }
            // タイトルデータ取得
            DirectoryData data = dirDataCol[nIndex];
            // 画像リストを再作成
            if (data.attributes == 0)
            {
                CreateIndex n = new CreateIndex();
                n.Owner = mainWindow;
                n.topDir = data.fullPath;
                bool? x = n.ShowDialog();
                if (x != true)
                {
                    return;
                }
                if (n.imgAllList.Count == 0)
                { // 画像が見つからなかった
                    return;
                }
                imgAllList = n.imgAllList;
            }
            else
            {
                // 画像リストを再作成
                // Cleared first, so a file that is gone or unreadable leaves no other book's list
                // to be saved here.
                imgAllList.Clear();
                // A container that is neither a .pdf nor an openable archive leaves the list
                // empty, and the method returns before anything is saved.
                if (Path.GetExtension(data.fullPath).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                {
                    await pdfLink(1, data.fullPath);
                }
                else if (UserControl1.checkAttr(data.fullPath) == 1)
                {
                    ZipLink(1, data.fullPath);
                }
                if (imgAllList.Count == 0)
                {
                    return;
                }
            }
            System.Media.SystemSounds.Hand.Play();
            SaveImageList(data.imageListName);
            // カレント画像が有効なら元の位置を探す
            for (int i = 0; i < imgAllList.Count; i++)
            {
                // If the saved position is still in the new list, the record is unchanged, so the
                // method returns without saving title.csv.
                if (data.currentImage == imgAllList[i]) // 目的のファイルを見つけた
                    return;
            }
            // 先頭の位置に戻る
            data.currentImage = imgAllList[0];
            // Otherwise the book restarts at the first entry, and that change is saved.
            SaveDataFile(tabNo);
        }
        /// <summary>
        /// リネーム処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MenuItem_Click_3(object sender, RoutedEventArgs e)
        {
            // 選択されたリストビューのインデックスを取得
            int nIndex = listView.SelectedIndex;
            // Maps the selected row to its dirDataCol index, which RenameWindow receives as nSel
            // together with this control.
            if (nIndex < 0)
            {
                return;
            }
            nIndex = searchTitle(listData[nIndex].title);
            if (nIndex < 0)
            {
                return;
            }
            // タイトルデータ取得
            DirectoryData data = dirDataCol[nIndex];
            // 画像リストを読み込み
            LoadImageList(data.imageListName);
            // ウインドウ表示
            RenameWindow win = new RenameWindow();
            win.Owner = mainWindow;
            win.uc1 = this;
            win.nSel = nIndex;
            bool? x = win.ShowDialog();
            // When the dialog returns true, the view is rebuilt and saved, and the row is
            // reselected through the dialog's title field.
            if (x == true)
            {
                // リネーム情報をリストデータに反映する
                // リストの反映
                createListData();
                listView.DataContext = null;
                listView.DataContext = listData;
                // 設定ファイルを保存
                SaveDataFile(tabNo);
                listItem item = searchListData(win.title);
                if (item != null)
                {
                    listView.SelectedItem = item;
                    listView.ScrollIntoView(item);
                }
                listView.Focus();
            }
        }

    }
}
