/*
 * Manages the cameras branch of the configuration tree. It takes the project's camera collection
 * and shows it in a property grid beside an item manager with Add, Remove and Remove All buttons,
 * and it keeps the grid, the buttons and the tree label in step with the list. InitNode must run
 * before BuildNode, because BuildNode and every handler work on the collection InitNode stores.
 * Each button handler first changes the list. It then calls ReDraw, reports the project as
 * modified, refreshes the button states and rewrites the element count shown in the tree.
 */
using System;
using System.Linq;
using calravia.common.Grids.Misc;
using calravia.WSConfig.Configurator.Utilities;
using System.Windows.Forms;
using calravia.common.Grids;
using Janus.Windows.GridEX.EditControls;
using static calravia.WSConfig.Configurator.Project.WSConfigProject;
using calravia.common.Exceptions;
using calravia.WSConfig.Configurator.Resources.Languages;
using DevComponents.DotNetBar.Controls;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Configurator.StaticManagers;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Resources;
using calravia.BTUtils.validation;
using Janus.Windows.UI.Dock;
using calravia.WSConfig.Common;
using calravia.WSConfig.Common.StaticManagers;
using Janus.Windows.GridEX;
using calravia.Common.Entities.Configurators;

namespace calravia.WSConfig.Configurator.Nodes
{
    internal class WebPagesCamerasNode : BTTreeNode
    {
        #region Private fields

        /// <summary>
        /// Upper bound on the number of cameras; UpdateItemManager disables Add once the list
        /// reaches exactly this count.
        /// </summary>
        private const int _maxCameras = 20;

        private const string _name = "cameras";
        private const string _imageKey = "cameras";

        /// <summary>
        /// Created in BuildNode and null before that, so UpdateItemManager, DrawNode and the
        /// handlers depend on BuildNode having run.
        /// </summary>
        private BTItemManager _itemManager;
        /// <summary>
        /// Set by InitNode from the project; the handlers add to, remove from and clear the list
        /// returned by GetCameras.
        /// </summary>
        private CamerasNode _data;

        #endregion

        #region Constructor

        internal WebPagesCamerasNode()
            : base(_name, Lang.treeView_cameras, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
        {
            // The arrow image joins the node's image list, which BuildNode later hands to the
            // property grid.
            _imageList.Images.Add(GenericRes.itemArrow);
        }

        #endregion

        #region Methods overrides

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
                // Any failure reading the project is logged and rethrown as a BTException with the
                // unableToInitNode code, so callers see a single error code.
                _data = AppHelper.GetProject().Cameras;
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesCamerasNode][InitNode]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
            }
        }

        internal override void BuildNode()
        {
            try
            {
                //Create the view
                _view = new WebPagesCamerasPropertyGrid(_name, _imageList);
                // The view gets its data here, before the item manager is set up and long before
                // Draw is called at the end.
                _view.SetData(_data);

                //Item manager
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll);
                _itemManager.SetToolTipTexts(Lang.itemManager_camera_add_toolTip, string.Empty, Lang.itemManager_camera_remove_toolTip, Lang.itemManager_camera_removeAll_toolTip, string.Empty, string.Empty, string.Empty, string.Empty);

                //Set node element number
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.GetCameras.Count);

                // Button states are set for the current camera count before the handlers are
                // attached and the view is drawn.
                UpdateItemManager();
                AssignEventhandlers();

                //Finish
                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                // Exceptions during the build are passed to ExceptionManager rather than thrown,
                // so the node can be left partly built.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesCamerasNode][BuildNode]");
            }
        }
        /// <summary>
        /// Rebinds the grid, redraws the node and selects the camera at index, moving back one
        /// place when the index has run past the end. Removing index 2 of three cameras leaves a
        /// count of 2, so index equals count and camera 1 is selected. After Remove All, ReDraw(0)
        /// on an empty list gives -1 and nothing is selected. After Add, the index is count - 1 and
        /// is used as is.
        /// </summary>
        private void ReDraw(int index)
        {
            try
            {
                // The wait cursor is reset in the finally block even if drawing or selection
                // throws.
                AppHelper.AppMainForm.Cursor = Cursors.WaitCursor;

                _view.SetData(_data);

                DrawNode();

                (_view as BTPropertyGrid).Focus();

                int selectedIndex = 0;
                if (index == _data.GetCameras.Count)
                {
                    selectedIndex = index - 1;
                }
                else
                {
                    selectedIndex = index;
                }

                // Property ids are the camera index plus the grid's BitDescription or BitLevel
                // offset; the first property is selected and the second is scrolled into view.
                if (selectedIndex >= 0)
                {
                    (_view as BTPropertyGrid).SelectProperty((View as BTPropertyGrid).FindProperty(selectedIndex + WebPagesCamerasPropertyGrid.BitDescription).GetVisibleDeepEnumerator());
                    (_view as BTPropertyGrid).EnsureVisible((View as BTPropertyGrid).FindProperty(selectedIndex + WebPagesCamerasPropertyGrid.BitLevel).GetVisibleDeepEnumerator());
                }
            }
            finally
            {
                AppHelper.AppMainForm.Cursor = Cursors.Default;
            }
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Each BuildNode call creates a new item manager, and these subscriptions attach to that
        /// new instance.
        /// </summary>
        private void AssignEventhandlers()
        {
            //Item manager
            _itemManager.AddClick += new BTItemManager.EventHandler(_itemManager_AddClick);
            _itemManager.RemoveClick += new BTItemManager.EventHandler(_itemManager_RemoveClick);
            _itemManager.RemoveAllClick += new BTItemManager.EventHandler(_itemManager_RemoveAllClick);
        }

        private void _itemManager_AddClick(object sender, EventArgs e)
        {
            _data.AddCamera();

            // The new camera is last in the list, so its index is count - 1 and ReDraw selects it.
            ReDraw(_data.GetCameras.Count - 1);
            AppHelper.GetProject().ReportModifications();

            UpdateItemManager();

            //Update tree
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.GetCameras.Count);
        }

        private void _itemManager_RemoveClick(object sender, EventArgs e)
        {
            int? selectedIndex = (_view as WebPagesCamerasPropertyGrid).GetSelectedItemIndex();
            // With no grid selection the click does nothing: no removal, redraw or modification
            // report.
            if (!selectedIndex.HasValue)
            {
                return;
            }
            _data.GetCameras.RemoveAt(selectedIndex.Value);

            ReDraw(selectedIndex.Value);
            AppHelper.GetProject().ReportModifications();

            UpdateItemManager();

            //Update tree
            AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.GetCameras.Count);
        }

        private void _itemManager_RemoveAllClick(object sender, EventArgs e)
        {
            // Only a Yes answer clears the list; No leaves the data, view and buttons untouched.
            if (MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
            {
                _data.GetCameras.Clear();

                ReDraw(0);
                AppHelper.GetProject().ReportModifications();

                UpdateItemManager();

                //Update tree
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_cameras, _data.GetCameras.Count);
            }
        }

        #endregion

        #region Node drawing

        internal override void DrawNode()
        {
            try
            {
                _view.Draw(_nodeAtt.Label);

                // The grid is placed in the left area at 0,0 and the item manager in the right
                // area at 0,1. A failure is reported through ExceptionManager instead of being
                // thrown.
                AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
                AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode), "[WebPagesCamerasNode][DrawNode]");
            }
        }

        #endregion

        #region Support methods

        /// <summary>
        /// Starts with every button enabled, then narrows. An empty list disables the remove
        /// buttons, and a list of exactly _maxCameras disables Add. With 5 cameras both stay
        /// enabled.
        /// </summary>
        private void UpdateItemManager()
        {
            _itemManager.SetAddButtonEnabling(true);
            _itemManager.SetRemoveButtonsEnabling(true);

            if (_data.GetCameras.Count == 0)
            {
                _itemManager.SetAddButtonEnabling(true);
                _itemManager.SetRemoveButtonsEnabling(false);
            }

            if (_data.GetCameras.Count == _maxCameras)
            {
                _itemManager.SetAddButtonEnabling(false);
                _itemManager.SetRemoveButtonsEnabling(true);
            }
        }

        #endregion

        #region Validity Check

        /// <summary>
        /// Validity is decided entirely by the view. Exceptions are logged and rethrown with the
        /// unableToCheckNode code.
        /// </summary>
        internal override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            try
            {
                return _view.CheckValidity(validityCheckMode, out nodeStatus);
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[WebPagesCamerasNode][DoCrossChecks]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
            }
        }

        #endregion

        #region Dependencies

        /// <summary>
        /// The cameras node declares no dependencies on other nodes.
        /// </summary>
        internal override void DefineNodeDependencies()
        {
            return;
        }

        #endregion
    }
}
