/*
 * Shows the answer service's entrance panels as a property grid, with an item manager that adds
 * panels, removes the selected one or clears them all. InitNode must run before BuildNode, because
 * BuildNode and every handler read the AnswerService object that InitNode stores. After each add
 * or remove, the same steps follow: change the panel list, redraw and reselect a row, report the
 * project as modified, reset the buttons and update the tree node's count. Button enabling depends
 * on the answering-service switch and on the panel count, which may range from 0 to 10.
 */
using System;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.Misc;
using calravia.common.Grids.PropertyGrids;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Project;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.Utilities;

namespace calravia.WSConfig.Configurator.Nodes
{
	internal class WebPagesAnswerMachineNode : BTTreeNode
	{
		private BTItemManager _itemManager;
		private WSConfigProject.AnswerServiceNode _data;
		/// <summary>
		/// Upper bound on entrance panels. Add is disabled once the list reaches this count, both
		/// in UpdateItemManager and in the enabling-changed handler.
		/// </summary>
		private const int _maxEntrancePanels = 10;
		private const string _name = "answerMachine";
		private const string _imageKey = "answerMachine";

		internal WebPagesAnswerMachineNode()
			: base(_name, Lang.treeview_answerMachine, _imageKey, AppHelper.TreeManager.GetTreeImage(_imageKey))
		{
			// The extra arrow image goes into the shared list before BuildNode passes _imageList
			// to the property grid.
			_imageList.Images.Add(GenericRes.itemArrow);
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
				// Keeps a reference to the project's AnswerService, not a copy, so the handlers
				// below change the project itself. Any failure is logged and raised again as
				// unableToInitNode.
				_data = AppHelper.GetProject().AnswerService;
			}
			catch (Exception exception)
			{
				LogManager.LogException(exception, "[WebPagesAnswerMachineNode][InitNode]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToInitNode);
			}
		}

		internal override void BuildNode()
		{
			try
			{
				// Creates a new grid on each build and feeds it the stored data. Because of that,
				// InitNode must have set _data first.
				_view = new WebPagesAnswerMachinePropertyGrid(_name, _imageList);
				_view.SetData(_data);

				_itemManager = new BTItemManager((BTItemManager.VisibleButtons.Add |
												  BTItemManager.VisibleButtons.Remove |
												  BTItemManager.VisibleButtons.RemoveAll));
				_itemManager.SetToolTipTexts(Lang.itemManager_answerMachine_add_toolTip, string.Empty,
					Lang.itemManager_answerMachine_remove_toolTip,
					Lang.itemManager_answerMachine_removeAll_toolTip, string.Empty, string.Empty,
					string.Empty, string.Empty);

				// The tree label shows the current panel count. Every add or remove handler
				// repeats this call so the count stays current.
				AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_answerMachine,
					_data.EntrancePanels.Count);
				UpdateItemManager();

				AssignEventhandlers();
				_view.Draw(_nodeAtt.Label);
			}
			catch
			{
				// Build failures go to the exception manager and are not thrown to the caller.
				StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode),
					"[WebPagesAnswerMachineNode][BuildNode]");
			}
		}

		private void ReDraw(int index)
		{
			try
			{
				AppHelper.AppMainForm.Cursor = Cursors.WaitCursor;
				_view.SetData(_data);
				DrawNode();
				((BTPropertyGrid)_view).Focus();

				if (_data.EntrancePanels.Count == 0)
					return;
				// Keeps the selection in range after a removal. With 3 panels, removing index 2
				// leaves a count of 2, so index equals count and row 1 is selected. After
				// RemoveAll the count is 0, and the method returns above before selecting
				// anything.
				int selectedIndex = index == _data.EntrancePanels.Count ? index - 1 : index;
				((BTPropertyGrid)_view).SelectProperty(
					((BTPropertyGrid)View).FindProperty(selectedIndex + WebPagesAnswerMachinePropertyGrid.BitAddress)
						.GetVisibleDeepEnumerator());
				((BTPropertyGrid)_view).EnsureVisible(
					((BTPropertyGrid)View).FindProperty(selectedIndex + WebPagesAnswerMachinePropertyGrid.BitLevel)
						.GetVisibleDeepEnumerator());
			}
			finally
			{
				// Runs even if a grid call throws, so the wait cursor is always cleared.
				AppHelper.AppMainForm.Cursor = Cursors.Default;
			}
		}

		private void AssignEventhandlers()
		{
			//Events from the ItemManager
			_itemManager.AddClick += _itemManager_AddClick;
			_itemManager.RemoveClick += _itemManager_RemoveClick;
			_itemManager.RemoveAllClick += _itemManager_RemoveAllClick;

			//Events from the PropertyGrid
			((WebPagesAnswerMachinePropertyGrid)_view).EnablingChanged += WebPagesAnswerMachineNode_EnablingChanged;
		}

		/// <summary>
		/// The service switch is applied here together with the panel count limits.
		/// </summary>
		private void WebPagesAnswerMachineNode_EnablingChanged(object sender, EnablingChangedEventArgs e)
		{
			// A value of "0" means the service is switched off, which disables both buttons.
			// Otherwise Add needs room below 10 panels and Remove needs at least one panel.
			_itemManager.SetAddButtonEnabling(e.value != "0" && _data.EntrancePanels.Count < _maxEntrancePanels);
			_itemManager.SetRemoveButtonsEnabling(e.value != "0" && _data.EntrancePanels.Count > 0);
		}

		private void _itemManager_AddClick(object sender, EventArgs e)
		{
			_data.AddEntrancePanel();
			// Selects the newly appended panel, which is the last index.
			ReDraw(_data.EntrancePanels.Count - 1);
			AppHelper.GetProject().ReportModifications();

			UpdateItemManager();
			AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_answerMachine,
				_data.EntrancePanels.Count);
		}

		private void _itemManager_RemoveClick(object sender, EventArgs e)
		{
			var index = ((WebPagesAnswerMachinePropertyGrid)_view).GetSelectedItemIndex();

			// Nothing happens when the grid reports no selected panel, for example when the root
			// row is selected.
			if (!index.HasValue)
			{
				return;
			}

			_data.EntrancePanels.RemoveAt(index.Value);
			ReDraw(index.Value);
			AppHelper.GetProject().ReportModifications();

			UpdateItemManager();
			AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_answerMachine,
				_data.EntrancePanels.Count);
		}

		private void _itemManager_RemoveAllClick(object sender, EventArgs e)
		{
			// The clear only goes ahead when the user answers Yes. Any other answer leaves the
			// list unchanged.
			if (
				MessageBox.Show(Lang.mainForm_message_confirmCancel, AppAttributes.SoftwareFriendlyName,
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
			{
				return;
			}

			_data.EntrancePanels.Clear();
			ReDraw(0);
			AppHelper.GetProject().ReportModifications();

			UpdateItemManager();
			AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeview_answerMachine,
				_data.EntrancePanels.Count);
		}

		internal override void DrawNode()
		{
			try
			{
				_view.Draw(_nodeAtt.Label);
				// The grid takes the left area at position (0,0) and the item manager the right
				// area at (0,1).
				AppHelper.AreaManager.DrawGrid(_view, 0, 0, __NODE_AREAS__.LEFT);
				AppHelper.AreaManager.DrawItemManager(_itemManager, 0, 1, __NODE_AREAS__.RIGHT);
			}
			catch
			{
				StaticManagers.ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToDrawNode),
					"[WebPagesAnswerMachineNode][DrawNode]");
			}
		}

		//Enable itemManager buttons only if needed
		private void UpdateItemManager()
		{
			// Reads the stored service switch, unlike the enabling-changed handler, which uses the
			// value from the event. A value of "0" disables both buttons.
			if (_data.Service.AnsweringService == "0")
			{
				_itemManager.SetAddButtonEnabling(false);
				_itemManager.SetRemoveButtonsEnabling(false);
				return;
			}

			_itemManager.SetAddButtonEnabling(true);
			_itemManager.SetRemoveButtonsEnabling(true);

			// Count 0 gives Add on and Remove off. Count 10 gives Add off and Remove on. Any count
			// in between leaves both on.
			if (_data.EntrancePanels.Count == 0)
			{
				_itemManager.SetAddButtonEnabling(true);
				_itemManager.SetRemoveButtonsEnabling(false);
			}

			if (_data.EntrancePanels.Count == _maxEntrancePanels)
			{
				_itemManager.SetAddButtonEnabling(false);
				_itemManager.SetRemoveButtonsEnabling(true);
			}
		}

		internal override bool CheckValidity(ValidityCheckModes validityCheckMode,
			out NodeStatus nodeStatus)
		{
			try
			{
				// Validation is done entirely by the view. Errors are logged and raised again as
				// unableToCheckNode.
				return _view.CheckValidity(validityCheckMode, out nodeStatus);
			}
			catch (Exception exception)
			{
				LogManager.LogException(exception, "[WebPagesAnswerMachineNode][DoCrossChecks]");
				throw new BTException((int)StaticManagers.ErrorCodes.unableToCheckNode);
			}
		}

		internal override void DefineNodeDependencies() { }
	}
}
