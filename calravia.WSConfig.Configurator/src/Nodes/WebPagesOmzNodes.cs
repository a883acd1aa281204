/*
 * Two configuration tree nodes and one property-grid controller for Omnia2 web pages and remote
 * access. The lights node shows a grid of lights for each page, with page tabs that can be added,
 * renamed, removed and dragged into a new order. The alarms node shows one flat alarm list. In
 * both nodes the up and down buttons reorder the model, then reload the grid and select the moved
 * row again. The property grid shows the remote-access channel and actuator in two categories,
 * each with an enable row. Choices made in the grid or in the address dialog are written into the
 * shared node model and reported to the project.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Janus.Windows.GridEX;
using VisualHint.SmartPropertyGrid;
using calravia.Common.Entities.Configurators;
using calravia.common.Exceptions;
using calravia.common.Grids;
using calravia.common.Grids.GridEXes;
using calravia.common.Grids.Misc;
using calravia.common.Grids.PropertyGrids;
using calravia.common.ResManager;
using calravia.Plugins;
using calravia.Plugins.AutomationAddress;
using calravia.WSConfig.Common.StaticManagers;
using calravia.WSConfig.Configurator.Resources;
using calravia.WSConfig.Configurator.Resources.Languages;
using calravia.WSConfig.Configurator.StaticManagers;
using calravia.WSConfig.Configurator.Utilities;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
    /// <summary>
    /// Rappresenta il nodo luci di Omnia2.
    /// </summary>
    internal class WebPagesLightsOmzNode : WebPagesLightsNode
    {
        /// <summary>
        /// Grid name passed to WebPagesLightsOmzGridEx when the view is built.
        /// </summary>
        private const string _name = "lights";

        /// <summary>
        /// Costruisce il nodo.
        /// </summary>
        internal override void BuildNode()
        {
            // Any failure while building is passed to ExceptionManager and is not rethrown, so the
            // tree keeps going and the node is left partly built.
            try
            {
                _view = new WebPagesLightsOmzGridEx(_name, _imageList);
                // A project with no pages leaves the grid without data; when pages exist, the
                // first page's lights are shown to match the first tab.
                if (_data.Pages.Count > 0)
                {
                    _view.SetData(_data.Pages[0].Items);
                }
                ItemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Remove |
                                                BTItemManager.VisibleButtons.AddPage | BTItemManager.VisibleButtons.RemovePage |
                                                BTItemManager.VisibleButtons.RenamePage | BTItemManager.VisibleButtons.MoveUp | 
                                                BTItemManager.VisibleButtons.MoveDown);
                PageManager = new BTPageManager();

                // The ten tooltip slots are filled by position, and string.Empty fills the slots
                // this node leaves without text.
                ItemManager.SetToolTipTexts(Lang.itemManager_light_add_toolTip, string.Empty,
                                            Lang.itemManager_light_remove_toolTip, Lang.itemManager_light_removeAll_toolTip,
                                            Lang.itemManager_addPage_toolTip, Lang.itemManager_removePage_toolTip,
                                            Lang.itemManager_renamePage_toolTip, string.Empty,
                                            Lang.itemManager_moveUp_toolTip, Lang.itemManager_moveDown_toolTip);
                // The number shown next to the tree label is the page count, not the light count.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_lights, _data.Pages.Count);

                // The page tabs and the item buttons are set up and the shared handlers attached
                // before the move handlers below are added to them.
                InitPageManager();
                UpdateItemManager();
                AssignEventhandlers();

                ItemManager.MoveUpClick += new BTItemManager.EventHandler(ItemManager_MoveUpClick);
                ItemManager.MoveDownClick += new BTItemManager.EventHandler(ItemManager_MoveDownClick);
                PageManager.PageMoved += new BTPageManager.PageMovedEventHandler(PageManager_PageMoved);
                // Tab dragging is turned on only after PageMoved is subscribed, so every drag
                // reaches PageManager_PageMoved.
                PageManager.CanReorderTabs = true;
                // Drawing comes last, once data, managers and handlers are all in place.
                _view.Draw(_nodeAtt.Label);                
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesLightsNode][BuildNode]");
            }
        }

        /// <summary>
        /// Gestisce lo spostamento di una pagina.
        /// </summary>
        /// <param name="sender">Origine/destinazione dell'evento.</param>
        /// <param name="e">Informazioni sull'evento.</param>
        private void PageManager_PageMoved(object sender, TabStripTabMovedEventArgs e)
        {
            // The model is reordered first so that the index used on the next line points at the
            // page that was dragged.
            _data.MovePage(e.NewIndex, e.OldIndex);

            // The grid is rebound to the page now at the dropped tab's index, so it keeps showing
            // the page the user moved.
            _view.SetData(_data.Pages[e.NewIndex].Items);
            _view.Draw(_nodeAtt.Label);

            AppHelper.GetProject().ReportModifications();
        }

        /// <summary>
        /// Moves the first selected light one place down within the page on the selected tab; if
        /// the model refuses the move, nothing else changes.
        /// </summary>
        void ItemManager_MoveDownClick(object sender, EventArgs e)
        {
            // With no selected row there is nothing to move.
            if (((BTGridEx)_view).SelectedItems.Count == 0)
                return;

            // Only the first selected row is used; its bound Light object identifies the item in
            // the model, and its grid position is used to select it again afterwards.
            Light selectedLight = (Light)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int modifiedLightIndex = ((BTGridEx)_view).SelectedItems[0].Position;

            // The move is made on the page under the selected tab, so
            // PageManager.SelectedPageIndex must match the page the grid is bound to.
            bool movedDown = _data.Pages[PageManager.SelectedPageIndex].MoveDownLight(selectedLight);

            // A false result leaves the model unchanged, so the grid is not reloaded and no change
            // is reported.
            if (!movedDown)
                return;

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(modifiedLightIndex + 1);

            // The change is reported, and the item buttons are refreshed only after the selection
            // has been restored.
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        /// <summary>
        /// Mirror of ItemManager_MoveDownClick: the row moves up one place and the selection
        /// follows it to position minus one.
        /// </summary>
        void ItemManager_MoveUpClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
                return;

            // As in the move-down handler, the bound Light and its grid position come from the
            // first selected row.
            Light selectedLight = (Light)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int modifiedLightIndex = ((BTGridEx)_view).SelectedItems[0].Position;

            bool movedUp = _data.Pages[PageManager.SelectedPageIndex].MoveUpLight(selectedLight);

            // A false result leaves the model and grid untouched and reports nothing.
            if (!movedUp)
                return;

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(modifiedLightIndex - 1);

            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }
    }

    /// <summary>
    /// Rappresenta il nodo allarmi di Omnia2
    /// </summary>
    internal class WebPagesAlarmsOmzNode : WebPagesAlarmsNode
    {
        /// <summary>
        /// Grid name passed to WebPagesAlarmsGridEx when the view is built.
        /// </summary>
        private const string _name = "alarms";

        /// <summary>
        /// Costruisce il nodo
        /// </summary>
        internal override void BuildNode()
        {
            // Errors are passed to ExceptionManager and not rethrown, as in the lights node.
            try
            {
                // The grid takes the whole alarms model as well as the alarm list it shows.
                _view = new WebPagesAlarmsGridEx(_name, _imageList, _data);
                _view.SetData(_data.Alarms);
                // Alarms have no pages, so only item buttons are shown, including the second add
                // button (Add2).
                _itemManager = new BTItemManager(BTItemManager.VisibleButtons.Add | BTItemManager.VisibleButtons.Add2 |
                                                 BTItemManager.VisibleButtons.Remove | BTItemManager.VisibleButtons.RemoveAll |
                                                 BTItemManager.VisibleButtons.MoveUp | BTItemManager.VisibleButtons.MoveDown);

                // The four page-related tooltip slots are empty because no page buttons are
                // visible for this node.
                _itemManager.SetToolTipTexts(Lang.itemManager_alarm_add_toolTip, Lang.itemManager_alarm_add2_toolTip,
                                             Lang.itemManager_remove_toolTip, Lang.itemManager_removeAll_toolTip,
                                             string.Empty, string.Empty, string.Empty, string.Empty, Lang.itemManager_moveUp_toolTip, Lang.itemManager_moveDown_toolTip);
                // The tree count shows how many alarms there are.
                AppHelper.TreeManager.SetTreeNodeElementNumber(this, Lang.treeView_alarms, _data.Alarms.Count);

                UpdateItemManager();
                AssignEventhandlers();

                _itemManager.MoveUpClick += new BTItemManager.EventHandler(ItemManager_MoveUpClick);
                _itemManager.MoveDownClick += new BTItemManager.EventHandler(ItemManager_MoveDownClick);

                _view.Draw(_nodeAtt.Label);
            }
            catch
            {
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToBuildNode), "[WebPagesAlarmsNode][BuildNode]");
            }
        }

        /// <summary>
        /// Moves the first selected alarm one row down in the single alarm list and keeps it
        /// selected.
        /// </summary>
        private void ItemManager_MoveDownClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
                return;

            // The bound Alarm identifies the item in the model; its grid position is used to
            // select it again after the reload.
            Alarm selectedAlarm = (Alarm)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int modifiedAlarmIndex = ((BTGridEx)_view).SelectedItems[0].Position;

            // There are no pages here, so the move acts directly on the alarms model.
            bool movedDown = _data.MoveDownAlarm(selectedAlarm);

            // When the move does not happen, nothing is reloaded and no change is reported.
            if (!movedDown)
                return;

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(modifiedAlarmIndex + 1);

            // Reported and refreshed only after a real move.
            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }

        /// <summary>
        /// Mirror of the move-down handler: a successful move up selects the alarm at position
        /// minus one.
        /// </summary>
        private void ItemManager_MoveUpClick(object sender, EventArgs e)
        {
            if (((BTGridEx)_view).SelectedItems.Count == 0)
                return;

            Alarm selectedAlarm = (Alarm)((BTGridEx)_view).SelectedItems[0].GetRow().DataRow;
            int modifiedAlarmIndex = ((BTGridEx)_view).SelectedItems[0].Position;

            // Same single-list move as above, toward the top.
            bool movedUp = _data.MoveUpAlarm(selectedAlarm);

            if (!movedUp)
                return;

            ((BTGridEx)_view).Refetch();
            ((BTGridEx)_view).SelectedItems.Clear();
            ((BTGridEx)_view).SelectedItems.Add(modifiedAlarmIndex - 1);

            AppHelper.GetProject().ReportModifications();
            UpdateItemManager();
        }
    }

    /// <summary>
    /// PropertyGrid controller del nodo accesso remoto della configurazione di Sistema di Omnia2.
    /// </summary>
    internal class RemoteAccessPropertyGrid : WSPropertyGrid
    {
        /// <summary>
        /// Channel written to the model when access is switched on; it is the first entry of the
        /// channel list ("1").
        /// </summary>
        private const string DefaultAccessChannel = "1";
        /// <summary>
        /// Actuator address written to the model when signaling is switched on; it stays in place
        /// until the address dialog replaces it.
        /// </summary>
        private const string DefaultAccessActuator = "0101";

        /// <summary>
        /// Model for remote access, set by SetData and read and written by every other member, so
        /// SetData must run before Draw or any event.
        /// </summary>
        private Project.WSConfigProject.RemoteAccessNode _nodeValue;

        /// <summary>
        /// Costruisce la RemoteAccessPropertyGrid
        /// </summary>
        /// <param name="nodeName">Nome del nodo.</param>
        /// <param name="imageList">Lista delle icone dei nodi.</param>
        public RemoteAccessPropertyGrid(string nodeName, ImageList imageList)
            : base(nodeName, imageList)
        {
            //viene creato la lista delle icone per i valori delle properties.
            ImageListValues = new ImageList[1]; // disabilitato (1)
            // The array holds one image list, shared by both enable rows through
            // ImageListValues[0].
            for (int i = 0; i < ImageListValues.Length; i++)
            {
                ImageListValues[i] = new ImageList();
            }

            // Both icons go into image list 0, disabled first and then enabled, the same order as
            // the two values listed in OnDisplayedValuesNeeded.
            FillValuesIcons(GenericRes.disabled, 0, 1);
            FillValuesIcons(GenericRes.enabled, 0, 1);
        }

        /// <summary>
        /// Consente di assegnare un nuovo dato al controller.
        /// </summary>
        /// <param name="data">Dato assegnato</param>
        public override void SetData(object data)
        {
            // A null argument or a value of another type makes the cast give null, which is turned
            // into the error below.
            try
            {
                _nodeValue = data as Project.WSConfigProject.RemoteAccessNode;

                if (_nodeValue == null)
                    throw new Exception("nodeValue is null");
            }
            catch (Exception ex)
            {
                // Only the log keeps the inner exception; callers receive a BTException with the
                // unableToSetValueNode code.
                LogManager.LogException(ex, "[RemoteAccessPropertyGrid][SetData]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
            }
        }

        /// <summary>
        /// Disegna il PropertyGrid.
        /// </summary>
        /// <param name="nodeLabel">Nome del nodo da passare al controller.</param>
        public override void Draw(string nodeLabel)
        {
            // Any failure, including use before SetData has set _nodeValue, is logged and rethrown
            // as unableToDrawView.
            try
            {
                // The base draw runs first, then the root category is added with id -1 so it
                // cannot clash with the ids below.
                base.Draw(nodeLabel);

                RootEnum = AppendRootCategory(-1, nodeLabel);
                RootEnum.Property.Comment = Lang.prpGrid_remoteAccess_comment;
                RootEnum.Property.ImageIndex = (int)eImages.root;


                #region Categories
                // These ids must stay in step with the literal case values 2, 3 and 5 in
                // OnDisplayedValuesNeeded and OnPropertyChanged, and with the FindProperty(3) and
                // FindProperty(6) calls.
                const int categoryAccess = 1;
                const int categorySignaling = 4;
                #endregion Categories

                #region Properties
                const int propertyAccessIsEnabled = 2;
                const int propertyAccessValue = 3;
                const int propertyAccessSignalingIsEnabled = 5;
                const int propertyAccessSignalingValue = 6;
                #endregion Properties

                #region Categoria Acces
                // Id is set just before each append call because the id passed in comes from it.
                Id = categoryAccess;
                PropertyEnumerator category = AppendRootCategory(Id, Lang.prpGrid_remoteAccess_act_header);
                category.Property.Tag = PropertyStatusTags.OK;

                // An empty channel, or channel "0" (no auxiliary), is read as access turned off,
                // so the enable row shows "disabled" and the channel row is greyed out.
                bool sectionDisabled = _nodeValue.FromXmlAccessChannel() == string.Empty;

                // This row shows one of the two texts offered for ids 2 and 5, and its "list" feel
                // lets the user pick the other.
                Id = propertyAccessIsEnabled;
                PropertyEnumerator property = AppendManagedProperty(category, Id, Lang.prpGrid_remoteAccess_act_enable_title,
                                                             typeof(string),
                                                             sectionDisabled
                                                                 ? Lang.genericText_disabled
                                                                 : Lang.genericText_enabled,
                                                             Lang.prpGrid_remoteAccess_act_enable_comment);
                property.Property.Tag = PropertyStatusTags.OK;
                property.Property.Value.ImageList = ImageListValues[0];
                property.Property.Value.ImageSize = new Size(16, 16);
                // The list editor gets its entries from OnDisplayedValuesNeeded.
                property.Property.Feel = GetRegisteredFeel("list");

                // Channel row: it shows the model's channel as converted by FromXmlAccessChannel,
                // and its list offers channels one to nine.
                Id = propertyAccessValue;
                property = AppendManagedProperty(category, Id, Lang.prpGrid_remoteAccess_act_value_title,
                                                 typeof(string),
                                                 _nodeValue.FromXmlAccessChannel(),
                                                 Lang.prpGrid_remoteAccess_act_value_comment);
                property.Property.Tag = PropertyStatusTags.OK;
                property.Property.Feel = GetRegisteredFeel("list");

                // When access is off, the channel row stays visible but cannot be edited until the
                // enable row is switched on.
                if (sectionDisabled)
                    EnableProperty(property, false);
                #endregion Categoria Acces

                #region Categoria Segnalazione
                Id = categorySignaling;
                category = AppendRootCategory(Id, Lang.prpGrid_remoteAccess_sign_header);
                category.Property.Tag = PropertyStatusTags.OK;

                // Signaling counts as off when the actuator address is null or empty.
                sectionDisabled = string.IsNullOrEmpty(_nodeValue.RemoteAccessActuator);

                Id = propertyAccessSignalingIsEnabled;
                property = AppendManagedProperty(category, Id, Lang.prpGrid_remoteAccess_sign_enable_title,
                                          typeof(string),
                                          sectionDisabled
                                              ? Lang.genericText_disabled
                                              : Lang.genericText_enabled,
                                          Lang.prpGrid_remoteAccess_sign_enable_comment);
                property.Property.Tag = PropertyStatusTags.OK;
                property.Property.Value.ImageList = ImageListValues[0];
                property.Property.Value.ImageSize = new Size(16, 16);
                property.Property.Feel = GetRegisteredFeel("list");

                // The actuator row uses the "button" feel, so it is edited only through
                // OnPropertyButtonClicked and the address dialog, never typed in.
                Id = propertyAccessSignalingValue;
                property = AppendManagedProperty(category, Id, Lang.prpGrid_remoteAccess_sign_value_title,
                                                 typeof(string), _nodeValue.FromXmlAccessActuator(),
                                                 Lang.prpGrid_remoteAccess_sign_value_comment);
                property.Property.Tag = PropertyStatusTags.OK;
                property.Property.Feel = GetRegisteredFeel("button");

                // When signaling is off, the actuator row is greyed out.
                if (sectionDisabled)
                    EnableProperty(property, false);
                #endregion Categoria Segnalazione
            }
            catch (Exception ex)
            {
                LogManager.LogException(ex, "[RemoteAccessPropertyGrid][Draw]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        /// <summary>
        /// Supplies the drop-down entries for the list-feel rows and leaves all other properties to
        /// the base class.
        /// </summary>
        protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
        {
            try
            {
                base.OnDisplayedValuesNeeded(e);

                int propertyId = e.PropertyEnum.Property.Id;
                string[] values;                

                switch (propertyId)
                {
                    // Both enable rows use the same pair of entries: index 0 is disabled and index
                    // 1 is enabled, which OnPropertyChanged relies on.
                    case 2:
                    case 5:
                        {                            
                            values = new string[2];
                            values[0] = Lang.genericText_disabled;
                            values[1] = Lang.genericText_enabled;
                            break;
                        }

                    // Nine channel entries, labelled 1 to 9; entry i stands for channel i + 1, so
                    // index 0 is channel "1" and index 8 is channel "9".
                    case 3:
                        {
                            values = new string[9];

                            for (int i = 0; i < values.Length; i++)
                            {
                                values[i] = Lang.prpGrid_remoteAccess_act_value_listFormat(i + 1);
                            }

                            break;
                        }

                    // For any other id, no list is set.
                    default:
                        return;
                }
                e.DisplayedValues = values;
            }
            catch (BTException ex)
            {
                // Only BTException is caught here; other exceptions reach the caller unchanged.
                LogManager.LogException(ex, "[RemoteAccessPropertyGrid][OnDisplayedValuesNeeded]");
                throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
            }
        }

        /// <summary>
        /// Writes the user's choice into the model, keeps the dependent rows in step with it and
        /// reports the change.
        /// </summary>
        protected override void OnPropertyChanged(VisualHint.SmartPropertyGrid.PropertyChangedEventArgs e)
        {
            try
            {
                base.OnPropertyChanged(e);

                int propertyId = e.PropertyEnum.Property.Id;
                // The displayed text is compared with PreviousValue, so choosing the value that is
                // already shown writes nothing.
                string newValue = e.PropertyEnum.Property.Value.GetValue() as string;
                bool hasChanged = false;
                bool mustRedraw = false;

                if (newValue != PreviousValue)
                {
                    // A row tagged "KO" had a status problem, so after a real change the whole
                    // node is redrawn to refresh its markers.
                    if (e.PropertyEnum.Property.Tag.ToString() == "KO")
                        mustRedraw = true;

                    switch (propertyId)
                    {
                        #region accessIsEnabled

                        case 2:
                            {
                                // The choice is read from the open list editor by index, not from
                                // the text, using the disabled/enabled order from
                                // OnDisplayedValuesNeeded.
                                if (((PropInPlaceList)InPlaceControl).SelectedIndex == 0)
                                {
                                    //Disabilitazione accesso
                                    _nodeValue.RemoteAccessChannel = string.Empty;


                                    // The channel row is cleared and locked so it cannot show or
                                    // edit a channel while access is off.
                                    FindProperty(3).Property.Value.SetValue(string.Empty);
                                    EnableProperty(FindProperty(3), false);

                                    hasChanged = true;
                                }
                                else
                                {
                                    //Abilitazione acceso
                                    _nodeValue.RemoteAccessChannel = DefaultAccessChannel;

                                    // Switching access on stores the default channel and shows it
                                    // as converted by FromXmlAccessChannel, then unlocks the row.
                                    FindProperty(3).Property.Value.SetValue(_nodeValue.FromXmlAccessChannel());
                                    EnableProperty(FindProperty(3), true);

                                    hasChanged = true;
                                }


                                hasChanged = true;

                                break;
                            }

                        #endregion accessIsEnabled

                        #region accessValue

                        case 3:
                            {
                                // List index plus one gives the channel; for example, picking the
                                // third entry (index 2) stores "3".
                                _nodeValue.RemoteAccessChannel = (((PropInPlaceList)InPlaceControl).SelectedIndex + 1).ToString();
                                hasChanged = true;
                                break;
                            }
                        #endregion accessValue

                        #region signalIsEnabled

                        case 5:
                            {
                                // Same disabled/enabled index rule as the access enable row.
                                if (((PropInPlaceList)InPlaceControl).SelectedIndex == 0)
                                {
                                    // Turning signaling off clears the actuator in the model and
                                    // clears and locks the actuator row.
                                    _nodeValue.RemoteAccessActuator = string.Empty;
                                    FindProperty(6).Property.Value.SetValue(string.Empty);
                                    EnableProperty(FindProperty(6), false);
                                }
                                else
                                {
                                    // Turning signaling on stores the default actuator address and
                                    // shows it as converted by FromXmlAccessActuator.
                                    _nodeValue.RemoteAccessActuator = DefaultAccessActuator;
                                    FindProperty(6).Property.Value.SetValue(_nodeValue.FromXmlAccessActuator());
                                    EnableProperty(FindProperty(6), true);
                                }
                                hasChanged = true;

                                break;
                            }

                        #endregion signalIsEnabled                        
                    }
                }

                // Id 6 has no case here, because its value changes only through the button
                // handler, which reports its own change.
                if (hasChanged)
                {
                    // PreviousValue is updated only after a change is accepted, so the next edit
                    // is compared with what is now stored.
                    PreviousValue = newValue;
                    AppHelper.TreeManager.SelectedNode.ChangedPropertyId = propertyId;
                    AppHelper.GetProject().ReportModifications();

                    // The redraw happens only if the row was tagged "KO" before the edit and the
                    // grid still has focus.
                    if (mustRedraw && GridContainsFocus)
                        AppHelper.TreeManager.SelectedNode.DrawNode();
                }
            }
            catch (Exception)
            {
                // Errors are handled here and not rethrown, unlike in Draw and SetData.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[RemoteAccessPropertyGrid][OnPropertyChanged]");
            }
        }

        /// <summary>
        /// Opens the automation address dialog for the actuator row, which is the only "button"
        /// property in this grid.
        /// </summary>
        protected override void OnPropertyButtonClicked(PropertyButtonClickedEventArgs e)
        {
            try
            {
                base.OnPropertyButtonClicked(e);                

                #region actuator

                AutomationAddressUtility automationAddress;
                // The dialog is set up for actuator addresses, with the app language, the resource
                // text id and the current log level.
                automationAddress = new AutomationAddressUtility(GenericUtilities.AppLanguage,
                                                                 ((BTResourceManager)Lang.ResXResourceManager).TextID,
                                                                 LogManager.GetLogLevel(),
                                                                 AddressType.actuator,
                                                                 true, false, true);

                // The current actuator is passed in as the only value, so the dialog opens on the
                // stored address; it may be empty.
                ArrayList ar = new ArrayList();
                ar.Add(_nodeValue.RemoteAccessActuator);
                automationAddress.SetValues(ar);

                automationAddress.Show();

                // On cancel, the model and the row are left as they were and nothing is reported.
                if (automationAddress.GetResponse() == Response.Cancel)
                    return;

                // Only the first returned value is used; a missing or non-string value goes to the
                // error path below.
                string newValue = automationAddress.GetValues()[0] as string;

                if (newValue == null)
                    throw new Exception("newValue is null");

                // The model keeps the raw address, while the row shows the dialog's readable
                // description of it.
                _nodeValue.RemoteAccessActuator = newValue;
                e.PropertyEnum.Property.Value.SetValue(automationAddress.GetDescription());
                // Marking the property as changed tells the grid that the button changed its
                // value.
                e.PropertyChanged = true;
                AppHelper.GetProject().ReportModifications();

                #endregion actuator
            }
            catch
            {
                // After an error the node is redrawn from the model, so the row shows the stored
                // actuator again.
                ExceptionManager.Manage(new BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[RemoteAccessPropertyGrid][OnPropertyButtonClicked]");
                AppHelper.TreeManager.SelectedNode.DrawNode();
            }
        }

        /// <summary>
        /// Esegue una validazione della sintassi dei campi del nodo.
        /// </summary>
        /// <param name="validityCheckMode">Modalità di validazione</param>
        /// <param name="nodeStatus">Stato di sincronizzazione</param>
        public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // Validation always passes; it only resets the node status, fully in ValidityCheckModes.Full mode and
            // otherwise just the dependent part.
            nodeStatus = CurrentNodeStatus;

            // nodeStatus is taken from CurrentNodeStatus, so the reset acts on the status object
            // this grid holds.
            if (validityCheckMode == ValidityCheckModes.Full)
            {
                nodeStatus.ResetAll();
            }
            else
            {
                nodeStatus.ResetDependent();
            }

            return true;
        }
    }
}
