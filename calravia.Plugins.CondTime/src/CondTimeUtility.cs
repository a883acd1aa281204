using System;
using System.Collections;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.IO;

using calravia.common.ResManager;
using calravia.common.Exceptions;
using calravia.common.Logging;

namespace calravia.Plugins.CondTime
{

	/// <summary>
	/// Summary description for CondTimeUtility.
	/// </summary>
	public class CondTimeUtility : PluginsUtility
	{
		/// <summary>
		/// The CondTimeUtility constructor
		/// </summary>
		/// <param name="initialLang">starting language</param>
		/// <param name="textID">check if must mantain the textID</param>
		/// <param name="logLevel">Level of logging</param>
		/// <param name="mode">The mode Delay or Hour typeof</param>
		public CondTimeUtility(string initialLang, bool textID, int logLevel, Mode mode)
			: this(initialLang, textID, logLevel, CondTimeVisualizationFormat.HHMMSS, CondTimeReturnFormat.Seconds, mode)
		{}

		/// <summary>
		/// The CondTimeUtility constructor
		/// </summary>
		/// <param name="initialLang">The starting language</param>
		/// <param name="textID">Check if must mantain the textID</param>
		/// <param name="logLevel">Level of logging</param>
		/// <param name="visualizationFormat">The format used to visualize the time</param>
		/// <param name="returnFormat">The format used by the webserver</param>
		/// <param name="mode">The mode Delay or Hour typeof</param>
		public CondTimeUtility(string initialLang, bool textID, int logLevel, CondTimeVisualizationFormat visualizationFormat, CondTimeReturnFormat returnFormat, Mode mode)
		{
			try
			{
				_returnFormat = returnFormat;
				_visualizationFormat = visualizationFormat;
				PluginName = "CondTime";

				// A null or empty language falls back to English so the resource lookup always has
				// a culture.
				if(string.IsNullOrEmpty(initialLang))
				{
					initialLang = "en";
				}

				TxtResourceManager rm = LanguageManager.InitLanguage(initialLang,Assembly.GetExecutingAssembly(),null);
				rm.TextID = textID;

				// RM is static, so each new utility replaces the resource manager used by every
				// instance and by the parser.
				_rm = new CondTimeResManager(rm, mode);

				// Any log level above zero logs at Debug; zero or less logs at Info only.
				if (logLevel > 0)
				{
					CreateLogFile(MessaggeLevelType.Debug);
				}
				else
				{
					CreateLogFile(MessaggeLevelType.Info);
				}
			}
			catch(Exception ex )
			{
					// If the failure came before the logger or RM were set, these calls throw
					// themselves and the constructor does not complete.
					CondTimeUtility.LogException("[CondTimeutility][CondTimeUtility]",ex);
				if (ex is BTException)
				{
					// Errors are shown to the user and not rethrown, so a caller sees a half-built
					// object rather than an exception.
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

		}

		#region PROPERTIES
		//-----------------------------------------------------------------
		//---------------------   PROPERTIES   ----------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// Gets the Resource Manager
		/// </summary>
		internal static CondTimeResManager RM
		{
			get
			{
				return _rm;
			}
		}


		//-----------------------------------------------------------------
		//-----------------    END PROPERTIES   ---------------------------
		//-----------------------------------------------------------------
		#endregion

		#region PRIVATE METHODS
		//-----------------------------------------------------------------
		//---------------------   METHODS   -------------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// Creates the LogFile
		/// </summary>
		private void CreateLogFile(MessaggeLevelType level)
		{ 
			// The log file goes in the folder of the running executable, named after the plugin.
			_myLogger = new Logger(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath),PluginName,level);
		}

		/// <summary>
		/// logs an exception
		/// </summary>
		/// <param name="sourceDesc">Error description</param>
		/// <param name="ex">Expetion to log</param>
		public static void LogException(string sourceDesc, System.Exception ex)
		{
			// The logger is static and set only by the constructor; logging before any utility is
			// built throws.
			_myLogger.LogException(sourceDesc, ex);
		}

		/// <summary>
		/// Logs data
		/// </summary>
		/// <param name="data">Data concerning the log</param>
		public static void Log(string data)
		{
			_myLogger.Log(data);
		}

		/// <summary>
		/// Logs data
		/// </summary>
		/// <param name="data">Data concerning the log</param>
		/// <param name="arg">Additional arg:int string double ect.</param>
		public static void Log(string data, object arg)
		{
			_myLogger.Log(data,arg);
		}



		public static void Log(string data, object arg1, object arg2)
		{
			_myLogger.Log(data,arg1,arg2);
		}

		public static void Log(string data, object[] args)
		{
			_myLogger.Log(data,args);
		}



		/// <summary>
		/// Eventhandler for cofirm Button event click
		/// </summary>
		/// <param name="tmpItemList"></param>
		private void CondTimeUtility_ConfirmClicked(System.Collections.ArrayList tmpItemList)
		{
			try
			{
				GivenResponse = Response.Confirmed;

				// Clearing first means the confirmed list always holds exactly the items edited in
				// the dialog.
				ItemList.Clear();

				foreach(CondTimeItem item in tmpItemList)
				{
					// Each item is copied before the grid is disposed below, so the stored values
					// do not share parsers with the UI.
					ItemList.Add(new CondTimeItem(new CondTimeParser(item.ValueParser)));
				}

				// Closing the form ends the modal dialog opened by Show (disposing it there would leave
				// the dialog under it disabled on Mono).
				PluginsUtility.PlugForm.Close();

				// Release the memory allocated by UI components
				PropertyGrid.Dispose();
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][CondTimeUtility_ConfirmClicked]",ex);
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

		//-----------------------------------------------------------------
		//-----------------    END METHODS   ------------------------------
		//-----------------------------------------------------------------
		#endregion

		#region OVERRIDED METHODS
		//-----------------------------------------------------------------
		//---------------------   METHODS   -------------------------------
		//-----------------------------------------------------------------

		/// <summary>
		/// Sets the Array colletion into the private variables
		/// </summary>
		/// <param name="valuesArray">The Array colletion to set to the object</param>
		public override void SetValues(System.Collections.ArrayList valuesArray)
		{
			try
			{
				// for a cond time should be 1 only
				if(valuesArray.Count == 0)
				{
					throw new BTException(RM.GetString("noElementError"));
				}
				if(valuesArray.Count > 1)
				{
					throw new BTException(RM.GetString("multipleValueError"));
				}

				ItemList=new ArrayList();
				// Each element must be a string; any other type throws an InvalidCastException,
				// shown as an internal error.
				foreach(string element in  valuesArray)
				{
					ItemList.Add(new CondTimeItem(new CondTimeParser(element)));
				}
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][SetValues]",ex);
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
		/// Sets the object data from an xmlstring
		/// </summary>
		/// <param name="xmlData">Input Xml with the arrays</param>
		public override void SetXmlData(string xmlData)
		{
			try
			{
				XmlDocument myXmlDocument = new XmlDocument();
				// With no resolver, external entities and DTDs in the input are not fetched.
				myXmlDocument.XmlResolver = null;
				myXmlDocument.LoadXml(xmlData);

				// The path is "items/item", so only item elements directly under an items root
				// count.
				XmlNodeList myNodes = myXmlDocument.SelectNodes(String.Format("{0}/{1}",XmlRootElementName, XML_ELEMENT_NODE));
				if(myNodes == null || myNodes.Count == 0)
				{
					throw new BTException(RM.GetString("noElementError"));
				}
				if(myNodes.Count>1)
				{
					throw new BTException(RM.GetString("multipleValueError"));
				}

				ItemList=new ArrayList();
				foreach(XmlNode element in myNodes)
				{
					ItemList.Add(new CondTimeItem(new CondTimeParser(element.InnerText)));
				}
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][SetXmlData]",ex);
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
		/// Gets the variables from the private variable to an Array
		/// </summary>
		/// <returns>Array collection with the object variables value</returns>
		public override  System.Collections.ArrayList GetValues()
		{
			// An empty list gives null rather than an empty list; callers must check for it.
			if(ItemList==null)
				ItemList=new ArrayList();
			if(ItemList.Count==0)
				return null;

			ArrayList list = new ArrayList();
			try
			{

				foreach(CondTimeItem item in ItemList)
				{
					list.Add(GetFormattedReturnValue(item));
				}

				return list;
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][GetValues]",ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				// On error the list holds the values formatted before the failure, not all of
				// them.
				return list;

			}
		}

		/// <summary>
		/// Gets the variables from the object to an XmlString
		/// </summary>
		/// <returns>Xml String representing the objects private variables</returns>
		public override string GetXmlData()
		{
			try
			{
				StringWriter sw = new StringWriter();
				XmlTextWriter xw = new XmlTextWriter(sw);

				// Example: one item of 3725 in Seconds format gives
				// "<items><item>3725</item></items>".
				xw.WriteStartElement (XmlRootElementName);

				// Throws if ItemList is null, which happens when neither SetValues, SetXmlData nor
				// Show ran first.
				foreach(CondTimeItem item in ItemList)
				{
					xw.WriteElementString (XML_ELEMENT_NODE, GetFormattedReturnValue(item));
				}

				xw.WriteEndElement ();

				xw.Flush();
				xw.Close();

				return sw.ToString();
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][GetXmlData]",ex);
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

		/// <summary>
		/// Gets the object's private variables validity from an array
		/// </summary>
		/// <returns>Array collection with the validity of each private variables</returns>
		public override ArrayList IsValid(System.Collections.ArrayList valueArray)
		{
			ArrayList validArray= new ArrayList();
			try
			{
				// Each string gives one bool in the same order; an invalid value gives false, not
				// an exception.
				foreach(string element in valueArray)
				{
					validArray.Add(new CondTimeParser(element).IsValid);
				}

				return validArray;
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][IsValid]",ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				return validArray;
			}
		}

		/// <summary>
		/// Gets the object's private variables validity from an Array collection
		/// </summary>
		/// <returns>Array collection with the validity of each private variables</returns>
		public override ArrayList IsValid()
		{
			ArrayList validArray= new ArrayList();
			try
			{
				foreach(CondTimeItem item in ItemList)
				{
					validArray.Add(item.ValueParser.IsValid);
				}

				return validArray;
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][IsValid]",ex);
				if (ex is BTException)
				{
					MessageBox.Show(ex.Message, RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				else
				{
					MessageBox.Show(RM.GetString("internalError"), RM.GetString("error"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				}

				return validArray;
			}
		}

		/// <summary>
		/// Gets the formatted value to be sent
		/// </summary>
		/// <param name="item">The item to format</param>
		/// <returns>The formatted Time value</returns>
		private string GetFormattedReturnValue(CondTimeItem item)
		{
			string formattedString = null;

			// With Unknown as the return format no case matches and null is returned.
			switch(_returnFormat)
			{
				case CondTimeReturnFormat.Seconds:
				{
					formattedString = item.ValueParser.GetStrValue;
					break;
				}
				case CondTimeReturnFormat.HHMMSS:
				{
					// Example: 9 hours, 5 minutes and 3 seconds gives "09:05:03"; HHMM drops the
					// seconds to "09:05".
					formattedString = String.Format("{0}:{1}:{2}",item.ValueParser.Hour.ToString().PadLeft(2,'0'),item.ValueParser.Min.ToString().PadLeft(2,'0'),item.ValueParser.Sec.ToString().PadLeft(2,'0'));
					break;
				}
				case CondTimeReturnFormat.HHMM:
				{
					formattedString = String.Format("{0}:{1}",item.ValueParser.Hour.ToString().PadLeft(2,'0'),item.ValueParser.Min.ToString().PadLeft(2,'0'));
					break;
				}
			}

			return formattedString;
		}

		/// <summary>
		/// Gets the description of the object variables
		/// </summary>
		/// <returns>The description of object variables</returns>
		public override string GetDescription()
		{
			try
			{
				if(ItemList==null)
					ItemList=new ArrayList();

				if(ItemList.Count==0)
				{
					return RM.GetString("noItem");
				}

				// Only the first item is described, in line with the single-item rule of SetValues
				// and SetXmlData.
				return (ItemList[0] as CondTimeItem).ValueParser.GetDescription();

			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][GetDescription]",ex);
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
		/// get the number of items se stored
		/// </summary>
		/// <returns>Number of stored items</returns>
		public override int GetNumber()
		{
			// Throws if ItemList is null; GetValues and GetDescription create it, this method does
			// not.
			return ItemList.Count;
		}

		/// <summary>
		/// This method is used to show the Plugin Gui. First of all creates the Plugin gui, 
		/// then it calls the method BuildGraphicalInterface for populating the Gui.
		/// Shows the Gui.
		/// </summary>
		public override void Show()
		{
			try
			{
				// Reset before showing, so closing without confirming leaves Cancel.
				GivenResponse = Response.Cancel;

				if(ItemList==null)
				{
					ItemList=new ArrayList();
				}


				// Order matters: the grid's constructor subscribes to the form's confirm event, so
				// the form must exist before the grid.
				PluginsUtility.PlugForm = new CondTimeForm();
				PluginsUtility.ItemManager = new PluginsItemManager();

				PropertyGrid = new PrpCondTime();
				((PrpCondTime)PropertyGrid).ConfirmClicked+=new PrpConfirmClickedEventHandler(CondTimeUtility_ConfirmClicked);

				BuildGraphicalInterface();
				DrawGraphicalInterface();

				// Fixed height chosen to fit the single clock property.
				PluginsUtility.PlugForm.Height = 282;
			
				PluginsUtility.PlugForm.Text = Label;
				PluginsUtility.PlugForm.Icon=(Icon)(new ResourceManager("CondTime.MainResources",Assembly.GetExecutingAssembly())).GetObject("clock");
				// Blocks until the dialog is closed by confirm or cancel.
				PluginsUtility.PlugForm.ShowDialog();

				// Release the memory allocated by UI components
				PropertyGrid.Dispose();
			}
			catch(Exception ex)
			{
					CondTimeUtility.LogException("[CondTimeutility][Show]",ex);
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
		/// Builds the Graphical Interface
		/// </summary>
		protected override void BuildGraphicalInterface()
		{
			// first time it is empty
			int numOfEmpty=0;

			// first of all a copy of the itemlist is done to avoid SetPanel() to change the ItemList
			ArrayList copyList = new ArrayList();

			foreach(CondTimeItem item in ItemList)
			{
				// Copies are edited so that cancelling the dialog leaves ItemList as it was.
				copyList.Add(new CondTimeItem(new CondTimeParser(item.ValueParser)));
			}

			// to avoid wrong parsing stuff and since it is the first time i need totaly valid data
				string orologioMemo = String.Format("{0}:{1}:{2}",System.DateTime.Now.Hour.ToString().PadLeft(2,'0'),System.DateTime.Now.Minute.ToString().PadLeft(2,'0'),System.DateTime.Now.Second.ToString().PadLeft(2,'0'));
				// With no stored value, the current time is shown as a starting value.
				if(copyList.Count == 0)
				{
					copyList.Add(new CondTimeItem(new CondTimeParser(CondTimeParser.GetSecondsValue(orologioMemo))));
					numOfEmpty++;
				}


				// the number or the type of an item are wrong
				if(!((CondTimeItem)copyList[0]).ValueParser.IsValid)
				{
					((CondTimeItem)copyList[0]).ValueParser = new CondTimeParser(CondTimeParser.GetSecondsValue(orologioMemo));
					// An invalid stored value is replaced by the current time, so the grid always
					// gets a parsable time.
					numOfEmpty++;
				}

			// The label is fixed here and replaces any earlier label.
			Label=RM.GetString("condTime");

			((PrpCondTime)PropertyGrid).Populate(Label, copyList, 0, this._visualizationFormat);
		}

		/// <summary>
		/// Asks for adding the Graphical components to the container
		/// </summary>
		protected override void DrawGraphicalInterface()
		{
			((PluginsForm)PluginsUtility.PlugForm).DrawFormElement(PropertyGrid,0,0,2);
		}

		//-----------------------------------------------------------------
		//-----------------    END METHODS   ------------------------------
		//-----------------------------------------------------------------
		#endregion

		#region PRIVATE FIELDS

		/// <summary>
		/// Gets the resource manager
		/// </summary>
		private static CondTimeResManager _rm=null;

		/// <summary>
		/// Gets the Logger
		/// </summary>
		private static Logger _myLogger=null;

		/// <summary>
		/// Xml Root Element Name
		/// </summary>
		private const string XmlRootElementName = "items";

		/// <summary>
		/// Xml Node Element Name
		/// </summary>
		private const string XML_ELEMENT_NODE = "item";

		/// <summary>
		/// The plugin mode, by default is Hour
		/// </summary>
		private Mode _workingMode = Mode.Hour;

		/// <summary>
		/// The format in which the time must be returned by the HomeSettings
		/// </summary>
		private CondTimeReturnFormat _returnFormat=CondTimeReturnFormat.Unknown;
		/// <summary>
		/// The visualization format is Unknown only until a constructor sets it; Populate shows
		/// Unknown as hh:mm:ss.
		/// </summary>
		private CondTimeVisualizationFormat _visualizationFormat=CondTimeVisualizationFormat.Unknown;

		#endregion
	}

}
