/*
 * Holds a list of OpenFrame values, each a string that OpenFrameParser splits into who, what and
 * where parts. A host can load the list from strings or XML, edit it in a modal dialog, validate
 * it and read it back as strings or XML. A constructor sets the mode flags, the default value, the
 * language resources and the log, so it must run before any other member. The resources, the
 * logger and the form are static and so shared by every instance. Show gives the property grid
 * copies of the items, and only the confirm handler copies the edited items back into ItemList.
 * Most methods catch their own exceptions, log them and show an error box instead of rethrowing.
 */
using System;
using System.Resources;
using System.Collections;
using System.Text;
using System.IO;
using System.Xml;
using calravia.common.Exceptions;
using calravia.common.Logging;
using System.Windows.Forms;
using calravia.common.ResManager;

namespace calravia.Plugins.OpenFrame
{
	public class OpenFrameUtility : PluginsUtility
	{
		#region Constants

		/// <summary>
		/// Element names shared by SetXmlData and GetXmlData: an openframe element holds item
		/// elements, and each item holds who, what and where children.
		/// </summary>
		public const string XML_ROOT = "openframe";
		public const string XML_ITEM = "item";
		public const string XML_WHO = "who";
		public const string XML_WHAT = "what";
		public const string XML_WHERE = "where";

		#endregion

		#region Variables

		internal static TxtResourceManager _rm = null;
        /// <summary>
        /// Created by Show only in list mode, where it is drawn below the property grid.
        /// </summary>
        internal static PluginsItemManager ItemManager = null;
        /// <summary>
        /// Static, so each constructor overwrites it and it holds the default of the most recently
        /// constructed instance; _ownDefaultValue keeps this instance's own default.
        /// </summary>
        public static string _defaultValue;

		private static Logger _myLogger;

		/// <summary>
		/// _isMultiple selects list mode, which gives a taller dialog with an item manager. After
		/// construction, several members can switch it on, but only the two-argument SetValues can
		/// switch it off.
		/// </summary>
		private bool _isMultiple = false;
        /// <summary>
        /// _isEvoluted is passed to every OpenFrameParser and picks the longer default value;
        /// _isWhoBlocked is only passed on to the property grid's Populate.
        /// </summary>
        private bool _isEvoluted = false;
        private bool _isWhoBlocked = false;
        private string _ownDefaultValue;


        /// <summary>
        /// Static, so these are shared across instances; PlugForm is replaced each time Show runs.
        /// </summary>
        internal static string Lang = null;
        internal static Form PlugForm = null;
        internal static string Description = null;
		
		#endregion


        #region Constructor

        /// <summary>
        /// The three constructors differ only in which flags default to false before they hand over
        /// to OpenFrameUtilityImpl.
        /// </summary>
        public OpenFrameUtility( string initialLang, bool textID, int logLevel, bool isMultiple )
        {
            OpenFrameUtilityImpl(initialLang, textID, logLevel, isMultiple, false, false);
        }

        public OpenFrameUtility(string initialLang, bool textID, int logLevel, bool isMultiple, bool isEvoluted)
        {
            OpenFrameUtilityImpl(initialLang, textID, logLevel, isMultiple, isEvoluted, false);
        }

        public OpenFrameUtility(string initialLang, bool textID, int logLevel, bool isMultiple, bool isEvoluted, bool isWhoBlocked)
        {
            OpenFrameUtilityImpl(initialLang, textID, logLevel, isMultiple, isEvoluted, isWhoBlocked);
        }

        /// <summary>
        /// Failures here are shown in a message box rather than thrown, so a constructor can return
        /// with the instance only partly set up.
        /// </summary>
        public void OpenFrameUtilityImpl(string initialLang, bool textID, int logLevel, bool isMultiple, bool isEvoluted, bool isWhoBlocked)
        {
            try
            {
                PluginName = "OpenFrame";
                _isMultiple = isMultiple;
                _isEvoluted = isEvoluted;
                _isWhoBlocked = isWhoBlocked;

                // Both defaults use the *who*what*where## layout that GetValueFromNode builds: who
                // 0, what 1, and a where part of 0101 in evoluted mode against 01 otherwise.
                _ownDefaultValue = (_isEvoluted ? "*0*1*0101##" : "*0*1*01##");
                _defaultValue = _ownDefaultValue;

                // A null or empty language falls back to English.
                if (string.IsNullOrEmpty(initialLang))
                {
                    initialLang = "en";
                }
                Lang = initialLang;
                _rm = LanguageManager.InitLanguage(initialLang, System.Reflection.Assembly.GetExecutingAssembly(), null);
                _rm.TextID = textID;

                // Any positive level opens the log at level 1, and zero or below at level 0; for
                // example, logLevel 3 gives level 1.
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
                // The logger does not exist yet if the failure came before CreateLogFile, so
                // logging is skipped in that case.
                if (_myLogger != null)
                {
                    LogException("[OpenFrameutility][OpenFrameUtility]", ex);
                }

                // A BTException message is shown as it is; any other exception gets the generic
                // localized internal error text. Every catch block below follows this pattern.
                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

		#endregion

		#region Static Properties

		internal static TxtResourceManager RM
		{
			get
			{
				return _rm;
			}
		}

		#endregion

		#region Log

		/// <summary>
		/// Create a log file
		/// </summary>
		private void CreateLogFile( int level )
		{
			// Replaces the static logger, so the level of the last constructed instance applies to
			// all logging.
			_myLogger = new Logger( Path.GetDirectoryName( Application.ExecutablePath ), PluginName, level );
		}

		/// <summary>
		/// These static wrappers forward to the shared logger and depend on a constructor having
		/// created it.
		/// </summary>
		public static void LogException( string sourceDesc, Exception ex )
		{
			_myLogger.LogException( sourceDesc, ex );
		}

		public static void Log( string data )
		{
			_myLogger.Log( data );
		}

		public static void Log( string data, object arg )
		{
			_myLogger.Log( data, arg );
		}

		/// <summary>
		/// The two arguments are packed into an array for the logger's array overload.
		/// </summary>
		public static void Log( string data, object arg1, object arg2 )
		{
			_myLogger.Log( data, new object[] { arg1, arg2 } );
		}

		public static void  Log( string data, object [] args )
		{
			_myLogger.Log( data, args );
		}

		#endregion

		#region Event

		/// <summary>
		/// Runs when the grid's confirm event fires with its edited copies. Only here does the
		/// response become Confirmed and ItemList change. Each item gets a fresh parser built from
		/// the edited one, so ItemList keeps no parser object of the grid, which is disposed right
		/// after the form closes.
		/// </summary>
		private void OpenFrameUtility_ConfirmClicked(ArrayList tmpItemList)
		{
			try
			{
				GivenResponse = Response.Confirmed;

				ItemList.Clear();
				foreach (OpenFrameItem item in tmpItemList)
				{
                    ItemList.Add(new OpenFrameItem(new OpenFrameParser(item.ValueParser, _isEvoluted)));
				}

				PlugForm.Close();

				PropertyGrid.Dispose();
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][OpenFrameUtility_ConfirmClicked]", ex);

				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Resets the list to one item that holds this instance's default value; _isMultiple is
		/// left as it is.
		/// </summary>
		public void SetValues()
		{
			try
			{
				ItemList = new ArrayList();
                ItemList.Add(new OpenFrameItem(new OpenFrameParser(_ownDefaultValue, _isEvoluted)));
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][SetValues]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

        /// <summary>
        /// IsValid is not checked here, so invalid strings are stored as given;
        /// BuildGraphicalInterface only swaps them for the default in its own copies. More than one
        /// value forces list mode, while one value or none leaves the mode unchanged.
        /// </summary>
        public override void SetValues(ArrayList valuesArray)
		{
			try
			{
				ItemList = new ArrayList();

				// The foreach casts each element to string, so a non-string entry throws into the
				// catch and leaves ItemList with only the items added before it.
				foreach ( string value in valuesArray )
				{
                    ItemList.Add(new OpenFrameItem(new OpenFrameParser(value, _isEvoluted)));
				}

				if (ItemList.Count > 1)
				{
					_isMultiple = true;
				}
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][SetValues]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Rejects an empty array with a localized error, then loads the values and sets the mode.
		/// Single mode results only when exactly one item loaded and isMultiple is false; for
		/// example, one value with true gives list mode, and three values with false still give
		/// list mode.
		/// </summary>
		public void SetValues(ArrayList valuesArray, bool isMultiple)
		{
			try
			{
				if (valuesArray.Count == 0)
				{
					throw new BTException(RM.GetString("noElementError"));
				}					

				SetValues(valuesArray);

				_isMultiple = (((ItemList.Count == 1) && (!isMultiple))) ? false : true;
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][SetValues]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		/// <summary>
		/// Checks the strings without touching ItemList and returns one IsValid boolean per input,
		/// in the same order. After an exception, the returned list holds only the results computed
		/// before it.
		/// </summary>
		public override ArrayList IsValid(ArrayList valueArray)
		{
			ArrayList tmpArray = new ArrayList();
			try
			{
				foreach ( string value in valueArray )
				{
                    tmpArray.Add(new OpenFrameParser(value, _isEvoluted).IsValid);
				}

				return tmpArray;
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][IsValid]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				return tmpArray;
			}
		}

		/// <summary>
		/// A null ItemList becomes an empty list in list mode, so the caller gets the noItem error
		/// box and an empty result.
		/// </summary>
		public override ArrayList IsValid()
		{
			if (ItemList == null)
			{
				_isMultiple = true;

				ItemList = new ArrayList();
			}

			ArrayList tmpArray = new ArrayList();
			try
			{
				if (ItemList.Count == 0)
				{
					throw new BTException(RM.GetString("noItem"));
				}

				foreach ( OpenFrameItem item in ItemList )
				{
					tmpArray.Add(item.ValueParser.IsValid);
				}

				return tmpArray;
			}
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][IsValid]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				return tmpArray;
			}
		}

        /// <summary>
        /// Returns null, not an empty list, when there are no items; otherwise it returns each
        /// item's Value string in list order.
        /// </summary>
        public override ArrayList GetValues()
        {
            ArrayList arrayList = new ArrayList();
            try
            {
                if (ItemList == null)
                {
                    _isMultiple = true;

                    ItemList = new ArrayList();
                }

                if (ItemList.Count == 0)
                {
                    return null;
                }

                foreach (OpenFrameItem item in ItemList)
                {
                    arrayList.Add(item.ValueParser.Value);
                }
                return arrayList;
            }
            catch (Exception ex)
            {
                LogException("[OpenFrameutility][GetValues]", ex);
                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // After an exception, the values gathered so far are returned.
                return arrayList;
            }
        }

        /// <summary>
        /// Only the first item's description is used, even in list mode. An empty list gives the
        /// localized noItem text, and an exception gives an empty string.
        /// </summary>
        public override string GetDescription()
        {
            try
            {
                if (ItemList == null)
                {
                    _isMultiple = true;

                    ItemList = new ArrayList();
                }

                if (ItemList.Count == 0)
                {
                    return RM.GetString("noItem");
                }
                return ((OpenFrameItem)ItemList[0]).ValueParser.GetDescription();
            }
            catch (Exception ex)
            {
                LogException("[OpenFrameutility][GetDescription]", ex);
                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the other getters, this does not create a missing ItemList, so it relies on a
        /// load method or another getter having set the list.
        /// </summary>
        public override int GetNumber()
        {
            return ItemList.Count;
        }

		/// <summary>
		/// Each call builds a new form and property grid, shows them modally and disposes the grid
		/// afterward. Edits reach ItemList only through the confirm handler while ShowDialog is
		/// running.
		/// </summary>
		public override void Show()
		{
			try
			{
                // Reset so closing the dialog without confirming leaves Cancel; only the confirm
                // handler sets Confirmed.
                GivenResponse = Response.Cancel;
                if (ItemList == null)
				{
					_isMultiple = true;

					ItemList = new ArrayList();
				}

                PlugForm = new OpenFrameForm();
				if (_isMultiple)
				{
					ItemManager = new PluginsItemManager();
				}

                // The confirm handler is attached before the grid is filled.
                // BuildGraphicalInterface and DrawGraphicalInterface both expect PlugForm,
                // PropertyGrid and, in list mode, ItemManager to exist already.
                PropertyGrid = new PrpOpenFrame();

				((PrpOpenFrame)PropertyGrid).ConfirmClicked +=new PrpConfirmClickedEventHandler(OpenFrameUtility_ConfirmClicked);

				BuildGraphicalInterface();
				DrawGraphicalInterface();

                // List mode needs the taller form, 521 against 400 pixels, to make room for the
                // item manager.
                if (_isMultiple)
                {
                    PlugForm.Height = 521;
                }
                else
                {
                    PlugForm.Height = 400;
                }

                // Label was set by BuildGraphicalInterface, so the title matches the mode.
                PlugForm.Text = Label;

                PlugForm.Icon = (System.Drawing.Icon)new System.Resources.ResourceManager("OpenFrame.MainResources", System.Reflection.Assembly.GetExecutingAssembly()).GetObject("gear");

                // Blocks until the form closes, either through the confirm handler or by the user.
                PlugForm.ShowDialog();
                PropertyGrid.Dispose();
            }
			catch (Exception ex)
			{
				LogException("[OpenFrameutility][Show]", ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		#endregion

		#region Private Methods

        /// <summary>
        /// Gives the grid copies of the items, so edits and default substitution never touch
        /// ItemList unless the user confirms. Each invalid copy is replaced by the default and
        /// counted, and one warning then reports the count and the default. For example, two bad
        /// values out of five give a single box that shows 2.
        /// </summary>
        protected override void BuildGraphicalInterface()
        {
            int notValidNumber = 0;

            ArrayList tmpItems = new ArrayList();
            foreach (OpenFrameItem item in ItemList)
            {
                tmpItems.Add(new OpenFrameItem(new OpenFrameParser(item.ValueParser, _isEvoluted)));
            }

            foreach (OpenFrameItem item in tmpItems)
            {
                if (!item.ValueParser.IsValid)
                {
                    item.ValueParser = new OpenFrameParser(_ownDefaultValue, _isEvoluted);
                    notValidNumber += 1;
                }
            }

            if (notValidNumber > 0)
            {
                MessageBox.Show(RM.GetString("valueError", new string[] { notValidNumber.ToString(), _ownDefaultValue }), RM.GetString("warning"), MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // Populate receives the label, the copies, the mode and both flags; the title shows
            // the list label in list mode.
            Label = (_isMultiple) ? RM.GetString("listOfOpenFrame") : RM.GetString("OpenFrame");
            ((PrpOpenFrame)PropertyGrid).Populate(Label, tmpItems, 0, _isMultiple,false,_isEvoluted,_isWhoBlocked);
            
        }

        /// <summary>
        /// In list mode the grid's last argument drops from 2 to 1, and the item manager is drawn
        /// as a second element at position 0, 1.
        /// </summary>
        protected override void DrawGraphicalInterface()
        {
            ((PluginsForm)PlugForm).DrawFormElement(PropertyGrid, 0, 0, (_isMultiple) ? 1 : 2);
            if (_isMultiple)
            {
                ((PluginsForm)PlugForm).DrawFormElement(ItemManager, 0, 1, 1);
            }
        }

        #endregion

        #region Xml

        /// <summary>
        /// Rebuilds the list from every item element under an openframe element anywhere in the
        /// document. ItemList is replaced before parsing, so malformed XML leaves it empty. More
        /// than one item forces list mode.
        /// </summary>
        public override void SetXmlData(string xmlData)
        {
            try
            {
                ItemList = new ArrayList();

                XmlDocument xmlDoc = new XmlDocument();
                // Clearing the resolver stops the parser from fetching external DTDs or entities.
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(xmlData);
                XmlNodeList itemsNL = xmlDoc.SelectNodes(string.Format("//{0}/{1}", XML_ROOT, XML_ITEM));

                foreach (XmlNode itemNode in itemsNL)
                {
                    ItemList.Add(new OpenFrameItem(new OpenFrameParser(GetValueFromNode(itemNode), _isEvoluted)));
                }

                if (ItemList.Count > 1)
                {
                    _isMultiple = true;
                }
            }
            catch (Exception ex)
            {
                LogException("[OpenFrameutility][SetXmlData]", ex);
                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Rebuilds a value string from the who, what and where children; for example, who A, what
        /// B and where C give *A*B*C##. A missing child makes SelectSingleNode return null, so the
        /// InnerText access throws and the catch returns this instance's default.
        /// </summary>
        private string GetValueFromNode(XmlNode n)
        {
            try
            {
                string who = n.SelectSingleNode(XML_WHO).InnerText;
                string what = n.SelectSingleNode(XML_WHAT).InnerText;
                string where = n.SelectSingleNode(XML_WHERE).InnerText;

                return string.Format("*{0}*{1}*{2}##", who, what, where);
            }
            catch
            {
                return _ownDefaultValue;
            }
        }


        /// <summary>
        /// Writes the list in the layout SetXmlData reads, with no XML declaration. Returns null
        /// when there are no items or on an exception.
        /// </summary>
        public override string GetXmlData()
        {
            try
            {
                if (ItemList == null)
                {
                    _isMultiple = true;

                    ItemList = new ArrayList();
                }

                if (ItemList.Count == 0)
                {
                    return null;
                }

                System.IO.StringWriter sw = new System.IO.StringWriter();
                XmlTextWriter xmlWriter = new XmlTextWriter(sw);

                xmlWriter.WriteStartElement(XML_ROOT);

                foreach (OpenFrameItem item in ItemList)
                {
                    xmlWriter.WriteStartElement(XML_ITEM);
                    xmlWriter.WriteElementString(XML_WHO, item.ValueParser.Who);
                    xmlWriter.WriteElementString(XML_WHAT, item.ValueParser.What);
                    xmlWriter.WriteElementString(XML_WHERE, item.ValueParser.Where);
                    xmlWriter.WriteEndElement();
                }

                xmlWriter.WriteEndElement();

                // The writer must be flushed and closed before the StringWriter is read, or
                // buffered output may be missing.
                xmlWriter.Flush();
                xmlWriter.Close();

                return sw.ToString();
            }
            catch (Exception ex)
            {
                LogException("[OpenFrameutility][GetXmlData]", ex);
                if (ex is BTException)
                {
                    MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }

                return null;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Stores the text in the static Description, which every instance shares.
        /// </summary>
        public void SetDescriptionTemplate(string descrption)
         {
             Description = descrption;
         }

        #endregion
    }
}
