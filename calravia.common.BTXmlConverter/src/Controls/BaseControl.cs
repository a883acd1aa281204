using System.Xml.Linq;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// Common base of the controls: the path of the leaf to test, the value to compare with and
    /// the negation flag ("1" inverts the test).
    /// </summary>
    internal class BaseControl
    {
        internal BaseControl(string leaf, string value, string not)
        {
            Leaf = leaf;
            Value = value;
            Not = not;
        }

        internal string Leaf { get; set; }

        internal string Value { get; set; }

        internal string Not { get; set; }

        /// <summary>
        /// The subclasses read the leaf only when this passes: there must be something to read it from.
        /// </summary>
        internal virtual bool? Check(XElement inputElement)
        {
            return inputElement != null;
        }

        internal virtual bool? Check(XDocument inputPrjXml)
        {
            return inputPrjXml != null;
        }
    }
}
