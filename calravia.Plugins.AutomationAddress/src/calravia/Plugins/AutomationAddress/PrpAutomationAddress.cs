/*
 * Shows a list of automation addresses in a property grid, with one block of rows per address, and
 * writes the user's dropdown choices back into each address's parser. Populate stores the list and
 * settings. It then builds rows whose ids encode item and field as index * 10 + field, where the
 * field is 2 address, 3 A, 4 PL, 5 level, 6 I1 and 7 I2. OnDisplayedValuesNeeded and
 * OnPropertyChanged both decode the last digit of an id: one to build a dropdown, the other to
 * turn the selected position back into a value, so the two must agree on list order and starting
 * values. Edits to A or level, and any edit in single mode, call RePopulate, which clears the grid
 * and rebuilds it from the stored list. The item manager's add and delete buttons change the list
 * and rebuild, and the plugin form's confirm is validated here before ConfirmClicked passes the
 * list on.
 */
using System;
using calravia.common.Exceptions;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using VisualHint.SmartPropertyGrid;
using System.ComponentModel;
using System.Resources;
using System.Reflection;


namespace calravia.Plugins.AutomationAddress
{

    /// <summary>
    /// Signature of ConfirmClicked, which receives the stored address list after every item has
    /// passed the checks in GetForm_ConfirmClicked.
    /// </summary>
    public delegate void PrpConfirmClickedEventHandler(ArrayList tmpItemList);

    /// <summary>
    /// The rows are a view of _tmpItemList: edits go into the items' parsers, and then either the
    /// whole grid is rebuilt or only the edited item's address row is refreshed.
    /// </summary>
    public class PrpAutomationAddress : TiPropertyGrid
    {

        public event PrpConfirmClickedEventHandler ConfirmClicked;

        #region Private Variables
        /// <summary>
        /// Chooses the A dropdown contents and the icon lists; it is stored only when Populate
        /// receives a non-null list.
        /// </summary>
        private AddressType _addressType;
        /// <summary>
        /// When true, each address gets its own subcategory row, and Populate enables or disables
        /// the item manager's add and remove buttons.
        /// </summary>
        private bool _isMultiple;
        /// <summary>
        /// When true, the actuator-style A dropdown holds numbers only, without the trailing gen,
        /// amb and gr entries.
        /// </summary>
        private bool _isPointToPoint;
        /// <summary>
        /// Assigned by reference from the list passed to Populate, so edits made in the grid change
        /// the caller's items directly.
        /// </summary>
        private ArrayList _tmpItemList;
        /// <summary>
        /// Selects the wider ranges: A and PL number lists start at 0 instead of 1, PL goes up to
        /// 15 (or 255 for GR), and the confirm check rejects A and PL both 0.
        /// </summary>
        private bool _isEvoluted;
        #endregion Private Variables

        #region Construct and Destruct
        /// <summary>
        /// Hooks the plugin form's confirm and, when an item manager exists, its add and delete
        /// buttons, then loads icons into eight image lists that Populate assigns to the dropdown
        /// rows.
        /// </summary>
        internal PrpAutomationAddress()
        {

            ((PluginsForm)AutomationAddressUtility.PlugForm).ConfirmClicked += new
    ConfirmClickedEventHandler(GetForm_ConfirmClicked);

            if (PluginsUtility.GetItemManager != null)
            {
                PluginsUtility.GetItemManager.AddClicked += new
                    AddClickedEventHandler(GetItemManager_AddClicked);
                PluginsUtility.GetItemManager.DeleteClicked += new
                    DeleteClickedEventHandler(GetItemManager_DeleteClicked);
            }

            ImgResourceManager = new ResourceManager("AutomationAddress.MainResources", Assembly.GetExecutingAssembly());

            // The eight lists are referred to by fixed index 0 to 7 in Populate.
            ImageListValues = new ImageList[8];
            for (int i = 0; i < ImageListValues.Length; i++)
            {
                ImageListValues[i] = new ImageList();
            }

            // The third arguments add up per list to the length of the dropdown that uses it. List
            // 1 gets 2 for the level list, list 2 gets 9+1+1+1 = 12 for the non-evoluted actuator
            // A list, and list 3 gets 16 for the evoluted PL list. List 4 gets 14 for the evoluted
            // A list, list 5 gets 10, list 6 gets 3 for gen, amb and gr, and list 7 gets 255 for
            // GR groups.
            FillValuesIcons((Icon)ImgResourceManager.GetObject("gear"), 0, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("cube_green"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("cube_blue_add"), 1, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 2, 9);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint_selection"), 2, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint"), 2, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("elements_selection"), 2, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 3, 16);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 4, 11);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint_selection"), 4, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint"), 4, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("elements_selection"), 4, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 5, 10);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint_selection"), 6, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("breakpoint"), 6, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("elements_selection"), 6, 1);
            FillValuesIcons((Icon)ImgResourceManager.GetObject("element"), 7, 255);

            // The root row's ImageIndex 0, set in Populate, is taken from this list.
            ImageList = ImageListValues[0];
        }

        /// <summary>
        /// Wired to the item manager's remove button; removes the item that owns the selected row.
        /// </summary>
        private void GetItemManager_DeleteClicked()
        {
            DeleteItem();
        }

        /// <summary>
        /// Wired to the item manager's add button; appends a default address and rebuilds.
        /// </summary>
        private void GetItemManager_AddClicked()
        {
            AddItem();
        }

        /// <summary>
        /// Validates every stored address before passing the list on; Populate must already have
        /// stored a list.
        /// </summary>
        private void GetForm_ConfirmClicked()
        {
            // Counts items from 0, but the messages show index + 1, so the first address is
            // reported as 1.
            int index = 0;
            foreach (AutomationAddressItem addressItem in _tmpItemList)
            {
                // A numeric address at level 4 whose I1 equals A and whose I2 equals PL is
                // refused; for example, A 3, PL 5, I1 3, I2 5 fails here.
                if (addressItem.ValueParser.AAutoType == AAutoType.Numeric &&
                    addressItem.ValueParser.A == addressItem.ValueParser.I1 &&
                    addressItem.ValueParser.PL == addressItem.ValueParser.I2 &&
                    addressItem.ValueParser.LIV == 4)
                {
                    MessageBox.Show(AutomationAddressUtility.RM.GetString("indAndAtt", index + 1),
                        AutomationAddressUtility.RM.GetString("error"), 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Returning skips ConfirmClicked, so nothing is passed on while any item
                    // fails.
                    return;
                }

                // Checked only for evoluted addresses, whose A and PL number lists both start at
                // 0.
                if (addressItem.ValueParser.A == 0 && addressItem.ValueParser.PL == 0 && _isEvoluted)
                {
                    MessageBox.Show(AutomationAddressUtility.RM.GetString("addZero", index + 1),
                        AutomationAddressUtility.RM.GetString("error"), 
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                index++;
            }

            // Reached only when no item failed either check.
            ConfirmClicked(_tmpItemList);
        }
        #endregion Construct and Destruct

        #region Public Methods

        /// <summary>
        /// Rebuilds every row from the stored list and settings, then focuses the row whose id is
        /// focusIndex.
        /// </summary>
        public override void RePopulate(int focusIndex)
        {
            // With Id back at 0 the root gets id 0 again, so item rows get the same ids as before
            // and focusIndex still names the intended row.
            base.Id = 0;

            base.Clear();

            // A null label and list keep the stored label, list and flags. The overload chain
            // passes undefined and non-evoluted, but those values are stored only when a list is
            // given.
            Populate(null, null, focusIndex);
        }

        /// <summary>
        /// The shorter overloads reuse the stored multiple and point-to-point flags and pass
        /// AddressType.undefined and non-evoluted to the full overload.
        /// </summary>
        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex)
        {
            Populate(label, tmpPluginsItemList, focusIndex, _isMultiple, _isPointToPoint);
        }

        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple)
        {
            Populate(label, tmpPluginsItemList, focusIndex, isMultiple, _isPointToPoint);
        }

        public override void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple, bool isPointToPoint)
        {
            Populate(label, tmpPluginsItemList, focusIndex, isMultiple, AddressType.undefined, isPointToPoint, false);
        }

        /// <summary>
        /// Stores the settings and list, builds the row blocks, selects the focus row and scrolls
        /// it into view. Any failure is logged and surfaced as a BTException.
        /// </summary>
        public void Populate(string label, ArrayList tmpPluginsItemList, int focusIndex, bool isMultiple, AddressType addressType, bool isPointToPoint, bool isEvoluted)
        {
            try
            {

                if (label != null)
                {
                    base.Label = label;
                }

                // Settings change only together with a new list. A null list means rebuild the
                // current one, which an earlier call must have set, or the Count read below fails.
                if (tmpPluginsItemList != null)
                {
                    _addressType = addressType;
                    _isMultiple = isMultiple;
                    _isPointToPoint = isPointToPoint;
                    _isEvoluted = isEvoluted;
                    _tmpItemList = new ArrayList();
                    _tmpItemList = tmpPluginsItemList;
                }

                base.ElementNumber = _tmpItemList.Count;

                // Uses the parameter rather than the stored flag; RePopulate passes the stored
                // flag, so both agree on rebuilds.
                if (isMultiple)
                {
                    // Remove is disabled when the list is empty.
                    if (base.ElementNumber == 0)
                    {
                        PluginsUtility.GetItemManager.uiButtonRemove.Enabled = false;
                    }
                    else
                    {
                        PluginsUtility.GetItemManager.uiButtonRemove.Enabled = true;
                    }

                    // Add is disabled once there are 16 addresses, which caps the list at 16.
                    if (base.ElementNumber < 16)
                    {
                        PluginsUtility.GetItemManager.uiButtonAdd.Enabled = true;
                    }
                    else
                    {
                        PluginsUtility.GetItemManager.uiButtonAdd.Enabled = false;
                    }
                }

                // Rows are appended between BeginUpdate and EndUpdate, so the grid redraws once
                // after the whole tree is built.
                base.BeginUpdate();

                PropertyEnumerator selectedRow;
                PropertyEnumerator propEnum;

                // Id is 0 here after RePopulate, so the root gets id 0, and Id moves on to 1.
                RootEnum = base.AppendRootCategory(base.Id++, base.Label);
                RootEnum.Property.ImageIndex = 0;
                // The root comment switches between the list description and the single-address
                // description.
                RootEnum.Property.Comment = AutomationAddressUtility.RM.GetString(isMultiple ? "listOfAutomationAddressDesc" : "automationAddressDesc");

                for (int index = 0; index < base.ElementNumber; index++)
                {

                    // Every item's ids start at index * 10 + 1. For item 2 the rows are 21
                    // subcategory, 22 address, 23 A, 24 PL, 25 level, 26 I1 and 27 I2, and the
                    // last digit names the field that the event handlers decode.
                    base.Id = index * 10 + 1;
                    AutomationAddressParser aa_tmp = ((AutomationAddressItem)_tmpItemList[index]).ValueParser;

                    if (_isMultiple)
                    {
                        selectedRow = base.AppendSubCategory(RootEnum, base.Id++, AutomationAddressUtility.RM.GetString("automationAddressInd", (index + 1).ToString()));
                        selectedRow.Property.Tag = "OK";
                    }
                    else
                    {
                        // In single mode the rows go directly under the root, but Id still
                        // advances so the address row keeps offset 2.
                        selectedRow = RootEnum;
                        base.Id++;
                    }

                    // Read-only composed address string. When no rebuild happens,
                    // OnPropertyChanged refreshes it at id index * 10 + 2.
                    propEnum = base.AppendManagedProperty(
                        selectedRow,
                        base.Id++,
                        AutomationAddressUtility.RM.GetString("address"),
                        typeof(System.String),
                        aa_tmp.Value,
                        AutomationAddressUtility.RM.GetString("addressDesc"),
                        new Attribute[] { ReadOnlyAttribute.Yes }
                    );
                    propEnum.Property.Tag = "RO";
                    propEnum.Property.Feel = base.GetRegisteredFeel("edit");

                    // Stays empty when the type is AAutoType.Undefined, since no case below
                    // matches.
                    string AValue = String.Empty;

                    switch (aa_tmp.AAutoType)
                    {
                        case AAutoType.Numeric:
                            AValue = aa_tmp.A.ToString();
                            break;
                        case AAutoType.GEN:
                            AValue = AutomationAddressUtility.RM.GetString("gen");
                            break;
                        case AAutoType.AMB:
                            AValue = AutomationAddressUtility.RM.GetString("amb");
                            break;
                        case AAutoType.GR:
                            AValue = AutomationAddressUtility.RM.GetString("gr");
                            break;
                    }

                    // The A row uses the list feel, so its choices come from
                    // OnDisplayedValuesNeeded offset 3.
                    propEnum = base.AppendManagedProperty(
                        selectedRow,
                        base.Id++,
                        AutomationAddressUtility.RM.GetString("a"),
                        typeof(System.String),
                        AValue,
                        AutomationAddressUtility.RM.GetString("aDesc")
                    );
                    propEnum.Property.Tag = "OK";
                    propEnum.Property.Value.ImageSize = new Size(16, 16);
                    propEnum.Property.Feel = base.GetRegisteredFeel("list");

                    // The icon list matches the A dropdown: non-evoluted scenario uses list 5 (10
                    // values), non-evoluted actuator uses list 2 (12 entries), and
                    // groupOfActuators uses list 6 (3 entries). Undefined, lightManagement and
                    // OPEN get no image list.
                    switch (_addressType)
                    {
                        case AddressType.scenario:
                            if (_isEvoluted)
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[4];
                            }
                            else
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[5];
                            }
                            break;
                        case AddressType.actuator:
                            if (_isEvoluted)
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[4];
                            }
                            else
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[2];
                            }
                            break;
                        case AddressType.groupOfActuators:
                            propEnum.Property.Value.ImageList = ImageListValues[6];
                            break;
                    }

                    // GEN has no PL row, but Id still advances so the level row keeps offset 5 and
                    // the handlers still decode it.
                    if (aa_tmp.AAutoType == AAutoType.GEN)
                    {
                        base.Id++;
                    }
                    else
                    {
                        
                        propEnum = base.AppendManagedProperty(
                            selectedRow,
                            base.Id++,
                            AutomationAddressUtility.RM.GetString("pl"),
                            typeof(System.String),
                            aa_tmp.PL.ToString(),
                            AutomationAddressUtility.RM.GetString("plDesc")
                        );
                        propEnum.Property.Tag = "OK";
                        propEnum.Property.Value.ImageSize = new Size(16, 16);
                        propEnum.Property.Feel = base.GetRegisteredFeel("list");
                        // Evoluted GR uses list 7, with 255 icons for PL 1 to 255; the other PL
                        // lists use list 3.
                        if (_isEvoluted)
                        {
                            if (aa_tmp.AAutoType == AAutoType.GR)
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[7];
                            }
                            else
                            {
                                propEnum.Property.Value.ImageList = ImageListValues[3];
                            }
                        }
                        else
                        {
                            propEnum.Property.Value.ImageList = ImageListValues[3];
                        }
                    }

                    // The level row is present for every item, at offset 5.
                    propEnum = base.AppendManagedProperty(
                        selectedRow,
                        base.Id++,
                        AutomationAddressUtility.RM.GetString("level"),
                        typeof(System.String),
                        FromParserLevel(aa_tmp.LIV),
                        AutomationAddressUtility.RM.GetString("levelDesc")
                    );
                    propEnum.Property.Tag = "OK";
                    propEnum.Property.Value.ImageSize = new Size(16, 16);
                    propEnum.Property.Value.ImageList = ImageListValues[1];
                    propEnum.Property.Feel = base.GetRegisteredFeel("list");

                    // The I1 and I2 rows, at offsets 6 and 7, exist only at level 4, so the
                    // rebuild after a level change adds or removes them.
                    if (aa_tmp.LIV == 4)
                    {
                        propEnum = base.AppendManagedProperty(
                            selectedRow,
                            base.Id++,
                            AutomationAddressUtility.RM.GetString("i1"),
                            typeof(System.String),
                            aa_tmp.I1.ToString(),
                            AutomationAddressUtility.RM.GetString("i1Desc")
                        );
                        propEnum.Property.Tag = "OK";
                        propEnum.Property.Value.ImageSize = new Size(16, 16);
                        propEnum.Property.Value.ImageList = ImageListValues[3];
                        propEnum.Property.Feel = base.GetRegisteredFeel("list");

                        propEnum = base.AppendManagedProperty(
                            selectedRow,
                            base.Id++,
                            AutomationAddressUtility.RM.GetString("i2"),
                            typeof(System.String),
                            aa_tmp.I2.ToString(),
                            AutomationAddressUtility.RM.GetString("i2Desc")
                        );
                        propEnum.Property.Tag = "OK";
                        propEnum.Property.Value.ImageSize = new Size(16, 16);
                        // The I2 icons follow the I2 list length: 15 values when evoluted, 9
                        // otherwise.
                        if (_isEvoluted)
                        {
                            propEnum.Property.Value.ImageList = ImageListValues[3];
                        }
                        else
                        {
                            propEnum.Property.Value.ImageList = ImageListValues[2];
                        }

                        propEnum.Property.Feel = base.GetRegisteredFeel("list");
                    }
                }

                base.EndUpdate();

                // focusIndex must name a row that exists after the rebuild, since its enumerator
                // is selected directly.
                base.SelectProperty(base.FindProperty(focusIndex).GetVisibleDeepEnumerator());

                // The last digit of a row id tells which field of an address it is. Adding (7 -
                // fieldOffset) jumps to the I2 row (offset 7) of the same address, so the whole block
                // stays in view. For example, focus 23 gives fieldOffset 3 and 23 + 4 = 27. That row
                // exists only at level 4, so otherwise the focused row itself is used.
                int fieldOffset = int.Parse(focusIndex.ToString().Substring(focusIndex.ToString().Length - 1, 1));

                if (base.FindProperty(focusIndex + (7 - fieldOffset)).Property != null)
                {
                    base.EnsureVisible(base.FindProperty(focusIndex + (7 - fieldOffset)).GetVisibleDeepEnumerator());
                }
                else
                {
                    base.EnsureVisible(base.FindProperty(focusIndex).GetVisibleDeepEnumerator());
                }
            }
            catch (Exception e)
            { 
                // Each method here logs with its own tag, rethrows a BTException unchanged, and
                // wraps any other exception in a BTException carrying the cantGeneratePlugin
                // message.
                AutomationAddressUtility.LogException("[PrpAutomationAddress][Populate]", e);
              
                if (e is BTException)
                {
                    throw;
                }
                throw new BTException(AutomationAddressUtility.RM.GetString("cantGeneratePlugin"), e);
            }
        }

        /// <summary>
        /// Maps level 3 and level 4 to the same two localized strings the level dropdown lists.
        /// Other levels, or any exception during lookup, give an empty string.
        /// </summary>
        string FromParserLevel(int liv)
        {
            string result;
            try
            {
                switch (liv)
                {
                    case 3:
                        result = AutomationAddressUtility.RM.GetString("level3");
                        break;
                    case 4:
                        result = AutomationAddressUtility.RM.GetString("level4");
                        break;
                    default:
                        result = string.Empty;
                        break;
                }
            }
            catch
            {
                result = string.Empty;
            }
            return result;
        }

        #endregion Public Methods


        #region Protected Methods
        /// <summary>
        /// Supplies the dropdown strings for the row being edited, chosen by the last digit of its
        /// id. The position of each string is what OnPropertyChanged later reads as SelectedIndex,
        /// so both methods must keep the same order and starting values.
        /// </summary>
        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);

                string[] dValues;

                int propId = e.PropertyEnum.Property.Id;
                // Last decimal digit of the id; for example, 47 gives 7, the I2 row of item 4.
                int fieldOffset = int.Parse(propId.ToString().Substring(propId.ToString().Length - 1, 1));
                switch (fieldOffset)
                {
                    case 3:
                        switch (_addressType)
                        {
                            case AddressType.scenario:
                                // Scenario A values are 0 to 9, or 0 to 10 when evoluted, so the
                                // position equals the value.
                                dValues = new string[_isEvoluted ? 11 : 10];
                                for (int i = 0; i < dValues.Length; i++)
                                {
                                    dValues[i] = i.ToString();
                                }
                                break;
                            case AddressType.groupOfActuators:
                                // The order gen, amb, gr matters: OnPropertyChanged treats index 0
                                // as GEN and index 1 as AMB.
                                dValues = new string[3];
                                dValues[0] = AutomationAddressUtility.RM.GetString("gen");
                                dValues[1] = AutomationAddressUtility.RM.GetString("amb");
                                dValues[2] = AutomationAddressUtility.RM.GetString("gr");
                                break;
                            case AddressType.actuator:
                            default:
                                // Point-to-point gives 9 entries (1 to 9), or 11 when evoluted (0
                                // to 10). Otherwise three named entries follow, giving 12 entries
                                // (1 to 9, gen, amb, gr) or 14 (0 to 10, gen, amb, gr).
                                dValues = new string[_isPointToPoint ? (_isEvoluted ? 11 : 9) : (_isEvoluted ? 14 : 12)];
                                // The number loops below stop before the slots kept for the three
                                // named entries.
                                int namedEntryCount = _isPointToPoint ? 0 : 3;
                                if (_isEvoluted)
                                {
                                    for (int i = 0; i < dValues.Length - namedEntryCount; i++)
                                    {
                                        dValues[i] = i.ToString();
                                    }
                                }
                                else
                                {
                                    // Non-evoluted numbers start at 1, so slot i - 1 holds i; for
                                    // 12 entries the loop writes 1 to 9 into slots 0 to 8.
                                    for (int i = 1; i <= dValues.Length - namedEntryCount; i++)
                                    {
                                        dValues[i - 1] = i.ToString();
                                    }
                                }
                                if (!_isPointToPoint)
                                {
                                    // The named entries always take the last three slots, after
                                    // the numbers.
                                    dValues[dValues.Length - 3] = AutomationAddressUtility.RM.GetString("gen");
                                    dValues[dValues.Length - 2] = AutomationAddressUtility.RM.GetString("amb");
                                    dValues[dValues.Length - 1] = AutomationAddressUtility.RM.GetString("gr");
                                }
                                break;
                        }
                        break;
                    case 4:
                        // Recovers the item from the PL row id, for example id 34 gives (34 - 4) /
                        // 10 = 3, because the PL list depends on that item's type.
                        int itemIndex = (propId - 4) / 10;
                        AAutoType type = ((AutomationAddressItem)_tmpItemList[itemIndex]).ValueParser.AAutoType;

                        if (_isEvoluted)
                        {
                            // Evoluted PL lists are 0 to 10 for AMB, 1 to 255 for GR and 0 to 15
                            // otherwise; non-evoluted lists are always 1 to 9.
                            if (type == AAutoType.AMB)
                            {
                                dValues = new string[11];
                                for (int i = 0; i < dValues.Length; i++)
                                {
                                    dValues[i] = i.ToString();
                                }
                            }
                            else if (type == AAutoType.GR)
                            {
                                dValues = new string[255];
                                for (int i = 1; i <= dValues.Length; i++)
                                {
                                    dValues[i - 1] = i.ToString();
                                }
                            }
                            else
                            {
                                dValues = new string[16];
                                for (int i = 0; i < dValues.Length; i++)
                                {
                                    dValues[i] = i.ToString();
                                }
                            }
                        }
                        else
                        {
                            dValues = new string[9];
                            for (int i = 1; i <= dValues.Length; i++)
                            {
                                dValues[i-1] = i.ToString();
                            }
                        }
                        break;
                    case 5:
                        // Position 0 is level 3 and position 1 is level 4, matching
                        // SetLIV(SelectedIndex + 3).
                        dValues = new string[2];
                        dValues[0] = AutomationAddressUtility.RM.GetString("level3");
                        dValues[1] = AutomationAddressUtility.RM.GetString("level4");
                        break;
                    case 6:
                        // I1 values are 0 to 9, so the position equals the value.
                        dValues = new string[10];
                        for (int i = 0; i <= 9; i++)
                        {
                            dValues[i] = i.ToString();
                        }
                        break;
                    case 7:
                        // I2 values start at 1: 1 to 15 when evoluted, 1 to 9 otherwise.
                        dValues = new string[_isEvoluted ? 15 : 9];
                        for (int i = 1; i <= dValues.Length; i++)
                        {
                            dValues[i - 1] = i.ToString();
                        }
                        break;
                    default:
                        // Other offsets, such as the root, subcategory and address rows, get no
                        // list here and keep what the base call left.
                        return;
                }
                // Return the list of values...
                e.DisplayedValues = dValues;
            }
            catch (Exception ee)
            {
                AutomationAddressUtility.LogException("[PrpAutomationAddress][OnDisplayedValuesNeeded]", ee);
              
                if (ee is BTException)
                {
                    throw;
                }
                throw new BTException(AutomationAddressUtility.RM.GetString("cantGeneratePlugin"), ee);
            }
        }

        /// <summary>
        /// Writes the selected dropdown position back into the item's parser, converting position
        /// to value with the same offsets the lists in OnDisplayedValuesNeeded use. The value is
        /// read from the in-place list's SelectedIndex, so it relies on the edited row having the
        /// list feel.
        /// </summary>
        protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);
                // Set when a change can add or remove rows or alter other rows' lists; the whole
                // grid is then rebuilt instead of only refreshing the address row.
                bool correggi = false;
                int propId = e.PropertyEnum.Property.Id;
                int fieldOffset = int.Parse(propId.ToString().Substring(propId.ToString().Length - 1, 1));
                int idIndex = 0;
                switch (fieldOffset)
                {
                    case 3:
                        // Every A change rebuilds, because a switch to or from GEN removes or adds
                        // the PL row.
                        idIndex = (propId - 3) / 10;
                        correggi = true;
                        switch (_addressType)
                        {
                            case AddressType.scenario:
                                ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetA(((PropInPlaceList)InPlaceControl).SelectedIndex);
                                ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.Numeric);
                                break;
                            case AddressType.groupOfActuators:
                                // Positions follow the gen, amb, gr order of the group list.
                                if (((PropInPlaceList)InPlaceControl).SelectedIndex == 0)
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.GEN);
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(1);
                                }
                                else if (((PropInPlaceList)InPlaceControl).SelectedIndex == 1)
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.AMB);
                                    // For evoluted AMB, a PL of 0 or above 10 is reset to 1.
                                    if (_isEvoluted &&
                                        (((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL == 0 ||
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL > 10))
                                    {
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(1);
                                    }
                                }
                                else
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.GR);
                                }
                                break;
                            case AddressType.actuator:
                            default:
                                // Non-evoluted number lists start at 1, so position 0 means A 1;
                                // evoluted lists start at 0.
                                int listStart = _isEvoluted ? 0 : 1;
                                // Point-to-point lists hold only numbers. Otherwise, positions
                                // below 11 when evoluted, or below 9 when not, are numeric; for
                                // example, non-evoluted position 4 gives A 5.
                                if (_isPointToPoint)
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.Numeric);
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetA(((PropInPlaceList)InPlaceControl).SelectedIndex + listStart);
                                }
                                else if (((PropInPlaceList)InPlaceControl).SelectedIndex < (_isEvoluted ? 11 : 9))
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.Numeric);
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetA(((PropInPlaceList)InPlaceControl).SelectedIndex + listStart);
                                    // The evoluted numeric PL list is 0 to 15, so a larger PL left
                                    // from a GR address is reset to 0 (listStart is 0 here).
                                    if (_isEvoluted && ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL > 15)
                                    {
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(listStart);
                                    }
                                }
                                else if (((PropInPlaceList)InPlaceControl).SelectedIndex == (_isEvoluted ? 11 : 9))
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.GEN);
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(1);
                                }
                                else if (((PropInPlaceList)InPlaceControl).SelectedIndex == (_isEvoluted ? 12 : 10))
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.AMB);
                                    // The three named slots follow the numbers: positions 11, 12,
                                    // 13 when evoluted, or 9, 10, 11 otherwise, give GEN with PL
                                    // 1, then AMB, then GR. An evoluted AMB with PL 0 or above 10
                                    // gets PL 1.
                                    if (_isEvoluted &&
                                        (((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL == 0 ||
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL > 10))
                                    {
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(1);
                                    }
                                }
                                else if (((PropInPlaceList)InPlaceControl).SelectedIndex == (_isEvoluted ? 13 : 11))
                                {
                                    ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetAType(AAutoType.GR);
                                    // The GR PL list starts at 1, so an evoluted PL of 0 becomes
                                    // 1.
                                    if (_isEvoluted &&
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.PL == 0)
                                    {
                                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(1);
                                    }
                                }
                                break;
                        }
                        break;
                    case 4:
                        idIndex = (propId - 4) / 10;
                        // Evoluted non-GR PL lists start at 0, so the position is the value. GR
                        // and all non-evoluted lists start at 1, so 1 is added; for example,
                        // non-evoluted position 0 gives PL 1.
                        bool isGroup = false;
                        if (((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.AAutoType == AAutoType.GR)
                        {
                            isGroup = true;
                        }
                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetPL(_isEvoluted && !isGroup ? ((PropInPlaceList)InPlaceControl).SelectedIndex : ((PropInPlaceList)InPlaceControl).SelectedIndex + 1);
                        break;
                    case 5:
                        // Position 0 is level 3 and 1 is level 4. Choosing level 4 resets I1 to 0
                        // and I2 to 1, the first entries of their lists, and the rebuild adds or
                        // removes the I1 and I2 rows.
                        idIndex = (propId - 5) / 10;
                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetLIV(((PropInPlaceList)InPlaceControl).SelectedIndex + 3);
                        if (((PropInPlaceList)InPlaceControl).SelectedIndex == 1)
                        {
                            ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetI1(0);
                            ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetI2(1);
                        }
                        correggi = true;
                        break;
                    case 6:
                        // The I1 list is 0 to 9, so the position is stored as it is.
                        idIndex = (propId - 6) / 10;
                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetI1(((PropInPlaceList)InPlaceControl).SelectedIndex);
                        break;
                    case 7:
                        // The I2 list starts at 1, so 1 is added to the position.
                        idIndex = (propId - 7) / 10;
                        ((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.SetI2(((PropInPlaceList)InPlaceControl).SelectedIndex + 1);
                        break;
                }
                // In single mode every change rebuilds the grid.
                if (!_isMultiple)
                {
                    correggi = true;
                }
                
                if (correggi)
                {
                    RePopulate(propId);
                }
                else
                {

                    // Only the same item's read-only address row, at id index * 10 + 2, is
                    // refreshed; for example, a change on row 36 updates row 32 with the parser's
                    // new Value.
                    FindProperty((idIndex * 10) + 2).Property.Value.SetValue(((AutomationAddressItem)_tmpItemList[idIndex]).ValueParser.Value);
                }
                
            }
            catch (Exception ee)
            {
                AutomationAddressUtility.LogException("[PrpAutomationAddress][OnPropertyChanged]", ee);

                if (ee is BTException)
                {
                    throw;
                }
                throw new BTException(AutomationAddressUtility.RM.GetString("cantGeneratePlugin"), ee);
            }
        }
        #endregion  Protected Methods

        #region Private Methods
        /// <summary>
        /// The new address takes the default value and the current type, point-to-point and
        /// evoluted settings.
        /// </summary>
        private void AddItem()
        {
            try
            {
                _tmpItemList.Add(new AutomationAddressItem(
                    new AutomationAddressParser(
                        AutomationAddressUtility._defaultValue,
                        _addressType,
                        _isPointToPoint,
                        _isEvoluted)));

                // ElementNumber still holds the old count here, which is the new item's index.
                // With 2 items before, the new item is item 2 and its A row is 23.
                int index = 10 * ElementNumber + 3;
                RePopulate(index);
                // index + 4 is the new item's I2 row, 27 in that example.
                base.EnsureVisible(base.FindProperty(index + 4));
                this.Focus();
            }
            catch (Exception e)
            {

                AutomationAddressUtility.LogException("[PrpAutomationAddress][AddItem]", e);

                if (e is BTException)
                {
                    throw;
                }               
                throw new BTException(AutomationAddressUtility.RM.GetString("cantGeneratePlugin"), e);
            }
        }

        /// <summary>
        /// Removes the address that owns the selected row and rebuilds, focusing the last remaining
        /// address.
        /// </summary>
        private void DeleteItem()
        {
            try
            {
                int propId = base.SelectedPropertyEnumerator.Property.Id;

                int fieldOffset = int.Parse(propId.ToString().Substring(propId.ToString().Length - 1, 1));
                // For any row of an item, id / 10 gives the item, since its ids run from index *
                // 10 + 1 to + 7. The switch below gives the same value for offsets 3 to 7, and
                // offsets 1 and 2 keep this one.
                int itemIndex = propId / 10;
                // At least one address always remains; with a single item nothing happens.
                if (ElementNumber > 1)
                {
                    // Id 0 is the root row, which belongs to no item.
                    if (propId > 0)
                    {
                        switch (fieldOffset)
                        {
                            case 3:
                                itemIndex = (propId - 3) / 10;
                                break;
                            case 4:
                                itemIndex = (propId - 4) / 10;
                                break;
                            case 5:
                                itemIndex = (propId - 5) / 10;
                                break;
                            case 6:
                                itemIndex = (propId - 6) / 10;
                                break;
                            case 7:
                                itemIndex = (propId - 7) / 10;
                                break;
                        }
                        _tmpItemList.RemoveAt(itemIndex);

                        // ElementNumber is still the old count, so old count - 2 is the index of
                        // the last remaining item. With 4 items, 3 remain, focus goes to row 23
                        // (its A row), and row 25 (its level row) is scrolled into view.
                        int focusIndex = 10 * (ElementNumber - 2) + 3;
                        RePopulate(focusIndex);
                        base.EnsureVisible(base.FindProperty(focusIndex + 2));
                        this.Focus();
                    }
                }
            }
            catch (Exception e)
            {
                AutomationAddressUtility.LogException("[PrpAutomationAddress][DeleteItem]", e);
               
                if (e is BTException)
                {
                    throw;
                }
                throw new BTException(AutomationAddressUtility.RM.GetString("cantGeneratePlugin"), e);
            }
        }
        #endregion Private Methods
    }

    /// <summary>
    /// Picks the A dropdown and its icons. Only scenario, actuator and groupOfActuators have their
    /// own cases; undefined, lightManagement and OPEN follow the actuator path in the dropdown and
    /// change handlers and get no A icon list in Populate.
    /// </summary>
    public enum AddressType
    {
        undefined = -1,
        scenario = 0,
        actuator = 1,
        groupOfActuators = 2,
        lightManagement = 3,
        OPEN = 4,
    }

    /// <summary>
    /// Kind of the A part. Numeric shows A as a number. GEN, AMB and GR show localized names and
    /// decide which PL list applies, and GEN has no PL row. Undefined leaves A empty.
    /// </summary>
    public enum AAutoType
    {
        Undefined = -1,
        Numeric = 0,
        GEN = 1,
        AMB = 2,
        GR = 3,
    }
}
