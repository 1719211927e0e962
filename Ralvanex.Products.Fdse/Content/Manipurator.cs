/*
 * Drives a slideshow on one TransitionElement. It builds a list of images and movies from a data
 * directory, and a 10 ms DispatcherTimer decides when to swap content. On each swap,
 * SetCurrentMedia gets a refreshed list from the ContentUpdater, picks the next playable item and
 * wraps it in a Viewbox so the element transitions to it. Movies are played manually through
 * MediaElement events, and a TimeOut forces a switch if a movie does not open in time. At a set
 * interval the FukuAdd1 add-on is shown instead of the next item until it reports completion.
 * Start must run after construction because it creates the list, the updater and the timer, and
 * Close stops them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using System.Threading;
using Ralvanex.Products.Fdse.Transition;
using Ralvanex.Products.Fdse.Addon;
using Ralvanex.Products.Fdse.Addon.Ralvanex;
using System.Security.Policy;
using System.Windows.Threading;
using Transitionals.Controls;

namespace Ralvanex.Products.Fdse.Content
{
    /// <summary>
    /// 画像や動画切り替えなどのコントロール操作を行います
    /// </summary>
    public class Manipurator
    {
        // 画像、動画
        private MediaTypes[ ] _targetMediaTypes = new MediaTypes[ ]{
            MediaTypes.Image,
            MediaTypes.Movie
        };

        /// <summary>
        /// 組み込みコンテンツの表示間隔（秒）
        /// </summary>
        public double DefaultIntervalForInternalContent
        {
            get
            {
                return this._defaultIntervalForInternalContent;
            }
            set
            {
                // 5秒 - 10分
                double v = value > 600 ? 600 : value;
                v = v < 5 ? 5 : v;

                // After the two clamps every value lies in 5 to 600 seconds: 1000 is stored as
                // 600, 2 as 5, and the default 180 unchanged. SetCurrentMedia multiplies it by
                // 1000 to compare against tick counts.
                this._defaultIntervalForInternalContent
                    = v;
            }
        }
        // 組み込みコンテンツの表示経過秒数
        private double _defaultIntervalForInternalContent = 180;


        // 組み込みコンテンツを動作上の都合上、
        // D&Dされたファイル数と子コンテンツの表示回数で終了経緯をカウント
        private MediaCounter _internalContentCounter = new MediaCounter( );
        // 組み込みコンテンツの経過間隔を計測
        private LastTicks _lastTicks = new LastTicks( );

        /// <summary>
        /// 組み込みコンテンツを有効化する／しない
        /// </summary>
        public bool DefaultInternalContentEnabled
        {
            // Checked in SetCurrentMedia before the elapsed-time test. The constructor sets it to
            // true, so internal content is shown unless a caller turns it off.
            get;
            set;
        }

        // ファイル格納ディレクトリ
        private string _dataDir = string.Empty;
        /// <summary>
        /// ファイル格納ディレクトリを取得／設定
        /// </summary>
        public string DataDirectory
        {
            get
            {
                return this._dataDir;
            }
            set
            {
                // Only the field is replaced here. The list is not rebuilt until _timer_Tick sees
                // IsDataDirectoryChanging at the next expiry of DefaultInterval, so with an
                // interval of 10 s the new directory can take up to 10 s to appear.
                this._dataDir = value;
                // 変更通知をたてる。実際の変更はTimerで定周期処理
                this.IsDataDirectoryChanging = true;
            }
        }

        /// <summary>
        /// 切り替え間隔(秒)
        /// </summary>
        public double DefaultInterval
        {
            // Seconds between switches. _timer_Tick multiplies it by 1000 and compares it with the
            // milliseconds since _lastTicks.MediaChanged, so 10 means a switch attempt about every
            // 10000 ms.
            get;
            set;
        }

        /// <summary>
        /// 現在表示中のコンテンツ
        /// </summary>
        public MediaInfo CurrentMedia
        {
            get
            {
                // Set only in SetCurrentMedia after a playable item is found, so it stays null
                // until then. Showing internal content does not replace it.
                return this._currentMedia;
            }
        }
        private MediaInfo _currentMedia = null;

        /// <summary>
        /// トランジションの種類
        /// </summary>
        public TransitionTypes DefaultTransitionType
        {
            get;
            set;
        }

        /// <summary>
        /// トランジションの時間(秒)
        /// </summary>
        public double DefaultTransitionTime
        {
            get;
            set;
        }

        /// <summary>
        /// メインのTransitionElement
        /// </summary>
        public TransitionElement TransitionMainElement
        {
            // Every switch assigns a new object to its Content, which is what starts a transition.
            // SetBlankBoxToTransition, SetTransition and SetCurrentMedia dereference it, so it
            // needs a value before Start runs.
            get;
            set;
        }

        // タイマー
        private DispatcherTimer _timer = new DispatcherTimer( );

        /// <summary>
        /// メディアのファイル名を表示するコントロール
        /// </summary>
        public Label StatusLabel
        {
            get;
            set;
        }

        /// <summary>
        /// 音声のミュートフラグ
        /// </summary>
        public bool Mute
        {
            get
            {
                return this._mute;
            }
            set
            {
                // The field is stored first so that movies created later by GetContent pick up the
                // value. The block below only reaches a movie already on screen, following the
                // Viewbox, Border, MediaElement nesting that SetCurrentMedia and GetContent build,
                // and any exception is swallowed so setting Mute does not throw.
                this._mute = value;
                try
                {
                    if( this._currentMedia != null
                        && this._currentMedia.MediaType == MediaTypes.Movie
                        && this.TransitionMainElement != null )
                    {
                        Viewbox vb = this.TransitionMainElement.Content as Viewbox;
                        Border b = vb == null ? null : vb.Child as Border;
                        if( b != null )
                        {
                            MediaElement m = b.Child as MediaElement;
                            if( m != null )
                            {
                                m.IsMuted = this._mute;
                            }
                        }
                    }
                }
                catch { }
            }
        }
        private bool _mute = false;

        /// <summary>
        /// 遅延させていたメディア切り替えを再開する指令
        /// </summary>
        /// <returns>再開時に使用するディレクトリ名</returns>
        public delegate string EmptyDataDirectoryEventHandler( );
        /// <summary>
        /// 遅延させていたメディア切り替えを再開する指令
        /// </summary>
        public event EmptyDataDirectoryEventHandler EmptyDataDirectory;

        // 指定DataDirectoryが空のとき。表示メディアのリストは空
        // そのとき初回のSetCurrentMedia()が呼び出されるので処理から除外
        private bool _isSetCurrentMediaEnabled = false;
        // データディレクトリに切り替えをList内表示後に行う。
        private bool _isDataDirectoryChanging = false;
        /// <summary>
        /// Guards _isDataDirectoryChanging, which the DataDirectory setter raises and which
        /// _timer_Tick reads and ChangeDataDirectory clears.
        /// </summary>
        private object _lockIsDataDirectoryChanging = new Object( );
        /// <summary>
        /// データディレクトリを切り替え通知／取得
        /// </summary>
        public bool IsDataDirectoryChanging
        {
            get
            {
                bool gotLock = false;
                bool flag = false;
                try
                {
                    // Passing gotLock by ref lets the finally block call Exit only when the lock
                    // was actually taken; the setter uses the same pattern.
                    Monitor.Enter( this._lockIsDataDirectoryChanging,
                        ref gotLock );
                    flag = this._isDataDirectoryChanging;
                }
                finally
                {
                    if( gotLock )
                    {
                        Monitor.Exit( this._lockIsDataDirectoryChanging );
                    }
                }

                return flag;
            }
            // Private, so callers raise the flag only by assigning DataDirectory, and
            // ChangeDataDirectory clears it.
            private set
            {
                bool gotLock = false;
                try
                {
                    Monitor.Enter( this._lockIsDataDirectoryChanging,
                        ref gotLock );
                    this._isDataDirectoryChanging
                        = value;
                }
                finally
                {
                    if( gotLock )
                    {
                        Monitor.Exit( this._lockIsDataDirectoryChanging );
                    }
                }
            }
        }

        /// <summary>
        /// メディアの表示切り替えを行うかどうか
        /// </summary>
        public bool IsSetCurrentMediaEnabled
        {
            // False makes SetCurrentMedia return at once. ChangeDataDirectory sets it from
            // ContentInfo.SetList, and it stays false until that point, which keeps
            // SetCurrentMedia from reaching _updater before ChangeDataDirectory has created it.
            get
            {
                return this._isSetCurrentMediaEnabled;
            }
            set
            {
                this._isSetCurrentMediaEnabled = value;
            }
        }

        private bool _isPlayingInternalContent = false;
        /// <summary>
        /// True from PlayInternalContent until the first InternalContent_Completed. While it is
        /// true, _timer_Tick skips switching and SetCurrentMedia only refreshes the list.
        /// </summary>
        public bool IsPlayingInternalContent
        {
            get
            {
                return this._isPlayingInternalContent;
            }
            private set
            {
                this._isPlayingInternalContent = value;
            }
        }

        /// <summary>
        /// 動画を終了まで表示する／しない
        /// </summary>
        public bool DefaultIsPlayToEnd
        {
            // When true, a movie on screen is not replaced when DefaultInterval expires. The next
            // item then comes from MediaElement_MediaEnded or, if the movie never opens, from the
            // TimeOut check in _timer_Tick.
            get;
            set;
        }

        /// <summary>
        /// メディアの表示可能表示領域の幅
        /// </summary>
        public double Width
        {
            // Width and Height are copied onto each Image, movie Border and blank Border when it
            // is created, so changing them affects only content created afterwards.
            get;
            set;
        }
        /// <summary>
        /// メディアの表示可能領域の高さ
        /// </summary>
        public double Height
        {
            get;
            set;
        }

        /// <summary>
        /// 表示領域の調整方法
        /// </summary>
        public Stretch DefaultStretch
        {
            // Applied to each Viewbox, Image and MediaElement created here.
            // MediaElement_MediaOpened also uses it to decide whether to clear a movie's black
            // background.
            get;
            set;
        }

        /// <summary>
        /// 表示メディアのリストが0個だったときのメッセージ
        /// </summary>
        public string BlankText
        {
            // Shown by SetBlankBoxToTransition, both at Start and when SetCurrentMedia finds no
            // item that yields content.
            get;
            set;
        }

        /// <summary>
        /// Created in Start and handed to the ContentUpdater. SetCurrentMedia then replaces it with
        /// the ContentInfo that _updater.Update returns.
        /// </summary>
        private Content.ContentInfo _contents = null;
        /// <summary>
        /// Created on the first ChangeDataDirectory call that gets past the empty-directory check,
        /// then reused through ChangeDirectory.
        /// </summary>
        private ContentUpdater _updater = null;

        /// <summary>
        /// インスタンスの生成
        /// </summary>
        /// <param name="transitionElement"></param>
        /// <param name="dataDirectory"></param>
        /// <param name="interval"></param>
        /// <param name="transitionType"></param>
        /// <param name="transitionTime"></param>
        /// <param name="stretch"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <param name="mute"></param>
        /// <param name="isPlaytoEnd"></param>
        /// <param name="blankText"></param>
        public Manipurator(
            Transitionals.Controls.TransitionElement transitionElement,
            string dataDirectory,
            double interval,
            TransitionTypes transitionType,
            double transitionTime,
            Stretch stretch,
            double width,
            double height,
            bool mute,
            bool isPlaytoEnd,
            string blankText
        )
        {
            // Only stores settings: nothing is displayed and no timer runs until Start.
            this.TransitionMainElement = transitionElement;

            // The backing field is set directly, so IsDataDirectoryChanging stays false and the
            // directory is loaded by Start rather than by the timer.
            this._dataDir = dataDirectory;

            this.DefaultInterval = interval;
            this.DefaultTransitionType = transitionType;
            this.DefaultTransitionTime = transitionTime;

            this.DefaultStretch = stretch;
            this.DefaultIsPlayToEnd = isPlaytoEnd;
            this.Width = width;
            this.Height = height;
            // The field is set instead of Mute because no movie is on screen yet.
            this._mute = mute;
            this.BlankText = blankText;

            // 30 s is only a starting value, since SetCurrentMedia overwrites Time with each
            // movie's TimeOut before starting it.
            this._timeOut = new TimeOut( 30 );

            this.DefaultInternalContentEnabled = true;
        }

        /// <summary>
        /// 開始
        /// </summary>
        public void Start( )
        {
            // A fresh ContentInfo and a null updater make the ChangeDataDirectory call below
            // create and start a new ContentUpdater.
            this._contents = new ContentInfo( true, this._targetMediaTypes );
            this._contents.Directory = this._dataDir;
            this._updater = null;

            if( this.TransitionMainElement != null )
            {
                this.TransitionMainElement.TransitionEnded
                    += TransitionMainElement_TransitionEnded;
            }

            // The blank box goes on screen first, so something is shown if the directory turns out
            // empty or unusable.
            this.SetBlankBoxToTransition( );

            // 表示コンテンツ取得(ここでリストを更新している)
            this.ChangeDataDirectory( );

            // トランジション設定
            this.SetTransition( );

            // Starting the internal-content clock here means FukuAdd1 first appears
            // DefaultIntervalForInternalContent seconds after Start, which is 180 s with the
            // default.
            this._lastTicks.PlayedInternalContent
                = Utilities.TickCount;

            // Each tick only polls. Actual switches are gated by DefaultInterval, the movie
            // timeout and the add-on flag.
            this._timer.Interval = new TimeSpan( 0, 0, 0, 0, 10 );
            this._timer.Tick += _timer_Tick;
            this._timer.Start( );
        }

        /// <summary>
        /// Once a transition finishes, stops any MediaElement that GetMediaElementFromContent finds
        /// in the outgoing content.
        /// </summary>
        void TransitionMainElement_TransitionEnded( object sender, TransitionEventArgs e )
        {
            // 念のためWPFに使用されているはずのMediaをStop
            MediaElement me = GetMediaElementFromContent( e.OldContent );
            if( me != null )
            {
                me.Stop( );
            }
        }
        private void _timer_Tick( object sender, EventArgs e )
        {
            // Stopping here and restarting at the end makes the next tick come 10 ms after this
            // handler finishes, not on a fixed schedule.
            this._timer.Stop( );

            long nowTicks = Utilities.TickCount;

            // 表示切り替え周期
            if( nowTicks - this._lastTicks.MediaChanged
                > this.DefaultInterval * 1000 )
            {
                // ドラッグ&ドロップ登録されたディレクトリの切り替え
                if( this.IsDataDirectoryChanging )
                {
                    // A pending directory change is applied only at an interval boundary, just
                    // before the next item is chosen, so that switch already uses the new list.
                    this.ChangeDataDirectory( );
                }

                // 動画は表示終了まで待機する
                MediaTypes prevMediaType
                    = this.CurrentMedia == null ?
                        MediaTypes.Image : this.CurrentMedia.MediaType;

                // With a movie showing and DefaultIsPlayToEnd true the condition is false, so the
                // movie keeps playing; every other combination switches unless the add-on is on
                // screen. prevMediaType falls back to Image while nothing has been shown, so the
                // first expiry attempts a switch.
                if(
                    prevMediaType != MediaTypes.Movie
                    || ( prevMediaType == MediaTypes.Movie && !this.DefaultIsPlayToEnd )
                )
                {
                    if( !this.IsPlayingInternalContent )
                    {
                        this.SetCurrentMedia( );
                    }
                }
                // Reset even when no switch happened, so a play-to-end movie is checked again only
                // after another full interval.
                this._lastTicks.MediaChanged = Utilities.TickCount;
            }

            // 再生タイムアウト
            if( this._timeOut.Enabled )
            {
                // The timeout starts only for movies and is stopped by MediaOpened and MediaEnded,
                // so it expires only for a movie that has not opened within its TimeOut seconds.
                if( this._timeOut.IsOver )
                {
                    this._timeOut.Stop( );

                    // 強制的に次のメディアを表示させる
                    this.SetCurrentMedia( );
                    // Resetting MediaChanged gives the forced item a full interval before the
                    // regular switch.
                    this._lastTicks.MediaChanged = Utilities.TickCount;
                }
            }


            this._timer.Start( );
        }

        /// <summary>
        /// データディレクトリの変更
        /// </summary>
        /// <param name="dataDirectory"></param>
        public void ChangeDataDirectory( string dataDirectory )
        {
            // Unlike the DataDirectory setter, this reloads the list right away instead of waiting
            // for the timer.
            this._dataDir = dataDirectory;
            this.ChangeDataDirectory( );
        }

        private void ChangeDataDirectory( )
        {
            // The pending flag is cleared first, so a DataDirectory assignment made during this
            // call stays raised for a later tick.
            this.IsDataDirectoryChanging = false;

            // 指定ディレクトリが空だったら...指定ディレクトリがなかったら
            this.IsSetCurrentMediaEnabled = false;
            if( string.IsNullOrEmpty( this._dataDir ) )
            {
                // 指定ディレクトリがユーザー依存になっていて
                // ログオン前だったら等の条件でパスを取得できない
                // ことがあるので、例外にしない
                if( this.EmptyDataDirectory != null )
                {
                    // The handler's return value becomes the directory. If it is also null or
                    // empty, switching stays disabled and no updater is created, so
                    // SetCurrentMedia keeps returning at its first check.
                    this._dataDir = this.EmptyDataDirectory( );
                }

                // それでも取得できなかったら
                if( string.IsNullOrEmpty( this._dataDir ) )
                {
                    this.IsSetCurrentMediaEnabled = false;
                    return;
                }
            }

            // SetList's result becomes the switching flag, so a directory that SetList rejects
            // leaves SetCurrentMedia disabled.
            this.IsSetCurrentMediaEnabled
                = this._contents.SetList( this._dataDir );

            if( this._updater == null )
            {
                // The first call that gets this far creates and starts the updater with the
                // current ContentInfo; later calls reuse it through ChangeDirectory.
                this._updater
                    = new ContentUpdater(
                        this._contents
                    );
                this._updater.WatchStart( );
            }
            else
            {
                this._updater.ChangeDirectory( );
            }
        }

        /// <summary>
        /// トランジション
        /// </summary>
        public void SetTransition( )
        {
            // A Duration is applied only when the time is positive and the type supports one. For
            // example, 1.5 gives 1.5 s, and 0 keeps whatever duration GetTransitionObj gave the
            // transition.
            Transitionals.Transition transObj
                = Transition.TransitionUtility.GetTransitionObj( this.DefaultTransitionType );

            if( this.DefaultTransitionTime > 0
                && Transition.TransitionUtility.HasDuration( this.DefaultTransitionType ) )
            {
                transObj.Duration
                    = new Duration( TimeSpan.FromSeconds( this.DefaultTransitionTime ) );
            }

            this.TransitionMainElement.Transition = transObj;
        }

        /// <summary>
        /// メディアの切り替え
        /// MediaElementはTransitionMainElement.Contentを非同期Invokeしても
        /// DataBindingエラーを抑制できなかった...
        /// </summary>
        public void SetCurrentMedia( )
        {
            // Every switch, whether from the timer, MediaEnded, the timeout or the add-on's
            // completion, goes through this lock on the instance.
            lock( this )
            {
                // メディアが存在しないリストだったら
                if( !this.IsSetCurrentMediaEnabled )
                {
                    return;
                }

                // はじめにリストの更新
                this._contents = this._updater.Update( this._currentMedia );

                // 組み込みコンテンツが再生中だったら切り替え不要
                if( this.IsPlayingInternalContent )
                {
                    // The list is still refreshed above while the add-on is on screen, but the
                    // add-on is not replaced until it completes.
                    return;
                }


                // 組み込みコンテンツの経過時間
                long internalContentIntervalTicks
                    = (long)( this.DefaultIntervalForInternalContent * 1000 );

                // 前回の組み込みコンテンツ表示からの経過時間
                long elapsedTicks = this._lastTicks.PlayedInternalContent
                    + internalContentIntervalTicks;
                // 現在の経過時間
                long nowTicks = Utilities.TickCount;
            
                // 組み込みコンテンツを有効...かつ経過時間を超えていたら
                if( this.DefaultInternalContentEnabled
                    && elapsedTicks < nowTicks )
                {
                    // Example: internal content last finished at 10000 ms and the interval is 180
                    // s, so elapsedTicks is 190000, and the first switch after tick 190000 shows
                    // the add-on. The list position is not advanced, and the next item is picked
                    // when the add-on completes.
                    this.PlayInternalContent( );
                    return;
                }

                // 指定されているディレクトリ内のメディア一覧から次の表示メディアを取得
                this._contents.MoveNext( );
                // Advancing first means the item shown follows the previous position. A null
                // result means the end was passed and MoveFirst wraps to the start; if MoveFirst
                // fails, nothing on screen changes.
                MediaInfo media = this._contents.GetMedia( );
                // 動画ファイルがなくなったら
                if( media == null )
                {
                    if( this._contents.MoveFirst( ) )
                    {
                        media = this._contents.GetMedia( );
                    }
                    else
                    {
                        return;
                    }
                }


                // GetContent returns null for a missing image file or an unsupported type, so the
                // loop keeps advancing. infLoopCounter allows List.Count + 1 further MoveNext
                // calls, for example 4 with 3 items, before the blank box is shown.
                int infLoopCounter = 0;
                object content = this.GetContent( media );
                while( content == null )
                {
                    // 無限ループ防止用。MoveNextはコレクションの上限で止まる。MoveFirst()で進むので
                    if( infLoopCounter > this._contents.List.Count )
                    {
                        this.SetBlankBoxToTransition( );
                        return;
                    }
                    infLoopCounter++;


                    this._contents.MoveNext( );
                    media = this._contents.GetMedia( );
                    // At the end of the list GetMedia can give null; content then stays null and
                    // the loop goes round again, so media is non-null whenever the loop exits.
                    if( media != null )
                    {
                        content = this.GetContent( media );
                    }
                }

                    
                switch( media.MediaType )
                {
                    // Only images are sized here, replacing the Fill stretch GetContent gave them;
                    // movie Borders already carry Width and Height from GetContent.
                    case MediaTypes.Image:
                        {
                            Image image = (Image)content;
                            image.Stretch = this.DefaultStretch;
                            image.Width = this.Width;
                            image.Height = this.Height;
                        }
                        break;
                }

                // _currentMedia is updated before the content goes on screen, so the path check in
                // MediaElement_Loaded matches the new movie.
                this._currentMedia = media;

                Viewbox viewbox = new Viewbox( );
                viewbox.Stretch = this.DefaultStretch;
                viewbox.Child = (UIElement)content;
                // Assigning a new Viewbox as Content makes TransitionMainElement run its
                // transition from the previous content.
                this.TransitionMainElement.Content = viewbox;


                // ステータス表示
                if( this.StatusLabel != null )
                {
                    this.StatusLabel.Content = media.Name;
                }

                if( media.MediaType == MediaTypes.Movie )
                {
                    // StartMedia finds the new MediaElement through the Viewbox and Border and
                    // calls Play. The timeout then runs for this media's TimeOut seconds unless
                    // MediaOpened stops it.
                    this.StartMedia( );
                    this._timeOut.Time = media.TimeOut;
                    this._timeOut.Start( );
                }
            }
        }

        /// <summary>
        /// 組み込みコンテンツを表示
        /// フォルダ内にあるコンテンツ表示に割り込ませて再生
        /// </summary>
        private void PlayInternalContent( )
        {
            // The counters are reset so that the add-on's first Loaded starts it and its first
            // Completed ends it.
            this.IsPlayingInternalContent = true;
            this._internalContentCounter.Play = 0;
            this._internalContentCounter.Stop = 0;

            Viewbox viewbox = new Viewbox( );
            FukuAdd1 addon = new FukuAdd1( );
            addon.Completed += InternalContent_Completed;
            // 完了するとUserControl.ContentRendered、UserControl.Loadedが発生する
            // --> FukuAdd1から発生 --> MediaElement(その他)から...
            // --> 一番外側の...Managerクラスから...
            addon.Loaded += InternalContent_Loaded;

            viewbox.Stretch = this.DefaultStretch;
            viewbox.Child = addon;
            // The add-on goes on screen the same way as media, inside a Viewbox assigned to
            // Content, but _currentMedia is left unchanged.
            this.TransitionMainElement.Content = viewbox;

            // ステータス表示
            if( this.StatusLabel != null )
            {
                this.StatusLabel.Content = "www.vendor.example";
            }
        }

        /// <summary>
        /// 組み込みコンテンツ終了
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void InternalContent_Completed( object sender, EventArgs e )
        {
            // Stop counts Completed calls since PlayInternalContent; only the first one, where
            // Stop becomes 1, resumes the slideshow.
            this._internalContentCounter.Stop++;

            // 2回トリガーされるので、ふさいでおく...
            if( this._internalContentCounter.Stop > 1 )
            {
                return;
            }

            long nowTicks = Utilities.TickCount;


            // 最後の表示から経過時間を入力
            this._lastTicks.PlayedInternalContent = nowTicks;
            this.IsPlayingInternalContent = false;
            this.SetCurrentMedia( );
            // MediaChanged gets the same reading, so the next regular switch comes a full
            // DefaultInterval after the add-on ends.
            this._lastTicks.MediaChanged = nowTicks;
        }

        /// <summary>
        /// Shows BlankText in white, centred on a black rounded box of Width by Height. The box is
        /// assigned directly, not inside a Viewbox, so GetMediaElementFromContent finds no movie in
        /// it.
        /// </summary>
        private void SetBlankBoxToTransition( )
        {
            Border border = new Border( );
            border.CornerRadius = new CornerRadius( 5 );
            border.Width = this.Width;
            border.Height = this.Height;
            border.Background = Brushes.Black;

            TextBlock tb = new TextBlock( );
            tb.Text = this.BlankText;
            tb.FontFamily = new System.Windows.Media.FontFamily( "Meiryo UI" );
            tb.FontSize = 14;
            tb.Foreground = Brushes.White;
            tb.VerticalAlignment = VerticalAlignment.Center;
            tb.HorizontalAlignment = HorizontalAlignment.Center;

            border.Child = tb;
            this.TransitionMainElement.Content = border;
        }

        /// <summary>
        /// Both hold Utilities.TickCount readings in milliseconds.
        /// </summary>
        private class LastTicks
        {
            /// <summary>
            /// MediaChanged is the last switch time used by the DefaultInterval check.
            /// PlayedInternalContent is the reference for the add-on interval and is set by Start
            /// and by the add-on's completion.
            /// </summary>
            public long MediaChanged;
            public long PlayedInternalContent;
        }

        /// <summary>
        /// Play counts add-on starts in InternalContent_Loaded, and Stop counts Completed events.
        /// Both are reset in PlayInternalContent, so each showing starts once and ends once.
        /// </summary>
        private class MediaCounter
        {
            public long Play { get; set; }
            public long Stop { get; set; }
            public long Pause { get; set; }
        }

        /// <summary>
        /// コンテンツの作成
        /// MediaElementを作成する場合は、リソースの関係でデリゲートにしないとだめ。
        /// サイズはTransitionElementのTransformを正しく動作させるために必要
        /// </summary>
        /// <param name="media"></param>
        /// <returns></returns>
        private object GetContent( MediaInfo media )
        {
			BitmapImage bi = null;
            MediaTypes type = media.MediaType;
            // For images, file and UNC paths are read from disk, while a Uri with any other scheme
            // is handed straight to BitmapImage.
            Uri uri = new Uri( media.Path );
            if( type == MediaTypes.Image )
            {
                if( uri.IsFile || uri.IsUnc )
                {
                    if( File.Exists( media.Path ) )
                    {
                        // Reading all bytes into a MemoryStream closes the file before decoding,
                        // so the file on disk is not held open while the image is displayed.
                        var ms = new MemoryStream( File.ReadAllBytes( media.Path ) );
                        var image = new BitmapImage( );
                        image.BeginInit( );
                        image.StreamSource = ms;
                        image.EndInit( );
                        bi = image;
                    }
                    // ファイルが存在しなかったらやめる
                    else
                    {
                        return null;
                    }
                }
                else
                {
					bi = new BitmapImage( uri );
                }

                Image image2 = new Image( );
                // SetCurrentMedia later overwrites this Stretch with DefaultStretch and sets Width
                // and Height.
                image2.Stretch = System.Windows.Media.Stretch.Fill;
                image2.Source = bi;

                return image2;
            }
            else if( type == MediaTypes.Movie )
            {
                Border border = new Border( );
                // Windowと同じサイズにする
                border.Width = this.Width;
                border.Height = this.Height;

                // ウインドウ内にAeroGlassを適用するとRadialGradientBrushを設定できない。
                // メディアが縦横比4：3の場合、背景を2：3に引き伸ばしてしまうことがある(垂直方向にかけて表示)。
                // その部分に使われてしまうことがあるのでひとまず黒にしておく。
                border.Background = new SolidColorBrush(
                    Color.FromRgb( 0x00, 0x00, 0x00 ) );

                // Mediaの表示
                MediaElement me = new MediaElement( );
                // プロパティバインドで招く奇妙な現象があったので避ける
                me.IsMuted = this.Mute;
                // Manual means the element does not start by itself; playback starts from
                // StartMedia or MediaElement_Loaded.
                me.LoadedBehavior = MediaState.Manual;
                me.Stretch = this.DefaultStretch;
                me.Loaded += MediaElement_Loaded;
                me.MediaOpened += MediaElement_MediaOpened;
                me.MediaEnded += MediaElement_MediaEnded;
                me.Source = uri;

                border.Child = me;

                return border;
            }


            // Any other media type yields null, which SetCurrentMedia treats like a missing file
            // and skips.
            return null;
        }

        /// <summary>
        /// MediaElementを表示
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_Loaded( object sender, RoutedEventArgs e )
        {
            MediaElement me = sender as MediaElement;
            if( me != null )
            {
                // 照合
                if( this._currentMedia != null )
                {
                    // Plays only if the element's source matches the current media path, compared
                    // ignoring case, and that media's PlayCount is still below 1. The increment
                    // means a later Loaded for the same media does not call Play again.
                    if( string.Compare( me.Source.OriginalString,
                            this._currentMedia.Path, true ) == 0 )
                    {
                        // 表示回数チェック
                        if( this._currentMedia.PlayCount < 1 )
                        {
                            me.Play( );
                            this._currentMedia.PlayCount += 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// メディアを開いた時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_MediaOpened( object sender, RoutedEventArgs e )
        {
            // 動画が開いたらタイムアウト情報のStopをかける
            this._timeOut.Stop( );

            MediaElement me = sender as MediaElement;
            if( me != null )
            {
                // With any stretch other than Fill the video need not cover its Border, so the
                // black background from GetContent is replaced with a brush whose alpha is 0.
                if( this.DefaultStretch != Stretch.Fill )
                {
                    object bgBrush = new SolidColorBrush(
                        Color.FromArgb( 0x00, 0x00, 0x00, 0x00 ) );
                    me.Parent.SetValue( Control.BackgroundProperty, bgBrush );
                }
                e.Handled = true; // このイベントでルーティングは停止
            }
        }

        /// <summary>
        /// コンテンツ表示が終了したら
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MediaElement_MediaEnded( object sender, RoutedEventArgs e )
        {
            // 動画が終わればタイムアウト情報のStopをかける
            this._timeOut.Stop( );

            // MediaElementの終了...intervalで指定した時間も考慮されているので...
            MediaElement me = sender as MediaElement;
            // After the finished movie stops, SetCurrentMedia is called at once. This is how the
            // next item arrives when DefaultIsPlayToEnd holds a movie past the interval.
            if( me != null )
            {
                // 終了
                me.Stop( );
            }


            // 再表示
            this.SetCurrentMedia( );
        }

        /// <summary>
        /// MediaElementの終了
        /// </summary>
        public void StopMedia( )
        {
            // StopMedia, PauseMedia and StartMedia act only when the current content holds a
            // movie. For an image or the blank box the lookup gives null and they do nothing.
            MediaElement me = this.GetMediaElementFromTransitionElement( );
            if( me != null )
            {
                me.Stop( );
            }
        }

        /// <summary>
        /// MediaElementの一時停止
        /// </summary>
        public void PauseMedia( )
        {
            MediaElement me = this.GetMediaElementFromTransitionElement( );
            if( me != null )
            {
                me.Pause( );
            }
        }

        /// <summary>
        /// MediaElementの開始
        /// </summary>
        public void StartMedia( )
        {
            MediaElement me = this.GetMediaElementFromTransitionElement( );
            if( me != null )
            {
                me.Play( );
            }
        }

        private MediaElement GetMediaElementFromTransitionElement( )
        {

            return this.GetMediaElementFromContent(
                this.TransitionMainElement.Content );
        }

        private MediaElement GetMediaElementFromContent( object contentElement )
        {
            try
            {
                // Accepts only the Viewbox, Border, MediaElement nesting built by SetCurrentMedia
                // and GetContent, and only while _currentMedia is a movie. Any exception,
                // including the one raised when _currentMedia is still null, yields null.
                if( contentElement != null )
                {
                    if( this._currentMedia.MediaType == MediaTypes.Movie )
                    {
                        Viewbox vb = contentElement as Viewbox;
                        if( vb != null )
                        {
                            Border edgeBorder = vb.Child as Border;
                            if( edgeBorder != null )
                            {
                                MediaElement me = edgeBorder.Child as MediaElement;
                                if( me != null )
                                {
                                    return me;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                return null;
            }
            return null;
        }


        // 再生タイムアウト
        TimeOut _timeOut = null;
        /// <summary>
        /// Enabled marks a running timeout, and _timer_Tick polls IsOver only while it is set. Stop
        /// clears both Enabled and the start reading.
        /// </summary>
        private class TimeOut
        {
            public bool Enabled;
            public double Time;
            private long _startTicks = 0;
            public bool IsOver
            {
                get
                {
                    long nowTicks = Utilities.TickCount;
                    // Time is in seconds and the start reading in tick milliseconds. For example,
                    // starting at 5000 with Time 30 reports over once the tick count passes 35000.
                    if( nowTicks > this._startTicks
                        + this.Time * 1000 )
                    {
                        return true;
                    }
                    return false;
                }
            }

            public TimeOut( double time )
            {
                this.Time = time;
            }
            public void Start( )
            {
                this.Enabled = true;
                this._startTicks = Utilities.TickCount;
            }
            public void Stop( )
            {
                this.Enabled = false;
                this._startTicks = 0;
            }
        }

        /// <summary>
        /// 終了処理
        /// </summary>
        public void Close( )
        {
            // Stops the directory watcher if one was created, then the polling timer, then any
            // movie on screen.
            if( this._updater != null )
            {
                this._updater.WatchStop( );
            }
            this._timer.Stop( );
            this.StopMedia( );
        }

        /// <summary>
        /// 組み込みアドオン(FukuAdd1)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void InternalContent_Loaded( object sender, EventArgs e )
        {
            // Loaded can fire more than once for the add-on. Play lets only the first one start
            // it, and senders that are not IAddon are ignored.
            IAddon addon = sender as IAddon;
            if( addon != null )
            {
                if( this._internalContentCounter.Play < 1 )
                {
                    this._internalContentCounter.Play++;
                    addon.Start( );
                }
            }
        }
    }
}
