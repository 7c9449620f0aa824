using System;

namespace TValue6Engine2
{
    /// <summary>
    /// TVDate class - Encodes/decodes dates differently than .NET framework DateTime types.
    /// </summary>
    public class TVDate
    {
        /// <summary>
        /// Minimum supported date in TValue is January 1, 1600.
        /// </summary>
        internal static readonly DateTime MIN_TVDATE = new DateTime(1600, 1, 1);

        /// <summary>
        /// Maximum supported date in TValue is January 1, 2400.
        /// </summary>
        internal static readonly DateTime MAX_TVDATE = new DateTime(2400, 1, 1);

        /// <summary>
        /// Create - Convert a (month, day, year) date to a TVDate int.
        /// </summary>
        public static int Create(int month, int day, int year)
        {
            // Building the DateTime first means an impossible month, day or year throws
            // ArgumentOutOfRangeException before the range check or the native call.
            DateTime dateTime = new DateTime(year, month, day);
            // Both bounds are inclusive, so 1600-01-01 and 2400-01-01 are accepted.
            if (dateTime < MIN_TVDATE || dateTime > MAX_TVDATE)
            {
                throw new Exception("Date out of range.");
            }

            TypeDefinitions.TVSDate date;
            MarshalManager.Date_Create(out date, month, day, year);
            return date._d;
        }

        /// <summary>
        /// Create - Encode (month,day,year) date in dateTime into a TVDate int.
        /// </summary>
        public static int Create(DateTime dateTime)
        {
            // The comparison includes time of day, so 2400-01-01 with any time after midnight is
            // rejected even though only month, day and year get encoded.
            if (dateTime < MIN_TVDATE || dateTime > MAX_TVDATE)
            {
                throw new Exception("Date out of range.");
            }

            TypeDefinitions.TVSDate date;
            MarshalManager.Date_Create(out date, dateTime.Month, dateTime.Day, dateTime.Year);
            return date._d;
        }

        /// <summary>
        /// ToDateTime - Convert the V5/6 Date into a .NET DateTime.
        /// </summary>
        public static DateTime ToDateTime(int tvDate)
        {
            TypeDefinitions.TVSDate date;
            // Zeroing the whole struct makes it definitely assigned, which passing it by ref
            // requires.
            date = default(TypeDefinitions.TVSDate);
            date._d = tvDate;
            MarshalManager.Date_MDY(ref date, out int month, out int day, out int year);
            // An invalid decoded month, day or year throws here before the range check.
            DateTime dateTime = new DateTime(year, month, day);

            if (dateTime < MIN_TVDATE || dateTime > MAX_TVDATE)
            {
                throw new Exception("Date out of range.");
            }

            return dateTime;
        }

        /// <summary>
        /// ToMonthDayYear - Corresponds to Date_MDY. Given a TVDate, fills in the (month, day, year).
        /// </summary>
        /// <param name="tvDate">Input, a TVDate</param>
        /// <param name="month">Output</param>
        /// <param name="day">Output</param>
        /// <param name="year">Output</param>
        public static void ToMonthDayYear(int tvDate, out int month, out int day, out int year)
        {
            TypeDefinitions.TVSDate date;
            date = default(TypeDefinitions.TVSDate);
            date._d = tvDate;
            MarshalManager.Date_MDY(ref date, out month, out day, out year);

            DateTime dateTime = new DateTime(year, month, day);
            if (dateTime < MIN_TVDATE || dateTime > MAX_TVDATE)
            {
                throw new Exception("Date out of range.");
            }
        }
    }
}
