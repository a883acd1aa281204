/*
 * Rule that takes the elements selected at From by Mode in the output project and adds each one at
 * To with ActionIfExists.AddNew, so a same-named element already there does not stop it. It can
 * then remove each source element.
 */
using System;
using System.Xml.Linq;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Adds a copy of the elements at From at To (a new sibling when To is From).
    /// </summary>
    class CopyRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        private ConversionModes _mode = ConversionModes.Single;
        internal ConversionModes Mode { get { return _mode; } set { _mode = value; } }

        internal PostConversionActions Delete { get; set; }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] CopyRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] CopyRule not allowed to be applied");
                    return false;
                }

                // Selected once into a list, before any add or remove changes the document.
                var leaves = SelectLeaves(outputPrjXml, From, Mode);
                foreach (var leaf in leaves)
                {
                    AddLeaf(outputPrjXml, To, leaf, ActionIfExists.AddNew);
                    // The source is removed only after AddLeaf has used it.
                    if (Delete == PostConversionActions.Delete)
                        leaf.Remove();
                }
                // Reports whether From selected anything.
                return leaves.Count > 0;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.CopyRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
