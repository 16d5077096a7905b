#region Using Directives

using System;
using System.Windows.Forms;

#endregion

namespace Dalvelix {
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
