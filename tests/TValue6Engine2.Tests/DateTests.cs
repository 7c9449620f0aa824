/*
 * Checks that TVDate encodes a date and decodes it back, for a leap day and for the first day of
 * 1600. It also checks that dates beyond either end of the 1600 to 2400 range are refused with the
 * same message.
 */
using System;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class DateTests
    {
        [Fact]
        public void CreateAndConvertBack()
        {
            foreach (DateTime date in new[] { new DateTime(2024, 2, 29), new DateTime(1600, 1, 1) })
            {
                int tvDate = TVDate.Create(date.Month, date.Day, date.Year);
                // The month/day/year overload and the DateTime overload must yield the same code.
                Assert.Equal(tvDate, TVDate.Create(date));
                Assert.Equal(date, TVDate.ToDateTime(tvDate));
                TVDate.ToMonthDayYear(tvDate, out int month, out int day, out int year);
                Assert.Equal((date.Month, date.Day, date.Year), (month, day, year));
            }
        }

        [Fact]
        public void Rule_DateOutside1600To2400IsRefused()
        {
            // The day before 1600 begins and a day early in 2400 both throw.
            Assert.Equal("Date out of range.", Assert.Throws<Exception>(() => TVDate.Create(new DateTime(1599, 12, 31))).Message);
            Assert.Equal("Date out of range.", Assert.Throws<Exception>(() => TVDate.Create(1, 2, 2400)).Message);
        }
    }
}
