namespace Enums
{
    /// <summary>
    /// Several names share one value, for example TVS_ERR_NONE, TVS_ERR_CE_NONE, TVS_ERR_TAG_OK and
    /// NOERROR are all 0. ToString, GetName and the description converter then return one of the
    /// names, and which one is not specified. Two switch labels with the same value do not compile.
    /// Numbers not listed here, such as 80, still cast to TVError, but GetName returns null for
    /// them.
    /// </summary>
    public enum TVError
    {
        TVS_ERR_NONE = 0,
        /// <summary>
        /// Codes are grouped in ranges by the function family that raises them, as the section
        /// headings show.
        /// </summary>
        TVS_ERR_NULL_HANDLE = 1, // The passed in TV byte[] handle is null.
        TVS_ERR_BAD_HANDLE = 2,       // The passed in TV byte[] handle does not point to a
                                      // well-formed TV handle - probably one that was freed
                                      // by calling tvs_free_handle.

        TVS_ERR_BAD_LINE_NUMBER = 3,      // Line numbers must start with 1 and be sequential
        TVS_ERR_LINE_OUT_OF_RANGE = 4,    // A passed-in line number was out of range
        TVS_ERR_PARAMETER_OUT_OF_RANGE = 5,   // A parameter passed to the Truth engine was out of range

        /// <summary>
        /// Clears only after a solve has run on the current values.
        /// </summary>
        TVS_ERR_VALUE_IS_UNKNOWN = 6, // A value requested from the DLL is currently unknown.
                                      // You should first call tvs_solve.

        TVS_ERR_NO_MEMORY = 7,
        TVS_ERR_AMORT_DATA_ALREADY_EXISTS = 8, //  Cannot do an operation because amortization data already exists.
        TVS_ERR_NO_AMORT_DATA = 9,   // No amortization data exists yet, so we can't do this yet.

        /// <summary>
        /// Raised when values changed after the last solve. Solve again before reading results.
        /// </summary>
        TVS_ERR_MUST_SOLVE_FOR_UNKNOWNS = 10, // tvs_solve has not been run since the file was loaded or
                                              // calculator values were last changed. Must do tvs_solve first
                                              // before we can perform this operation.

        TVS_ERR_BAD_PERIOD = 11, //    An illegal value for a payment period was encountered.
                                     //    E.G. Payment every -3 months.
        TVS_ERR_BAD_WEIGHT = 12,
        /// <summary>
        /// Sorting the schedule before solving avoids this code.
        /// </summary>
        TVS_ERR_NOT_SORTED = 13, // The CFM must be sorted but is not.

        TVS_ERR_NULL_POINTER = 14,// We were passed a NULL pointer when a valid pointer was needed
        TVS_ERR_FILE = 15, // File operation failed


        TVS_ERR_EVENT_BEFORE_LOAN = 16, // An event was found with effective date before loan date
                                            // (or APR was requested for one or more lines in the CFM before
                                            //  the loan date.

        TVS_ERR_NEG_RATE_WITH_CONT = 17, // Negative rate for continuous compounding


        /// <summary>
        /// Also the value of REQUIRED_VALUE_MISSING below.
        /// </summary>
        TVS_ERR_APR_OUT_OF_RANGE = 18, // APR is less than zero or greater than 100


        TVS_ERR_AMOUNT_TOO_LARGE = 19, // Money amount is too large. Maximum value: $999,999,999,999,999.99.
        TVS_ERR_RATE_TOO_LARGE = 20, // An interest rate is too large. Maximum value: 999.99999999.
        TVS_ERR_RATE_TOO_SMALL = 21, // An interest rate if less than -100%. Minimum value: -100.00000000.

        TVS_ERR_SET_UNKNOWN_FAILED = 22, // Error encountered while unknown value was being set (And not restored)


        // tvs_solve errors
        //
        TVS_ERR_COMP_UNSOLVABLE = 50, // Truth engine could not find a solution
        TVS_ERR_COMP_BAD_PARM = 55, // A bad alloc_code was passed to the Truth engine
        TVS_ERR_COMP_NO_MEMORY = 56, // We could not allocate memory for our internal use in the Truth engine

        /// <summary>
        /// Exactly one value may be unknown. TVS_ERR_COMP_NO_UNKNOWNS covers the case of none.
        /// </summary>
        TVS_ERR_COMP_TOO_MANY = 57, // The user has set too many values to "Unknown".
                                    // Only one value can be Unknown.

        TVS_ERR_COMP_NO_UNKNOWNS = 58, // No Values are set to Unknown. One value must be set to Unknown before calling tvs_solve
        TVS_ERR_COMP_NO_SOLUTION = 59,  // This TV Handle (or CFM) has no solution
        TVS_ERR_COMP_SOLUTION_NEG = 60, // The solution is too small to be represented. (e.g. "-1.50%")
        TVS_ERR_COMP_SOLUTION_BIG = 61, // The solution is too large to be represented (e.g. "25768654%")

        TVS_ERR_COMP_DISCOUNT_SCALE_OVERFLOW = 66,
        TVS_ERR_COMP_NO_DAILY_US_RULE = 67,
        TVS_ERR_COMP_BAD_COMPOUNDING_PERIOD = 68, // Bad value in DLLEngine compounding period

        /// <summary>
        /// A warning sits among the error codes, so a nonzero result is not always a failure.
        /// </summary>
        TVS_WARNING_COMP_ODD_DAYS_SL_WITH_DAILY = 90,
        // Note: A value of 80 was in DLLEngine -- but no longer used after 5.x


        // tvs_get_balance errors
        //
        TVS_ERR_BAL_NOT_SORTED = 100, // tvs_get_balance requires a sorted CFM.
        TVS_ERR_BAL_BEFORE_START = 101, // The requested balance time period (balance_date) is before the start
                                        // of the loan. To see the balance at the start of the loan, pass in
                                        // the date of first_event from tvs_get_parm(.., VALUE_ID_DEBUGDATELOC..).
        TVS_ERR_BAL_AFTER_END = 102, // The requested balance time period (balance_date) is after the end of
                                     // the loan. To see the balance at the end of the loan, pass in the
                                     // date of last_event (or any date beyond this).
        TVS_ERR_BAL_R78_AFTER_END = 103, // The Balance time period is valid, but the payoff date is not. This
                                     // error can occur for precomputed loans with the Rule of 78.
                                     // (With precomputed Rule of 78, the value in the payoff_date
                                     // field may be beyond the end of the CFM even though the paoff_date
                                     // value is accurate.)
        TVS_ERR_BAL_TOO_BIG = 104, // Mathematical error caused balance to be larger than allowable.


        // tvs_get_balance_unpaid_interest_form_period errors
        //
        TVS_ERR_BAL_DT_NOT_EXACT = 110, // tvs_get_balance_unpaid_interest_from_period requires exact compounding, but loan is not.
        TVS_ERR_BAL_DT_CANT_SOLVE = 111, // tvs_get_balance_unpaid_interest_from_period cannot find a rate that gives a $.01 balance.


        // tvs_get_parm errors
        //
        TVS_ERR_30_360_GENERAL_ERROR = 120, // Internal error with 30/360
        /// <summary>
        /// The 30/360 rules below each name the setting that conflicts with 30/360.
        /// </summary>
        TVS_ERR_30_360_REQUIRES_360_DAY_YEAR = 121, // Used 30/360 without selecting "Business Year Rule 360"
        TVS_ERR_30_360_REQUIRES_NO_RULE_OF_78 = 122, // Rule of 78 is not allowed with 30/360
        TVS_ERR_30_360_REQUIRES_NO_CANADIAN = 123, // Semiannual Compounding is not allowed with 30/360
        TVS_ERR_30_360_REQUIRES_INVALID_CP = 124, // Invalid Compounding Period for 30/360
        TVS_ERR_30_360_REQUIRES_CP_RATES_ONLY = 125, // The Engine expected CP and Rates with 30/360 but did not get them

        TVS_ERR_PARAMETER1_NULL = 131, // The first parameter pointed to by param1 was NULL
        TVS_ERR_PARAMETER2_NULL = 132, // The second parameter pointed to by param2 was NULL
        TVS_ERR_PARAMETER3_NULL = 133, // The third parameter pointed to by param3 was NULL
        TVS_ERR_PARAMETER4_NULL = 134, // The fourth parameter pointed to by param4 was NULL

        /// <summary>
        /// The last digit names the parameter position: 143 is the third parameter out of range.
        /// Codes 131 to 134 follow the same pattern for null parameters.
        /// </summary>
        TVS_ERR_PARAMETER1_OUT_OF_RANGE = 141, // The first parameter of a tvs_get_parmXXX function is out of range for this VPN
        TVS_ERR_PARAMETER2_OUT_OF_RANGE = 142, // The second parameter of a tvs_get_parmXXX function is out of range for this VPN
        TVS_ERR_PARAMETER3_OUT_OF_RANGE = 143, // The third parameter of a tvs_get_parmXXX function is out of range for this VPN
        TVS_ERR_PARAMETER4_OUT_OF_RANGE = 144, // The fourth parameter of a tvs_get_parmXXX function is out of range for this VPN



        // tvs_set_parm errors

        TVS_ERR_INSTALL_CORRUPT = 150,
        TVS_ERR_INVALID_CUSTOM_EVENT_GROUP = 151,
        TVS_ERR_START_DATE_BEFORE_END_DATE = 152,

        /// <summary>
        /// Also the value of NOTHING_TO_AMORT below.
        /// </summary>
        TVS_ERR_CFM_EMPTY = 153,
        // Occurs when a new handle is allocated but no lines have yet been added.
        // You cannot call tvs_get_parm() to request VALUE_ID_DEBUGDATELOC*


        TVS_ERR_MEMO_TOO_LONG = 154,
        TVS_ERR_EXPAND_LINE_0 = 160,

        //tvs_expand() errors

        TVS_ERR_EXPAND_NUMBER_UNKNOWN = 161, // Expand must have exactly one unknown number: either the number of payments or the payment amount
        TVS_ERR_EXPAND_NOTHING_TO_EXPAND = 162, // The CFM has no processable payments (i.e. Payment and P+I payments are null)
        TVS_ERR_EXPAND_NOT_ENOUGH_SPACE = 163, // Expand call was not allocated enough space to expand the CFM into
        TVS_ERR_EXPAND_SPECIAL_SERIES = 164, // CFM contains special series

        TVS_ERR_EXPAND_INTEREST_ONLY_OR_FPP = 165,

        TVS_ERR_COMPRESS_ = 170,

        // tvs_custom_events errors

        TVS_ERR_CE_NONE = 0, // No error
        /// <summary>
        /// Custom-event codes run from 180 to 192. Their no-error name shares 0 with TVS_ERR_NONE.
        /// </summary>
        TVS_ERR_CE_BAD_INDEX = 180,
        TVS_ERR_CE_BAD_NAME = 181,
        TVS_ERR_CE_BAD_GROUP = 182,
        TVS_ERR_CE_BAD_TYPE = 183,
        TVS_ERR_CE_NAME_ALREADY_USED = 184,
        TVS_ERR_CE_NO_ROOM_FOR_NEW_ENTRY = 185,
        TVS_ERR_CE_EMPTY_VALUE = 186,
        TVS_ERR_CE_NAME_TOO_LONG = 187,
        TVS_ERR_CE_NOT_DELETABLE = 188,
        TVS_ERR_CE_LOCKED_EVENT = 190,
        TVS_ERR_CE_LOCKED_GROUP = 191,
        TVS_ERR_CE_PAST_END = 192, // new event or rate change is past the end of the loan


        // TV Tag errors

        TVS_ERR_TAG_OK = 0, // No error
        /// <summary>
        /// Tag codes run from 201 to 206. Their no-error name also shares 0.
        /// </summary>
        TVS_ERR_TAG_NOT_FOUND = 201, // The given tag was not found
        TVS_ERR_TAG_FEATURE_UNAVAILABLE = 202,
        TVS_ERR_TAG_CANNOT_BE_SET = 203, // This tag cannot be set externally
        TVS_ERR_TAG_ALREADY_EXISTS = 204, // We tried to add a tag, but the tag key already exists
        /// <summary>
        /// Duplicate keyvalue
        /// </summary>
        TVS_ERR_TAG_KEY_VALUE_OK = 205,
        TVS_ERR_TAG_TABLE_FULL = 206, // No room in TV's user-tag table for a new entry

        TVS_ERR_EXPIRATION_DATE_PAST_OR_FILE_CORRUPT = 220,


        TVS_ERR_KEYFILE_MISSING = 221,
        TVS_ERR_KEYFILE_READ = 222,
        TVS_ERR_KEYFILE_INVALID = 223, // (COULD NOT READ REGISTRY KEY TO KEYFILE LOCATION)

        /// <summary>
        /// Distinct from TVS_ERR_BAD_LINE_NUMBER (3) and TVS_ERR_LINE_OUT_OF_RANGE (4). Line errors
        /// appear under more than one code.
        /// </summary>
        TVS_ERR_INVALID_LINE_NUMBER = 301,
        TVS_ERR_CFM_FULL = 302, // The cfm is full at the present allocated size
        TVS_ERR_DELETE_TOO_MANY_LINES = 311,
        TVS_ERR_INSERT_CANNOT_BEFORE_LINE_0 = 321,


        /// <summary>
        /// Sorting reports this where TVS_ERR_EVENT_BEFORE_LOAN (16) covers the same condition
        /// elsewhere.
        /// </summary>
        TVS_ERR_SORT_EVENT_BEFORE_LOAN_DETAIL = 331, // An Event Line has a date before the loan start detail line
        TVS_ERR_SORT_SPLIT_FAILED = 332,  // A Split line was not found before its corresponding C or R or F line in the CFM
        TVS_ERR_SORT_EXPAND_FAILED = 333, // A variable repetitive line was not found before its corresponding C or F line in the CFM

        TVS_ERR_SORT_RATE_CHANGE_BEFORE_FIRST = 334, // A Rate Change occurred before the first event

        TVS_ERR_SORT_RATE_CHANGE_AFTER_LAST = 335, // A Rate Change occurred after the loan was paid off


        TVS_ERR__ADJUST_IGNORE = 341,  // Not used: Reserved for future use
        TVS_ERR_ADJUST_EVENT_MISSING = 342, // The Event that was requested to be adjusted is no longer in the TV handle (internal error)
        TVS_ERR_ADJUST_LINE_NOT_ADJUSTABLE = 343, // Due to calculator settings or loan design, the line is not adjustable
        TVS_ERR_ADJUST_AMOUNT_TOO_BIG = 344, // Adjustment amount is too big
        TVS_ERR_ADJUST_NO_MORE_LINES = 345,  // Out of space in the internal CFM while we were trying to Adjust a line
        TVS_ERR_ADJUST_INTERNAL1 = 346, // error in tvs_adjust Unexpected error in amortization function TVh_solve_amort called by tvs_adjust. It generated an unexpected error when amortizing the CFM.
        TVS_ERR_ADJUST_INTERNAL2 = 347, // error in tvs_adjust Unexpected error in amortization function TVh_solve_amort called by tvs_adjust. It generated an unexpected error when amortizing the CFM.
        TVS_ERR_ROUNDING_TOO_BIG = 348,

        TVS_ERR_SPLIT_ERROR = 350, // Some error occurred during the split
        TVS_ERR_SPLIT_NUMBER_UNKNOWN = 351, // A Split Event must have exactly one unknown: Payment or No. OF pmts. The other two variable must be known.
        TVS_ERR_SPLIT_NO_MORE_CFLs_AVAILABLE = 352, // Out of space in the internal CFM while we were trying to split a line
        TVS_ERR_SPLIT_NOT_ENOUGH_PMTS_TO_SPLIT = 353, // A split has resulted in less than one payment per split line
        TVS_ERR_SPLIT_CONTAINS_SPECIAL_SERIES = 354, // A split event must not contain a special series except that the tvs_delete() function can delete the split event and retain the special series
        TVS_ERR_SPLIT_PAYMENT_IS_ZERO = 355, // A zero amount remains on the payment line
        TVS_ERR_SPLIT_LAST_LINE_IN_CFM = 356, // A split cannot occur on the last line of TV file

        // TVSolve errors
        // 
        TVS_ERR_SOLVE_GENERAL = 380, // Unspecific error
        TVS_ERR_SOLVE_TOO_BIG = 381, // Solved APR is too big
        TVS_ERR_SOLVE_UNABLE_TO_PIN = 382, // Unable to pin the operand with the given pinop

        //tvs_get_apr errors
        // 

        TVS_ERR_APR_GENERAL = 400, // Unspecific tvs_get_apr error
        TVS_ERR_APR_NOT_DEFINED = 401, // tvs_get_apr cannot be called because APR is not defined for this compound period mode
        TVS_ERR_APR_NOT_SUPPOSE_TO_COMPUTE = 402, // tvs_get_apr was passed an AmorTraceData pointer when it is not supposed to compute
        TVS_ERR_APR_COULD_NOT_ALLOCATED_MEMORY = 403, // tvs_get_apr could not allocate space to compute the amortization trace data

        //tvs_get_end_of_month_date_code
        //

        TVS_ERR_EOM_GENERAL = 410, // Unspecific error
        TVS_ERR_EOM_BAD_COMPUTE_METHOD = 411, // Bad value in the compute_method field
        TVS_ERR_EOM_NOT_ALLOWED_FOR_THIS_DAY = 412, // The requested date_code is not allowed in this rate code (or combination of compute method)
        TVS_ERR_EOM_BAD_PAYMENT_PERIOD = 413, // The payment_period needed looking up the date_code was invalid


        // tvs_read errors
        //
        // Note: For NT version of TVR20 DLL, these values 
        // are mapped from NT error codes (see TVR2_NT.C)
        TVS_ERR_FILE_IN_USE = 421, // The file was already in use by another program. May occur if TV is running OR if this DLL is being used in another application.
        TVS_ERR_FILE_BAD_VERSION = 430, // The file you are trying to access is corrupt.
        TVS_ERR_FILE_BAD_FILENAME = 431, // The file name or path you are trying to access is incorrect.
        TVS_ERR_FILE_CONVERSION_DATA_LOSE = 432, // This file does not convert from an earlier version. Data in the file will be lost.
        TVS_ERR_FILE_FEATURE_NOT_SUPPORTED = 433, // This file contains a feature that is not supported by this version of the DLL.
        TVS_ERR_FILE_CONVERSION_NOT_POSSIBLE = 434, // The magic number at the beginning of the file indicates an earlier but unsupported version
        TVS_ERR_FILE_TV4_GROUP_MISSING = 435, // The TV4 file is missing the mandatory Group 0 list

        // tvs_get_path errors
        // 

        TVS_ERR_UNABLE_TO_GET_COMMON_APPDATA_PATH = 441, // Unable to get common appdata path


        // tvs_debug errors
        //
        TVS_ERR_TAGS_OUT_OF_SPACE1 = 451, // We ran out of TAG Memory
        TVS_ERR_TAGS_OUT_OF_SPACE2 = 452, // We ran out of TAG Memory

        // Internal Series Functions
        //
        TVS_ERR_SERIES_GENERAL = 500, // Unspecific error
        TVS_ERR_SERIES_SKIP_MAKE_BELOW_1 = 501, // Below 1
        TVS_ERR_SERIES_SKIP_SKIP_BELOW_1 = 502,
        TVS_ERR_SERIES_SKIP_MAKE_TOO_BIG = 503,
        TVS_ERR_SERIES_SKIP_SKIP_TOO_BIG = 504,
        TVS_ERR_SERIES_STEP_LEVEL_BELOW_1 = 505,
        TVS_ERR_SERIES_STEP_LEVEL_TOO_BIG = 506,


        // TVW Errors
        TVW_ERR_DATE_OUT_OF_RANGE = 2001,
        /// <summary>
        /// TVW codes start at 2001, above every engine code listed here.
        /// </summary>
        TVW_ERR_FILE_OPEN = 2002,
        TVW_ERR_SET_LINE_FAILED = 2003,
        TVW_ERR_ENDDATE_OUT_OF_RANGE = 2004,
        TVW_ERR_UNKNOWN_ALREADY_RESTORED = 2005,
        TVW_ERR_SPECIALSERIESTYPE_COMPUTEMETHOD_NOT_ALLOWED = 2006,
        TVW_ERR_SPECIALSERIESTYPE_EVENTBASETYPE_NOT_ALLOWED = 2007,
        TVW_ERR_POINTSANDFEES_MULTILOAN = 2008,
        TVW_ERR_PRINCIPALFIRST_ONLY_IN_USRULE = 2009,
        TVW_ERR_SAVING_OLDVERSION = 2010,
        TVW_ERR_SPECIALSERIESTYPE_MONTHLYSKIP_REQUIRES_MONTHLY_PMTS = 2011,

        // Names used by MarshalManager
        NOERROR = 0,
        /// <summary>
        /// The names below repeat earlier values under other names. This one shares 5 with
        /// TVS_ERR_PARAMETER_OUT_OF_RANGE.
        /// </summary>
        BAD_PARAMETER = 5,
        /// <summary>
        /// Shares 18 with TVS_ERR_APR_OUT_OF_RANGE, so 18 may print as either name.
        /// </summary>
        REQUIRED_VALUE_MISSING = 18, // no loan or no payment: the APR is undefined
        /// <summary>
        /// Shares 153 with TVS_ERR_CFM_EMPTY.
        /// </summary>
        NOTHING_TO_AMORT = 153,
        /// <summary>
        /// Shares 180 with TVS_ERR_CE_BAD_INDEX.
        /// </summary>
        CUSTOM_EVENT_NOT_FOUND = 180,
        /// <summary>
        /// Shares 185 with TVS_ERR_CE_NO_ROOM_FOR_NEW_ENTRY.
        /// </summary>
        CUSTOM_EVENTGROUP_LIMIT = 185,
        /// <summary>
        /// Shares 188 with TVS_ERR_CE_NOT_DELETABLE, not with the locked codes 190 and 191.
        /// </summary>
        CUSTOM_EVENT_LOCKED = 188,
        /// <summary>
        /// Shares 151 with TVS_ERR_INVALID_CUSTOM_EVENT_GROUP.
        /// </summary>
        INVALID_EVENT_GROUP = 151,
        /// <summary>
        /// Shares 201 with TVS_ERR_TAG_NOT_FOUND.
        /// </summary>
        WS_MISSING_TAG = 201,
        /// <summary>
        /// Shares 2001 with TVW_ERR_DATE_OUT_OF_RANGE.
        /// </summary>
        DATE_OUT_OF_RANGE = 2001,
        /// <summary>
        /// Shares 2005 with TVW_ERR_UNKNOWN_ALREADY_RESTORED.
        /// </summary>
        NO_UNKNOWN_TO_CHANGE = 2005,
        /// <summary>
        /// From 2101 to 2108 the values have no other name.
        /// </summary>
        USER_CANCELLED_EVENT = 2101,
        BAD_DATE = 2102,
        DIVIDE_BY_ZERO = 2103,
        NO_PAYMENTS = 2104, // no more amortization lines
        AMOUNT_ALREADY_PAID = 2105,
        INVALID_VALUE = 2106,
        WS_INVALID_TAG = 2107,
        WS_INVALID_TAG_VALUE = 2108,
    }
}
