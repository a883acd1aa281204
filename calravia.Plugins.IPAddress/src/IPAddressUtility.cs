/*
 * Connects the plugin host to the IP address editor: string values become IPAddressItem objects
 * wrapping an IPAddressParser in the inherited ItemList, and the host reads back texts, validity
 * flags, a description or a one-item XML form. A constructor must run before anything else,
 * because it creates the static logger and resource manager that parsers and every error path here
 * use. Show copies the items into IPAddressForm, swapping invalid ones for the default value. Only
 * the form's confirm event copies edited items back and marks the response Confirmed. Public
 * methods catch their own failures, log them, show a message box and return a fallback value.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using calravia.common.Logging;
using calravia.common.ResManager;
using calravia.common.Exceptions;

using calravia.BTTemplate;

namespace calravia.Plugins.IPAddress
{
    /// <summary>
    /// This delegate is used when the user confirm his scelte
    /// </summary>
    /// <param name="tmpItemList"></param>
    public delegate void ConfirmClickedEventHandler(ArrayList tmpItemList);

    public class IPAddressUtility : PluginsUtility
    {
        #region consts
        private const string XmlRootElementName = "items";
        private const string XML_ELEMENT_NODE = "item";
        #endregion

        #region private var

        /// <summary>
        /// Serves as the default handed to every parser and as the replacement text for invalid
        /// items when the dialog is built.
        /// </summary>
        private string _defaultValue;

        /// <summary>
        /// Static, so all instances share them and each constructor replaces them; parsers made
        /// with the short constructor pick up whichever resource manager was set last.
        /// </summary>
        private static TxtResourceManager _rm;
        private static Logger _myLogger;

        private IPType _ipType;
        /// <summary>
        /// The dialog of the current Show call; a new form is created on every call, and the
        /// confirm handler closes this one.
        /// </summary>
        private IPAddressForm PlugForm;

        /// <summary>
        /// Passed only to IPAddressForm; the validity checks in this class accept empty and DHCP
        /// text whatever these flags hold.
        /// </summary>
        private bool _enableDHCP;
        private bool _allowEmpty;

        public static BTThemeParser ThemeParser { get { return BTThemeParser.GetInstance(); } }

        #endregion

        #region ctors
        /// <summary>
        /// Both DHCP and empty values are turned off for the form.
        /// </summary>
        public IPAddressUtility(string initialLang, bool textID, int logLevel, int ipType, string defaultValue)
        {
            IPAddressUtilityImpl(initialLang, textID, logLevel, ipType, defaultValue, false, false);
        }

        public IPAddressUtility(string initialLang, bool textID, int logLevel, int ipType, string defaultValue, bool enableDHCP)
        {
            IPAddressUtilityImpl(initialLang, textID, logLevel, ipType, defaultValue, enableDHCP, false);
        }

        public IPAddressUtility(string initialLang, bool textID, int logLevel, int ipType, string defaultValue, bool enableDHCP, bool allowEmpty)
        {
            IPAddressUtilityImpl(initialLang, textID, logLevel, ipType, defaultValue, enableDHCP, allowEmpty);
        }

        /// <summary>
        /// PluginName must be set before CreateLogFile because the logger is named after it. Any
        /// logLevel above zero gives log level 1, anything else 0. ipType goes through Enum.Parse
        /// of its decimal text, so 0 gives classicIP and 1 gives mask; other numbers are not
        /// rejected, and CheckValues then applies no range checks. A null or empty language falls
        /// back to "en".
        /// </summary>
        private void IPAddressUtilityImpl(string initialLang, bool textID, int logLevel, int ipType, string defaultValue, bool enableDHCP, bool allowEmpty)
        {
            try
            {
                PluginName = "IPAddress";

                if (logLevel > 0)
                    CreateLogFile(1);
                else
                    CreateLogFile(0);

                _ipType = (IPType)IPType.Parse(typeof(IPType), ipType.ToString());
                _enableDHCP = enableDHCP;

                _defaultValue = defaultValue;

                _allowEmpty = allowEmpty;

                if (string.IsNullOrEmpty(initialLang))
                    initialLang = "en";

                _rm = LanguageManager.InitLanguage(initialLang, System.Reflection.Assembly.GetExecutingAssembly(), null);
                _rm.TextID = textID;
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][IPAddressUtility]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        #endregion

        #region internal static property
        /// <summary>
        /// Read by parsers built with the short constructor; null until a constructor has
        /// initialised the language.
        /// </summary>
        internal static TxtResourceManager RM
        { get { return _rm; } }

        internal IPType GetIPType
        { get { return _ipType; } }
        #endregion

        #region private methods
        /// <summary>
        /// Creates the log in the executable's folder, named after PluginName, and replaces the
        /// static logger for all instances.
        /// </summary>
        private void CreateLogFile(int level)
        { _myLogger = new Logger(System.IO.Path.GetDirectoryName(Application.ExecutablePath), PluginName, level); }
        #endregion

        #region public log methods
        /// <summary>
        /// Si occupa di generare un messaggio di log che definisce un'anomalia del sistema
        /// </summary>
        /// <param name="sourceDesc"></param>
        /// <param name="ex"></param>
        public static void LogException(string sourceDesc, Exception ex)
        { _myLogger.LogException(sourceDesc, ex); }

        public static void Log(string data)
        { _myLogger.Log(data); }

        public static void Log(string data, object arg)
        { _myLogger.Log(data, arg); }

        /// <summary>
        /// Packs the two arguments into an array for the logger.
        /// </summary>
        public static void Log(string data, object arg1, object arg2)
        { _myLogger.Log(data, new object[] { arg1, arg2 }); }

        public static void Log(string data, params object[] args)
        { _myLogger.Log(data, args); }
        #endregion

        /// <summary>
        /// When the user confirm his scelte
        /// </summary>
        /// <param name="tmpItemList"></param>
        private void IPAddressUtility_ConfirmClicked(ArrayList tmpItemList)
        {
            try
            {
                // Set before Close so the caller of Show, which returns once ShowDialog ends, sees
                // Confirmed.
                GivenResponse = Response.Confirmed;
                ItemList.Clear();
                // Each parser is copied, so ItemList shares no parser objects with the form's
                // list.
                foreach (IPAddressItem item in tmpItemList)
                    ItemList.Add(new IPAddressItem(new IPAddressParser(item.ValueParser)));

                PlugForm.Close();
            }
            catch (Exception ex)
            {
                LogException("[IPAddresstility][IPAddressUtility_ConfirmClicked]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// 0 -> ParsingOperation
        /// 1 -> CheckValues
        /// </summary>
        /// <param name="valuesArray"></param>
        public override void SetValues(ArrayList valuesArray)
        {
            try
            {
                // The old list is replaced before parsing, so a failure partway, such as a
                // non-string element, leaves only the items added so far. Invalid strings are kept
                // and just flagged invalid.
                ItemList = new ArrayList();
                foreach (string value in valuesArray)
                    ItemList.Add(new IPAddressItem(new IPAddressParser(value, GetIPType, _defaultValue)));
            }
            catch (Exception ex)
            {
                IPAddressUtility.LogException("[IPAddressUtility][SetValues]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Call CheckValues
        /// </summary>
        /// <param name="valueArray"></param>
        /// <returns></returns>
        public override ArrayList IsValid(ArrayList valueArray)
        {
            // Parses each string afresh without touching ItemList; the result holds one flag per
            // input, in order. Example: "DHCP", "" and "1.2.3" give true, true and false.
            ArrayList validArray = new ArrayList();

            try
            {
                foreach (string value in valueArray)
                    validArray.Add(new IPAddressParser(value, GetIPType, _defaultValue).IsValid);
                return validArray;
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][IsValid]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return validArray;
            }
        }

        /// <summary>
        /// An empty list raises the noItem message and returns an empty array; otherwise the flags
        /// come from the stored parsers, not from reparsing.
        /// </summary>
        public override ArrayList IsValid()
        {
            if (ItemList == null)
                ItemList = new ArrayList();

            ArrayList validArray = new ArrayList();

            try
            {
                if (ItemList.Count == 0)
                    throw new BTException(RM.GetString("noItem"));

                foreach (IPAddressItem item in ItemList)
                    validArray.Add(item.ValueParser.IsValid);

                return validArray;
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][IsValid]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return validArray;
            }
        }

        /// <summary>
        /// An empty list gives null instead of an empty array, while a failure returns whatever was
        /// collected so far. Invalid texts are returned as stored.
        /// </summary>
        public override ArrayList GetValues()
        {
            ArrayList tmpArray = new ArrayList();

            try
            {
                if (ItemList == null)
                    ItemList = new ArrayList();

                if (ItemList.Count == 0)
                    return null;

                foreach (IPAddressItem item in ItemList)
                    tmpArray.Add(item.ValueParser.Value);

                return tmpArray;
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][GetValues]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return tmpArray;
            }
        }

        /// <summary>
        /// Only the first item is described; an empty list gives the noItem text, and a failure
        /// gives an empty string.
        /// </summary>
        public override string GetDescription()
        {
            try
            {
                if (ItemList == null)
                    ItemList = new ArrayList();

                if (ItemList.Count == 0)
                    return RM.GetString("noItem");

                return (ItemList[0] as IPAddressItem).ValueParser.GetDescription();
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][GetDescription]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return string.Empty;
            }
        }

        /// <summary>
        ///  Returns the number of elements in the ItemList
        /// </summary>
        /// <returns>number of element in the ItemList or 0 if the ItemList doesn'exists </returns>
        public override int GetNumber()
        { return ItemList == null ? 0 : ItemList.Count; }

        /// <summary>
        /// Label is set inside BuildGraphicalInterface, so the title is assigned after that call.
        /// ShowDialog blocks until the form closes, either through the confirm handler or by the
        /// user.
        /// </summary>
        public override void Show()
        {
            try
            {
                // Cancel is the default; only the confirm handler switches it to Confirmed.
                GivenResponse = Response.Cancel;

                if (ItemList == null)
                    ItemList = new ArrayList();

                PlugForm = new IPAddressForm(_ipType, _enableDHCP, _defaultValue, _allowEmpty);
                PlugForm.ConfirmClicked += new ConfirmClickedEventHandler(IPAddressUtility_ConfirmClicked);

                BuildGraphicalInterface();
                PlugForm.Text = Label;
                PlugForm.ShowDialog();
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][Show]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Populate the controls iteratively
        /// </summary>
        protected override void BuildGraphicalInterface()
        {
            // Works on copies, so replacing invalid entries leaves ItemList untouched when the
            // dialog is cancelled. Example: three items with one invalid give defaultCount 1 and
            // one warning naming 1 and the default value; the replacement parser is not checked
            // again.
            int defaultCount = 0;

            ArrayList itemList = new ArrayList();
            foreach (IPAddressItem item in ItemList)
                itemList.Add(new IPAddressItem(new IPAddressParser(item.ValueParser)));

            foreach (IPAddressItem item in itemList)
                if (!item.ValueParser.IsValid)
                {
                    item.ValueParser = new IPAddressParser(_defaultValue, GetIPType, _defaultValue);
                    defaultCount++;
                }

            if (defaultCount > 0)
                MessageBox.Show(RM.GetString("valueError", defaultCount.ToString(), _defaultValue), RM.GetString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Error);

            Label = RM.GetString("ipAddress");

            // The form receives the copies; edited items reach ItemList only through the confirm
            // handler.
            PlugForm.Populate(itemList);

            //apply theme
            if (ThemeParser != null)
                ThemeParser.ApplyTheme(PlugForm);
        }

        protected override void DrawGraphicalInterface()
        {
        }

        #region XML methods
        /// <summary>
        /// <items>
        ///    <item>Value</item>
        /// </items>
        /// </summary>
        /// <param name="xmlData"></param>
        public override void SetXmlData(string xmlData)
        {
            try
            {
                XmlDocument document = new XmlDocument();
                // With no resolver, LoadXml fetches no external DTDs or entities.
                document.XmlResolver = null;
                document.LoadXml(xmlData);

                // The path is relative to the document, so the root must be items; for example
                // <items><item>DHCP</item></items> yields one DHCP item.
                XmlNodeList nodes = document.SelectNodes(String.Concat(XmlRootElementName, "/", XML_ELEMENT_NODE));

                if ((nodes == null) || (nodes.Count == 0))
                    throw new BTException(RM.GetString("noElementError"));

                if (nodes.Count > 1)
                    throw new BTException(RM.GetString("cantGeneratePlugin"));

                // ItemList is replaced only after the count checks, so rejected XML leaves the old
                // items in place.
                ItemList = new ArrayList();
                ItemList.Add(new IPAddressItem(new IPAddressParser(nodes[0].InnerText, GetIPType, _defaultValue)));
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][SetXmlData]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// <items>
        ///    <item>Value</item>
        /// </items>
        /// </summary>
        /// <returns></returns>
        public override string GetXmlData()
        {
            try
            {
                if (ItemList == null)
                    ItemList = new ArrayList();

                if (ItemList.Count == 0)
                    return null;

                if (ItemList.Count > 1)
                    return null;

                return string.Format("<{0}><{1}>{2}</{1}></{0}>", XmlRootElementName, XML_ELEMENT_NODE, (ItemList[0] as IPAddressItem).ValueParser.Value);
            }
            catch (Exception ex)
            {
                LogException("[IPAddressUtility][GetXmlData]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return null;
            }
        }
        #endregion
    }
}
