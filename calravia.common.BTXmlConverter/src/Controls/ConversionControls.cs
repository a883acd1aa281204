using System.Collections.Generic;
using System.Xml.Linq;

namespace calravia.common.BTXmlConverter.Model.Controls
{
    /// <summary>
    /// The controls of a rule, of a branch or of the whole conversion, in the order they were read.
    /// </summary>
    internal class ConversionControls
    {
        private readonly List<BaseControl> _controls = new List<BaseControl>();

        internal List<BaseControl> Controls
        {
            get { return _controls; }
        }

        internal void AddControl(BaseControl control)
        {
            _controls.Add(control);
        }

        /// <summary>
        /// True unless a control reports false; a control without a verdict (null) lets it pass.
        /// </summary>
        internal bool Check(XElement xml)
        {
            return !_controls.Exists(cnt => cnt.Check(xml) == false);
        }

        internal bool Check(XDocument prjXml)
        {
            return !_controls.Exists(cnt => cnt.Check(prjXml) == false);
        }
    }
}
