/*
 * Main window of a WPF app with eight tabs, each holding a user control (uc1 to uc8) that
 * registers image folders, compressed archives and PDFs. The constructor makes sure a "honbaco"
 * folder exists under the user's Personal folder and loads the profile from it. Window_Loaded then
 * gives each control this window, the saved sort order and its own index, and reads each tab's
 * title from the profile. Menu handlers open a dialog and send the chosen paths to the control of
 * the tab in tabNo, which the tab control's SelectionChanged handler keeps current. A change of
 * sort order goes to all eight controls and is saved in application settings. On closing, the
 * window placement and the profile are both saved.
 */
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Honbaco
{
	// MainWindow
	public partial class MainWindow : System.Windows.Window
	{
		// 設定ファイルを取得
		public ProfileClass SettingFile = new ProfileClass();
		// メニュー選択状態
		int sortType;
		// タブ
		int tabNo;

		// --------------------------
		// メインウィンドウ
		// --------------------------
		public MainWindow()
		{
			InitializeComponent();

			// ウィンドウ表示サイズの読込み
			SourceInitialized += (s, e) =>
			{   // 画面に表示した時のイベント
				// SourceInitialized runs once the window handle exists and before the window is
				// shown, so the placement saved by Window_Closing is applied without a visible
				// jump.
				WindowPlacement.SetWindowPosition(Properties.Settings.Default.WindowPlacement, this);
			};

			// ファイル保存フォルダーの作成
			string configFile = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal) + "\\honbaco";
			// The folder is created before the profile is loaded, so SettingFile.Load is always
			// given a folder that exists.
			if (!Directory.Exists(configFile))
			{
				Directory.CreateDirectory(configFile);
			}
			// 設定ファイルを読み込む
			if (File.Exists(configFile + "\\Profile.xml"))
			{
				SettingFile.Load(configFile);
			}
			else
			{
				// When there is no Profile.xml yet, the profile is still loaded from the folder
				// and then given a value for the window-position key, so that key exists from the
				// first run.
				SettingFile.Load(configFile);
				SettingFile.WriteString("設定", "ウィンドウ位置", "-!");
			}
			SettingFile.ReadString("設定", "ウィンドウ位置", "");
		}

		// --------------------------
		// メインウィンドウ表示時
		// --------------------------
		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// 前回開いたときの設定値を読み込む

			// メニュー選択値
			sortType = Properties.Settings.Default.sortType;
            // Only 0 (registration order), 1 (file name) and 2 (random) are valid. Any other
            // stored value, such as 5 or -1, is reset to 0.
            if ((sortType < 0) || (sortType > 2))
            {
                sortType = 0;
            }

			// Grid1 - Grid8
			for (int t = 0; t < 8; ++t)
			{
				// The switch maps the loop index to a control, with default covering t = 0. For
				// example, t = 3 calls uc4.loadData(3) and reads the "tab4" key, and a missing key
				// gives the title "- 4 -". mainWindow and sortType are set before loadData.
				switch (t)
				{
					default:
						uc1.mainWindow = this;
						uc1.sortType = sortType;
						uc1.loadData(0);    // データ読込み
						tab1.Header = SettingFile.ReadString("設定", "tab1", "- 1 -");
						break;
					case 1:
						uc2.mainWindow = this;
						uc2.sortType = sortType;
						uc2.loadData(1);    // データ読込み
						tab2.Header = SettingFile.ReadString("設定", "tab2", "- 2 -");
						break;
					case 2:
						uc3.mainWindow = this;
						uc3.sortType = sortType;
						uc3.loadData(2);    // データ読込み
						tab3.Header = SettingFile.ReadString("設定", "tab3", "- 3 -");
						break;
					case 3:
						uc4.mainWindow = this;
						uc4.sortType = sortType;
						uc4.loadData(3);    // データ読込み
						tab4.Header = SettingFile.ReadString("設定", "tab4", "- 4 -");
						break;
					case 4:
						uc5.mainWindow = this;
						uc5.sortType = sortType;
						uc5.loadData(4);    // データ読込み
						tab5.Header = SettingFile.ReadString("設定", "tab5", "- 5 -");
						break;
					case 5:
						uc6.mainWindow = this;
						uc6.sortType = sortType;
						uc6.loadData(5);    // データ読込み
						tab6.Header = SettingFile.ReadString("設定", "tab6", "- 6 -");
						break;
					case 6:
						uc7.mainWindow = this;
						uc7.sortType = sortType;
						uc7.loadData(6);    // データ読込み
						tab7.Header = SettingFile.ReadString("設定", "tab7", "- 7 -");
						break;
					case 7:
						uc8.mainWindow = this;
						uc8.sortType = sortType;
						uc8.loadData(7);    // データ読込み
						tab8.Header = SettingFile.ReadString("設定", "tab8", "- 8 -");
						break;
				}
			}
		}

		// --------------------------
		// フォルダー登録選択
		// --------------------------
		private void MenuItem_Click10(object sender, RoutedEventArgs e)
		{
			// フォルダー選択ダイアログを開く
			FolderBrowserDialog fd = new FolderBrowserDialog();
			fd.Description = "画像の入ったフォルダーを選択してください。";
			// The dialog opens at the folder in settings.
			fd.SelectedPath = Properties.Settings.Default.folder;
			if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				fd.Dispose();
				return;
			}
			string path = fd.SelectedPath;
			fd.Dispose();

			// フォルダの登録処理
			switch (tabNo)
			{
				case 0:
					uc1.folderLink(0, path);
					break;
				case 1:
					uc2.folderLink(0, path);
					break;
				case 2:
					uc3.folderLink(0, path);
					break;
				case 3:
					uc4.folderLink(0, path);
					break;
				case 4:
					uc5.folderLink(0, path);
					break;
				case 5:
					uc6.folderLink(0, path);
					break;
				case 6:
					uc7.folderLink(0, path);
					break;
				case 7:
					uc8.folderLink(0, path);
					break;
			}
		}

		// --------------------------
		// ZIP登録選択
		// --------------------------
		private void MenuItem_Click11(object sender, RoutedEventArgs e)
		{
			// ファイル選択ダイアログを開く
			System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
			fd.Title = "画像の入った圧縮ファイルを選択してください。";
			fd.InitialDirectory = Properties.Settings.Default.ZipFile;
			fd.RestoreDirectory = true;
			fd.Multiselect = true;  // 複数選択を可に設定
			fd.Filter = "圧縮ファイル (*.Zip)|*.zip| RARファイル(*.rar) | *.rar | 7-Zipファイル(*.7z) | *.7z |tarファイル(*.tar) | *.tar |GZipファイル(*.gz) | *.gz |CBZファイル(*.cbz) | *.cbz |全てのファイル (*.*)|*.*";
			if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				fd.Dispose();
				return;
			}
			// With no files chosen, the method returns before reaching FileNames[0] below.
			if (fd.FileNames.Length == 0)
			{
				return;
			}

			// 圧縮ファイルの登録処理
			foreach (string name in fd.FileNames)
			{
				// 圧縮ファイルかを確認
				if (UserControl1.checkAttr(name) == 0)
				{
					// A file that checkAttr reports as 0 is not registered. The message is shown
					// and the loop moves on, so one bad file doesn't stop the rest of the
					// selection.
					System.Windows.MessageBox.Show("圧縮ファイルエラー", "追加", MessageBoxButton.OK, MessageBoxImage.Stop);
					continue;
				}
				switch (tabNo)
				{
					case 0:
						uc1.ZipLink(0, name);
						break;
					case 1:
						uc2.ZipLink(0, name);
						break;
					case 2:
						uc3.ZipLink(0, name);
						break;
					case 3:
						uc4.ZipLink(0, name);
						break;
					case 4:
						uc5.ZipLink(0, name);
						break;
					case 5:
						uc6.ZipLink(0, name);
						break;
					case 6:
						uc7.ZipLink(0, name);
						break;
					case 7:
						uc8.ZipLink(0, name);
						break;
				}
			}
			// 選択フォルダを保存する
			Properties.Settings.Default.ZipFile = fd.FileNames[0];
			Properties.Settings.Default.Save();
			fd.Dispose();
		}

		// --------------------------
		// PDF登録選択
		// --------------------------
		private async void MenuItem_Click12(object sender, RoutedEventArgs e)
		{
			// ファイル選択ダイアログを開く
			System.Windows.Forms.OpenFileDialog fd = new System.Windows.Forms.OpenFileDialog();
			fd.Title = "PDFファイルを選択してください。";
			fd.InitialDirectory = Properties.Settings.Default.pdfFile;
			fd.RestoreDirectory = true;
			fd.Multiselect = true;  // 複数選択を可に設定
			fd.Filter = "PDFファイル (*.PDF)|*.pdf|全てのファイル (*.*)|*.*";
			if (fd.ShowDialog() != System.Windows.Forms.DialogResult.OK)
			{
				fd.Dispose();
				return;
			}
			if (fd.FileNames.Length == 0)
			{
				return;
			}

			// PDFファイルの登録処理
			foreach (string name in fd.FileNames)
			{
				// PDFファイルかを確認
				if (!UserControl1.checkPDF(name))
				{
					System.Windows.MessageBox.Show("PDFファイルエラー", "追加", MessageBoxButton.OK, MessageBoxImage.Stop);
					continue;
				}
				// Each pdfLink is awaited before the next file is taken, so PDFs are registered
				// one at a time in selection order. The UI thread stays free while each one runs.
				switch (tabNo)
				{
					case 0:
						await uc1.pdfLink(0, name);
						break;
					case 1:
						await uc2.pdfLink(0, name);
						break;
					case 2:
						await uc3.pdfLink(0, name);
						break;
					case 3:
						await uc4.pdfLink(0, name);
						break;
					case 4:
						await uc5.pdfLink(0, name);
						break;
					case 5:
						await uc6.pdfLink(0, name);
						break;
					case 6:
						await uc7.pdfLink(0, name);
						break;
					case 7:
						await uc8.pdfLink(0, name);
						break;
				}
			}
			// 選択フォルダを保存する
			Properties.Settings.Default.pdfFile = fd.FileNames[0];
			Properties.Settings.Default.Save();
			fd.Dispose();
		}

		// --------------------------
		// タブ選択変更
		// --------------------------
		private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// 選択されたタブ番号
			tabNo = ((System.Windows.Controls.TabControl)sender).SelectedIndex;
		}

		// --------------------------
		// ソート順の選択
		// 0:登録順 1:ファイル名順 2:ランダム
		// --------------------------
		private void MenuItem_Click20(object sender, RoutedEventArgs e)
		{
			// n starts at 0, so a sender that is none of the three sort items is treated as
			// registration order.
			int n = 0;
			if (sender == Sort1) { n = 0; }
			if (sender == Sort2) { n = 1; }
			if (sender == Sort3) { n = 2; }
			// If the order is the same as before, the method returns, which avoids re-sorting all
			// eight controls and saving settings again.
			if (sortType == n)
			{
				return;
			}

			sortType = n;
			// Every control is updated, not just the current tab, so all tabs always share one
			// sort order.
			uc1.setSortType(n);
			uc2.setSortType(n);
			uc3.setSortType(n);
			uc4.setSortType(n);
			uc5.setSortType(n);
			uc6.setSortType(n);
			uc7.setSortType(n);
			uc8.setSortType(n);

			// Saving here is what Window_Loaded reads back on the next start.
			Properties.Settings.Default.sortType = n;
			Properties.Settings.Default.Save();
		}

		// --------------------------
		// タブ名設定
		// --------------------------
		private void MenuItem_Click24(object sender, RoutedEventArgs e)
		{
			Window_TabName wTabName = new Window_TabName();
			wTabName.Owner = this;
			// The dialog is given this window, which gives it access to members such as
			// SettingFile.
			wTabName.mainWindow = this;
			
			bool? dialogResult = wTabName.ShowDialog();
			// A null result, meaning the dialog closed without a DialogResult, counts as cancel.
			// Only on true are all eight titles read again from the profile, using the same
			// defaults as Window_Loaded.
			if (dialogResult ?? false)
			{
				tab1.Header = SettingFile.ReadString("設定", "tab1", "- 1 -");
				tab2.Header = SettingFile.ReadString("設定", "tab2", "- 2 -");
				tab3.Header = SettingFile.ReadString("設定", "tab3", "- 3 -");
				tab4.Header = SettingFile.ReadString("設定", "tab4", "- 4 -");
				tab5.Header = SettingFile.ReadString("設定", "tab5", "- 5 -");
				tab6.Header = SettingFile.ReadString("設定", "tab6", "- 6 -");
				tab7.Header = SettingFile.ReadString("設定", "tab7", "- 7 -");
				tab8.Header = SettingFile.ReadString("設定", "tab8", "- 8 -");
			}
		}

		// --------------------------
		// オプション
		// --------------------------
		private void MenuItem_Click25(object sender, RoutedEventArgs e)
		{
			OptionWindow wOption = new OptionWindow();
			// Setting Owner keeps the modal dialog above this window and tied to it.
			wOption.Owner = this;

			wOption.ShowDialog();
		}

		// --------------------------
		// バージョン情報
		// --------------------------
		private void MenuItem_Click26(object sender, RoutedEventArgs e)
		{
			VersionWindow wVersion = new VersionWindow();
			// As with the options window, ShowDialog blocks until the dialog is closed.
			wVersion.Owner = this;

			wVersion.ShowDialog();
		}

		// ------------------------
		// メイン画面を閉じる
		// ------------------------
		private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// app.configに保存する
			Properties.Settings.Default.WindowPlacement = WindowPlacement.GetWindowPosition(this);
			// Window placement goes to application settings, and the profile loaded in the
			// constructor is saved separately after it.
			Properties.Settings.Default.Save();

			SettingFile.Save("");
		}
	}
}
