using System;
using System.Linq;
using System.Xml.Linq;
using System.Xml.XPath;
using calravia.common.Exceptions;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// Turns the elements at From into numbered elements.
    /// </summary>
    class EnumerateRule : BaseRule
    {
        internal string From { get; set; }

        internal string To { get; set; }

        internal string Counter { get; set; }

        internal int Base { get; set; }

        internal PostConversionActions Delete { get; set; }

        internal override bool DoConversion(XDocument outputPrjXml)
        {
            try
            {
                Console.WriteLine("[Convert] EnumerateRule");

                if (!CheckIfCanBeApplied(outputPrjXml))
                {
                    Console.WriteLine("[Convert] EnumerateRule not allowed to be applied");
                    return false;
                }

                // The inverse of DeNumerateRule: To ends in a name pattern with "{0}" for the number,
                // which is the Counter attribute of the element or else its position from Base.
                var leaves = outputPrjXml.XPathSelectElements(From).ToList();
                for (var i = 0; i < leaves.Count; i++)
                {
                    var counter = string.IsNullOrEmpty(Counter) ? null : leaves[i].Attribute(Counter);
                    AddLeaf(outputPrjXml, string.Format(To, counter != null ? counter.Value : (i + Base).ToString()), leaves[i], ActionIfExists.AddNew);
                }
                if (Delete == PostConversionActions.Delete)
                    leaves.ForEach(leaf => leaf.Remove());
                return leaves.Count > 0;
            }
            catch (Exception ex)
            {
                throw new BTException((int)ErrorCodes.EnumerateRuleError, string.Format("Message:\n{0}\n\nStacktrace:\n{1}", ex.Message, ex.StackTrace), typeof(ErrorCodes));
            }
        }
    }
}
