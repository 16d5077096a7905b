#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Dalvelix {
   /// <summary>
   /// A ListView whose cells are edited in place: a click (or a double click) on a cell raises
   /// SubItemClicked, the handler calls StartEditing with an editor control that shares the
   /// list's parent, and EndEditing raises SubItemEndEditing.
   /// </summary>
   public class PropertyList : ListView {
      private bool _doubleClickActivation = false;
      private Control _editor = null;
      private ListViewItem _editItem = null;
      private int _editSubItem = -1;

      public event SubItemEventHandler SubItemClicked;
      public event SubItemEndEditingEventHandler SubItemEndEditing;

      /// <summary>
      /// Sets whether a double click rather than a single click raises SubItemClicked.
      /// </summary>
      public bool DoubleClickActivation {
         set {
            _doubleClickActivation = value;
         }
      }

      /// <summary>
      /// Places the editor over the cell, fills it with the cell's text and shows it. The edit
      /// ends on Enter (accepted), Escape (rejected) or when the editor loses focus (accepted).
      /// </summary>
      public void StartEditing(Control editor, ListViewItem item, int subItem) {
         _editor = editor;
         _editItem = item;
         _editSubItem = subItem;

         // The editor is a sibling of the list, so the cell is offset by the list's position.
         Rectangle row = item.GetBounds(ItemBoundsPortion.Entire);
         int x = 0;
         foreach (ColumnHeader column in Columns) {
            if (column.DisplayIndex < Columns[subItem].DisplayIndex) {
               x += column.Width;
            }
         }
         editor.Bounds = new Rectangle(Left + x + 2, Top + row.Top + 2, Columns[subItem].Width, row.Height);
         editor.Text = item.SubItems[subItem].Text;
         editor.Visible = true;
         editor.BringToFront();
         editor.Focus();

         editor.Leave += new EventHandler(editor_Leave);
         editor.KeyDown += new KeyEventHandler(editor_KeyDown);
      }

      /// <summary>
      /// Raises SubItemEndEditing. A handler that sets Cancel keeps the edit open; otherwise the
      /// editor is hidden, and an accepted text is written to the cell.
      /// </summary>
      public void EndEditing(bool acceptChanges) {
         if (_editor == null) {
            return;
         }
         SubItemEndEditingEventArgs e = new SubItemEndEditingEventArgs(_editItem, _editSubItem, _editor.Text, acceptChanges);
         if (SubItemEndEditing != null) {
            SubItemEndEditing(this, e);
         }
         if (e.Cancel) {
            return;
         }
         if (e.Accept) {
            _editItem.SubItems[_editSubItem].Text = e.DisplayText;
         }
         _editor.Leave -= new EventHandler(editor_Leave);
         _editor.KeyDown -= new KeyEventHandler(editor_KeyDown);
         _editor.Visible = false;
         _editor = null;
         _editItem = null;
         _editSubItem = -1;
      }

      protected override void OnMouseUp(MouseEventArgs e) {
         base.OnMouseUp(e);
         if (!_doubleClickActivation) {
            clickCell(e.X, e.Y);
         }
      }

      protected override void OnDoubleClick(EventArgs e) {
         base.OnDoubleClick(e);
         if (_doubleClickActivation) {
            Point p = PointToClient(Cursor.Position);
            clickCell(p.X, p.Y);
         }
      }

      /// <summary>
      /// Raises SubItemClicked for the cell at the point, if there is one.
      /// </summary>
      private void clickCell(int x, int y) {
         ListViewHitTestInfo hit = HitTest(x, y);
         if (hit.Item != null && hit.SubItem != null && SubItemClicked != null) {
            SubItemClicked(this, new SubItemEventArgs(hit.Item, hit.Item.SubItems.IndexOf(hit.SubItem)));
         }
      }

      private void editor_Leave(object sender, EventArgs e) {
         EndEditing(true);
      }

      private void editor_KeyDown(object sender, KeyEventArgs e) {
         if (e.KeyCode == Keys.Enter) {
            EndEditing(true);
         } else if (e.KeyCode == Keys.Escape) {
            EndEditing(false);
         }
      }
   }
}
