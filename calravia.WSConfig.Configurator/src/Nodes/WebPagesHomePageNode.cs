/*
 * Shows the project's home page detectors in a grid, next to an item manager with Add, Add2,
 * Remove and RemoveAll buttons. InitNode must run first to load the home page data, and BuildNode
 * then creates the grid and the buttons, wires the handlers and draws the grid. DrawNode places
 * the grid in the left area and the item manager in the right area. Each button handler changes
 * the detector list, reports the project as modified, then recomputes which buttons are enabled
 * and the detector count shown in the tree label. Validity checks are passed to the grid.
 */
using System;
using System.Windows.Forms;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.common.Exceptions;
using calravia.Common.Entities.Configurators;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesHomePageNode : BTTreeNode
    {
        private const string _name = "homePage";
        private const string _imageKey = "homePage";

        /// <summary>
        /// Read once at construction; UpdateItemManager compares the number of detectors of each
        /// kind against these limits.
        /// </summary>
        private readonly int _maxWindDetectorNumber;
        private readonly int _maxBrightnessDetectorNumber;

        private BTItemManager _itemManager;
        private HomePageNode _data;

        internal WebPagesHomePageNode()
            : base(_name, Lang.treeView_homePage, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            _maxWindDetectorNumber = AppAttributes.MaxWindDetector;
            _maxBrightnessDetectorNumber = AppAttributes.MaxLuxLevelDetector;
        }

        internal override IBTView View
        {
            get
            {
                // Stays null until BuildNode assigns it.
                return _view;
            }
        }

        internal override NodeAttributes GetNodeAttributes()
        {
            return _nodeAtt;
        }

        internal override void InitNode()
        {
            try
            {
                // A failure is logged and rethrown as a BTException with unableToInitNode, leaving
                // _data unset so BuildNode cannot proceed.
                _data = AppHelper.GetProject().HomePage;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesHomePageNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                _view = new WebPagesHomePageGridEx(_name, _imageList);
                // The grid is given the home page's Detectors; the add handlers change _data and
                // then call Refetch so the grid shows the new rows.
                _view.SetData(_data.Detectors);

                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Add2 | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                // The first four texts go, in order, to Add, Add2, Remove and RemoveAll; the four
                // empty strings are for buttons that are not made visible here.
                _itemManager.SetToolTipTexts(Lang.itemManager_homePage_add_toolTip, Lang.itemManager_homePage_add2_toolTip, Lang.itemManager_homePage_remove_toolTip, Lang.itemManager_homePage_removeAll_toolTip, string.Empty, string.Empty, string.Empty, string.Empty);

                // Writes the detector count into the tree label; every handler that changes the
                // list repeats this call.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_homePage, _data.Detectors.Count);
                // Has to run after _itemManager is created, because it sets that object's button
                // states.
                UpdateItemManager();
                
                AssignEventhandlers();

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Failures are handed to ExceptionManager and not rethrown, so the node can be
                // left partly built.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesHomePageNode][BuildNode]");
            }
        }

        private void AssignEventhandlers()
        {
            _itemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.Add2Click += new BTItemManager.EventHandler(_itemManager_Add2Click);
            _itemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            // Add creates a wind detector, and Add2 below creates a lux level detector.
            _data.AddWindDetector();
            ((BTGridEx)_view).Refetch();

            AppHelper.GetProject().ReportModifications();

            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_homePage, _data.Detectors.Count);
        }

        private void _itemManager_Add2Click(object sender, EventArgs e)
        {
            _data.AddLuxLevelDetector();
            ((BTGridEx)_view).Refetch();

            AppHelper.GetProject().ReportModifications();

            UpdateItemManager();
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_homePage, _data.Detectors.Count);
        }

        /// <summary>
        /// Removal goes through the grid, which deletes the selected rows. Deleting is allowed only
        /// during this call, and the finally block turns it off again even if Delete throws.
        /// </summary>
        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            try
            {
                ((BTGridEx)_view).AllowDelete = Janus.Windows.GridEX.InheritableBoolean.True;
                ((BTGridEx)_view).Delete();

                AppHelper.GetProject().ReportModifications();

                UpdateItemManager();
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_homePage, _data.Detectors.Count);
            }
            finally
            {
                ((BTGridEx)_view).AllowDelete = Janus.Windows.GridEX.InheritableBoolean.False;
            }
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Nothing is removed unless the user answers Yes.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try
                {
                    ((BTGridEx)_view).AllowDelete = Janus.Windows.GridEX.InheritableBoolean.True;
                    // Selects every row by its position so that one Delete call removes them all.
                    foreach (Janus.Windows.GridEX.GridEXRow row in ((BTGridEx)_view).GetRows())
                    {
                        ((BTGridEx)_view).SelectedItems.Add(row.Position);
                    }
                    ((BTGridEx)_view).Delete();

                    AppHelper.GetProject().ReportModifications();

                    UpdateItemManager();
                    AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_homePage, _data.Detectors.Count);
                }
                finally
                {
                    ((BTGridEx)_view).AllowDelete = Janus.Windows.GridEX.InheritableBoolean.False;
                }
            }
        }

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);
                // The grid goes in the left area and the button panel in the right area.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesHomePageNode][DrawNode]");
            }
        }

        /// <summary>
        /// Starts with every button enabled and then narrows. With an empty list the remove buttons
        /// are disabled. When a kind reaches its limit, its add button is disabled. For example,
        /// with a wind limit of 2 and a list of two wind detectors and no lux detectors, Add is
        /// disabled while Add2 and the remove buttons stay enabled.
        /// </summary>
        private void UpdateItemManager()
        {
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetAdd2ButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);

            if (_data.Detectors.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetAdd2ButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }

            // Uses an equality test, so Add is disabled only when the wind detector count exactly
            // equals the limit.
            if (_data.Detectors.FindAll(d => (d is WindDetector)).Count == _maxWindDetectorNumber)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }

            if (_data.Detectors.FindAll(d => (d is LuxLevelDetector)).Count == _maxBrightnessDetectorNumber)
            {
                _itemManager.SetAdd2ButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out BTUtils.validation.NodeStatus nodeStatus)
        {
            try
            {
                // The grid decides validity and fills nodeStatus. Any exception is logged under
                // the DoCrossChecks tag and rethrown as unableToCheckNode.
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesHomePageNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        /// <summary>
        /// Left empty: this node declares no dependencies on other nodes.
        /// </summary>
        internal override void DefineNodeDependencies()
        {
        }
    }
}
