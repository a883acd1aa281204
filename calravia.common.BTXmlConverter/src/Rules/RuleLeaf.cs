using System;

namespace calravia.common.BTXmlConverter.Model.Rules
{
    /// <summary>
    /// One leaf of a rule: its path and what the rule reads with it. RuleMode tells which of Leaf
    /// and Value were given.
    /// </summary>
    internal class RuleLeaf
    {
        [Flags]
        internal enum RuleModeEnum
        {
            Leaf = 1,
            Value = 2
        }

        private string _leaf;
        private string _value;

        internal string Leaf
        {
            get { return _leaf; }
            set { _leaf = value; SetRuleMode(RuleModeEnum.Leaf, value != null); }
        }

        internal string Value
        {
            get { return _value; }
            set { _value = value; SetRuleMode(RuleModeEnum.Value, value != null); }
        }

        internal string Exists { get; set; }

        internal string ValueId { get; set; }

        internal string Counter { get; set; }

        internal int Base { get; set; }

        internal BaseRule.ConversionModes Mode { get; set; }

        internal BaseRule.PostConversionActions Delete { get; set; }

        internal RuleModeEnum RuleMode { get; private set; }

        private void SetRuleMode(RuleModeEnum mode, bool isSet)
        {
            RuleMode = isSet ? RuleMode | mode : RuleMode & ~mode;
        }
    }
}
