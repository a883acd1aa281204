/*
 * Compares the integer at XPath Leaf with Value: true when greater, or when at most Value if Not
 * is "1".
 */
using System.Xml.Linq;
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    class MajorControl : BaseControl
    {
        #region cTor

        internal MajorControl(string leaf, string value, string not) : base(leaf, value, not)
        {
        }
        #endregion cTor

        #region Overridden methods

        internal override bool? Check(XElement inputElement)
        {
            // A failed base check returns false before any parsing.
            if (!base.Check(inputElement).Value)
                return false;

            try
            {
                // Text "5" with Value "3" gives true, or false when Not is "1".
                return Not == "1"
                    ? int.Parse(inputElement.XPathSelectElement(Leaf).Value) <= int.Parse(Value)
                    : int.Parse(inputElement.XPathSelectElement(Leaf).Value) > int.Parse(Value);
            }
            catch
            {
                // Any exception, such as non-integer text or no match at Leaf, gives null.
                return null;
            }
        }

        internal override bool? Check(XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value)
                return false;
            try
            {
                // Same rule as the element overload, queried from the document root.
                return Not == "1"
                    ? int.Parse(inputPrjXml.XPathSelectElement(Leaf).Value) <= int.Parse(Value)
                    : int.Parse(inputPrjXml.XPathSelectElement(Leaf).Value) > int.Parse(Value);
            }
            catch
            {
                return null;
            }
        }
        #endregion Overridden methods
    }
}
