/*
 * Holds the engine's shared constants and the enums for loan settings. Most of these enums have a
 * static Support class that converts between a value and its display string. EnumToString reads
 * the member's DescriptionAttribute by reflection. StringToEnum switches over string constants
 * that repeat those descriptions, so the two must stay equal for a string to survive a round trip.
 * Period names take two steps: ConvertPeriodType_StringToEnum turns a name into a TVSPeriodType
 * and a count, and TVSPeriod_To_TVEventPeriod maps such a pair to the narrower TVEventPeriod.
 * Several enums share numbering, such as TVEventPeriod with TVPeriod and TVCustomEventBaseType
 * with TVEventType, so integer casts between those pairs keep their meaning.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

namespace TValue6Engine2 {
	//The C# way of doing enums is strange.  I liked the way it is done in Java better, it is not confusing.
	//This class is a C# way a Java class with constants.  Yuk!
	public class TVConstants {

        /// <summary>
        /// Upper bound of 4000 lines per loan; internal, so only code inside this assembly can read
        /// it.
        /// </summary>
        internal const int MAX_NUMBER_LINES    = 4000;  /*I assume at most this many lines in a loan.*/
		/// <summary>
		/// A double carries roughly 15 to 17 significant decimal digits, so 14 leaves a small
		/// margin below what the type can hold.
		/// </summary>
		internal const int SIGNIFICANT_DIGITS  = 14;    /*In TV5: SIGNIFICNAT_DIGITS, TValue uses double precision. This is number of significant
                                                          digits below which algorithms may fail compared to real numbers.*/
		internal const double UNKNOWN          = 1.0E100;
        internal const int TYPE_JSON           = 20;      /*Must match the value in CGIFunctions.h*/
        internal const int TYPE_JSON_MAX       = 100000;  //used only for comparrison purpose
        internal const int MAX_MESSAGE         = 8000;
        /// <summary>
        /// Declared public static and not const or readonly. Any caller may assign it, and there is
        /// one copy for the whole process, so a new value applies to every later reader.
        /// </summary>
        public static int nMax_Percent_Digits_After_Decimal = 9; //This value is kept in TValue6Engine2.  A C# application can pass in its value to be
                                                                 // used for Print2PDF.  This MUST match the value used by a JS app, otherwise, the statement_issue_date in print2pdf
                                                                 // may get changed by 1 day.

        private static List<ConvertEventType> EventTypeList = null;  //This is a convenience variable for conversion

        //This is a convenience function for conversion from string to enum
        internal TVCustomEventBaseType ConvertEventType_StringToEnum(string eventName) {
            // Scans the shared static list in order, comparing names with string ==, which is
            // exact and case-sensitive. The first entry whose name matches wins, so later entries
            // with the same name are never reached.
            int nSize = EventTypeList.Count;
            for (int i = 0; i < nSize; i++) {
                if (EventTypeList[i].EventTypeName == eventName) {
                    return EventTypeList[i].EventBaseType;
                }
            }

            // Reached when no entry matches, including a null eventName unless some entry has a
            // null name. The exception message carries the requested name.
            throw(new System.Exception("ConvertToEventType failed. Unknown Event Name of " + eventName));
        }

        //This is a convenience function for conversion from enum to string
        internal string ConvertEventType_EnumToString(TVCustomEventBaseType eventBaseType) {
            // Reverse lookup over the same list, matching on the enum value. If two names were
            // registered for one base type, the earlier entry's name is always the one returned.
            int nSize = EventTypeList.Count;
            for (int i = 0; i < nSize; i++) {
                if (EventTypeList[i].EventBaseType == eventBaseType) {
                    return EventTypeList[i].EventTypeName;
                }
            }

            // An unmatched base type ends here, with the value's ToString text in the message.
            throw(new System.Exception("ConvertFromEventType failed. Unknown eventBaseType of " + eventBaseType.ToString()));
        }

        //Convert strings like "Weekly", "HalfMonth", etc, into Enums.TVSPeriodType and pcount
        internal void ConvertPeriodType_StringToEnum(string periodName, out Enums.TVSPeriodType periodType, out int pcount) {

            // The table is rebuilt on every call. Each row pairs the display text from TVPeriod's
            // Description with a TVSPeriodType and a count. For daily types the count is days per
            // period (Weekly 7, Biweekly 14, FourWeek 28). For monthly types it is months per
            // period (Quarterly 3, Semiannual 6, Annual 12), and HalfMonth uses 0.
            List<ConvertPeriod> periodTypeList = new List<ConvertPeriod>();
            // Continuous and Daily both map to PERIOD_TYPE_DAILY and differ only by count, 0
            // against 1, so the count is what tells them apart.
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Continuous ),     Enums.TVSPeriodType.PERIOD_TYPE_DAILY,   0));            
            // Exact Days yields PERIOD_TYPE_EXACT with count 0, the same pair that a null
            // periodName gets below.
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.ExactDays ),      Enums.TVSPeriodType.PERIOD_TYPE_EXACT,   0));
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Daily ),          Enums.TVSPeriodType.PERIOD_TYPE_DAILY,   1));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Weekly ),         Enums.TVSPeriodType.PERIOD_TYPE_DAILY,   7));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Biweekly ),       Enums.TVSPeriodType.PERIOD_TYPE_DAILY,   14));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.HalfMonth ),      Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 0));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Monthly ),        Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 1));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.TwoMonth ),       Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 2));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Quarterly ),      Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 3));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.FourMonth ),      Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 4));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.FourWeek ),       Enums.TVSPeriodType.PERIOD_TYPE_DAILY,   28));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Semiannual ),     Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 6));            
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.Annual ),         Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY, 12));            
            // None maps to PERIOD_TYPE_NONE with count 1.
            periodTypeList.Add(new ConvertPeriod ( TVPeriodSupport.EnumToString ( TVPeriod.None ),           Enums.TVSPeriodType.PERIOD_TYPE_NONE,    1));            

			//TV5 and TV6.1 PeriodName's exceptions: 
			if(periodName == "FourWeek") { periodName = "4-Week"; }
			// These lines rewrite member-style names into the display strings the table holds. For
			// example, "FourMonth" becomes "4-Month" and then matches the FourMonth row, giving
			// MONTHLY with count 4. Names already spelled like the display text, such as "Weekly"
			// or "Half-month", pass through unchanged.
			if(periodName == "FourMonth") { periodName = "4-Month"; }
			if(periodName == "HalfMonth") { periodName = "Half-month"; }
			if(periodName == "TwoMonth") { periodName = "2-Month"; }
			if(periodName == "ExactDays") { periodName = "Exact Days"; }
			// The null test comes after the alias checks. That order is harmless because ==
			// against a null string is simply false. A null name yields PERIOD_TYPE_EXACT with
			// count 0.
			if (periodName == null) {
				periodType = Enums.TVSPeriodType.PERIOD_TYPE_EXACT;
                pcount = 0;
				return;
			}

            // Matching is on the exact display text, so "weekly" or "Half Month" finds no row and
            // falls through to the exception.
            int nSize = periodTypeList.Count;
            for (int i = 0; i < nSize; i++) {

                // Stops at the first matching row. The display texts in the table are all
                // distinct, so the order of rows does not change which row is found.
                if (periodTypeList[i].PeriodName == periodName) {
                    periodType = periodTypeList[i].PeriodType;
                    pcount = periodTypeList[i].PCount;
                    return;
                }
            }

            // Neither out parameter has been assigned at this point, which C# accepts only because
            // the method ends by throwing.
            throw(new Exception("ConvertPeriodType_StringToEnum failed. Unknown Period Name of " + periodName));
        }

        internal TVEventPeriod TVSPeriod_To_TVEventPeriod(TypeDefinitions.TVSPeriod p) {
            // Monthly is the fallback. It stays for any count not listed in the inner switches,
            // for PERIOD_TYPE_NONE, and for any type the outer switch does not handle.
            TVEventPeriod eventPeriod = TVEventPeriod.Monthly;

            int period;
            Enums.TVSPeriodType periodType;
			// Splits p into a TVSPeriodType and a count, the same kind of pair that
			// ConvertPeriodType_StringToEnum produces from a name.
			MarshalManager.Period_TL(ref p, out periodType, out period);

            switch(periodType) {
                case Enums.TVSPeriodType.PERIOD_TYPE_DAILY:
                    // Daily counts 0 (Continuous) and 1 (Daily) both become Monthly, because
                    // TVEventPeriod has no daily member. Counts 7, 14 and 28 become Weekly,
                    // Biweekly and FourWeek. For example, "Weekly" gives DAILY with count 7 in
                    // ConvertPeriodType_StringToEnum and returns here as TVEventPeriod.Weekly.
                    switch (period) {
                        case 0:    eventPeriod = TVEventPeriod.Monthly;   break;   
						case 1:    eventPeriod = TVEventPeriod.Monthly;   break;
                        case 7:    eventPeriod = TVEventPeriod.Weekly;    break;
                        case 14:   eventPeriod = TVEventPeriod.Biweekly;  break;
                        case 28:   eventPeriod = TVEventPeriod.FourWeek;  break;
                    }
                    break;
                // Exact Days has no TVEventPeriod counterpart, so it becomes Monthly.
                case Enums.TVSPeriodType.PERIOD_TYPE_EXACT: eventPeriod = TVEventPeriod.Monthly; break;
                // PERIOD_TYPE_NONE leaves the Monthly default in place.
                case Enums.TVSPeriodType.PERIOD_TYPE_NONE: break;
                case Enums.TVSPeriodType.PERIOD_TYPE_MONTHLY:
                    // Monthly counts follow the table in ConvertPeriodType_StringToEnum: 0 is
                    // HalfMonth, and 1, 2, 3, 4, 6 and 12 give Monthly through Annual. A count
                    // such as 5 matches nothing and keeps Monthly.
                    switch (period) {
                        case 0:    eventPeriod = TVEventPeriod.HalfMonth; break;
                        case 1:    eventPeriod = TVEventPeriod.Monthly; break;
                        case 2:    eventPeriod = TVEventPeriod.TwoMonth; break;
                        case 3:    eventPeriod = TVEventPeriod.Quarterly; break;
                        case 4:    eventPeriod = TVEventPeriod.FourMonth; break;
                        case 6:    eventPeriod = TVEventPeriod.Semiannual; break;
                        case 12:   eventPeriod = TVEventPeriod.Annual; break;
                    }
                    break;
			}

            return eventPeriod;
        }
        
        /// <summary>
        /// Pairs TVComputeMethod with its display strings. The constants repeat the Description
        /// texts on the enum, and StringToEnum switches on them, so changing one without the other
        /// breaks the round trip from enum to string and back.
        /// </summary>
        public static class TVComputeMethodSupport {
			public const string ComputeMethod_Normal     = "Normal";
			public const string ComputeMethod_RuleOf78   = "Rule of 78";
			public const string ComputeMethod_USRule     = "U.S. Rule";
			public const string ComputeMethod_Canadian   = "Canadian";

			public static TVComputeMethod GetDefaultEnum() { return TVComputeMethod.Normal; }
			/// <summary>
			/// Enum.GetValues returns every member sorted by unsigned value, here Normal through
			/// Canadian. Its result is an array of the enum type, which is why the cast to
			/// TVComputeMethod[] succeeds.
			/// </summary>
			public static TVComputeMethod[] GetAllEnums() { return (TVComputeMethod[])Enum.GetValues(typeof(TVComputeMethod)); }
			/// <summary>
			/// value.ToString() gives the member name, GetMember finds that field, and its first
			/// custom attribute is cast to DescriptionAttribute. For example, Rule78 gives "Rule of
			/// 78". A value with no named member, such as (TVComputeMethod)9, gives the name "9",
			/// an empty member array, and an IndexOutOfRangeException.
			/// </summary>
			public static string EnumToString(TVComputeMethod value) { return ((DescriptionAttribute)typeof(TVComputeMethod).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			/// <summary>
			/// Needs the exact display text; a null or unlisted string reaches the throw after the
			/// switch.
			/// </summary>
			public static TVComputeMethod StringToEnum(string value) {
				switch(value) {
					case ComputeMethod_Normal:   return TVComputeMethod.Normal;
					case ComputeMethod_RuleOf78: return TVComputeMethod.Rule78;
					case ComputeMethod_USRule:   return TVComputeMethod.USRule;
					case ComputeMethod_Canadian: return TVComputeMethod.Canadian;
				}
				throw new Exception(string.Format("TVComputeMethodSupport, StringToEnum failed. value={0}",value));
			}
		}

		/// <summary>
		/// Enum.Parse on the display text would fail for Rule78 and USRule, because their
		/// Descriptions differ from their member names. Conversion from text therefore goes through
		/// TVComputeMethodSupport.
		/// </summary>
		public enum TVComputeMethod {
            [Description("Normal")]     Normal   = 0,
            [Description("Rule of 78")] Rule78   = 1,
        	[Description("U.S. Rule")]  USRule   = 2,
            [Description("Canadian")]   Canadian = 3,
		}

		/// <summary>
		/// Same pattern for year length, defaulting to Y365. The text "Actual" maps to
		/// ActualOverActual.
		/// </summary>
		public static class TVYearLengthSupport {
			public const string YearLength_365        = "365 days";
			public const string YearLength_364        = "364 days";
			public const string YearLength_360        = "360 days";
			public const string YearLength_ActualOverActual = "Actual";

			public static TVYearLength GetDefaultEnum() { return TVYearLength.Y365; }
			public static TVYearLength[] GetAllEnums() { return (TVYearLength[])Enum.GetValues(typeof(TVYearLength)); }
			public static string EnumToString(TVYearLength value) { return ((DescriptionAttribute)typeof(TVYearLength).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }
		
			public static TVYearLength StringToEnum(string value) {
				switch(value) {
					case YearLength_365:        return TVYearLength.Y365;
					case YearLength_364:        return TVYearLength.Y364;
					case YearLength_360:        return TVYearLength.Y360;
					case YearLength_ActualOverActual: return TVYearLength.ActualOverActual;
				}
				throw new Exception(string.Format("TVYearLengthSupport, StringToEnum failed. value={0}",value));
			}
		}

		//NOTE: also been used for function Form3_LoanInf_OddDayInterest and Form3_LoanInf_YearLegth in TVTranslatedFunctions.Multiple.cs
		public enum TVYearLength { //One year length
            /// <summary>
            /// The first three values equal their day counts, so (int)TVYearLength.Y360 is 360.
            /// ActualOverActual holds 366 while its display text is "Actual".
            /// </summary>
            [Description("365 days")]        Y365               = 365,
            [Description("364 days")]        Y364               = 364,
            [Description("360 days")]        Y360               = 360,
			[Description("Actual")]          ActualOverActual   = 366, //TV has a function that takes 365 or 366, only 365 supported.  366 is not supported.
		}

		/// <summary>
		/// Only two date-counting modes exist. The text "30E3/360" maps to the member
		/// ThirtyOver360.
		/// </summary>
		public static class TVDateCountingSupport {
			public const string DateCounting_Normal        = "Normal";
			public const string DateCounting_30E3_360      = "30E3/360";

			public static TVDateCounting GetDefaultEnum() { return TVDateCounting.Normal; }
			public static TVDateCounting[] GetAllEnums() { return (TVDateCounting[])Enum.GetValues(typeof(TVDateCounting)); }
			public static string EnumToString(TVDateCounting value) { return ((DescriptionAttribute)typeof(TVDateCounting).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVDateCounting StringToEnum(string value) {
				switch(value) {
					case DateCounting_Normal:        return TVDateCounting.Normal;
					case DateCounting_30E3_360:      return TVDateCounting.ThirtyOver360;
				}
				throw new Exception(string.Format("TVDateCountingSupport, StringToEnum failed. value={0}",value));
			}
		}

		public enum TVDateCounting { 
            [Description("Normal")]        Normal        = 0,
            [Description("30E3/360")]      ThirtyOver360 = 1,
		}

		/// <summary>
		/// StringToEnum matches only "Semiannual" and "Annual". These are the same texts as
		/// TVPeriodSupport's Period_Semiannual and Period_Annual, so which enum a string becomes
		/// depends on which Support class parses it.
		/// </summary>
		public static class TVCanadianBasisSupport {
			public const string CanadianBasis_Semiannual   = "Semiannual";
			public const string CanadianBasis_Annual       = "Annual";
			public const string CanadianBasis_None         = "None";

			public static TVCanadianBasis GetDefaultEnum() { return TVCanadianBasis.SemiannualBasis; }
			public static TVCanadianBasis[] GetAllEnums() { return (TVCanadianBasis[])Enum.GetValues(typeof(TVCanadianBasis)); }
			public static string EnumToString(TVCanadianBasis value) { return ((DescriptionAttribute)typeof(TVCanadianBasis).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVCanadianBasis StringToEnum(string value) {
				switch(value) {
					case CanadianBasis_Semiannual: return TVCanadianBasis.SemiannualBasis;
					case CanadianBasis_Annual: return TVCanadianBasis.AnnualBasis;
				}
				throw new Exception(string.Format("TVCanadianBasisSupport, StringToEnum failed. value={0}",value));
			}
		}

		public enum TVCanadianBasis { 
            [Description("Semiannual")] SemiannualBasis = 0,
            [Description("Annual")]     AnnualBasis     = 1,
		}

		/// <summary>
		/// Same pattern for odd-day handling under the Canadian method, defaulting to
		/// straight-line.
		/// </summary>
		public static class TVCanadianOddDaysSupport {
			public const string CanadianOddDays_StraightLine   = "Straight-line";
			public const string CanadianOddDays_Compounded     = "Compounded";

			public static TVCanadianOddDays GetDefaultEnum() { return TVCanadianOddDays.OddDaysStraightLine; }
			public static TVCanadianOddDays[] GetAllEnums() { return (TVCanadianOddDays[])Enum.GetValues(typeof(TVCanadianOddDays)); }
			public static string EnumToString(TVCanadianOddDays value) { return ((DescriptionAttribute)typeof(TVCanadianOddDays).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVCanadianOddDays StringToEnum(string value) {
				switch(value) {
					case CanadianOddDays_StraightLine: return TVCanadianOddDays.OddDaysStraightLine;
					case CanadianOddDays_Compounded:   return TVCanadianOddDays.OddDaysCompounded;
				}
				throw new Exception(string.Format("TVCanadianOddDaysSupport, StringToEnum failed. value={0}",value));
			}
		}

		public enum TVCanadianOddDays { 
            [Description("Straight-line")] OddDaysStraightLine = 0,
            [Description("Compounded")]    OddDaysCompounded   = 1,
		}

		/// <summary>
		/// These fourteen texts are also the row names that ConvertPeriodType_StringToEnum matches
		/// after its alias rewrite. Changing one here changes which names that method accepts.
		/// </summary>
		public static class TVPeriodSupport {

			public const string Period_None              = "None";
			public const string Period_Continuous        = "Continuous";
			public const string Period_ExactDays         = "Exact Days";
			public const string Period_Daily             = "Daily";
			public const string Period_Weekly            = "Weekly";
			public const string Period_Biweekly          = "Biweekly";
			public const string Period_HalfMonth         = "Half-month";
			public const string Period_Monthly           = "Monthly";
			public const string Period_TwoMonth          = "2-Month";
			public const string Period_Quarterly         = "Quarterly";
			public const string Period_FourMonth         = "4-Month";
			public const string Period_FourWeek          = "4-Week";
			public const string Period_Semiannual        = "Semiannual";
			public const string Period_Annual            = "Annual";

			/// <summary>
			/// Monthly is the default period, and it is also the fallback in
			/// TVSPeriod_To_TVEventPeriod.
			/// </summary>
			public static TVPeriod GetDefaultEnum() { return TVPeriod.Monthly; }
			public static TVPeriod[] GetAllEnums() { return (TVPeriod[])Enum.GetValues(typeof(TVPeriod)); }
			public static string EnumToString(TVPeriod value) { return ((DescriptionAttribute)typeof(TVPeriod).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }
		
			public static TVPeriod StringToEnum(string value) {
				switch(value) {
					case Period_None:            return TVPeriod.None;
                    case Period_Continuous:      return TVPeriod.Continuous;
					case Period_ExactDays:       return TVPeriod.ExactDays;
					case Period_Daily:           return TVPeriod.Daily;
					case Period_Weekly:          return TVPeriod.Weekly;
					case Period_Biweekly:        return TVPeriod.Biweekly;
					case Period_HalfMonth:       return TVPeriod.HalfMonth;
					case Period_Monthly:         return TVPeriod.Monthly;
					case Period_TwoMonth:        return TVPeriod.TwoMonth;
					case Period_Quarterly:       return TVPeriod.Quarterly;
					case Period_FourMonth:       return TVPeriod.FourMonth;
					case Period_FourWeek:        return TVPeriod.FourWeek;
					case Period_Semiannual:      return TVPeriod.Semiannual;
					case Period_Annual:          return TVPeriod.Annual;
				}
				throw new Exception(string.Format("TVPeriodSupport, StringToEnum failed. value={0}",value));
			}
		}

		//NOTE: also been used for function TChargeLine::GetPeriod in TVTranslatedFunctions.Multiple.cs
		//I need an int.  TVPeriodType does not contain all the information needed for Period.
		public enum TVPeriod {
         /// <summary>
         /// Numbered 0 to 13. Values 4 to 13 carry the same names and texts as TVEventPeriod, so
         /// casting between the two enums keeps the meaning only in that range.
         /// </summary>
         [Description("None")]              None              = 0,
         [Description("Continuous")]        Continuous        = 1,
         [Description("Exact Days")]        ExactDays         = 2,
         [Description("Daily")]             Daily             = 3,
		 [Description("Weekly")]            Weekly            = 4,
         [Description("Biweekly")]          Biweekly          = 5,
         [Description("Half-month")]        HalfMonth         = 6,
         [Description("Monthly")]           Monthly           = 7,
         [Description("2-Month")]           TwoMonth          = 8,
         [Description("Quarterly")]         Quarterly         = 9,
         [Description("4-Month")]           FourMonth         = 10,
         [Description("4-Week")]            FourWeek          = 11,
         [Description("Semiannual")]        Semiannual        = 12,
         [Description("Annual")]            Annual            = 13,
		}

		/// <summary>
		/// Has no GetDefaultEnum or GetAllEnums, and StringToEnum reuses TVPeriodSupport's
		/// constants. Only the ten periods TVEventPeriod defines are accepted; "None",
		/// "Continuous", "Exact Days" and "Daily" throw.
		/// </summary>
		public static class TVEventPeriodSupport {
			public static string EnumToString(TVEventPeriod value) { return ((DescriptionAttribute)typeof(TVEventPeriod).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVEventPeriod StringToEnum(string value) {
				switch(value) {
					case TVPeriodSupport.Period_Weekly:      return TVEventPeriod.Weekly;
					case TVPeriodSupport.Period_Biweekly:    return TVEventPeriod.Biweekly;
					case TVPeriodSupport.Period_HalfMonth:   return TVEventPeriod.HalfMonth;
					case TVPeriodSupport.Period_Monthly:     return TVEventPeriod.Monthly;
					case TVPeriodSupport.Period_TwoMonth:    return TVEventPeriod.TwoMonth;
					case TVPeriodSupport.Period_Quarterly:   return TVEventPeriod.Quarterly;
					case TVPeriodSupport.Period_FourMonth:   return TVEventPeriod.FourMonth;
					case TVPeriodSupport.Period_FourWeek:    return TVEventPeriod.FourWeek;
					case TVPeriodSupport.Period_Semiannual:  return TVEventPeriod.Semiannual;
					case TVPeriodSupport.Period_Annual:      return TVEventPeriod.Annual;
				}
				throw new Exception(string.Format("TVEventPeriodSupport, StringToEnum failed. value={0}",value));
			}
		}

		public enum TVEventPeriod { 
         /// <summary>
         /// Values start at 4 and there is no 0 member. default(TVEventPeriod) is therefore an
         /// unnamed value, and EnumToString on it throws as described for the reflection lookup.
         /// </summary>
         [Description("Weekly")]            Weekly            = 4,
         [Description("Biweekly")]          Biweekly          = 5,
         [Description("Half-month")]        HalfMonth         = 6,
         [Description("Monthly")]           Monthly           = 7,
         [Description("2-Month")]           TwoMonth          = 8,
         [Description("Quarterly")]         Quarterly         = 9,
         [Description("4-Month")]           FourMonth         = 10,
         [Description("4-Week")]            FourWeek          = 11,
         [Description("Semiannual")]        Semiannual        = 12,
         [Description("Annual")]            Annual            = 13,
		}

		/// <summary>
		/// None of these members has a Description attribute, so the reflection-based EnumToString
		/// pattern used elsewhere in this class cannot be applied to this enum.
		/// </summary>
		public enum TVSpecialSeriesType {
            Normal             = 0,
         	AmountStep         = 1,
		    FixedPrincipal     = 2,
            PercentStep        = 3,
            ExistingFixed      = 4,
            SkipSeries         = 5,
            PointsAndFees      = 6,
            MonthlySkip        = 7,
            InterestOnly       = 8,
            PrincipalFirst     = 9,
		}

		/// <summary>
		/// Handles the eleven event kinds a user can enter. EnumToString also returns text for
		/// report and internal values, but StringToEnum throws for those texts, so they do not
		/// round-trip.
		/// </summary>
		public static class TVEventTypeSupport {
			public const string EventType_Loan          = "Loan";
			public const string EventType_Payment       = "Payment";
			public const string EventType_Deposit       = "Deposit";
			public const string EventType_Withdrawal    = "Withdrawal";
			public const string EventType_Lease         = "Lease";
			public const string EventType_Lease_Payment = "Lease Payment";
			public const string EventType_Commission    = "Commission";
			public const string EventType_Residual      = "Residual";
			public const string EventType_Invest        = "Invest";
			public const string EventType_Return        = "Return";
			public const string EventType_Rate_Change   = "Rate Change";

            public static string EnumToString(TVEventType value) { return ((DescriptionAttribute)typeof(TVEventType).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVEventType StringToEnum(string value) {
				switch(value) {
					case EventType_Loan:          return TVEventType.Loan;
					case EventType_Payment:       return TVEventType.Payment;
					case EventType_Deposit:       return TVEventType.Deposit;
					case EventType_Withdrawal:    return TVEventType.Withdrawal;
					case EventType_Lease:         return TVEventType.Lease;
					case EventType_Lease_Payment: return TVEventType.LeasePayment;
					case EventType_Commission:    return TVEventType.Commission;
					case EventType_Residual:      return TVEventType.Residual;
					case EventType_Invest:        return TVEventType.Invest;
					case EventType_Return:        return TVEventType.Return;
					case EventType_Rate_Change:   return TVEventType.RateChange;
				}
				throw new Exception(string.Format("TVEventType, StringToEnum failed. value={0}",value));
			}
        }

		//When I copy nMaxOtherType from translated TV5 sources, I need to cast to an int
		public enum TVEventType {
			/// <summary>
			/// Positive values are user event kinds: 1 to 5 for basic kinds and 20 to 25 for lease
			/// and investment kinds. Negatives are report rows and internal markers, and 0 marks an
			/// empty event.
			/// </summary>
			[Description("Loan")]          Loan               = 1,
			[Description("Payment")]       Payment            = 2,
			[Description("Deposit")]       Deposit            = 3,
			[Description("Withdrawal")]    Withdrawal         = 4,
			[Description("Rate Change")]   RateChange         = 5,
			[Description("Lease")]         Lease              = 20,
			[Description("Lease Payment")] LeasePayment       = 21,
			[Description("Commission")]    Commission         = 22,
			[Description("Residual")]      Residual           = 23,
			[Description("Invest")]        Invest             = 24,
			[Description("Return")]        Return             = 25,

		//! Visualization style.
			[Description("ReportPPI")]     ReportPPI          = -3,
			/// <summary>
			/// Report values skip -5 to -7, which no member of this enum uses.
			/// </summary>
			[Description("ReportCharge")]  ReportCharge       = -4,
			[Description("ReportBlank")]   ReportBlank        = -8,
			[Description("ReportRateL2")]  ReportRateL2       = -9,
			[Description("Month Total")]   MonthTotal         = -10, //! A calculated entry (monthly total with one column for balance)
			[Description("Quarter Total")] QuarterTotal       = -11, //! A calculated entry (quarterly total with one column for balance)
			[Description("Annual Total")]  AnnualTotal        = -12, //! A calculated entry (annual total with one column for balance)
			[Description("Grand Total")]   GrandTotal         = -13, //! A calculated entry (grand total with one column for balance

		//Internal only, user does not know about these.
			[Description("Rounding")]      Rounding = -2, //Rounding (user does not know about these, internal only)
			[Description("Unknown")]       Unknown  = 0,  //Unknown (indicates an empty event)
			[Description("Invalid")]       Invalid  = -1, //Invalid only used to define a secret flag TV_STRING_SPECIAL (ptr) in LoanTable, not a real event type.
		};

		/// <summary>
		/// The five members repeat TVEventType's first five names, texts and values, so a cast to
		/// TVEventType keeps the meaning. ConvertEventType_StringToEnum and
		/// ConvertEventType_EnumToString convert this type.
		/// </summary>
		public enum TVCustomEventBaseType {
			[Description("Loan")]          Loan               = 1,
			[Description("Payment")]       Payment            = 2,
			[Description("Deposit")]       Deposit            = 3,
			[Description("Withdrawal")]    Withdrawal         = 4,
			[Description("Rate Change")]   RateChange         = 5,
		}

		/// <summary>
		/// System.ComponentModel attaches this converter to the enum type, and components that look
		/// types up through TypeDescriptor will use it.
		/// </summary>
		[TypeConverter(typeof(Enums.EnumToStringTypeConverter))]
		public enum TVCustomGroupType {
			[Description("None")]              None              = 0,
			[Description("LoanPayment")]       LoanPayment       = 1,
			[Description("DepositWithdrawal")] DepositWithdrawal = 2,
		}

		/// <summary>
		/// Has a single member, with value 6.
		/// </summary>
		public enum TVFileSource {
			TV_FILESOURCE_TVALUE_REV6 = 6,
		}

		//NOTE: also been used for function Form3_LoanInf_EventRounding in TVTranslatedFunctions.Multiple.cs
		public static class TVRoundingTypeSupport {
			/// <summary>
			/// These texts must equal the Descriptions on TVRoundingType for StringToEnum to match
			/// them.
			/// </summary>
			public const string RoundingType_Last_Payment              = "Last Payment";
			public const string RoundingType_First_Loan                = "First Loan";
			public const string RoundingType_Balloon_Add_New_Payment   = "Balloon Add New Payment";
			public const string RoundingType_Specific_Line             = "Specific Line";
			public const string RoundingType_Open_Balance              = "Open Balance";
			public const string RoundingType_Last_Interest_Amount_Ignore = "Last Interest Amount Ignore";
			public const string RoundingType_Rounding_System_Default   = "Rounding System Default";

            public static string EnumToString(TVRoundingType value) { return ((DescriptionAttribute)typeof(TVRoundingType).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			/// <summary>
			/// There is no case for "None". TVRoundingType.None can therefore be turned into text
			/// but not parsed back, and that text throws here.
			/// </summary>
			public static TVRoundingType StringToEnum(string value) {
				switch(value) {
					case RoundingType_Last_Payment:              return TVRoundingType.LastPayment;
					case RoundingType_First_Loan:                return TVRoundingType.FirstLoan;
					case RoundingType_Balloon_Add_New_Payment:   return TVRoundingType.BalloonAddNewPayment;
					case RoundingType_Specific_Line:             return TVRoundingType.SpecificLine;
					case RoundingType_Open_Balance:              return TVRoundingType.OpenBalance;
				    case RoundingType_Last_Interest_Amount_Ignore: return TVRoundingType.LastInterestAmountIgnore;
					case RoundingType_Rounding_System_Default:   return TVRoundingType.RoundingSystemDefault;
				}

				throw new Exception(string.Format("TVRoundingType, StringToEnum failed. value={0}",value));
			}
		}

		// same as TVRoundingType, except with -1 = none
		public enum TVRoundingType { 
            /// <summary>
            /// None is -1, and the selectable methods run from 0 to 6.
            /// </summary>
            [Description("None")]                        None                       = -1,
            [Description("Last Payment")]                LastPayment                = 0,
            [Description("First Loan")]                  FirstLoan                  = 1,
            [Description("Balloon Add New Payment")]     BalloonAddNewPayment       = 2,
            [Description("Specific Line")]               SpecificLine               = 3,
            [Description("Open Balance")]                OpenBalance                = 4,
            [Description("Last Interest Amount Ignore")] LastInterestAmountIgnore   = 5,
            [Description("Rounding System Default")]     RoundingSystemDefault      = 6,
		}

		/// <summary>
		/// Three ways to apply an adjustment at a specific line, parsed from their exact display
		/// texts.
		/// </summary>
		public static class TVSpecificLineAdjustSupport {
			public const string SpecificLineAdjust_All_Amounts          = "All Amounts";
			public const string SpecificLineAdjust_First_Amount         = "First Amount";
			public const string SpecificLineAdjust_Last_Amount          = "Last Amount";

			public static string EnumToString(TVSpecificLineAdjust value) { return ((DescriptionAttribute)typeof(TVSpecificLineAdjust).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVSpecificLineAdjust StringToEnum(string value) {
				switch(value) {
					case SpecificLineAdjust_All_Amounts:  return TVSpecificLineAdjust.AllAmounts;
					case SpecificLineAdjust_First_Amount: return TVSpecificLineAdjust.FirstAmount;
					case SpecificLineAdjust_Last_Amount:  return TVSpecificLineAdjust.LastAmount;
				}

				throw new Exception(string.Format("TVSpecificLineAdjust, StringToEnum failed. value={0}",value));
			}
		}

		public enum TVSpecificLineAdjust {
            [Description("All Amounts")]  AllAmounts  = 0,
            [Description("First Amount")] FirstAmount = 1,
            [Description("Last Amount")]  LastAmount  = 2,
		}

		/// <summary>
		/// The unlocked choice is shown and parsed as "Unlock", even though its constant is named
		/// DateLock_End_Actual.
		/// </summary>
		public static class TVDateLockSupport {
			public const string DateLock_End_Actual         = "Unlock";
			public const string DateLock_End_28              = "End by 28th";
			public const string DateLock_End_29              = "End by 29th";
			public const string DateLock_End_30              = "End by 30th";

			public static string EnumToString(TVDateLock value) { return ((DescriptionAttribute)typeof(TVDateLock).GetMember(value.ToString())[0].GetCustomAttributes(false)[0]).Description; }

			public static TVDateLock StringToEnum(string value) {
				switch(value) {
					case DateLock_End_Actual:   return TVDateLock.DateLock_Actual;
					case DateLock_End_28:       return TVDateLock.DateLock_28;
					case DateLock_End_29:       return TVDateLock.DateLock_29;
					case DateLock_End_30:       return TVDateLock.DateLock_30;
				}

				throw new Exception(string.Format("TVDateLock, StringToEnum failed. value={0}",value));
			}
		}
		/// <summary>
		/// The locked values equal their day of month, so (int)TVDateLock.DateLock_29 is 29. 0
		/// stands for no lock.
		/// </summary>
		public enum TVDateLock { 
            [Description("Unlock")]       DateLock_Actual = 0,
            [Description("End by 28th")]  DateLock_28     = 28,
            [Description("End by 29th")]  DateLock_29     = 29,
            [Description("End by 30th")]  DateLock_30     = 30,
		}

		public enum TVFieldType { //Rate first so that TVS_WhatIfClass_Table in TS_New_Line_Of_Work.cs can start from 0, aka the numbering of enums in TVS_BasicRow
			/// <summary>
			/// The values run from 0 with no gaps, so they can index arrays directly.
			/// </summary>
			Rate = 0,
			Amount = 1,
			Number = 2,
			Text = 3,
		}

		/// <summary>
		/// Numbering differs from TVUnknownField. Here Amount is 1 and Rate is 3, while there Rate
		/// is 1 and Amount is 2. A cast between the two changes the meaning:
		/// TVUnknownType.EventRate cast to TVUnknownField is Number.
		/// </summary>
		public enum TVUnknownType {
			None = 0,
			EventAmount = 1,
			EventNumber = 2,
			EventRate = 3,
		}

		/// <summary>
		/// None is 0 in both enums, but Rate here is 1 while TVFieldType.Rate is 0. Converting
		/// between them needs a mapping rather than a cast.
		/// </summary>
		public enum TVUnknownField {
			None = 0,
			Rate = 1,
			Amount = 2,
			Number = 3,
		}

		//These error constants match "TV_Message.txt"
        public enum TVError {
	        /// <summary>
	        /// 0 means success. The codes run without gaps from 1 to 18, and 188 stands apart from
	        /// that run. Callers working with integer codes should compare them against these
	        /// values.
	        /// </summary>
	        TVS_ERR_NONE                    = 0,
	        TVS_ERR_NULL_HANDLE             = 1,   // NULL object pointer
	        TVS_ERR_BAD_HANDLE              = 2,   // Bad object pointer
	        TVS_ERR_BAD_LINE_NUMBER         = 3,   // Bad edit-list line number
            TVS_ERR_LINE_OUT_OF_RANGE       = 4,   // Was outside list limits
	        TVS_ERR_PARAMETER_OUT_OF_RANGE  = 5,   // Bad parameter
	        TVS_ERR_VALUE_IS_UNKNOWN        = 6,
	        TVS_ERR_NO_MEMORY               = 7,   // Failed to allocate memory
	        TVS_ERR_AMORT_DATA_ALREADY_EXISTS = 8, // Amortization data was asked to stay when it already exists
	        TVS_ERR_NO_AMORT_DATA           = 9,   // Amortization data was required for the operation, but wasn't available
            TVS_ERR_MUST_SOLVE_FOR_UNKNOWNS = 10,  // There were still unknown values in the loan
	        TVS_ERR_BAD_PERIOD              = 11,  // Invalid period operation
	        TVS_ERR_BAD_WEIGHT              = 12,  // Invalid weight value
	        TVS_ERR_NOT_SORTED              = 13,  // Array or list is not sorted
	        TVS_ERR_NULL_POINTER            = 14,  // NULL pointer
	        TVS_ERR_FILE                    = 15,  // File open/create/read/write failed
	        TVS_ERR_EVENT_BEFORE_LOAN       = 16,  // First event occured before the loan date
	        TVS_ERR_NEG_RATE_WITH_CONT      = 17,  // Negative rate with continuous periods
	        TVS_ERR_APR_OUT_OF_RANGE        = 18,  // Unacceptable value for the apr
	        TVS_ERR_CE_NOT_DELETABLE        = 188, //One must not delete the last L2 (XX) line.
        };

	} //class TVConstants
} //namespace TValue6Engine2
