/*
 * A Janus GridEX filling its parent as an IBTView. SetData binds it to the given object, and Draw
 * puts the label on the root table. CheckValidity reports the stored CurrentNodeStatus.
 */
using System.Windows.Forms;
using calravia.BTUtils.validation;
using Janus.Windows.GridEX;

namespace calravia.common.Grids.GridEXes
{
    /// <summary>A page shown as a data grid over a list of the project.</summary>
    public class BTGridEx : GridEX, IBTView
    {
        public BTGridEx(string nodeName, ImageList imageList)
        {
            Name = nodeName;
            ImageList = imageList;
            Dock = DockStyle.Fill;
            CurrentNodeStatus = new NodeStatus();
        }

        public NodeStatus CurrentNodeStatus { get; private set; }

        public virtual void SetData(object data)
        {
            // An empty data member binds to the object itself, such as a list of rows.
            SetDataBinding(data, string.Empty);
        }

        public virtual void Draw(string nodeLabel)
        {
            RootTable.Caption = nodeLabel;
        }

        public virtual bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus)
        {
            // No checks run here; both modes just report CurrentNodeStatus, which virtual
            // overrides can extend.
            nodeStatus = CurrentNodeStatus;
            return !nodeStatus.HasErrors();
        }

        /// <summary>Ascending becomes Descending; anything else becomes Ascending.</summary>
        protected System.Windows.Forms.SortOrder SwitchSortOrder(System.Windows.Forms.SortOrder sortOrder)
        {
            return sortOrder == System.Windows.Forms.SortOrder.Ascending ? System.Windows.Forms.SortOrder.Descending : System.Windows.Forms.SortOrder.Ascending;
        }
    }
}
