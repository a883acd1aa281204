using System.Collections.Generic;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Base for rules that work on a list of leaves, which are kept in the order AddLeaf received
    /// them.
    /// </summary>
    class LeavesRule : BaseRule
    {
        private readonly List<RuleLeaf> _leaves = new List<RuleLeaf>();

        public List<RuleLeaf> Leaves
        {
            get { return _leaves; }
        }

        public void AddLeaf(RuleLeaf leaf)
        {
            _leaves.Add(leaf);
        }
    }
}
