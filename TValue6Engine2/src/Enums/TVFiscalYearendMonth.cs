/*
 * Lists the twelve calendar months as fiscal year-end choices, each numbered 1 through 12 to match
 * its calendar month number.
 */
using System.ComponentModel;

namespace Enums
{
    /// <summary>
    /// Each Description attribute holds the month's display text, and the enum carries the named
    /// type converter for string conversion.
    /// </summary>
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum TVFiscalYearendMonth
    {
        [Description("January")]
        January = 1,
        [Description("February")]
        February = 2,
        [Description("March")]
        March = 3,
        [Description("April")]
        April = 4,
        [Description("May")]
        May = 5,
        [Description("June")]
        June = 6,
        [Description("July")]
        July = 7,
        [Description("August")]
        August = 8,
        [Description("September")]
        September = 9,
        [Description("October")]
        October = 10,
        [Description("November")]
        November = 11,
        [Description("December")]
        December = 12
    }
}
