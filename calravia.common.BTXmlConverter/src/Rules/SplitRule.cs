/*
 * Splits the text of each element that From selects, in every branch GetBranches yields, at
 * Separator, and gives the parts to Leaves in order. A leaf without Counter takes the single part
 * at its position. A leaf with Counter takes every remaining part, each in a new numbered element,
 * and ends the distribution. Returns whether any source element was found.
 */
using System;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Splits the value of From by Separator: the n-th part goes to the n-th leaf.
    /// </summary>
    class SplitRule : LeavesRule
    {
        internal string From { get; set; }

        internal string Separator { get; set; }

        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal PostConversionActions Delete { get; set; }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] SplitRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] SplitRule not allowed to be applied");
                    return false;
                }

                var found = false;
                foreach (var branch in GetBranches(outputPrjXml))
                {
                    foreach (var source in SelectLeaves(branch, From, Mode))
                    {
                        found = true;
                        // StringSplitOptions.None keeps empty parts, so "a;;b" split at ";" gives
                        // three parts and positions stay aligned with Leaves.
                        var parts = source.Value.Split(new[] { Separator }, StringSplitOptions.None);
                        // Without a counter leaf, parts beyond the last leaf are dropped and
                        // leaves beyond the last part are left untouched.
                        for (var i = 0; i < Leaves.Count && i < parts.Length; i++)
                        {
                            if (string.IsNullOrEmpty(Leaves[i].Counter))
                            {
                                SetLeaf(branch, Leaves[i].Leaf, parts[i]);
                                continue;
                            }
                            // A leaf with a counter takes all the remaining parts, each in a new
                            // element whose counter attribute goes on from Base.
                            for (var j = i; j < parts.Length; j++)
                            {
                                // Example: parts "x;y;z", a counter leaf at index 1 with Base 0:
                                // new elements for "y" and "z" get counter values 0 and 1.
                                AddLeafIn(branch, Leaves[i].Leaf, parts[j], null, ActionIfExists.AddNew)
                                    .SetAttributeValue(Leaves[i].Counter, j - i + Leaves[i].Base);
                            }
                            // Later leaves get nothing once a counter leaf has taken the rest.
                            break;
                        }
                        if (Delete == PostConversionActions.Delete)
                            source.Remove();
                    }
                }
                return found;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.SplitRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
