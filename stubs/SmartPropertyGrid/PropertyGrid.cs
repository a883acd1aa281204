// Stand-in for VisualHint.SmartPropertyGrid, a commercial WinForms property-grid control that can't
// be had: an owner-drawn grid of root categories, sub-categories and managed properties with their
// values, images and comments, edited in place through the registered feels, with only the members
// the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid.PropertyFeel;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>The in-place drop-down list of the "list" feel; SelectedIndex is the entry last picked.</summary>
    public class PropInPlaceList : ComboBox
    {
        internal Property Bound;

        internal PropInPlaceList()
        {
            DropDownStyle = ComboBoxStyle.DropDownList;
            DrawMode = DrawMode.OwnerDrawFixed;
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                int x = e.Bounds.X + 1;
                ImageList images = Bound == null ? null : Bound.Value.ImageList;
                if (images != null && e.Index < images.Images.Count)
                {
                    Size size = Bound.Value.ImageSize;
                    e.Graphics.DrawImage(images.Images[e.Index], x, e.Bounds.Y + (e.Bounds.Height - size.Height) / 2, size.Width, size.Height);
                    x += size.Width + 3;
                }
                TextRenderer.DrawText(e.Graphics, Convert.ToString(Items[e.Index]), e.Font,
                    new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height), e.ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            }
            e.DrawFocusRectangle();
        }
    }

    /// <summary>
    /// A property grid: rows of categories and properties, a label and a value column, a comment
    /// box below. The selected property is edited through an in-place control chosen by its feel.
    /// </summary>
    public class PropertyGrid : ContainerControl, ISupportInitialize
    {
        public enum DrawManagers { Default, Office2007 }

        public enum ToolTipModes { None, System }

        private const int Indent = 12;
        private static readonly Dictionary<string, RegisteredFeel> Feels = new Dictionary<string, RegisteredFeel>();

        private readonly List<Property> _roots = new List<Property>();
        private readonly List<Property> _rows = new List<Property>();
        private readonly VScrollBar _scroll = new VScrollBar();
        private readonly ToolTip _toolTip = new ToolTip();
        private Property _selected;
        private Property _bound;
        private Control _inPlace;
        private TextBox _edit;
        private MaskedTextBox _masked;
        private PropInPlaceList _list;
        private DateTimePicker _date;
        private TrackBar _track;
        private Button _button;
        private int _top;
        private int _updateCount;
        private bool _committing;
        private Property _hovered;
        private double _labelRatio = 0.5;
        private int _leftColumnWidth = 16;
        private int _verticalMargin = 2;
        private BorderStyle _borderStyle = BorderStyle.FixedSingle;

        static PropertyGrid()
        {
            // Only six feels are registered in this stub, so GetRegisteredFeel gives null for any
            // other name, such as a checkbox or up-down feel; SmartPropertyGrid registers those as
            // well.
            foreach (string name in new[] { "edit", "maskededit", "list", "button", "datetime", "trackbar" })
                Feels[name] = new RegisteredFeel(name);
        }

        public PropertyGrid()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.UserPaint | ControlStyles.Selectable, true);
            GridBackColor = SystemColors.Window;
            GridColor = SystemColors.ControlLight;
            SelectedBackColor = SystemColors.Highlight;
            SelectedNotFocusedBackColor = SystemColors.ControlDark;
            HighlightedTextColor = SystemColors.HighlightText;
            _scroll.Visible = false;
            _scroll.ValueChanged += delegate { _top = _scroll.Value; PlaceEditor(); Invalidate(); };
            Controls.Add(_scroll);
        }

        #region Appearance

        public ImageList ImageList { get; set; }

        /// <summary>Width of the margin left of the labels.</summary>
        public int LeftColumnWidth
        {
            get { return _leftColumnWidth; }
            set { _leftColumnWidth = value; Relayout(); }
        }

        /// <summary>Share of the width (margin excluded) given to the label column.</summary>
        public double LabelColumnWidthRatio
        {
            get { return _labelRatio; }
            set { _labelRatio = value; Relayout(); }
        }

        /// <summary>Space above and below the text of each row.</summary>
        public int PropertyVerticalMargin
        {
            get { return _verticalMargin; }
            set { _verticalMargin = value; Relayout(); }
        }

        public Color GridBackColor { get; set; }

        public Color GridColor { get; set; }

        public Color SelectedBackColor { get; set; }

        public Color SelectedNotFocusedBackColor { get; set; }

        public Color HighlightedTextColor { get; set; }

        public BorderStyle BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; Invalidate(); }
        }

        /// <summary>Office2007 paints the category rows with a gradient.</summary>
        public DrawManagers DrawingManager { get; set; }

        /// <summary>System shows the full text of the row under the mouse in a tooltip.</summary>
        public ToolTipModes ToolTipMode { get; set; }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        #endregion

        #region Rows

        public PropertyEnumerator AppendRootCategory(int id, string label)
        {
            return Add(null, -1, new Property(this, id, label, true));
        }

        public PropertyEnumerator AppendSubCategory(PropertyEnumerator parent, int id, string label)
        {
            return Add(parent.Property, -1, new Property(this, id, label, true));
        }

        /// <summary>Inserts before the given row; when that row is not found, appends to the last root category.</summary>
        public PropertyEnumerator InsertSubCategory(PropertyEnumerator before, int id, string label)
        {
            Property sibling = before.Property;
            if (sibling != null && Contains(sibling))
                return Add(sibling.Parent, Siblings(sibling.Parent).IndexOf(sibling), new Property(this, id, label, true));
            return Add(_roots.Count == 0 ? null : _roots[_roots.Count - 1], -1, new Property(this, id, label, true));
        }

        /// <summary>Adds a property of the given type; a ReadOnlyAttribute.Yes among the attributes makes it read-only.</summary>
        public PropertyEnumerator AppendManagedProperty(PropertyEnumerator parent, int id, string label, Type valueType,
            object value, string comment, params Attribute[] attributes)
        {
            Property property = new Property(this, id, label, false);
            property.Value.Init(valueType, value);
            foreach (Attribute attribute in attributes)
            {
                ReadOnlyAttribute readOnly = attribute as ReadOnlyAttribute;
                if (readOnly != null && readOnly.IsReadOnly)
                    property.Value.ReadOnly = true;
            }
            property.Comment = comment;
            return Add(parent.Property, -1, property);
        }

        /// <summary>The first row, in display order, with this id; Property is null when there is none.</summary>
        public PropertyEnumerator FindProperty(int id)
        {
            return new PropertyEnumerator(Find(_roots, id));
        }

        public PropertyEnumerator SelectedPropertyEnumerator
        {
            get { return new PropertyEnumerator(_selected); }
        }

        /// <summary>The editor of the selected property (a PropInPlaceList for the "list" feel).</summary>
        public Control InPlaceControl
        {
            get { return _inPlace; }
        }

        public RegisteredFeel GetRegisteredFeel(string name)
        {
            RegisteredFeel feel;
            return Feels.TryGetValue(name, out feel) ? feel : null;
        }

        public void SelectProperty(PropertyEnumerator propertyEnum)
        {
            Property property = propertyEnum.Property;
            if (property == null || !Contains(property))
                return;
            CommitEdit();
            if (!Contains(property))
                return;
            _selected = property;
            EnsureVisible(propertyEnum);
            if (!_committing)
                Bind();
            Invalidate();
        }

        public void EnsureVisible(PropertyEnumerator propertyEnum)
        {
            int index = _rows.IndexOf(propertyEnum.Property);
            if (index < 0)
                return;
            int visible = Math.Max(1, RowsArea.Height / RowHeight);
            if (index < _top)
                _top = index;
            else if (index >= _top + visible)
                _top = index - visible + 1;
            UpdateScroll();
            PlaceEditor();
            Invalidate();
        }

        /// <summary>A disabled row, and every row under a disabled category, is greyed and not editable.</summary>
        public void EnableProperty(PropertyEnumerator propertyEnum, bool enable)
        {
            if (propertyEnum.Property == null)
                return;
            propertyEnum.Property.OwnEnabled = enable;
            if (_selected != null && !_committing)
                Bind();
            Invalidate();
        }

        /// <summary>Removes the row with everything under it.</summary>
        public void DeleteProperty(PropertyEnumerator propertyEnum)
        {
            Property property = propertyEnum.Property;
            if (property == null || !Contains(property))
                return;
            Siblings(property.Parent).Remove(property);
            for (Property p = _selected; p != null; p = p.Parent)
            {
                if (p == property)
                {
                    Unselect();
                    break;
                }
            }
            Relayout();
        }

        public void Clear()
        {
            _roots.Clear();
            _rows.Clear();
            Unselect();
            _top = 0;
            Relayout();
        }

        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0 && --_updateCount == 0)
                Relayout();
        }

        #endregion

        #region Hooks

        /// <summary>Asks for the entries of a "list" property; called each time its list is prepared.</summary>
        protected virtual void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
        }

        /// <summary>Called after an edit in place was validated and stored, while InPlaceControl still holds it.</summary>
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
        }

        /// <summary>Called when the button of a "button" feel is clicked.</summary>
        protected virtual void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
        }

        #endregion

        #region Tree

        private PropertyEnumerator Add(Property parent, int index, Property property)
        {
            property.Parent = parent;
            List<Property> siblings = Siblings(parent);
            if (index < 0)
                siblings.Add(property);
            else
                siblings.Insert(index, property);
            Relayout();
            return new PropertyEnumerator(property);
        }

        private List<Property> Siblings(Property parent)
        {
            return parent == null ? _roots : parent.Children;
        }

        private bool Contains(Property property)
        {
            while (property.Parent != null)
                property = property.Parent;
            return property.Grid == this && _roots.Contains(property);
        }

        private static Property Find(List<Property> list, int id)
        {
            foreach (Property property in list)
            {
                if (property.Id == id)
                    return property;
                Property found = Find(property.Children, id);
                if (found != null)
                    return found;
            }
            return null;
        }

        private void Flatten(List<Property> list)
        {
            foreach (Property property in list)
            {
                _rows.Add(property);
                Flatten(property.Children);
            }
        }

        private void Unselect()
        {
            _selected = null;
            _bound = null;
            if (_inPlace != null)
                _inPlace.Visible = false;
        }

        /// <summary>Called by a row whose look changed.</summary>
        internal void RowChanged(Property property)
        {
            if (_updateCount > 0)
                return;
            if (property == _selected && !_committing)
                Bind();
            Invalidate();
        }

        private void Relayout()
        {
            if (_updateCount > 0)
                return;
            _rows.Clear();
            Flatten(_roots);
            UpdateScroll();
            if (_selected != null && !_committing)
                Bind();
            else
                PlaceEditor();
            Invalidate();
        }

        #endregion

        #region Layout and painting

        private int RowHeight
        {
            get { return Math.Max(Font.Height, 16) + 2 * _verticalMargin; }
        }

        private int CommentHeight
        {
            get { return 3 * Font.Height + 8; }
        }

        private Rectangle RowsArea
        {
            get
            {
                int width = ClientSize.Width - (_scroll.Visible ? _scroll.Width : 0);
                return new Rectangle(0, 0, Math.Max(0, width), Math.Max(0, ClientSize.Height - CommentHeight));
            }
        }

        private int LabelRight
        {
            get { return _leftColumnWidth + (int)((RowsArea.Width - _leftColumnWidth) * _labelRatio); }
        }

        private Rectangle RowBounds(int index)
        {
            return new Rectangle(0, (index - _top) * RowHeight, RowsArea.Width, RowHeight);
        }

        private Rectangle ValueBounds(int index)
        {
            Rectangle row = RowBounds(index);
            return new Rectangle(LabelRight + 1, row.Y, row.Width - LabelRight - 1, row.Height - 1);
        }

        private int RowAt(Point point)
        {
            if (!RowsArea.Contains(point))
                return -1;
            int index = _top + point.Y / RowHeight;
            return index < _rows.Count ? index : -1;
        }

        private void UpdateScroll()
        {
            int visible = Math.Max(1, RowsArea.Height / RowHeight);
            _top = Math.Max(0, Math.Min(_top, _rows.Count - visible));
            _scroll.Visible = _rows.Count > visible;
            _scroll.Maximum = Math.Max(0, _rows.Count - 1);
            _scroll.LargeChange = visible;
            _scroll.Value = Math.Min(_top, _scroll.Maximum);
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            _scroll.SetBounds(ClientSize.Width - _scroll.Width, 0, _scroll.Width, Math.Max(0, ClientSize.Height - CommentHeight));
            UpdateScroll();
            PlaceEditor();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Relayout();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Rectangle area = RowsArea;
            using (SolidBrush back = new SolidBrush(GridBackColor))
                g.FillRectangle(back, area);
            for (int index = _top; index < _rows.Count && RowBounds(index).Y < area.Bottom; index++)
                PaintRow(g, index);
            PaintComment(g, new Rectangle(0, area.Bottom, ClientSize.Width, ClientSize.Height - area.Bottom));
            if (_borderStyle == BorderStyle.FixedSingle)
                ControlPaint.DrawBorder(g, ClientRectangle, SystemColors.ControlDark, ButtonBorderStyle.Solid);
            else if (_borderStyle == BorderStyle.Fixed3D)
                ControlPaint.DrawBorder3D(g, ClientRectangle, Border3DStyle.Sunken);
        }

        private void PaintRow(Graphics g, int index)
        {
            Property property = _rows[index];
            Rectangle row = RowBounds(index);
            bool selected = property == _selected;
            Color selectedBack = ContainsFocus ? SelectedBackColor : SelectedNotFocusedBackColor;
            Color text = !property.Enabled ? SystemColors.GrayText : selected ? HighlightedTextColor : ForeColor;
            int x = _leftColumnWidth + property.Depth * Indent + 2;
            using (Pen line = new Pen(GridColor))
            using (SolidBrush gutter = new SolidBrush(GridColor))
            {
                g.FillRectangle(gutter, 0, row.Y, _leftColumnWidth, row.Height);
                if (property.IsCategory)
                {
                    Rectangle band = new Rectangle(_leftColumnWidth, row.Y, row.Width - _leftColumnWidth, row.Height);
                    if (selected)
                        using (SolidBrush brush = new SolidBrush(selectedBack))
                            g.FillRectangle(brush, band);
                    else if (DrawingManager == DrawManagers.Office2007 && band.Width > 0)
                        using (LinearGradientBrush brush = new LinearGradientBrush(band, GridBackColor, GridColor, LinearGradientMode.Vertical))
                            g.FillRectangle(brush, band);
                    else
                        g.FillRectangle(gutter, band);
                    x = PaintImage(g, ImageList, property.ImageIndex, new Size(16, 16), x, row);
                    using (Font bold = new Font(Font, FontStyle.Bold))
                        TextRenderer.DrawText(g, property.DisplayName, bold, new Rectangle(x, row.Y, row.Right - x, row.Height), text,
                            TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                    return;
                }
                if (selected)
                    using (SolidBrush brush = new SolidBrush(selectedBack))
                        g.FillRectangle(brush, _leftColumnWidth, row.Y, LabelRight - _leftColumnWidth, row.Height);
                x = PaintImage(g, ImageList, property.ImageIndex, new Size(16, 16), x, row);
                TextRenderer.DrawText(g, property.DisplayName, Font, new Rectangle(x, row.Y, LabelRight - x, row.Height), text,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                Rectangle value = ValueBounds(index);
                int valueX = PaintImage(g, property.Value.ImageList, ShownIndex(property), property.Value.ImageSize, value.X + 2, value);
                string shown = property == _bound && _inPlace == _track ? _track.Value.ToString() : property.Value.DisplayString;
                TextRenderer.DrawText(g, shown, Font, new Rectangle(valueX, value.Y, value.Right - valueX, value.Height),
                    property.Enabled && !property.Value.ReadOnly ? ForeColor : SystemColors.GrayText, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
                g.DrawLine(line, LabelRight, row.Y, LabelRight, row.Bottom);
                g.DrawLine(line, _leftColumnWidth, row.Bottom - 1, row.Right, row.Bottom - 1);
            }
        }

        private static int PaintImage(Graphics g, ImageList images, int index, Size size, int x, Rectangle row)
        {
            if (images == null || index < 0 || index >= images.Images.Count)
                return x;
            g.DrawImage(images.Images[index], x, row.Y + (row.Height - size.Height) / 2, size.Width, size.Height);
            return x + size.Width + 3;
        }

        /// <summary>Position of the current value in the property's list, for its image; the list is asked for once.</summary>
        private int ShownIndex(Property property)
        {
            if (property.Value.ImageList == null || property.Feel == null || property.Feel.Name != "list")
                return -1;
            if (property.Value.ShownValues == null)
            {
                try
                {
                    property.Value.ShownValues = DisplayedValues(property);
                }
                catch (Exception)
                {
                    property.Value.ShownValues = new object[0];
                }
            }
            return Array.FindIndex(property.Value.ShownValues, v => Convert.ToString(v) == property.Value.DisplayString);
        }

        /// <summary>Name and comment of the selected row, or of the first row while none is selected.</summary>
        private void PaintComment(Graphics g, Rectangle box)
        {
            g.FillRectangle(SystemBrushes.Control, box);
            Property shown = _selected ?? (_rows.Count > 0 ? _rows[0] : null);
            if (shown == null || box.Height <= 4)
                return;
            Rectangle inner = Rectangle.Inflate(box, -4, -2);
            using (Font bold = new Font(Font, FontStyle.Bold))
            {
                TextRenderer.DrawText(g, shown.DisplayName, bold, inner, ForeColor, TextFormatFlags.EndEllipsis);
                inner = new Rectangle(inner.X, inner.Y + bold.Height, inner.Width, inner.Height - bold.Height);
            }
            TextRenderer.DrawText(g, shown.Comment, Font, inner, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
        }

        #endregion

        #region Mouse and keyboard

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            CommitEdit();
            int index = RowAt(e.Location);
            if (index < 0)
                return;
            Focus();
            SelectProperty(new PropertyEnumerator(_rows[index]));
            if (_inPlace == null || !_inPlace.Visible || e.X <= LabelRight)
                return;
            _inPlace.Focus();
            if (_inPlace == _list)
                _list.DroppedDown = true;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int index = RowAt(e.Location);
            Property hovered = index < 0 ? null : _rows[index];
            if (ToolTipMode != ToolTipModes.System || hovered == _hovered)
                return;
            _hovered = hovered;
            _toolTip.SetToolTip(this, hovered == null ? null
                : hovered.IsCategory ? hovered.DisplayName : hovered.DisplayName + ": " + hovered.Value.DisplayString);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _top -= Math.Sign(e.Delta) * 3;
            UpdateScroll();
            PlaceEditor();
            Invalidate();
        }

        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            int step = e.KeyCode == Keys.Down ? 1 : e.KeyCode == Keys.Up ? -1 : 0;
            int index = _rows.IndexOf(_selected) + step;
            if (step != 0 && index >= 0 && index < _rows.Count)
                SelectProperty(new PropertyEnumerator(_rows[index]));
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            Invalidate();
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            Invalidate();
        }

        #endregion

        #region Editing in place

        private object[] DisplayedValues(Property property)
        {
            DisplayedValuesNeededEventArgs e = new DisplayedValuesNeededEventArgs(new PropertyEnumerator(property));
            // The hook's body is empty in this stub, so only a subclass that overrides
            // OnDisplayedValuesNeeded supplies entries; SmartPropertyGrid raises its
            // DisplayedValuesNeeded event from this hook.
            OnDisplayedValuesNeeded(e);
            return e.DisplayedValues ?? new object[] { property.Value.DisplayString };
        }

        /// <summary>Shows the editor of the selected property's feel, loaded with its value.</summary>
        private void Bind()
        {
            _bound = _selected != null && _selected.Editable ? _selected : null;
            if (_bound == null)
            {
                if (_inPlace != null)
                    _inPlace.Visible = false;
                return;
            }
            PropertyValue value = _bound.Value;
            switch (_bound.Feel.Name)
            {
                case "list":
                    if (_list == null)
                    {
                        _list = new PropInPlaceList();
                        // A pick in the open list, by a click or by the arrows and Enter, is taken
                        // once the list has closed; Escape closes it with the value put back.
                        _list.SelectionChangeCommitted += delegate { if (!_list.DroppedDown) CommitEdit(); };
                        _list.DropDownClosed += delegate { CommitEdit(); };
                        _list.PreviewKeyDown += delegate(object sender, PreviewKeyDownEventArgs e)
                        {
                            if (e.KeyCode == Keys.Escape && _bound != null && _list.DroppedDown)
                                _list.SelectedIndex = Array.FindIndex(_bound.Value.ShownValues, v => Convert.ToString(v) == _bound.Value.DisplayString);
                        };
                        Hook(_list);
                    }
                    _list.Bound = _bound;
                    _list.Items.Clear();
                    value.ShownValues = DisplayedValues(_bound);
                    _list.Items.AddRange(value.ShownValues);
                    _list.SelectedIndex = Array.FindIndex(value.ShownValues, v => Convert.ToString(v) == value.DisplayString);
                    ShowEditor(_list);
                    break;
                case "button":
                    if (_button == null)
                    {
                        _button = new Button();
                        _button.Click += delegate { ButtonClicked(); };
                        _button.Paint += (sender, e) => TextRenderer.DrawText(e.Graphics, "...", Font, _button.ClientRectangle, ForeColor,
                            TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                    }
                    ShowEditor(_button);
                    break;
                case "datetime":
                    if (_date == null)
                    {
                        _date = new DateTimePicker { Format = DateTimePickerFormat.Custom, ShowUpDown = true };
                        Hook(_date);
                    }
                    PropertyDateTimeLook look = value.Look as PropertyDateTimeLook;
                    _date.CustomFormat = look == null ? null : look.Format;
                    DateTime date = value.GetValue() is DateTime ? (DateTime)value.GetValue() : DateTime.Now;
                    _date.Value = date < _date.MinDate ? _date.MinDate.Date + date.TimeOfDay : date;
                    ShowEditor(_date);
                    break;
                case "trackbar":
                    if (_track == null)
                    {
                        _track = new TrackBar { AutoSize = false, TickStyle = TickStyle.None };
                        _track.ValueChanged += delegate { Invalidate(); };
                        _track.MouseUp += delegate { CommitEdit(); };
                        _track.KeyUp += delegate { CommitEdit(); };
                    }
                    PropertyValidatorMinMax range = value.Validator as PropertyValidatorMinMax;
                    _track.Minimum = range == null ? 0 : range.Min;
                    _track.Maximum = range == null ? 100 : range.Max;
                    _track.Value = Math.Max(_track.Minimum, Math.Min(_track.Maximum, Convert.ToInt32(value.GetValue())));
                    ShowEditor(_track);
                    break;
                case "maskededit":
                    if (_masked == null)
                    {
                        _masked = new MaskedTextBox { BorderStyle = BorderStyle.None, TextMaskFormat = MaskFormat.IncludeLiterals };
                        Hook(_masked);
                    }
                    PropertyMaskedEditLook mask = value.Look as PropertyMaskedEditLook;
                    _masked.Mask = mask == null ? string.Empty : mask.Mask;
                    _masked.PromptChar = mask == null ? '_' : mask.PromptChar;
                    _masked.Text = value.DisplayString;
                    ShowEditor(_masked);
                    break;
                default:
                    if (_edit == null)
                    {
                        _edit = new TextBox { BorderStyle = BorderStyle.None };
                        Hook(_edit);
                    }
                    _edit.Text = value.DisplayString;
                    ShowEditor(_edit);
                    break;
            }
        }

        private void Hook(Control editor)
        {
            editor.KeyDown += delegate(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter)
                    CommitEdit();
                else if (e.KeyCode == Keys.Escape && _bound != null)
                    Bind();
                else
                    return;
                e.Handled = e.SuppressKeyPress = true;
            };
            editor.Leave += delegate { CommitEdit(); };
        }

        private void ShowEditor(Control editor)
        {
            if (editor.Parent != this)
                Controls.Add(editor);
            Control previous = _inPlace;
            _inPlace = editor;
            if (previous != null && previous != editor)
                previous.Visible = false;
            PlaceEditor();
        }

        /// <summary>Puts the editor over the value cell of its row, hidden while that row is scrolled away.</summary>
        private void PlaceEditor()
        {
            if (_inPlace == null || _bound == null)
                return;
            int index = _rows.IndexOf(_bound);
            Rectangle cell = index < 0 ? Rectangle.Empty : ValueBounds(index);
            bool visible = index >= _top && cell.Bottom <= RowsArea.Bottom && cell.Width > 0;
            if (_inPlace == _button)
                cell = new Rectangle(cell.Right - cell.Height - 4, cell.Y, cell.Height + 4, cell.Height);
            else if (_inPlace == _track)
                cell = new Rectangle(cell.X + 30, cell.Y, cell.Width - 30, cell.Height);
            else if (_inPlace is TextBoxBase)
                cell = new Rectangle(cell.X + 2, cell.Y + (cell.Height - _inPlace.Height) / 2, cell.Width - 2, _inPlace.Height);
            _inPlace.Bounds = cell;
            _inPlace.Visible = visible;
        }

        /// <summary>The value the editor holds, in the editor's own form.</summary>
        private object EditedValue()
        {
            if (_inPlace == _list)
                return _list.SelectedIndex < 0 ? null : _list.SelectedItem;
            if (_inPlace == _date)
                return _date.Value;
            if (_inPlace == _track)
                return _track.Value;
            if (_inPlace == _masked)
                return _masked.Text;
            if (_inPlace == _edit)
                return _edit.Text;
            return null;
        }

        /// <summary>
        /// Takes the edited value: converts it to the property's type, lets its validator check it,
        /// stores it and raises OnPropertyChanged. A refused value is reported and the editor reset.
        /// </summary>
        private void CommitEdit()
        {
            if (_committing || _bound == null || IsDisposed || Disposing)
                return;
            object edited = EditedValue();
            if (edited == null)
                return;
            _committing = true;
            try
            {
                if (!Take(_bound, edited))
                    return;
            }
            finally
            {
                _committing = false;
            }
            Bind();
            Invalidate();
            // A message box shown by the page can leave no control of the form with the keyboard
            // (X without a window manager): the editor takes it back, so the next keys reach it.
            Form form = FindForm();
            if (_inPlace != null && _inPlace.Visible && form != null && !form.ContainsFocus)
                _inPlace.Focus();
        }

        /// <summary>False when the value is the one already held.</summary>
        private bool Take(Property property, object edited)
        {
            object value;
            try
            {
                value = property.Value.Convert(edited);
            }
            catch (Exception)
            {
                Refuse(string.Format("\"{0}\" is not a valid value for {1}.", edited, property.DisplayName));
                return true;
            }
            if (Equals(value, property.Value.GetValue()))
                return false;
            if (property.Value.Validator != null && !property.Value.Validator.Check(value, true))
            {
                Refuse(property.Value.Validator.Message);
                return true;
            }
            property.Value.SetValue(value);
            OnPropertyChanged(new PropertyChangedEventArgs(new PropertyEnumerator(property)));
            return true;
        }

        private void Refuse(string message)
        {
            MessageBox.Show(this, message, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void ButtonClicked()
        {
            if (_committing || _bound == null)
                return;
            PropertyButtonClickedEventArgs e = new PropertyButtonClickedEventArgs(new PropertyEnumerator(_bound));
            _committing = true;
            try
            {
                OnPropertyButtonClicked(e);
                if (e.PropertyChanged)
                    OnPropertyChanged(new PropertyChangedEventArgs(e.PropertyEnum));
            }
            finally
            {
                _committing = false;
            }
            Bind();
            Invalidate();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _toolTip.Dispose();
            base.Dispose(disposing);
        }
    }
}
