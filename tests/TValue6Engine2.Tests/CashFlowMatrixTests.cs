/*
 * Exercises a fresh document's cash flow matrix: the getters and setters of a line, the rate
 * overloads that take no line number, and refused edits. Each test builds its own workspace and
 * document and deletes the document before the workspace. Lines are numbered from 1.
 */
using System;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class CashFlowMatrixTests
    {
        [Fact]
        public void LinesAndLineFields()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);
            var cfm = doc.CashFlowMatrix;

            // A new document starts with no lines.
            Assert.Equal(0, cfm.NumberOfLines);
            cfm.AddLine();
            cfm.AddLine();
            Assert.Equal(2, cfm.NumberOfLines);
            cfm.SetAmount(1, 111.0);
            cfm.AddLine(1);
            Assert.Equal((3, 111.0), (cfm.NumberOfLines, cfm.GetAmount(2)));
            cfm.DeleteLine(1);
            Assert.Equal((2, 111.0), (cfm.NumberOfLines, cfm.GetAmount(1)));

            // Event type Loan with event id 20 is accepted, yet GetEvent reports Lease. The
            // reported type follows the event id, not the type passed in.
            cfm.SetEvent(1, TVConstants.TVEventType.Loan, 20);
            Assert.Equal(TVConstants.TVEventType.Lease, cfm.GetEvent(1, out int eventId));
            Assert.Equal(20, eventId);
            int start = TVDate.Create(1, 31, 2021);
            cfm.SetStartDate(1, start);
            Assert.Equal(start, cfm.GetStartDate(1));
            cfm.SetNumber(1, 2);
            Assert.Equal(2, cfm.GetNumber(1));
            cfm.SetEventPeriod(1, TVConstants.TVEventPeriod.Quarterly);
            Assert.Equal(TVConstants.TVEventPeriod.Quarterly, cfm.GetEventPeriod(1));
            // With number 2 and a quarterly period, the end date is the date of the second and
            // last event, one quarter after the start. A start on day 31 lands on day 30 of that
            // shorter month.
            Assert.Equal(new DateTime(2021, 4, 30), TVDate.ToDateTime(cfm.GetEndDate(1)));
            cfm.SetPeriodAndRate(1, TVConstants.TVPeriod.Annual, 0.05);
            cfm.GetPeriodAndRate(1, out var period, out double rate);
            Assert.Equal((TVConstants.TVPeriod.Annual, 0.05), (period, rate));
            cfm.SetMemo(1, "first loan");
            Assert.Equal("first loan", cfm.GetMemo(1));

            // SetSpecialSeries takes an int, so the enum is cast going in, while GetSpecialSeries
            // hands back the enum.
            cfm.SetSpecialSeries(1, (int)Enums.TVSpecialSeriesType.AmountStep);
            Assert.Equal(Enums.TVSpecialSeriesType.AmountStep, cfm.GetSpecialSeries(1));
            cfm.SetSpecialSeriesData(1, 1.5, 2.5, 3.5);
            cfm.GetSpecialSeriesData(1, out double d1, out double d2, out double d3);
            Assert.Equal((1.5, 2.5, 3.5), (d1, d2, d3));
            // The skip amount comes first, then twelve flags from January to December. Here June,
            // July and December are set.
            cfm.SetMonthsToSkip(1, 7.0, false, false, false, false, false, true, true, false, false, false, false, true);
            cfm.GetMonthsToSkip(1, out double skipAmount, out bool jan, out bool feb, out bool mar, out bool apr, out bool may,
                out bool jun, out bool jul, out bool aug, out bool sep, out bool oct, out bool nov, out bool dec);
            Assert.Equal(7.0, skipAmount);
            Assert.Equal(new[] { false, false, false, false, false, true, true, false, false, false, false, true },
                new[] { jan, feb, mar, apr, may, jun, jul, aug, sep, oct, nov, dec });

            cfm.SetDateLock(1, TVConstants.TVDateLock.DateLock_28);
            Assert.True(cfm.IsDateLocked(1, out var dateLock));
            Assert.Equal(TVConstants.TVDateLock.DateLock_28, dateLock);
            // SetDateUnlocked clears the lock, so IsDateLocked turns false and its out value is
            // discarded.
            cfm.SetDateUnlocked(1);
            Assert.False(cfm.IsDateLocked(1, out _));
            // Points, fees and prepaid days take no line number and apply to the whole matrix.
            cfm.SetPointsAndFees(2.0, 500.0, 10);
            cfm.GetPointsAndFees(out double points, out double fees, out int prepaidDays);
            Assert.Equal((2.0, 500.0, 10), (points, fees, prepaidDays));

            doc.Delete();
            ws.Delete();
        }

        [Fact]
        public void InterestRateOfLine0()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);
            var cfm = doc.CashFlowMatrix;

            cfm.SetPeriodAndRate(TVConstants.TVPeriod.Monthly, 0.06);
            cfm.GetPeriodAndRate(out var period, out double rate);
            Assert.Equal((TVConstants.TVPeriod.Monthly, 0.06), (period, rate));

            // An effective annual rate of 6.17% with monthly compounding is stored as a nominal
            // rate near 6%, because (1 + 0.06/12)^12 - 1 is about 0.06168. That is why the nominal
            // rate is only checked to 1e-4.
            cfm.SetPeriodAndEffectiveAnnualRate(TVConstants.TVPeriod.Monthly, 0.0617);
            cfm.GetEffectiveAnnualRate(out double effective);
            cfm.GetPeriodAndRate(out _, out rate);
            Assert.Equal(0.0617, effective, 1e-9);
            Assert.Equal(0.06, rate, 1e-4);

            // A monthly periodic rate of 0.005 over 12 periods gives the nominal 0.06.
            cfm.SetPeriodAndPeriodicRate(TVConstants.TVPeriod.Monthly, 0.005);
            cfm.GetPeriodicRate(out double periodic);
            cfm.GetPeriodAndRate(out _, out rate);
            Assert.Equal(0.005, periodic, 1e-12);
            Assert.Equal(0.06, rate, 1e-12);

            // The daily rate times 365 gives the nominal 0.0365, using the document's default
            // 365-day year.
            cfm.SetPeriodAndDailyRate(TVConstants.TVPeriod.Monthly, 0.0365 / 365);
            cfm.GetDailyRate(out double daily);
            cfm.GetPeriodAndRate(out _, out rate);
            Assert.Equal(0.0365 / 365, daily, 1e-15);
            Assert.Equal(0.0365, rate, 1e-12);

            // Marks the rate as the value the engine is to solve for.
            cfm.SetRateUnknown();
            Assert.True(cfm.IsRateUnknown());

            doc.Delete();
            ws.Delete();
        }

        [Fact]
        public void Rule_WrongBaseTypeEventAndLineBeyondLast()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);
            var cfm = doc.CashFlowMatrix;
            cfm.AddLine();

            cfm.SetEvent(1, TVConstants.TVEventType.Loan, 1);
            Assert.Throws<Exception>(() => cfm.SetEvent(1, TVConstants.TVEventType.Payment, 1));
            Assert.Throws<Exception>(() => cfm.SetEvent(1, TVConstants.TVEventType.Lease, 20));
            Assert.Equal(TVConstants.TVEventType.Loan, cfm.GetEvent(1, out int eventId));
            Assert.Equal(1, eventId);
            // Valid lines run from 1 to NumberOfLines. Setting one past the last throws instead of
            // adding a line.
            Assert.Throws<Exception>(() => cfm.SetAmount(cfm.NumberOfLines + 1, 100.0));

            doc.Delete();
            ws.Delete();
        }
    }
}
