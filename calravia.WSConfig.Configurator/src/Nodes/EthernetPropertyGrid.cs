/*
 * Loads five IP values from a LanNode into a table keyed 1 to 5 and shows them as property rows
 * with the same ids. Each row is edited only through an IP dialog opened by the row's button, and
 * each accepted edit triggers a project validity check. CheckValidity requires the IP address and
 * subnet mask, and checks that the IP address and router share a network under the mask. SetData
 * must run before Draw, OnPropertyButtonClicked or CheckValidity, because all three read the table
 * it builds.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using calravia.Common.Entities.Configurators;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using VHintSmartPropertyGrid = VisualHint.SmartPropertyGrid;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.Plugins.IPAddress;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.common.BTValidator;
using calravia.common.Exceptions;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class EthernetPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// Keys match the property ids: 1 IP address, 2 subnet mask, 3 router, 4 primary DNS, 5
        /// secondary DNS. Every reader casts the values to IPAddress. The table is null until
        /// SetData runs.
        /// </summary>
        Hashtable _valueHT;
       
        #region constructors

        internal EthernetPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }

        #endregion

        /// <summary>
        /// Builds a new table on every call. A null or non-LanNode argument, or any other failure,
        /// is logged and rethrown as a BTException with unableToSetValueNode.
        /// </summary>
        public override void SetData(object data)
        {
            try
            {
                LanNode nodeValue = data as LanNode;
                if (nodeValue == null)
                    throw new Exception("nodeValue is null");

                _valueHT = new Hashtable();
                _valueHT.Add(1, nodeValue.IpAddress);
                _valueHT.Add(2, nodeValue.SubNetmask);
                _valueHT.Add(3, nodeValue.IpRouter);
                _valueHT.Add(4, nodeValue.PrimaryDNS);
                _valueHT.Add(5, nodeValue.SecondaryDNS);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[EthernetPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        /// <summary>
        /// The inherited Id field is set before each row is appended, because the table lookup and
        /// GetTagFromStatus both read it. A missing table entry fails the IPAddress call and ends
        /// in the unableToDrawView BTException.
        /// </summary>
        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);

                RootEnum = base.AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = Lang.prpGrid_ethernet_comment;
                RootEnum.Property.ImageIndex = (int)eImages.root;

                Id = 1;
                VHintSmartPropertyGrid.PropertyEnumerator enumerator = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_ethernet_ipAddress_title,
                    typeof(String),
                    ((IPAddress)_valueHT[Id]).GetFormattedValue(),
                    Lang.prpGrid_ethernet_ipAddress_comment);

                // Only the IP address (1) and the router (3) take their tag from
                // CurrentNodeStatus, because those are the only ids CheckValidity flags. The
                // others are always OK.
                PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
                enumerator.Property.Tag = PrpTag;
                // A row whose status is not OK shows the status message in place of its normal
                // comment.
                enumerator.Property.Comment = PrpTag.PrpStatus != PropertyStatusTags.OK ? PrpTag.Message : enumerator.Property.Comment;
                // The "button" feel gives the row a button, and OnPropertyButtonClicked handles
                // every edit.
                enumerator.Property.Feel = GetRegisteredFeel("button");

                Id = 2;
                enumerator = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_ethernet_subnetMask_title,
                    typeof(String),
                    ((IPAddress)_valueHT[Id]).GetFormattedValue(),
                    Lang.prpGrid_ethernet_subnetMask_comment);

                // The subnet mask row is tagged OK regardless of the node status.
                enumerator.Property.Tag = PropertyStatusTags.OK;
                enumerator.Property.Feel = GetRegisteredFeel("button");

                Id = 3;
                enumerator = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_ethernet_ipRouter_title,
                    typeof(String),
                    ((IPAddress)_valueHT[Id]).GetFormattedValue(),
                    Lang.prpGrid_ethernet_ipRouter_comment);

                PrpTag = GridsUtil.GetTagFromStatus(CurrentNodeStatus, Id);
                enumerator.Property.Tag = PrpTag;
                enumerator.Property.Comment = PrpTag.PrpStatus != PropertyStatusTags.OK ? PrpTag.Message : enumerator.Property.Comment;
                enumerator.Property.Feel = GetRegisteredFeel("button");

                Id = 4;
                enumerator = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_ethernet_primaryDNS_title,
                    typeof(String),
                    ((IPAddress)_valueHT[Id]).GetFormattedValue(),
                    Lang.prpGrid_ethernet_primaryDNS_comment);

                enumerator.Property.Tag = PropertyStatusTags.OK;
                enumerator.Property.Feel = GetRegisteredFeel("button");

                Id = 5;
                enumerator = AppendManagedProperty(RootEnum,
                    Id,
                    Lang.prpGrid_ethernet_secondaryDNS_title,
                    typeof(String),
                    ((IPAddress)_valueHT[Id]).GetFormattedValue(),
                    Lang.prpGrid_ethernet_secondaryDNS_comment);

                enumerator.Property.Tag = PropertyStatusTags.OK;
                enumerator.Property.Feel = GetRegisteredFeel("button");
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[EthernetPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        /// <summary>
        /// The empty body keeps the base handler from running for in-place changes, so values
        /// change only through the button dialog.
        /// </summary>
        protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
        }

        protected override void OnPropertyButtonClicked(VisualHint.SmartPropertyGrid.PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);

                int id = e.PropertyEnum.Property.Id;
                // ipType is 1 only for the subnet mask. allowEmpty is 1 for the router and both DNS entries,
                // the same ids that may be cleared below.
                int ipType = (int)((id == 2) ? IPType.mask : IPType.classicIP);
                int allowEmpty = id > 2 ? 1 : 0;

                // Built from the app language, the resource text-ID flag and the current log
                // level, plus the type and empty-value flag computed above.
                IPAddressUtility dialog = new IPAddressUtility(GenericUtilities.AppLanguage,
                    Lang.ResXResourceManager.TextID,
                    LogManager.GetLogLevel(),
                    ipType,
                    "192.168.1.24",
                    false,
                    allowEmpty != 0);

                // The dialog is seeded with the row's current formatted value as the only list
                // element.
                ArrayList al = new ArrayList();
                al.Add(((IPAddress)_valueHT[id]).GetFormattedValue());
                dialog.SetValues(al);

                dialog.Show();

                // Cancel leaves both the stored value and the row text unchanged.
                if (dialog.GetResponse() == calravia.Plugins.Response.Cancel)
                    return;

                string newValue = dialog.GetValues()[0] as string;

                if (newValue == null)
                    throw new Exception("newValue is null");

                // Only the router and DNS rows may be cleared. An empty result for ids 1 or 2 goes
                // to the split branch, int.Parse throws, and the catch block handles it.
                if ((newValue == string.Empty) && (id > 2))
                    ((IPAddress)_valueHT[id]).SetEmpty();
                else
                {
                    string[] newValueArray = newValue.Split(new char[] { '.' });
                    ((IPAddress)_valueHT[id]).SetValues(
                        int.Parse(newValueArray[0]),
                        int.Parse(newValueArray[1]),
                        int.Parse(newValueArray[2]),
                        int.Parse(newValueArray[3]));
                }

                // The row text takes the dialog string as typed, while the table entry holds the
                // parsed value.
                e.PropertyEnum.Property.Value.SetValue(newValue);
                e.PropertyChanged = true;

                // The validity check comes after the table update, so CheckValidity reads the new
                // value. Modifications are reported last.
                AppHelper.Controller.CheckProjectValidity(this);
                AppHelper.GetProject().ReportModifications();
            }
            catch
            {
                // Any failure is reported through ExceptionManager, and then the selected tree
                // node is redrawn.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[EthernetPropertyGrid][OnPropertyButtonClicked]");
                AppHelper.TreeManager.SelectedNode.DrawNode();
            }
        }

        /// <summary>
        /// Reuses CurrentNodeStatus instead of a new status. Dependent mode clears only the
        /// dependent part and returns at once. Always returns true; problems are reported as errors
        /// keyed by the property id string.
        /// </summary>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;
            if (validityCheckMode == ValidityCheckModes.Dependent)
                nodeStatus.ResetDependent();
            else
                nodeStatus.ResetAll();

            if (validityCheckMode == ValidityCheckModes.Dependent)
                return true;

            string errorMessage;

            // An empty IP address records an error on row 1, and an empty mask records one on row
            // 2.
            VHintSmartPropertyGrid.Property prpIpAddress = FindProperty(1).Property;
            string ipAddress = ((IPAddress)_valueHT[1]).GetFormattedValue();
            if (ipAddress == string.Empty)
            {
                errorMessage = Lang.validator_message_errorEmptyValue;
                nodeStatus.AddErrorInternal(prpIpAddress.Id.ToString(), errorMessage);
            }

            VHintSmartPropertyGrid.Property prpSubNetMask = FindProperty(2).Property;
            string subNetMask = ((IPAddress)_valueHT[2]).GetFormattedValue();
            if (subNetMask == string.Empty)
            {
                errorMessage = Lang.validator_message_errorEmptyValue;
                nodeStatus.AddErrorInternal(prpSubNetMask.Id.ToString(), errorMessage);
            }

            prpIpAddress = FindProperty(1).Property;
            VHintSmartPropertyGrid.Property prpIpRouter = FindProperty(3).Property;
            string[] ipAddressArray = ((IPAddress)_valueHT[1]).GetFormattedValue().Split(new char[] { '.' });
            string[] subNetMaskArray = ((IPAddress)_valueHT[2]).GetFormattedValue().Split(new char[] { '.' });
            string[] ipRouterArray = ((IPAddress)_valueHT[3]).GetFormattedValue().Split(new char[] { '.' });

            bool result = true;

            // With no router, IP address or subnet mask set, the subnet comparison is skipped, but
            // any empty-value errors recorded above are kept.
            if (((IPAddress)_valueHT[3]).GetFormattedValue() == string.Empty || ipAddress == string.Empty || subNetMask == string.Empty)
                return true;

            for (int octet = 0; octet <= subNetMaskArray.GetUpperBound(0); octet++)
            {
                int restriction = int.Parse(subNetMaskArray[octet]);

                if ((int.Parse(ipAddressArray[octet]) & restriction) != (int.Parse(ipRouterArray[octet]) & restriction))
                {
                    result = false;
                    break;
                }
            }

            // The same error goes on both the IP address and router rows, the two ids whose tags
            // Draw reads from the status.
            if (!result)
            {
                errorMessage = Lang.validator_message_errorEthernet;
                nodeStatus.AddErrorInternal(prpIpAddress.Id.ToString(), errorMessage);
                nodeStatus.AddErrorInternal(prpIpRouter.Id.ToString(), errorMessage);
            }

            return true;
        }

    } //chiude classe EthernetPropertyGrid
} //chiude namespace Nodes
