/*
 * Shows an answering-service node as an editable property grid and writes the user's edits back
 * into the node's data. SetData must run before Draw, because Draw reads the node stored by
 * SetData to build categories for contract type, auxiliary activation, presentation message, photo
 * count, e-mail forwarding and one sub-category per entrance panel. When the grid needs the
 * choices for a list, OnDisplayedValuesNeeded supplies them by property id. OnPropertyChanged and
 * OnPropertyButtonClicked turn a selected list index, typed text or dialog result into node
 * fields, then report the project as modified. Entrance-panel properties get no fixed ids: each id
 * is the panel index plus a bit constant, and the handlers and GetSelectedItemIndex recover the
 * panel index from it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.common.ResManager;
using calravia.Common.Entities.Configurators;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Common.StaticManagers;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesAnswerMachinePropertyGrid : WSPropertyGrid
    {
        #region Constants

        // Chiamata da Porta Ingresso
        internal const int BitAddress = 128;
        /// <summary>
        /// Entrance-panel property ids are the panel's zero-based index plus one of these three
        /// values, so the bit that is set tells which field the id belongs to. For example, the
        /// third panel (index 2) gets address id 130, camera id 258 and level id 514.
        /// </summary>
        internal const int BitSurvCamPresence = 256;
        internal const int BitLevel = 512;

        #endregion

        #region Methods

        /// <summary>
        /// Constructor of the class.
        /// </summary>
        /// <param name="nodeName">a string representing the name of the node that will owns this grid.</param>
        /// <param name="imageList">a list containing all the images.</param>
        internal WebPagesAnswerMachinePropertyGrid(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
            // Only one shared image list is built. Draw assigns it to every on/off and yes/no
            // property.
            ImageListValues = new ImageList[1];
            for (int i = 0; i < ImageListValues.Length; i++)
            {
                ImageListValues[i] = new ImageList();
            }

            // The disabled icon is filled in before the enabled one, in the same order as the
            // disabled/enabled entries of the value lists.
            FillValuesIcons(GenericRes.disabled, 0, 1);
            FillValuesIcons(GenericRes.enabled, 0, 1);

            // The order here sets the order in which GetSelectedItemIndex tests the bits: address,
            // then camera presence, then level.
            _bitArray.Add(BitAddress);
            _bitArray.Add(BitSurvCamPresence);
            _bitArray.Add(BitLevel);
        }

        public override void SetData(object data)
        {
            try
            {
                // The `as` cast gives null for any other type instead of throwing. A later Draw
                // would then fail on its first node access and report unableToDrawView.
                _nodeValue = data as WSConfigProject.AnswerServiceNode;
            }
            catch (Exception currEx)
            {
                LogManager.LogException(currEx, "[WebPagesAnswerMachinePropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                // The base drawing runs first. Every category and property below is appended after
                // it.
                base.Draw(nodeLabel);

                // The top category uses id -1, which GetSelectedItemIndex treats as "no item".
                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = Lang.prpGrid_webPagesAnswerMachine_comment;
                RootEnum.Property.ImageIndex = 0;

                #region ContractType

                Id = (int)PropId.amModel;
                // AnsweringService "0" shows as disabled and any other value as enabled.
                // OnPropertyChanged stores the selected list index back as "0" or "1".
                PropertyEnumerator pe = AppendManagedProperty(RootEnum, Id,
                                                              Lang.prpGrid_webPagesAnswerMachine_amEnabling_title,
                                                              typeof(string),
                                                              _nodeValue.Service.AnsweringService == "0"
                                                                  ? Lang.genericText_disabled
                                                                  : Lang.genericText_enabled,
                                                              Lang.
                                                                  prpGrid_webPagesAnswerMachine_amEnabling_comment);

                // Invariant properties do not trigger a node redraw when changed. Only
                // PropertyStatusTags.Node does.
                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                pe.Property.Value.ImageList = ImageListValues[0];
                pe.Property.Feel = GetRegisteredFeel("list");

                #endregion

                #region Auxiliary Activation

                Id = (int)PropId.auxiliaryActivation;
                // The header uses its own PropId, so the EnableProperty calls at the end of Draw
                // can find it and switch the whole section on or off.
                PropertyEnumerator auxActivationHeader = AppendRootCategory(Id,
                                                          Lang.prpGrid_webPagesAnswerMachine_activationAuxiliary_header);
                auxActivationHeader.Property.Tag = PropertyStatusTags.OK;

                Id = (int)PropId.auxiliaryActivationEnabling;
                // Auxiliary activation counts as enabled whenever AddressLight is non-empty. Aux
                // and the address are not checked here.
                pe = AppendManagedProperty(auxActivationHeader, Id,
                                           Lang.prpGrid_webPagesAnswerMachine_enabling_title,
                                           typeof(string),
                                           _nodeValue.AddressLight == string.Empty
                                               ? Lang.genericText_disabled
                                               : Lang.genericText_enabled,
                                           Lang.prpGrid_webPagesAnswerMachine_enabling_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                pe.Property.Value.ImageList = ImageListValues[0];
                pe.Property.Feel = GetRegisteredFeel("list");

                Id = (int)PropId.auxiliaryActivation_auxiliaryActivation;
                // The initial text is formatted from Aux. It is replaced further down with an
                // empty string when AddressLight is empty.
                pe = AppendManagedProperty(auxActivationHeader, Id,
                    Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_title,
                    typeof(string), Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_listFormat(_nodeValue.Aux),
                    Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                pe.Property.Feel = GetRegisteredFeel("list");

                Id = (int)PropId.auxiliaryActivation_auxiliaryActivationAddress;
                // This shows FromXmlAddress text. The "button" feel means edits go through
                // OnPropertyButtonClicked, not through typing.
                pe = AppendManagedProperty(auxActivationHeader, Id,
                                           Lang.prpGrid_webPagesAnswerMachine_address_title,
                                           typeof(string), _nodeValue.FromXmlAddress(),
                                           Lang.prpGrid_webPagesAnswerMachine_address_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Feel = GetRegisteredFeel("button");

                #endregion

                #region PresentationMessage

                Id = (int)PropId.presentationMessage;
                var presentationMessageHeader = AppendRootCategory(Id,
                                                          Lang.prpGrid_webPagesAnswerMachine_presentationMessage_header);
                // The Node tag on this header means a change to it redraws the whole node in
                // OnPropertyChanged. Its child below is tagged OK.
                presentationMessageHeader.Property.Tag = PropertyStatusTags.Node;

                Id = (int)PropId.presentationMessage_message;
                // The message is edited only through the dialog opened by the button in
                // OnPropertyButtonClicked.
                pe = AppendManagedProperty(presentationMessageHeader, Id,
                    Lang.prpGrid_webPagesAnswerMachine_message_title,
                    typeof(string), _nodeValue.Message,
                    Lang.prpGrid_webPagesAnswerMachine_message_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Feel = GetRegisteredFeel("button");

                #endregion

                #region NumberOfPhotos

                Id = (int)PropId.numberOfPhotos;
                var numberOfPhotosHeader = AppendRootCategory(Id,
                                                          Lang.prpGrid_webPagesAnswerMachine_numberOfPhotos_header);
                numberOfPhotosHeader.Property.Tag = PropertyStatusTags.Node;

                Id = (int)PropId.numberOfPhotos_nPhotos;
                // FromXmlNFoto supplies the text shown. The edit path passes the selected index of
                // the four-entry list to ToXmlNFoto.
                pe = AppendManagedProperty(numberOfPhotosHeader, Id,
                    Lang.prpGrid_webPagesAnswerMachine_numberOfPhotos_title,
                    typeof(string), _nodeValue.FromXmlNFoto(),
                    Lang.prpGrid_webPagesAnswerMachine_numberOfPhotos_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                pe.Property.Feel = GetRegisteredFeel("list");

                #endregion

                #region Email

                Id = (int)PropId.emailSendingSettings;
                var emailHeader = AppendRootCategory(Id,
                                                          Lang.prpGrid_webPagesAnswerMachine_emailService_header);
                emailHeader.Property.Tag = PropertyStatusTags.Node;

                Id = (int)PropId.emailSendingSettings_emailForwardingOnEthernet;
                // EmailSentEthernet "0" shows as disabled and anything else as enabled.
                pe = AppendManagedProperty(emailHeader, Id,
                    Lang.prpGrid_webPagesAnswerMachine_emailForw_title,
                    typeof(string), _nodeValue.EmailSentEthernet == "0"
                        ? Lang.genericText_disabled
                        : Lang.genericText_enabled,
                        Lang.prpGrid_webPagesAnswerMachine_emailForw_comment);

                pe.Property.Tag = PropertyStatusTags.OK;
                pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                pe.Property.Value.ImageList = ImageListValues[0];
                pe.Property.Feel = GetRegisteredFeel("list");

                #endregion

                #region EntrancePanels 

                // RootEnum is reassigned here, so from this point it refers to the entrance-panels
                // category, not the top category.
                RootEnum = AppendRootCategory((int)PropId.entrancePanels,
                    Lang.prpGrid_webPagesAnswerMachine_entrancePanels_header);

                // Id starts at -1 and is incremented first in the loop, so panels are numbered 0,
                // 1, 2… in list order. The header text shows Id + 1.
                Id = -1;
                foreach (EntrancePanel ep in _nodeValue.EntrancePanels)
                {
                    Id++;

                    PropertyEnumerator panelEnum = AppendSubCategory(RootEnum, Id,
                        String.Format(Lang.prpGrid_webPagesAnswerMachine_entrancePanel_header, Id + 1));
                    panelEnum.Property.Tag = PropertyStatusTags.OK;
                    panelEnum.Property.ImageIndex = 1;

                    // The address id encodes the panel index. OnPropertyChanged subtracts
                    // BitAddress to find the panel again.
                    int index = Id + BitAddress;
                    pe = AppendManagedProperty(panelEnum, index,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_address_title, typeof(string), ep.Address,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_address_comment);

                    pe.Property.Tag = PropertyStatusTags.OK;
                    pe.Property.Feel = GetRegisteredFeel("maskededit");
                    // The two-digit mask with a space prompt can give values such as "7 ".
                    // OnPropertyChanged trims and zero-pads those before storing them.
                    pe.Property.Value.Look = new PropertyMaskedEditLook("99", ' ');
                    // The address validator is built with the bounds 0 and 95.
                    pe.Property.Value.Validator = new BTPropertyValidatorAddress(pe, 0, 95);

                    index = Id + BitSurvCamPresence;
                    pe = AppendManagedProperty(panelEnum, index,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_survCameraPresence_title, typeof(string),
                        ep.SurvCameraPresence == "0" ? Lang.genericText_no : Lang.genericText_yes,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_survCameraPresence_comment);

                    pe.Property.Tag = PropertyStatusTags.OK;
                    pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                    pe.Property.Value.ImageList = ImageListValues[0];
                    pe.Property.Feel = GetRegisteredFeel("list");

                    index = Id + BitLevel;
                    pe = AppendManagedProperty(panelEnum, index,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_level_title, typeof(string),
                        ep.Level == "0" ? Lang.genericText_privateRiser : Lang.genericText_publicRiser,
                        Lang.prpGrid_webPagesAnswerMachine_entrancePanel_level_comment);

                    pe.Property.Tag = PropertyStatusTags.OK;
                    pe.Property.Value.ImageSize = new System.Drawing.Size(16, 16);
                    pe.Property.Feel = GetRegisteredFeel("list");
                }
                #endregion

                // Every section below the contract type is enabled only while AnsweringService is
                // not "0". OnPropertyChanged repeats this same check when the contract type
                // changes.
                EnableProperty(FindProperty((int)PropId.auxiliaryActivation), !(_nodeValue.Service.AnsweringService == "0"));

                EnableProperty(FindProperty((int)PropId.presentationMessage), !(_nodeValue.Service.AnsweringService == "0"));
                EnableProperty(FindProperty((int)PropId.numberOfPhotos), !(_nodeValue.Service.AnsweringService == "0"));
                EnableProperty(FindProperty((int)PropId.emailSendingSettings), !(_nodeValue.Service.AnsweringService == "0"));
                EnableProperty(FindProperty((int)PropId.entrancePanels), !(_nodeValue.Service.AnsweringService == "0"));

                // When AddressLight is empty, the auxiliary list and address cells are blanked, so
                // they show no value after the enabling switch has been set to disabled.
                FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivation).Property.Value.SetValue(
                    _nodeValue.AddressLight == string.Empty
                        ? string.Empty
                        : Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_listFormat(_nodeValue.Aux));

                FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivationAddress).Property.Value.SetValue(
                    _nodeValue.AddressLight == string.Empty ? string.Empty : _nodeValue.FromXmlAddress());

                // The auxiliary children are enabled separately, only when the service is on. When
                // it is off they stay disabled together with their section.
                if (!(_nodeValue.Service.AnsweringService == "0"))
                {
                    EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivation), !(_nodeValue.AddressLight == string.Empty));
                    EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivationAddress), !(_nodeValue.AddressLight == string.Empty));
                }

            }
            catch (Exception currEx)
            {
                LogManager.LogException(currEx, "[WebPagesAnswerMachinePropertyGrid][Draw]");
                // Any failure while building the grid, including a null node, is logged and turned
                // into unableToDrawView.
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        #endregion

        #region Events

        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                // The base class is asked first. Ids not matched below keep whatever it set,
                // because the default branch returns without assigning DisplayedValues.
                base.OnDisplayedValuesNeeded(e);

                string[] retval;

                int id = e.PropertyEnum.Property.Id;

                switch (id)
                {

                    // The contract type and auxiliary enabling share one two-item list.
                    // OnPropertyChanged turns the selected position into "0" or "1".
                    case (int)PropId.amModel:
                    case (int)PropId.auxiliaryActivationEnabling:
                        retval = new string[2];

                        retval[(int)ModelValue.Disabled] = Lang.genericText_disabled;
                        retval[(int)ModelValue.Enabled] = Lang.genericText_enabled;

                        break;

                    case (int)PropId.emailSendingSettings_emailForwardingOnEthernet:

                        retval = new string[2];

                        retval[(int)ModelValue.Disabled] = Lang.genericText_disabled;
                        retval[(int)ModelValue.Enabled] = Lang.genericText_enabled;

                        break;

                    #region Auxiliary Activation

                    case (int)PropId.auxiliaryActivation_auxiliaryActivation:
                        // Nine entries are built from the numbers 1 to 9. Position i is stored as
                        // Aux = i + 1, so the first entry stores "1".
                        retval = new string[9];

                        for (int i = 1; i <= 9; i++)
                            retval[i - 1] = Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_listFormat(i);
                        break;

                    #endregion

                    #region EmailSettings

                    // These ids share an Off/On list. The literals 11 and 13 are ids that have no
                    // PropId name in this code.
                    case (int)PropId.presentationMessage:
                    case 11:
                    case 13:
                        retval = new string[2];

                        retval[(int)ModelValue.Disabled] = Lang.genericText_off;
                        retval[(int)ModelValue.Enabled] = Lang.genericText_on;

                        break;

                    #endregion

                    #region NumberOfPhotos

                    case (int)PropId.numberOfPhotos_nPhotos:
                        // Four entries are built for the photo counts 1, 4, 8 and 16. Only the
                        // selected position (0 to 3) is passed on, through ToXmlNFoto.
                        retval = new string[4];

                        retval[(int)ModelValue.Disabled] = Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index1Format(1);
                        retval[(int)ModelValue.Enabled] = Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index234Format(4);
                        retval[2] = Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index234Format(8);
                        retval[3] = Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_list_index234Format(16);

                        break;

                    #endregion

                    default:
                        // Ids not listed above are entrance-panel ids, matched by bit. A
                        // camera-presence id such as 258 has bit 256 set, so it gets the No/Yes
                        // list.
                        if ((id & BitSurvCamPresence) == BitSurvCamPresence)
                        {
                            retval = new string[2];

                            retval[(int)ModelValue.Disabled] = Lang.genericText_no;
                            retval[(int)ModelValue.Enabled] = Lang.genericText_yes;

                            break;
                        }
                        // Level lists public first, so position 0 is stored as Level "2" and
                        // position 1 as "0". Draw displays "0" as private, which keeps the two
                        // sides in step.
                        if ((id & BitLevel) == BitLevel)
                        {
                            retval = new string[2];

                            retval[(int)ModelValue.Disabled] = Lang.genericText_publicRiser;
                            retval[(int)ModelValue.Enabled] = Lang.genericText_privateRiser;

                            break;
                        }
                        // Any other id returns here and leaves DisplayedValues untouched.
                        return;
                }

                e.DisplayedValues = retval;

            }
            catch (BTException currEx)
            {
                LogManager.LogException(currEx, "[ClockPropertyGrid][OnDisplayedValuesNeeded]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                int id = e.PropertyEnum.Property.Id;
                // The `as` cast gives null for a non-string value. The check below then skips
                // every write for it.
                string newValue = e.PropertyEnum.Property.Value.GetValue() as string;

                bool mustStorePrpValue = false;
                bool redraw = false;

                #region modifica

                // Nothing is written when the text did not change or the property has no string
                // value.
                if ((newValue != PreviousValue) && (newValue != null))
                {
                    // A change to a property tagged PropertyStatusTags.Node redraws the whole node, but
                    // only after the value has been stored and only while the grid has focus.
                    if (e.PropertyEnum.Property.Tag is PropertyStatusTags &&
                        (PropertyStatusTags)e.PropertyEnum.Property.Tag == PropertyStatusTags.Node)
                    {
                        redraw = true;
                    }

                    // Most cases read the selected index of the in-place list control. They depend
                    // on the edited property using the "list" feel, so that InPlaceControl is a
                    // PropInPlaceList.
                    switch (id)
                    {
                        #region Contract Type

                        case (int)PropId.amModel:
                            // The selected index becomes the stored value directly: position 0
                            // gives "0" (disabled) and position 1 gives "1".
                            _nodeValue.Service.AnsweringService = ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString();

                            // Each section's enabled state follows the new choice in the same way
                            // Draw sets it, so the grid matches without a redraw.
                            EnableProperty(FindProperty((int)PropId.auxiliaryActivation), !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));

                            EnableProperty(FindProperty((int)PropId.presentationMessage), !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));
                            EnableProperty(FindProperty((int)PropId.numberOfPhotos), !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));
                            EnableProperty(FindProperty((int)PropId.emailSendingSettings), !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));
                            EnableProperty(FindProperty((int)PropId.entrancePanels), !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));


                            // Turning the service back on re-enables the auxiliary children only
                            // if an address is already set. Otherwise they stay disabled as Draw
                            // left them.
                            if (((PropInPlaceList)InPlaceControl).SelectedIndex == 1)
                            {
                                EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivation), !(_nodeValue.AddressLight == string.Empty));
                                EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivationAddress), !(_nodeValue.AddressLight == string.Empty));
                            }

                            // Subscribers receive the new AnsweringService string. The event is
                            // raised with no null check.
                            EnablingChanged(this, new EnablingChangedEventArgs(_nodeValue.Service.AnsweringService));

                            mustStorePrpValue = true;
                            break;

                        #endregion

                        #region Auxiliary Activation

                        case (int)PropId.auxiliaryActivationEnabling:
                            // Disabling clears AddressLight, which Draw and the rest of this grid
                            // treat as "auxiliary off". Enabling sets Aux to "1" and AddressLight
                            // to a fixed non-empty default, so the feature counts as enabled at
                            // once.
                            _nodeValue.Aux = ((((PropInPlaceList)InPlaceControl).SelectedIndex == 0) ? "0" : "1");
                            _nodeValue.AddressLight = ((((PropInPlaceList)InPlaceControl).SelectedIndex == 0) ? string.Empty : "11");

                            // The dependent cells are refreshed and enabled here, because changes
                            // to them do not trigger a node redraw.
                            FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivation).Property.Value.SetValue(
                                (((PropInPlaceList)InPlaceControl).SelectedIndex == 0)
                                    ? string.Empty
                                    : Lang.prpGrid_webPagesAnswerMachine_auxiliaryActivation_listFormat(_nodeValue.Aux));

                            FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivationAddress).Property.Value.SetValue(
                                    (((PropInPlaceList)InPlaceControl).SelectedIndex == 0) ? string.Empty 
                                    : _nodeValue.FromXmlAddress());

                            EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivation),
                                           !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));
                            EnableProperty(FindProperty((int)PropId.auxiliaryActivation_auxiliaryActivationAddress),
                                           !(((PropInPlaceList)InPlaceControl).SelectedIndex == 0));

                            mustStorePrpValue = true;
                            break;

                        case (int)PropId.auxiliaryActivation_auxiliaryActivation:
                            // The list is 1-based in storage: selected position 4 stores Aux "5".
                            _nodeValue.Aux = (((PropInPlaceList)InPlaceControl).SelectedIndex + 1).ToString();
                            mustStorePrpValue = true;
                            break;

                        #endregion

                        case (int)PropId.numberOfPhotos_nPhotos:
                            _nodeValue.ToXmlNFoto(((PropInPlaceList)InPlaceControl).SelectedIndex);
                            mustStorePrpValue = true;
                            break;

                        case (int)PropId.emailSendingSettings_emailForwardingOnEthernet:
                            _nodeValue.EmailSentEthernet = ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
                            // Turning e-mail forwarding on also switches on the project-wide
                            // e-mail setting. Turning it off leaves that setting as it is.
                            if (_nodeValue.EmailSentEthernet == "1")
                            {
                                AppHelper.GetProject().Email.Enabling = "1";
                            }
                            mustStorePrpValue = true;
                            break;
                    }

                    // The bit tests run after the switch for every id. Each entrance-panel id
                    // carries exactly one of the three bits and reaches only its own branch.
                    if ((id & BitAddress) == BitAddress)
                    {
                        int idx = id - BitAddress;

                        // The typed text is parsed as a number for the duplicate check.
                        // Int32.Parse accepts the surrounding spaces left by the mask.
                        if (_nodeValue.CheckIfEntrancePanelAddressUsed(Int32.Parse(newValue)))
                        {
                            MessageBox.Show(Lang.mainForm_message_addressAlreadyUsed, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            // A duplicate puts the old text back in the cell and returns before
                            // anything is stored, so the validity check and the modification
                            // report are skipped.
                            e.PropertyEnum.Property.Value.SetValue(PreviousValue);
                            return;
                        }

                        // The address is trimmed and left-padded to two digits, both in the node
                        // and in the cell: "7 " becomes "07".
                        _nodeValue.EntrancePanels[idx].Address = newValue.Trim().PadLeft(2, '0');
                        e.PropertyEnum.Property.Value.SetValue(newValue.Trim().PadLeft(2, '0'));
                        mustStorePrpValue = true;
                    }

                    if ((id & BitSurvCamPresence) == BitSurvCamPresence)
                    {
                        int idx = id - BitSurvCamPresence;

                        // The selected position is stored as a string: 0 for No, 1 for Yes.
                        _nodeValue.EntrancePanels[idx].SurvCameraPresence = ((PropInPlaceList)InPlaceControl).SelectedIndex.ToString();
                        mustStorePrpValue = true;
                    }

                    if ((id & BitLevel) == BitLevel)
                    {
                        int idx = id - BitLevel;

                        _nodeValue.EntrancePanels[idx].Level = ((PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? "2" : "0";
                        mustStorePrpValue = true;
                    }
                }

                #endregion

                if (mustStorePrpValue)
                {
                    // PreviousValue is what the next edit is compared with. It holds the trimmed
                    // text as entered, without zero-padding.
                    PreviousValue = newValue.Trim();
                    // The changed id is recorded on the selected tree node before the project-wide
                    // validity check runs.
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;

                    AppHelper.Controller.CheckProjectValidity(this);

                    AppHelper.GetProject().ReportModifications();

                    // The redraw happens last, after the value has been stored and validated. It
                    // is skipped when the grid does not have focus.
                    if (redraw && GridContainsFocus)
                    {
                        AppHelper.TreeManager.SelectedNode.DrawNode();
                    }
                }
            }
            catch (Exception)
            {
                // Every failure, including one from a missing subscriber or a bad parse, is handed
                // to ExceptionManager as unableToChangeValueNode and not rethrown.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[WebPagesAnswerMachinePropertyGrid][OnPropertyChanged]");
            }
        }

        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);

                int id = e.PropertyEnum.Property.Id;

                switch (id)
                {
                    case ((int)PropId.auxiliaryActivation_auxiliaryActivationAddress):

                        // The address picker is opened for an actuator address. The three flags
                        // are passed as true, false, true.
                        AutomationAddressUtility pluginUtility =
                            new AutomationAddressUtility(GenericUtilities.AppLanguage,
                                ((BTResourceManager)Lang.ResXResourceManager).TextID,
                                LogManager.GetLogLevel(), AddressType.actuator, true, false, true);

                        ArrayList parameter = new ArrayList();
                        // The current AddressLight is passed in as the only parameter, so the
                        // picker starts from the stored address.
                        parameter.Add(_nodeValue.AddressLight);
                        pluginUtility.SetValues(parameter);

                        pluginUtility.Show();
                        // Cancelling leaves the node and the cell unchanged.
                        if (pluginUtility.GetResponse() == Response.Cancel)
                            return;

                        string newValue = pluginUtility.GetValues()[0] as string;
                        if (newValue == null)
                        {
                            // A null result is thrown here and ends in the catch below, which
                            // reports the error and redraws the node.
                            throw new Exception("newValue is null");
                        }
                        _nodeValue.AddressLight = newValue;

                        // The node keeps the raw address from the picker, while the cell shows the
                        // picker's description of it.
                        e.PropertyEnum.Property.Value.SetValue(pluginUtility.GetDescription());

                        // Setting PropertyChanged tells the grid that the value changed. The
                        // project is marked modified directly, because this path does not go
                        // through OnPropertyChanged.
                        e.PropertyChanged = true;
                        AppHelper.GetProject().ReportModifications();
                        break;
                    case ((int)PropId.presentationMessage_message):
                        String originalMessage = _nodeValue.Message;

                        MessageForm presentationMessageForm = new MessageForm(_nodeValue.Message);

                        presentationMessageForm.ShowDialog();
                        if (presentationMessageForm.DialogResult == DialogResult.Cancel)
                        {
                            return;
                        }

                        // A null name or one equal to the stored message counts as "no change",
                        // and nothing is written.
                        if (presentationMessageForm.MessageName == originalMessage ||
                                presentationMessageForm.MessageName == null)
                        {
                            return;
                        }

                        // The node is updated before the cell, and then the project is marked as
                        // modified.
                        _nodeValue.Message = presentationMessageForm.MessageName;

                        e.PropertyEnum.Property.Value.SetValue(presentationMessageForm.MessageName);
                        e.PropertyChanged = true;
                        AppHelper.GetProject().ReportModifications();
                        break;
                }
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[RemoteAccessPropertyGrid][OnPropertyButtonClicked]");
                // After a failure the selected node is redrawn, so the grid shows the stored node
                // values again.
                AppHelper.TreeManager.SelectedNode.DrawNode();
            }
        }

        #endregion

        #region Inner Classes

        /// <summary>
        /// This handler type carries EnablingChangedEventArgs, which is built from the
        /// AnsweringService string.
        /// </summary>
        internal delegate void EventHandler(object sender, EnablingChangedEventArgs e);

        #endregion

        #region Fields

        /// <summary>
        /// This event is raised only when the contract type changes, with the new AnsweringService
        /// value.
        /// </summary>
        internal event EventHandler EnablingChanged;
        private WSConfigProject.AnswerServiceNode _nodeValue;

        #endregion

        #region Other Methods

        /// <summary>
        /// Returns the zero-based entrance-panel index of the selected property, or null for the
        /// top category (id -1) and for ids where none of the bits match. For id 514 the tests for
        /// 128 and 256 fail and the test for 512 matches, giving 2.
        /// </summary>
        internal int? GetSelectedItemIndex()
        {
            int id = SelectedPropertyEnumerator.Property.Id;

            if (id == -1)
            {
                return null;
            }

            foreach (int bits in _bitArray)
            {
                if ((id & bits) == bits)
                {
                    return id - bits;
                }
            }

            return null;
        }

        #endregion

        /// <summary>
        /// Holds the three entrance-panel bits in the order added by the constructor.
        /// GetSelectedItemIndex walks it in that order.
        /// </summary>
        private readonly List<int> _bitArray = new List<int>();


        /// <summary>
        /// Only resets the current node status: all of it in Full mode, only the dependent part
        /// otherwise. It always reports the node as valid.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
            {
                nodeStatus.ResetAll();
            }
            else
            {
                nodeStatus.ResetDependent();
            }

            return true;
        }
    }
}
