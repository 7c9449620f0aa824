/*
 * Exercises Solve for each kind of unknown field, amount, number and rate, along with its refusals
 * and the rounding step that follows a solve. NewLoan is the shared fixture, which the result and
 * sort tests also use. Callers set the payment amount or mark a field unknown before solving, and
 * delete every document before its workspace.
 */
using System;
using TValue6Engine2;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class SolveTests
    {
        /// <summary>
        /// A loan of 100,000 on 1 Jan 2024 at 12 % compounded monthly, then payments from 1 Feb 2024.
        /// </summary>
        internal static TVDocument NewLoan(TVWorkspace workspace, int payments)
        {
            var document = new TVDocument(workspace);
            var lines = document.CashFlowMatrix;
            lines.SetPeriodAndRate(TVConstants.TVPeriod.Monthly, 0.12);
            lines.AddLine();
            lines.SetEvent(1, TVConstants.TVEventType.Loan, 1);
            lines.SetStartDate(1, TVDate.Create(1, 1, 2024));
            lines.SetAmount(1, 100000.0);
            lines.AddLine();
            lines.SetEvent(2, TVConstants.TVEventType.Payment, 2);
            lines.SetStartDate(2, TVDate.Create(2, 1, 2024));
            lines.SetNumber(2, payments);
            lines.SetEventPeriod(2, TVConstants.TVEventPeriod.Monthly);
            return document;
        }

        [Fact]
        public void Solve_FindsWeightedUnknownAmounts_AndRestoresThem()
        {
            var workspace = new TVWorkspace(1);
            var document = NewLoan(workspace, 1);
            var lines = document.CashFlowMatrix;
            lines.SetAmountUnknown(2);
            lines.SetUnknownWeight(2, 2.0);
            lines.AddLine();
            lines.SetEvent(3, TVConstants.TVEventType.Payment, 2);
            lines.SetStartDate(3, TVDate.Create(3, 1, 2024));
            lines.SetNumber(3, 11);
            lines.SetAmountUnknown(3);

            Assert.Equal(2, lines.NumberOfUnknowns);
            Assert.Equal(TVConstants.TVUnknownField.Amount, lines.GetUnknownField);
            document.Solve();

            Assert.Equal(8166.48, lines.GetAmount(3), 6);
            Assert.Equal(16332.96, lines.GetAmount(2), 6);
            // Solving clears the unknown flags. RestoreUnknown sets them back once, and a second
            // call, with nothing left to restore, fails with code 2005.
            Assert.Equal(0, lines.NumberOfUnknowns);
            Assert.False(lines.IsAmountUnknown(2));

            lines.RestoreUnknown();
            Assert.True(lines.IsAmountUnknown(2));
            Assert.True(lines.IsAmountUnknown(3));
            var exception = Assert.ThrowsAny<Exception>(() => lines.RestoreUnknown());
            Assert.Contains("[CFM_RestoreUnknown 2005]", exception.Message);

            document.Delete();
            workspace.Delete();
        }

        [Fact]
        public void Solve_FindsTheNumber_OrTheRate()
        {
            var workspace = new TVWorkspace(1);
            var byNumber = NewLoan(workspace, 1);
            // With a fixed payment of 10000 only the count is unknown. The solved count of 11 puts
            // the last payment on 1 Dec 2024, ten months after 1 Feb 2024.
            byNumber.CashFlowMatrix.SetAmount(2, 10000.0);
            byNumber.CashFlowMatrix.SetNumberUnknown(2);
            Assert.Equal(TVConstants.TVUnknownField.Number, byNumber.CashFlowMatrix.GetUnknownField);
            byNumber.Solve();
            Assert.Equal(11, byNumber.CashFlowMatrix.GetNumber(2));
            // the 11th payment pays more than is due: the overpayment is the rounding amount
            byNumber.CashFlowMatrix.GetRoundingAmount(out double rounding, out int roundingDate, out bool isShowRounding);
            Assert.Equal(-4101.51, rounding, 2);
            Assert.Equal(new DateTime(2024, 12, 1), TVDate.ToDateTime(roundingDate));
            Assert.True(isShowRounding);

            var byRate = NewLoan(workspace, 12);
            // The unrounded payment for 12 payments at 12 % is supplied here, and the solved rate
            // is expected to match 0.12 to 8 places.
            byRate.CashFlowMatrix.SetAmount(2, 8884.878867834);
            byRate.CashFlowMatrix.SetRateUnknown();
            byRate.Solve();
            byRate.CashFlowMatrix.GetPeriodAndRate(out TVConstants.TVPeriod period, out double rate);
            Assert.Equal(TVConstants.TVPeriod.Monthly, period);
            Assert.Equal(0.12, rate, 8);

            byNumber.Delete();
            byRate.Delete();
            workspace.Delete();
        }

        [Fact]
        public void Solve_RefusesNoUnknownOrTwoKinds()
        {
            var workspace = new TVWorkspace(1);
            var document = NewLoan(workspace, 12);
            document.CashFlowMatrix.SetAmount(2, 9000.0);
            // Solve refuses to run when no field is unknown, and also when two different kinds of
            // field, an amount and the rate, are unknown at once.
            var none = Assert.ThrowsAny<Exception>(() => document.Solve());
            Assert.Contains("TVS_ERR_COMP_NO_UNKNOWNS", none.Message);

            document.CashFlowMatrix.SetAmountUnknown(2);
            document.CashFlowMatrix.SetRateUnknown();
            var two = Assert.ThrowsAny<Exception>(() => document.Solve());
            Assert.Contains("TVS_ERR_COMP_TOO_MANY", two.Message);
            // A refused solve leaves the amount flag set.
            Assert.True(document.CashFlowMatrix.IsAmountUnknown(2));

            document.Delete();
            workspace.Delete();
        }

        [Fact]
        public void ApplyRoundingAmount_LastPaymentTakesIt_AndTheScheduleEndsAtZero()
        {
            var workspace = new TVWorkspace(1);
            var document = NewLoan(workspace, 12);
            var lines = document.CashFlowMatrix;
            lines.SetAmountUnknown(2);
            document.Solve();
            double payment = lines.GetAmount(2);
            Assert.Equal(8884.88, payment, 6);
            // The solved payment is 8884.88, and a nonzero rounding amount is left over for the
            // last payment to absorb.
            Assert.True(lines.GetRoundingAmount(out double rounding, out int roundingDate, out bool isShowRounding));
            Assert.NotEqual(0.0, rounding);

            Assert.True(lines.ApplyRoundingAmount(TVConstants.TVRoundingType.LastPayment, 0, TVConstants.TVSpecificLineAdjust.AllAmounts));
            Assert.Equal(3, lines.NumberOfLines);
            Assert.Equal(11, lines.GetNumber(2));
            Assert.Equal(new DateTime(2025, 1, 1), TVDate.ToDateTime(lines.GetStartDate(3)));
            Assert.Equal(payment + rounding, lines.GetAmount(3), 6);
            lines.GetRoundingAmount(out rounding, out roundingDate, out isShowRounding);
            Assert.Equal(0.0, rounding, 6);
            Assert.False(isShowRounding);

            AmortizationLine last = null;
            int count = 0;
            // Rows are read until GetData returns nonzero. That gives 13 rows, the loan plus 12
            // payments, and the last row's balance is zero.
            for (var line = new AmortizationLine(document); line.GetData() == 0; line = new AmortizationLine(document))
            {
                last = line;
                count++;
            }
            Assert.Equal(13, count);
            Assert.Equal(0.0, last.BalanceDueTotal, 6);

            document.Delete();
            workspace.Delete();
        }
    }
}
