/*
 * Kinds of payment series, with Normal as 0 and the other nine values as special series types.
 */
using System.ComponentModel;

namespace Enums
{
    /// <summary>
    /// Each Description holds display text that can differ from the member name, as with "Skip
    /// Series" for SkipPayment and "Points &amp; Fees" for PointsAndFees.
    /// </summary>
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum TVSpecialSeriesType
    {
        [Description("Normal")]
        Normal = 0,
        [Description("Amount Step")]
        AmountStep = 1,
        [Description("Fixed Principal")]
        FixedPrincipal = 2,
        [Description("Percent Step")]
        PercentStep = 3,
        [Description("Existing Fixed")]
        ExistingFixed = 4,
        [Description("Skip Series")]
        SkipPayment = 5,
        [Description("Points & Fees")]
        PointsAndFees = 6,
        [Description("Monthly Skip")]
        MonthlySkip = 7,
        [Description("Interest Only")]
        InterestOnly = 8,
        [Description("Principal First")]
        PrincipalFirst = 9
    }
}
