/*
 * Control that tests whether the XPath in Leaf selects an element, either inside an element or in
 * a whole project document. A null input fails the base check and gives false whatever Not says.
 * Otherwise the result is never null, so ConversionControls always gets a verdict from it.
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// True when the leaf exists; with Not "1", when it does not.
    /// </summary>
    internal class ExistControl : BaseControl
    {
        internal ExistControl(string leaf, string not) : base(leaf, null, not)
        {
        }

        internal override bool? Check(XElement inputElement)
        {
            if (!base.Check(inputElement).Value)
                return false;
            // Not "1" inverts the test; any other value, null included, gives a plain existence
            // test.
            return Not == "1" ? inputElement.XPathSelectElement(Leaf) == null : inputElement.XPathSelectElement(Leaf) != null;
        }

        internal override bool? Check(XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value)
                return false;
            return Not == "1" ? inputPrjXml.XPathSelectElement(Leaf) == null : inputPrjXml.XPathSelectElement(Leaf) != null;
        }
    }
}
