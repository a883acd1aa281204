/*
 * Sets, in every branch, each element that a leaf's path selects under that leaf's Mode to the
 * leaf's Value. Only elements already present are touched.
 */
using System;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Gives the existing leaves their new value.
    /// </summary>
    class UpdateRule : LeavesRule
    {

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] UpdateRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] UpdateRule not allowed to be applied");
                    return false;
                }

                foreach (var branch in GetBranches(outputPrjXml))
                {
                    foreach (RuleLeaf leaf in Leaves)
                    {
                        foreach (var el in SelectLeaves(branch, leaf.Leaf, leaf.Mode))
                        {
                            // A leaf with no Value clears the element's text instead of being
                            // skipped.
                            ReplaceLeaf(el, leaf.Value ?? string.Empty, false);
                        }
                    }
                }
                // True even when nothing matched, so Convert counts this rule as applied whenever
                // CheckIfCanBeApplied allows it.
                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.UpdateRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
