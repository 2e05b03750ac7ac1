/*
 * Shows a modal picker that lists the folders, archives, PDFs and images found in imgAllList. It
 * returns the image the user double-clicks in currentImage and sets DialogResult to true. Each
 * entry is either a plain path for a loose file, or a container path and an inner name joined by
 * '|', with '/' separating folders inside an archive. Window_Loaded, ListDataCreate and the
 * double-click handler all pick a builder (folder, archive or PDF) by splitting the path on '|'
 * and checking the extension. Each builder clears and refills mList, which is bound to listView,
 * and rewrites the label. imgAllList, currentImage and baseFolder must be set before the window
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Collections.ObjectModel;
using System.Windows.Interop;
using System.Security.Permissions;
using System.Security;

namespace Honbaco
{
    /// <summary>
    /// PageSelect.xaml の相互作用ロジック
    /// </summary>
    public partial class PageSelect : Window
    {
        /// <summary>
        /// One row of the list. Kind 0 is the ".." row, which navigates up. For kinds 1 and 2,
        /// fullPath is what ListDataCreate receives when the row is opened. For kind 3, fullPath is
        /// the untouched imgAllList entry.
        /// </summary>
        public class ListData
        {           //1: dir 2:zip 3:image(jpg|png|bmp|gif|pdf)
            public int attributes { get; set; }
            public String name { get; set; }
            public String fullPath { get; set; }
            public BitmapSource imgSoc { get; set; }
        }
        /// <summary>
        /// Only read by the archive and PDF builders: when an archive or PDF is shown at its top
        /// level, a ".." row leading back to the folder is added only in mode 0.
        /// </summary>
        public int attributes = 0;      //0:ディレクトリ表示 1:ZIP表示
        private ObservableCollection<ListData> mList = new ObservableCollection<ListData>();
        public List<String> imgAllList;
        public string currentImage;
        public string baseFolder;
        private BitmapSource folderIcon;            //フォルダアイコン
        private BitmapSource zipIcon;               //ZIPファイルアイコン
        private BitmapSource imageIcon;             //画像ファイルアイコン

        /// <summary>
        /// The three stock shell icons are fetched once here and shared by every row the builders
        /// create.
        /// </summary>
        public PageSelect()
        {
            InitializeComponent();
            folderIcon = Win32API.StockIcon(Win32API.StockIconId.SIID_FOLDER);
            zipIcon = Win32API.StockIcon(Win32API.StockIconId.SIID_ZIPFILE);
            imageIcon = Win32API.StockIcon(Win32API.StockIconId.SIID_IMAGEFILES);
        }

        /// <summary>
        /// Chooses the listing by the same rule as ListDataCreate, except that a loose file passes
        /// its parent folder. Then it selects the row whose fullPath equals currentImage. If no row
        /// matches, for example when a folder row stands in for it, row 0 is selected.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string[] a = currentImage.Split('|');
            if (a.Length == 1)
            {
                ListDataCreate(MyClass.getParent(currentImage));
            }else{
                if( System.IO.Path.GetExtension(a[0]).Equals(".pdf", StringComparison.OrdinalIgnoreCase) )
                {
                    ListDataCreatePdf(currentImage);                    
                }
                else
                {
                    ListDataCreateArchive(currentImage);
                }
            }
            int index = 0;
            for (int i = 0; i < mList.Count; i++)
            {
                if (mList[i].fullPath != currentImage) continue;
                index = i;
                break;
            }
            listView.SelectedIndex = index;
            listView.ScrollIntoView(mList[index]);
            listView.Focus();
        }

        /// <summary>
        /// Routes a location to its builder: a path without '|' is a folder, and a '|' path is a
        /// PDF or archive, told apart by the extension before the '|'.
        /// </summary>
        private void ListDataCreate(string currentDir)
        {
            string[] a = currentDir.Split('|');
            if (a.Length == 1)
            {
                ListDataCreateFolder(currentDir);
            }
            else
            {
                if( System.IO.Path.GetExtension(a[0]).Equals(".pdf", StringComparison.OrdinalIgnoreCase) )
                {
                    ListDataCreatePdf(currentDir);
                }
                else
                {
                    ListDataCreateArchive(currentDir);
                }
            }
        }

        /// <summary>
        /// The label gets the segments of currentDir beyond baseFolder's segment count. For
        /// example, baseFolder C:\books and currentDir C:\books\a\b give "a\b".
        /// </summary>
        private void ListDataCreateFolder(string currentDir)
        {
            string[] ba = baseFolder.Split('\\');
            string[] a = currentDir.Split('\\');
            string fn = "";
            for (int i = ba.Length; i < a.Length; i++)
            {
                fn += a[i];
                if (i < a.Length - 1) fn += "\\";
            }
            label.Text = fn;
            mList.Clear();
            // The ".." row keeps currentDir itself; the double-click handler takes its parent.
            if (!currentDir.Equals(baseFolder))
            {   //ルート以外
                ListData f = new ListData();
                f.attributes = 0;
                f.fullPath = currentDir;
                f.name = "..";
                f.imgSoc = folderIcon;
                mList.Add(f);
            }
            // dirC is the segment count of currentDir, so pp[dirC] is the name directly below it.
            // For example, currentDir C:\books (dirC 2) and C:\books\a\1.jpg give folder "a".
            // C:\books\1.jpg has no deeper folder and is skipped.
            int dirC = a.Length;
            HashSet<string> hs = new HashSet<string>();
            List<string> folderList = new List<string>();
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string p = imgAllList[i];
                if (p.IndexOf(currentDir + "\\") != 0) continue;
                string[] pp = p.Split('\\');
                if( pp.Length-1 <= dirC )       continue;
                string folder = pp[dirC];
                // Only the first path seen per subfolder is kept; the row later rebuilds the
                // folder path from segment dirC.
                if (hs.Add(folder))
                {
                    folderList.Add(p);
                }
            }
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string p = imgAllList[i].Split('|')[0];
                if (!currentDir.Equals(MyClass.getParent(p)))       continue;
                if (!System.IO.Path.GetExtension(p).Equals(".pdf", StringComparison.OrdinalIgnoreCase))  continue;
                if (!hs.Add(p))  continue;
                // A trailing '|' marks the item as a container, so the row loop below gives it
                // kind 2.
                folderList.Add(p + "|");
            }

            // Cleared so the compressed-file pass below is deduplicated only against itself.
            hs.Clear();
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string p = imgAllList[i].Split('|')[0];
                if (!currentDir.Equals(MyClass.getParent(p)) )  continue;
                if (MyClass.checkCompressFile(p) != 1)           continue;
                if (!hs.Add(p))  continue;
                folderList.Add(p + "|");
            }

            // Folders and containers are sorted together, so they interleave by name instead of
            // being grouped.
            folderList.Sort(DirCmp.StrCmpLogicalW);
            for (int i = 0; i < folderList.Count; i++)
            {
                ListData l = new ListData();
                string[] p = folderList[i].Split('|');
                if (p.Length == 1)              //フォルダ
                {
                    string folder = folderList[i].Split('\\')[dirC];
                    l.attributes = 1;
                    l.fullPath = currentDir+ "\\" + folder;
                    l.name = folder;
                    l.imgSoc = folderIcon;
                }
                else
                {
                    l.attributes = 2;
                    l.imgSoc = zipIcon;                    
                    l.fullPath = folderList[i];
                    l.name = System.IO.Path.GetFileName(p[0]);
                }
                mList.Add(l);
            }

            // Loose images directly in currentDir come last, in imgAllList order. PDFs and
            // compressed files are excluded because they were listed above as containers, and this
            // also drops archive entries whose container is here.
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string p = "";
                string[] pp = imgAllList[i].Split('|');
                if(pp.Length == 1)
                {
                    p = imgAllList[i];
                }else{
                    p = pp[0];
                }
                if( System.IO.Path.GetExtension(p).Equals(".pdf", StringComparison.OrdinalIgnoreCase) )   continue;
                if (MyClass.checkCompressFile(p) == 1) continue;
                if (!currentDir.Equals(MyClass.getParent(p))) continue;
                ListData l = new ListData();
                l.attributes = 3;
                l.imgSoc = imageIcon;
                l.name = System.IO.Path.GetFileName(p);
                l.fullPath = imgAllList[i];
                mList.Add(l);
            }
            listView.DataContext = mList;
        }

        /// <summary>
        /// The label is the archive path relative to baseFolder plus the inner folder. When the
        /// archive path is exactly as long as baseFolder, bl is lowered so Substring(bl + 1)
        /// returns an empty string instead of running past the end.
        /// </summary>
        private void ListDataCreateArchive(string currentDir)
        {
            string[] ba = currentDir.Split('|');
            int bl = baseFolder.Length;
            if(bl == ba[0].Length)        bl--;
            string fn = ba[0].Substring(bl + 1);
            label.Text = fn +" " + MyClass.getParent(ba[1]);
            mList.Clear();

            // zipPath is the inner folder being shown. An empty value means the archive's top
            // level, where ".." holds the plain archive path and so goes up to its containing
            // folder.
            string zipPath = MyClass.getParent(ba[1]);
            if (zipPath == "")
            {
                if (attributes == 0)
                {
                    ListData l = new ListData();
                    l.attributes = 0;
                    l.fullPath = ba[0];
                    l.name = "..";
                    l.imgSoc = folderIcon;
                    mList.Add(l);
                }
            }else{
                // Passing the inner folder as the entry makes the next call take its parent, so
                // this row goes one level up.
                ListData l = new ListData();
                l.attributes = 0;
                l.fullPath = ba[0]+"|"+ zipPath;
                l.name = "..";
                l.imgSoc = folderIcon;
                mList.Add(l);
            }
            // dirC counts the segments of the entry path. For example, "a/b/1.jpg" gives dirC 3
            // and zipPath "a/b", so "a/b/c/2.jpg" yields folder pp[2] = "c".
            int dirC = ba[1].Split('/').Length;
            HashSet<string> hs = new HashSet<string>();
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string[] p = imgAllList[i].Split('|');
                if (p.Length == 1) continue;
                // Only entries of this archive under the shown level have a sub folder here.
                if (ba[0] != p[0]) continue;
                if (zipPath != "" && p[1].IndexOf(zipPath + "/") != 0) continue;
                string[] pp = p[1].Split('/');
                if (pp.Length == 1) continue;
                if( pp.Length <= dirC) continue;
                string folder = pp[dirC - 1];
                if (!hs.Add(folder)) continue;
                ListData l = new ListData();
                l.attributes = 1;
                // The added file name is there only so that getParent of this entry, when
                // reopened, yields the subfolder itself.
                if (zipPath == "")
                {
                    l.fullPath = ba[0] + "|" + folder + "/x.jpg";
                }else{
                    l.fullPath = ba[0] + "|" + zipPath + "/" + folder + "/x.jpg";
                }
                l.name = folder;
                l.imgSoc = folderIcon;
                mList.Add(l);
            }

            // Images whose parent inside the archive equals zipPath are listed with the part after
            // the last '/' as their name.
            for (int i = 0; i < imgAllList.Count; i++)
            {
                string[] p = imgAllList[i].Split('|');
                if (p.Length == 1) continue;
                if (ba[0] != p[0]) continue;
                if (!zipPath.Equals(MyClass.getParent(p[1]))) continue;
                string fn1 = p[1];

                int pos = p[1].LastIndexOf("/");
                if (pos >= 0)
                {
                    fn1 = p[1].Substring(pos + 1);
                }
                ListData l = new ListData();
                l.attributes = 3;
                l.fullPath = imgAllList[i];
                l.name = fn1;
                l.imgSoc = imageIcon;
                mList.Add(l);
            }
            listView.DataContext = mList;
        }

        /// <summary>
        /// Works like the archive builder, but lists every entry of this PDF as a page with no
        /// subfolders, naming each row by the part after '|'.
        /// </summary>
        private void ListDataCreatePdf(string currentDir)
        {
            string[] ba = currentDir.Split('|');
            int bl = baseFolder.Length;
            if (bl == ba[0].Length) bl--;
            string fn = ba[0].Substring(bl + 1);
            label.Text = fn;
            mList.Clear();

            string zipPath = MyClass.getParent(ba[1]);
            if (zipPath == "")
            {
                if (attributes == 0)
                {
                    ListData l = new ListData();
                    l.attributes = 0;
                    l.fullPath = ba[0];
                    l.name = "..";
                    l.imgSoc = folderIcon;
                    mList.Add(l);
                }
            }
            else
            {
                ListData l = new ListData();
                l.attributes = 0;
                l.fullPath = ba[0] + "|" + zipPath;
                l.name = "..";
                l.imgSoc = folderIcon;
                mList.Add(l);
            }

            for (int i = 0; i < imgAllList.Count; i++)
            {
                string[] p = imgAllList[i].Split('|');
                if (p.Length == 1) continue;
                if (ba[0] != p[0]) continue;
                ListData l = new ListData();
                l.attributes = 3;
                l.fullPath = imgAllList[i];
                l.name = p[1];
                l.imgSoc = imageIcon;
                mList.Add(l);
            }
            listView.DataContext = mList;
        }
        /// <summary>
        /// Kind 0 goes up, kinds 1 and 2 open a folder, archive or PDF. Any other row is the chosen
        /// image: setting DialogResult on the modal window closes it, and the caller reads
        /// currentImage.
        /// </summary>
        private void listView_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            int si = listView.SelectedIndex;
            if(si<0) return;
            ListData l = mList[si];
            if(l.attributes == 0)
            {
                string[] p = l.fullPath.Split('|');
                if (p.Length == 1)
                {
                    // A plain path here is either currentDir from ListDataCreateFolder or the archive
                    // path itself, so its parent is the folder one level up.
                    ListDataCreate(MyClass.getParent(l.fullPath));
                }else{
                    if (System.IO.Path.GetExtension(p[0]).Equals(".pdf", StringComparison.OrdinalIgnoreCase))
                    {
                        ListDataCreatePdf(l.fullPath);
                    }
                    else
                    {
                        ListDataCreateArchive(l.fullPath);
                    }
                }               
                return;
            }
            if (l.attributes == 1 || l.attributes == 2)
            {
                ListDataCreate(l.fullPath);
                return;
            }
            currentImage = l.fullPath;
            DialogResult = true;
        }

        private void Button_Click1(object sender, RoutedEventArgs e)
        {
            listView.ScrollIntoView(mList[0]);
            listView.Focus();
        }

        /// <summary>
        /// Scrolls to the middle row. For example, 10 rows scroll to index 4. The check skips lists
        /// with fewer than two rows.
        /// </summary>
        private void Button_Click2(object sender, RoutedEventArgs e)
        {
            if(mList.Count >= 2)
            {
                listView.ScrollIntoView(mList[mList.Count / 2 - 1]);
                listView.Focus();
            }
        }

        private void Button_Click3(object sender, RoutedEventArgs e)
        {
            listView.ScrollIntoView(mList[mList.Count - 1]);
            listView.Focus();
        }
    }
}
