/*
 * Property grid for the web session node, which exposes a single property, the session timeout,
 * picked from a fixed list. SetData must receive a ToSessionNode before Draw. Draw creates the
 * root category and the timeout property with id 1, initialised from the node's current value.
 * OnDisplayedValuesNeeded supplies the four minute choices for that id. OnPropertyChanged writes
 * the selected list index back to the node and reports the project as modified. CheckValidity
 * resets the node status and always reports valid.
 */
using System;
using System.Windows.Forms;
using calravia.WSConfig.Common.StaticManagers;
using calravia.common.Exceptions;
using VisualHint.SmartPropertyGrid;
using calravia.WSConfig.Configurator.Utilities;
using calravia.common.Grids;
using calravia.BTUtils.validation;

namespace calravia.WSConfig.Configurator.Nodes
{
  internal class WebSessionPropertyGrid : WSPropertyGrid
  {
    #region Fields

    private WSConfig.Configurator.Project.WSConfigProject.ToSessionNode _nodeValue;

    #endregion

    #region Constructors

    internal WebSessionPropertyGrid(string nodeName, ImageList imageList)
      : base(nodeName, imageList)
    {
    }

    #endregion
    
    #region Methods

    public override void SetData(object data)
    {
      try
      {
        // A wrong type yields null through the cast, and both cases surface as
        // unableToSetValueNode.
        this._nodeValue = data as Project.WSConfigProject.ToSessionNode;
        if (_nodeValue == null)
          throw new Exception("nodeValue is null");
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[WebSessionPropertyGrid][SetData]");
        throw new BTException((int)StaticManagers.ErrorCodes.unableToSetValueNode);
      }
    }

    public override void Draw(string nodeLabel)
    {
      try
      {
        base.Draw(nodeLabel);

        this.RootEnum = base.AppendRootCategory(-1, nodeLabel);
        this.RootEnum.Property.Comment = calravia.WSConfig.Configurator.Resources.Languages.Lang.prpGrid_webSession_comment;
        this.RootEnum.Property.ImageIndex = (int)eImages.root;

        // Id 1 ties this property to the case 1 branches in OnDisplayedValuesNeeded and
        // OnPropertyChanged.
        Id = 1;
        PropertyEnumerator propTimeSession = base.AppendManagedProperty(RootEnum, Id, calravia.WSConfig.Configurator.Resources.Languages.Lang.prpGrid_webSession_timeout_title, typeof(string), _nodeValue.FromXmlSessionTimeout(), calravia.WSConfig.Configurator.Resources.Languages.Lang.prpGrid_webSession_timeout_comment);

        // Starts tagged OK; OnPropertyChanged looks for a "KO" tag to decide on a redraw.
        propTimeSession.Property.Tag = calravia.common.Grids.PropertyGrids.PropertyStatusTags.OK;
        propTimeSession.Property.Feel = GetRegisteredFeel("list");
      }
      catch (Exception ex)
      {
        LogManager.LogException(ex, "[WebSessionPropertyGrid][Draw]");
        throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
      }
    }

    protected override void OnDisplayedValuesNeeded(DisplayedValuesNeededEventArgs e)
    {
      try
      {
        base.OnDisplayedValuesNeeded(e);

        int id = e.PropertyEnum.Property.Id;
        string[] list = null;
        switch (id)
        {
          case 1:
            // The order matters because the in-place list's SelectedIndex is what
            // ToXmlSessionTimeout receives, so picking the 5-minute entry passes 2.
            list = new string[4] {
              Resources.Languages.Lang.genericText_minFormat(1), 
              Resources.Languages.Lang.genericText_minFormat(2), 
              Resources.Languages.Lang.genericText_minFormat(5),
              Resources.Languages.Lang.genericText_minFormat(15)
            };
            break;
        }

        // Any other id gets a null list.
        e.DisplayedValues = list;
      }
      catch (BTException ex)
      {
        LogManager.LogException(ex, "[ClockPropertyGrid][OnDisplayedValuesNeeded]");
        throw new BTException((int)StaticManagers.ErrorCodes.unableToDrawView);
      }
    }

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
      try
      {
        base.OnPropertyChanged(e);

        int id = e.PropertyEnum.Property.Id;
        string newValue = e.PropertyEnum.Property.Value.GetValue() as string;
        bool reportModifications = false;
        bool forceRedraw = false;

        // Comparing with PreviousValue keeps a re-selection of the same entry from being reported
        // as a modification.
        if (newValue != PreviousValue)
        {
          // A property tagged "KO" forces a redraw once its new value is reported, so its status
          // display is refreshed.
          if (e.PropertyEnum.Property.Tag.ToString() == "KO")
            forceRedraw = true;

          switch (id)
          {
            case 1:
              this._nodeValue.ToXmlSessionTimeout(((PropInPlaceList)this.InPlaceControl).SelectedIndex);
              reportModifications = true;
              break;
          }
        }

        if (reportModifications)
        {
          // PreviousValue moves only when a change is reported.
          this.PreviousValue = newValue;
          AppHelper.TreeManager.SelectedNode.ChangedPropertyId = id;
          AppHelper.GetProject().ReportModifications();

          // The redraw happens only while the grid has focus.
          if (forceRedraw && this.GridContainsFocus)
            AppHelper.TreeManager.SelectedNode.DrawNode();
        }
      }
      catch (Exception)
      {
        // Errors are reported through ExceptionManager and not rethrown.
        StaticManagers.ExceptionManager.Manage(new calravia.common.Exceptions.BTException((int)StaticManagers.ErrorCodes.unableToChangeValueNode), "[WebSessionPropertyGrid][OnPropertyChanged]");
      }
    }

    public override bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
    {
      // A full check resets every status and any other mode resets only the dependent part; the
      // result is always true.
      nodeStatus = CurrentNodeStatus;

      if (validityCheckMode == ValidityCheckModes.Full)
        nodeStatus.ResetAll();
      else
        nodeStatus.ResetDependent();

      return true;
    }

    #endregion
  }
}
