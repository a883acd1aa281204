using System.Drawing;
using System.Windows.Forms;
using calravia.BTUtils.validation;
using VisualHint.SmartPropertyGrid;

namespace calravia.common.Grids.PropertyGrids
{
    /// <summary>The state of a property, kept in its Tag: no error, error, or its change redraws the page.</summary>
    public enum PropertyStatusTags
    {
        OK,
        KO,
        Node
    }

    /// <summary>A property's status and its error message; ToString gives the status name.</summary>
    public class PrpTag
    {
        public PrpTag(PropertyStatusTags prpStatus, string message)
        {
            PrpStatus = prpStatus;
            Message = message;
        }

        public PropertyStatusTags PrpStatus { get; set; }

        public string Message { get; set; }

        public override string ToString()
        {
            return PrpStatus.ToString();
        }
    }

    public static class GridsUtil
    {
        /// <summary>KO with the message when the page status holds an error for the property id, else OK.</summary>
        public static PrpTag GetTagFromStatus(NodeStatus nodeStatus, int id)
        {
            string message = nodeStatus.GetError(id.ToString());
            return new PrpTag(message == null ? PropertyStatusTags.OK : PropertyStatusTags.KO, message);
        }
    }

    /// <summary>
    /// A page shown as a property grid. Draw starts from an empty grid; a property in error
    /// (Tag KO) is shown in red.
    /// </summary>
    public class BTPropertyGrid : VisualHint.SmartPropertyGrid.PropertyGrid, IBTView
    {
        public BTPropertyGrid(string nodeName, ImageList imageList)
        {
            Name = nodeName;
            ImageList = imageList;
            Dock = DockStyle.Fill;
            CurrentNodeStatus = new NodeStatus();
        }

        public PropertyEnumerator RootEnum { get; set; }

        public int Id { get; set; }

        /// <summary>The value the property being changed held before this edit, as text.</summary>
        public string PreviousValue { get; set; }

        public NodeStatus CurrentNodeStatus { get; private set; }

        public PrpTag PrpTag { get; set; }

        public ImageList[] ImageListValues { get; set; }

        public bool GridContainsFocus
        {
            get { return ContainsFocus; }
        }

        /// <summary>Adds the icon count times to the image list of the values at listIndex.</summary>
        public void FillValuesIcons(Icon icon, int listIndex, int count)
        {
            for (int i = 0; i < count; i++)
                ImageListValues[listIndex].Images.Add(icon);
        }

        public virtual void SetData(object data)
        {
        }

        /// <summary>Sets PreviousValue from the changed property's own value before the page handles the change.</summary>
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            object previous = e.PropertyEnum.Property.Value.PreviousValue;
            PreviousValue = previous == null ? null : previous.ToString();
            base.OnPropertyChanged(e);
        }

        public virtual void Draw(string nodeLabel)
        {
            Clear();
        }

        public virtual bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            nodeStatus = CurrentNodeStatus;
            return !nodeStatus.HasErrors();
        }
    }
}
