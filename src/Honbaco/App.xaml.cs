/*
 * Keeps the app to one instance: at startup it looks for another running process with the same
 * process name and the same executable path. If one is found, that process's main window is
 * restored if minimized and brought to the front, and this instance shuts down. The lookup and the
 * window wake-up are public static helpers that the Startup handler calls in that order.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace Honbaco
{
    /// <summary>
    /// App.xaml の相互作用ロジック
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// ShowWindow command 9 restores a minimized window to its earlier size and position.
        /// </summary>
        private const int SW_RESTORE = 0x09;

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("User32.dll", CharSet = CharSet.Unicode)]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

        [DllImport("USER32.DLL")]
        private static extern bool IsIconic(IntPtr hWnd);


        //アプリケーションが起動したとき
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            //すでに起動しているか
            System.Diagnostics.Process prevProcess = GetPreviousProcess();
            // The earlier window is brought forward first, so focus moves to it before this
            // instance exits.
            if (prevProcess != null)
            {
                //アクティブにする
                WakeupWindow(prevProcess.MainWindowHandle);
                //終了する
                this.Shutdown();
            }


        }

        //すでに起動しているプロセスを返す。起動していなければnullを返す。
        public static System.Diagnostics.Process GetPreviousProcess()
        {
            // The current process is needed twice: its Id to skip itself, and its executable path
            // to compare against.
            System.Diagnostics.Process current = System.Diagnostics.Process.GetCurrentProcess();

            //同じ名前のプロセスをすべて取得する
            System.Diagnostics.Process[] processes = System.Diagnostics.Process.GetProcessesByName(current.ProcessName);

            //自分自身のプロセスは無視する
            foreach (System.Diagnostics.Process process in processes)
            {
                // The path comparison ignores case, so "C:\App\Honbaco.exe" and
                // "c:\app\HONBACO.EXE" count as the same program; a same-named executable
                // elsewhere does not match.
                if (process.Id != current.Id)
                {
                    //プロセスのフルパスを取得する
                    if (string.Compare(process.MainModule.FileName, current.MainModule.FileName, true) == 0)
                    {
                        //同じフルパスと判断する
                        return process;
                    }
                }
            }

            // Reached when only this process has the name, or every other one runs from a
            // different path.
            return null;
        }

        //指定したウィンドウを元のサイズに戻してアクティブにする
        public static void WakeupWindow(IntPtr hWnd)
        {
            //最小化されているか調べる
            if (IsIconic(hWnd))
            {
                //ウィンドウを元に戻す
                ShowWindowAsync(hWnd, SW_RESTORE);
            }

            //ウィンドウをアクティブにする
            SetForegroundWindow(hWnd);
        }
    }
}
