/*
 * Shows one portal configuration node in a property grid and writes the user's edits back into it.
 * SetData must run before Draw, because Draw reads the stored node to build an enabling choice, a
 * six-digit contract field, a connection category (id 10) with two server addresses and an e-mail,
 * and one numbered list per auxiliary (category id 20). Property ids drive every handler: 1 to 5
 * are fixed fields, and auxiliary items carry 0x80 plus their index. Edits made in place or
 * through the address dialog update the node, run the project validity check and report the
 * modification. CheckValidity stores field errors in the node status, and the next Draw shows them
 * on the matching properties.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using calravia.BTUtils.validation;
using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Nodes;
using calravia.WSConfig.Configurator.Project;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;

#endregion

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class MyHomePortalPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// Flag bit marking auxiliary item ids: item id = auxiliary index + 128, so the third
        /// auxiliary (index 2) gets id 130, and 130 &amp; 0x80 == 0x80 identifies it.
        /// </summary>
        internal const int BitNumber = 0x80;

        #region private fields

        internal delegate void EventHandler(object sender, EnablingChangedEventArgs e);

        internal event EventHandler EnablingChanged;

        /// <summary>
        /// Holds the flag bits that GetSelectedItemIndex strips from an id; it only ever contains
        /// BitNumber.
        /// </summary>
        private readonly List<int> _bitArray = new List<int>();

        private WSConfigProject.MyHomePortalNode _nodeValue;

        /// <summary>
        /// Connection values cached by Draw when the portal is enabled, or by the first switch to
        /// enabled. When all three are still null at that switch, default values are filled in.
        /// </summary>
        private string _MHWEBAddress;
        private string _MHWEBEmail;
        private string _SMTPServerAddress;

        #endregion

        #region internal methods

        /// <summary>
        /// Builds one value image list for the enabling property. The disabled icon is added before
        /// the enabled one, the same order as the two choices listed for property 1.
        /// </summary>
        internal MyHomePortalPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
            this.ImageListValues = new ImageList[1];
            for (int i = 0; i < this.ImageListValues.Length; i++)
                this.ImageListValues[i] = new ImageList();
            this.FillValuesIcons(Resources.GenericRes.disabled, 0, 1);
            this.FillValuesIcons(Resources.GenericRes.enabled, 0, 1);
            this._bitArray.Add(BitNumber);
        }

        #endregion

        #region overridden methods

        public override void SetData(object data)
        {
            try
            {
                // The node is kept only if it is the portal node type; Draw and the handlers read
                // it without checking for null.
                this._nodeValue = data as WSConfigProject.MyHomePortalNode;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[MyHomePortalPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);

                // The enabling choice and the contract hang under the top category, which has id
                // -1 and uses the node label as its caption.
                this.RootEnum = this.AppendRootCategory(-1, nodeLabel);
                this.RootEnum.Property.Comment = Lang.prpGrid_myHomePortal_comment;
                this.RootEnum.Property.ImageIndex = (int)eImages.root;
                this.Id = 1;
                // A mode of "0" shows as disabled and any other value shows as enabled.
                PropertyEnumerator prpEnum = this.AppendManagedProperty(this.RootEnum, this.Id, Lang.prpGrid_myHomePortal_enabling_title, typeof (string), this._nodeValue.PortalEnablingMode == "0" ? Lang.genericText_disabled : Lang.genericText_enabled, Lang.prpGrid_myHomePortal_enabling_comment);
                prpEnum.Property.Tag = PropertyStatusTags.OK;
                prpEnum.Property.Value.ImageSize = new Size(16, 16);
                prpEnum.Property.Value.ImageList = this.ImageListValues[0];
                prpEnum.Property.Feel = this.GetRegisteredFeel("list");
                this.Id = 2;
                prpEnum = this.AppendManagedProperty(this.RootEnum, this.Id, Lang.prpGrid_myHomePortal_contract_title, typeof (string), this._nodeValue.Contract, Lang.prpGrid_myHomePortal_contract_comment);
                // Takes the status stored by the last validity check for this id; when it is not
                // OK, its message replaces the comment so the user sees the error.
                this.PrpTag = GridsUtil.GetTagFromStatus(this.CurrentNodeStatus, this.Id);
                prpEnum.Property.Tag = this.PrpTag;
                prpEnum.Property.Comment = this.PrpTag.PrpStatus != PropertyStatusTags.OK ? this.PrpTag.Message : prpEnum.Property.Comment;
                prpEnum.Property.Feel = this.GetRegisteredFeel("maskededit");
                // The mask accepts up to six digits, matching the 0 to 999999 range that
                // CheckValidity enforces.
                prpEnum.Property.Value.Look = new PropertyMaskedEditLook("999999", Convert.ToChar(" "));
                this.Id = 10;
                PropertyEnumerator connectionParamsEnum = this.AppendRootCategory(this.Id, Lang.prpGrid_myHomePortal_connectionParams_header);
                connectionParamsEnum.Property.Tag = PropertyStatusTags.OK;
                // The three connection values are cached only while the portal is enabled. If it
                // is disabled, the caches keep whatever they held before.
                if (this._nodeValue.PortalEnablingMode.Equals("1"))
                {
                    this._MHWEBAddress = this._nodeValue.MHWEBAddress;
                    this._MHWEBEmail = this._nodeValue.MHWEBEmail;
                    this._SMTPServerAddress = this._nodeValue.SMTPServerAddress;
                }
                this.Id = 3;
                prpEnum = this.AppendManagedProperty(connectionParamsEnum, this.Id, Lang.prpGrid_myHomePortal_mhwebAddress_title, typeof (string), this._nodeValue.MHWEBAddress, Lang.prpGrid_myHomePortal_mhwebAddress_comment);
                this.PrpTag = GridsUtil.GetTagFromStatus(this.CurrentNodeStatus, this.Id);
                prpEnum.Property.Tag = this.PrpTag;
                prpEnum.Property.Comment = this.PrpTag.PrpStatus != PropertyStatusTags.OK ? this.PrpTag.Message : prpEnum.Property.Comment;
                // The button look opens the server address dialog in OnPropertyButtonClicked; only
                // ids 3 and 5 get it.
                prpEnum.Property.Feel = this.GetRegisteredFeel("button");
                this.Id = 4;
                prpEnum = this.AppendManagedProperty(connectionParamsEnum, this.Id, Lang.prpGrid_myHomePortal_mhwebEmail_title, typeof (string), this._nodeValue.MHWEBEmail, Lang.prpGrid_myHomePortal_mhwebEmail_comment);
                this.PrpTag = GridsUtil.GetTagFromStatus(this.CurrentNodeStatus, this.Id);
                prpEnum.Property.Tag = this.PrpTag;
                prpEnum.Property.Comment = this.PrpTag.PrpStatus != PropertyStatusTags.OK ? this.PrpTag.Message : prpEnum.Property.Comment;
                prpEnum.Property.Feel = this.GetRegisteredFeel("edit");
                prpEnum.Property.Value.Validator = new BTPropertyValidatorEmail(false);
                this.Id = 5;
                prpEnum = this.AppendManagedProperty(connectionParamsEnum, this.Id, Lang.prpGrid_myHomePortal_smtpServerAddress_title, typeof (string), this._nodeValue.SMTPServerAddress, Lang.prpGrid_myHomePortal_smtpServerAddress_comment);
                this.PrpTag = GridsUtil.GetTagFromStatus(this.CurrentNodeStatus, this.Id);
                prpEnum.Property.Tag = this.PrpTag;
                prpEnum.Property.Comment = this.PrpTag.PrpStatus != PropertyStatusTags.OK ? this.PrpTag.Message : prpEnum.Property.Comment;
                prpEnum.Property.Feel = this.GetRegisteredFeel("button");
                // RootEnum now points at the auxiliaries category, so later uses of RootEnum refer
                // to id 20.
                this.RootEnum = this.AppendRootCategory(20, Lang.prpGrid_myHomePortal_auxiliaries_header);
                // Starts at -1 so the first increment gives index 0. Each auxiliary gets
                // sub-category id equal to its index and item id index + 0x80, and its header
                // shows index + 1.
                this.Id = -1;
                foreach (WSConfigProject.MyHomePortalNode.Auxiliary auxiliary in this._nodeValue.Auxiliaries)
                {
                    this.Id++;
                    prpEnum = this.AppendSubCategory(this.RootEnum, this.Id, string.Format(Lang.prpGrid_myHomePortal_auxiliary_header, this.Id + 1));
                    prpEnum.Property.Tag = PropertyStatusTags.OK;
                    prpEnum.Property.ImageIndex = 1;
                    int itemId = this.Id + MyHomePortalPropertyGrid.BitNumber;
                    prpEnum = this.AppendManagedProperty(prpEnum, itemId, Lang.prpGrid_myHomePortal_auxiliary_number_title, typeof (string), auxiliary.Number, Lang.prpGrid_myHomePortal_auxiliary_number_comment);
                    prpEnum.Property.Tag = PropertyStatusTags.OK;
                    prpEnum.Property.Value.ImageSize = new Size(16, 16);
                    prpEnum.Property.Feel = this.GetRegisteredFeel("list");
                }
                // Contract, connection and auxiliary sections are disabled together while the mode
                // is "0". Property 1 stays editable so the portal can be turned back on.
                this.EnableProperty(this.FindProperty(2), !(this._nodeValue.PortalEnablingMode == "0"));
                this.EnableProperty(this.FindProperty(10), !(this._nodeValue.PortalEnablingMode == "0"));
                this.EnableProperty(this.FindProperty(20), !(this._nodeValue.PortalEnablingMode == "0"));

            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[MyHomePortalPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);
                int id = e.PropertyEnum.Property.Id;

                // The enabling property offers its two choices in disabled, enabled order. The
                // selected index (0 or 1) is what OnPropertyChanged stores as the mode.
                if (id == 1)
                    e.DisplayedValues = new object[]
                                            {
                                                Lang.genericText_disabled,
                                                Lang.genericText_enabled
                                            };
                else if ((id & BitNumber) == BitNumber)
                {
                    // Every auxiliary item offers the digits 1 to 9. OnPropertyChanged turns the
                    // chosen list index back into this text by adding 1.
                    object[] items = new object[9];
                    for (int itemCount = 1; itemCount <= 9; itemCount++)
                        items[itemCount - 1] = itemCount.ToString();
                    e.DisplayedValues = items;
                }
            }
            catch (BTException ex)
            {
                LogManager.LogException(ex, "[ClockPropertyGrid][OnDisplayedValuesNeeded]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);
                int id = e.PropertyEnum.Property.Id;
                // A null value, or one equal to PreviousValue, changes nothing and skips the
                // validity check and modification report.
                string value = e.PropertyEnum.Property.Value.GetValue() as string;

                bool bModified = false;
                if (value != this.PreviousValue && value != null)
                {
                    if (id == 1)
                    {
                        // The mode is taken from the in-place list's selected index rather than
                        // from the displayed text, so it is stored as "0" or "1".
                        PropInPlaceList inPlaceList = (PropInPlaceList)this.InPlaceControl;
                        this._nodeValue.PortalEnablingMode = inPlaceList.SelectedIndex.ToString();
                        this.EnableProperty(this.FindProperty(2), !(inPlaceList.SelectedIndex == (int)ModelValue.Disabled));
                        this.EnableProperty(this.FindProperty(10), !(inPlaceList.SelectedIndex == (int)ModelValue.Disabled));
                        this.EnableProperty(this.FindProperty(20), !(inPlaceList.SelectedIndex == (int)ModelValue.Disabled));
                        this.EnablingChanged(this, new EnablingChangedEventArgs(this._nodeValue.PortalEnablingMode));

                        // Defaults are applied only when switching to enabled and all three cached
                        // values are still null, so values from an earlier enabled state are not
                        // overwritten.
                        if (this._nodeValue.PortalEnablingMode.Equals("1") && (this._MHWEBAddress == null && this._MHWEBEmail == null && this._SMTPServerAddress == null))
                        {
                            this._nodeValue.MHWEBAddress = AppAttributes.MHWEBAddress;
                            this._MHWEBAddress = this._nodeValue.MHWEBAddress;

                            this._nodeValue.MHWEBEmail = AppAttributes.MHWEBEmail;
                            this._MHWEBEmail = this._nodeValue.MHWEBEmail;

                            this._nodeValue.SMTPServerAddress = AppAttributes.SMTPServer;
                            this._SMTPServerAddress = this._nodeValue.SMTPServerAddress;
                        }
                            
                        bModified = true;
                    }
                    else if (id == 2)
                    {
                        // Only the contract (2), e-mail (4) and auxiliary items are written here;
                        // ids 3 and 5 change through the address dialog.
                        this._nodeValue.Contract = value.Trim();
                        bModified = true;
                    }
                    else if (id == 4)
                    {
                        this._nodeValue.MHWEBEmail = value.Trim();
                        bModified = true;
                    }
                    else if ((id & BitNumber) == BitNumber)
                    {
                        // Removing the flag gives the auxiliary's position in the list; for
                        // example id 130 becomes index 2. Selected list index 4 is stored as
                        // Number "5".
                        int auxiliaryIndex = id - BitNumber;
                        this._nodeValue.Auxiliaries[auxiliaryIndex].Number = (((PropInPlaceList)this.InPlaceControl).SelectedIndex + 1).ToString(CultureInfo.InvariantCulture);
                        bModified = true;
                    }
                }

                if (bModified)
                {
                    // Stored trimmed, so a later value that differs only by surrounding spaces
                    // still counts as a change. ChangedPropertyId records which property the
                    // change came from.
                    this.PreviousValue = value.Trim();
                    AppHelper.Controller.CheckProjectValidity(this);
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
                    AppHelper.GetProject().ReportModifications();
                }
            }
            catch (Exception)
            {
                // Failures are reported through the exception manager and are not rethrown to the
                // grid.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[MyHomePortalPropertyGrid][OnPropertyChanged]");
            }
        }

        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);
                int id = e.PropertyEnum.Property.Id;
                // Any id other than 3 is treated as the SMTP server; only ids 3 and 5 have the
                // button.
                string serverAddress = id == 3 ? this._nodeValue.MHWEBAddress : this._nodeValue.SMTPServerAddress;
                // The dialog opens in IP mode when the current value parses as an IP address, and
                // in name mode otherwise.
                ServerAddressValue serverAddressValue = ServerAddressValue.IsIPAddress(serverAddress) ? new ServerAddressValue(ServerAddressValue.ServerAddressModes.IP, serverAddress) : new ServerAddressValue(ServerAddressValue.ServerAddressModes.Name, serverAddress);
                ServerAddressForm serverAddressForm = new ServerAddressForm(serverAddressValue);
                serverAddressForm.ShowDialog();
                if (serverAddressForm.DialogResult == DialogResult.Cancel) return;
                // A cancelled dialog, an unchanged address or a null result leaves the node, the
                // grid and the project untouched.
                if (serverAddressForm.GetServerAddressValue.Value == serverAddress || serverAddressForm.GetServerAddressValue.Value == null) return;
                switch (id)
                {
                    case 3:
                        this._nodeValue.MHWEBAddress = serverAddressForm.GetServerAddressValue.Value;
                        break;
                    case 5:
                        this._nodeValue.SMTPServerAddress = serverAddressForm.GetServerAddressValue.Value;
                        break;
                }
                e.PropertyEnum.Property.Value.SetValue(serverAddressForm.GetServerAddressValue.Value);
                // Marks the grid value as changed, since the new value was written with SetValue
                // rather than through in-place editing.
                e.PropertyChanged = true;
                AppHelper.Controller.CheckProjectValidity(this);
                AppHelper.GetProject().ReportModifications();
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[RemoteAccessPropertyGrid][OnPropertyButtonClicked]");
                // After a failure the selected node is redrawn, so the grid shows the node's
                // values again.
                AppHelper.TreeManager.SelectedNode.DrawNode();
            }
        }

        /// <summary>
        /// Returns the auxiliary index of the selected property, or null when the property is not
        /// an auxiliary item.
        /// </summary>
        internal int? GetSelectedItemIndex()
        {
            int id = this.SelectedPropertyEnumerator.Property.Id;
            // This guard is needed because -1 has every bit set: without it, -1 & 0x80 would match
            // and the method would return -129.
            if (id == -1) return null;

            foreach (int bit in this._bitArray)
                if ((id & bit) == bit)
                    return id - bit;
            return null;
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {        
            nodeStatus = this.CurrentNodeStatus;
            // Full mode clears every status and re-runs the field checks. Other modes only
            // clear dependent statuses and add no errors here.
            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();

            // Field errors are added only in full mode and only while the portal is enabled. A
            // disabled portal's contract and addresses are never checked.
            if (validityCheckMode == ValidityCheckModes.Full && this._nodeValue.PortalEnablingMode == "1")
            {
                string msgErrorResource;
                string field = this._nodeValue.Contract;
                Property property = this.FindProperty(2).Property;
                // The contract must be a number from 0 to 999999; the error is keyed by the
                // property id, 2.
                if (!Validator.CheckNumericValue(field, 0, 999999))
                {
                    msgErrorResource = Lang.validator_message_errorContract;
                    nodeStatus.AddErrorInternal(property.Id.ToString(), msgErrorResource);
                }
                field = this._nodeValue.MHWEBAddress;
                property = this.FindProperty(3).Property;
                // Only an exact empty string is reported; a null field is not equal to
                // string.Empty and adds no error.
                if (field == string.Empty)
                {
                    msgErrorResource = Lang.validator_message_errorEmptyValue;
                    nodeStatus.AddErrorInternal(property.Id.ToString(), msgErrorResource);
                }
                field = this._nodeValue.MHWEBEmail;
                property = this.FindProperty(4).Property;
                if (field == string.Empty)
                {
                    msgErrorResource = Lang.validator_message_errorEmptyValue;
                    nodeStatus.AddErrorInternal(property.Id.ToString(), msgErrorResource);
                }
                field = this._nodeValue.SMTPServerAddress;
                property = this.FindProperty(5).Property;
                if (field == string.Empty)
                {
                    msgErrorResource = Lang.validator_message_errorEmptyValue;
                    nodeStatus.AddErrorInternal(property.Id.ToString(), msgErrorResource);
                }
            }
            // Returns true in every mode. Problems reach the caller only as errors in nodeStatus,
            // and Draw later shows them through GetTagFromStatus.
            return true;
        }

        #endregion
    }
}
