/*
 * Checks what can be read back from a loan with fixed payments: the balance on a date, the date a
 * balance is reached, the APR figures, the rounding amount and the rows of the amortization
 * schedule. Each test builds its own workspace and document through the loan helper in SolveTests,
 * and deletes the document before the workspace.
 */
using System;
using TValue6Engine2;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class ResultTests
    {
        private static TVDocument NewPaidLoan(TVWorkspace workspace)
        {
            var document = SolveTests.NewLoan(workspace, 12);
            document.CashFlowMatrix.SetAmount(2, 8884.88);
            return document;
        }

        [Fact]
        public void Balances_Apr_AndRounding_OfAKnownLoan()
        {
            var workspace = new TVWorkspace(1);
            var document = NewPaidLoan(workspace);
            var lines = document.CashFlowMatrix;

            // after the first payment, then 15 odd days of simple interest at 12 % by a 365-day year
            lines.GetBalance(TVDate.Create(2, 16, 2024), out double principal, out double interest);
            // One payment has been made. Interest is 100000 × 1 % = 1000, so 8884.88 − 1000 =
            // 7884.88 goes to principal, which leaves 100000 − 7884.88 = 92115.12.
            Assert.Equal(92115.12, principal, 6);
            Assert.Equal(92115.12 * 0.12 * 15 / 365, interest, 6);
            // A date before the loan's start on 1 Jan 2024 is refused with an exception rather
            // than read as a zero balance.
            var before = Assert.ThrowsAny<Exception>(() => lines.GetBalance(TVDate.Create(12, 31, 2023), out principal, out interest));
            Assert.Contains("TVS_ERR_BAL_BEFORE_START", before.Message);

            lines.GetBalanceDate(50000.0, out int balanceDate);
            Assert.Equal(new DateTime(2024, 8, 1), TVDate.ToDateTime(balanceDate));

            document.ComputeAPR(out double apr, out double loans, out double payments, out double financeCharge, out bool isAprUndefined);
            Assert.False(isAprUndefined);
            Assert.Equal(0.12, apr, 4);
            Assert.Equal(100000.0, loans, 6);
            Assert.Equal(12 * 8884.88, payments, 6);
            Assert.Equal(12 * 8884.88 - 100000.0, financeCharge, 6);

            // One point is taken off the amount financed, 100000 − 1 % = 99000. The same payments
            // then give an APR above the 12 % note rate.
            lines.SetPointsAndFees(1.0, 0.0, 0);
            document.ComputeAPR(out apr, out loans, out payments, out financeCharge, out isAprUndefined);
            Assert.Equal(99000.0, loans, 6);
            Assert.True(apr > 0.13);

            lines.GetRoundingAmount(out double rounding, out int roundingDate, out bool isShowRounding);
            // The 12th monthly payment from 1 Feb 2024 falls on 1 Jan 2025, and that is the date
            // the rounding amount is reported on.
            Assert.Equal(-0.0144, rounding, 4);
            Assert.Equal(new DateTime(2025, 1, 1), TVDate.ToDateTime(roundingDate));

            document.Delete();
            workspace.Delete();
        }

        [Fact]
        public void ComputeAPR_WithoutPayments_IsUndefined()
        {
            var workspace = new TVWorkspace(1);
            var document = NewPaidLoan(workspace);
            // With the payment line removed only the loan is left, so the test expects the APR to
            // be flagged as undefined.
            document.CashFlowMatrix.DeleteLine(2);

            document.ComputeAPR(out double apr, out double loans, out double payments, out double financeCharge, out bool isAprUndefined);
            Assert.True(isAprUndefined);

            document.Delete();
            workspace.Delete();
        }

        [Fact]
        public void AmortizationLines_NameTheirEvents_AndCarryTheBalances()
        {
            var workspace = new TVWorkspace(1);
            var document = NewPaidLoan(workspace);
            document.CustomGroups.Add(out int groupID, "Fees", TVConstants.TVCustomGroupType.LoanPayment, true);
            document.CustomEvents.Add("Late Fee", TVConstants.TVCustomEventBaseType.Loan, true, groupID, out int feeID);
            var lines = document.CashFlowMatrix;
            lines.AddLine();
            lines.SetEvent(3, TVConstants.TVEventType.Loan, feeID);
            lines.SetStartDate(3, TVDate.Create(3, 15, 2024));
            lines.SetAmount(3, 50.0);
            lines.SetMemo(3, "late");

            // Each new AmortizationLine followed by GetData reads the next row of the document's
            // schedule, and GetData returns 0 for each row read. The first row is the loan, and
            // its rate comes back as 12.0, not 0.12.
            var loan = new AmortizationLine(document);
            Assert.Equal(0, loan.GetData());
            Assert.Equal("Loan", loan.CustomEventName);
            Assert.Equal(new DateTime(2024, 1, 1), loan.Date);
            Assert.Equal(100000.0, loan.PositiveCashFlowSum);
            Assert.Equal(100000.0, loan.Balance);
            Assert.Equal(12.0, loan.Rate);

            var payment = new AmortizationLine(document);
            payment.GetData();
            Assert.Equal("1", payment.CustomEventName);
            Assert.Equal(8884.88, payment.NegativeCashFlowSum);
            Assert.Equal(1000.0, payment.InterestPaid, 6);
            Assert.Equal(7884.88, payment.Principal, 6);
            Assert.Equal(92115.12, payment.BalanceDueTotal, 6);
            Assert.Equal(-7884.88, payment.NetChange, 6);

            // The third row, the payment on 1 Mar, is read and dropped, so the next row read is
            // the fee on 15 Mar.
            new AmortizationLine(document).GetData();
            var fee = new AmortizationLine(document);
            fee.GetData();
            Assert.Equal("Late Fee", fee.CustomEventName);
            Assert.Equal("late", fee.Memo);
            Assert.Equal(new DateTime(2024, 3, 15), fee.Date);

            document.Delete();
            workspace.Delete();
        }
    }
}
