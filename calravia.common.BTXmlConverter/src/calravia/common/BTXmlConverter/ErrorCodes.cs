/*
 * Numbers the converter's failures, one per stage or rule kind; the catch blocks cast them to int
 * when throwing BTException.
 */
namespace calravia.common.BTXmlConverter
{
    /// <summary>
    /// Error codes of the converter, carried by its BTExceptions.
    /// </summary>
    public enum ErrorCodes
    {
        /// <summary>
        /// BTException keeps only the int plus typeof(ErrorCodes), so renumbering changes what a
        /// caught code means.
        /// </summary>
        InitError = 1,
        ControlError = 2,
        ConvertError = 3,
        ConversionRulesParserError = 4,
        AddRuleError = 5,
        UpdateRuleError = 6,
        ConcatRuleError = 7,
        AddLeafError = 8,
        SplitRuleError = 9,
        RemoveLeafError = 10,
        MapRuleError = 11,
        RenameRuleError = 12,
        CountRuleError = 13,
        DeleteRuleError = 14,
        EnumerateRuleError = 15,
        CopyRuleError = 16,
        DeNumerateRuleError = 17,
        MoveRuleError = 18,
        CustomRuleError = 19
    }
}
