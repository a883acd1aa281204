/*
 * Shows a list of OpenCommandNitooItem objects in a property grid and writes the user's edits back
 * into each item's parser. Populate builds one root category and, for each item, up to five rows
 * whose ids encode the item index and the field: id = index*10 + field, with fields 1 system, 2
 * action, 3 time, 4 address and 5 command type. The grid callbacks decode that id to fill
 * drop-down lists, open a time dialog or store a changed value, and system, action and time
 * changes rebuild the grid through RePopulate. The item list is shared state: Populate sets it,
 * and it is handed to ConfirmClicked subscribers when the plugin form confirms.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using VisualHint.SmartPropertyGrid;
using calravia.common.Exceptions;
using System.Xml;
using System.Drawing;
using System.Collections;


namespace calravia.Plugins.OpenCommandNitoo
{
    #region PrpOpenCommandNitoo Class
    /// <summary>
    /// Property grid editor for Nitoo open commands. An item list must be supplied through Populate
    /// before any grid callback runs, because every callback indexes _tmpItemList.
    /// </summary>
    public class PrpOpenCommandNitoo : TiPropertyGrid
    {
        #region Variables

        /// <summary>
        /// Items being edited, indexed by the element part of each property id. Populate replaces
        /// it only when given a non-null list. The same ArrayList reference is passed to
        /// ConfirmClicked handlers, so edits made through the parsers are visible to them.
        /// </summary>
        private ArrayList _tmpItemList;

        #endregion

        #region Events
        /// <summary>
        /// Raised with the current item list when the plugin form reports a confirm click.
        /// </summary>
        public event PrpConfirmClickedEventHandler ConfirmClicked;
        #endregion

        #region Constructors

        /// <summary>
        /// Hooks the plugin form's confirm event unconditionally, and the item manager's add and
        /// delete events only when an item manager exists. It then loads icons into the two image
        /// lists used by the grid's rows.
        /// </summary>
        internal PrpOpenCommandNitoo()
        {

            ((PluginsForm)OpenCommandNitooUtility.PlugForm).ConfirmClicked += new ConfirmClickedEventHandler(GetForm_ConfirmClicked);

            if (PluginsUtility.GetItemManager != null)
            {
                PluginsUtility.GetItemManager.AddClicked += new AddClickedEventHandler(GetItemManager_AddClicked);
                PluginsUtility.GetItemManager.DeleteClicked += new DeleteClickedEventHandler(GetItemManager_DeleteClicked);
            }

            // Icons are read by name from the MainResources resource of the executing assembly.
            ImgResourceManager = new ResourceManager("OpenCommandsNitoo.MainResources", System.Reflection.Assembly.GetExecutingAssembly());

            //initializing
            ImageListValues = new ImageList[2];
            // Two lists are used. Index 0 serves the root category and the action and command-type
            // rows; index 1 serves the system row.
            for (int i = 0; i < ImageListValues.Length; ++i)
            {
                ImageListValues[i] = new ImageList();
            }
            //Element icon
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 0, 12);

            // Three icons go into list 1, one per call, the same count as the system choices
            // offered in OnDisplayedValuesNeeded.
            FillValuesIcons((Icon)ImgResourceManager.GetObject("photo_landscape2"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("lightBulb_on"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("windup_key"), 1, 1);
            // The grid's own image list is list 0, so the root category's ImageIndex 0 refers into
            // it.
            ImageList = ImageListValues[0];

        }

        /// <summary>
        /// Delete and add requests from the item manager both end in NotSupportedException.
        /// </summary>
        private void GetItemManager_DeleteClicked()
        { 
            DeleteItem();
        }

        private void GetItemManager_AddClicked()
        {
            AddItem();
        }

        /// <summary>
        /// Forwards the form's confirm to this grid's ConfirmClicked subscribers along with the
        /// edited list.
        /// </summary>
        private void GetForm_ConfirmClicked()
        {
            ConfirmClicked(_tmpItemList);

        }
        #endregion


        #region Properties



        #endregion

        #region Public Methods

        /// <summary>
        /// Rebuilds the grid from the stored label and list. Id is reset to 0 so the root category
        /// gets id 0 and element rows get fresh ids from the index*10 scheme. The grid is cleared
        /// first so rows are not appended twice.
        /// </summary>
        public override void RePopulate(int focusIndex)
        {
            
            base.Id = 0;
            base.Clear();
            
            Populate(null, null, focusIndex);
        }
        /// <summary>
        /// Both extended overloads ignore isMultiple and isPointToPoint and delegate to the
        /// three-argument Populate.
        /// </summary>
        public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple)
        {
            Populate(label, tmpPluginsItemList, focusIndex);
        }
        public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple, bool isPointToPoint)
        {
            Populate(label, tmpPluginsItemList, focusIndex);
        }

        /// <summary>
        /// Builds the grid. A null label or list keeps the previous one, which is how RePopulate
        /// rebuilds from stored state. If no list was ever supplied, the Count access throws and
        /// surfaces as a BTException.
        /// </summary>
        public override void Populate(string label, System.Collections.ArrayList tmpPluginsItemList, int focusIndex)
        {
            try
            {
                if (label != null)
                {

                    Label = label;

                }
                if (tmpPluginsItemList != null)
                {

                    _tmpItemList = new System.Collections.ArrayList();
                    _tmpItemList = tmpPluginsItemList;

                }


                ElementNumber = _tmpItemList.Count;

                base.BeginUpdate();

                // The root category takes the current Id, which is 0 after RePopulate. Its last
                // digit 0 maps to no field, so the callbacks ignore it.
                this.RootEnum = base.AppendRootCategory(Id++, Label);
                RootEnum.Property.ImageIndex = 0;
                RootEnum.Property.Comment = OpenCommandNitooUtility.RM.GetString("openCommandNitooDesc");

                for (int i = 0; i < ElementNumber; ++i)
                {

                    // Each element's first row id is i*10+1. For example, element 2 gets ids 21 to
                    // 25, and the callbacks recover element 2 and the field by splitting off the
                    // last decimal digit.
                    this.Id = (i * 10) + 1;

                    OpenCommandNitooParser openNitoo = ((OpenCommandNitooItem)_tmpItemList[i]).ValueParser;
                    string systemDesc=String.Empty;
                    // A System value other than the three listed leaves the description empty.
                    switch(openNitoo.System)
                    {
                        case NitooSystem.Automation:
                            systemDesc=OpenCommandNitooUtility.RM.GetString("system.automation");
                            break;
                        case NitooSystem.Lights:
                            systemDesc=OpenCommandNitooUtility.RM.GetString("system.lights");
                            break;
                        case NitooSystem.Scenarios:
                            systemDesc=OpenCommandNitooUtility.RM.GetString("system.scenarios");
                            break;
                    }

                    // System row, field 1, shown as a list with icons from image list 1.
                    PropertyEnumerator propEnum = base.AppendManagedProperty(RootEnum, Id++, OpenCommandNitooUtility.RM.GetString("system"), typeof(string), systemDesc, OpenCommandNitooUtility.RM.GetString("systemDesc"));
                    propEnum.Property.Tag = "OK";
                    //otherwise the icon could be too big
                    propEnum.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                    propEnum.Property.Feel = this.GetRegisteredFeel("list");
                    propEnum.Property.Value.ImageList = ImageListValues[1];
                   

                    // Action row, field 2. Its text comes from the utility given both the action
                    // and the system, because action codes are interpreted per system.
                    string actionDescription=OpenCommandNitooUtility.GetActionDescription(openNitoo.Action,openNitoo.System);
                    propEnum = base.AppendManagedProperty(RootEnum, Id++, OpenCommandNitooUtility.RM.GetString("action"), typeof(string), actionDescription, OpenCommandNitooUtility.RM.GetString("actionDesc"));
                    propEnum.Property.Tag = "OK";
                    //otherwise the icon could be too big
                    propEnum.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                    propEnum.Property.Feel = this.GetRegisteredFeel("list");
                    propEnum.Property.Value.ImageList = ImageListValues[0];


                    // The time row, field 3, appears only when time is enabled. Otherwise Id is
                    // still advanced, so address keeps field 4 and command type keeps field 5 for
                    // every element.
                    if (openNitoo.IsTimeEnabled)
                    {

                        propEnum = base.AppendManagedProperty(RootEnum, Id++, OpenCommandNitooUtility.RM.GetString("time"), typeof(string), OpenCommandNitooUtility.GetTimeDescription(openNitoo), OpenCommandNitooUtility.RM.GetString("timeDescr"));
                        propEnum.Property.Tag = "OK";
                        propEnum.Property.Feel = this.GetRegisteredFeel("button");
                    }
                    else
                    {
                        Id++;

                    }

                    // Address row, field 4, is a free edit of an int value.
                    propEnum = base.AppendManagedProperty(RootEnum, Id++, OpenCommandNitooUtility.RM.GetString("address"), typeof(int), openNitoo.Address, OpenCommandNitooUtility.RM.GetString("addressDescr"));
                    propEnum.Property.Tag = "OK";
                    propEnum.Property.Feel = this.GetRegisteredFeel("edit");

                    // Command type row, field 5, shows the enum name, which matches the strings
                    // offered by OnDisplayedValuesNeeded.
                    propEnum = base.AppendManagedProperty(RootEnum, Id++, OpenCommandNitooUtility.RM.GetString("commandType"), typeof(string), openNitoo.CommandType.ToString(), OpenCommandNitooUtility.RM.GetString("commandTypeDescr"));
                    propEnum.Property.Tag = "OK";
                    propEnum.Property.Feel = this.GetRegisteredFeel("list");
                    propEnum.Property.Value.ImageList = ImageListValues[0];
                }
                base.EndUpdate();
            }
            catch (Exception ex)
            {
                // Errors are logged, then a BTException passes through unchanged and any other
                // exception is wrapped in a BTException with the cantGeneratePlugin message. The
                // other callbacks follow the same pattern.
                OpenCommandNitooUtility.LogException("[PrpAutomationAddress][Populate]", ex);

                if (ex is BTException)
                {

                    throw;

                }
                else
                {

                    throw new BTException(OpenCommandNitooUtility.RM.GetString("cantGeneratePlugin"), ex);

                }

            }
        }

        #endregion

        #region Protected Methods


        /// <summary>
        /// Supplies drop-down entries for a row. The field digit picks the list, and for action and
        /// command type the list also depends on the element's current system. Rows without a list
        /// get an empty array. Ids ending in 0 or 6 to 9 return without setting DisplayedValues.
        /// </summary>
        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);

                string[] values = null;
                int id = e.PropertyEnum.Property.Id;
                // The last decimal digit of the id gives the field. For example, id 14 gives field
                // 4 and element (14-4)/10 = 1.
                int idPropertyType = int.Parse(id.ToString().Substring(id.ToString().Length - 1, 1));
                int idElement = (id - idPropertyType) / 10;
                switch (idPropertyType)
                {
                    case 1:
                        // The order Scenarios, Lights, Automation must match the SelectedIndex
                        // mapping in OnPropertyChanged, case 1.
                        values = new String[3];
                        values[0] = OpenCommandNitooUtility.RM.GetString("system.scenarios");
                        values[1] = OpenCommandNitooUtility.RM.GetString("system.lights");
                        values[2] = OpenCommandNitooUtility.RM.GetString("system.automation");
                        break;
                    case 2:
                        switch(((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.System)
                        {
                            case NitooSystem.Automation  :
                                values = new String[3];
                                values[0] = OpenCommandNitooUtility.RM.GetString("action.aut.stop");
                                values[1] = OpenCommandNitooUtility.RM.GetString("action.aut.up");
                                values[2] = OpenCommandNitooUtility.RM.GetString("action.aut.down");
                                break;
                            case NitooSystem.Lights  :
                                // Twelve entries: off, on, then dimmer levels 10 to 100.
                                // GetActionFromSystemAndSelectedIndex maps these positions back to
                                // action codes.
                                values = new String[12];
                                values[0] = OpenCommandNitooUtility.RM.GetString("action.lig.off");
                                values[1] = OpenCommandNitooUtility.RM.GetString("action.lig.on");
                                for (int i = 0; i < 10; ++i)
                                {
                                    // i = 0 fills position 2 with the text for 10, and i = 9 fills
                                    // position 11 with the text for 100.
                                    values[i + 2] = String.Format(OpenCommandNitooUtility.RM.GetString("action.lig.dimmer"), ((i + 1) * 10).ToString());
                                }

                                break;
                            case NitooSystem.Scenarios  :
                                values = new String[4];
                                values[0] = OpenCommandNitooUtility.RM.GetString("action.sce.start");
                                values[1] = OpenCommandNitooUtility.RM.GetString("action.sce.stop");
                                values[2] = OpenCommandNitooUtility.RM.GetString("action.sce.actionfor");
                                values[3] = OpenCommandNitooUtility.RM.GetString("action.sce.actionin");
                                break;
                            default:
                                break;
                        }
                        break;
                    case 3:
                        // Field 3 entries; Populate draws the time row itself with the button
                        // feel.
                        values = new String[2];
                        values[0] = OpenCommandNitooUtility.RM.GetString("setted");
                        values[1] = OpenCommandNitooUtility.RM.GetString("notsetted");
                        break;
                    // Address has no list, so values stays null and becomes an empty array below.
                    case 4:

                        break;
                    case 5:
                        switch(((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.System)
                        {
                            case NitooSystem.Automation  :
                            case NitooSystem.Lights  :
                                // Filled in reverse so the positions are Broadcast 0, Group 1,
                                // Normal 2, the order GetCommandTypeFromSelectedIndex expects.
                                values = new String[3];
                                values[2] = NitooCommandType.Normal.ToString() ;
                                values[1] = NitooCommandType.Group.ToString();
                                values[0] = NitooCommandType.Broadcast.ToString();
                                break;
                            case NitooSystem.Scenarios  :
                                // Scenarios offer only Broadcast, at position 0.
                                values = new String[1];
                                values[0] = NitooCommandType.Broadcast.ToString();
                                break;
                            default:
                                break;
                        }

                        break;
                    default:
                        return;

                }
                // Also covers a system outside the three handled ones.
                if (values == null)
                {
                    values = new String[0];
                }
                e.DisplayedValues = values;


            }
            catch (Exception ex)
            {

                OpenCommandNitooUtility.LogException("[PrpOpenCommandNitoo][OnDisplayedValuesNeeded]", ex);

                if (ex is BTException)
                {

                    throw;

                }
                else
                {

                    throw new BTException(OpenCommandNitooUtility.RM.GetString("cantGeneratePlugin"), ex);

                }
            }
        }


        /// <summary>
        /// Handles the time row's button. It opens the CondTime dialog in HHMMSS form, and on
        /// confirm parses the returned XML, stores the time and rebuilds the grid. The element's
        /// parser is fetched before the field check, so the element index must be valid for any
        /// button row.
        /// </summary>
        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {

            try
            {
                base.OnPropertyButtonClicked(e);
                bool rePopulate = false;
                int id = e.PropertyEnum.Property.Id;
                // For non-negative ids, id % 10 gives the same field digit as the string-based
                // parsing in the other callbacks.
                int idPropertyType = (id % 10);
                int idElement = (id - (idPropertyType)) / 10;

                OpenCommandNitooParser valueParser = (_tmpItemList[idElement] as OpenCommandNitooItem).ValueParser;


                //this is the time case
                if (idPropertyType==3)
                {
                    calravia.Plugins.CondTime.CondTimeUtility plugTime = new calravia.Plugins.CondTime.CondTimeUtility(OpenCommandNitooUtility.InitialLang, OpenCommandNitooUtility.TextID, OpenCommandNitooUtility.LogLevel,
                                                                                   calravia.Plugins.CondTime.CondTimeVisualizationFormat.HHMMSS, calravia.Plugins.CondTime.CondTimeReturnFormat.HHMMSS,
                                                                                   calravia.Plugins.CondTime.Mode.notcdt);
                    // The dialog starts from the default time when the current one is not set or
                    // not correct, otherwise from the stored time; both are formatted with
                    // COND_TIME_FORMAT.
                    if(!valueParser.IsTimeSettedAndCorrect)
                    {
                        plugTime.SetXmlData(String.Format(OpenCommandNitooUtility.COND_TIME_FORMAT, OpenCommandNitooUtility.COND_TIME_DEFAULT_VALUE));

                    }
                    else
                    {
                        plugTime.SetXmlData(String.Format(OpenCommandNitooUtility.COND_TIME_FORMAT, valueParser.Time));

                    }

                    plugTime.Show();

                    if (plugTime.GetResponse() == Response.Confirmed)
                    {

                        string strXmlData = plugTime.GetXmlData();
                        if (!String.IsNullOrEmpty(strXmlData))
                        {

                            XmlDocument xmlDoc = new XmlDocument();
                            xmlDoc.LoadXml(strXmlData);
                            // The node text is split on ':' and its first three parts are used as
                            // hours, minutes and seconds. A missing node or fewer parts throws,
                            // and the exception is wrapped as a BTException.
                            XmlNode node = xmlDoc.SelectSingleNode(OpenCommandNitooUtility.COND_TIME_XPATH);
                            string[] strValues = node.InnerText.Split(':');
                            // When the check fails, -1 is stored instead of the entered parts and
                            // a warning is shown.
                            if (!OpenCommandNitooUtility.CheckTimeFromHHMMSS(strValues[0], strValues[1], strValues[2]))
                            {
                                valueParser.SetTime(-1);
                                MessageBox.Show(this, OpenCommandNitooUtility.RM.GetString("timenotcorrect"),
                                                           OpenCommandNitooUtility.RM.GetString("warning"), MessageBoxButtons.OK,
                                                           MessageBoxIcon.Exclamation);

                            }
                            else
                            {
                                valueParser.SetTime(strValues);
                            }
                            // Any confirmed non-empty result rebuilds the grid, even after an
                            // incorrect time, so the time row is regenerated from the parser.
                            rePopulate = true;
                        }

                    }

                }

                if(rePopulate)
                {
                    RePopulate(id);
                }
            }
            catch (Exception ex)
            {

                OpenCommandNitooUtility.LogException("[PrpOpenCommandNitoo][OnPropertyClicked]", ex);

                if (ex is BTException)
                {
                    throw;

                }
                else
                {

                    throw new BTException(OpenCommandNitooUtility.RM.GetString("cantGeneratePlugin"), ex);

                }
            }

        }


        /// <summary>
        /// Writes an edited row back into the element's parser. System and action changes rebuild
        /// the grid, because the action and command-type lists and texts depend on them. Address
        /// and command type edits are stored without a rebuild.
        /// </summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);
                bool rePopulate=false;
                int id = e.PropertyEnum.Property.Id;
                int idPropertyType = int.Parse(id.ToString().Substring(id.ToString().Length - 1, 1));
                // The new value as text. Only the address case uses it; the list cases read the
                // in-place list's SelectedIndex instead.
                string val=e.PropertyEnum.Property.Value.GetValue().ToString();
                
                int idElement = (id - idPropertyType) / 10;
                
                switch (idPropertyType)
                {
                    //System Case
                    case 1:
                        rePopulate = true;
                        NitooSystem system=NitooSystem.Undefined;
                        // The index order Scenarios 0, Lights 1, Automation 2 follows the list
                        // built in OnDisplayedValuesNeeded. Any other index stores
                        // NitooSystem.Undefined.
                        switch(((PropInPlaceList)InPlaceControl).SelectedIndex)
                        {

                            case 0:
                                system = NitooSystem.Scenarios;
                                break;
                            case 1:
                                system = NitooSystem.Lights;
                                
                                break;
                            case 2:
                                system = NitooSystem.Automation;
                                
                                break;
                            default:
                                break;
                        }
                        ((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.SetSystem(system);
                        break;
                    //Action case
                    case 2:
                        // The action code is derived from the element's current system and the
                        // chosen list position.
                        rePopulate = true;
                        ((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.SetAction(GetActionFromSystemAndSelectedIndex(((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.System,((PropInPlaceList)InPlaceControl).SelectedIndex));
                        break;
                    //Address
                    case 4:
                        int address;
                        // The address is stored only if the text parses as an int and passes
                        // IsAddressValueCorrect. Otherwise a warning is shown and the parser keeps
                        // its old address.
                        if(int.TryParse(val,out address) && OpenCommandNitooUtility.IsAddressValueCorrect(address))
                        {
                            ((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.SetAddress(address);
                        }
                        else
                        {
                             MessageBox.Show(this, OpenCommandNitooUtility.RM.GetString("addressNotCorrect"),
                                                        OpenCommandNitooUtility.RM.GetString("warning"), MessageBoxButtons.OK,
                                                        MessageBoxIcon.Exclamation);

                        }
                        break;
                   //command type Case
                    case 5:
                        // An index outside 0 to 2 throws ArgumentOutOfRangeException, which is
                        // wrapped as a BTException.
                        NitooCommandType ct=GetCommandTypeFromSelectedIndex(((PropInPlaceList)InPlaceControl).SelectedIndex);
                        ((OpenCommandNitooItem)_tmpItemList[idElement]).ValueParser.SetCommandType(ct);

                        break;
                    default:
                        break;

                }
                if(rePopulate)
                {
                    RePopulate(id);
                }
            }
            catch (Exception ex)
            {

                OpenCommandNitooUtility.LogException("[PrpOpenCommandNitoo][OnPropertyChanged]", ex);

                if (ex is BTException)
                {

                    throw;

                }
                else
                {

                    throw new BTException(OpenCommandNitooUtility.RM.GetString("cantGeneratePlugin"), ex);

                }

            }


        }

        #endregion

        #region Private Methods
        private void AddItem()
        {
            throw new NotSupportedException();
        }

        private void DeleteItem()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Turns a list position into an action code per system. Automation uses the position
        /// directly. Lights keeps 0 and 1 and maps dimmer positions to (index-1)*10, so 2 gives 10
        /// and 11 gives 100. Scenarios maps 0 to 3 onto 11, 16, 17 and 19. Unknown systems or
        /// scenario positions give -1.
        /// </summary>
        private int GetActionFromSystemAndSelectedIndex(NitooSystem s,int selectedIndex)
        {
            int action = -1;
            switch(s)
            {
                case NitooSystem.Automation  :
                    action = selectedIndex;
                    break;
                case NitooSystem.Lights  :
                    switch(selectedIndex)
                    {
                        case 0:
                        case 1:
                            action = selectedIndex;
                            break;
                        default:
                             action = (selectedIndex-1)*10;
                            break;
                    }
                    break;
                case NitooSystem.Scenarios  :
                    switch (selectedIndex)
                    {
                        case 0:
                            action = 11;
                            break;
                        case 1:
                            action = 16;
                            break;
                        case 2:
                            action = 17;
                            break;
                        case 3:
                            action = 19;
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }
            return action;
        }

        /// <summary>
        /// Reverses the command type list order: 0 Broadcast, 1 Group, 2 Normal.
        /// </summary>
        private NitooCommandType GetCommandTypeFromSelectedIndex(int selectedIndex)
        {
            switch(selectedIndex)
            {
                case 0:
                    return NitooCommandType.Broadcast;
                case 1:
                    return NitooCommandType.Group;
                case 2:
                    return NitooCommandType.Normal;
                default:
                    throw new ArgumentOutOfRangeException("selectedIndex");
            }
        }
        #endregion
    }
    #endregion
}
