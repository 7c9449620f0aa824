/*
 * Three orders for showing a date's day, month and year parts, numbered 0 to 2.
 */
using System.ComponentModel;

namespace Enums
{
    [TypeConverter(typeof(EnumToStringTypeConverter))]
    public enum TVSDateDisplayType
    {
        [Description("MonthDayYear")]
        MonthDayYear = 0,
        [Description("DayMonthYear")]
        DayMonthYear = 1,
        [Description("YearMonthDay")]
        YearMonthDay = 2
    }
}
