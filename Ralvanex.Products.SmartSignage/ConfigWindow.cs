/*
 * Runs a settings dialog that edits a BasicConfig and pushes the results to its owning MainWindow.
 * Window_Loaded keeps a copy of the config as loaded, then fills the controls from the config. OK
 * copies the control values back, saves, and has the owner reapply each setting; Close puts the
 * loaded copy back into BasicConfig instead. While the dialog is open, the position and size
 * spinners move the owner live, a preview box alternates two images to try out transitions, a
 * check box adds or removes a startup entry, and a license key can be checked and stored.
 */
using Ralvanex.Products.Fclkmcli;
using Ralvanex.Products.Fdse.Content;
using Ralvanex.Products.Fdse.Shell;
using Ralvanex.Products.Fdse.Transition;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using Transitionals.Controls;
using WinControls = System.Windows.Controls;
using Primitives = System.Windows.Controls.Primitives;
using Media = System.Windows.Media;
using System.Diagnostics;
using Ralvanex.Controls;

namespace Ralvanex.Products.SmartSignage
{
  /// <summary>
  /// ConfigWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class ConfigWindow : Window
  {
    /// <summary>
    /// Copy made in Window_Loaded by CopyTo. CloseButton_Click restores it, and OkButton_Click
    /// compares its DataFolder with the edited one. It stays null until the window has loaded.
    /// </summary>
    private BasicConfig _basicConfigStored;
    public BasicConfig BasicConfig { get; set; }

    /// <summary>
    /// Two preview images that the transition test alternates between;
    /// _currentTransitionPreviewImageIndex marks the one on screen.
    /// </summary>
    private WinControls.Image[] _transitionPreviewImages = new WinControls.Image[2];
    /// <summary>
    /// These three lists become the DataContext of the combo boxes. The selection helpers cast
    /// every item to the matching definition type, so the items must be of those types.
    /// </summary>
    private Ralvanex.Products.Fdse.Transition.TransitionList _transitionList =
      new Ralvanex.Products.Fdse.Transition.TransitionList();
    private Ralvanex.Products.Fdse.Content.ColorList _colorList =
      new Ralvanex.Products.Fdse.Content.ColorList();
    private Ralvanex.Products.Fdse.Content.StretchList _stretchList = new Ralvanex.Products.Fdse.Content.StretchList();
    private int _currentTransitionPreviewImageIndex;

    /// <summary>
    /// BasicConfig is not set here, and the license tab gets no DataContext. If BasicConfig is
    /// still null when the window loads, Window_Loaded closes the window.
    /// </summary>
    public ConfigWindow()
    {
      InitializeComponent();

      this.tabItem_VersinInfo.DataContext = this.GetVersionInfoDataContext();

      this.InitiallizeComboBox();
    }

    /// <summary>
    /// BasicConfig is assigned before the license DataContext is built, because
    /// GetRegisterdDataContext reads IsKeyAuthenticated from it.
    /// </summary>
    public ConfigWindow(BasicConfig basicConfig)
    {
      this.BasicConfig = basicConfig;

      InitializeComponent();

      this.tabItem_VersinInfo.DataContext = this.GetVersionInfoDataContext();
      this.tabItem_License.DataContext = this.GetRegisterdDataContext(basicConfig);

      this.InitiallizeComboBox();
    }

    /// <summary>
    /// Product name and version are read from the file at the running application's path. The
    /// company name is a fixed literal, not taken from that file.
    /// </summary>
    private object GetVersionInfoDataContext()
    {
      var winAppPath = BasicConfig.GetCurrentAppPath();
      var info = FileVersionInfo.GetVersionInfo(winAppPath);
      var company = "サンプル株式会社";
      var o = new
      {
        ProductName = info.ProductName,
        ProductVersion = info.ProductVersion,
        CompanyName = company
      };
      return o;
    }

    /// <summary>
    /// Returns one of two anonymous objects, registered or unregistered. Colour and visibility are
    /// plain strings, so the XAML bindings must convert them to a brush and a Visibility.
    /// </summary>
    private object GetRegisterdDataContext(BasicConfig config)
    {
      object o = null;

      if (config.IsKeyAuthenticated) {

        o = new {
          RegText = "登録済",
          ProductVersionText = "製品版",
          ProductVersionForeground = "DarkGreen",
          RegistButtonVisibility = "Hidden"
        };

      } else {

        o = new {
          RegText = "未登録",
          ProductVersionText = "無料版",
          ProductVersionForeground = "DarkOrange",
          RegistButtonVisibility = "Visible"
        };
      }

      return o;
    }

    private void InitiallizeComboBox()
    {
      this.transitionTypeComboBox.DataContext = this._transitionList;
      this.colorComboBox.DataContext = this._colorList;
      this.stretchComboBox.DataContext = this._stretchList;
    }

    /// <summary>
    /// Discards the edits by pointing BasicConfig back at the copy taken on load. The spinner
    /// handlers may have moved or resized the owner, so the owner is asked to refresh its window
    /// info before the dialog closes.
    /// </summary>
    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      this.BasicConfig = this._basicConfigStored;
      if (this.Owner != null && this.Owner is MainWindow) {
        ((MainWindow)this.Owner).ChangeWindowInfo();
      }
      this.Close();
    }

    private void OkButton_Click(object sender, RoutedEventArgs e)
    {
      // Control values must be copied into the config before Save, or the old values would be
      // written.
      this.SetControlValueToConfig();
      this.BasicConfig.Save();

      if (this.Owner != null) {
        var mainWindow = this.Owner as MainWindow;
        if (mainWindow != null) {
          mainWindow.ChangeWindowInfo();
          mainWindow.ChangeTransitionTypeOrTime();
          mainWindow.ChangeStretch();
          mainWindow.ChangeInterval();
          mainWindow.ChangeIsMediaPlayToEnd();
          mainWindow.SetBackground();
          mainWindow.SetMute();
          mainWindow.SetDefaultInternalContentEnabled();
          mainWindow.SetProductDisplayName();
          // The comparison ignores case, so changing "C:\Data" to "c:\data" counts as no change
          // and skips the directory reload.
          if (string.Compare(this._basicConfigStored.DataFolder, this.BasicConfig.DataFolder, true) != 0) {
            mainWindow.ChangeDataDirectory();
          }
        }
      }

      this.Close();
    }

    /// <summary>
    /// In WPF, DragMove throws when the left mouse button is not pressed, for example on a right
    /// click. Any exception is swallowed, so such clicks do nothing.
    /// </summary>
    private void TopLabel_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      try {
        DragMove();
      } catch {
      }
    }

    private void TextBlock_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Mouse-down turns the link blue (see TextBlock_MouseLeftButtonDown). Mouse-up sets the text
      // back to black but leaves the underline until MouseLeave clears it.
      var tb = sender as WinControls.TextBlock;
      if (tb != null) {
        Media.Brush b = new Media.SolidColorBrush(Media.Colors.Black);
        tb.Foreground = b;
      }

      try {
        // Opens the vendor page in the default browser. A failure to start the browser is ignored.
        System.Diagnostics.Process.Start("http://www.signage-vendor.example/");
      } catch {
      }
    }

    /// <summary>
    /// Pressed state of the link-style TextBlock. The underline uses a pen with the same brush as
    /// the text, so the line and the text share one colour.
    /// </summary>
    private void TextBlock_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var tb = sender as WinControls.TextBlock;
      if (tb != null) {
        Media.Brush b = new Media.SolidColorBrush(Media.Colors.DeepSkyBlue);
        tb.Foreground = b;
        var d = new System.Windows.TextDecoration();
        var p = new System.Windows.Media.Pen();
        p.Brush = b;
        d.Pen = p;
        d.PenThicknessUnit = System.Windows.TextDecorationUnit.FontRecommended;
        var ds = new System.Windows.TextDecorationCollection();
        ds.Add(d);
        tb.TextDecorations = ds;
        
      }
    }

    /// <summary>
    /// Ends the hover or pressed look by restoring black text and removing all decorations.
    /// </summary>
    private void TextBlock_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      var tb = sender as WinControls.TextBlock;
      if (tb != null) {
        Media.Brush b = new Media.SolidColorBrush(Media.Colors.Black);
        tb.Foreground = b;
        tb.TextDecorations = null;
      }
    }

    /// <summary>
    /// Hover state: dark blue text with a matching underline at the font's recommended thickness.
    /// </summary>
    private void TextBlock_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      var tb = sender as WinControls.TextBlock;
      if (tb != null) {
        Media.Brush b = new Media.SolidColorBrush(Media.Colors.DarkBlue);
        tb.Foreground = b;
        var d = new System.Windows.TextDecoration();
        var p = new System.Windows.Media.Pen();
        p.Brush = b;
        d.Pen = p;
        d.PenThicknessUnit = System.Windows.TextDecorationUnit.FontRecommended;
        var ds = new System.Windows.TextDecorationCollection();
        ds.Add(d);
        tb.TextDecorations = ds;

      }
    }

    private void openDataFolderButton_Click(object sender, RoutedEventArgs e)
    {
      // The dialog starts at the current text only if that text names an existing directory. The
      // text changes only when ShowDialog returns true, so a cancel leaves it as it was.
      var dialog = new FolderBrowserDialog(this);
      dialog.Title = "データフォルダの選択";
      var value = this.dataFolderTextBox.Text;
      if (!string.IsNullOrEmpty(value) && Directory.Exists(value)) {
        dialog.CurrentFolder = value;
      }

      var result = dialog.ShowDialog();
      if (result.HasValue && result.Value) {
        this.dataFolderTextBox.Text = dialog.CurrentFolder;
      }

    }

    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      // With no config to edit, the window closes at once rather than binding empty controls.
      if (this.BasicConfig == null) {
        this.Close();
        return;
      }

      // The copy is made before the controls are filled, so it holds the settings exactly as they
      // were when the dialog opened.
      this._basicConfigStored = this.BasicConfig.CopyTo() ;

      this.SetConfigToControls();

      this.CreateTransitionPreviewImages();
    }

    private void CreateTransitionPreviewImages()
    {
      this._transitionPreviewImages[0] = new WinControls.Image();
      // Relative URIs are resolved against the application's base location. Image 0 is shown
      // first, to match the index reset below.
      var uri1 = new Uri(@"Images/SmartSignage240.png", UriKind.Relative);
      var image1 = new Media.Imaging.BitmapImage(uri1);
      this._transitionPreviewImages[0].Source = image1;

      this._transitionPreviewImages[1] = new WinControls.Image();
      var uri2 = new Uri(@"Images/kofuku240.png", UriKind.Relative);
      var image2 = new Media.Imaging.BitmapImage(uri2);
      this._transitionPreviewImages[1].Source = image2;

      this.transitionBox.Content = this._transitionPreviewImages[0];
      this._currentTransitionPreviewImageIndex = 0;
    }

    private void SetConfigToControls()
    {
      // The position and size controls are shown only while the owner is in normal state. The
      // spinner handlers also apply values only in that state.
      if (this.Owner != null && this.Owner is MainWindow) {
        var mw = (MainWindow)this.Owner;
        if (mw.WindowState == WindowState.Normal) {
          this.winCfgGrid.Visibility = System.Windows.Visibility.Visible;
        } else {
          this.winCfgGrid.Visibility = System.Windows.Visibility.Collapsed;
        }
      }

      this.dataFolderTextBox.Text = this.BasicConfig.DataFolder;
      this.locationLeftNud.Value = this.BasicConfig.Left;
      this.locationTopNud.Value = this.BasicConfig.Top;
      this.sizeWidthNud.Value = this.BasicConfig.Width;
      this.sizeHeightNud.Value = this.BasicConfig.Height;
      this.topmostCheckBox.IsChecked = this.BasicConfig.TopMost;
      this.defaultIntervalNud.Value = this.BasicConfig.DefaultInterval;
      this.moviePlayToEndCheckBox.IsChecked = this.BasicConfig.MoviePlayToEnd;
      this.transitionTimeNud.Value = this.BasicConfig.DefaultTransitionTime;
      this.muteCheckBox.IsChecked = this.BasicConfig.Mute;
      this.hideCursorCheckBox.IsChecked = this.BasicConfig.HideCursor;

      // Each helper selects the first item that matches. If nothing matches, the combo box keeps
      // whatever it had selected before.
      this.SelectTransitionTypesAtComboBox(this.BasicConfig.DefaultTraysitionType);
      this.SelectBackgroundColorAtComboBox(this.BasicConfig.BackgroundColor);
      this.SelectStretchAtComboBox(this.BasicConfig.Stretch);

      // The check box shows whether a startup entry actually exists on disk, not a stored setting.
      this.startupCheckBox.IsChecked = this.IsExistStartupShortCut();
    }

    private void SelectTransitionTypesAtComboBox(TransitionTypes type)
    {
      foreach (var item in this.transitionTypeComboBox.Items) {
        // The cast throws InvalidCastException if an item is not a TransitionDefinition.
        var def = (Ralvanex.Products.Fdse.Transition.TransitionDefinition)item;
        if (def.TransitionType == type) {
          this.transitionTypeComboBox.SelectedItem = def;
          break;
        }
      }
    }

    private void SelectBackgroundColorAtComboBox(string hex)
    {
      foreach (var item in this.colorComboBox.Items) {
        var def = (Ralvanex.Products.Fdse.Content.ColorDefinition)item;
        // The hex match ignores case, so "#ff000000" selects an item stored as "#FF000000".
        if (string.Compare(def.Hex, hex, true) == 0) {
          this.colorComboBox.SelectedItem = def;
          break;
        }
      }
    }

    private void SelectStretchAtComboBox(Stretch stretch)
    {
      foreach (var item in this.stretchComboBox.Items) {
        var def = (Ralvanex.Products.Fdse.Content.StretchDefinition)item;
        if (def.Stretch == stretch) {
          this.stretchComboBox.SelectedItem = def;
          break;
        }
      }
    }
    

    /// <summary>
    /// Copies every control back into BasicConfig. A check box in the indeterminate state
    /// (IsChecked null) is stored as false. The three combo-box reads cast SelectedItem directly,
    /// so each combo box needs a selection.
    /// </summary>
    private void SetControlValueToConfig()
    {
      this.BasicConfig.DataFolder = this.dataFolderTextBox.Text;
      this.BasicConfig.Left = this.locationLeftNud.Value;
      this.BasicConfig.Top = this.locationTopNud.Value;
      this.BasicConfig.Width = this.sizeWidthNud.Value;
      this.BasicConfig.Height = this.sizeHeightNud.Value;
      this.BasicConfig.TopMost = this.topmostCheckBox.IsChecked.HasValue ? this.topmostCheckBox.IsChecked.Value : false;
      this.BasicConfig.DefaultInterval = this.defaultIntervalNud.Value;
      this.BasicConfig.MoviePlayToEnd = this.moviePlayToEndCheckBox.IsChecked.HasValue ? this.moviePlayToEndCheckBox.IsChecked.Value : false;
      this.BasicConfig.DefaultTraysitionType = ((TransitionDefinition)this.transitionTypeComboBox.SelectedItem).TransitionType;
      this.BasicConfig.DefaultTransitionTime = this.transitionTimeNud.Value;
      this.BasicConfig.BackgroundColor = ((ColorDefinition)this.colorComboBox.SelectedItem).Hex;
      this.BasicConfig.Stretch = ((StretchDefinition)this.stretchComboBox.SelectedItem).Stretch;
      this.BasicConfig.Mute = this.muteCheckBox.IsChecked.HasValue ? this.muteCheckBox.IsChecked.Value : false;
      this.BasicConfig.HideCursor = this.hideCursorCheckBox.IsChecked.HasValue ? this.hideCursorCheckBox.IsChecked.Value : false;
    }

    private void CompanyButton_Click(object sender, RoutedEventArgs e)
    {
      try{
        System.Diagnostics.Process.Start("http://www.signage-vendor.example/");
      }catch{
      }
    }

    private void ProductHpButton_Click(object sender, RoutedEventArgs e)
    {
      try{
        System.Diagnostics.Process.Start("http://www.signage-vendor.example/software/product/smartsignage/");
      }catch{
      }
    }

    private void dataFolderTextBox_LostFocus(object sender, RoutedEventArgs e)
    {
      // Hides the full-path popup opened by dataFolderTextBox_PreviewMouseLeftButtonDown once the
      // text box loses focus.
      this.dataFolderPopup.IsOpen = false;
    }

    /// <summary>
    /// Clicking the popup itself also closes it.
    /// </summary>
    private void Popup_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      var popup = sender as Primitives.Popup;
      if (popup != null) {
        popup.IsOpen = false;
      }
    }

    private void dataFolderTextBox_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
    {
      // Shows the full path in a popup on click, which helps when the text box is too narrow.
      // Nothing opens when the box is empty.
      var tb = sender as WinControls.TextBox;
      if (tb != null) {
        if (!string.IsNullOrEmpty(tb.Text)) {
          dataFolderPopupLabel.Content = tb.Text;
          this.dataFolderPopup.IsOpen = true;
        }
      }
    }

    /// <summary>
    /// Moves the owner as soon as the spinner changes. A maximized or minimized owner is left
    /// alone, so its state is kept.
    /// </summary>
    private void locationTopNud_ValueChanged(object sender, Ralvanex.Controls.ValueChangedEventArgs e)
    {
      if (this.Owner != null && this.Owner is MainWindow) {
        var mw = (MainWindow)this.Owner;
        if (mw.WindowState == WindowState.Normal) {
          mw.Top = (double)e.NewValue;
        }
      }
    }

    private void locationLeftNud_ValueChanged(object sender, Ralvanex.Controls.ValueChangedEventArgs e)
    {
      if (this.Owner != null && this.Owner is MainWindow) {
        var mw = (MainWindow)this.Owner;
        if (mw.WindowState == WindowState.Normal) {
          mw.Left = (double)e.NewValue;
        }
      }
    }

    private void sizeHeightNud_ValueChanged(object sender, Ralvanex.Controls.ValueChangedEventArgs e)
    {
      if (this.Owner != null && this.Owner is MainWindow) {
        var mw = (MainWindow)this.Owner;
        if (mw.WindowState == WindowState.Normal) {
          mw.Height = (double)e.NewValue;
        }
      }
    }

    private void sizeWidthNud_ValueChanged(object sender, Ralvanex.Controls.ValueChangedEventArgs e)
    {
      if (this.Owner != null && this.Owner is MainWindow) {
        var mw = (MainWindow)this.Owner;
        if (mw.WindowState == WindowState.Normal) {
          mw.Width = (double)e.NewValue;
        }
      }
    }

    /// <summary>
    /// Runs after the test transition finishes. The index moves on to the image now shown, wrapping
    /// 1 to 0 with two images. The test button is enabled again only here.
    /// </summary>
    private void transitionBox_TransitionEnded(object sender, TransitionEventArgs e)
    {
      this._currentTransitionPreviewImageIndex++;
      if (this._currentTransitionPreviewImageIndex >= this._transitionPreviewImages.Length) {
        this._currentTransitionPreviewImageIndex = 0;
      }

      this.transitionTestButton.IsEnabled = true;
    }

    /// <summary>
    /// Looks at the next image without changing the index: with index 1 and length 2, idx becomes 2
    /// and wraps to 0.
    /// </summary>
    private WinControls.Image GetNextTransitionImage()
    {
      int idx = this._currentTransitionPreviewImageIndex + 1;
      if (idx >= this._transitionPreviewImages.Length) {
        idx = 0;
      }

      return this._transitionPreviewImages[idx];
    }

    private void transitionTestButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      ((WinControls.Control)sender).IsEnabled = false;
      // The button stays disabled until transitionBox_TransitionEnded, so a second click cannot
      // start an overlapping preview.
      var transDef = (Ralvanex.Products.Fdse.Transition.TransitionDefinition)transitionTypeComboBox.SelectedItem;
      var type = transDef.TransitionType;
      transitionBox.Transition = Ralvanex.Products.Fdse.Transition.TransitionUtility.GetTransitionObj(type);

      var second = transitionTimeNud.Value;
      // A duration is set only for a positive time and a transition type that has a duration.
      // Otherwise the transition object keeps its own default.
      if (second > 0 && Ralvanex.Products.Fdse.Transition.TransitionUtility.HasDuration(type)) {
        transitionBox.Transition.Duration = new Duration(TimeSpan.FromSeconds(second));
      }

      // Setting new content is what starts the transition from the current image to the next one.
      transitionBox.Content = GetNextTransitionImage();
    }

    private void transitionTypeComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
    {
      var cb = sender as System.Windows.Controls.ComboBox;
      if (cb != null) {
        // The type is found from the selected value's text through TransitionNames, not from the
        // selected definition object.
        var description = cb.SelectedValue.ToString();
        var type = Ralvanex.Products.Fdse.Transition.TransitionNames.GetTransitionType(description);
        
        if (Ralvanex.Products.Fdse.Transition.TransitionUtility.HasDuration(type)) {
          this.transitionTimeGrid.Visibility = System.Windows.Visibility.Visible;
        } else {
          // Hidden, unlike Collapsed, keeps the grid's space, so the layout does not shift between
          // types.
          this.transitionTimeGrid.Visibility = System.Windows.Visibility.Hidden;
        }
        
      }
    }

    private void transparentButton_Click(object sender, System.Windows.RoutedEventArgs e)
    {
      // Selects the colour entry whose hex has alpha zero, if the list contains one. If not, the
      // selection stays the same.
      this.SelectBackgroundColorAtComboBox("#00FFFFFF");
    }

    private void startupCheckBox_Click(object sender, RoutedEventArgs e)
    {
      var cb = sender as System.Windows.Controls.CheckBox;
      if (cb == null) return;

      // If creating or removing the entry fails, the check box is flipped back, so it keeps
      // matching what is on disk.
      var isChecked = cb.IsChecked.HasValue ? cb.IsChecked.Value : false;
      if (isChecked) {
        if (!this.CreateStartupShorcut()) {
          cb.IsChecked = false;
        }
      } else {
        if (!this.RemoveStartupShortcut()) {
          cb.IsChecked = true;
        }
      }
    }

    /// <summary>
    /// Tries every deletion even after one fails and counts the failures; it returns false if any
    /// deletion threw. File.Delete does not throw for a file that does not exist, so a missing
    /// entry is not a failure.
    /// </summary>
    private bool RemoveStartupShortcut()
    {
      int fail = 0;

      var appRefPath = this.GetStartupFilePathForAppRef();
      try {
        File.Delete(appRefPath);
      } catch {
        fail++;
      }

      // 実行ファイルを対象とするショートカットをすべて削除
      var path = BasicConfig.GetCurrentAppPath();
      // Removes every shortcut that ShortCut reports as targeting the running executable, not just
      // one.
      var shortCuts = ShortCut.GetShortCutByTargetPath(path);
      if (shortCuts != null) {
        foreach (var sh in shortCuts) {
          try {
            File.Delete(sh.ShortcutFilePath);
          } catch {
            fail++;
          }
        }
      }
      
      if (fail > 0) {
        return false;
      }

      return true;
    }

    /// <summary>
    /// First tries to copy the application-reference file from the Programs menu into the Startup
    /// folder, overwriting any copy already there. If that file is missing or the copy fails, it
    /// falls back to a shortcut to the executable and reports success if one already exists.
    /// </summary>
    private bool CreateStartupShorcut()
    {
      var refFile = this.GetApplicationReferenceFilePath();
      if (File.Exists(refFile)) {
        var dstPath = this.GetStartupFilePathForAppRef();
        try{
          File.Copy(refFile, dstPath, true);
          return true;
        }catch{
        }
      }

      var shortCutExePath = BasicConfig.GetCurrentAppPath();
      if (ShortCut.IsExistStartupShortCut(shortCutExePath)) {
        return true;
      }

      return ShortCut.CreateStartupShortCut(shortCutExePath, "SmartSignage");
    }

    /// <summary>
    /// This gives Programs\Ralvanex\SmartSignage\SmartSignage.appref-ms.
    /// </summary>
    private string GetApplicationReferenceFilePath()
    {
      string path = Environment.GetFolderPath (System.Environment.SpecialFolder.Programs);
      var companyName = "Ralvanex";
      path = System.IO.Path.Combine(path, companyName);

      var productName = "SmartSignage";
      path = System.IO.Path.Combine(path, productName);

      var fileName = productName + ".appref-ms";
      path = System.IO.Path.Combine(path, fileName);
      return path;
    }

    /// <summary>
    /// Puts the same file name as the application-reference file into the current user's Startup
    /// folder.
    /// </summary>
    private string GetStartupFilePathForAppRef()
    {
      string path = Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
      var fileName = System.IO.Path.GetFileName(this.GetApplicationReferenceFilePath());
      path = System.IO.Path.Combine(path, fileName);

      return path;
    }

    /// <summary>
    /// Either a copied reference file or a shortcut to the executable counts as a startup entry,
    /// which matches the two kinds that CreateStartupShorcut can make.
    /// </summary>
    private bool IsExistStartupShortCut()
    {
      var appRefPath = this.GetStartupFilePathForAppRef();
      if (File.Exists(appRefPath)) {
        return true;
      }

      var path = BasicConfig.GetCurrentAppPath();
      return ShortCut.IsExistStartupShortCut(path);
    }

    private void helpButton_Click(object sender, RoutedEventArgs e)
    {
      var url = "http://www.signage-vendor.example/software/support/smartsignage/help/";
      try{
        System.Diagnostics.Process.Start(url);
      }catch{
      }
    }

    /// <summary>
    /// Shows a semi-transparent blue border while something is dragged over the box. Handled is
    /// true only for file drops, so only those are taken over here.
    /// </summary>
    private void dataFolderTextBox_PreviewDragOver(object sender, DragEventArgs e)
    {
      this.dataFolderBorder.BorderBrush = new Media.SolidColorBrush(Media.Color.FromArgb(128, 0, 0, 255));
      e.Handled = e.Data.GetDataPresent(DataFormats.FileDrop);
    }

    private void dataFolderTextBox_Drop(object sender, DragEventArgs e)
    {
      // The highlight is cleared on drop and on drag leave.
      this.dataFolderBorder.BorderBrush = new Media.SolidColorBrush(Media.Colors.Transparent);

      var data = e.Data.GetData(DataFormats.FileDrop) as string[];
      if (data != null) {
        // Only the first dropped item is used. If it is a file, its folder is used instead:
        // dropping C:\media\a.jpg sets C:\media. If neither path exists, the text is left
        // unchanged.
        string path = data[0];
        if (!Directory.Exists(path)) {
          path = Path.GetDirectoryName(path);
          if (!Directory.Exists(path)) {
            path = string.Empty;
          }
        }

        if (!string.IsNullOrEmpty(path)) {
          this.dataFolderTextBox.Text = path;
        }
      }
    }

    private void dataFolderTextBox_PreviewDragLeave(object sender, DragEventArgs e)
    {
      this.dataFolderBorder.BorderBrush = new Media.SolidColorBrush(Media.Colors.Transparent);
    }

    /// <summary>
    /// Checks the typed key without storing it. A valid key reveals the register button, and an
    /// invalid one shows the failure text.
    /// </summary>
    private void inputLicenseKeyTextBox_TextValidated(object sender, InputLicenseKeyTextBoxEventArgs e)
    {
      var key = this.BasicConfig.AuthenticateKey;
      var text = e.Text;
      bool isAuthenticate;
      key.authenticateNotStore(text, out isAuthenticate);
      
      if (isAuthenticate) {
        this.RegistLicenseKeyButton.Visibility = System.Windows.Visibility.Visible;
      } else {
        this.ResultOfAuthenticationTextBox.Visibility = System.Windows.Visibility.Visible;
      }
    }

    private void inputLicenseKeyTextBox_TextChanging(object sender, InputLicenseKeyTextBoxEventArgs e)
    {
      // Both results are hidden while the key is being edited, so a result for older text is never
      // shown.
      this.RegistLicenseKeyButton.Visibility = System.Windows.Visibility.Hidden;
      this.ResultOfAuthenticationTextBox.Visibility = System.Windows.Visibility.Hidden;
    }

    /// <summary>
    /// The key is checked again from the text box and then stored. On success, the flag is set in
    /// memory and the license tab is rebuilt in its registered state. A failed store shows an error
    /// dialog. An invalid key does nothing.
    /// </summary>
    private void RegistLicenseKeyButton_Click(object sender, RoutedEventArgs e)
    {
      var key = this.BasicConfig.AuthenticateKey;
      var text = this.inputLicenseKeyTextBox.Text;
      bool isAuthenticate;
      key.authenticateNotStore(text, out isAuthenticate);
      if (isAuthenticate) {
        if (key.Store(text)) {
          this.BasicConfig.IsKeyAuthenticated = true;
          this.tabItem_License.DataContext = this.GetRegisterdDataContext(this.BasicConfig);
          this.inputLicenseKeyTextBox.ClearAndSetRegistered();
        } else {
          var msg = "ライセンスキーを書き込めません。";
          MessageBox.Show(this, msg, "エラー", MessageBoxButton.OK, MessageBoxImage.Error);
        }
      }
    }
  }
}
