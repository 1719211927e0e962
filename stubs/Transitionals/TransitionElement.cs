// Stand-in for the third-party Transitionals library: TransitionElement shows its content like a
// ContentControl and swaps new content in at once, with no animation.
using System;
using System.Windows.Controls;

namespace Transitionals.Controls
{
    public delegate void TransitionEventHandler(object sender, TransitionEventArgs e);

    public class TransitionEventArgs : EventArgs
    {
        public TransitionEventArgs(object oldContent, object newContent)
        {
            this.OldContent = oldContent;
            this.NewContent = newContent;
        }

        public object OldContent { get; private set; }
        public object NewContent { get; private set; }
    }

    public class TransitionElement : ContentControl
    {
        /// <summary>
        /// The effect for the next content change; null means none.
        /// </summary>
        public Transition Transition { get; set; }

        /// <summary>
        /// Raised on every content change, once the new content has replaced the old.
        /// </summary>
        public event TransitionEventHandler TransitionEnded;

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            if (this.TransitionEnded != null)
            {
                this.TransitionEnded(this, new TransitionEventArgs(oldContent, newContent));
            }
        }
    }
}
