/*
 * A tab control filling its parent that names pages by tab text and raises its own
 * SelectedIndexChanged on every index change. When CanReorderTabs is set, a tab dragged onto
 * another one moves there. A press over a tab records it in _draggedIndex, and the move happens on
 * release over a different tab. PageMoved then reports the old and new index.
 */
using System;
using System.Windows.Forms;
using DevComponents.DotNetBar;

namespace calravia.common.Grids.Misc
{
    public class PageManagerEventArgs : EventArgs
    {
    }

    /// <summary>The tabs of a page list; a tab dragged onto another one moves there when CanReorderTabs.</summary>
    public class BTPageManager : TabControl
    {
        public delegate void EventHandler(object sender, PageManagerEventArgs e);

        public delegate void PageMovedEventHandler(object sender, TabStripTabMovedEventArgs e);

        /// <summary>
        /// Hides TabControl's event of the same name; handlers of the base event still fire through
        /// base.OnSelectedIndexChanged.
        /// </summary>
        public event EventHandler SelectedIndexChanged;

        public event PageMovedEventHandler PageMoved;

        /// <summary>
        /// -1 means no drag is in progress.
        /// </summary>
        private int _draggedIndex = -1;

        public BTPageManager()
        {
            Dock = DockStyle.Fill;
        }

        public bool CanReorderTabs { get; set; }

        public int SelectedPageIndex
        {
            get { return SelectedIndex; }
            set { SelectedIndex = value; }
        }

        public string SelectedPageName
        {
            get { return SelectedTab == null ? string.Empty : SelectedTab.Text; }
        }

        public void AddPage(string name)
        {
            TabPages.Add(name);
            // Selecting the new last page raises SelectedIndexChanged.
            SelectedIndex = TabPages.Count - 1;
        }

        public void RemovePage()
        {
            if (SelectedTab != null)
                TabPages.Remove(SelectedTab);
        }

        public void RenameSelectedPage(string name)
        {
            if (SelectedTab != null)
                SelectedTab.Text = name;
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (SelectedIndexChanged != null)
                SelectedIndexChanged(this, new PageManagerEventArgs());
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // A press starts a drag only when reordering is allowed and the point is on a tab.
            _draggedIndex = CanReorderTabs ? TabAt(e) : -1;
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int target = TabAt(e);
            // A release off any tab, back on the same tab, or with no drag leaves the order alone.
            if (_draggedIndex < 0 || target < 0 || target == _draggedIndex)
                return;
            TabPage page = TabPages[_draggedIndex];
            // Remove then insert at target: dragging A onto C in A B C removes index 0 (B C) and
            // inserts at 2, giving B C A.
            TabPages.RemoveAt(_draggedIndex);
            TabPages.Insert(target, page);
            SelectedIndex = target;
            if (PageMoved != null)
                PageMoved(this, new TabStripTabMovedEventArgs(_draggedIndex, target));
            _draggedIndex = -1;
        }

        private int TabAt(MouseEventArgs e)
        {
            // Hit test over each tab rectangle in order; -1 when the point is on none.
            for (int i = 0; i < TabCount; i++)
                if (GetTabRect(i).Contains(e.Location))
                    return i;
            return -1;
        }
    }
}
