/*
 * Rewrites the text of each element that From selects, using a lookup table filled through
 * AddMapping and falling back to ElseValue. The new value either replaces the element in place,
 * when To equals From, or is set at To. In the second case the source is removed when Delete asks
 * for it. The return value says whether anything was selected, not whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Translates the value of From through the mapping table (or to ElseValue) into To.
    /// </summary>
    class MapRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        /// <summary>
        /// Single unless the rules set another mode.
        /// </summary>
        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal PostConversionActions Delete { get; set; }

        internal string ElseValue { get; set; }

        private readonly Dictionary<string, string> _mapping = new Dictionary<string, string>();

        internal void AddMapping(string from, string to)
        {
            // Assigning through the indexer means a repeated from key keeps its last to value
            // instead of throwing.
            _mapping[from] = to;
        }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] MapRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] MapRule not allowed to be applied");
                    return false;
                }

                var leaves = SelectLeaves(outputPrjXml, From, Mode);
                foreach (var leaf in leaves)
                {
                    string value;
                    // The lookup uses the element's whole text, compared exactly; with {"1":"on"},
                    // "1" becomes "on" but "01" falls through to ElseValue.
                    if (!_mapping.TryGetValue(leaf.Value, out value))
                        value = ElseValue;
                    // A value neither in the table nor covered by <else> is left as it is.
                    if (value == null)
                        continue;
                    // In place: the leaf is replaced and never removed, whatever Delete says.
                    if (To == From)
                    {
                        ReplaceLeaf(leaf, value, false);
                        continue;
                    }
                    SetLeaf(outputPrjXml, To, value);
                    if (Delete == PostConversionActions.Delete)
                        leaf.Remove();
                }
                // True when From matched anything, even if every value was skipped.
                return leaves.Count > 0;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.MapRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
