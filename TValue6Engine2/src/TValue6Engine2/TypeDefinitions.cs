using System.Runtime.InteropServices;

namespace TypeDefinitions
{
    /// <summary>
    /// TVSDate - a date as the engine encodes it.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TVSDate
    {
        /// <summary>
        /// Opaque engine encoding; Date_Create builds it from month, day and year, and Date_MDY
        /// reads them back.
        /// </summary>
        public int _d;

        public TVSDate(int d)
        {
            _d = d;
        }
    }

    /// <summary>
    /// TVSPeriod - a period type and its length.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TVSPeriod
    {
        /// <summary>
        /// Field order must stay as is: Sequential layout mirrors the native struct, and TVSRate
        /// embeds this struct by value.
        /// </summary>
        public Enums.TVSPeriodType _type;
        public int _length;
    }

    /// <summary>
    /// TVSRate - a rate and the period it compounds at.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct TVSRate
    {
        public double _rate;
        public TVSPeriod _period;
    }
}
