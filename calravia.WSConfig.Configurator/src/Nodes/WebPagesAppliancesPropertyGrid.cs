/*
 * Lists each appliance of an appliances node as a numbered sub-category holding one editable
 * description, and writes each edit straight into that appliance. Row ids carry the appliance
 * position: header i gets id i and its description gets i + BitDescription. OnPropertyChanged and
 * GetSelectedItemIndex get i back by testing for that bit and removing it. SetData must come
 * before Draw, which loops over the stored node's appliances.
 */
using System;
using calravia.WSConfig.Configurator.Plugins;
using System.Collections.Generic;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;

namespace calravia.WSConfig.Configurator.Nodes
{
    #region PropertyGrid
    internal class WebPagesAppliancesPropertyGrid : WSPropertyGrid
    {
        #region Constants

        /// <summary>
        /// 0x80 is 128 and marks description rows. For i from 0 to 127, 128 + i keeps this bit set
        /// and subtracting it gives i back, while header ids 0 to 127 never carry it.
        /// </summary>
        internal const int BitDescription = 0x00000080;
        #endregion

        private WSConfigProject.AppliancesNode _nodeValue;
        /// <summary>
        /// Marker bits that GetSelectedItemIndex tests in order; the constructor adds only
        /// BitDescription.
        /// </summary>
        private readonly List<int> _bitArray = new List<int>();

        public WebPagesAppliancesPropertyGrid(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
            ImageListValues = new ImageList[1];
            for (int i = 0; i < ImageListValues.Length; i++)
                ImageListValues[i] = new ImageList();

            // Disabled
            FillValuesIcons(GenericRes.disabled, 0, 1);
            // Enabled
            FillValuesIcons(GenericRes.enabled, 0, 1);

            _bitArray.Add(WebPagesAppliancesPropertyGrid.BitDescription);
        }

        //*********
        // METHODS
        //*********

        #region SetData
        public override void SetData(object data)
        {
            try
            {
                // A value that is not an AppliancesNode gives null here rather than an exception,
                // so the problem appears later in Draw.
                _nodeValue = data as WSConfigProject.AppliancesNode;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesAppliancesPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }
        #endregion

        #region Draw
        public override void Draw(string nodeLabel)
        {
            try
            {
                base.Draw(nodeLabel);

                // Id starts at -1 for the root, so the first ++Id in the loop gives appliance 0
                // the id 0, labelled header 1 because the text uses Id + 1.
                RootEnum = AppendRootCategory(Id = -1, nodeLabel);
                RootEnum.Property.Comment = string.Empty;
                RootEnum.Property.ImageIndex = 0;


                PropertyEnumerator propEnum;
                PropertyEnumerator categoryEnum;

                // Ids come from the loop position, not from anything stored in the appliance. The
                // edit handler indexes GetAppliances by that position, so the list order must
                // match what was drawn.
                foreach (Appliance appliance in _nodeValue.GetAppliances)
                {
                    //// Draw header label using the corresponding property
                    Id = ++Id;
                    categoryEnum = AppendSubCategory(RootEnum, Id, 
                        string.Format(Lang.prpGrid_appliances_header, Id + 1));
                    categoryEnum.Property.Tag = PropertyStatusTags.OK;
                    categoryEnum.Property.ImageIndex = 1;

                    // For example, the second appliance has Id 1, so its description row gets 1 +
                    // 128 = 129.
                    int propertyId = (Id + BitDescription);

                    //// Description
                    propEnum = AppendManagedProperty(categoryEnum, propertyId, Lang.prpGrid_appliances_description_title, typeof(string), appliance.Description, Lang.prpGrid_appliances_description_comment);
                    propEnum.Property.Tag = PropertyStatusTags.OK;
                    propEnum.Property.Feel = GetRegisteredFeel("maskededit");
                    // A fifteen-position mask with a space as its prompt character.
                    propEnum.Property.Value.Look = new PropertyMaskedEditLook("CCCCCCCCCCCCCCC", ' ');
                    propEnum.Property.Value.Validator = new BTPropertyValidatorDescription(false);
                }
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesAppliancesPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }
        #endregion

        #region OnDisplayedValues
        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);
            }
            catch (BTException be)
            {
                LogManager.LogException(be, "[WebPagesAppliancesPropertyGrid][OnDisplayedValuesNeeded]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }
        #endregion

        #region OnPropertyChanged
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                int id = e.PropertyEnum.Property.Id;
                // ToString throws on a null value; that exception lands in the catch below and is
                // only reported.
                string value = e.PropertyEnum.Property.Value.GetValue().ToString();
                bool setModified = false;
                bool reDrawNode = false;

                if (value != PreviousValue)
                {
                    // A KO row asks for the node to be redrawn after the value is stored.
                    if ((PropertyStatusTags)e.PropertyEnum.Property.Tag == PropertyStatusTags.KO)
                        reDrawNode = true;


                    #region Labels
                    // Header rows (ids 0 upward) fail this test and change nothing. Description id
                    // 130 passes and writes to appliance 130 - 128 = 2.
                    if ((id & WebPagesAppliancesPropertyGrid.BitDescription) == BitDescription)
                    {
                        int appIdx = id - BitDescription;

                        _nodeValue.GetAppliances[appIdx].Description = value;
                        setModified = true;
                    }
                    #endregion
                }

                // Stores the value as PreviousValue, records the changed id on the selected tree
                // node and flags the project as modified. The node is redrawn only for a KO row
                // while the grid has focus.
                if (setModified)
                {
                    PreviousValue = value;
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
                    AppHelper.GetProject().ReportModifications();
                    if (reDrawNode && GridContainsFocus)
                        AppHelper.TreeManager.SelectedNode.DrawNode();
                }
            }
            catch (Exception)
            {
                // Every exception is reported through ExceptionManager.Manage and then swallowed.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[WebPagesAppliancesPropertyGrid][OnPropertyChanged]");
            }
        }
        #endregion

        #region GetSelectedItemIndex
        internal int? GetSelectedItemIndex()
        {
            // Gives null for the root and for header rows, and the appliance position for a
            // description row.
            int id = SelectedPropertyEnumerator.Property.Id;
            // The root's -1 has every bit set in two's complement, so without this check it would
            // match BitDescription and return -1 - 128 = -129.
            if (id == -1)
                return null;

            foreach (int bit in _bitArray)
            {
                // Returns on the first matching marker: id 129 gives 129 - 128 = 1, the second
                // appliance.
                if ((id & bit) == bit)
                    return (id - bit);
            }

            return null;
        }
        #endregion

        #region CheckValidity
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // No field checks run. The status is reset, all of it in Full mode and only the
            // dependent parts otherwise, and true is returned.
            nodeStatus = base.CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();

            return true;
        }
        #endregion
    }
    #endregion
}
