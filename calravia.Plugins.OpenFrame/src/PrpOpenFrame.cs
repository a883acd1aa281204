/*
 * Shows a list of open frame commands in a property grid and lets the user edit them in place.
 * Populate builds one block of rows per item from that item's OpenFrameParser. Item i gets id
 * i*10+1 for its subcategory, and +2 to +6 for the full value, system, command, speed and address
 * rows; the handlers recover the item index and row kind from an id's tens and last digit. Edits
 * write through the parser setters into the shared item list, then either refresh the full value
 * row or rebuild the item's rows with RePopulateDevice. Add and delete requests from the item
 * manager change the list and repopulate the whole grid, and confirming the plugin form hands the
 * list to ConfirmClicked.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Reflection;
using System.Windows.Forms;
using calravia.Plugins.AutomationAddress;
using VisualHint.SmartPropertyGrid;
using calravia.common.Exceptions;

namespace calravia.Plugins.OpenFrame
{
    /// <summary>
    /// Property Grid class part
    /// </summary>
    public class PrpOpenFrame : TiPropertyGrid
    {
        /// <summary>
        /// Decides whether each item gets its own numbered subcategory or all rows hang directly
        /// under the root category.
        /// </summary>
        private bool _isMultiple;
        /// <summary>
        /// The caller's own list object, kept by reference in Populate; edits, adds and deletes act
        /// on it, and it is what ConfirmClicked receives.
        /// </summary>
        private ArrayList _tmpItemList;
        /// <summary>
        /// Passed to each new OpenFrameParser and to the address dialog.
        /// </summary>
        private bool _isEvoluted;
        /// <summary>
        /// When true the system row is read-only, so who stays as loaded.
        /// </summary>
        private bool _isWhoBlocked;

        /// <summary>
        /// Raised with the edited item list when the plugin form's confirm button is clicked.
        /// </summary>
        public event PrpConfirmClickedEventHandler ConfirmClicked;

        internal PrpOpenFrame()
        {
            //Plugins Form Event
            ((PluginsForm)OpenFrameUtility.PlugForm).ConfirmClicked +=
                new ConfirmClickedEventHandler(GetForm_ConfirmClicked);
            //Item Manager
            if (OpenFrameUtility.ItemManager != null)
            {
                // Add and delete handlers are hooked only when an item manager exists; without one
                // the list cannot grow or shrink from this grid.
                OpenFrameUtility.ItemManager.AddClicked +=
                    new AddClickedEventHandler(GetItemManager_AddClicked);
                OpenFrameUtility.ItemManager.DeleteClicked +=
                    new DeleteClickedEventHandler(GetItemManager_DeleteClicked);
            }
            ImgResourceManager = new ResourceManager("OpenFrame.MainResources", Assembly.GetExecutingAssembly());
            // Four image lists are made; list 0 becomes the grid's ImageList, from which the root
            // category takes image 0, and list 1 supplies the system row's value images.
            ImageListValues = new ImageList[4];
            for (int i = 0; i < ImageListValues.Length; i++)
                ImageListValues[i] = new ImageList();
            FillValuesIcons((Icon)ImgResourceManager.GetObject("gear"), 0, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("gear_connection"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("lightbulb"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("pda2_out"), 1, 1);
            ImageList = ImageListValues[0];
        }

        //Delete Events
        private void GetItemManager_DeleteClicked()
        {
            // DeleteItem removes the item that owns the currently selected row.
            DeleteItem();
        }
        //Add Events
        private void GetItemManager_AddClicked()
        {
            AddItem();
        }
        //Confirm Event
        private void GetForm_ConfirmClicked()
        {
            //Update Plugin OpenFrame
            ConfirmClicked(_tmpItemList);
        }

        /// <summary>
        /// Enum property refresh
        /// </summary>
        /// <param name="focusIndex"></param>
        public override void RePopulate(int focusIndex)
        {
            // Passing a null label and list to Populate keeps the current label, list and the
            // multiple, evoluted and who-blocked flags, so only the rows are rebuilt.
            Id = 0;
            Clear();
            Populate(null, null, focusIndex);
        }

        /// <summary>
        /// Generate PropertyGrid style
        /// </summary>
        /// <param name="label">Top property label text</param>
        /// <param name="tmpPluginsItemList">Plugins item list</param>
        /// <param name="focusIndex">Pre-select property</param>
        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex)
        {
            // Delegates to the full overload with the stored multiple flag and with isEvoluted and
            // isWhoBlocked false; those two are only stored when a list is passed.
            Populate(label, tmpPluginsItemList, focusIndex, _isMultiple, false, false, false);
        }

        /// <summary>
        /// Generate PropertyGrid style
        /// </summary>
        /// <param name="label">Top property label text</param>
        /// <param name="tmpPluginsItemList">Plugins item list</param>
        /// <param name="focusIndex">Pre-select property</param>
        /// <param name="isMultiple">Multiple property generating</param>
        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple)
        {
            Populate(label, tmpPluginsItemList, focusIndex, isMultiple, false, false, false);
        }

        /// <summary>
        /// Generate PropertyGrid style
        /// </summary>
        /// <param name="label">Top property label text</param>
        /// <param name="tmpPluginsItemList">Plugins item list</param>
        /// <param name="focusIndex">Pre-select property</param>
        /// <param name="isMultiple">Multiple property generating</param>
        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple,
                                      bool isPointToPoint)
        {
            // isPointToPoint is not passed on; the full overload receives false for it.
            Populate(label, tmpPluginsItemList, focusIndex, isMultiple, false, false, false);
        }
        /// <summary>
        /// Generate PropertyGrid style
        /// </summary>
        /// <param name="label">Top property label text</param>
        /// <param name="tmpPluginsItemList">Plugins item list</param>
        /// <param name="focusIndex">Pre-select property</param>
        /// <param name="isMultiple">Multiple property generating</param>
        public void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple,
                             bool isPointToPoint, bool isEvoluted, bool isWhoBlocked)
        {
            try
            {
                // A null label keeps the current one.
                if (label != null)
                    Label = label;
                // Flags and list are taken only when a list is given, so repopulating with a null
                // list reuses them; the first call must supply a list, or the Count below throws
                // and ends as a BTException.
                if (tmpPluginsItemList != null)
                {
                    _isMultiple = isMultiple;
                    _isEvoluted = isEvoluted;
                    _isWhoBlocked = isWhoBlocked;
                    _tmpItemList = new ArrayList();
                    // The grid keeps the caller's list object itself, not a copy.
                    _tmpItemList = tmpPluginsItemList;
                }
                // ElementNumber keeps this count until the next Populate; AddItem and DeleteItem
                // rely on it still holding the old count when they compute ids.
                ElementNumber = _tmpItemList.Count;
                //Remove button management
                if (isMultiple)
                {
                    // In multiple mode the item manager's remove button is enabled only while
                    // there is an item to remove.
                    if (ElementNumber == 0)
                        OpenFrameUtility.ItemManager.uiButtonRemove.Enabled = false;
                    else
                        OpenFrameUtility.ItemManager.uiButtonRemove.Enabled = true;
                }
                //Populating
                BeginUpdate();
                // The root category takes id 0, so item ids start at 1.
                RootEnum = AppendRootCategory(0, Label);
                RootEnum.Property.ImageIndex = 0;
                RootEnum.Property.Comment = OpenFrameUtility.RM.GetString(
                    (isMultiple) ? ("listOfOpenFrameDesc") : ("OpenFrameDesc"));

                for (int i = 0; i < ElementNumber; i++)
                {
                    // In single mode the rows go straight under the root, but their ids still
                    // follow i*10+2 onward, so the single item uses 2 to 6.
                    PropertyEnumerator subEnum;
                    //Add SubProp if multiple
                    if (_isMultiple)
                    {
                        // Each subcategory gets id i*10+1 and a label built from its 1-based
                        // number; the third item gets id 21 and the number 3.
                        subEnum = AppendSubCategory(RootEnum, (i * 10) + 1,
                                                    OpenFrameUtility.RM.GetString("OpenFrameInd",
                                                                                  (i + 1).ToString()));

                        subEnum.Property.Tag = "OK";
                    }
                    else
                        subEnum = RootEnum;
                    //Add props to SubProp
                    CommonPropertyAdds(i, subEnum);
                }
                EndUpdate();
                // Id was last set by CommonPropertyAdds to the last item's subcategory id, so Id+5
                // scrolls to that item's address row, e.g. 16 with two items.
                EnsureVisible(FindProperty(Id + 5));
            }
            catch (Exception exc)
            {
                // Same handling as the other handlers: BTExceptions pass through, anything else is
                // logged and wrapped with the cantGeneratePlugin message.
                OpenFrameUtility.LogException("[PrpOpenFrame][Populate]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Adds PropertyGrid items
        /// </summary>
        /// <param name="i">Array Index</param>
        /// <param name="subEnum">Parent item</param>
        private void CommonPropertyAdds(int i, PropertyEnumerator subEnum)
        {
            // Id becomes the item's subcategory id and each row below is Id plus an offset: +1
            // full value, +2 system, +3 command, +4 speed, +5 address. Item 2 gets 21 and then 22
            // to 26.
            Id = (i * 10) + 1;
            // Every entry in the list must be an OpenFrameItem, or this cast throws.
            OpenFrameParser tmpOpenFrameParser = ((OpenFrameItem)_tmpItemList[i]).ValueParser;
            //Global
            PropertyEnumerator tmpPropertyEnum = AppendManagedProperty(subEnum, Id + 1, OpenFrameUtility.RM.GetString("openFramePr"),
                                                        typeof(string), tmpOpenFrameParser.Value,
                                                        OpenFrameUtility.RM.GetString("openFramePrDesc"),
                                                        ReadOnlyAttribute.Yes);
            // The full value row is display only; the handlers refresh it with the parser's Value
            // after each change.
            tmpPropertyEnum.Property.Tag = "RO";
            tmpPropertyEnum.Property.Feel = GetRegisteredFeel("edit");
            //System
            tmpPropertyEnum = AppendManagedProperty(subEnum,
                                                    Id + 2,
                                                    OpenFrameUtility.RM.GetString("system"),
                                                    typeof(string),
                                                    FromWho(tmpOpenFrameParser.Who),
                                                    OpenFrameUtility.RM.GetString("systemDesc")
                                                );
            tmpPropertyEnum.Property.Tag = "OK";
            tmpPropertyEnum.Property.Value.ImageSize = new Size(16, 16);
            // The system row's choices come from OnDisplayedValuesNeeded row kind 3 and show icons
            // from the second image list.
            tmpPropertyEnum.Property.Value.ImageList = ImageListValues[1];
            tmpPropertyEnum.Property.Feel = GetRegisteredFeel("list");
            tmpPropertyEnum.Property.Value.ReadOnly = _isWhoBlocked;
            //Command type
            string cmdType = string.Empty;
            // Only who 0, 1 and 2 get a command text; any other number leaves the row empty, and a
            // non-numeric who makes int.Parse throw.
            switch (int.Parse(tmpOpenFrameParser.Who))
            {
                case 0: //0 - Scenario
                    cmdType = FromWhatScenario(tmpOpenFrameParser.What);
                    break;
                case 1: //1 - Lights
                    cmdType = FromWhatLights(tmpOpenFrameParser.What);
                    break;
                case 2: //2 - Automation
                    cmdType = FromWhatAutomation(tmpOpenFrameParser.What);
                    break;
            }
            // The command row's choices come from OnDisplayedValuesNeeded row kind 4 and depend on
            // who.
            tmpPropertyEnum = AppendManagedProperty(subEnum, Id + 3, OpenFrameUtility.RM.GetString("commandType"), typeof(string),
                                       cmdType, OpenFrameUtility.RM.GetString("commandTypeDesc")
                );
            tmpPropertyEnum.Property.Tag = "OK";
            tmpPropertyEnum.Property.Value.ImageSize = new Size(16, 16);
            tmpPropertyEnum.Property.Feel = GetRegisteredFeel("list");
            //Speed
            if (tmpOpenFrameParser.What.Contains("#"))
            {
                // The speed row exists only when what contains '#', e.g. "1#255"; otherwise offset
                // +4 is skipped, which is why a lighting command change rebuilds the item.
                tmpPropertyEnum = AppendManagedProperty(subEnum, Id + 4, OpenFrameUtility.RM.GetString("speed"), typeof(string),
                                           FromWhatLightsSpeed(tmpOpenFrameParser.What), OpenFrameUtility.RM.GetString("speedDesc")
                    );
                tmpPropertyEnum.Property.Tag = "OK";
                tmpPropertyEnum.Property.Value.ImageSize = new Size(16, 16);
                tmpPropertyEnum.Property.Feel = GetRegisteredFeel("list");
            }
            //Address
            tmpPropertyEnum = AppendManagedProperty(subEnum, Id + 5, OpenFrameUtility.RM.GetString("address"), typeof(string),
                                       tmpOpenFrameParser.Where, OpenFrameUtility.RM.GetString("addressDesc")
                );
            tmpPropertyEnum.Property.Tag = "OK";
            // The address row uses a button, so it is edited through OnPropertyButtonClicked and
            // the address dialog rather than a list.
            tmpPropertyEnum.Property.Feel = GetRegisteredFeel("button");
        }

        /// <summary>
        /// RePopulate property for reset Per item when change Who (connection poi)
        /// </summary>
        /// <param name="prpId"></param>
        private void RePopulateDevice(int prpId, int currentPrpId)
        {
            try
            {
                BeginUpdate();

                // prpId is the item's subcategory id, so (prpId-1)/10 is its index: 21 gives 2.
                int i = (prpId - 1) / 10;
                if (!_isMultiple)
                {
                    // Single mode has no subcategory, so the whole root (id 0) is deleted and
                    // rebuilt instead.
                    prpId = 0;
                    i = 0;
                }
                DeleteProperty(FindProperty(prpId));

                if (!_isMultiple)
                {
                    RootEnum = AppendRootCategory(0, Label);
                    RootEnum.Property.ImageIndex = 0;
                    RootEnum.Property.Comment = OpenFrameUtility.RM.GetString("OpenFrameDesc");
                }

                PropertyEnumerator subEnum;

                //Add SubProp if multiple
                if (_isMultiple)
                {
                    // The rebuilt subcategory is inserted in front of the next item's subcategory,
                    // so the item keeps its place among the others.
                    PropertyEnumerator nextItemCategory = FindProperty(((i + 1) * 10) + 1);
                    subEnum = InsertSubCategory(nextItemCategory, (i * 10) + 1,
                                               OpenFrameUtility.RM.GetString("OpenFrameInd",
                                                                            (i + 1).ToString()));

                    subEnum.Property.Tag = "OK";
                }
                else
                    subEnum = RootEnum;
                //Add props to SubProp
                CommonPropertyAdds(i, subEnum);
                EndUpdate();
                EnsureVisible(FindProperty(prpId));
                // The old row objects were deleted, so selection is restored by looking up the id
                // of the row that triggered the rebuild.
                SelectProperty(FindProperty(currentPrpId));
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][Populate]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Parse Who Value
        /// </summary>
        /// <param name="who"></param>
        /// <returns></returns>
        private string FromWho(string who)
        {
            // The order scenario, lighting, automation matches the system list in
            // OnDisplayedValuesNeeded, so the selected list index equals who.
            switch (int.Parse(who))
            {
                case 0: //0 - Scenario
                    return OpenFrameUtility.RM.GetString("scenario");
                case 1: //1 - Lights
                    return OpenFrameUtility.RM.GetString("lightening");
                case 2: //2 - Automation
                    return OpenFrameUtility.RM.GetString("automation");
                default:
                    return string.Empty;
            }
        }

        private string FromWhatAutomation(string what)
        {
            // what 0, 1 and 2 map to stop, up and down, the same order as the automation list, so
            // the selected index is written back unchanged as what.
            if (what == "0")
                return OpenFrameUtility.RM.GetString("stop");
            if (what == "1")
                return OpenFrameUtility.RM.GetString("up");
            if (what == "2")
                return OpenFrameUtility.RM.GetString("down");
            return string.Empty;
        }

        private string FromWhatScenario(string what)
        {
            // what is the 1-based scenario number and is given to the localized scenarioNum text
            // as its argument.
            return OpenFrameUtility.RM.GetString("scenarioNum", what);
        }

        private string FromWhatLights(string what)
        {
            // Plain values: 0 is off, 1 is on, anything else is a dimmer level shown as what*10
            // percent, e.g. "7" shows 70. With '#' only the first character decides between off
            // and on with speed.
            if (!what.Contains("#"))
            {
                if (what == "0")
                    return OpenFrameUtility.RM.GetString("off");
                if (what == "1")
                    return OpenFrameUtility.RM.GetString("on");
                return OpenFrameUtility.RM.GetString("dimmerPrc", (Int32.Parse(what)*10).ToString());
            }
            if (what.Substring(0, 1) == "0")
                return OpenFrameUtility.RM.GetString("offWithSpeed");
            if (what.Substring(0, 1) == "1")
                return OpenFrameUtility.RM.GetString("onWithSpeed");
            return string.Empty;
        }

        private string FromWhatLightsSpeed(string what)
        {
            // Returns the text after the two-character prefix: "1#255" gives "255".
            if (what.Contains("#"))
                return what.Substring(2);
            return string.Empty;
        }

        /// <summary>
        /// To fill list part
        /// </summary>
        /// <param name="e"></param>
        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);
                //get property id
                int propertyId = e.PropertyEnum.Property.Id;
                // The row kind is the id's last digit: 24 gives 4, the command row.
                int rowKind = int.Parse(propertyId.ToString().Substring(propertyId.ToString().Length - 1, 1));

                string[] items = null;
                switch (rowKind)
                {
                    // List index 0, 1 and 2 becomes who when chosen, so the order must match
                    // FromWho.
                    case 3: //W
                        items = new[]
                                    {
                                        OpenFrameUtility.RM.GetString("scenario"),
                                        OpenFrameUtility.RM.GetString("lightening"),
                                        OpenFrameUtility.RM.GetString("automation")
                                    };
                        break;
                    case 4: //W
                        // Command row ids end in 4, so (propertyId - 4) / 10 gives the item index: 24
                        // gives 2.
                        int itemIndex = (propertyId - 4)/10;
                        // The command list depends on the item's current who.
                        int who = int.Parse(((OpenFrameItem) _tmpItemList[itemIndex]).ValueParser.Who);
                        switch (who)
                        {
                            case 0: //Scenario
                                // Scenarios 1 to 32 at indexes 0 to 31; OnPropertyChanged stores
                                // the index plus one as what.
                                items = new string[32];
                                for (int i = 1; i <= 32; i++)
                                    items[i - 1] = OpenFrameUtility.RM.GetString("scenarioNum", i.ToString());
                                break;
                            case 1: //Lights
                                // Thirteen lighting entries: off, off with speed, on, on with
                                // speed, then dimmer levels; OnPropertyChanged maps these indexes
                                // back to what.
                                items = new string[13];
                                items[0] = OpenFrameUtility.RM.GetString("off");
                                items[1] = OpenFrameUtility.RM.GetString("offWithSpeed");
                                items[2] = OpenFrameUtility.RM.GetString("on");
                                items[3] = OpenFrameUtility.RM.GetString("onWithSpeed");
                                // i from 2 to 10 fills indexes 4 to 12 with 20% to 100%; i = 2
                                // puts 20% at index 4.
                                for (int i = 2; i <= 10; i++)
                                    items[i + 2] = OpenFrameUtility.RM.GetString("dimmerPrc", (i*10).ToString());
                                break;
                            case 2: //Automation
                                items = new string[3];
                                items[0] = OpenFrameUtility.RM.GetString("stop");
                                items[1] = OpenFrameUtility.RM.GetString("up");
                                items[2] = OpenFrameUtility.RM.GetString("down");
                                break;
                        }
                        break;
                    case 5: //A
                        // Speed choices 0 to 255, so the selected index is the speed itself.
                        items = new string[256];
                        for (int i = 0; i <= 255; i++)
                            items[i] = i.ToString();
                        break;
                    default:
                        // Other rows have no list, so DisplayedValues stays as the base set it.
                        return;
                }
                e.DisplayedValues = items;
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][OnDisplayedValuesNeeded]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Property changed
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);
                //get property id
                int propertyId = e.PropertyEnum.Property.Id;
                int rowKind = int.Parse(propertyId.ToString().Substring(propertyId.ToString().Length - 1, 1));
                int i; //index value holder
                // Each case reads the choice from the in-place list's SelectedIndex, whose meaning
                // follows the list order built in OnDisplayedValuesNeeded.
                switch (rowKind)
                {
                    // A new who comes with fresh defaults: scenario gets where "01" and what "1",
                    // automation where "0" and what "1", lighting where "0" and what "0". Each
                    // setter regenerates the full value, so it passes through mixed states until
                    // the last call.
                    case 3: //W
                        // The system row id ends in 3, so (propertyId - 3) / 10 is the item index.
                        i = (propertyId - 3) / 10;
                        //Update value
                        ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWho(
                            ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString());
                        //Special cases
                        if (((PropInPlaceList)InPlaceControl).SelectedIndex == 0) //Scenario
                        {
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhere("01");
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat("1");
                        } else if (((PropInPlaceList)InPlaceControl).SelectedIndex == 2) //Automation
                        {
                            //Take care that boxes should contain this address where 
                            //are connecting actuators - it could be definig by installer.
                            //But default value is 0
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhere("0");
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat("1");
                        }
                        else if (((PropInPlaceList) InPlaceControl).SelectedIndex == 1) //Lights
                        {
                            //Take care that boxes should contain this address where 
                            //are connecting actuators - it could be definig by installer.
                            //But default value is 0
                            ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhere("0");
                            ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhat("0");
                        }
                        // Changing who changes which rows and lists apply, so the item is rebuilt
                        // from its subcategory id (propertyId - 2).
                        RePopulateDevice(propertyId - 2, propertyId);
                        break;
                    case 4: //A
                        // The command row id ends in 4, so (propertyId - 4) / 10 gives the item index.
                        i = (propertyId - 4) / 10;
                        // Scenario and automation only refresh the full value row (id i*10+2);
                        // lighting rebuilds the item, because choosing or dropping a speed adds or
                        // removes the speed row.
                        switch (int.Parse(((OpenFrameItem)_tmpItemList[i]).ValueParser.Who))
                        {
                            case 0: //Scenario
                                 ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat(
                                    (((PropInPlaceList)InPlaceControl).SelectedIndex + 1).ToString());
                                FindProperty(i * 10 + 2).Property.Value.SetValue(
                                    ((OpenFrameItem)_tmpItemList[i]).ValueParser.Value);
                                break;
                            // Lighting indexes map as 0 to "0", 1 to "0#255", 2 to "1", 3 to
                            // "1#255", and 4 to 12 to index-2; index 4 stores "2", shown as 20%.
                            // The with-speed choices start at speed 255.
                            case 1: //Lights
                                //Special cases
                                if (((PropInPlaceList)InPlaceControl).SelectedIndex == 0) //Off
                                {
                                    ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat("0");
                                } else
                                    if (((PropInPlaceList) InPlaceControl).SelectedIndex == 2) //On
                                    {
                                        ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhat("1");
                                    } else
                                        if (((PropInPlaceList) InPlaceControl).SelectedIndex == 1) //Off with speed
                                        {
                                            ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhat("0#255");
                                        }
                                        else
                                            if (((PropInPlaceList) InPlaceControl).SelectedIndex == 3) //On with speed
                                            {
                                                ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhat("1#255");
                                            }
                                            else
                                            {
                                                ((OpenFrameItem) _tmpItemList[i]).ValueParser.SetWhat(
                                                    (((PropInPlaceList) InPlaceControl).SelectedIndex - 2).ToString());
                                            }
                                // propertyId-3 is the item's subcategory id: 24 gives 21.
                                RePopulateDevice(propertyId - 3, propertyId);
                                break;
                            case 2: //Automation
                                 ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat(
                                    (((PropInPlaceList)InPlaceControl).SelectedIndex).ToString());
                                FindProperty(i * 10 + 2).Property.Value.SetValue(
                                    ((OpenFrameItem)_tmpItemList[i]).ValueParser.Value);
                                break;
                        }
                        break;
                    // Speed row: keeps the first two characters of what, the on/off digit and '#',
                    // and appends the chosen speed, so "1#255" with index 100 becomes "1#100".
                    case 5:
                        // (propertyId - 4) / 10 still gives the right index for 5: 15 gives 1 by
                        // integer division.
                        i = (propertyId - 4) / 10;
                        ((OpenFrameItem)_tmpItemList[i]).ValueParser.SetWhat(
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.What.Substring(0, 2) +
                            ((PropInPlaceList)InPlaceControl).SelectedIndex);
                        // The full value row (id i*10+2) shows the regenerated string.
                        FindProperty(i * 10 + 2).Property.Value.SetValue(
                            ((OpenFrameItem)_tmpItemList[i]).ValueParser.Value);
                        break;
                }
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][OnPropertyChanged]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Property button clicked
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);
                //Get value
                int propertyId = e.PropertyEnum.Property.Id;
                // The row's current address is both the dialog's start value and the baseline for
                // detecting a change.
                string oriValue = e.PropertyEnum.Property.Value.GetValue() as string;
                string prevValue = oriValue;
                //Address
                int i = ((((propertyId - 6) / 10)));
                ArrayList strList = new ArrayList();

                // The dialog is set up as in OpenFrameParser.GetDescription, with the fifth flag
                // true only when who is 0.
                AutomationAddressUtility automationAddress =
                    new AutomationAddressUtility(
                        OpenFrameUtility.Lang,
                        false,
                        1,
                        AddressType.OPEN,
                        int.Parse(((OpenFrameItem)_tmpItemList[i]).ValueParser.Who) == 0 ? true : false,
                        false,
                        _isEvoluted);
                strList.Add(oriValue);
                automationAddress.SetValues(strList);
                automationAddress.Show();
                // Cancel leaves both the row and the item untouched.
                if (automationAddress.GetResponse() == Response.Cancel)
                    return;
                strList = automationAddress.GetValues();
                oriValue = strList[0] as string;
                // Nothing is written unless the dialog returned a different address.
                if (oriValue != prevValue)
                {
                    // The row is updated first, then the new where goes into the parser, and the
                    // full value row (itemIndex*10+2) shows the regenerated string.
                    e.PropertyEnum.Property.Value.SetValue(oriValue);
                    e.PropertyChanged = true;
                    //Address
                    int itemIndex = (propertyId - 6)/10;
                    ((OpenFrameItem) _tmpItemList[itemIndex]).ValueParser.SetWhere(oriValue);
                    //Change light value
                    FindProperty(itemIndex*10 + 2).Property.Value.SetValue(((OpenFrameItem) _tmpItemList[itemIndex]).ValueParser.Value);
                }
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][OnPropertyClicked]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Add new item - called from external source
        /// </summary>
        private void AddItem()
        {
            try
            {
                // The new item is parsed from OpenFrameUtility._defaultValue with the grid's
                // evoluted flag.
                _tmpItemList.Add(new OpenFrameItem(new OpenFrameParser(OpenFrameUtility._defaultValue, _isEvoluted)));
                // ElementNumber still holds the count before the add, so this is the new item's
                // system row: with 2 items it is 23, and its address row 26.
                int id = (10*ElementNumber) + 3;
                // RePopulate rebuilds the grid from the longer list and updates ElementNumber.
                RePopulate(id);
                EnsureVisible(FindProperty(id + 3));
                Focus();
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][AddItem]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }

        /// <summary>
        /// Define removed item - called from external source
        /// </summary>
        private void DeleteItem()
        {
            try
            {
                //Get property id
                int prpId = SelectedPropertyEnumerator.Property.Id;
                // The selected row's last digit tells which row of its item it is.
                string rowKind = prpId.ToString().Substring(prpId.ToString().Length - 1, 1);
                int i = 0;
                // Nothing happens when there are no items or when the root (id 0) is selected.
                if (ElementNumber > 0 && prpId > 0)
                {
                    // Each case subtracts the last digit, which amounts to id/10: 24 gives item 2.
                    // Digits 0, 8 and 9 leave index 0.
                    switch (rowKind)
                    {
                            //Get element number
                        case "1":
                            i = (prpId - 1)/10;
                            break;
                        case "2":
                            i = (prpId - 2)/10;
                            break;
                        case "3":
                            i = (prpId - 3)/10;
                            break;
                        case "4":
                            i = (prpId - 4)/10;
                            break;
                        case "5":
                            i = (prpId - 5)/10;
                            break;
                        case "6":
                            i = (prpId - 6)/10;
                            break;
                        case "7":
                            i = (prpId - 7)/10;
                            break;
                    }
                    //Remove Item from array list
                    _tmpItemList.RemoveAt(i);
                    //Repopulate
                    int id = (10*(ElementNumber - 2)) + 3;
                    // ElementNumber still holds the count before removal, so id is the system row
                    // of the item that is now last: with 3 items it is 13, item index 1.
                    RePopulate(id);
                    EnsureVisible(FindProperty(id + 2));
                    Focus();
                }
            }
            catch (Exception exc)
            {
                OpenFrameUtility.LogException("[PrpOpenFrame][DeleteItem]", exc);
                if (exc is BTException) //To not overwrite handled exception
                    throw;
                else
                    throw new BTException(OpenFrameUtility.RM.GetString("cantGeneratePlugin"), exc);
            }
        }
    }
}
