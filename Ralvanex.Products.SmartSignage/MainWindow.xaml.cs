/*
 * Hosts a borderless signage window: on load it applies the geometry stored in BasicConfig and
 * builds a Manipurator that plays content from the data folder into TransitionBox. It then starts
 * a timer that fades the UIGrid control overlay out after three idle seconds. The internal Change
 * and Set methods push edited BasicConfig values into the window or the player. Mouse drags, touch
 * manipulation and the corner thumbs move or resize the window unless Fixed is set. A message hook
 * adjusts some window position changes, and closing copies the geometry and data folder back into
 * BasicConfig and saves it.
 */
namespace Ralvanex.Products.SmartSignage
{
    using Ralvanex.Products.Fdse.Content;
    using Ralvanex.Utilites;
    using System;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;

    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            try
            {
                // The config is created before InitializeComponent. Any exception from either step
                // is only shown in a message box, and the window continues without a rethrow.
                this._basicConfig = new BasicConfig();
                this.InitializeComponent();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Applies the stored geometry and Topmost, changing only properties that differ. It then
        /// passes the resulting size to the player, if one exists, and refreshes the pin button.
        /// Window_Loaded calls it before the player is built, so the null check matters there.
        /// </summary>
        internal void ChangeWindowInfo()
        {
            if (base.WindowState != this._basicConfig.WindowState)
            {
                base.WindowState = this._basicConfig.WindowState;
            }
            if (base.Left != this._basicConfig.Left)
            {
                base.Left = this._basicConfig.Left;
            }
            if (base.Top != this._basicConfig.Top)
            {
                base.Top = this._basicConfig.Top;
            }
            if (base.Width != this._basicConfig.Width)
            {
                base.Width = this._basicConfig.Width;
            }
            if (base.Height != this._basicConfig.Height)
            {
                base.Height = this._basicConfig.Height;
            }
            if (base.Topmost != this._basicConfig.TopMost)
            {
                base.Topmost = this._basicConfig.TopMost;
            }
            if (this._manipurator != null)
            {
                this._manipurator.Width = base.Width;
                this._manipurator.Height = base.Height;
            }
            this.SetFixedButton();
        }

        /// <summary>
        /// This and the other Change and Set methods below use _manipurator without a null check,
        /// so they rely on Window_Loaded having run.
        /// </summary>
        internal void ChangeIsMediaPlayToEnd()
        {
            this._manipurator.DefaultIsPlayToEnd = this._basicConfig.MoviePlayToEnd;
        }

        internal void ChangeStretch()
        {
            this._manipurator.DefaultStretch = this._basicConfig.Stretch;
        }

        internal void ChangeInterval()
        {
            this._manipurator.DefaultInterval = this._basicConfig.DefaultInterval;
        }

        internal void ChangeDataDirectory()
        {
            this._manipurator.DataDirectory = this._basicConfig.DataFolder;
        }

        /// <summary>
        /// Hook needs the window handle, which exists by Loaded.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this._lastWindowState = base.WindowState;
            this.Hook();
            // Geometry is applied before the Manipurator is built, so the player starts with the
            // stored Width and Height rather than the XAML defaults.
            this.ChangeWindowInfo();
            this.SetBackground();
            base.DataContext = new { ProductName = "Ralvanex " + this.GetProductName() };
            this._manipurator = new Manipurator(this.TransitionBox, this._basicConfig.DataFolder, this._basicConfig.DefaultInterval, this._basicConfig.DefaultTraysitionType, this._basicConfig.DefaultTransitionTime, this._basicConfig.Stretch, base.Width, base.Height, this._basicConfig.Mute, this._basicConfig.MoviePlayToEnd, "SmartSignage");
            // Internal content is enabled exactly when the key is not authenticated.
            // SetDefaultInternalContentEnabled repeats this rule after the config changes.
            this._manipurator.DefaultInternalContentEnabled = !this._basicConfig.IsKeyAuthenticated;
            this._manipurator.StatusLabel = this.StatusLabel;
            this._manipurator.EmptyDataDirectory += new Manipurator.EmptyDataDirectoryEventHandler(this._manipurator_EmptyDataDirectory);
            this._manipurator.Start();
            // With a 10 ms interval, the idle check in _timer_Tick runs about a hundred times a
            // second.
            this._timer = new DispatcherTimer();
            this._timer.Interval = new TimeSpan(0, 0, 0, 0, 10);
            this._timer.Tick += new EventHandler(this._timer_Tick);
            this._timer.Start();
        }

        /// <summary>
        /// Gives "SmartSignage" when authenticated or when there is no config, and "SmartSignage -
        /// Free -" otherwise. The data context prefixes the result with "Ralvanex ".
        /// </summary>
        private string GetProductName()
        {
            string text = "SmartSignage";
            if (this._basicConfig != null && !this._basicConfig.IsKeyAuthenticated)
            {
                text += " - Free -";
            }
            return text;
        }

        /// <summary>
        /// Answers the player's request for a folder when its data directory is empty. The chosen
        /// folder is both stored in the config and returned to the player. On cancel it returns an
        /// empty string and leaves the config unchanged.
        /// </summary>
        private string _manipurator_EmptyDataDirectory()
        {
            FolderBrowserDialog folderBrowserDialog = new FolderBrowserDialog(this);
            if (folderBrowserDialog.ShowDialog() == true)
            {
                string currentFolder = folderBrowserDialog.CurrentFolder;
                this._basicConfig.DataFolder = currentFolder;
                return currentFolder;
            }
            return string.Empty;
        }

        internal void SetBackground()
        {
            BrushConverter brushConverter = new BrushConverter();
            // The configured string must be one that BrushConverter reads as a solid colour, such
            // as a colour name or a #AARRGGBB value. Otherwise the conversion or the cast throws.
            this.MainElement.Background = (SolidColorBrush)brushConverter.ConvertFromString(this._basicConfig.BackgroundColor);
        }

        internal void ChangeTransitionTypeOrTime()
        {
            this._manipurator.DefaultTransitionType = this._basicConfig.DefaultTraysitionType;
            this._manipurator.DefaultTransitionTime = this._basicConfig.DefaultTransitionTime;
            // The new type and time are set first, so SetTransition builds the transition from
            // both updated values.
            this._manipurator.SetTransition();
        }

        internal void SetMute()
        {
            this._manipurator.Mute = this._basicConfig.Mute;
        }

        internal void SetDefaultInternalContentEnabled()
        {
            this._manipurator.DefaultInternalContentEnabled = !this._basicConfig.IsKeyAuthenticated;
        }

        internal void SetProductDisplayName()
        {
            base.DataContext = new { ProductName = "Ralvanex " + this.GetProductName() };
        }

        /// <summary>
        /// DragMove throws when the left button is no longer down, so the exception is swallowed. A
        /// click that arrives while Fixed is set does nothing beyond the base handler.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            if (!this._basicConfig.Fixed)
            {
                try
                {
                    base.DragMove();
                }
                catch
                {
                }
            }
        }

        protected override void OnManipulationStarting(ManipulationStartingEventArgs e)
        {
            if (!this._basicConfig.Fixed)
            {
                // Touch gestures that start while the overlay is not fully visible are cancelled.
                // The container is then set to the window, so deltas are measured in window
                // coordinates.
                if (this.UIGrid.Opacity < 1.0)
                {
                    e.Cancel();
                }
                e.ManipulationContainer = this;
                e.Handled = true;
                base.OnManipulationStarting(e);
            }
        }

        protected override void OnManipulationDelta(ManipulationDeltaEventArgs e)
        {
            if (!this._basicConfig.Fixed)
            {
                // Each axis is applied only if the new size stays within the Min and Max limits.
                // For example, Width 800 with expansion.X 20 and MaxWidth 1920 becomes 820, while
                // a step past a limit is dropped rather than clamped.
                Vector expansion = e.DeltaManipulation.Expansion;
                double width = base.Width + expansion.X;
                if (width != base.Width && width >= base.MinWidth && width <= base.MaxWidth)
                {
                    base.Width += expansion.X;
                }
                double height = base.Height + expansion.Y;
                if (height != base.Height && height >= base.MinHeight && height <= base.MaxHeight)
                {
                    base.Height += expansion.Y;
                }
            }
            // The event is marked handled even when Fixed is set.
            e.Handled = true;
            base.OnManipulationDelta(e);
        }

        private void BottomRightThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (base.WindowState == WindowState.Normal && !this._basicConfig.Fixed)
            {
                this.ChangeWindowSize(e.HorizontalChange, e.VerticalChange);
            }
        }

        private void BottomLeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!this._basicConfig.Fixed)
            {
                this.ChangeWindowSize(e.HorizontalChange, e.VerticalChange, true, false);
            }
        }

        private void TopLeftThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            if (!this._basicConfig.Fixed)
            {
                this.ChangeWindowSize(e.HorizontalChange, e.VerticalChange, true, true);
            }
        }

        private void ChangeWindowSize(double width, double height)
        {
            this.ChangeWindowSize(width, height, false, false);
        }

        /// <summary>
        /// The deltas come from a Thumb drag. On the left or top edge, dragging outward gives a
        /// negative delta, so the delta is negated to grow the size. Left or Top is then shifted
        /// back by the same amount to keep the opposite edge still. For example, Left 100, Width
        /// 800 and a drag of -30 give Width 830 and Left 70. Results at or below Min snap to Min,
        /// and results at or above Max snap to Max, without moving the edge.
        /// </summary>
        private void ChangeWindowSize(double width, double height, bool moveLeft, bool moveTop)
        {
            if (base.WindowState == WindowState.Normal)
            {
                if (moveLeft)
                {
                    width *= -1.0;
                }
                if (base.Width + width > base.MinWidth)
                {
                    if (base.Width + width < base.MaxWidth)
                    {
                        base.Width += width;
                        if (moveLeft)
                        {
                            base.Left -= width;
                        }
                    }
                    else
                    {
                        base.Width = base.MaxWidth;
                    }
                }
                else
                {
                    base.Width = base.MinWidth;
                }
                if (moveTop)
                {
                    height *= -1.0;
                }
                if (base.Height + height > base.MinHeight)
                {
                    if (base.Height + height < base.MaxHeight)
                    {
                        base.Height += height;
                        if (moveTop)
                        {
                            base.Top -= height;
                            return;
                        }
                    }
                    else
                    {
                        base.Height = base.MaxHeight;
                        return;
                    }
                }
                else
                {
                    base.Height = base.MinHeight;
                }
            }
        }

        private void TopBottomLabel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed && !this._basicConfig.Fixed)
            {
                try
                {
                    base.DragMove();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// The timer is stopped and the player closed before saving, so neither acts on the window
        /// during shutdown.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this._timer.Stop();
            this._manipurator.Close();
            this.SaveBasicInfo();
        }

        private void SaveBasicInfo()
        {
            this.SetWindowInfoToBasicConfig();
            // The player's directory is copied back because it can differ from the config's.
            this._basicConfig.DataFolder = this._manipurator.DataDirectory;
            this._basicConfig.Save();
        }

        /// <summary>
        /// The timer stops while the tick runs and restarts at the end, so ticks do not pile up.
        /// Hiding starts only from full opacity, after more than 3000 ms since the controls were
        /// last shown, and while no control element is under the pointer. The int subtraction also
        /// works across a TickCount wrap. For example, if the controls were shown at 10000, a tick
        /// at 13001 starts the one-second fade-out.
        /// </summary>
        private void _timer_Tick(object sender, EventArgs e)
        {
            this._timer.Stop();
            int tickCount = Environment.TickCount;
            if (this.UIGrid.Opacity >= 1.0 && tickCount - this._lastTicks.ControlElementsShown > 3000 && !this._controlElementOperating)
            {
                // Resetting the timestamp, together with the full-opacity test, keeps the fade-out
                // from restarting on every tick during the fade.
                this._lastTicks.ControlElementsShown = Environment.TickCount;
                this.HideControlElements();
            }
            this._timer.Start();
        }

        private void HideControlElements()
        {
            this.FadeControlElements(1.0, 0.0, 1000.0);
            if (this._basicConfig.HideCursor)
            {
                base.Cursor = Cursors.None;
            }
        }

        /// <summary>
        /// The fade starts from the current opacity, so an overlay at 0.4 partway through a
        /// fade-out returns to 1.0 in 200 ms. Updating the timestamp restarts the three-second idle
        /// period.
        /// </summary>
        private void ShowControlElements()
        {
            base.Cursor = null;
            this._lastTicks.ControlElementsShown = Environment.TickCount;
            double opacity = this.UIGrid.Opacity;
            if (opacity < 1.0)
            {
                this.FadeControlElements(opacity, 1.0, 200.0);
            }
            this._lastTicks.ControlElementsShown = Environment.TickCount;
        }

        /// <summary>
        /// A new storyboard replaces any running fade on UIGrid, so a fade-in can interrupt a
        /// fade-out partway through.
        /// </summary>
        private void FadeControlElements(double fromOpacity, double toOpacity, double durationMilliseconds)
        {
            Storyboard storyboard = new Storyboard();
            DoubleAnimation doubleAnimation = new DoubleAnimation(fromOpacity, toOpacity, new Duration(TimeSpan.FromMilliseconds(durationMilliseconds)));
            Storyboard.SetTargetProperty(doubleAnimation, new PropertyPath(UIElement.OpacityProperty));
            Storyboard.SetTargetName(doubleAnimation, "UIGrid");
            storyboard.Children.Add(doubleAnimation);
            base.BeginStoryboard(storyboard);
        }

        /// <summary>
        /// Any mouse button release shows the controls and the cursor again.
        /// </summary>
        protected override void OnMouseUp(MouseButtonEventArgs e)
        {
            this.ShowControlElements();
            e.Handled = true;
            base.OnMouseUp(e);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            base.Close();
        }

        private void MaxButton_Click(object sender, RoutedEventArgs e)
        {
            if (base.WindowState == WindowState.Maximized)
            {
                base.WindowState = WindowState.Normal;
            }
            else
            {
                base.WindowState = WindowState.Maximized;
            }
        }

        /// <summary>
        /// While the pointer is over a control element, _controlElementOperating keeps _timer_Tick
        /// from hiding the overlay.
        /// </summary>
        private void ControlElement_MouseEnter(object sender, MouseEventArgs e)
        {
            this._controlElementOperating = true;
            this.ShowControlElements();
        }

        private void ControlElement_MouseLeave(object sender, MouseEventArgs e)
        {
            this._controlElementOperating = false;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The maximize button's glyph swaps here: when maximized, the two NormalRect shapes
            // show, and otherwise MaxRect shows.
            if (base.WindowState == WindowState.Maximized)
            {
                this.MaxRect.Opacity = 0.0;
                this.NormalRect1.Opacity = 1.0;
                this.NormalRect2.Opacity = 1.0;
            }
            else
            {
                this.NormalRect1.Opacity = 0.0;
                this.NormalRect2.Opacity = 0.0;
                this.MaxRect.Opacity = 1.0;
            }
            this._lastWindowState = base.WindowState;
            if (base.WindowState == WindowState.Normal)
            {
                this.MaxButton.ToolTip = Properties.Resources.MaxButtonToolTip_Maxmize;
            }
            else
            {
                this.MaxButton.ToolTip = Properties.Resources.MaxButtonToolTip_Normalize;
            }
            // Keeps the player's size matched to every window resize, including thumb, touch and
            // maximize changes.
            if (this._manipurator != null)
            {
                this._manipurator.Width = base.Width;
                this._manipurator.Height = base.Height;
            }
        }

        private void FixedButton_Click(object sender, RoutedEventArgs e)
        {
            this._basicConfig.Fixed = !this._basicConfig.Fixed;
            this.SetFixedButton();
        }

        /// <summary>
        /// Copies the live geometry into the config, for saving or for the settings dialog.
        /// </summary>
        private void SetWindowInfoToBasicConfig()
        {
            this._basicConfig.Left = base.Left;
            this._basicConfig.Top = base.Top;
            this._basicConfig.Width = base.Width;
            this._basicConfig.Height = base.Height;
            this._basicConfig.TopMost = base.Topmost;
            this._basicConfig.WindowState = base.WindowState;
        }

        /// <summary>
        /// The pin is drawn at 0 degrees when Fixed and at 90 degrees when free, and the tooltip
        /// changes to match.
        /// </summary>
        private void SetFixedButton()
        {
            if (this._basicConfig.Fixed)
            {
                this.PinRotate.Angle = 0.0;
                this.FixedButton.ToolTip = Properties.Resources.FixedButtonToolTip_Release;
                return;
            }
            this.PinRotate.Angle = 90.0;
            this.FixedButton.ToolTip = Properties.Resources.FixedButtonToolTip_Normal;
        }

        private void ConfigButton_Click(object sender, RoutedEventArgs e)
        {
            // The current geometry is written first, so the modal config window starts from the
            // window's live position and size.
            this.SetWindowInfoToBasicConfig();
            ConfigWindow configWindow = new ConfigWindow(this._basicConfig);
            configWindow.Owner = this;
            configWindow.ShowDialog();
        }

        private void Hook()
        {
            HwndSource hwndSource = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            hwndSource.AddHook(new HwndSourceHook(MainWindow.WndProc));
        }

        /// <summary>
        /// Acts only on the message whose lParam the code reads as a WINDOWPOS, and only when the
        /// left mouse button is up. If the proposed y is above the screen top and the window style
        /// lacks the tested bit, it sets bit 2 in flags. It then writes the struct back to lParam
        /// so the change reaches the system. handled stays false, so WPF still processes the
        /// message.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == 70 && Mouse.LeftButton != MouseButtonState.Pressed)
            {
                WinUser.WINDOWPOS windowPos = (WinUser.WINDOWPOS)Marshal.PtrToStructure(lParam, typeof(WinUser.WINDOWPOS));
                if (windowPos.y < 0)
                {
                    WinUser.WINDOWINFO windowInfo = default(WinUser.WINDOWINFO);
                    windowInfo.cbSize = (uint)Marshal.SizeOf(windowInfo);
                    WinUser.GetWindowInfo(hwnd, ref windowInfo);
                    if ((windowInfo.dwStyle & 16777216u) != 16777216u)
                    {
                        windowPos.flags |= 2;
                        Marshal.StructureToPtr(windowPos, lParam, false);
                    }
                }
            }
            return IntPtr.Zero;
        }

        private DispatcherTimer _timer;

        /// <summary>
        /// Holds ControlElementsShown, the TickCount at which the overlay was last shown or last
        /// began hiding.
        /// </summary>
        private LastTicks _lastTicks = new LastTicks();

        private bool _controlElementOperating;

        private WindowState _lastWindowState;

        private BasicConfig _basicConfig;

        /// <summary>
        /// Created in Window_Loaded. It stays null until then, and the size-sync paths check for
        /// that.
        /// </summary>
        private Manipurator _manipurator;
    }
}
