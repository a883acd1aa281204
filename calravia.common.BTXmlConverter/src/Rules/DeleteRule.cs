/*
 * Deletes elements from the output document for each configured leaf, once the rule's controls
 * pass; the document is changed in place and true is returned.
 */
using System;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    class DeleteRule : LeavesRule
    {
        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] DeleteRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] DeleteRule not allowed to be applied");
                    return false;
                }

                foreach (RuleLeaf leaf in Leaves)
                {
                    switch (leaf.RuleMode)
                    {
                        case RuleLeaf.RuleModeEnum.Leaf:
                            // Removes matches of the leaf path, only the first one in Single mode.
                            RemoveLeaf(outputPrjXml, leaf.Leaf, leaf.Mode);
                            break;
                        // The combined flags add a check of the element text against leaf.Value; a
                        // leaf with any other RuleMode is left unused.
                        case RuleLeaf.RuleModeEnum.Leaf | RuleLeaf.RuleModeEnum.Value:
                            RemoveLeaf(outputPrjXml, leaf.Leaf, leaf.Value, leaf.Mode);
                            break;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.DeleteRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
