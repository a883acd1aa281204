/*
 * Tests whether the element at the XPath in Leaf has text equal to Value, or unequal when Not is
 * "1", for an element or a whole document, once the base check passes.
 */
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    internal class EqualControl : BaseControl
    {
        internal EqualControl(string leaf, string value, string not) : base(leaf, value, not)
        {
        }

        internal override bool? Check(System.Xml.Linq.XElement inputElement)
        {
            // A failed base check gives false even when Not is "1".
            if (!base.Check(inputElement).Value)
                return false;
            // Any Not other than "1" means plain equality; the comparison is exact string
            // matching, so "5" does not match "05".
            return Not == "1" ? (inputElement.XPathSelectElement(Leaf).Value != Value) : (inputElement.XPathSelectElement(Leaf).Value == Value);
        }

        internal override bool? Check(System.Xml.Linq.XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value)
                return false;
            return Not == "1" ? (inputPrjXml.XPathSelectElement(Leaf).Value != Value) : (inputPrjXml.XPathSelectElement(Leaf).Value == Value);
        }
    }
}
