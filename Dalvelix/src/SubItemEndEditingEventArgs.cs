using System;
using System.Windows.Forms;

namespace Dalvelix
{
    /// <summary>
    /// Handler signature for events that pass SubItemEndEditingEventArgs data.
    /// </summary>
    public delegate void SubItemEndEditingEventHandler(Object sender, SubItemEndEditingEventArgs e);

    // Define the event arguments class
    public class SubItemEndEditingEventArgs : SubItemEventArgs
    {
        /// <summary>
        /// Defaults before the constructor runs: empty text, not cancelled, accepted.
        /// </summary>
        private string _text = String.Empty;
        private bool _cancel = false;
        private bool _accept = true;

        /// <summary>
        /// Creates event arguments for a subitem label edit event.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="subItem"></param>
        /// <param name="display"></param>
        /// <param name="accept"></param>
        public SubItemEndEditingEventArgs(ListViewItem item, int subItem, string display, bool accept) : base(item, subItem) {
            // display is stored as given, including null.
            _text = display;
            _accept = accept;
        }

        /// <summary>
        /// Gets/Sets the text of the label
        /// </summary>
        public string DisplayText {
            get {
                return _text;
            }
            set {
                _text = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether to cancel the editing of the label
        /// </summary>
        public bool Cancel {
            // Starts false on every instance; only a handler that sets it changes it.
            get {
                return _cancel;
            }
            set {
                _cancel = value;
            }
        }

        /// <summary>
        /// Gets/Sets whether to accept the new value
        /// </summary>
        public bool Accept {
            // Initialized from the constructor argument and independent of Cancel; both can be set at
            // once.
            get {
                return _accept;
            }
            set {
                _accept = value;
            }
        }
    }
}
