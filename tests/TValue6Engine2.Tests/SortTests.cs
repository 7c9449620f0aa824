/*
 * Checks the operations that rearrange a document's lines. It expands a payment series into single
 * payments and compresses it back, and it runs two sorts: one that also merges matching series,
 * and one that only orders lines by start date.
 */
using System;
using TValue6Engine2;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class SortTests
    {
        /// <summary>
        /// Appends a line and fills it as a monthly series of number payments of 500 starting on
        /// start. After AddLine, NumberOfLines is the new line's index, because lines count from 1.
        /// </summary>
        private static void AddPayments(TVCashFlowMatrix lines, DateTime start, int number)
        {
            lines.AddLine();
            int line = lines.NumberOfLines;
            lines.SetEvent(line, TVConstants.TVEventType.Payment, 2);
            lines.SetStartDate(line, TVDate.Create(start));
            lines.SetAmount(line, 500.0);
            lines.SetNumber(line, number);
            lines.SetEventPeriod(line, TVConstants.TVEventPeriod.Monthly);
        }

        [Fact]
        public void ExpandAndCompress_SplitAndJoinASeries()
        {
            var workspace = new TVWorkspace(1);
            var document = SolveTests.NewLoan(workspace, 3);
            var lines = document.CashFlowMatrix;
            lines.SetAmount(2, 500.0);

            document.ExpandThisLine(2);
            Assert.Equal(4, lines.NumberOfLines);
            Assert.Equal(1, lines.GetNumber(2));
            Assert.Equal(new DateTime(2024, 4, 1), TVDate.ToDateTime(lines.GetStartDate(4)));
            Assert.Equal(500.0, lines.GetAmount(4));

            document.CompressThisLine(2);
            Assert.Equal(2, lines.NumberOfLines);
            Assert.Equal(3, lines.GetNumber(2));

            document.ExpandAllLines();
            Assert.Equal(4, lines.NumberOfLines);
            document.CompressAllLines();
            Assert.Equal(2, lines.NumberOfLines);
            Assert.Equal(3, lines.GetNumber(2));

            document.Delete();
            workspace.Delete();
        }

        [Fact]
        public void SortMerge_PutsLoansFirstAndJoinsSeries_SortByStartDates_OnlySorts()
        {
            var workspace = new TVWorkspace(1);
            // Each pass builds the same lines in a fresh document on the shared workspace: 2
            // payments from 1 Mar, 2 payments from 1 Jan, then a loan on 1 Jan.
            foreach (bool merge in new[] { true, false })
            {
                var document = new TVDocument(workspace);
                var lines = document.CashFlowMatrix;
                AddPayments(lines, new DateTime(2024, 3, 1), 2);
                AddPayments(lines, new DateTime(2024, 1, 1), 2);
                lines.AddLine();
                lines.SetEvent(3, TVConstants.TVEventType.Loan, 1);
                lines.SetStartDate(3, TVDate.Create(1, 1, 2024));
                lines.SetAmount(3, 1000.0);

                if (merge)
                {
                    document.SortMergeAllLines();
                    Assert.Equal(2, lines.NumberOfLines);
                    Assert.Equal(TVConstants.TVEventType.Loan, lines.GetEvent(1, out int loanID));
                    Assert.Equal(4, lines.GetNumber(2));
                    Assert.Equal(new DateTime(2024, 1, 1), TVDate.ToDateTime(lines.GetStartDate(2)));
                }
                else
                {
                    // Sorting alone keeps all 3 lines. The 1 Jan payment series, added before the
                    // loan, stays ahead of the loan on the same date, and the 1 Mar series goes
                    // last.
                    document.SortByStartDatesOnly();
                    Assert.Equal(3, lines.NumberOfLines);
                    Assert.Equal(TVConstants.TVEventType.Payment, lines.GetEvent(1, out int paymentID));
                    Assert.Equal(new DateTime(2024, 3, 1), TVDate.ToDateTime(lines.GetStartDate(3)));
                }

                document.Delete();
            }
            workspace.Delete();
        }
    }
}
