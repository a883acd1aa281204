using System.Collections.Generic;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// The rules of a conversion, in the order they are applied.
    /// </summary>
    internal class ConversionRules
    {
        private readonly List<BaseRule> _rules = new List<BaseRule>();

        internal List<BaseRule> Rules
        {
            get { return _rules; }
        }

        internal void AddRule(BaseRule rule)
        {
            _rules.Add(rule);
        }
    }
}
