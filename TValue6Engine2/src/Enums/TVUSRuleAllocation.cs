/*
 * Payment allocation choices under the US Rule: Normal is 0, then principal-first or
 * interest-first.
 */
using System.ComponentModel;

namespace Enums
{
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum TVUSRuleAllocation
    {
        [Description("Normal")]
        Normal = 0,
        [Description("Principal First")]
        PrincipalFirst = 1,
        [Description("Interest First")]
        InterestFirst = 2
    }
}
