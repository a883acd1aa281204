/*
 * Rule that writes into To how many elements the XPath at From selects in the output project, then
 * removes those elements if Delete asks for it.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Writes the number of elements at From into To.
    /// </summary>
    class CountRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        internal PostConversionActions Delete { get; set; }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] CountRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] CountRule not allowed to be applied");
                    return false;
                }

                // Three matching elements write "3", and no match still writes "0". That is why
                // this rule returns true whenever it is allowed to run.
                var leaves = outputPrjXml.XPathSelectElements(From).ToList();
                SetLeaf(outputPrjXml, To, leaves.Count.ToString());
                // The matches were gathered into a list first, so removing them does not disturb
                // the selection; the count is already written.
                if (Delete == PostConversionActions.Delete)
                    leaves.ForEach(leaf => leaf.Remove());
                return true;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.CountRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
