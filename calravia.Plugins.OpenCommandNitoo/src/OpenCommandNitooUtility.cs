/*
 * Adapts a list of command strings to the host plugin framework: SetValues or SetXmlData turn raw
 * strings into items that each wrap a parser, and IsValid, GetValues, GetDescription and
 * GetXmlData read those parsers back. Show edits through a modal dialog whose property grid works
 * on copies; the confirm handler replaces ItemList only when every copy is valid. The resource
 * manager, logger and language settings are static and shared by all instances, so a constructor
 * must run before any RM lookup or logging call, or those calls hit a null reference. The static
 * helpers at the end map action codes, times, addresses and targets to strings.
 */
using System;
using System.IO;
using System.Xml;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;

using calravia.common;
using calravia.common.Logging;
using calravia.common.Exceptions;
using calravia.common.ResManager;

namespace calravia.Plugins.OpenCommandNitoo
{
    /// <summary>
    /// ItemList holds OpenCommandNitooItem objects, one per command string, and each exposes its
    /// parser through ValueParser.
    /// </summary>
    public class OpenCommandNitooUtility : PluginsUtility
    {
        /// <summary>
        /// Together with XML_ELEMENT_TAG this fixes the stored shape
        /// &lt;openCommand&gt;&lt;item&gt;value&lt;/item&gt;...&lt;/openCommand&gt;, which
        /// SetXmlData reads and GetXmlData writes.
        /// </summary>
        public const string XmlRootElementName = "openCommand";

        /// <summary>
        /// Also used as the resource key for the plural label in GetDescription.
        /// </summary>
        public const string XML_ELEMENT_TAG = "item";

        /// <summary>
        /// Show puts this into every stored item whose parser reports invalid, then warns the user
        /// once.
        /// </summary>
        public const string DEFAULT_VALUE = "*25#2*11*0#1##";

        /// <summary>
        /// Wraps one value as &lt;items&gt;&lt;item&gt;{0}&lt;/item&gt;&lt;/items&gt;;
        /// COND_TIME_XPATH selects the item elements of that same shape.
        /// </summary>
        public const string COND_TIME_FORMAT = "<items><item>{0}</item></items>";

        public const string COND_TIME_DEFAULT_VALUE = "0";

        public const string COND_TIME_XPATH = "items/item";

        /// <summary>
        /// GetActionDescription maps 0 to "action.aut.stop" for Automation and "action.lig.off" for
        /// Lights.
        /// </summary>
        public const int AUTOMATION_DEFAULT_ACTION = 0;

        public const int LIGHTS_DEFAULT_ACTION = 0;

        /// <summary>
        /// GetActionDescription maps 11 to "action.sce.start".
        /// </summary>
        public const int SCENARIOS_DEFAULT_ACTION = 11;

        /// <summary>
        /// Static and recreated on each Show; the message boxes here use it as their owner.
        /// </summary>
        internal static Form PlugForm;

        #region FIELDS

        /// <summary>
        /// The resource Manager
        /// </summary>
        private static TxtResourceManager _rm;

        /// <summary>
        /// Shared by all instances; each constructor replaces it through CreateLogFile.
        /// </summary>
        private static Logger _myLogger;

        /// <summary>
        /// The three-argument constructor passes -1, -1 and null, so Show falls back to a fixed
        /// height and the Label text.
        /// </summary>
        private int _height, _width;
        private string _title;

        /// <summary>
        /// These statics are overwritten by every construction, so the last instance built sets
        /// them for all instances.
        /// </summary>
        private static string _initialLang; //Initial language
        private static bool _textID;
        private static int _logLevel;

        /// <summary>
        /// Unlike DEFAULT_VALUE, this is a mutable static; BuildGraphicalInterface puts it into
        /// invalid grid copies.
        /// </summary>
        public static string _defaultValue = "*1#2*0*1977##";

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Get/Set the Log Level
        /// </summary>
        public static int LogLevel
        {
            get
            {
                return _logLevel;
            }
            set
            {
                _logLevel = value;
            }
        }

        /// <summary>
        /// Get/Set the TextID
        /// </summary>
        public static bool TextID
        {
            get
            {
                return _textID;
            }
            set
            {
                _textID = value;
            }
        }

        /// <summary>
        /// Get/Set the Initial Language
        /// </summary>
        public static string InitialLang
        {
            get
            {
                return _initialLang;
            }
            set
            {
                _initialLang = value;
            }
        }

        /// <summary>
        /// Get the Resource Manager
        /// </summary>
        internal static TxtResourceManager RM
        {
            get
            {
                return OpenCommandNitooUtility._rm;
            }
        }

        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// Standard Constructor
        /// </summary>
        public OpenCommandNitooUtility(string initialLang, bool textID, int logLevel) : this(initialLang, textID, logLevel, -1, -1, null)
        {
        }

        /// <summary>
        /// Overloaded Constructor
        /// </summary>
        /// <param name="initialLang">the initial language supported</param>
        /// <param name="textID">boolean for the textID</param>
        /// <param name="logLevel">integer with the logLevel</param>
        public OpenCommandNitooUtility(string initialLang, bool textID, int logLevel, int height, int width, string title)
        {
            _height = height;
            _width = width;
            _title = title;
            PluginName = "OpenCommandNitoo";

            // Stores the argument before the "en" fallback below, so InitialLang can be null or
            // empty while the resources load English.
            _initialLang = initialLang;

            _textID = textID;
            _logLevel = logLevel;

            if (string.IsNullOrEmpty(initialLang))
            {
                initialLang = "en";
            }
            //Initialize the LanguageManager with the translations into the assembly
            _rm = LanguageManager.InitLanguage(initialLang,
                System.Reflection.Assembly.GetExecutingAssembly(),
                null);

            // Set after InitLanguage because it configures the manager just returned.
            _rm.TextID = textID;

            // Any positive level becomes logger level 1 and zero or a negative becomes 0; for
            // example, logLevel 3 gives 1.
            if (logLevel > 0)
                CreateLogFile(1);
            else
                CreateLogFile(0);
        }
        #endregion

        #region PluginsUtility Members

        /// <summary>
        /// Each string becomes one item, in order. The list is replaced first, so if a parser
        /// throws partway through, ItemList keeps the items built before the failure and the error
        /// is shown rather than thrown.
        /// </summary>
        public override void SetValues(ArrayList valuesArray)
        {
            try
            {
                ItemList = new ArrayList();
                foreach (string str in valuesArray)
                {
                    ItemList.Add(new OpenCommandNitooItem(new OpenCommandNitooParser(str)));
                }
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][SetValues]", ex);
                // Every handler in this class uses this pattern: a BTException shows its own
                // message, and any other exception shows the "internalError" text filled with the
                // message and stack trace.
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Returns one boolean per item in ItemList order. If ItemList is null, the foreach throws,
        /// and the caller gets an empty list after the error box.
        /// </summary>
        public override ArrayList IsValid()
        {
            try
            {
                ArrayList validList = new ArrayList();
                foreach (OpenCommandNitooItem item in ItemList)
                    validList.Add(item.ValueParser.IsValid);
                return validList;
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][IsValid]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                return new ArrayList();
            }
        }

        public override ArrayList GetValues()
        {
            ArrayList returnValue = new ArrayList();
            try
            {
                if (ItemList == null)
                    ItemList = new ArrayList();
                // An empty list returns null, not an empty ArrayList, so callers must check for
                // null.
                if (ItemList.Count == 0)
                    return null;

                foreach (OpenCommandNitooItem item in ItemList)
                    returnValue.Add(item.ValueParser.Value);

                return returnValue;
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][GetValues]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);

                // After a failure partway through, this holds the values collected so far.
                return returnValue;
            }
        }

        public override void SetXmlData(string xmlData)
        {
            try
            {
                XmlDocument xDoc = new XmlDocument();
                // A null resolver keeps LoadXml from fetching external resources that the document
                // refers to.
                xDoc.XmlResolver = null;
                xDoc.LoadXml(xmlData);

                // Created only after LoadXml succeeds, so malformed XML leaves the previous items
                // in place.
                ItemList = new ArrayList();

                // This is a relative path from the document node, so a root other than
                // "openCommand" matches nothing and leaves ItemList empty.
                XmlNodeList xnodes = xDoc.SelectNodes(XmlRootElementName + "/" + XML_ELEMENT_TAG);
                foreach (XmlNode node in xnodes)
                    ItemList.Add(new OpenCommandNitooItem(new OpenCommandNitooParser(node.InnerText)));
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][SetXmlData]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Has no try block, so a null ItemList throws to the caller. Writes GetStrValue, not
        /// Value, and emits no XML declaration because WriteStartDocument is never called.
        /// </summary>
        public override string GetXmlData()
        {
            StringWriter sw = new StringWriter();
            XmlTextWriter xmlWriter = new XmlTextWriter(sw);

            xmlWriter.WriteStartElement(XmlRootElementName);

            foreach (OpenCommandNitooItem item in ItemList)
                xmlWriter.WriteElementString(XML_ELEMENT_TAG, item.ValueParser.GetStrValue);

            xmlWriter.WriteEndElement();
            xmlWriter.Flush();
            // Closing completes the output in the StringWriter before ToString reads it.
            xmlWriter.Close();

            return sw.ToString();
        }

        /// <summary>
        /// Throws if ItemList is still null; GetDescription calls this only after checking for
        /// null.
        /// </summary>
        public override int GetNumber()
        {
            return ItemList.Count;
        }

        /// <summary>
        /// A null list gives "noItem" and is initialised. One item gives that parser's own
        /// description. Any other count, including zero, gives the count and the "item" text; for
        /// example, three items give "3 " followed by RM.GetString("item").
        /// </summary>
        public override string GetDescription()
        {
            if (ItemList == null)
            {
                ItemList = new ArrayList();
                return RM.GetString("noItem");
            }
            if (ItemList.Count == 1)
                return (ItemList[0] as OpenCommandNitooItem).ValueParser.GetDescription();
            return string.Format("{0} {1}", GetNumber().ToString(), RM.GetString(XML_ELEMENT_TAG));
        }

        /// <summary>
        /// Show the GUI
        /// </summary>
        public override void Show()
        {
            try
            {
                // Preset so that closing the dialog without a successful confirm reports Cancel.
                GivenResponse = Response.Cancel;
                if(ItemList == null)
                    ItemList = new ArrayList();
                bool valueChanged = false;
                // Invalid stored items are replaced in place, so ItemList itself changes here even
                // if the dialog is later cancelled.
                foreach (OpenCommandNitooItem item in ItemList)
                {
                    if (!item.ValueParser.IsValid)
                    {
                        item.ValueParser = new OpenCommandNitooParser(DEFAULT_VALUE);
                        valueChanged = true;
                    }
                }
                if (valueChanged)
                    MessageBox.Show(PlugForm, RM.GetString("defaultSetted"), RM.GetString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);

                // A new form and grid are made on every call, and the confirm handler is attached
                // to the new grid.
                PlugForm = new OpenCommandNitooForm();                                         //Form
                PropertyGrid = new PrpOpenCommandNitoo();                             //PropertyGrid
                PropertyGrid.Tag = "propertyGrid";
                (PropertyGrid as PrpOpenCommandNitoo).ConfirmClicked += new PrpConfirmClickedEventHandler(OpenCommandNitooUtility_ConfirmClicked);

                // BuildGraphicalInterface fills the grid before DrawGraphicalInterface places it
                // on the form.
                BuildGraphicalInterface();
                DrawGraphicalInterface();

                // Both sizes must be positive. Otherwise only the height is set, to 427, and the
                // width stays at the form's default.
                if (_height>0 && _width>0)
                {
                    PlugForm.Height = _height;
                    PlugForm.Width = _width;
                } 
                else
                {
                    PlugForm.Height = 427;
                }

                // A title from the constructor replaces the resource label that
                // BuildGraphicalInterface set.
                if (_title != null)
                    Label = _title;
                PlugForm.Text = Label;


                // Blocks until the confirm handler closes the form or the user dismisses it.
                PlugForm.ShowDialog();
                PropertyGrid.Dispose();
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][Show]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Edits go to copies made through the parser copy constructor, so ItemList stays unchanged
        /// until the confirm handler accepts them.
        /// </summary>
        protected override void BuildGraphicalInterface()
        {
            int valuesBad = 0;

            ArrayList tmpItemList = new ArrayList();
            foreach (OpenCommandNitooItem item in ItemList)
                tmpItemList.Add(new OpenCommandNitooItem(new OpenCommandNitooParser(item.ValueParser)));

            foreach (OpenCommandNitooItem item in tmpItemList)
                if (!item.ValueParser.IsValid)
                {
                    // Invalid copies get _defaultValue before the grid shows them.
                    item.ValueParser = new OpenCommandNitooParser(_defaultValue);
                    valuesBad++;
                }


            Label = RM.GetString("openCommandNitoo");
            (PropertyGrid as PrpOpenCommandNitoo).Populate(Label, tmpItemList, 0);
        }

        protected override void DrawGraphicalInterface()
        {
            ((PluginsForm)PlugForm).DrawFormElement(PropertyGrid, 0, 0, 2);
            
        }

        #endregion

        #region Log METHODS

        /// <summary>
        /// Create log files and write initial information into it.
        /// </summary>
        /// <param name="level">number corresponding the the log level</param>
        private void CreateLogFile(int level)
        {
            // The log goes in the executable's folder and is named after PluginName, which the
            // constructor sets before calling this.
            _myLogger = new Logger(Path.GetDirectoryName(Application.ExecutablePath), PluginName, level);
        }

        /// <summary>
        /// Log a Exception Message
        /// </summary>
        /// <param name="sourceDesc">source Description</param>
        /// <param name="ex">System.Exception</param>
        public static void LogException(string sourceDesc, System.Exception ex)
        {
            // Throws if no instance has been constructed yet, because _myLogger is still null.
            _myLogger.LogException(sourceDesc, ex);
        }

        /// <summary>
        /// Log method overload, simple log message
        /// </summary>
        /// <param name="data">Message string</param>
        public static void Log(string data)
        {
            _myLogger.Log(data);
        }

        /// <summary>
        /// Log method overload, the first argument is a format string and the second is an object
        /// </summary>
        /// <param name="data">Message format string</param>
        /// <param name="arg">An object to format</param>
        /// <example>
        /// Example:
        /// 
        /// object o = new object();
        /// string data = "Object is a {0}",arg = o.GetType();
        /// Log(data,arg);
        /// </example>	
        public static void Log(string data, Object arg)
        {
            _myLogger.Log(data, arg);
        }

        /// <summary>
        /// Log method overload, the first argument is a format string and the second and the third are objects
        /// </summary>
        /// <param name="data">Message format string</param>
        /// <param name="arg1">First object to format</param>
        /// <param name="arg2">Second object to format</param>
        /// <example>
        /// Example:
        /// 
        /// object o = new object();
        /// string data = "Object {0} is a {1}", arg1 = o,arg2 = o.GetType();
        /// Log(data,arg1,arg2);
        /// </example> 	
        public static void Log(string data, Object arg1, Object arg2)
        {
            // Packs the two arguments into an array for the logger's array overload.
            _myLogger.Log(data, new Object[] { arg1, arg2 });
        }

        /// <summary>
        ///  Log method overload, the first argument is a format string and the second is an array of objects
        /// </summary>
        /// <param name="data">Message format string</param>
        /// <param name="args">
        /// Array of objects to be formatted. It should have the same
        /// lenght of the number of replacement to be done in data
        /// </param>
        /// <example>
        /// Example:
        /// object[] objs = {
        ///                    "first object",
        ///                    123,
        ///                    125.12,
        ///                    new object()
        ///                };
        /// Log("This is {0} {1} {2} {3}",objs);
        /// </example> 
        public static void Log(string data, Object[] args)
        {
            _myLogger.Log(data, args);
        }

        #endregion

        #region EVENTS

        /// <summary>
        /// The edited copies are copied again, so the grid keeps no reference to the stored items.
        /// They replace ItemList only when all are valid; otherwise a warning is shown, the dialog
        /// stays open and ItemList keeps its values.
        /// </summary>
        void OpenCommandNitooUtility_ConfirmClicked(ArrayList tmpItemList)
        {
            try
            {
                ArrayList confirmedItems = new ArrayList();
                foreach (OpenCommandNitooItem item in tmpItemList)
                    confirmedItems.Add(new OpenCommandNitooItem(new OpenCommandNitooParser(item.ValueParser)));

                int valuesBad = 0;

                foreach (OpenCommandNitooItem item in confirmedItems)
                    if (!item.ValueParser.IsValid)
                        valuesBad++;

                // Any invalid copy blocks the whole confirm; the form stays open so the user can
                // correct the values.
                if (valuesBad > 0)
                {
                    MessageBox.Show(PlugForm, RM.GetString("openCommandNotCorrect"), RM.GetString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                }
                else
                {
                    // Clears and refills the same ArrayList object instead of assigning a new one.
                    ItemList.Clear();
                    ItemList.AddRange(confirmedItems);
                    GivenResponse = Response.Confirmed;
                    // Closing the form lets ShowDialog in Show return with GivenResponse set to
                    // Confirmed.
                    PlugForm.Close();
                    PropertyGrid.Dispose();
                }
            }
            catch (Exception ex)
            {
                OpenCommandNitooUtility.LogException("[OpenCommandNitooUtility][OpenCommandNitooUtility_ConfirmClicked]", ex);
                if (ex is BTException)
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                else
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }


        #endregion



        #region "Biz"
        /// <summary>
        /// Returns an empty string for any action or system pair not matched below. For example,
        /// (1, Lights) gives "action.lig.on", (0, Scenarios) gives an empty string, and 2 gives
        /// "action.aut.down" for any system.
        /// </summary>
        public static string GetActionDescription(int action, NitooSystem system)
        {
            string value = string.Empty;
            switch (action)
            {
                
                case 0:
                    // Codes 0 and 1 mean different things for Automation and Lights; other systems
                    // get no text for them.
                    switch (system)
                    {
                        case NitooSystem.Automation:
                            value = RM.GetString("action.aut.stop");
                            break;
                        case NitooSystem.Lights:
                            value = RM.GetString("action.lig.off");
                            break;
                    }
                    break;

                case 1:
                    switch (system)
                    {
                        case NitooSystem.Automation:
                            value = RM.GetString("action.aut.up");
                            break;
                        case NitooSystem.Lights:
                            value = RM.GetString("action.lig.on");
                            break;
                    }
                    break;


                case 2:
                    value = RM.GetString("action.aut.down");
                    break;


                case 11:
                    value = RM.GetString("action.sce.start");
                    break;
                case 16:
                    value = RM.GetString("action.sce.stop");
                    break;
                case 17:
                    value = RM.GetString("action.sce.actionfor");
                    break;
                case 19:
                    value = RM.GetString("action.sce.actionin");
                    break;


                // The ten steps from 10 to 100 share one format string with the number filled in;
                // for example, 40 formats that text with "40".
                case 10:
                case 20:
                case 30:
                case 40:
                case 50:
                case 60:
                case 70:
                case 80:
                case 90:
                case 100:
                    value = string.Format(RM.GetString("action.lig.dimmer"), action.ToString());
                    break;

                
            }
            return value;
        }

        /// <summary>
        /// Accepts times up to 03:38:00 inclusive. For example, 03:37:59 and 03:38:00 pass, while
        /// 03:38:01 and 03:39:00 fail. Any non-integer text fails through the catch.
        /// </summary>
        public static bool CheckTimeFromHHMMSS(string hour, string minute, string second)
        {
            try
            {
                bool isWithinLimit = false;
                int h = int.Parse(hour);
                int m = int.Parse(minute);
                int s = int.Parse(second);

                // Below hour 3, minutes and seconds are not checked, so 02:99:99 and a negative
                // hour such as "-1" both pass.
                if (h < 3)
                    isWithinLimit = true;
                else if (h == 3)
                {
                    if (m < 38)
                        isWithinLimit = true;
                    else if (m == 38 && s == 0)
                        isWithinLimit = true;
                }

                return isWithinLimit;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Shows the "notsetted" text unless the parser reports its time as set and correct.
        /// </summary>
        public static string GetTimeDescription(OpenCommandNitooParser p)
        {
            if (!p.IsTimeSettedAndCorrect)
                return RM.GetString("notsetted");
            return p.TimeValue;
        }

        public static bool IsAddressValueCorrect(int address)
        {
            // Allows 0 to 16777215, which is 2^24 - 1, the full unsigned 24-bit range.
            return address >= 0 && address <= 16777215;
        }

        /// <summary>
        /// Divides the typed value by 5; for example, "25" gives 5. "27" throws BTException, and
        /// non-numeric text throws from int.Parse.
        /// </summary>
        public static int GetTimeValueFromString(string time)
        {
            int intTime = int.Parse(time);
            if (intTime % 5 != 0)
                throw new BTException(RM.GetString("invalidTimeValue"));
            return intTime / 5;
        }

        /// <summary>
        /// Reverses GetTimeValueFromString: 5 gives "25".
        /// </summary>
        public static string GetTimeStringForFrame(int time)
        {
            return (time * 5).ToString();
        }

        /// <summary>
        /// Group addresses get "#" and Broadcast gets "0#"; other command types get no prefix. For
        /// example, address 12 as Group on Lights gives "#12".
        /// </summary>
        public static string GetWhereFromAddress(int address, NitooCommandType commandType, NitooSystem system)
        {
            string prefix = string.Empty;
            switch (commandType)
            {
                case NitooCommandType.Group:
                    prefix = "#";
                    break;
                case NitooCommandType.Broadcast:
                    prefix = "0#";
                    break;
            }
            // Scenarios always use "0#", whatever the command type.
            if (system == NitooSystem.Scenarios)
                prefix = "0#";

            return string.Format("{0}{1}", prefix, address.ToString());
        }
        #endregion
    }
}
