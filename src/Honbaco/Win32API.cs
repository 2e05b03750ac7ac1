/*
 * Wraps shell32 and user32 calls: a shell stock icon fetched as a small WPF bitmap, the
 * SHFileOperation structure and call used for deleting, and MessageBeep. The structs are
 * sequential with Unicode strings so they match the native layouts the calls read and write.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace Honbaco
{
    /// <summary>
    /// シェルとユーザー32の API (ストックアイコン、ゴミ箱への削除、ビープ音)
    /// </summary>
    public static class Win32API
    {
        #region ストックアイコン
        public enum StockIconId : uint
        {
            SIID_FOLDER = 3,
            SIID_IMAGEFILES = 72,
            SIID_ZIPFILE = 105,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysImageIndex;
            public int iIcon;
            /// <summary>
            /// The path is held inline as 260 wide characters, the size the native struct reserves,
            /// so Marshal.SizeOf counts it.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szPath;
        }

        private const uint SHGSI_ICON = 0x000000100;
        private const uint SHGSI_SMALLICON = 0x000000001;

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetStockIconInfo(StockIconId siid, uint uFlags, ref SHSTOCKICONINFO psii);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// シェルの小さいストックアイコンを返す。取得できなければ null
        /// </summary>
        public static BitmapSource StockIcon(StockIconId id)
        {
            SHSTOCKICONINFO info = new SHSTOCKICONINFO();
            // The call rejects the struct unless cbSize holds its marshaled size.
            info.cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO));
            // A nonzero HRESULT means no icon came back, and the caller gets null.
            if (SHGetStockIconInfo(id, SHGSI_ICON | SHGSI_SMALLICON, ref info) != 0)
            {
                return null;
            }
            BitmapSource icon = Imaging.CreateBitmapSourceFromHIcon(info.hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // With SHGSI_ICON the caller owns the icon handle, so it is destroyed once the bitmap
            // has been built from it.
            DestroyIcon(info.hIcon);
            return icon;
        }
        #endregion

        #region ファイル操作
        public enum FOFunc : uint
        {
            FO_DELETE = 0x0003,
        }

        [Flags]
        public enum FOFlags : ushort
        {
            /// <summary>
            /// Combined with FO_DELETE, this flag sends files to the recycle bin instead of
            /// deleting them outright.
            /// </summary>
            FOF_ALLOWUNDO = 0x0040,
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public FOFunc wFunc;
            /// <summary>
            /// SHFileOperation reads this as a list of paths ended by an extra null character, so a
            /// single path needs a trailing "\0".
            /// </summary>
            public string pFrom;
            public string pTo;
            public FOFlags fFlags;
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);
        #endregion

        // 警告音を鳴らす
        [DllImport("user32.dll", EntryPoint = "MessageBeep")]
        public static extern bool MessageBeepEx(uint uType);
    }
}
