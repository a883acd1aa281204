using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.BTXmlConverter.Model.Controls;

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

        /// <summary>
        /// In branch mode the leaf paths are relative to each match of BranchValue that passes
        /// these controls.
        /// </summary>
        internal ConversionControls BranchConversionControls = new ConversionControls();

        internal string BranchValue { get; set; }

        /// <summary>
        /// What the leaf paths start from: the branches, or the document when BranchValue is not set.
        /// </summary>
        protected List<XContainer> GetBranches(XDocument prjXml)
        {
            if (BranchValue == null)
                return new List<XContainer> { prjXml };
            return prjXml.XPathSelectElements(BranchValue).Where(el => BranchConversionControls.Check(el)).ToList<XContainer>();
        }
    }
}
