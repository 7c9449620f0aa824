/*
 * Static helpers that translate between the native engine's date, rate and period types and .NET
 * values, and shape numbers for display. Date and period conversions hand the native structure to
 * MarshalManager to split it into parts, then build a DateTime or map the parts onto a TVConstants
 * enum. GetPercentValue scales a decimal rate to percent, rounds it within the significant-digit
 * limit and then passes it through TruncateDouble, so both methods share the digit limits in
 * Global. GetCurrencyValue returns its input unchanged.
 */
using System;
using System.Globalization;

namespace TValue6Engine2
{
    public class Conversion
    {
        #region (static) Date Conversion
        /// <summary>
        /// The native side splits the date into month, day and year. The DateTime constructor
        /// throws ArgumentOutOfRangeException if those parts do not form a valid date.
        /// </summary>
        public static DateTime TVSDate_To_DateTime(TypeDefinitions.TVSDate dt)
        {
            int month, day, year;

            MarshalManager.Date_MDY(ref dt, out month, out day, out year);

            return new DateTime(year, month, day);
        }

        /// <summary>
        /// Builds the native date from the month, day and year parts; the time of day is dropped.
        /// </summary>
        public static TypeDefinitions.TVSDate DateTime_To_TVSDate(DateTime date)
        {
            TypeDefinitions.TVSDate tvsDate;

            MarshalManager.Date_Create(out tvsDate, date.Month, date.Day, date.Year);

            return tvsDate;
        }
        #endregion

        #region (static) Numerical Conversion
        public static double TruncateDouble(double value, int numDigits)
        {
            #region parameters

            // value - the double to be truncated
            // numDigits - the double will be truncated to at most numDigits digits after the decimal place.
            //      However, the number of digits is limited to 14 significant digits. For exmaple, if value is 12 
            //      digits to the left and numDigits is 6, the double will be truncated to at most 2 digits after
            //      the decimal place to get to the limit of 14 significant digits.
            //
            // truncatedValue - the truncated value of the double. This value will always be a double, even 
            //      if numDigits = 0.
            #endregion

            string[] split = value.ToString(CultureInfo.InvariantCulture).Split(new Char[] { '.' });

            // Counts the characters before the decimal point, including a minus sign, so -123.45
            // uses 4 of the significant-digit budget. A value whose string has no '.' counts its
            // whole string.
            int maxDigits = Global.SIGNIFICANT_DIGITS - split[0].Length;

            // A large integer part can push maxDigits to zero or below, and numDigits follows it
            // down.
            if (numDigits > maxDigits) //maxDigits can be <0
            {
                numDigits = maxDigits;
            }

            double truncatedValue = 0.0;

            // Values at or above the UNKNOWN marker are returned untouched, so the marker survives
            // truncation.
            if (value >= TVConstants.UNKNOWN)
            {
                return value;
            }

            // Zero digits rounds half away from zero instead of truncating, so 2.5 gives 3 and
            // -2.5 gives -3.
            if (numDigits == 0)
            {
                return Math.Truncate(Math.Round(value, MidpointRounding.AwayFromZero));
            }

            // A negative numDigits truncates to the left of the point. With -2, pow is 0.01, so
            // 1234 becomes 12.34, then 12, then 1200. Digit counts outside -4..15 return 0.0.
            if (numDigits >= -4 && numDigits <= 15)
            {
                double pow = Math.Pow(10.0, numDigits);
                // The tiny factor lifts products that land just under a whole number. For example,
                // 0.29 * 100 gives 28.999999999999996 in double, which would truncate to 28 and
                // not 29.
                truncatedValue = Math.Truncate(value * pow * 1.000000000000001) / pow;
            }
            else
            {
                truncatedValue = 0.0;
            }

            return truncatedValue;
        }

        /// <summary>
        /// Multiplies by 100, rounds to at most MAX_PERCENT_DIGITS_AFTER_DECIMAL places, then
        /// truncates to the same count. The truncation strips binary residue that rounding can
        /// leave, so a rate of 0.0525 reads back as 5.25.
        /// </summary>
        public static double GetPercentValue(double value)
        {
            value *= 100;

            // If the value has too many significant digits, round it
            int maxDigit = Global.MAX_PERCENT_DIGITS_AFTER_DECIMAL;
            string[] split = value.ToString(CultureInfo.InvariantCulture).Split(new Char[] { '.' });
            // Measured on the already-scaled percent, so the integer digits of the percent count
            // against SIGNIFICANT_DIGITS.
            int maxDigits = Global.SIGNIFICANT_DIGITS - split[0].Length;
            if (maxDigit > maxDigits)
                maxDigit = maxDigits;

            // When the integer part alone uses up the significant-digit budget, rounding to
            // decimal places is impossible. SignificantFigures reduces the value to
            // SIGNIFICANT_DIGITS figures instead.
            if (maxDigit >= 0)
                value = Math.Round(value, maxDigit, MidpointRounding.AwayFromZero);
            else
            {
                SignificantFigures sigValue = new SignificantFigures(value);
                sigValue.SetNumberSignificantFigures(Global.SIGNIFICANT_DIGITS);
                sigValue.UseScientificNotation = false;

                value = sigValue.ToDouble();
            }

            // truncate the value here
            value = TruncateDouble(value, Global.MAX_PERCENT_DIGITS_AFTER_DECIMAL);

            return value;
        }
        #endregion

        #region (static) TValue Time Period Conversion
        /// <summary>
        /// Period_TL splits the native period into a type and a length, and the pair selects the
        /// enum value. Daily lengths 0, 1, 7, 14 and 28 give Continuous, Daily, Weekly, Biweekly
        /// and FourWeek. Monthly lengths 0, 1, 2, 3, 4, 6 and 12 give HalfMonth through Annual. Any
        /// other length keeps the initial Annual, as does an unlisted type.
        /// </summary>
        public static TVConstants.TVPeriod TVSPeriod_To_TVPeriod(TypeDefinitions.TVSPeriod p)
        {
            TVConstants.TVPeriod result = TVConstants.TVPeriod.Annual;

            MarshalManager.Period_TL(ref p, out Enums.TVSPeriodType type, out int length);

            switch (type)
            {
                case Enums.TVSPeriodType.PERIOD_TYPE_DAILY:
                    {
                        switch (length)
                        {
                            case 0:
                                {
                                    result = TVConstants.TVPeriod.Continuous;
                                    break;
                                }
                            case 1:
                                {
                                    result = TVConstants.TVPeriod.Daily;
                                    break;
                                }
                            case 7:
                                {
                                    result = TVConstants.TVPeriod.Weekly;
                                    break;
                                }
                            case 14:
                                {
                                    result = TVConstants.TVPeriod.Biweekly;
                                    break;
                                }
                            case 28:
                                {
                                    result = TVConstants.TVPeriod.FourWeek;
                                    break;
                                }
                        }
                        break;
                    }
                case Enums.TVSPeriodType.PERIOD_TYPE_EXACT:
                    {
                        result = TVConstants.TVPeriod.ExactDays;
                        break;
                    }
                case Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY:
                    {
                        //The length of the 'p' period type.
                        switch (length)
                        {
                            // A monthly length of 0 stands for the half-month period, as mapped
                            // here.
                            case 0:
                                {
                                    result = TVConstants.TVPeriod.HalfMonth;
                                    break;
                                }
                            case 1:
                                {
                                    result = TVConstants.TVPeriod.Monthly;
                                    break;
                                }
                            case 2:
                                {
                                    result = TVConstants.TVPeriod.TwoMonth;
                                    break;
                                }
                            case 3:
                                {
                                    result = TVConstants.TVPeriod.Quarterly;
                                    break;
                                }
                            case 4:
                                {
                                    result = TVConstants.TVPeriod.FourMonth;
                                    break;
                                }
                            case 6:
                                {
                                    result = TVConstants.TVPeriod.Semiannual;
                                    break;
                                }
                            case 12:
                                {
                                    result = TVConstants.TVPeriod.Annual;
                                    break;
                                }
                        }
                        break;
                    }
                // Only this type yields TVPeriod.None; every unmatched case ends as Annual.
                case Enums.TVSPeriodType.PERIOD_TYPE_NONE:
                    {
                        result = TVConstants.TVPeriod.None;
                        break;
                    }
                default:
                    {
                        result = TVConstants.TVPeriod.Annual;
                        break;
                    }
            }
            return result;
        }

        /// <summary>
        /// Maps native periods onto the narrower event-period set, which has no Continuous, Daily
        /// or ExactDays members. Daily lengths 0 and 1, exact-day periods and unlisted lengths
        /// therefore all come back as Annual.
        /// </summary>
        public static TVConstants.TVEventPeriod TVSPeriod_To_TVEventPeriod(TypeDefinitions.TVSPeriod p)
        {
            TVConstants.TVEventPeriod result = TVConstants.TVEventPeriod.Annual;
            MarshalManager.Period_TL(ref p, out Enums.TVSPeriodType type, out int length);

            switch (type)
            {
                case Enums.TVSPeriodType.PERIOD_TYPE_DAILY:
                    {
                        switch (length)
                        {
                            case 7:
                                {
                                    result = TVConstants.TVEventPeriod.Weekly;
                                }
                                break;
                            case 14:
                                {
                                    result = TVConstants.TVEventPeriod.Biweekly;
                                }
                                break;
                            case 28:
                                {
                                    result = TVConstants.TVEventPeriod.FourWeek;
                                }
                                break;
                        }
                    }
                    break;
                case Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY:
                    {
                        switch (length)
                        {
                            case 0:
                                {
                                    result = TVConstants.TVEventPeriod.HalfMonth;
                                }
                                break;
                            case 1:
                                {
                                    result = TVConstants.TVEventPeriod.Monthly;
                                }
                                break;
                            case 2:
                                {
                                    result = TVConstants.TVEventPeriod.TwoMonth;
                                }
                                break;
                            case 3:
                                {
                                    result = TVConstants.TVEventPeriod.Quarterly;
                                }
                                break;
                            case 4:
                                {
                                    result = TVConstants.TVEventPeriod.FourMonth;
                                }
                                break;
                            case 6:
                                {
                                    result = TVConstants.TVEventPeriod.Semiannual;
                                }
                                break;
                            case 12:
                                {
                                    result = TVConstants.TVEventPeriod.Annual;
                                }
                                break;
                        }
                    }
                    break;
                // No event-period value is assigned here, so a PERIOD_TYPE_NONE period returns the
                // initial Annual.
                case Enums.TVSPeriodType.PERIOD_TYPE_NONE:
                    break;
                default:
                    {
                        result = TVConstants.TVEventPeriod.Annual;
                    }
                    break;
            }

            return result;
        }
        #endregion

        #region (static) Currency Conversion
        /// <summary>
        /// Returns the amount exactly as passed in, so the amortization amounts keep full double
        /// precision.
        /// </summary>
        internal static double GetCurrencyValue(double value, bool isWholeDollarOnly)
        {
            return value;
        }
        #endregion
    }
}
