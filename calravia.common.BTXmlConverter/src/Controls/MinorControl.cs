using System.Xml.Linq;
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// Class MinorControl
    /// </summary>
    internal class MinorControl : BaseControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MinorControl" /> class.
        /// </summary>
        /// <param name="leaf">The leaf.</param>
        /// <param name="value">The value.</param>
        /// <param name="not">The not.</param>
        internal MinorControl(string leaf, string value, string not) : base(leaf, value, not)
        {
            
        }

        /// <summary>
        /// Checks the specified input element.
        /// </summary>
        /// <param name="inputElement">The input element.</param>
        /// <returns><c>true</c> if the leaf number is less than the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XElement inputElement)
        {
            // A false base result returns false before Not is applied, so negation never turns it
            // into true.
            if (!base.Check(inputElement).Value) return false;
            bool? retVal = null;
            
            try
            {
                // ">=" is the exact negation of "<": leaf "12" against value "20" gives true, or
                // false when Not is "1". int.Parse accepts surrounding whitespace and a sign, so "
                // -3 " reads as -3.
                retVal = Not == "1" ? int.Parse(inputElement.XPathSelectElement((this.Leaf)).Value) >= int.Parse(Value) :
                                            int.Parse(inputElement.XPathSelectElement((this.Leaf)).Value) < int.Parse(Value);
            }
            catch
            {
                // Empty text, decimals, numbers beyond the Int32 range and a path that selects
                // nothing all end here as null.
                retVal = null;
            }

            return retVal;
        }

        /// <summary>
        /// Checks the specified input document.
        /// </summary>
        /// <param name="inputPrjXml">The input project XML.</param>
        /// <returns><c>true</c> if the leaf number is less than the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value) return false;
            bool? retVal = null;
            
            try
            {
                // Same rule as the element overload, with the path evaluated from the document
                // root.
                retVal = Not == "1" ? int.Parse(inputPrjXml.XPathSelectElement((this.Leaf)).Value) >= int.Parse(Value) :
                                            int.Parse(inputPrjXml.XPathSelectElement((this.Leaf)).Value) < int.Parse(Value);
            }
            catch
            {
                retVal = null;
            }

            return retVal;
        }
    }
}
