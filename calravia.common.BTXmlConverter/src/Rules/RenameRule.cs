/*
 * Renames every element that From selects under Mode to To. Its attributes, children and position
 * stay unchanged. Returns whether any element was selected.
 */
using System;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Gives the elements at From the name To.
    /// </summary>
    class RenameRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] RenameRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] RenameRule not allowed to be applied");
                    return false;
                }

                var leaves = SelectLeaves(outputPrjXml, From, Mode);
                // To is converted to an XName here; a null or invalid name throws and comes out as
                // RenameRuleError.
                leaves.ForEach(leaf => leaf.Name = To);
                return leaves.Count > 0;
            }
            catch (Exception ex)
            {
                // The original message and stack trace go into the text, since the inner exception
                // is not kept.
                throw new BTException((int)ErrorCodes.RenameRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
