// Stand-in for the Janus GridEX grid (Janus.Windows.GridEX), a commercial WinForms control that
// can't be had: a grid bound to a list, built on the WinForms DataGridView in virtual mode, with
// the members and overridable hooks the program uses. The hooks are called, not raised as events.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Janus.Windows.GridEX
{
    public class GridEX : UserControl
    {
        private readonly DataGridView _view = new DataGridView();
        private IList _list;
        private GridEXRow[] _rows = new GridEXRow[0];
        private bool _structureChanged;
        private object _initialValue;
        private bool _editorShown;

        public GridEX()
        {
            RootTable = new GridEXTable(this);
            // Made now: Mono's DataGridView ends the current edit when it is made lazily.
            BindingContext = new BindingContext();
            SelectedItems = new GridEXSelectedItemCollection(this, _view);
            _view.Dock = DockStyle.Fill;
            _view.BackgroundColor = SystemColors.Window;
            _view.VirtualMode = true;
            _view.AllowUserToAddRows = false;
            _view.AllowUserToDeleteRows = false;
            _view.RowHeadersVisible = false;
            _view.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            _view.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            _view.CellValueNeeded += (s, e) => e.Value = GetValue(e.RowIndex, ColumnAt(e.ColumnIndex));
            _view.CellBeginEdit += View_CellBeginEdit;
            _view.EditingControlShowing += View_EditingControlShowing;
            _view.CellValuePushed += (s, e) => PushValue(e.RowIndex, ColumnAt(e.ColumnIndex), e.Value);
            _view.CellEndEdit += (s, e) => _editorShown = false;
            _view.CellContentClick += (s, e) =>
            {
                if (e.RowIndex >= 0 && _view.Columns[e.ColumnIndex] is DataGridViewButtonColumn)
                    OnColumnButtonClick(new ColumnActionEventArgs(ColumnAt(e.ColumnIndex)));
                else if (e.RowIndex >= 0 && _view.Columns[e.ColumnIndex] is DataGridViewCheckBoxColumn)
                    OnCellValueChanged(new ColumnActionEventArgs(ColumnAt(e.ColumnIndex)));
            };
            _view.ColumnHeaderMouseClick += (s, e) => OnColumnHeaderClick(new ColumnActionEventArgs(ColumnAt(e.ColumnIndex)));
            _view.CellPainting += View_CellPainting;
            Controls.Add(_view);
        }

        public GridEXTable RootTable { get; private set; }

        public GridEXSelectedItemCollection SelectedItems { get; private set; }

        // Delete removes rows only while this is True.
        public InheritableBoolean AllowDelete { get; set; }

        // Holds the images named by the value lists' image keys.
        public ImageList ImageList { get; set; }

        public GridEXRow CurrentRow
        {
            get { return _view.CurrentCell == null ? null : _rows[_view.CurrentCell.RowIndex]; }
        }

        public GridEXRow[] GetRows()
        {
            return (GridEXRow[])_rows.Clone();
        }

        /// <summary>
        /// This stub ignores dataMember and needs an IList, so a DataTable or DataSet makes the
        /// cast throw; Janus GridEX binds such sources and uses dataMember to choose a list within
        /// them.
        /// </summary>
        public void SetDataBinding(object dataSource, string dataMember)
        {
            _list = (IList)dataSource;
            _rows = CreateRows();
            StructureChanged();
        }

        /// <summary>
        /// Makes a column for each public property of the bound list's item type; properties
        /// holding lists are left out. The item type is the list's own (its indexer's), not its
        /// first item's as Mono's ListBindingHelper takes it, so that a list of a base type shows
        /// the base type's properties for every row.
        /// </summary>
        public void RetrieveStructure()
        {
            RootTable.Columns.List.Clear();
            var indexer = _list.GetType().GetProperty("Item", new[] { typeof(int) });
            var properties = indexer != null && indexer.PropertyType != typeof(object)
                ? TypeDescriptor.GetProperties(indexer.PropertyType) : ListBindingHelper.GetListItemProperties(_list);
            RootTable.Columns.AddRange(properties.Cast<PropertyDescriptor>()
                .Where(p => !typeof(IList).IsAssignableFrom(p.PropertyType))
                .Select(p => new GridEXColumn(p.Name) { Property = p, EditType = p.PropertyType == typeof(bool) ? EditType.CheckBox : EditType.TextBox })
                .ToArray());
        }

        public void ClearStructure()
        {
            RootTable.Columns.List.Clear();
            _list = null;
            StructureChanged();
            Refetch();
        }

        /// <summary>Reads the bound list again: one row per item, each formatted anew.</summary>
        public void Refetch()
        {
            _rows = CreateRows();
            if (!BuildStructure())
                ShowRows();
            FormatRows();
        }

        /// <summary>Formats the rows again and redraws.</summary>
        public override void Refresh()
        {
            BuildStructure();
            FormatRows();
            base.Refresh();
        }

        /// <summary>Commits the value being edited to the bound item.</summary>
        public void UpdateData()
        {
            if (_view.IsCurrentCellInEditMode)
                _view.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>Removes the items of the selected rows from the bound list.</summary>
        public void Delete()
        {
            if (AllowDelete != InheritableBoolean.True || _list == null)
                return;
            var items = Enumerable.Range(0, SelectedItems.Count).Select(i => SelectedItems[i].GetRow().DataRow).ToList();
            foreach (var item in items)
                _list.Remove(item);
            Refetch();
        }

        protected virtual void OnFormattingRow(RowLoadEventArgs e) { }

        protected virtual void OnEditingCell(EditingCellEventArgs e) { }

        protected virtual void OnUpdatingCell(UpdatingCellEventArgs e) { }

        protected virtual void OnCellValueChanged(ColumnActionEventArgs e) { }

        protected virtual void OnColumnButtonClick(ColumnActionEventArgs e) { }

        protected virtual void OnColumnHeaderClick(ColumnActionEventArgs e) { }

        internal void StructureChanged()
        {
            _structureChanged = true;
        }

        private bool BuildStructure()
        {
            if (!_structureChanged)
                return false;
            _structureChanged = false;
            _view.Columns.Clear();
            foreach (GridEXColumn column in RootTable.Columns)
            {
                _view.Columns.Add(column.CreateGridColumn());
                column.ShowSortIndicator();
            }
            ShowRows();
            return true;
        }

        private GridEXRow[] CreateRows()
        {
            return _list == null ? new GridEXRow[0] : Enumerable.Range(0, _list.Count).Select(i => new GridEXRow(_list[i], i)).ToArray();
        }

        private void ShowRows()
        {
            _view.RowCount = 0;
            if (_view.ColumnCount > 0)
                _view.RowCount = _rows.Length;
        }

        private void FormatRows()
        {
            foreach (var row in _rows)
                OnFormattingRow(new RowLoadEventArgs(row));
            _view.Invalidate();
        }

        private GridEXColumn ColumnAt(int index)
        {
            return RootTable.Columns[_view.Columns[index].Name];
        }

        private object GetValue(int rowIndex, GridEXColumn column)
        {
            var row = _rows[rowIndex];
            var text = row.Cells[column.Key].Text;
            if (text != null || column.Property == null)
                return text;
            var value = column.Property.GetValue(row.DataRow);
            if (!column.HasValueList)
                return value;
            var item = column.ValueList.Find(value);
            return item == null ? null : item.Text;
        }

        private void View_CellBeginEdit(object sender, DataGridViewCellCancelEventArgs e)
        {
            var column = ColumnAt(e.ColumnIndex);
            var row = _rows[e.RowIndex];
            var args = new EditingCellEventArgs(column, column.Property == null ? row.Cells[column.Key].Text : column.Property.GetValue(row.DataRow));
            OnEditingCell(args);
            _initialValue = args.Value;
            _editorShown = false;
        }

        private void View_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            var box = e.Control as TextBox;
            if (box != null)
            {
                box.Text = _initialValue == null ? string.Empty : _initialValue.ToString();
                box.KeyPress -= Editor_KeyPress;
                box.KeyPress += Editor_KeyPress;
                box.TextChanged -= Editor_Changed;
                box.TextChanged += Editor_Changed;
            }
            var combo = e.Control as ComboBox;
            if (combo != null)
            {
                combo.SelectedIndexChanged -= Editor_Changed;
                combo.SelectedIndexChanged += Editor_Changed;
            }
            _editorShown = true;
        }

        // CellValueChanged is raised for the user's changes in the editor, not its setting up.
        private void Editor_Changed(object sender, EventArgs e)
        {
            if (_editorShown)
                OnCellValueChanged(new ColumnActionEventArgs(ColumnAt(_view.CurrentCell.ColumnIndex)));
        }

        private void Editor_KeyPress(object sender, KeyPressEventArgs e)
        {
            var mask = _view.CurrentCell == null ? null : ColumnAt(_view.CurrentCell.ColumnIndex).InputMask;
            if (string.IsNullOrEmpty(mask) || char.IsControl(e.KeyChar))
                return;
            var position = ((TextBox)sender).SelectionStart;
            e.Handled = position >= mask.Length || ("09".IndexOf(mask[position]) >= 0 && !char.IsDigit(e.KeyChar));
        }

        /// <summary>
        /// Hands the edited value to UpdatingCell, which may put another value in its place, then
        /// stores it in the bound item (or, for an unbound column, as the cell's text).
        /// </summary>
        private void PushValue(int rowIndex, GridEXColumn column, object value)
        {
            var row = _rows[rowIndex];
            if (column.HasValueList)
            {
                var item = column.ValueList.FindText(value);
                value = item == null ? null : item.Value;
            }
            if (column.Property != null)
                value = ConvertTo(value, column.Property.PropertyType);
            if (Equals(value, _initialValue))
                value = _initialValue;
            var args = new UpdatingCellEventArgs(column, value, _initialValue);
            OnUpdatingCell(args);
            if (column.Property != null)
                column.Property.SetValue(row.DataRow, ConvertTo(args.Value, column.Property.PropertyType));
            else
                row.Cells[column.Key].Text = args.Value == null ? null : args.Value.ToString();
            _initialValue = args.Value;
            OnFormattingRow(new RowLoadEventArgs(row));
        }

        private static object ConvertTo(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            var converter = TypeDescriptor.GetConverter(type);
            return converter.CanConvertFrom(value.GetType()) ? converter.ConvertFrom(value) : Convert.ChangeType(value, type);
        }

        /// <summary>Draws a cell's image, or its value-list item's image, before its text.</summary>
        private void View_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || e.RowIndex >= _rows.Length)
                return;
            var column = ColumnAt(e.ColumnIndex);
            var cell = _rows[e.RowIndex].Cells[column.Key];
            var image = cell.Image;
            if (image == null && column.HasValueList && ImageList != null)
            {
                var item = column.ValueList.FindText(e.Value);
                if (item != null && item.ImageKey != null)
                    image = ImageList.Images[item.ImageKey];
            }
            if (image == null)
                return;
            e.Paint(e.ClipBounds, DataGridViewPaintParts.Background | DataGridViewPaintParts.Border | DataGridViewPaintParts.SelectionBackground);
            var bounds = e.CellBounds;
            var size = Math.Min(image.Height, bounds.Height - 2);
            var width = image.Width * size / image.Height;
            var x = cell.FormatStyle != null && cell.FormatStyle.ImageHorizontalAlignment == ImageHorizontalAlignment.Center && string.IsNullOrEmpty(e.FormattedValue as string)
                ? bounds.X + (bounds.Width - width) / 2 : bounds.X + 2;
            e.Graphics.DrawImage(image, x, bounds.Y + (bounds.Height - size) / 2, width, size);
            var textBounds = new Rectangle(x + width + 2, bounds.Y, bounds.Right - x - width - 2, bounds.Height);
            var selected = (e.State & DataGridViewElementStates.Selected) != 0;
            TextRenderer.DrawText(e.Graphics, e.FormattedValue as string, e.CellStyle.Font, textBounds,
                selected ? e.CellStyle.SelectionForeColor : e.CellStyle.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            e.Handled = true;
        }
    }
}
