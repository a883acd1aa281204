using System;
using System.Xml.Linq;
using System.Xml.XPath;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// Class MajorVerControl
    /// </summary>
    internal class MajorVerControl : BaseControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MajorVerControl" /> class.
        /// </summary>
        /// <param name="leaf">The leaf.</param>
        /// <param name="value">The value.</param>
        /// <param name="not">The not.</param>
        internal MajorVerControl(string leaf, string value, string not) : base(leaf, value, not)
        {

        }

        /// <summary>
        /// Checks the specified input element.
        /// </summary>
        /// <param name="inputElement">The input element.</param>
        /// <returns><c>true</c> if the leaf version is greater than the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XElement inputElement)
        {
            // A false base result returns false at once, before Not is applied, so negation can
            // never turn it into true.
            if (!base.Check(inputElement).Value) return false;
            bool? retVal = null;

            try
            {
                // Versions compare part by part as numbers, so "1.10" is greater than "1.9"; a
                // missing part counts as lower, so "1.2" is less than "1.2.0". Only a Not of
                // exactly "1" negates.
                retVal = Not == "1" ? !(new Version(inputElement.XPathSelectElement((this.Leaf)).Value) > new Version(Value)) :
                                            new Version(inputElement.XPathSelectElement((this.Leaf)).Value) > new Version(Value);
            }
            catch
            {
                // A path that selects nothing, or text that is not a two- to four-part version,
                // ends here as null.
                retVal = null;
            }

            return retVal;
        }


        /// <summary>
        /// Checks the specified input document.
        /// </summary>
        /// <param name="inputPrjXml">The input project XML.</param>
        /// <returns><c>true</c> if the leaf version is greater than the value, <c>false</c> otherwise; inverted when Not is "1".</returns>
        internal override bool? Check(XDocument inputPrjXml)
        {
            if (!base.Check(inputPrjXml).Value) return false;
            bool? retVal = null;
            try
            {
                // Same rule as the element overload, with the path evaluated from the document
                // root.
                retVal = Not == "1" ? !(new Version(inputPrjXml.XPathSelectElement((this.Leaf)).Value) > new Version(Value)) :
                                            new Version(inputPrjXml.XPathSelectElement((this.Leaf)).Value) > new Version(Value);
            }
            catch
            {
                retVal = null;
            }

            return retVal;
        }
    }
}
