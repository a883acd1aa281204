using System;
using System.Collections;
using System.Windows.Forms;

namespace calravia.Plugins
{
    /// <summary>
    /// The plug-in façade a host uses: set the values, show the dialog, read the response and the
    /// values back. The dialog's form and item manager are shared by all plug-ins.
    /// </summary>
    public abstract class PluginsUtility
    {
        public static Form PlugForm { get; set; }

        public static PluginsItemManager ItemManager { get; set; }

        public static Form GetForm
        {
            get { return PlugForm; }
        }

        public static PluginsItemManager GetItemManager
        {
            get { return ItemManager; }
        }

        public string PluginName { get; set; }

        public ArrayList ItemList { get; set; }

        public Response GivenResponse { get; set; }

        public string Label { get; set; }

        public TiPropertyGrid PropertyGrid { get; set; }

        public Response GetResponse()
        {
            return GivenResponse;
        }

        /// <summary>
        /// True when value holds only digits and lies in min..max; a leading zero is accepted
        /// only with leadingZero (the two-digit parts of four-digit forms, such as "0305").
        /// </summary>
        public static bool CheckNumericValue(string value, ulong min, ulong max, bool leadingZero)
        {
            ulong number;
            if (string.IsNullOrEmpty(value) || (!leadingZero && value.Length > 1 && value[0] == '0'))
            {
                return false;
            }
            foreach (char c in value)
            {
                if (c < '0' || c > '9')
                {
                    return false;
                }
            }
            return ulong.TryParse(value, out number) && number >= min && number <= max;
        }

        public abstract void SetValues(ArrayList valuesArray);

        /// <summary>
        /// One bool per string: the strings are set as values, checked, and the items put back.
        /// </summary>
        public virtual ArrayList IsValid(ArrayList valueArray)
        {
            ArrayList itemList = ItemList;
            try
            {
                SetValues(valueArray);
                return IsValid();
            }
            finally
            {
                ItemList = itemList;
            }
        }

        public abstract ArrayList IsValid();

        public abstract ArrayList GetValues();

        public abstract string GetDescription();

        public abstract int GetNumber();

        public abstract void Show();

        public abstract string GetXmlData();

        public abstract void SetXmlData(string xmlData);

        protected abstract void BuildGraphicalInterface();

        protected abstract void DrawGraphicalInterface();
    }
}
