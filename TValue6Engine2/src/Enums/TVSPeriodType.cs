namespace Enums
{
    public enum TVSPeriodType
    {
        /// <summary>
        /// Zero is the default, so an unset period type reads as NONE.
        /// </summary>
        PERIOD_TYPE_NONE = 0,

        /// <summary>
        /// Period is computed assuming equal allocation of interest each day.
        /// </summary>
        PERIOD_TYPE_DAILY = 1,

        /// <summary>
        /// Period is a fixed number of months.
        /// </summary>
        PERIOD_TYPE_MONTHLY = 2,

        /// <summary>
        /// Period is an exact number of days.
        /// </summary>
        PERIOD_TYPE_EXACT = 3
    }
}
