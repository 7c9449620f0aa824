namespace TValue6Engine2
{
    /// <summary>
    /// TVConstant - the engine's boolean values.
    /// </summary>
    internal static class TVConstant
    {
        /// <summary>
        /// Native flags use these ints. The Is*Unknown wrappers treat any other return value as an
        /// error code.
        /// </summary>
        public const int TRUE = 1;
        public const int FALSE = 0;
    }

    /// <summary>
    /// Global - buffer sizes and limits shared with the engine.
    /// </summary>
    internal static class Global
    {
        public const int TV_MAX_MemoCharacters = 256;
        public const int TV_MAX_REPORT_OPTIONS_TAG_LENGTH = 1024;
        /// <summary>
        /// Capacity of the event-id arrays handed to the native custom-event list call.
        /// </summary>
        public const int MAX_CUST_EVENTS = 100;
        public const int SIGNIFICANT_DIGITS = TVConstants.SIGNIFICANT_DIGITS;

        /// <summary>
        /// A property rather than a const, so it reads TVConstants on every access.
        /// </summary>
        public static int MAX_PERCENT_DIGITS_AFTER_DECIMAL
        {
            get { return TVConstants.nMax_Percent_Digits_After_Decimal; }
        }
    }
}
