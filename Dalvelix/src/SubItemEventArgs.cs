using System;
using System.Windows.Forms;

namespace Dalvelix
{
    /// <summary>
    /// Event handler for events that passes SubItemEventArgs objects.
    /// </summary>
    /// <param name="sender">The object that fired the event.</param>
    /// <param name="e">The SubItemEventArgs that contains the event data.</param>
    public delegate void SubItemEventHandler(Object sender, SubItemEventArgs e);

    // Define the event arguments class
    public class SubItemEventArgs : EventArgs {

        /// <summary>
        /// Stays -1 only if a subclass changes it; the constructor always assigns it.
        /// </summary>
        private int _subItemIndex = -1;
        private ListViewItem _item = null;

        /// <summary>
        /// Creates the arguments for a subitem cell.
        /// </summary>
        /// <param name="item"></param>
        /// <param name="subItem"></param>
        public SubItemEventArgs(ListViewItem item, int subItem) {
            // Stored as given; it is not compared with the item's subitem count.
            _subItemIndex = subItem;
            _item = item;
        }

        /// <summary>
        /// Gets the subitem index.
        /// </summary>
        public int SubItem {
            get {
                return _subItemIndex;
            }
        }

        /// <summary>
        /// Gets the containing item.
        /// </summary>
        public ListViewItem Item {
            get {
                return _item;
            }
        }
    }
}
