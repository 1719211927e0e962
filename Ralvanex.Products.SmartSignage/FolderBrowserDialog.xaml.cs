/*
 * Implements a folder picker window that lists the non-hidden subfolders of one folder at a time,
 * or the logical drives when the path is not an existing directory. Every navigation path (initial
 * load, parent button, shortcut buttons, double-click, the Open button and the path text box)
 * funnels into SetCurrentFolder, which updates the labels, the list and _currentFolderInfo
 * together. CurrentFolder reads that field, and OK replaces it with the list selection, if there
 * is one, before closing with DialogResult true. The remaining handlers drag and resize the window
 * and give a link-like text block its hover and press styling.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;

namespace Ralvanex.Products.SmartSignage
{
    /// <summary>
    /// FolderBrowserDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class FolderBrowserDialog : Window
    {
        // --- フィールド --------------------------------------------------

        /// <summary>
        /// 現在のフォルダ情報を表すインスタンスを取得および設定します。
        /// </summary>
        private DialogFolderInfo _currentFolderInfo;


        // --- プロパティ --------------------------------------------------

        /// <summary>
        /// 現在のフォルダを表すフルパスを取得および設定します。
        /// </summary>
        public string CurrentFolder
        {
            get
            {
                // Before any folder has been set, this returns an empty string rather than null,
                // which GoParentButton_Click and SetCurrentFolder treat as "show drives".
                if (this._currentFolderInfo != null)
                {
                    return this._currentFolderInfo.FullPath;
                }
                else
                {
                    return string.Empty;
                }
            }
            set
            {
                // Assigning before the window is shown already fills the list; Window_Loaded then
                // reuses this folder if it still exists on disk.
                this.SetCurrentFolder(value);
            }
        }

        /// <summary>
        /// フォルダ選択ウインドウのタイトルを取得および設定します。
        /// </summary>
        public string Title
        {
            get
            {
                // The title is kept in TopLabel's content, not in the window's own caption.
                return TopLabel.Content.ToString();
            }
            set
            {
                TopLabel.Content = value;
            }
        }

        // --- コンストラクタ ----------------------------------------------

        /// <summary>
        /// FolderBrowserDialog クラスの新しいインスタンスを初期化します。
        /// </summary>
        public FolderBrowserDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// FolderBrowserDialog クラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="window">オーナーとなるウインドウ。</param>
        public FolderBrowserDialog(Window window)
        {
            this.Owner = window;
            this.InitializeComponent();
        }

        // --- メソッド ----------------------------------------------------

        /// <summary>
        /// クローズボタンをクリックしたときに実行するハンドラ。
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes a window opened with ShowDialog; false reports
            // cancellation to the caller.
            this.DialogResult = false;
        }

        /// <summary>
        /// OK ボタンをクリックしたときに実行するハンドラ。
        /// </summary>
        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            // With nothing selected, _currentFolderInfo keeps the folder currently displayed, so
            // OK then returns the open folder itself.
            DialogFolderInfo selectedItem = folder_List.SelectedItem as DialogFolderInfo;
            if (selectedItem != null)
            {
                this._currentFolderInfo = selectedItem;
            }
            this.DialogResult = true;
        }

        /// <summary>
        /// カレントディレクトリを設定します。
        /// </summary>
        /// <param name="folderPath"></param>
        public void SetCurrentFolder(string folderPath)
        {
            try
            {
                // Null becomes empty; Directory.Exists("") is false, so an empty path falls
                // through to the drive list.
                folderPath = string.IsNullOrEmpty(folderPath) ? string.Empty : folderPath;

                string[] childFolders;
                if (!Directory.Exists(folderPath))
                {
                    // For example, going up from "C:\" yields no parent, so the user lands on the
                    // list of drives.
                    childFolders = Environment.GetLogicalDrives();
                }
                else
                {
                    // SpecialFolderと判別する為に、念のためIO.Directoryクラスで動作検証。
                    folderPath = DialogFolderInfo.GetSpecialFolderPath(folderPath);

                    // folderPath may have been rewritten by GetSpecialFolderPath above, and the
                    // rewritten value is also what the text box shows later.
                    DirectoryInfo directoryInfo = new DirectoryInfo(folderPath);
                    // Any exception here, such as access denied, is swallowed by the outer catch
                    // before any UI update, so the view and _currentFolderInfo stay on the
                    // previous folder.
                    DirectoryInfo[] directories = directoryInfo.GetDirectories();
                    List<String> dirList = new List<string>();
                    foreach (DirectoryInfo dInfo in directories)
                    {
                        // 隠しディレクトリは除く。
                        if ((dInfo.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                        {
                            dirList.Add(dInfo.FullName);
                        }
                    }

                    childFolders = dirList.ToArray();
                }

                // 選択したフォルダの情報をラベル部分に表示。
                DialogFolderInfo folderInfo = DialogCommon.GetDialogFolderInfo(folderPath);
                // When no info is returned, nothing is updated and the previous folder stays
                // displayed.
                if (folderInfo != null)
                {
                    Uri imageUri = folderInfo.ImageOpenUri;
                    this.CurrentFolderImage.Source = new BitmapImage(imageUri);
                    this.CurrentFolderName.Text = folderInfo.Name;
                    // messageBox starts with the current folder's name and is later overwritten by
                    // folder_List_SelectionChanged.
                    this.messageBox.Text = folderInfo.Name;
                    this.currentFolderPathTextBox.Text = folderPath;
                    // 保持しているフォルダ情報を更新。
                    this._currentFolderInfo = folderInfo;
                    // 一覧にセット。
                    if (folderInfo.IsReady)
                    {
                        // The header is updated either way; only a ready folder gets its children
                        // listed, otherwise the list is emptied rather than left showing the old
                        // folder's contents.
                        this.SetFolderList(childFolders);
                    }
                    else
                    {
                        this.ClearFolderList();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// フォルダリストに空を設定します。
        /// </summary>
        private void ClearFolderList()
        {
            folder_List.ItemsSource = null;
        }

        /// <summary>
        /// フォルダリストにフォルダを設定します。
        /// </summary>
        /// <param name="directories">フォルダ名。</param>
        private void SetFolderList(string[] directories)
        {
            List<DialogFolderInfo> folderList = new List<DialogFolderInfo>();
            foreach (string directoryString in directories)
            {
                // One list entry per path, in the order given (drive order or GetDirectories
                // order).
                DialogFolderInfo dfi = DialogCommon.GetDialogFolderInfo(directoryString);
                folderList.Add(dfi);
            }
            folder_List.ItemsSource = folderList;
        }

        private void TopLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // DragMove throws InvalidOperationException when the left button is not down (e.g.
                // a right-click on the label); the catch absorbs it.
                this.DragMove();
            }
            catch
            {
            }
        }

        private void TextBlock_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The four TextBlock handlers give a link style: enter shows dark blue with underline,
            // left-press shows sky blue, release returns to black (the underline stays until
            // leave), and leave shows black without underline.
            TextBlock textBlock = (sender as TextBlock);
            if (textBlock != null)
            {
                Brush foreground = new SolidColorBrush(Colors.Black);
                textBlock.Foreground = foreground;
            }
            try
            {
                // Any failure to launch the external handler is ignored, so the dialog stays open
                // and usable.
                Process.Start("http://www.vendor.example/");
            }
            catch
            {
            }
        }

        private void TextBlock_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            TextBlock textBlock = (sender as TextBlock);
            if (textBlock != null)
            {
                Brush foreground = new SolidColorBrush(Colors.DeepSkyBlue);
                textBlock.Foreground = foreground;
                // A new TextDecoration defaults to an underline; FontRecommended sizes the pen
                // from the font's own suggested thickness.
                TextDecoration td = new TextDecoration();
                td.Pen = new Pen() { Brush = foreground };
                td.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                TextDecorationCollection tdc = new TextDecorationCollection();
                tdc.Add(td);
                textBlock.TextDecorations = tdc;
            }
        }

        private void TextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = (sender as TextBlock);
            if (textBlock != null)
            {
                Brush foreground = new SolidColorBrush(Colors.Black);
                textBlock.Foreground = foreground;
                textBlock.TextDecorations = null;
            }
        }

        private void TextBlock_MouseEnter(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = (sender as TextBlock);
            if (textBlock != null)
            {
                Brush foreground = new SolidColorBrush(Colors.DarkBlue);
                textBlock.Foreground = foreground;
                TextDecoration td = new TextDecoration();
                td.Pen = new Pen() { Brush = foreground };
                td.PenThicknessUnit = TextDecorationUnit.FontRecommended;
                TextDecorationCollection tdc = new TextDecorationCollection();
                tdc.Add(td);
                textBlock.TextDecorations = tdc;
            }
        }

        /// <summary>
        /// ディレクトリを選択した場合にSelectedPathを変更するためのハンドラ。
        /// </summary>
        private void dlg_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Microsoft.Win32.OpenFileDialog ofd = sender as Microsoft.Win32.OpenFileDialog;
            if (ofd != null)
            {
                string filename = ofd.FileName;
                // Cancelling FileOk keeps the file dialog open when the chosen name is a directory
                // rather than a file.
                if (Directory.Exists(filename))
                {
                    // ディレクトリが選択された場合 OnFileOKをキャンセル
                    e.Cancel = true;
                }
            }
        }

        private void folder_List_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBox listBox = sender as ListBox;
            if (listBox != null)
            {
                DialogFolderInfo folderInfo = listBox.SelectedItem as DialogFolderInfo;
                if (folderInfo != null)
                {
                    // Shows the highlighted entry's name, which is what OK will return.
                    this.messageBox.Text = folderInfo.Name;
                }
            }
        }

        private void ResizeGrip_DragDelta(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs e)
        {
            // The new size is the current rendered size plus the drag offset, e.g. width 400 with
            // HorizontalChange -30 requests 370.
            double newWidth = this.ActualWidth + e.HorizontalChange;
            double newHeight = this.ActualHeight + e.VerticalChange;
            this.TrySetSize(newWidth, newHeight);
        }
        void ResizeGrip_MouseDown(object aSender, MouseButtonEventArgs aEventArgs)
        {
            if (aEventArgs.LeftButton == MouseButtonState.Pressed && aEventArgs.RightButton == MouseButtonState.Released && aEventArgs.MiddleButton == MouseButtonState.Released)
            {
                // Capture only on a pure left press, so drag events keep reaching the grip while
                // the pointer leaves it.
                Mouse.Capture(ResizeGrip);
            }
        }
        void ResizeGrip_MouseUp(object aSender, MouseButtonEventArgs aEventArgs)
        {
            // Releases only this grip's capture and leaves capture held by any other element
            // alone.
            if (Mouse.Captured == ResizeGrip)
            {
                Mouse.Capture(null);
            }
        }
        private void TrySetSize(double aWidth, double aHeight)
        {
            // Rejects the whole change if either side is below its minimum: with MinWidth 300, a
            // request of 290 by 500 leaves both width and height unchanged.
            if ((aWidth < this.MinWidth) || (aHeight < this.MinHeight))
            {
                return;
            }
            this.Width = aWidth;
            this.Height = aHeight;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Keeps the previously set folder only if it is non-empty and still exists; otherwise
            // a default is chosen below.
            string currentFolderString = string.Empty;
            if (_currentFolderInfo != null)
            {
                currentFolderString = _currentFolderInfo.FullPath;
                if (!string.IsNullOrEmpty(currentFolderString))
                {
                    if (!Directory.Exists(currentFolderString))
                    {
                        currentFolderString = string.Empty;
                    }
                }
                else
                {
                    currentFolderString = string.Empty;
                }
            }

            if (string.IsNullOrEmpty(currentFolderString))
            {
                OperatingSystem osInfo = Environment.OSVersion;
                // Major version 6 or higher (Windows NT 6.0 onward) starts in the user profile;
                // older systems start in the personal documents folder.
                if (osInfo.Version.Major >= 6)
                {
                    currentFolderString = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                }
                else
                {
                    currentFolderString = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
            }
            this.SetCurrentFolder(currentFolderString);
        }

        private void folder_List_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox lb = sender as ListBox;
            this.OpenFolder(lb);
        }

        private void GoParentButton_Click(object sender, RoutedEventArgs e)
        {
            // GetDirectoryName("C:\Users\a") gives "C:\Users"; for a root it gives null, which
            // SetCurrentFolder turns into the drive list.
            string parentFolder = string.IsNullOrEmpty(this.CurrentFolder) ? string.Empty : System.IO.Path.GetDirectoryName(this.CurrentFolder);
            this.SetCurrentFolder(parentFolder);
        }

        private void OpenFolderButton_Click(object sender, RoutedEventArgs e)
        {
            ListBox lb = folder_List;
            this.OpenFolder(lb);
        }

        private void OpenFolder(ListBox lb)
        {
            // With no selection, double-click or the Open button does nothing.
            DialogFolderInfo folderInfo = lb.SelectedItem as DialogFolderInfo;
            if (folderInfo != null)
            {
                this.SetCurrentFolder(folderInfo.FullPath);
            }
        }

        private void MyDocumentsButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.Personal));
        }

        private void UserFolderButtton_Click(object sender, RoutedEventArgs e)
        {
            this.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        private void MyComputerButton_Click(object sender, RoutedEventArgs e)
        {
            // GetFolderPath returns an empty string for SpecialFolder.MyComputer, so this shows
            // the drive list.
            this.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.MyComputer));
        }

        private void DesktopButton_Click(object sender, RoutedEventArgs e)
        {
            this.SetCurrentFolder(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
        }

        private void currentFolderPathTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter applies the typed path; LostFocus applies it again, which simply reloads the
            // same folder.
            if (e.Key == Key.Return)
            {
                TextBox tb = sender as TextBox;
                if (tb != null)
                {
                    this.SetPathStringToTextBox(tb, tb.Text);
                }
            }
        }

        private void SetPathStringToTextBox(TextBox tb, string path)
        {
            if (tb != null)
            {
                bool isError = false;

                // Empty text counts as an error and restores the current folder's path.
                if (!string.IsNullOrEmpty(path))
                {
                    try
                    {
                        // The trailing separators are trimmed so "C:\Foo\" and "C:\Foo" resolve to
                        // the same FullName; the root keeps its own, so "C:\" stays the drive's root.
                        string root = System.IO.Path.GetPathRoot(path);
                        path = root + path.Substring(root.Length).TrimEnd('\\');
                        // とりあえずテキストボックスに入ったPathを表示してみる。
                        DirectoryInfo di = new DirectoryInfo(path);
                        // Exists is false both for missing paths and for paths naming a file, and
                        // both restore the old text.
                        if (di.Exists)
                        {
                            // FullName resolves a relative entry against the process's current
                            // directory, so "Foo" becomes an absolute path under it.
                            path = di.FullName;
                            SetCurrentFolder(path);
                            // The text box is rewritten with the normalized full path, replacing
                            // what was typed.
                            tb.Text = path;
                        }
                        else
                        {
                            isError = true;
                        }
                    }
                    catch
                    {
                        // Malformed input, such as invalid characters or an overlong path, throws
                        // in GetPathRoot or DirectoryInfo and is handled like a missing folder.
                        isError = true;
                    }
                }
                else
                {
                    isError = true;
                }

                if (isError)
                {
                    // パスを表す文字列が完成できなかった場合は現在表示しているフォルダのパスを戻す。
                    tb.Text = this._currentFolderInfo.FullPath;
                }
            }
        }

        private void currentFolderPathTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the box commits the typed text the same way pressing Enter does.
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                this.SetPathStringToTextBox(tb, tb.Text);
            }
        }
    }
}
