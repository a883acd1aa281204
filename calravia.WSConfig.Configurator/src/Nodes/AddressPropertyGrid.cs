/*
 * Shows a device's bus address as one masked two-digit property and writes edits back into the
 * PiAddressNode passed to SetData. SetData must come before Draw, which reads _nodeValue.Address.
 * OnPropertyChanged then stores a changed value, marks property 1 as changed on the selected tree
 * node and reports the project modified. Failures in SetData and Draw are logged and rethrown as
 * BTException codes, while a failed change is only passed to ExceptionManager.
 */
using System;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Grid of the device address on the bus (PiAddressNode.Address, 0 to 95).
    /// </summary>
    internal class AddressPropertyGrid : WSPropertyGrid
    {
        private PiAddressNode _nodeValue;

        internal AddressPropertyGrid(string nodeName, ImageList imageList) : base(nodeName, imageList)
        {
        }

        public override void SetData(object data)
        {
            try
            {
                // With `as`, data of any other type leaves _nodeValue null, so Draw then fails on
                // reading Address and ends in its catch.
                _nodeValue = data as PiAddressNode;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[AddressPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);

                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = string.Empty;
                RootEnum.Property.ImageIndex = (int)eImages.root;

                // Id 1 is the number OnPropertyChanged tests for and reports as ChangedPropertyId.
                Id = 1;
                PropertyEnumerator propEnum = AppendManagedProperty(RootEnum, Id, Lang.genericText_address, typeof(string),
                    _nodeValue.Address, string.Empty);
                propEnum.Property.Tag = PropertyStatusTags.OK;
                propEnum.Property.Feel = GetRegisteredFeel("maskededit");
                // The "99" mask allows two digit positions, and the validator below is given the
                // range 0 to 95.
                propEnum.Property.Value.Look = new PropertyMaskedEditLook("99", ' ');
                propEnum.Property.Value.Validator = new BTPropertyValidatorAddress(propEnum, 0, 95);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[AddressPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                var changedValue = e.PropertyEnum.Property.Value.GetValue() as string;
                // Only property 1 is handled, and only when its text differs from PreviousValue,
                // so a value that has not changed reports nothing.
                if (e.PropertyEnum.Property.Id == 1 && changedValue != PreviousValue)
                {
                    // Parsing and printing again drops leading zeros, so "07" is stored as "7".
                    // Text that int.Parse rejects lands in the catch below, leaving Address and
                    // PreviousValue unchanged.
                    _nodeValue.Address = int.Parse(changedValue).ToString();
                    PreviousValue = changedValue;
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = 1;
                    AppHelper.GetProject().ReportModifications();
                }
            }
            catch (Exception)
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[AddressPropertyGrid][OnPropertyChanged]");
            }
        }

        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            // The address is not checked here: the node status is cleared and the page always
            // counts as valid.
            nodeStatus = CurrentNodeStatus;
            nodeStatus.ResetAll();
            return true;
        }
    }
}
