/*
 * Checks Conversion's numeric helpers, the string round trips of the engine's enum support
 * classes, the description-based TypeConverters and the default event group list. The culture is
 * changed for one check and restored in finally, so later tests see the original culture.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TValue6Engine2;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class ConversionTests
    {
        /// <summary>
        /// Turns each value into text and back and expects the same value. It then expects an
        /// unknown string to throw exactly Exception, since Assert.Throws rejects subclasses.
        /// </summary>
        private static void RoundTrip<T>(T[] values, Func<T, string> toString, Func<string, T> toEnum)
        {
            foreach (T value in values)
            {
                Assert.Equal(value, toEnum(toString(value)));
            }

            Assert.Throws<Exception>(() => toEnum("No such value"));
        }

        [Fact]
        public void NumbersEnumStringPairsAndTypeConverter()
        {
            // Three decimals cut 1.23456789 to 1.234, while 2.5 with zero decimals is expected as
            // 3.0.
            Assert.Equal(1.234, Conversion.TruncateDouble(1.23456789, 3));
            Assert.Equal(3.0, Conversion.TruncateDouble(2.5, 0));
            // GetPercentValue scales by 100, so 0.0617 gives 6.17.
            Assert.Equal(6.17, Conversion.GetPercentValue(0.0617));
            // value*100 has 15 integer digits: rounded to 14 significant figures.
            Assert.Equal(123456789012350.0, Conversion.GetPercentValue(1234567890123.4567));
            // The digits before the decimal point are counted alike where the decimal separator is a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            // An invariant culture whose decimal separator is a comma. It is restored in finally,
            // even when the assertion fails.
            CultureInfo.CurrentCulture = new CultureInfo("") { NumberFormat = { NumberDecimalSeparator = "," } };
            try
            {
                // Eight decimals is exactly the value's own digit count, so the whole value must
                // come back.
                Assert.Equal(1.23456789, Conversion.TruncateDouble(1.23456789, 8));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // These support classes list their own values through GetAllEnums.
            RoundTrip(TVConstants.TVComputeMethodSupport.GetAllEnums(), TVConstants.TVComputeMethodSupport.EnumToString, TVConstants.TVComputeMethodSupport.StringToEnum);
            RoundTrip(TVConstants.TVYearLengthSupport.GetAllEnums(), TVConstants.TVYearLengthSupport.EnumToString, TVConstants.TVYearLengthSupport.StringToEnum);
            RoundTrip(TVConstants.TVDateCountingSupport.GetAllEnums(), TVConstants.TVDateCountingSupport.EnumToString, TVConstants.TVDateCountingSupport.StringToEnum);
            RoundTrip(TVConstants.TVCanadianBasisSupport.GetAllEnums(), TVConstants.TVCanadianBasisSupport.EnumToString, TVConstants.TVCanadianBasisSupport.StringToEnum);
            RoundTrip(TVConstants.TVCanadianOddDaysSupport.GetAllEnums(), TVConstants.TVCanadianOddDaysSupport.EnumToString, TVConstants.TVCanadianOddDaysSupport.StringToEnum);
            RoundTrip(TVConstants.TVPeriodSupport.GetAllEnums(), TVConstants.TVPeriodSupport.EnumToString, TVConstants.TVPeriodSupport.StringToEnum);
            // For enums without GetAllEnums, every declared value is round-tripped.
            RoundTrip(Enum.GetValues<TVConstants.TVEventPeriod>(), TVConstants.TVEventPeriodSupport.EnumToString, TVConstants.TVEventPeriodSupport.StringToEnum);
            // Only event types above zero are round-tripped, so zero and negative members are left
            // out.
            RoundTrip(Enum.GetValues<TVConstants.TVEventType>().Where(e => e > 0).ToArray(), TVConstants.TVEventTypeSupport.EnumToString, TVConstants.TVEventTypeSupport.StringToEnum);
            // Rounding types from zero upward, so negative members are left out.
            RoundTrip(Enum.GetValues<TVConstants.TVRoundingType>().Where(e => e >= 0).ToArray(), TVConstants.TVRoundingTypeSupport.EnumToString, TVConstants.TVRoundingTypeSupport.StringToEnum);
            RoundTrip(Enum.GetValues<TVConstants.TVSpecificLineAdjust>(), TVConstants.TVSpecificLineAdjustSupport.EnumToString, TVConstants.TVSpecificLineAdjustSupport.StringToEnum);
            RoundTrip(Enum.GetValues<TVConstants.TVDateLock>(), TVConstants.TVDateLockSupport.EnumToString, TVConstants.TVDateLockSupport.StringToEnum);

            // TypeDescriptor returns the converter attached to each enum type. For ReportItemType
            // the text "Cash Flow Data" differs from the member name CashFlowData.
            TypeConverter months = TypeDescriptor.GetConverter(typeof(Enums.TVFiscalYearendMonth));
            Assert.Equal("March", months.ConvertToString(Enums.TVFiscalYearendMonth.March));
            Assert.Equal(Enums.TVFiscalYearendMonth.March, months.ConvertFromString("March"));
            TypeConverter items = TypeDescriptor.GetConverter(typeof(Enums.ReportItemType));
            Assert.Equal("Cash Flow Data", items.ConvertToString(Enums.ReportItemType.CashFlowData));
            Assert.Equal(Enums.ReportItemType.CashFlowData, items.ConvertFromString("Cash Flow Data"));
            TypeConverter groups = TypeDescriptor.GetConverter(typeof(TVConstants.TVCustomGroupType));
            // For TVCustomGroupType the text equals the plain member name.
            Assert.Equal("DepositWithdrawal", groups.ConvertToString(TVConstants.TVCustomGroupType.DepositWithdrawal));
            Assert.Equal(TVConstants.TVCustomGroupType.DepositWithdrawal, groups.ConvertFromString("DepositWithdrawal"));
        }

        [Fact]
        public void EventGroupListReadsDefaultGroupsAndWriteThrows()
        {
            // Read takes no workspace or document and returns the six default groups.
            var groups = TVEventGroupList.Read();

            Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, groups.Select(g => g.EventGroupId));
            Assert.Equal(new[] { "Loans and Payments", "Deposits and Withdrawals", "Leases and Lease Payments", "Invests and Returns", "Custom Loan Payment 1", "Custom Deposit Withdrawal 1" }, groups.Select(g => g.EventGroupName));
            Assert.Equal(new[] { "LoanPayment", "DepositWithdrawal", "LoanPayment", "DepositWithdrawal", "LoanPayment", "DepositWithdrawal" }, groups.Select(g => g.GroupBaseType));
            // Groups 1 and 2 cannot be deleted, while groups 3 to 6 can. The base types alternate
            // between loan-payment and deposit-withdrawal.
            Assert.Equal(new[] { false, false, true, true, true, true }, groups.Select(g => g.CanBeDeleted));
            // Index 2 is the third group, id 3, holding the four lease events in this order.
            Assert.Equal(new[] { "Lease", "Commission", "Lease Payment", "Residual" }, groups[2].Events.Select(e => e.EventName));
            Assert.Equal("Write not implemented.", Assert.Throws<Exception>(() => TVEventGroupList.Write(groups)).Message);
        }
    }
}
