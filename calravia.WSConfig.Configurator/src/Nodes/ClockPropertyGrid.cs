/*
 * Shows one clock node as a three-row property grid (time zone, clock mode and frequency) and
 * writes each edit back to the node. SetData must run before Draw, because Draw reads each row's
 * starting text from the stored node. Draw gives the rows the fixed ids 1, 2 and 3. Those same
 * numbers pick the drop-down list in OnDisplayedValuesNeeded and the node setter in
 * OnPropertyChanged, so all three places must change together. A clock-mode edit also switches the
 * frequency row on or off.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using VisualHint.SmartPropertyGrid;

namespace calravia.WSConfig.Configurator.Nodes
{
    #region ClockPropertyGrid
    internal class ClockPropertyGrid : WSPropertyGrid
    {

        /// <summary>
        /// Set only by SetData; every other method uses it without a null check.
        /// </summary>
        private WSConfigProject.ClockNode _nodeValue;

        public ClockPropertyGrid(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
            // A single image list, filled by the two FillValuesIcons calls below and attached only
            // to the clock-mode row in Draw.
            ImageListValues = new ImageList[1];
            for (int i = 0; i < ImageListValues.Length; i++)
                ImageListValues[i] = new ImageList();

            // Disabled
            FillValuesIcons(GenericRes.notLocked, 0, 1);
            // Enabled
            FillValuesIcons(GenericRes.locked, 0, 1);
        }

        #region Methods

        #region SetData
        public override void SetData(object data)
        {
            try
            {
                // The as cast gives null instead of throwing when data is not a ClockNode, so a
                // wrong type is not reported here. It shows up in Draw, whose first _nodeValue
                // access fails and is rethrown as unableToDrawView.
                _nodeValue = data as WSConfigProject.ClockNode;
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[ClockPropertyGrid][SetData]");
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

                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = "";
                RootEnum.Property.ImageIndex = (int)eImages.root;

                #region TimeZone
                // Id 1 is the time-zone row, and the two increments below make the mode row 2 and
                // the frequency row 3. Id = ++Id increments and stores the same value, so each
                // step adds exactly one.
                Id = 1;
                PropertyEnumerator propEnum_1 = AppendManagedProperty(RootEnum, Id, Lang.prpGrid_clock_timeZone_title, typeof(string), _nodeValue.FromXmlTimeZone(), Lang.prpGrid_clock_timeZone_comment);
                propEnum_1.Property.Tag = PropertyStatusTags.OK;
                // The "list" feel makes the row a drop-down whose entries come from
                // OnDisplayedValuesNeeded case 1.
                propEnum_1.Property.Feel = GetRegisteredFeel("list");
                #endregion

                #region ClockMode
                Id = ++Id;
                PropertyEnumerator propEnum_2 = AppendManagedProperty(RootEnum, Id, Lang.prpGrid_clock_mode_title, typeof(string), _nodeValue.FromXmlClockMode(), Lang.prpGrid_clock_mode_comment);
                propEnum_2.Property.Tag = PropertyStatusTags.OK;
                propEnum_2.Property.Value.ImageSize = new Size(16, 16);
                propEnum_2.Property.Feel = GetRegisteredFeel("list");
                propEnum_2.Property.Value.ImageList = ImageListValues[0];
                #endregion

                #region Frequence
                Id = ++Id;
                PropertyEnumerator propEnum_3 = AppendManagedProperty(RootEnum, Id, Lang.prpGrid_clock_frequence_title, typeof(string), _nodeValue.FromXmlFrequence(), Lang.prpGrid_clock_frequence_comment);
                propEnum_3.Property.Tag = PropertyStatusTags.OK;
                propEnum_3.Property.Feel = GetRegisteredFeel("list");
                // The frequency row can be edited only when the node's Master text is anything
                // other than "0". FindProperty(3) relies on the frequency row having just received
                // id 3.
                EnableProperty(FindProperty(3), _nodeValue.Master != "0");
                #endregion
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[ClockPropertyGrid][Draw]");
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

                // Ids come from Draw: 1 is the time zone, 2 the clock mode and 3 the frequency.
                // Any other id, such as the root's -1, leaves listValues null.
                int id = e.PropertyEnum.Property.Id;
                string[] listValues = null;
                switch (id)
                { 

                    case 1:
                        // 25 entries for offsets -12 to +12, stored at index offset + 12: -12 is
                        // index 0, 0 is index 12, +12 is index 24. Zero and positive offsets get
                        // an explicit sign ("+0", "+3"), as FromXmlTimeZone writes them.
                        listValues = new string[25];
                        for (int i = -12; i <= 12; i++)
                        {
                            listValues[i + 12] = Lang.prpGrid_clock_timeZone_listFormat(((i >= 0) ? string.Format("+{0}", i) : i.ToString()));
                        }
                        break;

                    // Two clock-mode entries; OnPropertyChanged treats index 0 as the choice that
                    // enables the frequency row.
                    case 2:
                        listValues = new string[2];
                        listValues[0] = Lang.prpGrid_clock_mode_list_index0;
                        listValues[1] = Lang.prpGrid_clock_mode_list_index1;
                        break;

                    case 3:
                        listValues = new string[5];
                        listValues[0] = Lang.prpGrid_clock_frequence_list_index0;
                        listValues[1] = Lang.prpGrid_clock_frequence_list_index1;
                        listValues[2] = Lang.prpGrid_clock_frequence_list_index2;
                        listValues[3] = Lang.prpGrid_clock_frequence_list_index3;
                        listValues[4] = Lang.prpGrid_clock_frequence_list_index4;
                        break;
                }

                e.DisplayedValues = listValues;
            }
            catch (BTException be)
            {
                // Only BTException is caught and re-wrapped; any other exception type leaves this
                // handler unchanged.
                LogManager.LogException(be, "[ClockPropertyGrid][OnDisplayedValuesNeeded]");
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
                // The edited row's text as displayed; the cast gives null for a value that is not
                // a string.
                string value = e.PropertyEnum.Property.Value.GetValue() as string;
                bool setModified = false;
                bool reDrawNode = false;

                // Nothing is written when the value equals the one before this edit.
                if (value != PreviousValue)
                {
                    // The tag's enum name is compared, so a KO row asks for a node redraw once the
                    // new value is stored, provided the grid has focus.
                    if (e.PropertyEnum.Property.Tag.ToString() == "KO")
                        reDrawNode = true;

                    switch (id)
                    {

                        case 1:
                            // The setter receives the list position, not the text. Positions start
                            // with -12 at 0, so position 15 is the +3 entry.
                            _nodeValue.ToXmlTimeZone(((PropInPlaceList)InPlaceControl).SelectedIndex);
                            setModified = true;
                            break;

                        case 2:
                            _nodeValue.ToXmlClockMode(((PropInPlaceList)InPlaceControl).SelectedIndex);
                            // Index 0 enables the frequency row and fills it with the first
                            // frequency entry. Index 1 disables the row and blanks its text.
                            EnableProperty(FindProperty(3), ((PropInPlaceList)InPlaceControl).SelectedIndex == 0);
                            FindProperty(3).Property.Value.SetValue(((PropInPlaceList)InPlaceControl).SelectedIndex == 0 ? Lang.prpGrid_clock_frequence_list_index0 : string.Empty);
                            setModified = true;
                            break;

                        case 3:
                            _nodeValue.ToXmlFrequence(((PropInPlaceList)InPlaceControl).SelectedIndex);
                            setModified = true;
                            break;
                    }
                }

                // Only a changed value handled by cases 1 to 3 reaches here. It becomes the new
                // PreviousValue, the selected tree node records which id changed, and then the
                // project is flagged as modified.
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
                // Any exception here goes to ExceptionManager.Manage with unableToChangeValueNode
                // and is not rethrown, so the edit event returns normally.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[ClockPropertyGrid][OnPropertyChanged]");
            }
        }
        #endregion

        #region CheckValidity
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // No clock field is checked. The status is only reset, fully in Full mode and for
            // dependent parts otherwise, and the result is always true.
            nodeStatus = base.CurrentNodeStatus;

            if (validityCheckMode == ValidityCheckModes.Full)
                nodeStatus.ResetAll();
            else
                nodeStatus.ResetDependent();

            return true;
        }
        #endregion
        #endregion
    }
    #endregion
}
