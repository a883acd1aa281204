using System;
using System.Xml.Linq;
using calravia.common.ResManager;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Adds each leaf that does not exist yet; a leaf with Exists only where that path exists.
    /// </summary>
    class AddRule : LeavesRule
    {

        internal override bool DoConversion(XDocument outputPrjXml, BTResourceManager resManager)
        {
            try
            {
                Console.WriteLine("[Convert] AddRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] AddRule not allowed to be applied");
                    return false;
                }

                foreach (var branch in GetBranches(outputPrjXml))
                {
                    foreach (RuleLeaf leaf in Leaves)
                    {
                        // A missing leaf gets its value, or the text of its ValueId in the language
                        // of the program.
                        AddLeafIn(branch, leaf.Leaf, leaf.Value ?? (leaf.ValueId != null ? resManager.GetString(leaf.ValueId) : null),
                            leaf.Exists, ActionIfExists.DoNothing);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.AddRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
