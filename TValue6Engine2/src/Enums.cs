using System;
using System.ComponentModel;

namespace Enums
{
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum AmortizationReportDateRangeType
    {
        [Description("Show All")]
        All = 0,

        [Description("Show Partial")]
        Partial = 1
    };

    public enum CashFlowSettingsSave
    {
        Tags = 1,
        GroupsAndEvents = 2,
        /// <summary>
        /// All equals Tags | GroupsAndEvents (1 | 2 = 3), so a bitwise test against either part
        /// also matches All, even though the enum is not marked [Flags].
        /// </summary>
        All = 3
    };

    /// <summary>
    /// Report export type
    /// </summary>
    public enum ReportExportType
    {
        /// <summary>
        /// Comma Separated Values
        /// </summary>
        CSV = 0,

        /// <summary>
        /// Tab Separated values
        /// </summary>
        TSV = 1,

        /// <summary>
        /// Export to Intermediate Excel XML for Spreadsheets
        /// </summary>
        EXCEL = 2,

        /// <summary>
        /// Export to Intermediate Word 2003 XML for documents
        /// </summary>
        WORD = 3,

        PDF = 4,

        /// <summary>
        /// Intermediate XML
        /// </summary>
        XML = 5
    }

    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum ReportItemType
    {
        [Description("Cash Flow Data")]
        CashFlowData = 1,
        [Description("Amortization Schedule")]
        AmortizationSchedule = 2,
        [Description("Rounding Message")]
        RoundingMessage = 3,
        [Description("APR")]
        APR = 4
    }

    public enum ReportRenderMode
    {
        Print = 0,
        PrintPreview = 1,
        Screen = 2,
        Export = 3,
    };

    public enum ReportThemeType
    {
        TValue6 = 0,
        TValue5 = 1,
        Custom = 2
    };

    /// <summary>
    /// Each month owns one bit, so months combine with | and are tested with HasFlag. January |
    /// March is 0x005, and all twelve together are 0xFFF. None is zero, so HasFlag(None) is always
    /// true and cannot test for "no months".
    /// </summary>
    [Flags]
    public enum SpecialSeriesSkipMonthFlags
    {
        None = 0x00000000,
        January = 0x00000001,
        February = 0x00000002,
        March = 0x00000004,
        April = 0x00000008,
        May = 0x00000010,
        June = 0x00000020,
        July = 0x00000040,
        August = 0x00000080,
        September = 0x00000100,
        October = 0x00000200,
        November = 0x00000400,
        December = 0x00000800
    }

    /// <summary>
    /// TVAmortizationDataTypes identifies amortization values.
    /// </summary>
    public enum TVAmortizationDataTypes
    {
        PositiveCashFlowAmount = 0,
        NegativeCashFlowAmount = 1,
        InterestAccrued = 2,
        InterestPaid = 3,
        PrincipalPaid = 4,
        UnpaidInterestBalance = 5,
        PrincipalBalance = 6,
        BalanceDueTotal = 7,
        /// <summary>
        /// NetChange is pinned to 13 and 8 through 12 are not defined, so these values are not a
        /// dense 0..n range for arrays or loops.
        /// </summary>
        NetChange = 13
    };

    /// <summary>
    /// TVDateLock imposes date roll rules on resulting dates from periodic date offsets.
    /// </summary>
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    internal enum TVDateLock
    {
        /// <summary>
        /// Unlock
        /// </summary>
        [Description("Unlock")]
        DateLock_Actual = 0,

        /// <summary>
        /// End by 28th
        /// </summary>
        [Description("End by 28th")]
        DateLock_28 = 28,

        /// <summary>
        /// End by 29th
        /// </summary>
        [Description("End by 29th")]
        DateLock_29 = 29,

        /// <summary>
        /// End by 30th
        /// </summary>
        [Description("End by 30th")]
        DateLock_30 = 30
    };
}
