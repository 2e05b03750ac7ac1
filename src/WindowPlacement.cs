/*
 * Saves and restores a WPF window's position and state through the Win32 window placement calls.
 * GetWindowPosition reads the placement and turns it into a hex string. SetWindowPosition parses
 * such a string back and applies it, skipping strings that fail to parse and placements whose
 * center lies on no screen. The struct layouts must match the native ones, because they are passed
 * to user32 by reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Forms;
using System.IO;

internal static class WindowPlacement {
    // RECT structure required by WINDOWPLACEMENT structure

    [DllImport("user32.dll")]
    private static extern bool SetWindowPlacement(IntPtr hWnd, [In] ref WINDOWPLACEMENT lpwndpl);

    [DllImport("user32.dll")]
    private static extern bool GetWindowPlacement(IntPtr hWnd, out WINDOWPLACEMENT lpwndpl);

    private const int SW_SHOWNORMAL = 1;
    /// <summary>
    /// Used to turn a placement saved while minimized into a normal one on restore.
    /// </summary>
    private const int SW_SHOWMINIMIZED = 2;

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT {
        public int Left; // X position of upper-left corner
        public int Top; // Y position of upper-left corner
        public int Right; // X position of lower-right corner
        public int Bottom; // Y position of lower-right corner
        public RECT(int left, int top, int right, int bottom) {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct POINT {
        public int X;
        public int Y;

        public POINT(int x, int y) {
            X = x;
            Y = y;
        }
    }

    /// <summary>
    /// WINDOWPLACEMENT stores the position, size, and state of a window
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct WINDOWPLACEMENT {
        /// <summary>
        /// Eleven ints in this order, which is also the order ToHexString writes and SetString
        /// reads, so changing the fields changes the string format too.
        /// </summary>
        public int length;
        public int flags;
        public int showCmd;
        public POINT minPosition;
        public POINT maxPosition;
        public RECT normalPosition;
        public string ToHexString() {
            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream)) {
                writer.Write(length);
                writer.Write(flags);
                writer.Write(showCmd);
                writer.Write(minPosition.X);
                writer.Write(minPosition.Y);
                writer.Write(maxPosition.X);
                writer.Write(maxPosition.Y);
                writer.Write(normalPosition.Left);
                writer.Write(normalPosition.Top);
                writer.Write(normalPosition.Right);
                writer.Write(normalPosition.Bottom);
                writer.Flush();
                // BitConverter gives two hex digits per byte joined by dashes, so the 44 bytes
                // become a 131-character string.
                return BitConverter.ToString(stream.ToArray());
            }
        }
        /// <summary>
        /// Accepts exactly 44 bytes and throws SerializationException otherwise; a part that is not
        /// hex makes Convert.ToByte throw FormatException.
        /// </summary>
        public static WINDOWPLACEMENT SetString(string str) {
            using (MemoryStream stream = new MemoryStream()) {
                foreach (string s in str.Split('-')) {
                    stream.WriteByte(Convert.ToByte(s, 16));
                }
                if (stream.Length != 11 * sizeof(int)) {
                    throw new SerializationException();
                }
                stream.Seek(0, System.IO.SeekOrigin.Begin);
                using (BinaryReader reader = new BinaryReader(stream)) {
                    WINDOWPLACEMENT place = new WINDOWPLACEMENT();
                    place.length = reader.ReadInt32();
                    place.flags = reader.ReadInt32();
                    place.showCmd = reader.ReadInt32();
                    place.minPosition.X = reader.ReadInt32();
                    place.minPosition.Y = reader.ReadInt32();
                    place.maxPosition.X = reader.ReadInt32();
                    place.maxPosition.Y = reader.ReadInt32();
                    place.normalPosition.Left = reader.ReadInt32();
                    place.normalPosition.Top = reader.ReadInt32();
                    place.normalPosition.Right = reader.ReadInt32();
                    place.normalPosition.Bottom = reader.ReadInt32();
                    return place;
                }
            }
        }
    }
    /// <summary>
    /// An empty, blank or damaged string leaves the window where it is. The window handle must
    /// already exist when this runs.
    /// </summary>
    public static void SetWindowPosition(string str, Window wnd) {
        if (string.IsNullOrWhiteSpace(str)) {
            return;
        }
        try {
            IntPtr windowHandle = new WindowInteropHelper(wnd).Handle;
            
            WINDOWPLACEMENT place = WINDOWPLACEMENT.SetString(str);
            // The stored length and flags are not reused; length is set to the struct's marshalled
            // size, which the native call expects.
            place.length = Marshal.SizeOf(typeof(WINDOWPLACEMENT));
            place.flags = 0;

            // A window saved while minimized comes back in normal state.
            place.showCmd = (place.showCmd == SW_SHOWMINIMIZED ? SW_SHOWNORMAL : place.showCmd);
            // 両モニタ間ちょうど中間位置だったらモニタに触られても対処できないので、あきらめる
            var midX = place.normalPosition.Left + (place.normalPosition.Right - place.normalPosition.Left) / 2;
            var midY = place.normalPosition.Top + (place.normalPosition.Bottom - place.normalPosition.Top) / 2;
            // The center of the saved normal rectangle must fall inside some screen's bounds; for
            // example, Left 100 and Right 900 give midX 500. If no screen contains it, the window
            // stays where it is.
            foreach (var screen in Screen.AllScreens) {
                if (screen.Bounds.Contains(midX, midY)) {
                    SetWindowPlacement(windowHandle, ref place);
                    break;
                }
            }
        } catch (SerializationException) {
        } catch (FormatException) { }
    }

    /// <summary>
    /// Returns the string form that SetWindowPosition accepts; the window handle must already
    /// exist.
    /// </summary>
    public static string GetWindowPosition(Window wnd) {
        var placement = new WINDOWPLACEMENT();
        GetWindowPlacement(new WindowInteropHelper(wnd).Handle, out placement);
        return placement.ToHexString();
    }

    /// <summary>
    /// Same natural-order string compare as Honbaco.DirCmp, nested here.
    /// </summary>
    public class DirCmp {
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public extern static int StrCmpLogicalW(String x, String y);
    }
}
