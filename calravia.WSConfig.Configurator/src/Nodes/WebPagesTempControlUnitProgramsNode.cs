/*
 * Shows a control unit's programs as a grid beside a button bar for adding winter or summer
 * programs, removing the selected ones or removing all. InitNode must run first: it looks up the
 * control unit by id, and BuildNode then binds that data to the grid and the button bar. Every
 * change made through the buttons reports a project modification, recomputes which buttons are
 * enabled, rewrites the program count in the tree label and asks the parent control-unit node to
 * refresh its status. Validation is delegated to the grid, which is built on demand if it does not
 * exist yet.
 */
using System;
using System.Windows.Forms;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using Janus.Windows.GridEX;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Nodo di tipo foglia che dispone di un figlio
    /// </summary>
    internal class WebPagesTempControlUnitProgramsNode : BTTreeNode
    {
        /// <summary>
        /// Each season allows at most three programs; UpdateItemManager disables that season's add
        /// button once its count reaches the limit. Only the winter limit is passed to the grid.
        /// </summary>
        private const int _maxWinterPrograms = 3;
        private const int _maxSummerPrograms = 3;
        private const string _name = "programs";
        private const string _imageKey = "programs";

        private BTItemManager _itemManager;
        private ControlUnit _data;
        /// <summary>
        /// Id of the control unit and name of the parent tree node, fixed at construction and used
        /// to look up the data and the parent node again on every change.
        /// </summary>
        private readonly int _idControlUnit;
        private readonly string _parentNodeName;

        //--------------- Costruttore e metodi della classe ---------------

        internal WebPagesTempControlUnitProgramsNode(int id, string parentNodeName)
            : base(_name, Lang.treeView_programs, _imageKey,  AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            _idControlUnit = id;
            _parentNodeName = parentNodeName;
        }

        /********* Implementazione di metodi delle interfacce *********/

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
                // A lookup that fails, or a null result used on the next line, raises an exception
                // here; it is logged and rethrown as unableToInitNode.
                _data = AppHelper.GetProject().TempControl.GetControlUnitById(_idControlUnit);
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_programs, _data.Programs.Count);
                ((WebPagesTempControlUnitNode) AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
            }
            catch (Exception e)
            {
                Common.StaticManagers.LogManager.LogException(e, "[WebPagesTempControlUnitProgramsNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                // Relies on _data set by InitNode. If it is still null, the exception is reported
                // through ExceptionManager as unableToBuildNode and is not rethrown.
                _view = new WebPagesTempControlUnitProgramsGridEx(_name, _imageList, _maxWinterPrograms, _data, false);
                _view.SetData(_data.Programs);
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Add2 | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_program_add_toolTip, 
                                             Lang.itemManager_program_add2_toolTip, 
                                             Lang.itemManager_program_remove_toolTip, 
                                             Lang.itemManager_program_removeAll_toolTip, 
                                             string.Empty, 
                                             string.Empty, 
                                             string.Empty, 
                                             string.Empty);
                // The button bar must exist before its enabling is computed and its click handlers
                // are attached. Each build creates a new bar, so handlers never pile up on one
                // instance.
                UpdateItemManager();
                AssignEventhandlers();
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesTempControlUnitProgramsNode][BuildNode]");
            }
        }

        private void AssignEventhandlers()
        {
            _itemManager.AddClick += _itemManager_AddClick;
            _itemManager.Add2Click += _itemManager_Add2Click;
            _itemManager.RemoveClick += _itemManager_RemoveClick;
            _itemManager.RemoveAllClick += _itemManager_RemoveAllClick;
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // The description is numbered from the current count plus one, so with two programs
            // the new one gets number 3. The grid is then refetched so it shows the new row before
            // counts and buttons are updated. Add2Click does the same with a summer program.
            _data.AddProgram(Lang.description_controlUnitProgramsFormat(_data.Programs.Count + 1), ControlUnitZone.TypeOfProgram.Winter);
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_programs, _data.Programs.Count);
            ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
        }

        private void _itemManager_Add2Click(object sender, EventArgs e)
        {
            _data.AddProgram(Lang.description_controlUnitProgramsFormat(_data.Programs.Count + 1), ControlUnitZone.TypeOfProgram.Summer);
            ((BTGridEx)_view).Refetch();
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_programs, _data.Programs.Count);
            ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            // Deletion is switched on only for this call, and the finally block switches it off
            // again even if Delete throws. Delete acts on the grid's selected rows, and the count
            // is then read back from _data.Programs.
            try
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                ((BTGridEx)_view).Delete();
                AppHelper.GetProject().ReportModifications();
                UpdateItemManager();
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_programs, _data.Programs.Count);
                ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
            }
            finally
            {
                ((BTGridEx)_view).AllowDelete = InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Asks for confirmation first; answering No leaves everything unchanged.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
            {
                try
                {
                    ((BTGridEx)_view).AllowDelete = InheritableBoolean.True;
                    // Every row is added to the selection so that a single Delete removes them
                    // all.
                    foreach (GridEXRow row in ((BTGridEx)_view).GetRows())
                        ((BTGridEx)_view).SelectedItems.Add(row.Position);
                    ((BTGridEx)_view).Delete();
                    AppHelper.GetProject().ReportModifications();
                    UpdateItemManager();
                    AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_programs, _data.Programs.Count);
                    ((WebPagesTempControlUnitNode)AppHelper.TreeManager.GetNodeFromName(_parentNodeName)).SetStatus();
                }
                finally
                {
                    ((BTGridEx)_view).AllowDelete = InheritableBoolean.False;
                }
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // DrawGrid clears the panel first, so the grid must be drawn before the button
                // bar. DataAreaManager also moves the bar's row 1 down to the first row after the
                // grid's span when that span covers it.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesTempControlUnitProgramsNode][DrawNode]");
            }
        }

        /// <summary>
        /// Starts with every button enabled and then narrows: no programs disables remove, three
        /// summer programs disable Add2, and three winter programs disable Add. For example, with 3
        /// winter and 1 summer program, Add is off while Add2 and remove stay on.
        /// </summary>
        private void UpdateItemManager()
        {
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetAdd2ButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);

            if (_data.Programs.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetAdd2ButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }
            
            if (_data.CountPrograms(ControlUnitZone.TypeOfProgram.Summer) == _maxSummerPrograms)
            {
                _itemManager.SetAdd2ButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
            if (_data.CountPrograms(ControlUnitZone.TypeOfProgram.Winter) == _maxWinterPrograms)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        /// <summary>
        /// Crosscheck tramite grid
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // Validation can run before the node is ever shown, so the view is built on
                // demand. If the build fails, the failure surfaces below as ErrorCodes.unableToCheckNode.
                if (_view == null)
                    BuildNode();
                // Both the result and the node status come entirely from the grid.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception e)
            {
                Common.StaticManagers.LogManager.LogException(e, "[WebPagesTempControlUnitProgramsNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        /// <summary>
        /// Metodo ereditato ma non utilizzato
        /// </summary>
        internal override void DefineNodeDependencies()
        {
        }
    }
}
