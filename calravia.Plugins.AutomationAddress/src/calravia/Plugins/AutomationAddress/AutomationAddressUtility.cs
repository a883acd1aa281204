/*
 * Edits a list of automation addresses as a dialog plugin. It loads the list from strings or XML
 * and returns it as strings, XML, per-item validity flags or a short description. Each item wraps
 * an AutomationAddressParser built with the instance's address type, point-to-point and evoluted
 * flags. The constructor must run first, because it sets the static resource manager and logger
 * that every error path uses. Show builds a modal form from new item objects, with invalid entries
 * replaced by the default value. Only the grid's confirm event rebuilds ItemList and marks the
 * response Confirmed.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.IO;
using System.Xml;

using calravia.common.ResManager;
using calravia.common.Logging;
using calravia.common.Exceptions;
 
namespace calravia.Plugins.AutomationAddress 
{
	/// <summary>
	/// AutomationAddressUtility describes the functionalities of AutomationAddress representation
	/// </summary>
    public class AutomationAddressUtility : PluginsUtility
	{
        #region Constants
        /// <summary>
        /// Together with XML_ELEMENT_TAG this forms the path "addresses/where". SetXmlData reads
        /// with that path and GetXmlData writes with it, so both names must change together.
        /// </summary>
        private const string XmlRootElementName = "addresses";
        private const string XML_ELEMENT_TAG = "where";
        /// <summary>
        /// This field is static and every constructor overwrites it: "0" for groupOfActuators, "11"
        /// for any other type. The most recently built instance therefore sets it for all of them.
        /// BuildGraphicalInterface uses it to replace invalid entries.
        /// </summary>
        public static string _defaultValue = "11";
        #endregion

        #region Fields
        // The resource manager
		private static TxtResourceManager _rm;
        /// <summary>
        /// The logger is static and replaced by each construction. It stays null until
        /// CreateLogFile runs, so the static Log and LogException methods need a constructed
        /// instance first.
        /// </summary>
        private static Logger _myLogger;

        /* Display modality (true: multiple-lines list;
         *                   false: single-line). */
        private bool _isMultiple;
        /// <summary>
        /// Passed unchanged to every parser this class builds, along with _isPointToPoint and
        /// _addressType.
        /// </summary>
        private bool _isEvoluted;
        private bool _isPointToPoint;

        /// <summary>
        /// Starts as undefined, and the constructor rejects undefined, so a successfully built
        /// instance always holds a real type.
        /// </summary>
        private AddressType _addressType = AddressType.undefined;

        /// <summary>
        /// Static, so it holds the form of the most recent Show call. The confirm handler closes
        /// this form.
        /// </summary>
        internal static System.Windows.Forms.Form PlugForm;
        /// <summary>
        /// Width and height of -1 and a null title mean "use the defaults": Show then sets only the
        /// height and keeps the label chosen by BuildGraphicalInterface.
        /// </summary>
        private int _width;
        private int _height;
        private string _title;
        #endregion

        #region Constructors
        /// <summary>
		/// Construct a new instance of AutomationAddressUtility
		/// </summary>
		/// <param name="initialLang">The initial language string ["it", "de", "fr", "es", "en", "pt"]</param>
        /// <param name="textID">True to show the text ID in the graphical interface</param>
        /// <param name="logLevel">0 for logger disabled, other values to enable it</param>
        /// <param name="addressType">The address type: individual, group of actuators, ...</param>
        /// <param name="isPointToPoint">If the point-to-point address is selectable</param>
        /// <param name="isMultiple">If the plugin allows multiple addresses in input</param>
        public AutomationAddressUtility(string initialLang, bool textID, int logLevel, AddressType addressType,
            bool isPointToPoint, bool isMultiple)
        {
            // With no size or title given, the height in Show is picked by mode and the label is
            // kept.
            AutomationAddressUtilityImpl(initialLang, textID, logLevel, addressType, isPointToPoint, isMultiple, false, -1, -1, null);
        }

        public AutomationAddressUtility(string initialLang, bool textID, int logLevel, AddressType addressType,
            bool isPointToPoint, bool isMultiple, int width, int height, string title)
        {
            AutomationAddressUtilityImpl(initialLang, textID, logLevel, addressType, isPointToPoint, isMultiple, false, width, height, title);
        }

        public AutomationAddressUtility(string initialLang, bool textID, int logLevel, AddressType addressType,
            bool isPointToPoint, bool isMultiple, bool isEvoluted)
        {
            AutomationAddressUtilityImpl(initialLang, textID, logLevel, addressType, isPointToPoint, isMultiple, isEvoluted, -1, -1, null);
        }

        public AutomationAddressUtility(string initialLang, bool textID, int logLevel, AddressType addressType,
            bool isPointToPoint, bool isMultiple, bool isEvoluted, int width, int height, string title)
        {
            AutomationAddressUtilityImpl(initialLang, textID, logLevel, addressType, isPointToPoint, isMultiple, isEvoluted, width, height, title);
        }

        /// <summary>
        /// Shared body of all four constructors. Errors are caught and shown in a message box, not
        /// rethrown, so a failing constructor still yields an object. Any step after the failure
        /// point has not run.
        /// </summary>
        private void AutomationAddressUtilityImpl(string initialLang, bool textID, int logLevel, AddressType addressType,
            bool isPointToPoint, bool isMultiple, bool isEvoluted, int width, int height, string title)
        {
            try
            {
                _width = width;
                _height = height;
                _title = title;

                PluginName = "AutomationAddress";
                _isPointToPoint = isPointToPoint;
                _isMultiple = isMultiple;
                _isEvoluted = isEvoluted;

                // Check for initialization
                if ((initialLang == null) || (initialLang == string.Empty))
                {
                    // A null or empty language falls back to "en" before the resource manager is
                    // created.
                    initialLang = "en";
                }

                // Created before the undefined-type check, so the catch block below can already
                // look up the localized "error" caption.
                _rm = LanguageManager.InitLanguage(initialLang, Assembly.GetExecutingAssembly(), null);
                _rm.TextID = textID;

                _addressType = addressType;

                if (_addressType == AddressType.undefined)
                {
                    // When this throws, CreateLogFile is skipped. _myLogger is then either null
                    // (first instance) or left over from an earlier instance, which is why the
                    // catch checks it.
                    throw new BTException("Undefined can't be used as address type");
                }

                switch (_addressType)
                {
                    // Group addresses force point-to-point off whatever the caller passed, and use
                    // "0" as the default value.
                    case AddressType.groupOfActuators:
                        _defaultValue = "0";
                        _isPointToPoint = false;
                        break;
                    default:
                        _defaultValue = "11";
                        break;
                }

                // Any positive level collapses to 1, and zero or negative to 0. For example,
                // logLevel 5 calls CreateLogFile(1) and logLevel -2 calls CreateLogFile(0).
                if (logLevel > 0)
                {
                    CreateLogFile(1);
                }
                else
                {
                    CreateLogFile(0);
                }
            }
            catch (Exception ex)
            {
                if (_myLogger != null)
                {
                    LogException("[AutomationAddressutility][AutomationAddressUtility]", ex);
                }

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Static accessor used by this class, the form and the error handlers. It is null until a
        /// constructor has run.
        /// </summary>
        internal static TxtResourceManager RM
        {
            get { return _rm; }
        }
        #endregion

        #region Methods

        #region Log Methods
        /// <summary>
        /// Creates the log file 
        /// </summary>
        /// <param name="level">The log level (0 not writes on files, >0 writes on file).</param>
        private void CreateLogFile(int level)
        {
            // The log is created in the executable's directory under the plugin name. Level 0
            // keeps it from writing to file.
            _myLogger = new Logger(System.IO.Path.GetDirectoryName(Application.ExecutablePath), PluginName, level);
        }

        /// <summary>
        /// Logs an exception
        /// </summary>
        /// <param name="sourceDesc">
        /// A string representing the source of the exception
        /// </param>
        /// <param name="ex">The Exception</param>
		public static void LogException(String sourceDesc,Exception ex)
		{
            // These static forwarders have no null check, so they depend on a constructor having
            // already created _myLogger.
            _myLogger.LogException(sourceDesc, ex);
		}
        public static void Log(String data)
        {
            _myLogger.Log(data);
        }
        public static void Log(String data, object arg)
        {
            _myLogger.Log(data, arg);
        }
        public static void Log(String data, object arg1, object arg2)
        {
            // The two arguments are packed into an array so the array overload of Logger.Log
            // receives them.
            _myLogger.Log(data, new object[] { arg1, arg2 });
        }
        public static void Log(String data, object[] args)
        {
            _myLogger.Log(data, args);
        }
		#endregion

        /// <summary>
        /// Handles the property grid's confirm event with the edited items. It sets GivenResponse
        /// to Confirmed before closing the form, so Show sees that value once ShowDialog returns.
        /// </summary>
        private void AutomationAddressUtility_ConfirmClicked(ArrayList tmpItemList)
        {
            try
            {
                this.GivenResponse = Response.Confirmed;

                /* COPIO I DATI ACQUISITI DALL'INTERFACCIA NELLA LISTA DEGLI ITEMS. */
                ItemList.Clear();
                // Each element is cast to AutomationAddressItem, so any other element type throws
                // here and is reported by the catch block. Items added before the failure stay in
                // the cleared ItemList.
                foreach (AutomationAddressItem elem in tmpItemList)
                {
                    // Builds a fresh item and parser from each edited parser using the current
                    // settings, so ItemList does not keep the grid's item objects.
                    ItemList.Add(new AutomationAddressItem(
                        new AutomationAddressParser(elem.ValueParser,
                        _addressType, _isPointToPoint, _isEvoluted)));
                }

                /* CHIUDO IL FORM. */
                PlugForm.Close();
                // The grid is disposed here and again after ShowDialog returns in Show.
                PropertyGrid.Dispose();
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][AutomationAddressUtility_ConfirmClicked]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }
        #region Implementation of the interface
        /// <summary>
		/// Sets the item
		/// </summary>
		/// <param name="valuesArray">
        /// An arraylist containing valid string types "xxxxxxxxx". */
		/// </param>
        public override void SetValues(ArrayList valuesArray)
		{
            // Replaces ItemList with one item per string, in input order. Elements must be
            // strings, or the foreach cast throws. If a parser throws partway, ItemList keeps the
            // items built so far.
            try
            {
                /* Crea alcuni AutomationAddressItem e li mette nella ItemList. */
                ItemList = new ArrayList();
                foreach (String elem in valuesArray)
                {
                    ItemList.Add( new AutomationAddressItem(
                        new AutomationAddressParser( elem, _addressType, _isPointToPoint, _isEvoluted )) );
                }

                // Multiple mode is only ever switched on here. A list of zero or one value leaves
                // _isMultiple as it was.
                if (ItemList.Count > 1)
                {
                    _isMultiple = true;
                }
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][SetValues]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
		}

        /// <summary>
        /// Sets the values. (if isMultiple is false there must be only one element in valuesArray)
        /// </summary>
        /// <param name="valuesArray">An arraylist containing values.</param>
        /// <param name="isMultiple">Value for multiple.</param>
        public void SetValues(ArrayList valuesArray, Boolean isMultiple)
        {
            try
            {
                // An empty list is rejected before SetValues runs, so the previous ItemList is
                // kept and only the error box appears.
                if (valuesArray.Count == 0)
                {
                    throw new BTException(RM.GetString("noElementError"));
                }
                
                SetValues(valuesArray);
                // Passing true forces multiple mode. Passing false gives single mode only when
                // exactly one item was stored. For example, (3 values, false) ends multiple and (1
                // value, false) ends single.
                _isMultiple = isMultiple ? true : (ItemList.Count != 1);
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][SetValues]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
		/// Controls if the values are correct acording to the type
		/// </summary>
		/// <param name="valueArray">String list</param>
		/// <returns>
        /// A contenitor with a boolean value for each element of the list; 
        /// true if the element is valid; false otherwise.
        /// </returns>
        public override ArrayList IsValid(ArrayList valueArray)
		{
            // Validates strings against the current settings without touching ItemList, and
            // returns one bool per input in the same order.
            ArrayList tmpList = new ArrayList();
			
			try
			{
                foreach (string val in valueArray)
                {
                    tmpList.Add((new AutomationAddressParser(val, _addressType, _isPointToPoint, _isEvoluted)).IsValid);
                }
				
				return tmpList;
			}
			catch(Exception ex)
			{
                LogException("[AutomationAddressutility][IsValid]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
				
				// On an exception the returned list holds only the flags gathered so far, so it
				// can be shorter than the input.
				return tmpList;
			}
		}

        /// <summary>
        /// Controls if the values in the item list are correct acording to the type
        /// </summary>
        /// <returns>
        /// A contenitor with a boolean value for each element of the list; 
        /// true if the element is valid; false otherwise.
        /// </returns>
        public override ArrayList IsValid()
        {
            // If the item list is not yet inizialized
            if (null == ItemList)
            {
                _isMultiple = true;
                ItemList = new ArrayList();
            }

            ArrayList tmpList = new ArrayList();

            try
            {
                // An empty list is treated as an error. The caller gets an empty result after a
                // message box, not a list of flags.
                if (ItemList.Count == 0)
                {
                    throw new BTException(RM.GetString("noItem"));
                }

                foreach (AutomationAddressItem elem in ItemList)
                {
                    // Reads each stored parser's own IsValid flag, in ItemList order.
                    tmpList.Add(elem.ValueParser.IsValid);
                }

                return tmpList;
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][IsValid]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return tmpList;
            }
        }

        /// <summary>
		/// Gets the values in the grid
        /// </summary>
        /// <returns>An ArrayList containing the values.</returns>
        public override ArrayList GetValues()
		{
            ArrayList valuesArray = new ArrayList();

            try
            {
                // If the item list is not yet inizialized
                if (null == ItemList)
                {
                    _isMultiple = true;
                    ItemList = new ArrayList();
                }

                // An empty list returns null rather than an empty ArrayList, so callers must check
                // for null. The same rule holds in GetXmlData.
                if (ItemList.Count == 0)
                {
                    return null;
                }

                foreach (AutomationAddressItem elem in ItemList)
                {
                    // Returns each parser's Value string, in ItemList order.
                    valuesArray.Add(elem.ValueParser.Value);
                }

                return valuesArray;
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][GetValues]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                // On an exception the values collected so far are returned.
                return valuesArray;
            }
        }

        /// <summary>
		/// Gets the item
		/// </summary>
		/// <returns>String that represents the value</returns>
		public override string GetDescription()
		{
			try
			{
                // A missing list is created here as well, so later calls see an empty list in
                // multiple mode.
                if (null == ItemList)
                {
                    _isMultiple = true;
                    ItemList = new ArrayList();
                    return RM.GetString("noItem"); 
                }

                if (ItemList.Count == 0)
				{
					return RM.GetString("noItem"); 
				}
				
				// Three cases by count: none gives "noItem", one gives that parser's own
				// description, and more gives "numItem" formatted with the count. For example,
				// four items produce "numItem" with 4.
				if (ItemList.Count == 1)
				{
                    return ((AutomationAddressItem)ItemList[0]).ValueParser.GetDescription();
				}

                return RM.GetString("numItem", ItemList.Count);
			}
			catch(Exception ex)
			{
                LogException("[AutomationAddressutility][GetDescription]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
				
				return string.Empty;
			}
		}

        /// <summary>
		/// Gets the number of items in the grid
		/// </summary>
		/// <returns>The number of items</returns>
		public override int GetNumber()
		{
            // This method does not create ItemList. It relies on an earlier SetValues, SetXmlData,
            // Show or getter call having created it.
            return ItemList.Count;
		}

        /// <summary>
        /// Shows the Dialog
        /// </summary>
        public override void Show()
        {
            try
            {
                // Reset on every Show, so a Confirmed left over from an earlier dialog does not
                // carry over.
                this.GivenResponse = Response.Cancel;

                // Check if ItemList is correctly initialized
                if (null == ItemList)
                {
                    _isMultiple = true;
                    ItemList = new ArrayList();
                }

                // Creates the graphical interface
                PlugForm = new AutomationAddressForm();

                // If multiple initialize the PluginsItemManager
                if (_isMultiple)
                {
                    // ItemManager is a static field on PluginsUtility and is only replaced in
                    // multiple mode. In single mode it is not drawn.
                    PluginsUtility.ItemManager = new PluginsItemManager();
                }

                // The grid is created and its confirm handler attached before
                // BuildGraphicalInterface, which populates this grid, and before
                // DrawGraphicalInterface places it.
                PropertyGrid = new PrpAutomationAddress();
                PropertyGrid.Tag = "propertyGrid";
                ((PrpAutomationAddress)PropertyGrid).ConfirmClicked += new PrpConfirmClickedEventHandler(AutomationAddressUtility_ConfirmClicked);

                // Build must come before Draw, because Draw places the grid that Build fills.
                BuildGraphicalInterface();
                DrawGraphicalInterface();
                
                // A custom size needs both values positive. Otherwise only the height is set, to
                // 629 in multiple mode or 427 in single mode, and the form keeps its own width.
                if (_height > 0 && _width > 0)
                {
                    PlugForm.Height = _height;
                    PlugForm.Width = _width;
                }
                else
                {
                    PlugForm.Height = _isMultiple ? 629 : 427;
                } 
                
                // A caller title overrides the label BuildGraphicalInterface just chose, and the
                // form caption uses whichever label remains.
                if (_title != null)
                {
                    this.Label = _title;
                }

                PlugForm.Text = this.Label;

                /* Set the plugin icon inside the form */
                PlugForm.Icon = new ResourceManager("AutomationAddress.MainResources", Assembly.GetExecutingAssembly()).GetObject("gear") as Icon;

                // Blocks until the form closes; GivenResponse stays Cancel unless confirm was
                // pressed.
                PlugForm.ShowDialog();
                PropertyGrid.Dispose();
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][Show]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Build the graphical interface 
        /// </summary>
        protected override void BuildGraphicalInterface()
        {
            // The grid receives new item and parser objects built from ItemList, so ItemList
            // itself changes only when the confirm handler rebuilds it. Closing without confirming
            // leaves it as it was.
            ArrayList originalItemList = new ArrayList();

            // Creates copies of previous items
            foreach (AutomationAddressItem elem in ItemList)
            {
                originalItemList.Add(new AutomationAddressItem(
                    new AutomationAddressParser(elem.ValueParser, _addressType, _isPointToPoint, _isEvoluted)));
            }

            // Replaces invalid values with the default one
            foreach (AutomationAddressItem elem in originalItemList)
            {
                // Invalid entries are shown as the default value for the address type. For
                // example, with groupOfActuators an invalid entry appears as "0".
                if (!elem.ValueParser.IsValid)
                {
                    elem.ValueParser = new AutomationAddressParser(_defaultValue, _addressType, _isPointToPoint, _isEvoluted);
                }
            }

            // The label depends on the mode. Show may replace it with the caller's title
            // afterwards.
            this.Label = _isMultiple ? RM.GetString("listOfAutomationAddress") : RM.GetString("automationAddress");

            // Populate the Table
            ((PrpAutomationAddress)PropertyGrid).Populate(this.Label, originalItemList, 0, _isMultiple, _addressType, _isPointToPoint, _isEvoluted);
        }

        /// <summary>
        /// Draw graphical interface.
        /// </summary>
        protected override void DrawGraphicalInterface()
        {
            ((PluginsForm)PlugForm).DrawFormElement(PropertyGrid, 0, 0, _isMultiple ? 1 : 2);

            // In multiple mode the grid sits at row 0 with last argument 1, and the item manager
            // sits below it at row 1. In single mode the grid is drawn with last argument 2 and no
            // item manager.
            if (_isMultiple)
            {
                // Draws the ItemManager
                ((PluginsForm)PlugForm).DrawFormElement(PluginsUtility.ItemManager, 0, 1, 1);
            }
        }

        /// <summary>
        /// Sets the xml values in the plugin.
        /// </summary>
        /// <param name="xmlData">An xml representing the plugin values.</param>
        public override void SetXmlData(string xmlData)
        {
            try
            {
                // ItemList is replaced before the input check, so null or empty XML leaves an
                // empty list and the mode unchanged.
                ItemList = new ArrayList();
                if (string.IsNullOrEmpty(xmlData))
                {
                    return;
                }

                XmlDocument xmlDoc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the input.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlData);
                // The path is relative to the document, so it matches only "where" children of a
                // root element named "addresses". Any other root yields an empty list without an
                // error.
                XmlNodeList addresses = xmlDoc.SelectNodes(XmlRootElementName + "/" + XML_ELEMENT_TAG);

                foreach (XmlNode elem in addresses)
                {
                    // Each element's InnerText becomes one address, in document order.
                    ItemList.Add(new AutomationAddressItem(
                    new AutomationAddressParser(elem.InnerText, _addressType, _isPointToPoint, _isEvoluted)));
                }

                // As in SetValues, multiple mode is only switched on, never off.
                if (ItemList.Count > 1)
                {
                    _isMultiple = true;
                }                    
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][SetXmlData]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Sets the xml values in the plugin.
        /// </summary>
        /// <param name="xmlData">An xml representing the plugin values.</param>
        /// <param name="isMultiple">If the xml is a list of values.</param>
        public void SetXmlData(string xmlData, bool isMultiple)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // The XML is parsed here only to count the matching nodes. SetXmlData then parses
                // it again to fill ItemList.
                xmlDoc.LoadXml(xmlData);
                XmlNodeList addresses = xmlDoc.SelectNodes(XmlRootElementName + "/" + XML_ELEMENT_TAG);

                // With no matching nodes the call fails before SetXmlData runs, so the previous
                // ItemList is kept.
                if (addresses.Count == 0)
                {
                    throw new BTException(RM.GetString("noElementError"));
                }

                SetXmlData(xmlData);
                // Same rule as SetValues(ArrayList, bool). For example, one address with
                // isMultiple false gives single mode.
                _isMultiple = isMultiple ? true : (ItemList.Count != 1);
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][SetXmlData]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Gets the xml values in the plugin.
        /// </summary>
        /// <returns>An xml representing the plugin values.</returns>
        public override string GetXmlData()
        {
            try
            {
                // If the item list is not yet inizialized
                if (null == ItemList)
                {
                    _isMultiple = true;
                    ItemList = new ArrayList();
                }

                if (ItemList.Count == 0)
                {
                    // An empty list yields null, not an empty "addresses" element.
                    return null;
                }

                StringWriter stringWriter = new StringWriter();
                XmlTextWriter xmlWriter = new XmlTextWriter(stringWriter);

                // No XML declaration is written. For example, items "11" and "0" produce
                // <addresses><where>11</where><where>0</where></addresses>, with values escaped by
                // the writer.
                xmlWriter.WriteStartElement(XmlRootElementName);

                foreach (AutomationAddressItem elem in ItemList)
                {
                    xmlWriter.WriteElementString(XML_ELEMENT_TAG, elem.ValueParser.Value);
                }

                xmlWriter.WriteEndElement();
                xmlWriter.Flush();
                // The writer is flushed and closed before reading the StringWriter, so the closing
                // tag is included in the string.
                xmlWriter.Close();

                return (stringWriter.ToString());
            }
            catch (Exception ex)
            {
                LogException("[AutomationAddressutility][GetValues]", ex);

                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError", ex.Message, ex.StackTrace), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return null;
            }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// The button captions come from AutomationAddressUtility.RM, so this form can only be built
    /// after a utility constructor has set the resource manager, as Show does.
    /// </summary>
    internal class AutomationAddressForm : PluginsForm
    {
        #region Constructors
        /// <summary>
        /// Construct a new instance of AutomationAddressForm
        /// </summary>
        public AutomationAddressForm()
        {
            ChangeWords();
        }
        #endregion

        private void ChangeWords()
        {
            this.uiButtonCancel.Text    = AutomationAddressUtility.RM.GetString("cancel");
            this.uiButtonConfirm.Text   = AutomationAddressUtility.RM.GetString("confirm");
        }
    }

    internal class AutomationAddressItem : PluginsItem
    {
        #region Constructors
        /// <summary>
        /// Construct a new instance of AutomationAddressItem
        /// </summary>
        /// <param name="valueParser">An AutomationAddressParser instance.</param>
        internal AutomationAddressItem(AutomationAddressParser valueParser) : base(valueParser)
        {
        }
        #endregion

        #region Properties
        internal AutomationAddressParser ValueParser
        {
            // The base parser is read with "as", so this returns null if PluginsValueParser holds
            // anything other than an AutomationAddressParser. Callers such as GetValues would then
            // fail when they dereference it.
            get { return PluginsValueParser as AutomationAddressParser; }
            set { PluginsValueParser = value; }
        }
        #endregion
    }
}
