namespace TValue6Engine2
{
    using System;

    public class TVCashFlowMatrix
    {
        public TVConstants TVConstants;
        /// <summary>
        /// Created with the parent document's logging flag, so logging here follows the document's
        /// setting.
        /// </summary>
        internal Logging _Logging;
        private TVDocument _ParentDocument;
        /// <summary>
        /// Copied from the parent at construction; every MarshalManager call passes it to pick the
        /// native document.
        /// </summary>
        private int DocumentHandle;

        /// <summary>
        /// The line the native cursor was last moved to through this class or TVCashFlowLine: -1
        /// means unknown and 0 is the rate line. DeleteLine and DeleteAllLinesExceptZero reset it
        /// to -1 because deleting shifts later lines.
        /// </summary>
        internal int CurrentLineNumber;
        /// <summary>
        /// Starts as LastPayment and is overwritten by each ApplyRoundingAmount call.
        /// </summary>
        internal TVConstants.TVRoundingType RoundingType;

        public TVCashFlowMatrix(TVDocument parentDocument)
        {
            _Logging = new Logging(parentDocument._Logging._IsLoggingEnabled);
            _Logging.Log("TVCashFlowMatrix.cs, TVCashFlowMatrix ctor started.");

            TVConstants = new TVConstants();
            _ParentDocument = parentDocument;
            DocumentHandle = parentDocument.DocumentHandle;
            CurrentLineNumber = -1;
            RoundingType = TVConstants.TVRoundingType.LastPayment;
            AddLine();

            _Logging.Log("TVCashFlowMatrix.cs, TVCashFlowMatrix ctor finished.");
        }

        public int NumberOfLines
        {
            get
            {
                int size;
                MarshalManager.CFM_GetSize(DocumentHandle, out size);
                return size - 1;
            }
        }

        public int NumberOfUnknowns
        {
            get
            {
                int unknownCount;
                // Read fresh from the native side on each access; nothing is cached here.
                MarshalManager.CFM_GetUnknownCount(DocumentHandle, out unknownCount);
                return unknownCount;
            }
        }

        public TVConstants.TVUnknownField GetUnknownField
        {
            get
            {
                int unknownField;
                MarshalManager.CFM_GetUnknownField(DocumentHandle, out unknownField);
                // The raw native code is cast straight to TVUnknownField with no range check, so
                // an unmatched code comes back as an unnamed enum value.
                return (TVConstants.TVUnknownField)unknownField;
            }
        }

        public void AddLine()
        {
            bool isNewLineAllowed = true;

            MarshalManager.CFM_SetLine(DocumentHandle, NumberOfLines + 1, isNewLineAllowed);
            return;
        }

        public void AddLine(int lineNumber)
        {
            if (lineNumber < 1)
            {
                throw new Exception("AddLine error. Line number cannot be less than 1.");
            }

            MarshalManager.CFM_Insert(DocumentHandle, lineNumber);
        }

        public void DeleteLine(int lineNumber)
        {
            if (lineNumber < 1)
            {
                throw new Exception("DeleteLine error. Line number cannot be less than 1.");
            }

            // Lines at or after the deleted one shift or vanish, so a cached position there no
            // longer names the same line and is marked unknown. A cache below lineNumber is kept.
            if (CurrentLineNumber >= lineNumber)
            {
                CurrentLineNumber = -1;
            }

            MarshalManager.CFM_Delete(DocumentHandle, lineNumber);
        }

        internal void DeleteAllLinesExceptZero()
        {
            for (int i = NumberOfLines; i > 0; i--)
            {
                MarshalManager.CFM_Delete(DocumentHandle, 1);
            }

            CurrentLineNumber = -1;
        }

        private void SetLineNumberToZero()
        {
            CurrentLineNumber = 0;
            MarshalManager.CFM_SetLine(DocumentHandle, 0, false);
        }

        private void SetLineNumber(int lineNumber)
        {
            if (lineNumber < 1)
            {
                throw new Exception("SetLineNumber error. Line number cannot be less than 1.");
            }

            int numberOfLines = NumberOfLines;
            if (lineNumber > numberOfLines)
            {
                throw new Exception("SetLineNumber error. Line number out of range.");
            }

            CurrentLineNumber = lineNumber;
            MarshalManager.CFM_SetLine(DocumentHandle, lineNumber, false);
        }

        /// <summary>
        /// Does not move the cursor; the native date struct is unwrapped into its integer form
        /// through _d.
        /// </summary>
        public bool GetRoundingAmount(out double roundingAmount, out int roundingDate, out bool isShowRounding)
        {
            TypeDefinitions.TVSDate tvSDate;
            bool ret = MarshalManager.CFM_GetRoundingAmount(DocumentHandle, out roundingAmount, out tvSDate, out isShowRounding);
            roundingDate = tvSDate._d;
            return ret;
        }

        /// <summary>
        /// Records roundingType in RoundingType before the native call, then narrows both enums to
        /// short for the native signature.
        /// </summary>
        public bool ApplyRoundingAmount(TVConstants.TVRoundingType roundingType, short specificLine, TVConstants.TVSpecificLineAdjust whereToApply)
        {
            RoundingType = roundingType;
            return MarshalManager.CFM_ApplyRoundingAmount(DocumentHandle, (short)roundingType, specificLine, (short)whereToApply);
        }

        /// <summary>
        /// Gets the interest rate of CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="tvPeriod">The rate period found in Line 0.</param>
        /// <param name="rate">The interest rate found in Line 0.</param>
        public void GetPeriodAndRate(out TVConstants.TVPeriod tvPeriod, out double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumberToZero();
            MarshalManager.CFM_GetRate(DocumentHandle, out rateS);
            // Rate_VP splits the native rate struct into its numeric value and its period; the
            // period is then converted to TVPeriod for the caller.
            MarshalManager.Rate_VP(DocumentHandle, ref rateS, out rate, out periodS);

            MarshalManager.Period_TL(ref periodS, out periodType, out frequency);
            tvPeriod = Conversion.TVSPeriod_To_TVPeriod(periodS);
        }

        /// <summary>
        /// Sets the interest rate for CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="tvPeriod">The rate period to update Line 0.</param>
        /// <param name="rate">The interest rate to update Line 0.</param>
        public void SetPeriodAndRate(TVConstants.TVPeriod tvPeriod, double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumberToZero();
            // The TVPeriod travels as its name because ConvertPeriodType_StringToEnum works from
            // names. An unlisted value makes PeriodEnumToString throw before the rate is changed.
            string period = PeriodEnumToString((int)tvPeriod);
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            // A period struct is built from type and frequency, then wrapped with the value into a
            // rate struct, and only then stored on the current line.
            MarshalManager.Period_Create(out periodS, periodType, frequency);
            MarshalManager.Rate_Create(out rateS, rate, ref periodS);
            MarshalManager.CFM_SetRate(DocumentHandle, ref rateS);
        }

        /// <summary>
        /// Determines whether the interest rate for CashFlowMatrix Line 0 is unknown.
        /// </summary>
        /// <returns>true if the interest rate for CashFlowMatrix Line 0 is unknown; otherwise, false.</returns>
        public bool IsRateUnknown()
        {
            // Passes 0 as the line directly and does not move the cursor, unlike SetRateUnknown.
            return MarshalManager.CFM_IsRateUnknown(DocumentHandle, 0);
        }

        public void SetRateUnknown()
        {
            SetLineNumberToZero();
            MarshalManager.CFM_SetRateUnknown(DocumentHandle);
        }

        /// <summary>
        /// Sets the interest rate for CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="tvPeriod">The rate period to update Line 0.</param>
        /// <param name="rate">The interest rate to update Line 0.</param>
        public void SetPeriodAndEffectiveAnnualRate(TVConstants.TVPeriod tvPeriod, double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumberToZero();
            string period = PeriodEnumToString((int)tvPeriod);
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            MarshalManager.Period_Create(out periodS, periodType, frequency);
            MarshalManager.Rate_Create(out rateS, rate, ref periodS);
            // The rate struct is first built with rate as its plain value, then Rate_SetEffective
            // applies rate again as the effective annual value before the struct is stored.
            MarshalManager.Rate_SetEffective(DocumentHandle, ref rateS, rate);
            MarshalManager.CFM_SetRate(DocumentHandle, ref rateS);
        }

        /// <summary>
        /// Gets the interest rate of CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="rate">The interest rate found in Line 0.</param>
        public void GetEffectiveAnnualRate(out double rate)
        {
            TypeDefinitions.TVSRate rateS;

            SetLineNumberToZero();
            MarshalManager.CFM_GetRate(DocumentHandle, out rateS);
            MarshalManager.Rate_Effective(DocumentHandle, ref rateS, out rate);
        }

        /// <summary>
        /// Sets the interest rate for CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="tvPeriod">The rate period to update Line 0.</param>
        /// <param name="rate">The interest rate to update Line 0.</param>
        public void SetPeriodAndPeriodicRate(TVConstants.TVPeriod tvPeriod, double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumberToZero();
            string period = PeriodEnumToString((int)tvPeriod);
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            MarshalManager.Period_Create(out periodS, periodType, frequency);
            MarshalManager.Rate_Create(out rateS, rate, ref periodS);
            // Same build as SetPeriodAndRate, then Rate_SetPeriodic applies rate as the periodic
            // value before storing.
            MarshalManager.Rate_SetPeriodic(DocumentHandle, ref rateS, rate);
            MarshalManager.CFM_SetRate(DocumentHandle, ref rateS);
        }

        /// <summary>
        /// Gets the interest rate of CashFlowMatrix Line 0.
        /// </summary>
        /// <param name="rate">The interest rate found in Line 0.</param>
        public void GetPeriodicRate(out double rate)
        {
            TypeDefinitions.TVSRate rateS;

            SetLineNumberToZero();
            MarshalManager.CFM_GetRate(DocumentHandle, out rateS);
            MarshalManager.Rate_Periodic(DocumentHandle, ref rateS, out rate);
        }

        public void SetPeriodAndDailyRate(TVConstants.TVPeriod tvPeriod, double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumberToZero();
            string period = PeriodEnumToString((int)tvPeriod);
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            MarshalManager.Period_Create(out periodS, periodType, frequency);
            MarshalManager.Rate_Create(out rateS, rate, ref periodS);
            // Same build as SetPeriodAndRate, then Rate_SetDaily applies rate as the daily value
            // before storing.
            MarshalManager.Rate_SetDaily(DocumentHandle, ref rateS, rate);
            MarshalManager.CFM_SetRate(DocumentHandle, ref rateS);
        }

        public void GetDailyRate(out double rate)
        {
            TypeDefinitions.TVSRate rateS;

            SetLineNumberToZero();
            MarshalManager.CFM_GetRate(DocumentHandle, out rateS);
            MarshalManager.Rate_Daily(DocumentHandle, ref rateS, out rate);
        }

        /// <summary>
        /// Returns the specified line's event type and event identifier.
        /// </summary>
        /// <param name="lineNumber">The number of the line to get the event type of.</param>
        /// <param name="eventID">The event identifier of the line.</param>
        /// <returns>The event type of the specified line.</returns>
        public TVConstants.TVEventType GetEvent(int lineNumber, out int eventID)
        {
            // Positioning validates lineNumber first, so a line outside 1..NumberOfLines throws
            // before any read.
            SetLineNumber(lineNumber);
            int eventVal;
            MarshalManager.CFM_GetEventEx(DocumentHandle, out eventVal);
            // eventID gets the raw native ID, while the return value is a fixed mapping of it.
            eventID = eventVal;

            TVConstants.TVEventType eventType;
            // Only IDs 1 to 5 and 20 to 25 map to an event type, and any other ID throws with the
            // line and ID. For example, 21 returns LeasePayment with eventID 21.
            switch (eventVal)
            {
                case 1: eventType = TVConstants.TVEventType.Loan; break;
                case 2: eventType = TVConstants.TVEventType.Payment; break;
                case 3: eventType = TVConstants.TVEventType.Deposit; break;
                case 4: eventType = TVConstants.TVEventType.Withdrawal; break;
                case 5: eventType = TVConstants.TVEventType.RateChange; break;
                case 20: eventType = TVConstants.TVEventType.Lease; break;
                case 21: eventType = TVConstants.TVEventType.LeasePayment; break;
                case 22: eventType = TVConstants.TVEventType.Commission; break;
                case 23: eventType = TVConstants.TVEventType.Residual; break;
                case 24: eventType = TVConstants.TVEventType.Invest; break;
                case 25: eventType = TVConstants.TVEventType.Return; break;
                default: throw new Exception(string.Format("Unknown EventID. Line={0}, EventID={1}", lineNumber, eventVal));
            }

            return eventType;
        }

        /// <summary>
        /// Sets the event type and event identifier for the specified line.
        /// </summary>
        /// <param name="lineNumber">The number of the line to set the event type of.</param>
        /// <param name="eventType">The event type of the specified line.</param>
        /// <param name="eventID">The event identifier of the line.</param>
        public void SetEvent(int lineNumber, TVConstants.TVEventType eventType, int eventID)
        {
            // Validation collects a native error code in returnValue instead of throwing at once;
            // zero means every check passed.
            int returnValue = 0;

            // A rate change always uses the RateChange enum value as its ID, whatever eventID the
            // caller passed.
            if (eventType == TVConstants.TVEventType.RateChange)
            {
                eventID = (int)TVConstants.TVEventType.RateChange;
            }

            // Only the five base types RateChange, Loan, Payment, Deposit and Withdrawal can be
            // set here. Lease and investment types fall to TVS_ERR_CE_BAD_TYPE.
            if ((eventType == TVConstants.TVEventType.RateChange) ||
                (eventType == TVConstants.TVEventType.Loan) ||
                (eventType == TVConstants.TVEventType.Payment) ||
                (eventType == TVConstants.TVEventType.Deposit) ||
                (eventType == TVConstants.TVEventType.Withdrawal))
            {
                // An ID of 0 means the type's own numeric value; for example, Payment passed with
                // 0 uses (int)Payment as the ID.
                if (eventID == 0)
                {
                    eventID = (int)eventType;
                }

                string desc;
                TVConstants.TVCustomEventBaseType baseType;
                bool isInAmortSchedule;
                bool isEditable;
                int groupID;

                // Looks up the event definition for eventID to learn its base type.
                MarshalManager.CFM_CustomEvent_Get(DocumentHandle, eventID, out desc, out baseType, out isInAmortSchedule, out isEditable, out groupID);

                // The definition's base type must equal the requested type numerically, so a
                // custom ID whose base is Deposit cannot be set as a Payment.
                if ((int)eventType != (int)baseType)
                {
                    returnValue = (int)Enums.TVError.TVS_ERR_CE_BAD_INDEX;
                }
                else
                {
                    if (NumberOfLines > 1)
                    {
                        if (lineNumber != 1)
                        {
                            int groupID2;
                            MarshalManager.CFM_CustomEvent_Get(DocumentHandle, eventID, out desc, out baseType, out isInAmortSchedule, out isEditable, out groupID2);
                            if (groupID2 != groupID)
                            {
                                returnValue = (int)Enums.TVError.TVS_ERR_CE_BAD_GROUP;
                            }
                        }
                    }
                }
            }
            else
            {
                returnValue = (int)Enums.TVError.TVS_ERR_CE_BAD_TYPE;
            }

            // The cursor moves only after validation passes, so a rejected event leaves the
            // current line unchanged.
            if (returnValue == 0)
            {
                SetLineNumber(lineNumber);
                returnValue = MarshalManager.CFM_SetEventEx(DocumentHandle, eventID);
            }

            // Validation codes and nonzero native results both end here as one exception carrying
            // the line, the final ID and the code.
            if (returnValue != 0)
            {
                throw new Exception(string.Format("SetEvent error. Line={0}, EventID={1}, ReturnValue={2}", lineNumber, eventID, returnValue));
            }
        }

        public int GetStartDate(int lineNumber)
        {
            SetLineNumber(lineNumber);
            TypeDefinitions.TVSDate date;
            MarshalManager.CFM_GetStartDate(DocumentHandle, out date);
            // Dates cross the native boundary as a TVSDate struct whose _d field holds the integer
            // date.
            return date._d;
        }

        public void SetStartDate(int lineNumber, int startDate)
        {
            SetLineNumber(lineNumber);
            // The integer date is wrapped with the TVSDate constructor before the call.
            TypeDefinitions.TVSDate date = new TypeDefinitions.TVSDate(startDate);
            MarshalManager.CFM_SetDate(DocumentHandle, ref date);
        }

        public double GetAmount(int lineNumber)
        {
            SetLineNumber(lineNumber);
            double amount;
            MarshalManager.CFM_GetAmount(DocumentHandle, out amount);
            return amount;
        }

        public void SetAmount(int lineNumber, double amount)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetAmount(DocumentHandle, amount);
        }

        public bool IsAmountUnknown(int lineNumber)
        {
            SetLineNumber(lineNumber);
            // Unlike the other amount calls, this passes lineNumber as well, after the cursor is
            // already on that line.
            return MarshalManager.CFM_IsAmountUnknown(DocumentHandle, lineNumber);
        }

        public void SetAmountUnknown(int lineNumber)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetAmountUnknown(DocumentHandle);
        }

        public double GetUnknownWeight(int lineNumber)
        {
            SetLineNumber(lineNumber);
            double unknownWeight;
            MarshalManager.CFM_GetUnknownWeight(DocumentHandle, out unknownWeight);
            return unknownWeight;
        }

        public void SetUnknownWeight(int lineNumber, double unknownWeight)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetAmountUnknownWeight(DocumentHandle, unknownWeight);
        }

        public int GetNumber(int lineNumber)
        {
            int paymentNumber;
            SetLineNumber(lineNumber);
            MarshalManager.CFM_GetPaymentNumber(DocumentHandle, out paymentNumber);
            return paymentNumber;
        }

        public void SetNumber(int lineNumber, int number)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetPaymentNumber(DocumentHandle, number);
        }

        public bool IsNumberUnknown(int lineNumber)
        {
            SetLineNumber(lineNumber);
            return MarshalManager.CFM_IsNumberUnknown(DocumentHandle, lineNumber);
        }

        public void SetNumberUnknown(int lineNumber)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetNumberUnknown(DocumentHandle);
        }

        public TVConstants.TVEventPeriod GetEventPeriod(int lineNumber)
        {
            SetLineNumber(lineNumber);
            TypeDefinitions.TVSPeriod period;

            MarshalManager.CFM_GetPeriod(DocumentHandle, out period);
            // TVConstants.TVSPeriod_To_TVEventPeriod maps the native period back; SetEventPeriod
            // goes the other way through the period name.
            return TVConstants.TVSPeriod_To_TVEventPeriod(period);
        }

        public void SetEventPeriod(int lineNumber, TVConstants.TVEventPeriod tvEventPeriod)
        {
            SetLineNumber(lineNumber);
            // The TVEventPeriod is cast to int and named by PeriodEnumToString, which lists only
            // TVPeriod values. Each event period must share its number with a listed TVPeriod, or
            // this throws after the cursor has already moved.
            string period = PeriodEnumToString((int)tvEventPeriod);
            Enums.TVSPeriodType periodType;
            int frequency;
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            TypeDefinitions.TVSPeriod tvsPeriod;
            MarshalManager.Period_Create(out tvsPeriod, periodType, frequency);
            MarshalManager.CFM_SetPeriod(DocumentHandle, ref tvsPeriod);
        }

        public void GetPeriodAndRate(int lineNumber, out TVConstants.TVPeriod tvPeriod, out double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumber(lineNumber);
            MarshalManager.CFM_GetRate(DocumentHandle, out rateS);
            MarshalManager.Rate_VP(DocumentHandle, ref rateS, out rate, out periodS);

            MarshalManager.Period_TL(ref periodS, out periodType, out frequency);
            tvPeriod = Conversion.TVSPeriod_To_TVPeriod(periodS);
        }

        public void SetPeriodAndRate(int lineNumber, TVConstants.TVPeriod tvPeriod, double rate)
        {
            TypeDefinitions.TVSRate rateS;
            TypeDefinitions.TVSPeriod periodS;
            Enums.TVSPeriodType periodType;
            int frequency;

            SetLineNumber(lineNumber);
            string period = PeriodEnumToString((int)tvPeriod);
            TVConstants.ConvertPeriodType_StringToEnum(period, out periodType, out frequency);
            MarshalManager.Period_Create(out periodS, periodType, frequency);
            MarshalManager.Rate_Create(out rateS, rate, ref periodS);
            MarshalManager.CFM_SetRate(DocumentHandle, ref rateS);
        }

        /// <summary>
        /// Determines whether the rate is unknown for the specified line.
        /// </summary>
        /// <param name="lineNumber">The number of the line to check.</param>
        /// <returns>true if the interest rate for the specified line is unknown; otherwise, false.</returns>
        public bool IsRateUnknown(int lineNumber)
        {
            // Does not move the cursor; the line goes straight to the native call and is not
            // range-checked here.
            return MarshalManager.CFM_IsRateUnknown(DocumentHandle, lineNumber);
        }

        public void SetRateUnknown(int lineNumber)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetRateUnknown(DocumentHandle);
        }

        public int GetEndDate(int lineNumber)
        {
            SetLineNumber(lineNumber);
            TypeDefinitions.TVSDate date;
            MarshalManager.CFM_GetEndDate(DocumentHandle, out date);
            return date._d;
        }

        public string GetMemo(int lineNumber)
        {
            SetLineNumber(lineNumber);

            string memo;
            MarshalManager.CFM_GetMemo(DocumentHandle, out memo);
            return memo;
        }

        public void SetMemo(int lineNumber, string memo)
        {
            // Truncates to Global.TV_MAX_MemoCharacters before the cursor moves. A null memo
            // throws NullReferenceException at the Length check.
            if (memo.Length > Global.TV_MAX_MemoCharacters)
                memo = memo.Substring(0, Global.TV_MAX_MemoCharacters);
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetMemo(DocumentHandle, ref memo);
        }

        public Enums.TVSpecialSeriesType GetSpecialSeries(int lineNumber)
        {
            SetLineNumber(lineNumber);
            Enums.TVSpecialSeriesType specialSeriesType;
            MarshalManager.CFM_GetSeries(DocumentHandle, out specialSeriesType);
            return specialSeriesType;
        }

        /// <summary>
        /// The int is cast to TVSpecialSeriesType with no range check.
        /// </summary>
        public void SetSpecialSeries(int lineNumber, int specialSeriesType)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetSeries(DocumentHandle, (Enums.TVSpecialSeriesType)specialSeriesType);
        }

        /// <summary>
        /// For MonthlySkip, GetMonthsToSkip and SetMonthsToSkip use data1 as the amount on skipped
        /// months and data3 as the rotated month mask.
        /// </summary>
        public void GetSpecialSeriesData(int lineNumber, out double data1, out double data2, out double data3)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_GetSeriesData(DocumentHandle, out data1, out data2, out data3);
        }

        public void SetSpecialSeriesData(int lineNumber, double data1, double data2, double data3)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_SetSeriesData(DocumentHandle, data1, data2, data3);
        }

        public void SetDateLock(int lineNumber, TVConstants.TVDateLock tvDateLock)
        {
            SetLineNumber(lineNumber);
            // CFM_SetEOM stores the lock on the current line, and any nonzero result throws with
            // the code.
            int retValue = MarshalManager.CFM_SetEOM(DocumentHandle, tvDateLock);
            if (retValue != 0)
                throw new Exception(string.Format("SetDateLock unable to set the Date Lock. Return value={0}", retValue));
        }

        public void SetDateUnlocked(int lineNumber)
        {
            SetLineNumber(lineNumber);
            // Unlocking is stored as DateLock_Actual, the one value IsDateLocked treats as
            // unlocked.
            int retValue = MarshalManager.CFM_SetEOM(DocumentHandle, TVConstants.TVDateLock.DateLock_Actual);
            if (retValue != 0)
                throw new Exception(string.Format("SetDateUnlocked error. Return value={0}", retValue));
        }

        public bool IsDateLocked(int lineNumber, out TVConstants.TVDateLock tvDateLock)
        {
            SetLineNumber(lineNumber);
            MarshalManager.CFM_GetEOM(DocumentHandle, out tvDateLock);
            // Any lock other than DateLock_Actual counts as locked, and the actual value is handed
            // back too.
            return (tvDateLock == TVConstants.TVDateLock.DateLock_Actual) ? false : true;
        }

        /// <summary>
        /// Works on the document without moving the cursor: tvDate is wrapped in a TVSDate, and a
        /// nonzero native error throws.
        /// </summary>
        public void GetBalance(int tvDate, out double principal, out double interest)
        {
            TypeDefinitions.TVSDate d;
            d._d = tvDate;
            int numberError = MarshalManager.CFM_Balance(DocumentHandle, ref d, out principal, out interest);

            if (numberError != 0)
                throw new Exception(string.Format("GetBalance failed. Error={0}", numberError));
        }

        public void GetBalanceDate(double amt, out int tvDate)
        {
            TypeDefinitions.TVSDate d;
            // amt is passed by ref, and tvDate is assigned only after the error check passes.
            int numberError = MarshalManager.CFM_BalanceDate(DocumentHandle, out d, ref amt);

            if (numberError != 0)
                throw new Exception(string.Format("GetBalanceDate failed. Error={0}", numberError));

            tvDate = d._d;
        }

        public void RestoreUnknown()
        {
            // A native failure becomes an exception carrying the error code.
            int retValue = MarshalManager.CFM_RestoreUnknown(DocumentHandle);
            if (retValue != 0) throw new Exception(string.Format("Restore Unknown failed. Error={0}", retValue));
        }

        public void GetMonthsToSkip(
            int lineNumber,
            out double amountOnSkippedMonths,
            out bool isJanuarySkipped,
            out bool isFebruarySkipped,
            out bool isMarchSkipped,
            out bool isAprilSkipped,
            out bool isMaySkipped,
            out bool isJuneSkipped,
            out bool isJulySkipped,
            out bool isAugustSkipped,
            out bool isSeptemberSkipped,
            out bool isOctoberSkipped,
            out bool isNovemberSkipped,
            out bool isDecemberSkipped)
        {
            // Moves the native cursor directly, without the range check of SetLineNumber and
            // without updating CurrentLineNumber. It then sets the line's series to MonthlySkip
            // before reading anything. The later GetSpecialSeriesData call validates lineNumber
            // and updates the cache.
            MarshalManager.CFM_SetLine(DocumentHandle, lineNumber, false);
            MarshalManager.CFM_SetSeries(DocumentHandle, Enums.TVSpecialSeriesType.MonthlySkip);
            TypeDefinitions.TVSDate tvsDate;
            MarshalManager.CFM_GetStartDate(DocumentHandle, out tvsDate);
            // The start month sets how far the stored mask is rotated, so it is read before
            // decoding.
            DateTime startDate = TVDate.ToDateTime(tvsDate._d);

            double d2, d3;
            // Only the first series value, the amount on skipped months, is returned;
            // SkipMaskToFlags decodes the mask separately.
            GetSpecialSeriesData(lineNumber, out amountOnSkippedMonths, out d2, out d3);

            SkipMaskToFlags(startDate, out isJanuarySkipped, out isFebruarySkipped, out isMarchSkipped, out isAprilSkipped, out isMaySkipped, out isJuneSkipped, out isJulySkipped, out isAugustSkipped, out isSeptemberSkipped, out isOctoberSkipped, out isNovemberSkipped, out isDecemberSkipped);
        }

        public void SetMonthsToSkip(
            int lineNumber,
            double amountOnSkippedMonths,
            bool isJanuarySkipped,
            bool isFebruarySkipped,
            bool isMarchSkipped,
            bool isAprilSkipped,
            bool isMaySkipped,
            bool isJuneSkipped,
            bool isJulySkipped,
            bool isAugustSkipped,
            bool isSeptemberSkipped,
            bool isOctoberSkipped,
            bool isNovemberSkipped,
            bool isDecemberSkipped)
        {
            // Same direct positioning and MonthlySkip assignment as GetMonthsToSkip. The mask is
            // aligned to the start month read here, so a later change of start date leaves it
            // aligned to the old month.
            MarshalManager.CFM_SetLine(DocumentHandle, lineNumber, false);
            MarshalManager.CFM_SetSeries(DocumentHandle, Enums.TVSpecialSeriesType.MonthlySkip);
            TypeDefinitions.TVSDate tvsDate;
            MarshalManager.CFM_GetStartDate(DocumentHandle, out tvsDate);
            DateTime startDate = TVDate.ToDateTime(tvsDate._d);

            double d1 = amountOnSkippedMonths;
            double d2 = 12;

            double needsToBeSkipped = SkipFlagsToMask(startDate, isJanuarySkipped, isFebruarySkipped, isMarchSkipped, isAprilSkipped, isMaySkipped, isJuneSkipped, isJulySkipped, isAugustSkipped, isSeptemberSkipped, isOctoberSkipped, isNovemberSkipped, isDecemberSkipped);
            // Stores the amount, a fixed 12 and the rotated mask as the three series values;
            // SetSpecialSeriesData repositions through the validated path.
            SetSpecialSeriesData(lineNumber, d1, d2, needsToBeSkipped);
        }

        /// <summary>
        /// Sets the flag of every month that is not skipped, so the mask marks paid months despite
        /// its name. It then rotates the mask right by the start month minus one within 12 bits and
        /// returns it as a double for the native series data.
        /// </summary>
        private double SkipFlagsToMask(
            DateTime startDate,
            bool isJanuarySkipped,
            bool isFebruarySkipped,
            bool isMarchSkipped,
            bool isAprilSkipped,
            bool isMaySkipped,
            bool isJuneSkipped,
            bool isJulySkipped,
            bool isAugustSkipped,
            bool isSeptemberSkipped,
            bool isOctoberSkipped,
            bool isNovemberSkipped,
            bool isDecemberSkipped)
        {
            var needsToBeSkipped = Enums.SpecialSeriesSkipMonthFlags.None;

            if (isJanuarySkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.January; }
            if (isFebruarySkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.February; }
            if (isMarchSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.March; }
            if (isAprilSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.April; }
            if (isMaySkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.May; }
            if (isJuneSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.June; }
            if (isJulySkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.July; }
            if (isAugustSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.August; }
            if (isSeptemberSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.September; }
            if (isOctoberSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.October; }
            if (isNovemberSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.November; }
            if (isDecemberSkipped == false) { needsToBeSkipped |= Enums.SpecialSeriesSkipMonthFlags.December; }

            // For a start date in April the shift is 3.
            needsToBeSkipped = (Enums.SpecialSeriesSkipMonthFlags)ShiftRight((uint)needsToBeSkipped, startDate.Month - 1, 12);

            return (double)needsToBeSkipped;
        }

        /// <summary>
        /// Inverse of SkipFlagsToMask: rotates the stored mask left by the start month minus one
        /// and reports a month as skipped when its flag is clear.
        /// </summary>
        private void SkipMaskToFlags(
            DateTime startDate,
            out bool isJanuarySkipped,
            out bool isFebruarySkipped,
            out bool isMarchSkipped,
            out bool isAprilSkipped,
            out bool isMaySkipped,
            out bool isJuneSkipped,
            out bool isJulySkipped,
            out bool isAugustSkipped,
            out bool isSeptemberSkipped,
            out bool isOctoberSkipped,
            out bool isNovemberSkipped,
            out bool isDecemberSkipped)
        {
            double d1, d2, needsToBeSkipped;
            // Reads series data from whatever line the cursor is on, so the caller positions it
            // first.
            MarshalManager.CFM_GetSeriesData(DocumentHandle, out d1, out d2, out needsToBeSkipped);
            needsToBeSkipped = ShiftLeft((uint)needsToBeSkipped, startDate.Month - 1, 12);
            var needsToBeSkippedFlags = (Enums.SpecialSeriesSkipMonthFlags)needsToBeSkipped;
            isJanuarySkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.January);
            isFebruarySkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.February);
            isMarchSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.March);
            isAprilSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.April);
            isMaySkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.May);
            isJuneSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.June);
            isJulySkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.July);
            isAugustSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.August);
            isSeptemberSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.September);
            isOctoberSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.October);
            isNovemberSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.November);
            isDecemberSkipped = !Convert.ToBoolean(needsToBeSkippedFlags & Enums.SpecialSeriesSkipMonthFlags.December);
        }

        /// <summary>
        /// Rotates within bitmasksize bits by joining a right shift by z_shift with a left shift by
        /// bitmasksize minus z_shift, then keeps the low 16 bits. With shift 3 and size 12, 0x001
        /// becomes 0x200.
        /// </summary>
        private static uint ShiftRight(uint z_value, int z_shift, int bitmasksize)
        {
            return (z_value >> z_shift | z_value << (bitmasksize - z_shift)) & 0x0000ffff;
        }

        /// <summary>
        /// Counterpart rotation to the left; with shift 3 and size 12, 0x001 becomes 0x008.
        /// </summary>
        private static uint ShiftLeft(uint z_value, int z_shift, int bitmasksize)
        {
            return (z_value << z_shift | z_value >> (bitmasksize - z_shift)) & 0x0000ffff;
        }

        /// <summary>
        /// Pure date arithmetic with no native call. It counts the days from dt to the end of its
        /// month, including dt itself, and gives 0 on the first of a month. For 15 April that is 30
        /// - 15 + 1 = 16.
        /// </summary>
        public int GetPrepaidInterestDays(DateTime dt)
        {
            int prepaidInterestDays;

            if (dt.Day == 1)
            {
                prepaidInterestDays = 0;
            }
            else
            {
                prepaidInterestDays = DateTime.DaysInMonth(dt.Year, dt.Month) - dt.Day + 1;
            }
            
            return prepaidInterestDays;
        }

        /// <summary>
        /// Gets the points and fees for the detail of Line 1 from the selected document.
        /// </summary>
        /// <param name="pts">A double of points.</param>
        /// <param name="other">A double of other fees.</param>
        /// <param name="ppi_days">An int of prepaid interest days.</param>
        public void GetPointsAndFees(out double pts, out double other, out int ppi_days)
        {
            // SetLineNumber(1) throws if the matrix has no event lines.
            SetLineNumber(1);
            MarshalManager.CFM_GetLoanDetail(DocumentHandle, out pts, out other, out ppi_days);
        }

        /// <summary>
        /// Sets the points and fees for the detail of Line 1 for the selected document.
        /// </summary>
        /// <param name="pts">A double of points.</param>
        /// <param name="other">A double of other fees.</param>
        /// <param name="ppi_days">An int of prepaid interest days.</param>
        public void SetPointsAndFees(double pts, double other, int ppi_days)
        {
            SetLineNumber(1);
            MarshalManager.CFM_SetLoanDetail(DocumentHandle, pts, other, ppi_days);
        }

        /// <summary>
        /// Names each TVPeriod in the form ConvertPeriodType_StringToEnum parses. Every setter here
        /// that takes a period goes through it, and any unlisted value throws.
        /// </summary>
        private string PeriodEnumToString(int periodNameEnum)
        {
            switch (periodNameEnum)
            {
                case (int)TVConstants.TVPeriod.None: return "None";
                case (int)TVConstants.TVPeriod.Continuous: return "Continuous";
                case (int)TVConstants.TVPeriod.ExactDays: return "ExactDays";
                case (int)TVConstants.TVPeriod.Daily: return "Daily";
                case (int)TVConstants.TVPeriod.Weekly: return "Weekly";
                case (int)TVConstants.TVPeriod.Biweekly: return "Biweekly";
                case (int)TVConstants.TVPeriod.HalfMonth: return "HalfMonth";
                case (int)TVConstants.TVPeriod.Monthly: return "Monthly";
                case (int)TVConstants.TVPeriod.TwoMonth: return "TwoMonth";
                case (int)TVConstants.TVPeriod.Quarterly: return "Quarterly";
                case (int)TVConstants.TVPeriod.FourMonth: return "FourMonth";
                case (int)TVConstants.TVPeriod.FourWeek: return "FourWeek";
                case (int)TVConstants.TVPeriod.Semiannual: return "Semiannual";
                case (int)TVConstants.TVPeriod.Annual: return "Annual";
                default: throw new Exception(string.Format("PeriodEnumToString failed. value=" + periodNameEnum)); ;
            }
        }

        /// <summary>
        /// Reverse lookup from name to TVPeriod number; matching is case-sensitive, and a name
        /// outside the list throws.
        /// </summary>
        private int PeriodStringToEnum(string periodNameString)
        {
            switch (periodNameString)
            {
                case "None": return (int)TVConstants.TVPeriod.None;
                case "Continuous": return (int)TVConstants.TVPeriod.Continuous;
                case "ExactDays": return (int)TVConstants.TVPeriod.ExactDays;
                case "Daily": return (int)TVConstants.TVPeriod.Daily;
                case "Weekly": return (int)TVConstants.TVPeriod.Weekly;
                case "Biweekly": return (int)TVConstants.TVPeriod.Biweekly;
                case "HalfMonth": return (int)TVConstants.TVPeriod.HalfMonth;
                case "Monthly": return (int)TVConstants.TVPeriod.Monthly;
                case "TwoMonth": return (int)TVConstants.TVPeriod.TwoMonth;
                case "Quarterly": return (int)TVConstants.TVPeriod.Quarterly;
                case "FourMonth": return (int)TVConstants.TVPeriod.FourMonth;
                case "FourWeek": return (int)TVConstants.TVPeriod.FourWeek;
                case "Semiannual": return (int)TVConstants.TVPeriod.Semiannual;
                case "Annual": return (int)TVConstants.TVPeriod.Annual;
                default: throw new Exception(string.Format("PeriodStringToEnum failed. value=" + periodNameString));
            }
        }
    }
}
