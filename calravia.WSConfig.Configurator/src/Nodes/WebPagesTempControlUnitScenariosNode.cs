/*
 * Tree node that lists a control unit's scenario programs in a grid, with an item manager for
 * adding and removing them. InitNode must run first: it loads the unit by id into _data and puts
 * the program count on the tree label. BuildNode then creates the grid over
 * _data.ScenarioPrograms, wiring Add to a new winter program and Add2 to a new summer one. Every
 * change goes through AfterChange, which refetches the grid, reports to the project, updates
 * button states and the label count, and refreshes the parent node's status.
 */
using System;
using System.Windows.Forms;
using Janus.Windows.GridEX;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// The scenario programs of a 99-zone control unit: winter ones (Add) and summer ones (Add2),
    /// at most 16 of each, numbered 1 to 16 once per season.
    /// </summary>
    internal class WebPagesTempControlUnitScenariosNode : BTTreeNode
    {
        /// <summary>
        /// Per-season limit, passed to the grid and used by UpdateItemManager to disable the
        /// matching Add button.
        /// </summary>
        private const int _maxScenarios = 16;
        private const string _name = "scenarioPrgs";
        private const string _imageKey = "scenarioPrgs";

        private BTItemManager _itemManager;
        private ControlUnit _data;
        /// <summary>
        /// Kept from the constructor: the id loads the unit in InitNode, and the parent's name
        /// finds that node again in AfterChange.
        /// </summary>
        private readonly int _idControlUnit;
        private readonly string _parentNodeName;

        internal WebPagesTempControlUnitScenariosNode(int id, string parentNodeName)
            : base(_name, Lang.treeView_scenarios, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            _idControlUnit = id;
            _parentNodeName = parentNodeName;
        }

        internal override IBTView View
        {
            get { return _view; }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                _data = AppHelper.GetProject().TempControl.GetControlUnitById(_idControlUnit);
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_scenarios, _data.ScenarioPrograms.Count);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitScenariosNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                _view = new WebPagesTempControlUnitProgramsGridEx(_name, _imageList, _maxScenarios, _data, true);
                _view.SetData(_data.ScenarioPrograms);
                // Only the add, second add, remove and remove-all buttons are shown; the last four
                // tool tip texts are left empty.
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Add2 | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_program_add_toolTip, Lang.itemManager_program_add2_toolTip,
                                             Lang.itemManager_program_remove_toolTip, Lang.itemManager_program_removeAll_toolTip,
                                             string.Empty, string.Empty, string.Empty, string.Empty);
                // Button states are set from the current counts before any handler is attached.
                UpdateItemManager();
                _itemManager.AddClick += (s, e) => AddScenario(ControlUnitZone.TypeOfProgram.Winter);
                _itemManager.Add2Click += (s, e) => AddScenario(ControlUnitZone.TypeOfProgram.Summer);
                _itemManager.RemoveClick += (s, e) => Remove(false);
                _itemManager.RemoveAllClick += (s, e) => Remove(true);
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Unlike InitNode, a failure here is handed to ExceptionManager and not rethrown.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlUnitScenariosNode][BuildNode]");
            }
        }

        /// <summary>
        /// The new scenario takes the lowest number its season does not use yet.
        /// </summary>
        private void AddScenario(ControlUnitZone.TypeOfProgram typeOfProgram)
        {
            // Example: if winter numbers 1, 2 and 4 are in use, the new winter program gets 3;
            // summer numbers are searched separately.
            int number = 1;
            while (_data.CheckIfScenarioProgramNumberUsed(number, typeOfProgram))
                number++;
            // The default label counts programs of both seasons. With two winter programs and one
            // summer program, the new one is labelled with 4, whatever number it gets.
            string description = Lang.description_controlUnitProgramsFormat(_data.ScenarioPrograms.Count + 1);
            _data.AddScenarioProgram(typeOfProgram == ControlUnitZone.TypeOfProgram.Winter
                                         ? (ControlUnitProgram)new ControlUnitWinterProgram(description, number)
                                         : new ControlUnitSummerProgram(description, number));
            AfterChange();
        }

        private void Remove(bool all)
        {
            // Remove all asks first and stops unless the answer is Yes; removing the selection
            // does not ask.
            if (all && MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) != DialogResult.Yes)
                return;
            try
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                if (all)
                    foreach (GridEXRow row in ((BTGridEx)_view).GetRows())
                        ((BTGridEx)_view).SelectedItems.Add(row.Position);
                ((BTGridEx)_view).Delete();
                AfterChange();
            }
            finally
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void AfterChange()
        {
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_scenarios, _data.ScenarioPrograms.Count);
            ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlUnitScenariosNode][DrawNode]");
            }
        }

        private void UpdateItemManager()
        {
            // The summer count is the rest of the list. With 16 winter and 3 summer programs, Add
            // is disabled and Add2 stays enabled.
            int winter = _data.ScenarioPrograms.FindAll(p => p is ControlUnitWinterProgram).Count;
            _itemManager.SetAddButtonEnabling(winter < _maxScenarios);
            _itemManager.SetAdd2ButtonEnabling(_data.ScenarioPrograms.Count - winter < _maxScenarios);
            _itemManager.SetRemoveButtonsEnabling(_data.ScenarioPrograms.Count > 0);
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                // A node never opened has no view yet; BuildNode reads _data, so InitNode must
                // already have run.
                if (_view == null)
                    BuildNode();
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                LogManager.LogException(e, "[WebPagesTempControlUnitScenariosNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        internal override void DefineNodeDependencies()
        {
        }
    }
}
