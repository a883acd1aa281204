/*
 * Rule that, in each branch of the output project, joins the values of its leaves into the To leaf
 * and then removes the source elements whose leaf is marked for deletion.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Joins the values of the leaves, in order, with Separator into To.
    /// </summary>
    class ConcatRule : LeavesRule
    {
        internal string To { get; set; }

        internal string Separator { get; set; }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] ConcatRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] ConcatRule not allowed to be applied");
                    return false;
                }

                var found = false;
                foreach (var branch in GetBranches(outputPrjXml))
                {
                    // One list per leaf, kept in the order of Leaves, so sources[i] matches
                    // Leaves[i] in the delete loop below.
                    var sources = Leaves.Select(leaf => SelectLeaves(branch, leaf.Leaf, leaf.Mode)).ToList();
                    // A branch where none of the leaves exist is skipped, and To is not written
                    // there.
                    if (!sources.Exists(els => els.Count > 0))
                        continue;
                    found = true;
                    // Example: leaves A and B with values "1" and "2" and Separator "-" give
                    // "1-2". A leaf with several matches adds all of its values in selection
                    // order.
                    SetLeaf(branch, To, string.Join(Separator, sources.SelectMany(els => els).Select(el => el.Value)));
                    for (var i = 0; i < Leaves.Count; i++)
                    {
                        // Removal comes after the join, so every value has been read before any
                        // element goes.
                        if (Leaves[i].Delete == PostConversionActions.Delete)
                            sources[i].ForEach(el => el.Remove());
                    }
                }
                // True only when at least one branch was written.
                return found;
            }
            catch (Exception ex)
            {
                // Any failure becomes a BTException with the rule's error code, carrying the
                // original message and stack trace in its text.
                throw new BTException((int)ErrorCodes.ConcatRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
