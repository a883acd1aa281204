using System.Xml.Linq;
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// Class DifferControl
    /// </summary>
    internal class DifferControl: BaseControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DifferControl" /> class.
        /// </summary>
        /// <param name="leaf">The leaf.</param>
        /// <param name="value">The value.</param>
        /// <param name="not">The not.</param>
        internal DifferControl(string leaf, string value, string not) :  base(leaf, value,  not)
        {

        }

        /// <summary>
        /// Checks the specified input element.
        /// </summary>
        /// <param name="inputElement">The input element.</param>
        /// <returns><c>true</c> if the leaf value differs from the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XElement inputElement)
        {
            // A false base result returns false before Not is applied, so negation never turns it
            // into true.
            if (!base.Check(inputElement).Value) return false;
            // Ordinal, case-sensitive comparison with no trimming, against the element's joined
            // text. There is no catch, so a path that selects nothing throws to the caller instead
            // of giving null. Not "1" turns this into an equality test.
            return Not == "1" ? !(inputElement.XPathSelectElement((this.Leaf)).Value != Value) :
                                        inputElement.XPathSelectElement((this.Leaf)).Value != Value;
        }

        /// <summary>
        /// Checks the specified input document.
        /// </summary>
        /// <param name="inputPrjXml">The input project XML.</param>
        /// <returns><c>true</c> if the leaf value differs from the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value) return false;
            return Not == "1" ? !(inputPrjXml.XPathSelectElement((this.Leaf)).Value != Value) :
                                        inputPrjXml.XPathSelectElement((this.Leaf)).Value != Value;
        }
    }
}
