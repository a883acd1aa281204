// Stand-in for the Janus GridEX grid (Janus.Windows.GridEX), a commercial WinForms control that
// can't be had: the table, columns, rows, cells, value lists, selection, event arguments and
// enums the program uses. GridEX.cs holds the grid itself.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Janus.Windows.GridEX
{
    /// <summary>
    /// Gives the grid's table a column collection whose columns, once added, point back at the grid
    /// and ask it to rebuild its structure whenever their layout changes. Each column then builds a
    /// matching WinForms DataGridView column, trying in turn a button, a combo box of value-list
    /// texts, a check box and a text box. Rows carry the bound item, their position and a cell
    /// collection that creates a cell the first time a key is looked up. Selection is read straight
    /// from the DataGridView's selected rows, sorted by index, so item i is the i-th selected row
    /// from the top. Value lists find an item first by equal value, then by equal text form.
    /// Setting SortIndicator only stores it and draws the header glyph, casting the enum onto
    /// SortOrder, and shows nothing until the column sits in a DataGridView.
    /// </summary>
    public enum InheritableBoolean { False, True }

    public enum SortIndicator { None, Ascending, Descending }

    public enum EditType { NoEdit, TextBox, DropDownList, CheckBox, MultiColumnCombo, ComboBox, Button }

    public enum ButtonStyle { NoButton, Ellipsis, EllipsisButton, ComboButton, EditButton, FlatButton }

    public enum CellButtonDisplayMode { Always, MouseOver, MouseEnter, OnHover }

    public enum TextAlignment { Near, Center, Far }

    public enum ImageHorizontalAlignment { Near, Center }

    public enum Office2007ColorScheme { Silver }

    public enum VisualStyle { Office2007 }

    public class RowLoadEventArgs : System.EventArgs
    {
        public RowLoadEventArgs(GridEXRow row) { Row = row; }

        public GridEXRow Row { get; private set; }
    }

    public class ColumnActionEventArgs : System.EventArgs
    {
        public ColumnActionEventArgs(GridEXColumn column) { Column = column; }

        public GridEXColumn Column { get; private set; }
    }

    public class EditingCellEventArgs : ColumnActionEventArgs
    {
        public EditingCellEventArgs(GridEXColumn column, object value) : base(column) { Value = value; }

        public object Value { get; set; }
    }

    public class UpdatingCellEventArgs : EditingCellEventArgs
    {
        public UpdatingCellEventArgs(GridEXColumn column, object value, object initialValue) : base(column, value) { InitialValue = initialValue; }

        public object InitialValue { get; private set; }
    }

    public class GridEXTable
    {
        internal GridEXTable(GridEX grid) { Columns = new GridEXColumnCollection(grid); }

        public string Caption { get; set; }

        public int ImageIndex { get; set; }

        public GridEXColumnCollection Columns { get; private set; }
    }

    public class GridEXColumnCollection : IEnumerable
    {
        private readonly List<GridEXColumn> _columns = new List<GridEXColumn>();
        private readonly GridEX _grid;

        internal GridEXColumnCollection(GridEX grid) { _grid = grid; }

        public GridEXColumn this[string key]
        {
            get { return _columns.FirstOrDefault(c => c.Key == key); }
        }

        public void AddRange(GridEXColumn[] columns)
        {
            foreach (var column in columns)
            {
                column.Grid = _grid;
                _columns.Add(column);
            }
            _grid.StructureChanged();
        }

        internal List<GridEXColumn> List { get { return _columns; } }

        public IEnumerator GetEnumerator() { return _columns.GetEnumerator(); }
    }

    /// <summary>
    /// A column, bound to a property of the list's items or unbound (Property null). Changing its
    /// layout marks the grid's structure for rebuilding on the next Refresh or Refetch.
    /// </summary>
    public class GridEXColumn
    {
        private bool _visible = true;
        private string _caption;
        private int _width = 100;
        private EditType _editType = EditType.TextBox;
        private int _maxLength;
        private ButtonStyle _buttonStyle;
        private TextAlignment _textAlignment;
        private bool _hasValueList;
        private SortIndicator _sortIndicator;

        public GridEXColumn(string key)
        {
            Key = key;
            _caption = key;
            ValueList = new GridEXValueListItemCollection();
        }

        public string Key { get; private set; }

        internal PropertyDescriptor Property { get; set; }

        internal GridEX Grid { get; set; }

        internal DataGridViewColumn GridColumn { get; set; }

        public bool Visible { get { return _visible; } set { _visible = value; Changed(); } }

        public string Caption { get { return _caption; } set { _caption = value; Changed(); } }

        // Widths are relative: the columns share the grid's width in their proportion.
        public int Width { get { return _width; } set { _width = value; Changed(); } }

        public int Position
        {
            get { return Grid.RootTable.Columns.List.IndexOf(this); }
            set
            {
                var list = Grid.RootTable.Columns.List;
                list.Remove(this);
                list.Insert(System.Math.Min(value, list.Count), this);
                Changed();
            }
        }

        public EditType EditType { get { return _editType; } set { _editType = value; Changed(); } }

        public int MaxLength { get { return _maxLength; } set { _maxLength = value; Changed(); } }

        public ButtonStyle ButtonStyle { get { return _buttonStyle; } set { _buttonStyle = value; Changed(); } }

        public CellButtonDisplayMode ButtonDisplayMode { get; set; }

        public TextAlignment TextAlignment { get { return _textAlignment; } set { _textAlignment = value; Changed(); } }

        public bool HasValueList { get { return _hasValueList; } set { _hasValueList = value; Changed(); } }

        public GridEXValueListItemCollection ValueList { get; private set; }

        // Header clicks are left to the ColumnHeaderClick hook; the grid does not sort its rows.
        public bool AllowSort { get; set; }

        // Only digit positions ('0', '9') are enforced while typing; other positions take any character.
        public string InputMask { get; set; }

        public char MaskPrompt { get; set; }

        public SortIndicator SortIndicator
        {
            get { return _sortIndicator; }
            set { _sortIndicator = value; ShowSortIndicator(); }
        }

        private void Changed()
        {
            if (Grid != null)
                Grid.StructureChanged();
        }

        internal DataGridViewColumn CreateGridColumn()
        {
            DataGridViewColumn column;
            if (ButtonStyle != ButtonStyle.NoButton || EditType == EditType.Button)
                column = new DataGridViewButtonColumn();
            else if (HasValueList)
            {
                var combo = new DataGridViewComboBoxColumn { DisplayStyle = DataGridViewComboBoxDisplayStyle.Nothing };
                combo.Items.AddRange(ValueList.List.Select(i => i.Text).ToArray());
                column = combo;
            }
            else if (EditType == EditType.CheckBox)
                column = new DataGridViewCheckBoxColumn();
            else
                column = new DataGridViewTextBoxColumn { MaxInputLength = MaxLength > 0 ? MaxLength : 32767, ValueType = Property == null ? typeof(string) : Property.PropertyType };
            column.Name = Key;
            column.HeaderText = Caption;
            column.Visible = Visible;
            column.FillWeight = System.Math.Max(Width, 1);
            column.ReadOnly = EditType == EditType.NoEdit || (Property != null && Property.IsReadOnly);
            column.SortMode = DataGridViewColumnSortMode.Programmatic;
            column.DefaultCellStyle.Alignment = TextAlignment == TextAlignment.Center ? DataGridViewContentAlignment.MiddleCenter
                : TextAlignment == TextAlignment.Far ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
            GridColumn = column;
            return column;
        }

        internal void ShowSortIndicator()
        {
            if (GridColumn != null && GridColumn.DataGridView != null)
                GridColumn.HeaderCell.SortGlyphDirection = (SortOrder)_sortIndicator;
        }
    }

    public class GridEXValueListItem
    {
        public GridEXValueListItem(object value, string text) : this(value, text, null) { }

        public GridEXValueListItem(object value, string text, string imageKey)
        {
            Value = value;
            Text = text;
            ImageKey = imageKey;
        }

        public object Value { get; private set; }

        public string Text { get; private set; }

        public string ImageKey { get; private set; }
    }

    public class GridEXValueListItemCollection
    {
        internal readonly List<GridEXValueListItem> List = new List<GridEXValueListItem>();

        public void Add(GridEXValueListItem item) { List.Add(item); }

        public void Add(object value, string text, string imageKey) { List.Add(new GridEXValueListItem(value, text, imageKey)); }

        // A stored value matches an item of equal value or of the same text form ("1" and 1).
        internal GridEXValueListItem Find(object value)
        {
            return List.FirstOrDefault(i => Equals(i.Value, value))
                ?? List.FirstOrDefault(i => value != null && i.Value != null && i.Value.ToString() == value.ToString());
        }

        internal GridEXValueListItem FindText(object text)
        {
            return List.FirstOrDefault(i => Equals(i.Text, text));
        }
    }

    public class GridEXFormatStyle
    {
        public ImageHorizontalAlignment ImageHorizontalAlignment { get; set; }
    }

    public class GridEXCell
    {
        // Set by FormattingRow: replaces the shown text; an image is drawn before it.
        public string Text { get; set; }

        public Image Image { get; set; }

        public GridEXFormatStyle FormatStyle { get; set; }
    }

    public class GridEXCellCollection
    {
        private readonly Dictionary<string, GridEXCell> _cells = new Dictionary<string, GridEXCell>();

        public GridEXCell this[string key]
        {
            get
            {
                GridEXCell cell;
                if (!_cells.TryGetValue(key, out cell))
                    _cells[key] = cell = new GridEXCell();
                return cell;
            }
        }
    }

    public class GridEXRow
    {
        internal GridEXRow(object dataRow, int position)
        {
            DataRow = dataRow;
            Position = position;
            Cells = new GridEXCellCollection();
        }

        public object DataRow { get; private set; }

        public int Position { get; private set; }

        public GridEXCellCollection Cells { get; private set; }
    }

    public class GridEXSelectedItem
    {
        private readonly GridEX _grid;

        internal GridEXSelectedItem(GridEX grid, int position)
        {
            _grid = grid;
            Position = position;
        }

        public int Position { get; private set; }

        public GridEXRow GetRow() { return _grid.GetRows()[Position]; }
    }

    public class GridEXSelectedItemCollection
    {
        private readonly GridEX _grid;
        private readonly DataGridView _view;

        internal GridEXSelectedItemCollection(GridEX grid, DataGridView view)
        {
            _grid = grid;
            _view = view;
        }

        public int Count { get { return _view.SelectedRows.Count; } }

        public GridEXSelectedItem this[int index]
        {
            get { return new GridEXSelectedItem(_grid, _view.SelectedRows.Cast<DataGridViewRow>().Select(r => r.Index).OrderBy(i => i).ElementAt(index)); }
        }

        public void Clear() { _view.ClearSelection(); }

        public void Add(int position) { _view.Rows[position].Selected = true; }
    }
}
