// Stand-in for VisualHint.SmartPropertyGrid, a commercial WinForms property-grid control that can't
// be had: the rows (categories and managed properties), their values, looks, feels, validators and
// the event arguments of the grid's hooks, with only the members the program calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VisualHint.SmartPropertyGrid
{
    /// <summary>One row of the grid: a root category, a sub-category or a managed property.</summary>
    public class Property
    {
        internal readonly List<Property> Children = new List<Property>();
        internal readonly PropertyGrid Grid;
        internal Property Parent;
        internal readonly bool IsCategory;
        internal bool OwnEnabled = true;
        private string _displayName;
        private string _comment;
        private int _imageIndex = -1;
        private PropertyFeel.RegisteredFeel _feel;

        internal Property(PropertyGrid grid, int id, string displayName, bool isCategory)
        {
            Grid = grid;
            Id = id;
            _displayName = displayName;
            IsCategory = isCategory;
            Value = new PropertyValue(this);
        }

        public int Id { get; private set; }

        public object Tag { get; set; }

        public PropertyValue Value { get; private set; }

        public string DisplayName
        {
            get { return _displayName; }
            set { _displayName = value; Grid.RowChanged(this); }
        }

        public string Comment
        {
            get { return _comment; }
            set { _comment = value; Grid.RowChanged(this); }
        }

        /// <summary>Index of the row's image in the grid's ImageList, -1 for none.</summary>
        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; Grid.RowChanged(this); }
        }

        /// <summary>The in-place editor kind, from PropertyGrid.GetRegisteredFeel; null leaves the row read-only.</summary>
        public PropertyFeel.RegisteredFeel Feel
        {
            get { return _feel; }
            set { _feel = value; Grid.RowChanged(this); }
        }

        public PropertyLook Look
        {
            get { return Value.Look; }
            set { Value.Look = value; }
        }

        internal bool Enabled
        {
            get { return OwnEnabled && (Parent == null || Parent.Enabled); }
        }

        internal int Depth
        {
            get { return Parent == null ? 0 : Parent.Depth + 1; }
        }

        internal bool Editable
        {
            get { return !IsCategory && _feel != null && Enabled && !Value.ReadOnly; }
        }
    }

    /// <summary>The value of a managed property, with what shows and checks it.</summary>
    public class PropertyValue
    {
        private readonly Property _owner;
        private object _value;
        private PropertyLook _look;
        private ImageList _imageList;

        internal PropertyValue(Property owner)
        {
            _owner = owner;
            ImageSize = new Size(16, 16);
        }

        internal Type ValueType { get; set; }

        /// <summary>The values the last list shown offered, for the image of the current value.</summary>
        internal object[] ShownValues { get; set; }

        public object PreviousValue { get; private set; }

        public bool ReadOnly { get; set; }

        public PropertyValidatorBase Validator { get; set; }

        public Size ImageSize { get; set; }

        /// <summary>Image i is shown beside entry i of the property's list.</summary>
        public ImageList ImageList
        {
            get { return _imageList; }
            set { _imageList = value; _owner.Grid.RowChanged(_owner); }
        }

        public PropertyLook Look
        {
            get { return _look; }
            set { _look = value; _owner.Grid.RowChanged(_owner); }
        }

        public object GetValue()
        {
            return _value;
        }

        public void SetValue(object value)
        {
            PreviousValue = _value;
            _value = Convert(value);
            _owner.Grid.RowChanged(_owner);
        }

        internal void Init(Type valueType, object value)
        {
            ValueType = valueType;
            _value = Convert(value);
            PreviousValue = _value;
        }

        public string DisplayString
        {
            get
            {
                PropertyDateTimeLook dateLook = _look as PropertyDateTimeLook;
                if (dateLook != null && _value is DateTime)
                    return ((DateTime)_value).ToString(dateLook.Format);
                return System.Convert.ToString(_value) ?? string.Empty;
            }
        }

        /// <summary>Brings a value to the property's type; text is parsed by the type's converter.</summary>
        internal object Convert(object value)
        {
            if (value == null || ValueType == null || ValueType.IsInstanceOfType(value))
                return value;
            if (ValueType == typeof(string))
                return System.Convert.ToString(value);
            return TypeDescriptor.GetConverter(ValueType).ConvertFrom(value);
        }
    }

    /// <summary>Points at one row of the grid; Property is null when no row was found.</summary>
    public class PropertyEnumerator
    {
        internal PropertyEnumerator(Property property)
        {
            Property = property;
        }

        public Property Property { get; private set; }

        /// <summary>Categories are never collapsed here, so every row is visible and this is the same row.</summary>
        public PropertyEnumerator GetVisibleDeepEnumerator()
        {
            return new PropertyEnumerator(Property);
        }
    }

    /// <summary>How a value is shown and edited.</summary>
    public class PropertyLook
    {
    }

    /// <summary>Shows and edits a DateTime with a custom format such as "HH:mm:ss".</summary>
    public class PropertyDateTimeLook : PropertyLook
    {
        public PropertyDateTimeLook(string format)
        {
            Format = format;
        }

        internal string Format { get; private set; }
    }

    /// <summary>Edits a value through a mask ("9" digit, "a" alphanumeric, "C" any character).</summary>
    public class PropertyMaskedEditLook : PropertyLook
    {
        public PropertyMaskedEditLook(string mask) : this(mask, '_')
        {
        }

        public PropertyMaskedEditLook(string mask, char promptChar)
        {
            Mask = mask;
            PromptChar = promptChar;
        }

        internal string Mask { get; private set; }

        internal char PromptChar { get; private set; }
    }

    /// <summary>Checks a value before the grid takes it; Message tells the user why it was refused.</summary>
    public abstract class PropertyValidatorBase
    {
        protected PropertyValidatorBase()
        {
        }

        protected PropertyValidatorBase(PropertyEnumerator propertyEnum)
        {
        }

        public string Message { get; set; }

        public abstract bool Check(object value, bool modify);
    }

    /// <summary>Accepts whole numbers from Min to Max; a trackbar feel takes its range from it.</summary>
    public class PropertyValidatorMinMax : PropertyValidatorBase
    {
        public PropertyValidatorMinMax(PropertyEnumerator propertyEnum, int min, int max) : base(propertyEnum)
        {
            Min = min;
            Max = max;
        }

        internal int Min { get; private set; }

        internal int Max { get; private set; }

        public override bool Check(object value, bool modify)
        {
            int number;
            if (value != null && int.TryParse(value.ToString(), out number) && number >= Min && number <= Max)
                return true;
            Message = string.Format("The value must be a number from {0} to {1}.", Min, Max);
            return false;
        }
    }

    public class PropertyEventArgs : EventArgs
    {
        public PropertyEventArgs(PropertyEnumerator propertyEnum)
        {
            PropertyEnum = propertyEnum;
        }

        public PropertyEnumerator PropertyEnum { get; private set; }
    }

    /// <summary>Raised after a value was edited and taken by the grid.</summary>
    public class PropertyChangedEventArgs : PropertyEventArgs
    {
        public PropertyChangedEventArgs(PropertyEnumerator propertyEnum) : base(propertyEnum)
        {
        }
    }

    /// <summary>Asks for the entries of a list; a handler that sets none leaves the current value alone.</summary>
    public class DisplayedValuesNeededEventArgs : PropertyEventArgs
    {
        public DisplayedValuesNeededEventArgs(PropertyEnumerator propertyEnum) : base(propertyEnum)
        {
        }

        public object[] DisplayedValues { get; set; }
    }

    /// <summary>Raised by the button of a "button" feel; set PropertyChanged when the handler changed the value.</summary>
    public class PropertyButtonClickedEventArgs : PropertyEventArgs
    {
        public PropertyButtonClickedEventArgs(PropertyEnumerator propertyEnum) : base(propertyEnum)
        {
        }

        public bool PropertyChanged { get; set; }
    }
}

namespace VisualHint.SmartPropertyGrid.PropertyFeel
{
    /// <summary>A feel registered under a name: "edit", "maskededit", "list", "button", "datetime", "trackbar".</summary>
    public sealed class RegisteredFeel
    {
        internal RegisteredFeel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
