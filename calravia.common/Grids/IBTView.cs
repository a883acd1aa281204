using System.Windows.Forms;
using calravia.BTUtils.validation;

namespace calravia.common.Grids
{
    /// <summary>
    /// Full: the page checks its own values and the ones depending on other pages.
    /// Dependent: only the checks depending on other pages run again.
    /// </summary>
    public enum ValidityCheckModes
    {
        Full,
        Dependent
    }

    /// <summary>The view of a page: a property grid or a data grid.</summary>
    public interface IBTView
    {
        void SetData(object data);

        void Draw(string nodeLabel);

        bool CheckValidity(ValidityCheckModes validityCheckMode, out NodeStatus nodeStatus);
    }

    /// <summary>Name, label and image of a page, and its node in the tree.</summary>
    public class NodeAttributes
    {
        public string Name { get; set; }

        public string Label { get; set; }

        public string ImageKey { get; set; }

        public TreeNode TreeNodeImpl { get; set; }
    }
}
