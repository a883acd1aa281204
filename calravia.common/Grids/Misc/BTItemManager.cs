/*
 * A flow panel that creates one button per visible flag and relays each click through its own
 * event, with the panel as sender. Index i of the button array, click table and label table
 * matches flag bit 1 << i, so bit 7 (value 128) has no button. The enabling and tooltip methods
 * address buttons by that index and skip any that were not created.
 */
using System;
using System.Windows.Forms;

namespace calravia.common.Grids.Misc
{
    /// <summary>The row of buttons under a page's grid: add, remove, page and move commands.</summary>
    public class BTItemManager : FlowLayoutPanel
    {
        /// <summary>The buttons an item manager shows.</summary>
        [Flags]
        public enum VisibleButtons
        {
            Add = 1,
            Add2 = 2,
            Remove = 4,
            RemoveAll = 8,
            AddPage = 16,
            RemovePage = 32,
            RenamePage = 64,
            /// <summary>
            /// Value 128 is left out, matching the empty slot at index 7 of the tables below.
            /// </summary>
            MoveUp = 256,
            MoveDown = 512,
            AddRemove = Add | Remove | RemoveAll,
            /// <summary>
            /// All is 127, bits 0 to 6 only, so it shows neither move button; DefaultButtons
            /// includes them but leaves out Add2.
            /// </summary>
            All = 127,
            DefaultButtons = AddRemove | AddPage | RemovePage | RenamePage | MoveUp | MoveDown
        }

        public delegate void EventHandler(object sender, EventArgs e);

        public event EventHandler AddClick, Add2Click, RemoveClick, RemoveAllClick, AddPageClick, RemovePageClick, RenamePageClick, MoveUpClick, MoveDownClick;

        /// <summary>
        /// Ten slots, one per bit up to 512; a slot stays null when its button is hidden.
        /// </summary>
        private readonly Button[] _buttons = new Button[10];
        private readonly ToolTip _toolTip = new ToolTip();

        public BTItemManager(VisibleButtons visibleButtons)
        {
            Dock = DockStyle.Fill;
            EventHandler[] clicks =
            {
                (s, e) => Raise(AddClick, e), (s, e) => Raise(Add2Click, e), (s, e) => Raise(RemoveClick, e),
                (s, e) => Raise(RemoveAllClick, e), (s, e) => Raise(AddPageClick, e), (s, e) => Raise(RemovePageClick, e),
                (s, e) => Raise(RenamePageClick, e), null, (s, e) => Raise(MoveUpClick, e), (s, e) => Raise(MoveDownClick, e)
            };
            string[] labels = { "+", "+2", "-", "--", "+P", "-P", "P", "", "^", "v" };
            for (int i = 0; i < _buttons.Length; i++)
            {
                // Example: Add | MoveUp (257) creates buttons 0 and 8 only; index 7 is skipped by
                // its null handler even if bit 128 is set.
                if (((int)visibleButtons & (1 << i)) == 0 || clicks[i] == null)
                    continue;
                // Copied to a local so each lambda keeps its own handler rather than capturing the
                // loop variable.
                EventHandler click = clicks[i];
                _buttons[i] = new Button { Text = labels[i], Width = 32 };
                // The event field is read only at click time inside Raise, so subscribers added
                // after construction still receive clicks.
                _buttons[i].Click += (s, e) => click(this, e);
                Controls.Add(_buttons[i]);
            }
        }

        private void Raise(EventHandler handler, EventArgs e)
        {
            if (handler != null)
                handler(this, e);
        }

        private void SetEnabling(int index, bool enabled)
        {
            if (_buttons[index] != null)
                _buttons[index].Enabled = enabled;
        }

        public void SetAddButtonEnabling(bool enabled) { SetEnabling(0, enabled); }
        public void SetAdd2ButtonEnabling(bool enabled) { SetEnabling(1, enabled); }
        public void SetAddPageButtonEnabling(bool enabled) { SetEnabling(4, enabled); }
        public void SetRemovePageButtonEnabling(bool enabled) { SetEnabling(5, enabled); }
        public void SetRenamePageButtonEnabling(bool enabled) { SetEnabling(6, enabled); }
        public void SetMoveUpButtonEnabling(bool enabled) { SetEnabling(8, enabled); }
        public void SetMoveDownButtonEnabling(bool enabled) { SetEnabling(9, enabled); }

        /// <summary>
        /// Remove and RemoveAll are enabled or disabled together.
        /// </summary>
        public void SetRemoveButtonsEnabling(bool enabled)
        {
            SetEnabling(2, enabled);
            SetEnabling(3, enabled);
        }

        /// <summary>Texts in button order: add, add2, remove, remove all, add page, remove page, rename page, (unused), move up, move down.</summary>
        public void SetToolTipTexts(params string[] texts)
        {
            // Fewer texts leave the remaining buttons unchanged; extra texts are ignored.
            for (int i = 0; i < texts.Length && i < _buttons.Length; i++)
                if (_buttons[i] != null)
                    _toolTip.SetToolTip(_buttons[i], texts[i]);
        }
    }
}
