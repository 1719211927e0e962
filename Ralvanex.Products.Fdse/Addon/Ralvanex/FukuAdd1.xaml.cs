/*
 * A WPF user control plays an animation storyboard kept among its resources under the key
 * "storyboad1" and reports its lifecycle through the IAddon events. Start, Stop and Pause each
 * look up that storyboard, act on it if it is found, and then raise the matching event even when
 * it is not. When the control loads, it subscribes to the storyboard's completion. It then either
 * raises its own Loaded event so a host can choose when to start, or starts the animation itself
 * if nobody listens. Releasing the mouse over the about panel opens a web page on a background
 * thread.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Ralvanex.Products.Fdse.Addon.Ralvanex
{
    public partial class FukuAdd1 : UserControl, IAddon
    {
        #region IAddon methods and fields

        event EventHandler completed;
        /// <summary>
        /// Each public event forwards subscriptions to a private backing field, so the class can
        /// raise the event itself with the null checks used below.
        /// </summary>
        public event EventHandler Completed
        {
            add
            {
                this.completed += value;
            }
            remove
            {
                this.completed -= value;
            }
        }

        event EventHandler started;
        public event EventHandler Started
        {
            add
            {
                this.started += value;
            }
            remove
            {
                this.started -= value;
            }
        }

        event EventHandler stopped;
        public event EventHandler Stopped
        {
            add
            {
                this.stopped += value;
            }
            remove
            {
                this.stopped -= value;
            }
        }

        event EventHandler paused;
        public event EventHandler Paused
        {
            add
            {
                this.paused += value;
            }
            remove
            {
                this.paused -= value;
            }
        }

        event EventHandler loaded;
        /// <summary>
        /// The new modifier hides FrameworkElement.Loaded, so code that holds this type subscribes
        /// to this addon event rather than to the routed one.
        /// </summary>
        public new event EventHandler Loaded
        {
            add
            {
                this.loaded += value;
            }
            remove
            {
                this.loaded -= value;
            }
        }

        public void Start()
        {
            Storyboard storyboard = this.GetStoryboard();
            if (storyboard != null)
            {
                storyboard.Begin();
            }

            if (this.started != null)
            {
                this.started(this, new EventArgs());
            }
        }

        public void Stop()
        {
            Storyboard storyboard = this.GetStoryboard();
            if (storyboard != null)
            {
                storyboard.Stop();
            }

            if (this.stopped != null)
            {
                this.stopped(this, new EventArgs());
            }
        }

        public void Pause()
        {
            Storyboard storyboard = this.GetStoryboard();
            if (storyboard != null)
            {
                storyboard.Pause();
            }

            if (this.paused != null)
            {
                this.paused(this, new EventArgs());
            }
        }

        Storyboard GetStoryboard()
        {
            Storyboard storyboard = null;
            // TryFindResource gives null rather than throwing when the key is absent, and the as
            // cast also gives null for a resource of another type, so callers need only one null
            // check.
            object obj = this.TryFindResource("storyboad1");
            if (obj != null)
            {
                storyboard = obj as Storyboard;
            }

            return storyboard;
        }
        #endregion

        public FukuAdd1()
        {
            InitializeComponent();
        }

        void MainElement_Loaded(object sender, RoutedEventArgs e)
        {
            Storyboard storyboard = this.GetStoryboard();
            if (storyboard != null)
            {
                // Attached before any Start so the finish of the first run is also reported, and
                // only once when the control is loaded again.
                storyboard.Completed -= new EventHandler(this.Storyboard_Completed);
                storyboard.Completed += new EventHandler(this.Storyboard_Completed);
                // A subscriber to Loaded takes over the choice of when to call Start; without one,
                // the animation begins at once.
                if (this.loaded != null)
                {
                    this.loaded(this, new EventArgs());
                }
                else
                {
                    this.Start();
                }
            }
        }

        void Storyboard_Completed(object sender, EventArgs e)
        {
            if (this.completed != null)
            {
                this.completed(this, new EventArgs());
            }
        }

        #region "About"

        private void ralvanexPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            ThreadStart threadStart = new ThreadStart(LaunchBrowserWithRalvanexSite);
            Thread thread = new Thread(threadStart);
            // As a background thread it does not block the UI while the browser launches, and it
            // does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        private void LaunchBrowserWithRalvanexSite()
        {
            // Any failure to launch the browser is swallowed, so a click cannot bring down the
            // control.
            try
            {
                Process.Start("http://www.catworks.example/");
            }
            catch
            {
                // Do nothing.
            }
        }

        #endregion
    }
}
