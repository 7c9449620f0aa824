/*
 * Holds one row of a document's amortization schedule, read from the native engine and exposed
 * through read-only properties. GetData must run before the properties mean anything. It asks
 * MarshalManager for the row using the parent document's handle, fills a fixed data buffer and the
 * cash-flow total arrays, then converts the date, rate and amounts into .NET values.
 * CustomEventName turns the row's event type into a display label, using the schedule's line types
 * and settings from the same parent document. ApplyRoundingAdjustments lets the schedule fold
 * another row's amounts into this one.
 */
using System;

namespace TValue6Engine2
{
    public class AmortizationLine
    {
        /// <summary>
        /// Supplies the native document handle for GetData, and the schedule line types and fiscal
        /// settings for CustomEventName. It must be set before either is used.
        /// </summary>
        public TVDocument ParentDocument;

        /// <summary>
        /// Both arrays are allocated by the marshalling call in GetData and stay null until that
        /// call has run.
        /// </summary>
        internal double[] positiveCashFlowTotals;
        internal double[] negativeCashFlowTotals;

        /// <summary>
        /// Receives the row's amounts from the native call. Each slot is read with a
        /// TVAmortizationDataTypes index, so any index used must be below 16.
        /// </summary>
        private double[] data = new double[16];

        /// <summary>
        /// Used as an index into amortizationLineTypes in CustomEventName, so it must fall within
        /// that collection.
        /// </summary>
        private int eventID;
        private TVConstants.TVCustomEventBaseType amortizationLineType;
        private int sequenceNumber;
        private int mask;
        private int dataSize;
        private DateTime date;
        private double rate;
        private string memo;
        private TVConstants.TVPeriod eventRateCompounding;
        private double positiveCashFlowSum;
        private double negativeCashFlowSum;        

        private double interestAccrued;
        private double interestPaid;
        private double principalPaid;
        private double netChange;
        private double balanceDueInterest;
        private double balanceDuePrincipal;
        private double balanceDueTotal;

        public AmortizationLine(TVDocument parentDocument)
        {
            this.ParentDocument = parentDocument;
        }


        /// <summary>
        /// Returns the native error code. Fields are converted only when that code equals NOERROR,
        /// so after a failure the line keeps whatever values it held before.
        /// </summary>
        public int GetData()
        {
            int myResult;

            TypeDefinitions.TVSDate dt;
            TypeDefinitions.TVSRate tvsRate;
            TypeDefinitions.TVSPeriod tvsPeriod;

            // Passed by ref as the capacity of each total array that the native call may fill.
            int cashFlowTotalsPositiveSize = Global.MAX_CUST_EVENTS;
            int cashFlowTotalsNegativeSize = Global.MAX_CUST_EVENTS;

            // data[0] is passed by ref so the native side writes the amounts straight into the
            // data array, starting at its first slot.
            myResult = MarshalManager.Amort_GetData(this.ParentDocument.DocumentHandle, ref cashFlowTotalsPositiveSize, out this.positiveCashFlowTotals, ref cashFlowTotalsNegativeSize, out this.negativeCashFlowTotals, out eventID, out int binCustomEventBaseType, out sequenceNumber, out dt, out tvsRate, out memo, out mask, out dataSize, ref data[0]);

            if (myResult == (int)Enums.TVError.NOERROR)
            {
                amortizationLineType = (TVConstants.TVCustomEventBaseType)binCustomEventBaseType;

                date = Conversion.TVSDate_To_DateTime(dt);
                double computationRate;
                // Splits the native rate into a decimal computation rate and its compounding
                // period. The return code of this call is not checked.
                MarshalManager.Rate_VP(this.ParentDocument.DocumentHandle, ref tvsRate, out computationRate, out tvsPeriod);

                // Scales the decimal rate to a percent, so 0.0525 becomes 5.25.
                rate = Conversion.GetPercentValue(computationRate);
                eventRateCompounding = Conversion.TVSPeriod_To_TVPeriod(tvsPeriod);

                interestAccrued = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.InterestAccrued], false);

                interestPaid = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.InterestPaid], false);
                               
                principalPaid = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.PrincipalPaid], false);

                balanceDueInterest = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.UnpaidInterestBalance], false);//BalanceDueInterest

                balanceDuePrincipal = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.PrincipalBalance], false);

                balanceDueTotal = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.BalanceDueTotal], false);//BalanceDueTotal

                // The native net change is negated, so a stored 250 becomes -250.
                netChange = Conversion.GetCurrencyValue(-data[(int)Enums.TVAmortizationDataTypes.NetChange], false);

                positiveCashFlowSum = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.PositiveCashFlowAmount], false);

                negativeCashFlowSum = Conversion.GetCurrencyValue(data[(int)Enums.TVAmortizationDataTypes.NegativeCashFlowAmount], false);
            }
            return myResult;
        }


        public int CustomEventBaseType
        {
            get
            {
                return (int)amortizationLineType;
            }
        }

        /// <summary>
        /// Starts from the name of the line type at eventID. Generic totals names are then replaced
        /// with labels built from this line's Date: the year number for annual totals, and the full
        /// month name in the current culture for month totals.
        /// </summary>
        public string CustomEventName
        {
            get
            {
                string result = ParentDocument.AmortizationSchedule.amortizationLineTypes[this.eventID].Name;
                switch(result) {
                    case "Annual Totals":
                    result = string.Format("{0} Totals", this.Date.Year);
                    break;
                    case "Month Totals":
                    result = string.Format("{0:MMMM} Totals", this.Date);
                    break;
                    case "Quarter Totals":
                    // Counts months from this line's month forward to the fiscal year-end, wrapped
                    // into 0..11. With a year-end of 12 and a line in month 11, qPos is 1, giving
                    // the 4th quarter. A line in month 2 gives 10, which is the 1st quarter. With
                    // a year-end of 6 and a line in month 8, -2 wraps to 10, also the 1st quarter.
                    int qPos = (int)this.ParentDocument.AmortizationScheduleSettings.FiscalYearendMonth - this.Date.Month;
                    if(qPos < 0) {
                        qPos = qPos + 12;
                    }
                    if(qPos < 3) {
                        result = "4th Quarter Totals";
                    } else if(qPos < 6) {
                        result = "3rd Quarter Totals";
                    } else if(qPos < 9) {
                        result = "2nd Quarter Totals";
                    } else {
                        result = "1st Quarter Totals";
                    }
                    break;
               }

                // When enumeration is on for this line type, the label is only the 1-based
                // sequence number. This overrides any totals label set above, so sequenceNumber 0
                // shows as "1".
                if(ParentDocument.AmortizationSchedule.amortizationLineTypes[eventID].IsEnumerateEnabled) {
                    result = (this.sequenceNumber + 1).ToString();
                }

                return result;
            }
        }

        public DateTime Date
        {
            get
            {
                return date;
            }
        }

        public double PositiveCashFlowSum
        {
            get
            {
                return positiveCashFlowSum;
            }
        }

        public double NegativeCashFlowSum
        {
            get
            {
                return negativeCashFlowSum;
            }
        }

        public double Rate
        {
            get
            {
                return rate;
            }
        }

        public string Memo
        {
            get
            {
                return memo;
            }
        }

        /// <summary>
        /// Returns the same field as InterestAccrued.
        /// </summary>
        public double Interest
        {
            get
            {
                return interestAccrued;
            }
        }

        public double Principal
        {
            get
            {
                return principalPaid;
            }
        }

        public double NetChange
        {
            get
            {
                return netChange;
            }
        }

        /// <summary>
        /// Returns the same field as BalanceDuePrincipal.
        /// </summary>
        public double Balance //remaining balance
        {
            get
            {
                return balanceDuePrincipal;
            }
        }

        public double InterestAccrued
        {
            get
            {
                return interestAccrued;
            }
        }//Accrued

        public double InterestPaid
        {
            get
            {
                return interestPaid;
            }
        }//Payment

        public double BalanceDueInterest
        {
            get
            {
                return balanceDueInterest;
            }
        }//Outstanding Interest

        public double BalanceDuePrincipal
        {
            get
            {
                return balanceDuePrincipal;
            }
        }//Outstanding Principal

        public double BalanceDueTotal
        {
            get
            {
                return balanceDueTotal;
            }
        }//BalanceDue
                
        /// <summary>
        /// Adds the rounding line's paid principal, paid interest, accrued interest and net change
        /// into this line, then zeroes all three balances so this row closes the schedule. The
        /// cash-flow sums are left as they were.
        /// </summary>
        internal void ApplyRoundingAdjustments(AmortizationLine roundingLine)
        {
            principalPaid += roundingLine.principalPaid;
            interestPaid += roundingLine.interestPaid;
            interestAccrued += roundingLine.interestAccrued;
            balanceDueInterest = 0.0;
            balanceDuePrincipal = 0.0;
            balanceDueTotal = 0.0;
            netChange += roundingLine.netChange;
        }
    }
}
