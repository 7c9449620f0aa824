/*
 * Wraps a native financial-calculation library, reached through UnsafeNativeMethods, behind static
 * methods that take and return .NET types. Each wrapper forwards its arguments to the matching
 * Unmanaged_ call. Booleans are turned into TVConstant.TRUE/FALSE integers, enums are cast to int,
 * and text passes through StringBuilder buffers. Most wrappers hand the native status code to
 * CheckRetVal, which throws a ValidationException whose text comes from
 * GetStringResourceFromRetVal; a few pass chosen codes back unchecked or remap them to NOERROR.
 * WKS_Create yields the workspace handle that Doc_Create takes, and the other calls expect an
 * integer handle the caller already holds. The class keeps no state of its own beyond the
 * MAX_CUSTOM_GROUPS constant.
 */
namespace TValue6Engine2;

using Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.InteropServices;
using System.Text;
using TypeDefinitions;

/// <summary>
/// Static-only helper; callers invoke its methods directly, and most methods funnel their native
/// status through the private CheckRetVal helpers at the end.
/// </summary>
internal class MarshalManager
{
    /// <summary>
    /// Serves both as the array and unmanaged buffer length in CFM_CustomEventGroup_List and as the
    /// number quoted in CFM_CustomEventGroup_Add's limit message, so changing it changes both.
    /// </summary>
    public const int MAX_CUSTOM_GROUPS = 20;

    static void TestAppData()
    {
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
    }

    /// <summary>
    /// TestAppData runs first, then the native value is returned as-is with no status check, so the
    /// caller receives whatever the native side yields for id.
    /// </summary>
    public static int TVSVersion(int id)
    {
        TestAppData();
        return UnsafeNativeMethods.Unmanaged_TVSVersion(id);
    }

    /// <summary>
    /// No CheckRetVal here: a failure comes back as a return code rather than an exception, so the
    /// caller must test it before passing workspaceHandle on to Doc_Create.
    /// </summary>
    public static int WKS_Create(long custID, out int workspaceHandle)
    {
        return UnsafeNativeMethods.Unmanaged_WKS_Create(custID, out workspaceHandle);
    }

    /// <summary>
    /// Like WKS_Create, the native code is returned unchecked and nothing is thrown.
    /// </summary>
    public static int WKS_Delete(int workspaceHandle)
    {
        return UnsafeNativeMethods.Unmanaged_WKS_Delete(workspaceHandle);
    }

    /// <summary>
    /// Any non-zero native code throws, so a normal return always yields 0 and dt then holds the
    /// value the native side built from m, d and y.
    /// </summary>
    public static int Date_Create(out TVSDate dt, int m, int d, int y)
    {
        int result = UnsafeNativeMethods.Unmanaged_Date_Create(out dt, m, d, y);
        if (result != 0)
        {
            string strResource;
            // BAD_DATE gets its own fixed message; every other non-zero code is named through
            // GetStringResourceFromRetVal.
            if (result == (int)TVError.BAD_DATE)
            {
                strResource = "Bad date!!";
                strResource = string.Format(strResource, m, d, y);
            }
            else
            {
                // For a code r whose TVError member is named X, the message reads "X [Date_Create
                // r]".
                strResource = GetStringResourceFromRetVal("Date_Create", result);
            }
            throw new ValidationException(strResource);
        }
        return result;
    }

    /// <summary>
    /// A date the native side rejects is not an error here: BAD_DATE is replaced by today's month,
    /// day and year and the code is reset to NOERROR before the check, so only other failures
    /// throw.
    /// </summary>
    internal static int Date_MDY(ref TVSDate dt, out int m, out int d, out int y)
    {
        int result = UnsafeNativeMethods.Unmanaged_Date_MDY(ref dt, out m, out d, out y);
        // With an unreadable dt, the caller gets m, d and y equal to DateTime.Today's parts and a
        // NOERROR result.
        if (result == (int)TVError.BAD_DATE)
        {
            DateTime dtToday = DateTime.Today;
            m = dtToday.Month;
            d = dtToday.Day;
            y = dtToday.Year;
            result = (int)TVError.NOERROR;
        }
        CheckRetVal("Date_MDY", result);
        return result;
    }

    /// <summary>
    /// Standard pattern shared by most wrappers below: forward to native, throw ValidationException
    /// on any non-NOERROR code, otherwise return that code.
    /// </summary>
    internal static int Date_Compare(out TVSDate d1, out TVSDate d2)
    {
        int result = UnsafeNativeMethods.Unmanaged_Date_Compare(out d1, out d2);
        CheckRetVal("Date_Compare", result);
        return result;
    }

    internal static int Date_DaysSince1900(out TVSDate dt)
    {
        int result = UnsafeNativeMethods.Unmanaged_Date_DaysSince1900(out dt);
        CheckRetVal("Date_DaysSince1900", result);
        return result;
    }

    /// <summary>
    /// dt goes by ref, so the native call can write the shifted date back into the caller's
    /// variable; n is passed through unchanged.
    /// </summary>
    internal static int Date_AddPeriod(ref TVSDate dt, ref TVSPeriod per, int n)
    {
        int result = UnsafeNativeMethods.Unmanaged_Date_AddPeriod(ref dt, ref per, n);
        CheckRetVal("Date_AddPeriod", result);
        return result;
    }

    public static int Period_Create(out TVSPeriod per, TVSPeriodType period_type, int pcount)
    {
        // The enum is cast to int because the native signature takes a plain integer type.
        int result = UnsafeNativeMethods.Unmanaged_Period_Create(out per, (int)period_type, pcount);
        CheckRetVal("Period_Create", result);
        return result;
    }

    internal static int Period_TL(ref TVSPeriod per, out TVSPeriodType period_type, out int len)
    {
        int type;
        int result = UnsafeNativeMethods.Unmanaged_Period_TL(out per, out type, out len);
        // The cast does no range check, so a native value with no TVSPeriodType member arrives as
        // an unnamed enum value.
        period_type = (TVSPeriodType)type;
        CheckRetVal("Period_TL", result);
        return result;
    }

    public static int Rate_Create(out TVSRate rt, double rate, ref TVSPeriod p)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_Create(out rt, rate, ref p);
        CheckRetVal("Rate_Create", result);
        return result;
    }

    /// <summary>
    /// Fills both the rate value and its period from r through out parameters; both are written
    /// before the status check runs.
    /// </summary>
    internal static int Rate_VP(int cfmHandle, ref TVSRate r, out double rval, out TVSPeriod p)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_VP(cfmHandle, ref r, out rval, out p);
        CheckRetVal("Rate_VP", result);
        return result;
    }

    internal static int Rate_Nominal(int cfmHandle, ref TVSRate r, out double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_Nominal(cfmHandle, ref r, out rval);
        CheckRetVal("Rate_Nominal", result);
        return result;
    }

    internal static int Rate_Effective(int cfmHandle, ref TVSRate r, out double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_Effective(cfmHandle, ref r, out rval);
        CheckRetVal("Rate_Effective", result);
        return result;
    }

    internal static int Rate_SetEffective(int cfmHandle, ref TVSRate r, double rval)
    {
        // rval is a by-value parameter here but goes to native by ref, so any write the native
        // side makes lands on this local copy and never reaches the caller; the same holds for the
        // other Set rate wrappers.
        int result = UnsafeNativeMethods.Unmanaged_Rate_SetEffective(cfmHandle, ref r, ref rval);
        CheckRetVal("Rate_SetEffective", result);
        return result;
    }

    internal static int Rate_Periodic(int cfmHandle, ref TVSRate r, out double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_Periodic(cfmHandle, ref r, out rval);
        CheckRetVal("Rate_Periodic", result);
        return result;
    }

    internal static int Rate_SetPeriodic(int cfmHandle, ref TVSRate r, double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_SetPeriodic(cfmHandle, ref r, ref rval);
        CheckRetVal("Rate_SetPeriodic", result);
        return result;
    }

    internal static int Rate_Daily(int cfmHandle, ref TVSRate r, out double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_Daily(cfmHandle, ref r, out rval);
        CheckRetVal("Rate_Daily", result);
        return result;
    }

    internal static int Rate_SetDaily(int cfmHandle, ref TVSRate r, double rval)
    {
        int result = UnsafeNativeMethods.Unmanaged_Rate_SetDaily(cfmHandle, ref r, ref rval);
        CheckRetVal("Rate_SetDaily", result);
        return result;
    }

    internal static double Rate_Min(int cfmHandle)
    {
        // Returns the native double directly; there is no status code, so nothing is checked or
        // thrown.
        return UnsafeNativeMethods.Unmanaged_Rate_Min(cfmHandle);
    }

    internal static double Rate_Max(int cfmHandle)
    {
        return UnsafeNativeMethods.Unmanaged_Rate_Max(cfmHandle);
    }

    public static int Doc_Create(int workspaceHandle, out int documentHandle)
    {
        // workspaceHandle is the value WKS_Create produced; the new handle comes back in
        // documentHandle only when no exception is thrown.
        int result = UnsafeNativeMethods.Unmanaged_Doc_Create(workspaceHandle, out documentHandle);
        CheckRetVal("Doc_Create", result);
        return result;
    }

    public static int Doc_Delete(int documentHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_Doc_Delete(documentHandle);
        // TVS_ERR_BAD_HANDLE is returned to the caller instead of thrown, so deleting a handle the
        // native side no longer knows is tolerated; any other failure still throws.
        if (result == (int)TVError.TVS_ERR_BAD_HANDLE)
        {
            return result;
        }
        CheckRetVal("Doc_Delete", result);
        return result;
    }

    public static TVSDate DateTime_To_TVSDate(DateTime date)
    {
        // Date_Create throws on rejection, so tmp is returned only when the native side accepted
        // the month, day and year; the time-of-day part of date is never passed.
        Date_Create(out TVSDate tmp, date.Month, date.Day, date.Year);
        return tmp;
    }

    internal static int TVDocument_File_Load(int cfmHandle, string fname, out int fileVersion)
    {
        // The file name is copied into a StringBuilder for marshalling; fileVersion reports what
        // the native load read back.
        StringBuilder sBuilder = new StringBuilder(fname);
        int result = UnsafeNativeMethods.Unmanaged_TVDocument_File_Load(cfmHandle, sBuilder, out fileVersion);
        CheckRetVal("TVDocument_File_Load", result);
        return result;
    }

    internal static int TVDocument_File_Save(int cfmHandle, string fname, int fileVersion, bool isCheckOnly)
    {
        StringBuilder sBuilder = new StringBuilder(fname);
        // isCheckOnly is translated to the native TRUE/FALSE integers.
        int result = UnsafeNativeMethods.Unmanaged_TVDocument_File_Save(cfmHandle, sBuilder, fileVersion, isCheckOnly ? TVConstant.TRUE : TVConstant.FALSE);
        // USER_CANCELLED_EVENT escapes as a return value only on a real save; in check-only mode
        // the same code reaches CheckRetVal and throws.
        if (!isCheckOnly && result == (int)TVError.USER_CANCELLED_EVENT)
            return result;
        CheckRetVal("TVDocument_File_Save", result);
        return result;
    }

    public static int CFM_SetLine(int cfmHandle, int line, bool isNewLineAllowed = false)
    {
        // Setting to selected line
        if (line != 0)
        {
            // CFM_GetSize throws on its own failure, so size is only compared after a successful
            // read.
            CFM_GetSize(cfmHandle, out int size);
            if (size == line && !isNewLineAllowed)
            {
                // The message text is built from BAD_PARAMETER, giving "BAD_PARAMETER [CFM_SetLine
                // n]", where n is that code's number.
                throw new ArgumentException(GetStringResourceFromRetVal("CFM_SetLine", (int)TVError.BAD_PARAMETER));
            }
        }
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetLine(cfmHandle, line);
        CheckRetVal("CFM_SetLine", result);
        return result;
    }

    public static int CFM_SetAmount(int cfmHandle, double amt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetAmount(cfmHandle, amt);
        CheckRetVal("CFM_SetAmount", result);
        return result;
    }

    public static int CFM_SetDate(int cfmHandle, ref TVSDate dt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetDate(cfmHandle, ref dt);
        CheckRetVal("CFM_SetDate", result);
        return result;
    }

    public static int CFM_SetPaymentNumber(int cfmHandle, int nop)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetPaymentNumber(cfmHandle, nop);
        CheckRetVal("CFM_SetPaymentNumber", result);
        return result;
    }

    public static int CFM_SetPeriod(int cfmHandle, ref TVSPeriod p)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetPeriod(cfmHandle, ref p);
        CheckRetVal("CFM_SetPeriod", result);
        return result;
    }

    public static int CFM_SetRate(int cfmHandle, ref TVSRate r)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetRate(cfmHandle, ref r);
        CheckRetVal("CFM_SetRate", result);
        return result;
    }

    /// <summary>
    /// The native series alone cannot show PrincipalFirst, because CFM_SetSeries stores it as
    /// Normal plus a PIA allocation. When the native series reads 0, the PIA type is consulted and
    /// PrincipalFirst is reported if set. That extra query runs before this method's own status
    /// check, so its failure throws first.
    /// </summary>
    internal static int CFM_GetSeries(int cfmHandle, out TVSpecialSeriesType series)
    {
        int type;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetSeries(cfmHandle, out type);
        series = (TVSpecialSeriesType)type;
        if (series == 0)
        {
            CFM_GetPIAType(cfmHandle, out TVUSRuleAllocation tvUSRuleAllocation);
            if (tvUSRuleAllocation == TVUSRuleAllocation.PrincipalFirst)
            {
                series = TVSpecialSeriesType.PrincipalFirst;
            }
        }
        CheckRetVal("CFM_GetSeries", result);
        return result;
    }

    /// <summary>
    /// PrincipalFirst is stored as series Normal with the PIA allocation set to PrincipalFirst, and
    /// any other series resets the allocation to Normal. The PIA call happens before the series
    /// call, so a failing series call leaves the allocation already changed.
    /// </summary>
    public static int CFM_SetSeries(int cfmHandle, TVSpecialSeriesType series)
    {
        if (series == TVSpecialSeriesType.PrincipalFirst)
        {
            series = TVSpecialSeriesType.Normal;
            CFM_SetPIAType(cfmHandle, TVUSRuleAllocation.PrincipalFirst);
        }
        else
        {
            CFM_SetPIAType(cfmHandle, TVUSRuleAllocation.Normal);
        }
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetSeries(cfmHandle, (int)series);
        CheckRetVal("CFM_SetSeries", result);
        return result;
    }

    internal static int CFM_GetLoanDetail(int cfmHandle, out double pts, out double other, out int ppi_days)
    {
        // Points, other charges and the day count come back together; all three are written before
        // the check.
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetLoanDetail(cfmHandle, out pts, out other, out ppi_days);
        CheckRetVal("CFM_GetLoanDetail", result);
        return result;
    }

    internal static int CFM_SetLoanDetail(int cfmHandle, double pts, double other, int ppi_days)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetLoanDetail(cfmHandle, pts, other, ppi_days);
        CheckRetVal("CFM_SetLoanDetail", result);
        return result;
    }

    // unknowns
    internal static int CFM_SetAmountUnknown(int cfmHandle)
    {
        // Marks the amount as the field to be solved for on the current line; pair with
        // CFM_SetAmountUnknownWeight and CFM_Solve.
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetAmountUnknown(cfmHandle);
        CheckRetVal("CFM_SetAmountUnknown", result);
        return result;
    }

    internal static bool CFM_IsAmountUnknown(int cfmHandle, int line)
    {
        // This native call returns TRUE/FALSE itself instead of a status code, so the answer and
        // the error report share one integer.
        int result = UnsafeNativeMethods.Unmanaged_CFM_IsAmountUnknown(cfmHandle, line);
        bool fUnknown = (result == TVConstant.TRUE);
        // Anything other than TRUE or FALSE is treated as an error code and thrown; TRUE yields
        // true and FALSE yields false.
        if (result != TVConstant.FALSE && result != TVConstant.TRUE)
        {
            throw new ValidationException(GetStringResourceFromRetVal("CFM_IsAmountUnknown", result));
        }
        return fUnknown;
    }

    internal static int CFM_SetRateUnknown(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetRateUnknown(cfmHandle);
        CheckRetVal("CFM_SetRateUnknown", result);
        return result;
    }

    internal static bool CFM_IsRateUnknown(int cfmHandle, int line)
    {
        // Same TRUE/FALSE-or-error convention as CFM_IsAmountUnknown, applied to the rate field of
        // the given line.
        int result = UnsafeNativeMethods.Unmanaged_CFM_IsRateUnknown(cfmHandle, line);
        bool fUnknown = (result == TVConstant.TRUE);
        if (result != TVConstant.FALSE && result != TVConstant.TRUE)
        {
            throw new ValidationException(GetStringResourceFromRetVal("CFM_IsRateUnknown", result));
        }
        return fUnknown;
    }

    internal static int CFM_SetNumberUnknown(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetNumberUnknown(cfmHandle);
        CheckRetVal("CFM_SetNumberUnknown", result);
        return result;
    }

    internal static bool CFM_IsNumberUnknown(int cfmHandle, int line)
    {
        // Same convention again for the payment-count field; only an exact TRUE counts as unknown.
        int result = UnsafeNativeMethods.Unmanaged_CFM_IsNumberUnknown(cfmHandle, line);
        bool fUnknown = (result == TVConstant.TRUE);
        if (result != TVConstant.FALSE && result != TVConstant.TRUE)
        {
            throw new ValidationException(GetStringResourceFromRetVal("CFM_IsNumberUnknown", result));
        }
        return fUnknown;
    }

    internal static int CFM_SetAmountUnknownWeight(int cfmHandle, double weight)
    {
        // Sets the weight the native solver applies to the amount unknown; the value is forwarded
        // unvalidated.
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetAmountUnknownWeight(cfmHandle, weight);
        CheckRetVal("CFM_SetAmountUnknownWeight", result);
        return result;
    }

    public static int CFM_Solve(int cfmHandle)
    {
        // Runs the native solver over the handle's lines; a solver failure surfaces as a
        // ValidationException naming the TVError member.
        int result = UnsafeNativeMethods.Unmanaged_CFM_Solve(cfmHandle);
        CheckRetVal("CFM_Solve", result);
        return result;
    }

    /// <summary>
    /// isAprUndefined is true for any non-NOERROR code. REQUIRED_VALUE_MISSING and DIVIDE_BY_ZERO
    /// return normally, and every other failure throws. So on a normal return, isAprUndefined is
    /// true only alongside one of those two codes, and apr, loans, pmts and fc hold whatever the
    /// native side wrote.
    /// </summary>
    public static int CFM_ComputeAPR(int cfmHandle, out double apr, out double loans, out double pmts, out double fc, out Boolean isAprUndefined)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_ComputeAPR(cfmHandle, out apr, out loans, out pmts, out fc);
        int aprUndefined = (result == (int)TVError.NOERROR) ? TVConstant.FALSE : TVConstant.TRUE;
        isAprUndefined = (aprUndefined != TVConstant.FALSE);
        if (result != (int)TVError.REQUIRED_VALUE_MISSING && result != (int)TVError.DIVIDE_BY_ZERO)
        {
            CheckRetVal("CFM_ComputeAPR", result);
        }
        return result;
    }

    internal static int CFM_RestoreUnknown(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_RestoreUnknown(cfmHandle);
        // A TRUE return from native is renamed NO_UNKNOWN_TO_CHANGE before the check, so it is
        // reported under that error name rather than as the raw TRUE value.
        if (result == TVConstant.TRUE) result = (int)TVError.NO_UNKNOWN_TO_CHANGE;
        CheckRetVal("CFM_RestoreUnknown", result);
        return result;
    }

    internal static int CFM_GetEndDate(int cfmHandle, out TVSDate dt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetEndDate(cfmHandle, out dt);
        if (result != (int)TVError.NOERROR)
        {
            string strResource;
            // DATE_OUT_OF_RANGE gets a fixed message; other failures are named through
            // GetStringResourceFromRetVal, and only NOERROR returns normally.
            if (result == (int)TVError.DATE_OUT_OF_RANGE)
            {
                strResource = "EndDate out of range. ";
            }
            else
            {
                strResource = GetStringResourceFromRetVal("CFM_GetEndDate", result);
            }
            throw new ValidationException(strResource);
        }
        return result;
    }

    internal static int CFM_AmortMethod(int cfmHandle, TVConstants.TVComputeMethod method)
    {
        // The compute-method enum is cast to int for the native call; CFM_GetAmortMethod reads it
        // back the same way.
        int result = UnsafeNativeMethods.Unmanaged_CFM_AmortMethod(cfmHandle, (int)method);
        CheckRetVal("CFM_AmortMethod", result);
        return result;
    }

    public static int CFM_GetAmount(int cfmHandle, out double amt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetAmount(cfmHandle, out amt);
        CheckRetVal("CFM_GetAmount", result);
        return result;
    }

    internal static int CFM_GetStartDate(int cfmHandle, out TVSDate dt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetStartDate(cfmHandle, out dt);
        CheckRetVal("CFM_GetStartDate", result);
        return result;
    }

    internal static int CFM_GetPaymentNumber(int cfmHandle, out int nop)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetPaymentNumber(cfmHandle, out nop);
        CheckRetVal("CFM_GetPaymentNumber", result);
        return result;
    }

    internal static int CFM_GetPeriod(int cfmHandle, out TVSPeriod p)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetPeriod(cfmHandle, out p);
        CheckRetVal("CFM_GetPeriod", result);
        return result;
    }

    internal static int CFM_GetRate(int cfmHandle, out TVSRate r)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetRate(cfmHandle, out r);
        CheckRetVal("CFM_GetRate", result);
        return result;
    }

    internal static int CFM_Amortize(int cfmHandle)
    {
        // Builds the amortization schedule that Amort_SetLine and Amort_GetData then step through.
        int result = UnsafeNativeMethods.Unmanaged_CFM_Amortize(cfmHandle);
        CheckRetVal("CFM_Amortize", result);
        return result;
    }

    internal static int Amort_SetLine(int cfmHandle, int amort_line)
    {
        int result = UnsafeNativeMethods.Unmanaged_Amort_SetLine(cfmHandle, amort_line);
        CheckRetVal("Amort_SetLine", result);
        return result;
    }

    /// <summary>
    /// loanTotals and paymentTotals are allocated at the caller's counts, and their first elements
    /// are passed by ref so the native side sees contiguous buffers. numLoans and numPayments must
    /// each be at least 1, or indexing element 0 throws IndexOutOfRangeException. The counts are
    /// ref, so the native side can change them, but the arrays keep their allocated length.
    /// </summary>
    internal static int Amort_GetData(int cfmHandle, ref int numLoans, out double[] loanTotals, ref int numPayments,
        out double[] paymentTotals, out int event_id, out int event_type, out int sequence, out TVSDate dt,
        out TVSRate rt, out string memo, out int mask, out int data_size, ref double data)
    {
        loanTotals = new double[numLoans];
        paymentTotals = new double[numPayments];
        // The memo buffer capacity is Global.TV_MAX_MemoCharacters; memo is read from it even when
        // the call then fails.
        StringBuilder sBuilder = new StringBuilder(Global.TV_MAX_MemoCharacters);
        int result = UnsafeNativeMethods.Unmanaged_Amort_GetData(cfmHandle, ref numLoans,
            ref loanTotals[0], ref numPayments, ref paymentTotals[0], out event_id, out event_type, out sequence,
            out dt, out rt, sBuilder, out mask, out data_size, ref data);
        memo = sBuilder.ToString();
        // NOERROR and NO_PAYMENTS both return normally, so callers must test for NO_PAYMENTS
        // themselves; every other code throws through CheckRetVal.
        switch (result)
        {
            case (int)TVError.NOERROR:
                break;
            case (int)TVError.NO_PAYMENTS:
                break;
            default:
                CheckRetVal("Amort_GetData", result);
                break;
        }

        return result;
    }

    internal static int CFM_Balance(int cfmHandle, ref TVSDate dt, out double pbal, out double ibal)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Balance(cfmHandle, ref dt, out pbal, out ibal);
        // NOTHING_TO_AMORT is treated as success; pbal and ibal then hold whatever the native side
        // wrote, and the caller sees NOERROR.
        if (result == (int)TVError.NOTHING_TO_AMORT)
            result = (int)TVError.NOERROR;
        CheckRetVal("CFM_Balance", result);
        return result;
    }

    internal static int CFM_BalanceDate(int cfmHandle, out TVSDate dt, ref double amt)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_BalanceDate(cfmHandle, out dt, ref amt);
        // AMOUNT_ALREADY_PAID is folded into NOERROR, so the caller cannot tell it apart from an
        // ordinary success.
        if (result == (int)TVError.AMOUNT_ALREADY_PAID)
            result = (int)TVError.NOERROR;
        CheckRetVal("CFM_BalanceDate", result);
        return result;
    }

    internal static int CFM_GetAmortMethod(int cfmHandle, out TVConstants.TVComputeMethod method)
    {
        int tmpMethod;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetAmortMethod(cfmHandle, out tmpMethod);
        method = (TVConstants.TVComputeMethod)tmpMethod;
        CheckRetVal("CFM_GetAmortMethod", result);
        return result;
    }

    /// <summary>
    /// isShowRounding is true only for an exact TRUE. Any non-NOERROR code throws in CheckRetVal,
    /// so the boolean return is true on every normal return.
    /// </summary>
    internal static bool CFM_GetRoundingAmount(int cfmHandle, out double roundingAmount, out TVSDate roundingDate, out bool isShowRounding)
    {
        int tmpShowRounding;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetRoundingAmount(cfmHandle, out roundingAmount, out roundingDate, out tmpShowRounding);
        isShowRounding = (tmpShowRounding == TVConstant.TRUE);
        CheckRetVal("CFM_GetRoundingAmount", result);
        return result == (int)TVError.NOERROR;
    }


    /// <summary>
    /// Same shape as CFM_GetRoundingAmount: failures throw, so a normal return yields true; the
    /// three short arguments are forwarded unchanged.
    /// </summary>
    internal static bool CFM_ApplyRoundingAmount(int cfmHandle, short nTypeofAdjustment, short nSpecificLine, short nWhereToApply)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_ApplyRoundingAmount(cfmHandle, nTypeofAdjustment, nSpecificLine, nWhereToApply);
        CheckRetVal("CFM_ApplyRoundingAmount", result);
        return result == (int)TVError.NOERROR;
    }


    internal static int CFM_GetWholeDollarMode(int cfmHandle, out bool isWholeDollarOnly)
    {
        int tmpDollarMode;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetWholeDollarMode(cfmHandle, out tmpDollarMode);
        isWholeDollarOnly = (tmpDollarMode == TVConstant.TRUE);
        CheckRetVal("CFM_GetWholeDollarMode", result);
        return result;
    }

    internal static int CFM_SetWholeDollarMode(int cfmHandle, bool isWholeDollarOnly)
    {
        // The bool becomes the native TRUE/FALSE integer; CFM_GetWholeDollarMode reverses this,
        // treating only an exact TRUE as set.
        int fWholeDollarOnly = (isWholeDollarOnly) ? TVConstant.TRUE : TVConstant.FALSE;
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetWholeDollarMode(cfmHandle, fWholeDollarOnly);
        CheckRetVal("CFM_SetWholeDollarMode", result);
        return result;
    }

    /// <summary>
    /// The native integer is cast to TVYearLength without a range check; CFM_YearLength writes the
    /// same value back by casting to int.
    /// </summary>
    internal static int CFM_GetYearLength(int cfmHandle, out TVConstants.TVYearLength year_length)
    {
        int tmpYearLength;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetYearLength(cfmHandle, out tmpYearLength);
        year_length = (TVConstants.TVYearLength)tmpYearLength;
        CheckRetVal("CFM_GetYearLength", result);
        return result;
    }

    internal static int CFM_YearLength(int cfmHandle, TVConstants.TVYearLength days_per_year)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_YearLength(cfmHandle, (int)days_per_year);
        CheckRetVal("CFM_YearLength", result);
        return result;
    }

    /// <summary>
    /// The managed name differs from the native one (DateCountingMethod); errors are reported under
    /// the managed name.
    /// </summary>
    internal static int CFM_GetDateCounting(int cfmHandle, out TVConstants.TVDateCounting dateCounting)
    {
        int tmpDateCounting;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetDateCountingMethod(cfmHandle, out tmpDateCounting);
        dateCounting = (TVConstants.TVDateCounting)tmpDateCounting;
        CheckRetVal("CFM_GetDateCounting", result);
        return result;
    }

    internal static int CFM_SetDateCounting(int cfmHandle, TVConstants.TVDateCounting dateCounting)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetDateCountingMethod(cfmHandle, (int)dateCounting);
        CheckRetVal("CFM_SetDateCounting", result);
        return result;
    }

    /// <summary>
    /// Read-only view of the Canadian basis that CFM_SetAmortBasis sets together with the odd-days
    /// mode.
    /// </summary>
    internal static int CFM_GetCanadianQuotation(int cfmHandle, out TVConstants.TVCanadianBasis data)
    {
        int tmpData;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetCanadianQuotation(cfmHandle, out tmpData);
        data = (TVConstants.TVCanadianBasis)tmpData;
        CheckRetVal("CFM_GetCanadianQuotation", result);
        return result;
    }

    internal static int CFM_GetDailyMode(int cfmHandle, out TVConstants.TVCanadianOddDays data)
    {
        int tmpData;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetDailyMode(cfmHandle, out tmpData);
        data = (TVConstants.TVCanadianOddDays)tmpData;
        CheckRetVal("CFM_GetDailyMode", result);
        return result;
    }

    internal static int CFM_GetUnknownCount(int cfmHandle, out int data)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetUnknownCount(cfmHandle, out data);
        CheckRetVal("CFM_GetUnknownCount", result);
        return result;
    }

    internal static int CFM_GetUnknownField(int cfmHandle, out int data)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetUnknownField(cfmHandle, out data);
        CheckRetVal("CFM_GetUnknownField", result);
        return result;
    }

    /// <summary>
    /// Returns the value written to data rather than the native status code; CFM_SetLine reads it
    /// through the out parameter instead.
    /// </summary>
    internal static int CFM_GetSize(int cfmHandle, out int data)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetSize(cfmHandle, out data);
        CheckRetVal("CFM_GetSize", result);
        return data;
    }

    internal static int CFM_GetSeriesData(int cfmHandle, out double data1, out double data2, out double data3)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetSeriesData(cfmHandle, out data1, out data2, out data3);
        CheckRetVal("CFM_GetSeriesData", result);
        return result;
    }

    internal static int CFM_GetUnknownWeight(int cfmHandle, out double weight)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetUnknownWeight(cfmHandle, out weight);
        CheckRetVal("CFM_GetUnknownWeight", result);
        return result;
    }

    /// <summary>
    /// Compress and Expand act on every line, while CompressLine and ExpandLine take one line
    /// number; all four throw on any native failure.
    /// </summary>
    internal static int CFM_Compress(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Compress(cfmHandle);
        CheckRetVal("CFM_Compress", result);
        return result;
    }

    internal static int CFM_CompressLine(int cfmHandle, int line)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_CompressLine(cfmHandle, line);
        CheckRetVal("CFM_CompressLine", result);
        return result;
    }

    internal static int CFM_ExpandLine(int cfmHandle, int line)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_ExpandLine(cfmHandle, line);
        CheckRetVal("CFM_ExpandLine", result);
        return result;
    }

    internal static int CFM_Expand(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Expand(cfmHandle);
        CheckRetVal("CFM_Expand", result);
        return result;
    }

    /// <summary>
    /// CFM_Sort_All and CFM_Sort_StartDates only forward the handle; the ordering rule itself lives
    /// in native code.
    /// </summary>
    internal static int CFM_Sort_All(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Sort_All(cfmHandle);
        CheckRetVal("CFM_Sort_All", result);
        return result;
    }

    internal static int CFM_Sort_StartDates(int cfmHandle)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Sort_StartDates(cfmHandle);
        CheckRetVal("CFM_Sort_StartDates", result);
        return result;
    }

    /// <summary>
    /// Inserts a line at lineNumber; the line count that CFM_SetLine compares against changes after
    /// this call and after CFM_Delete.
    /// </summary>
    internal static int CFM_Insert(int cfmHandle, int lineNumber)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Insert(cfmHandle, lineNumber);
        CheckRetVal("CFM_Insert", result);
        return result;
    }

    internal static int CFM_Delete(int cfmHandle, int line)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_Delete(cfmHandle, line);
        CheckRetVal("CFM_Delete", result);
        return result;
    }

    internal static int CFM_SetSeriesData(int cfmHandle, double data1, double data2, double data3)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetSeriesData(cfmHandle, data1, data2, data3);
        CheckRetVal("CFM_SetSeriesData", result);
        return result;
    }

    /// <summary>
    /// Each ref string is copied into its own StringBuilder, so anything the native side writes
    /// into the builders is not copied back, and the caller's strings stay unchanged.
    /// </summary>
    internal static int CFM_SetUserEvents(int cfmHandle, ref string pUsrLoan, ref string pUsrPmnt, ref string pUsrDep, ref string pUsrWith)
    {
        StringBuilder strBuilderUsrLoan = new StringBuilder(pUsrLoan);
        StringBuilder strBuilderUsrPmnt = new StringBuilder(pUsrPmnt);
        StringBuilder strBuilderUsrDep = new StringBuilder(pUsrDep);
        StringBuilder strBuilderUsrWith = new StringBuilder(pUsrWith);
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetUserEvents(cfmHandle, strBuilderUsrLoan, strBuilderUsrPmnt, strBuilderUsrDep, strBuilderUsrWith);
        CheckRetVal("CFM_SetUserEvents", result);
        return result;
    }

    internal static int CFM_GetLabelSize(int cfmHandle)
    {
        return UnsafeNativeMethods.Unmanaged_CFM_GetLabelSize(cfmHandle);
    }

    internal static int CFM_GetLabel(int cfmHandle, out string szLabel)
    {
        // The buffer capacity is the reported label size plus 2; a label size of 10 gives a
        // capacity of 12. The size query itself is unchecked.
        StringBuilder sBuilder = new StringBuilder((CFM_GetLabelSize(cfmHandle) + 2));
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetLabel(cfmHandle, sBuilder);
        szLabel = sBuilder.ToString();
        CheckRetVal("CFM_GetLabel", result);
        return result;
    }

    internal static int CFM_SetLabel(int cfmHandle, ref string szLabel)
    {
        StringBuilder sBuilder = new StringBuilder(szLabel);
        // Labels of 2000 or more characters are cut to 1999 before the call; a 2500-character
        // label sends 1999 characters. szLabel itself is not altered.
        if (sBuilder.Length >= 2000)
        {
            sBuilder.Length = 1999;
        }
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetLabel(cfmHandle, sBuilder);
        CheckRetVal("CFM_SetLabel", result);
        return result;
    }

    internal static int CFM_SetAmortBasis(int cfmHandle, ref TVConstants.TVCanadianBasis canadian_basis,
        ref TVConstants.TVCanadianOddDays canadian_odd_days)
    {
        // Both ref arguments are only read and cast to int; nothing is written back to the caller.
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetAmortBasis(cfmHandle, (int)canadian_basis, (int)canadian_odd_days);
        CheckRetVal("CFM_SetAmortBasis", result);
        return result;
    }

    internal static int CFM_GetEventEx(int cfm_handle, out int nUserEventID)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetEventEx(cfm_handle, out nUserEventID);

        CheckRetVal("CFM_GetEventEx", result);
        return result;
    }

    public static int CFM_SetEventEx(int cfm_handle, int nUserEventID)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetEventEx(cfm_handle, nUserEventID);

        CheckRetVal("CFM_SetEventEx", result);
        return result;
    }

    /// <summary>
    /// The two bools become TRUE/FALSE integers, while baseType goes to native as the enum itself;
    /// the new ID arrives in nEventID.
    /// </summary>
    internal static int CFM_CustomEvent_Add(int cfm_handle, out int nEventID, string szEventName,
        TVConstants.TVCustomEventBaseType baseType, bool isInAmortSchedule, bool isEditable, int nGroupID)
    {
        StringBuilder sEventName = new StringBuilder(szEventName);
        int result = UnsafeNativeMethods.Unmanaged_CustomEvent_Add(cfm_handle, out nEventID, sEventName,
            baseType, (isInAmortSchedule) ? TVConstant.TRUE : TVConstant.FALSE,
            (isEditable) ? TVConstant.TRUE : TVConstant.FALSE, nGroupID);
        CheckRetVal("CFM_CustomEvent_Add", result);
        return result;
    }

    internal static int CFM_CustomEvent_Get(int cfm_handle, int nEventID, out string szEventName,
        out TVConstants.TVCustomEventBaseType baseType, out bool isInAmortSchedule, out bool isEditable, out int nGroupID)
    {
        // The name buffer starts at a capacity of 32 and is passed by ref, letting the native side
        // hand back a builder.
        StringBuilder sbEventName = new StringBuilder(32);
        int resInAmortSchedule, resIsEditable;
        int result = UnsafeNativeMethods.Unmanaged_CustomEvent_Get(cfm_handle, nEventID, ref sbEventName, out baseType,
            out resInAmortSchedule, out resIsEditable, out nGroupID);
        szEventName = sbEventName.ToString();
        isInAmortSchedule = (resInAmortSchedule == TVConstant.TRUE);
        isEditable = (resIsEditable == TVConstant.TRUE);
        // INVALID_VALUE, CUSTOM_EVENT_NOT_FOUND and INVALID_EVENT_GROUP return normally, so a
        // lookup of an absent event yields a code plus whatever output values were written; other
        // failures throw.
        if (result != (int)TVError.INVALID_VALUE
            && result != (int)TVError.CUSTOM_EVENT_NOT_FOUND
            && result != (int)TVError.INVALID_EVENT_GROUP)
        {
            CheckRetVal("CFM_CustomEvent_Get", result);
        }
        return result;
    }

    internal static int CFM_CustomEvent_Update(int cfm_handle, int nEventID, string szEventName,
        TVConstants.TVCustomEventBaseType baseType, bool isInAmortSchedule, bool isEditable, int nGroupID)
    {
        StringBuilder sbEventName = new StringBuilder(szEventName);
        int resInAmortSchedule = (isInAmortSchedule) ? TVConstant.TRUE : TVConstant.FALSE;
        int resIsEditable = (isEditable) ? TVConstant.TRUE : TVConstant.FALSE;
        int result = UnsafeNativeMethods.Unmanaged_CustomEvent_Update(cfm_handle, nEventID, sbEventName, baseType, resInAmortSchedule,
            resIsEditable, nGroupID);
        CheckRetVal("CFM_CustomEvent_Update", result);
        return result;
    }

    internal static int CFM_CustomEvent_Delete(int cfm_handle, int nEventID)
    {
        int result = UnsafeNativeMethods.Unmanaged_CustomEvent_Delete(cfm_handle, nEventID);
        // CUSTOM_EVENT_LOCKED is returned rather than thrown, so callers must test for it to know
        // the event was not deleted.
        if (result != (int)TVError.CUSTOM_EVENT_LOCKED)
        {
            CheckRetVal("CFM_CustomEvent_Delete", result);
        }
        return result;
    }

    /// <summary>
    /// Both arrays are resized to Global.MAX_CUST_EVENTS and copied into CoTaskMem buffers of that
    /// many ints, since Marshal.SizeOf of an int is 4 bytes each. The native call updates counts
    /// and pointers by ref. Only the reported count is copied back, each buffer is freed, and the
    /// array shrinks to that count, so a count of 3 leaves a 3-element array and 0 leaves an empty
    /// one.
    /// </summary>
    internal static int CFM_CustomEvent_List(int cfm_handle, int nGroupID, ref int[] aLoanEvents, ref int[] aPaymentEvents)
    {
        int nLoanEvents = Global.MAX_CUST_EVENTS;
        int nPayEvents = Global.MAX_CUST_EVENTS;
        Array.Resize(ref aLoanEvents, nLoanEvents);
        Array.Resize(ref aPaymentEvents, nPayEvents);

        IntPtr intPtrLoanEvents = Marshal.AllocCoTaskMem(Marshal.SizeOf(nLoanEvents) * nLoanEvents);
        Marshal.Copy(aLoanEvents, 0, intPtrLoanEvents, nLoanEvents);
        IntPtr intPtrPayEvents = Marshal.AllocCoTaskMem(Marshal.SizeOf(nPayEvents) * nPayEvents);
        Marshal.Copy(aPaymentEvents, 0, intPtrPayEvents, nPayEvents);

        // The pointers are ref, so whatever pointer the native side leaves in them is what is read
        // from and then released with FreeCoTaskMem.
        int result = UnsafeNativeMethods.Unmanaged_CustomEvent_List(cfm_handle, ref nLoanEvents, ref intPtrLoanEvents,
            ref nPayEvents, ref intPtrPayEvents, nGroupID);
        if (nLoanEvents > 0)
            Marshal.Copy(intPtrLoanEvents, aLoanEvents, 0, nLoanEvents);
        Marshal.FreeCoTaskMem(intPtrLoanEvents);
        Array.Resize(ref aLoanEvents, nLoanEvents);

        if (nPayEvents > 0)
            Marshal.Copy(intPtrPayEvents, aPaymentEvents, 0, nPayEvents);
        Marshal.FreeCoTaskMem(intPtrPayEvents);
        Array.Resize(ref aPaymentEvents, nPayEvents);

        // The status is checked only after both buffers are freed and the arrays resized; errors
        // are reported under the label CFM_CustomEvent_Number.
        CheckRetVal("CFM_CustomEvent_Number", result);
        return result;
    }

    internal static int CFM_CustomEventGroup_Add(int cfm_handle, out int groupID, string groupName,
        TVConstants.TVCustomGroupType groupType, bool include, bool isEditable)
    {
        StringBuilder sbGroupName = new StringBuilder(groupName);
        int result = UnsafeNativeMethods.Unmanaged_CustomEventGroup_Add(cfm_handle, out groupID, sbGroupName, (int)groupType,
            (include) ? TVConstant.TRUE : TVConstant.FALSE, (isEditable) ? TVConstant.TRUE : TVConstant.FALSE);
        // Hitting the group limit throws IndexOutOfRangeException rather than ValidationException,
        // with the text "Up to 20 groups are supported." taken from MAX_CUSTOM_GROUPS.
        if (result == (int)TVError.CUSTOM_EVENTGROUP_LIMIT)
        {
            throw new IndexOutOfRangeException(string.Format("Up to {0} groups are supported.", MAX_CUSTOM_GROUPS));
        }

        // The read-back runs before the add's own status check, so a failure inside
        // CFM_CustomEventGroup_Get's check can throw first.
        CFM_CustomEventGroup_Get(cfm_handle, groupID, out groupName, out groupType, out include, out isEditable);
        CheckRetVal("CFM_CustomEventGroup_Add", result);
        return result;
    }

    internal static int CFM_CustomEventGroup_Get(int cfm_handle, int groupID, out string groupName,
        out TVConstants.TVCustomGroupType groupType, out bool include, out bool isEditable)
    {
        int resInclude, resIsEditable, resGroupType;
        // Same 32-capacity by-ref name buffer and same three tolerated codes as
        // CFM_CustomEvent_Get; the group type is cast from int without a range check.
        StringBuilder sbGroupName = new StringBuilder(32);
        int result = UnsafeNativeMethods.Unmanaged_CustomEventGroup_Get(cfm_handle, groupID, ref sbGroupName,
            out resGroupType, out resInclude, out resIsEditable);
        include = (resInclude == TVConstant.TRUE);
        isEditable = (resIsEditable == TVConstant.TRUE);
        groupName = sbGroupName.ToString();
        groupType = (TVConstants.TVCustomGroupType)resGroupType;
        if (result != (int)TVError.INVALID_VALUE
            && result != (int)TVError.CUSTOM_EVENT_NOT_FOUND
            && result != (int)TVError.INVALID_EVENT_GROUP)
        {
            CheckRetVal("CFM_CustomEventGroup_Get", result);
        }
        return result;
    }

    internal static int CFM_CustomEventGroup_Update(int cfm_handle, int groupID, string groupName,
        TVConstants.TVCustomGroupType groupType, bool include, bool isEditable)
    {
        StringBuilder sbGroupName = new StringBuilder(groupName);
        int result = UnsafeNativeMethods.Unmanaged_CustomEventGroup_Update(cfm_handle, groupID, sbGroupName, (int)groupType,
            (include) ? TVConstant.TRUE : TVConstant.FALSE, (isEditable) ? TVConstant.TRUE : TVConstant.FALSE);
        CheckRetVal("CFM_CustomEventGroup_Update", result);
        return result;
    }

    internal static int CFM_CustomEventGroup_Delete(int cfm_handle, int groupID)
    {
        int result = UnsafeNativeMethods.Unmanaged_CustomEventGroup_Delete(cfm_handle, groupID);
        // As with event deletion, CUSTOM_EVENT_LOCKED comes back as a return code instead of an
        // exception.
        if (result != (int)TVError.CUSTOM_EVENT_LOCKED)
        {
            CheckRetVal("CFM_CustomEventGroup_Delete", result);
        }
        return result;
    }

    internal static int CFM_CustomEventGroup_List(int cfm_handle, ref int groupCount, ref int[] aGroups)
    {
        // The caller's groupCount is overwritten with MAX_CUSTOM_GROUPS before the call, so its
        // incoming value never reaches native code.
        groupCount = MAX_CUSTOM_GROUPS;
        Array.Resize(ref aGroups, MAX_CUSTOM_GROUPS);

        IntPtr intPtrGroups = Marshal.AllocCoTaskMem(Marshal.SizeOf(groupCount) * MAX_CUSTOM_GROUPS);
        Marshal.Copy(aGroups, 0, intPtrGroups, groupCount);

        // The native side reports the real count in groupCount; if it reports 4, four ints are
        // copied and aGroups is resized to length 4.
        int result = UnsafeNativeMethods.Unmanaged_CustomEventGroup_List(cfm_handle, ref groupCount, ref intPtrGroups);

        if (groupCount > 0)
        {
            Marshal.Copy(intPtrGroups, aGroups, 0, groupCount);
        }
        Marshal.FreeCoTaskMem(intPtrGroups);
        Array.Resize(ref aGroups, groupCount);

        // As in the event list, the check follows the buffer release, and errors carry the label
        // CFM_CustomEventGroup_Number.
        CheckRetVal("CFM_CustomEventGroup_Number", result);
        return result;
    }

    internal static int CFM_GetMemo(int cfmHandle, out string szMemo)
    {
        // The memo buffer capacity is Global.TV_MAX_MemoCharacters, the same size Amort_GetData
        // uses for its memo.
        StringBuilder sBuilder = new StringBuilder(Global.TV_MAX_MemoCharacters);
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetMemo(cfmHandle, sBuilder);
        szMemo = sBuilder.ToString();
        CheckRetVal("CFM_GetMemo", result);
        return result;
    }

    internal static int CFM_SetMemo(int cfmHandle, ref string szMemo)
    {
        // The StringBuilder capacity argument is only an initial size; a longer memo is kept whole
        // and passed in full.
        StringBuilder sbMemo = new StringBuilder(szMemo, Global.TV_MAX_MemoCharacters);
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetMemo(cfmHandle, sbMemo);
        CheckRetVal("CFM_SetMemo", result);
        return result;
    }

    internal static int CFM_GetPIAType(int cfm_handle, out TVUSRuleAllocation tvUSRuleAllocation)
    {
        int prop;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetPIAType(cfm_handle, out prop);
        // The PIA allocation read here is the value that CFM_GetSeries and CFM_SetSeries use to
        // represent the PrincipalFirst series.
        tvUSRuleAllocation = (TVUSRuleAllocation)prop;
        CheckRetVal("CFM_GetPIAType", result);
        return result;
    }

    internal static int CFM_SetPIAType(int cfm_handle, TVUSRuleAllocation tvUSRuleAllocation)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetPIAType(cfm_handle, (int)tvUSRuleAllocation);
        CheckRetVal("CFM_SetPIAType", result);
        return result;
    }

    internal static int CFM_GetEOM(int cfm_handle, out TVConstants.TVDateLock EOMValue)
    {
        int prop;
        int result = UnsafeNativeMethods.Unmanaged_CFM_GetEOM(cfm_handle, out prop);
        EOMValue = (TVConstants.TVDateLock)prop;
        CheckRetVal("CFM_GetEOM", result);
        return result;
    }

    internal static int CFM_SetEOM(int cfm_handle, TVConstants.TVDateLock EOMValue)
    {
        int result = UnsafeNativeMethods.Unmanaged_CFM_SetEOM(cfm_handle, (int)EOMValue);
        CheckRetVal("CFM_SetEOM", result);
        return result;
    }

    /// <summary>
    /// Both dates are converted to TVSDate and passed by ref; the native results are converted back
    /// into the caller's variables before the status check, so the caller's dates are updated even
    /// when the check then throws.
    /// </summary>
    internal static int Report_Set_DateRange(int cfm_handle, bool isShowFullReport, ref DateTime ReportStartDate,
        ref DateTime ReportEndDate)
    {
        int fullReport = (isShowFullReport) ? TVConstant.TRUE : TVConstant.FALSE;
        TVSDate tmpStartDate = Conversion.DateTime_To_TVSDate(ReportStartDate);
        TVSDate tmpEndDate = Conversion.DateTime_To_TVSDate(ReportEndDate);
        int result = UnsafeNativeMethods.Unmanaged_Report_Set_DateRange(cfm_handle, ref fullReport, ref tmpStartDate, ref tmpEndDate);
        ReportStartDate = Conversion.TVSDate_To_DateTime(tmpStartDate);
        ReportEndDate = Conversion.TVSDate_To_DateTime(tmpEndDate);
        CheckRetVal("Report_Set_DateRange", result);
        return result;
    }

    /// <summary>
    /// Probes with a scratch buffer of the report tag length. WS_MISSING_TAG gives false.
    /// WS_INVALID_TAG and WS_INVALID_TAG_VALUE pass CheckRetVal_Tag, so those codes also yield
    /// true. Other failures throw.
    /// </summary>
    internal static bool TVS_TagExists(int cfm_handle, ref string tag)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbTmp = new StringBuilder(Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH);
        int result = UnsafeNativeMethods.Unmanaged_TVS_GetTag(cfm_handle, sbTag, sbTmp);
        if (result == (int)TVError.WS_MISSING_TAG) { return false; }
        CheckRetVal_Tag("TagExists", result, tag);
        return true;
    }

    internal static int TVS_CreateTag(int cfm_handle, ref string tag, ref string value)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbValue = new StringBuilder(value);
        int result = UnsafeNativeMethods.Unmanaged_TVS_CreateTag(cfm_handle, sbTag, sbValue);
        // The same two invalid-tag codes are returned rather than thrown, so callers must test the
        // result to know the tag was created.
        CheckRetVal_Tag("TVS_CreateTag", result, tag);
        return result;
    }

    internal static int TVS_DeleteTag(int cfm_handle, ref string tag)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        int result = UnsafeNativeMethods.Unmanaged_TVS_DeleteTag(cfm_handle, sbTag);
        CheckRetVal_Tag("TVS_DeleteTag", result, tag);
        return result;
    }

    internal static int TVS_GetTag(int cfm_handle, ref string tag, out string value)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        // The value buffer capacity is Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH, and value is read
        // from it even for a tolerated invalid-tag code.
        StringBuilder sbValue = new StringBuilder(Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH);
        int result = UnsafeNativeMethods.Unmanaged_TVS_GetTag(cfm_handle, sbTag, sbValue);
        value = sbValue.ToString();
        CheckRetVal_Tag("TVS_GetTag", result, tag);
        return result;
    }

    internal static int TVS_SetTag(int cfm_handle, ref string tag, ref string value)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbValue = new StringBuilder(value);
        int result = UnsafeNativeMethods.Unmanaged_TVS_SetTag(cfm_handle, sbTag, sbValue);
        CheckRetVal_Tag("TVS_SetTag", result, tag);
        return result;
    }

    /// <summary>
    /// Same probe as TVS_TagExists, but against the workspace-level tag store via the workspace
    /// getter.
    /// </summary>
    internal static bool TVS_WorkspaceTagExists(int cfm_handle, ref string tag)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbValue = new StringBuilder(Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH);
        int result = UnsafeNativeMethods.Unmanaged_TVS_GetTagWorkspace(cfm_handle, sbTag, sbValue);
        if (result == (int)TVError.WS_MISSING_TAG) { return false; }
        CheckRetVal_Tag("WorkspaceTagExists", result, tag);
        return true;
    }

    internal static int TVS_DeleteWorkspaceTag(int cfm_handle, ref string tag)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        int result = UnsafeNativeMethods.Unmanaged_TVS_DeleteWorkspaceTag(cfm_handle, sbTag);
        CheckRetVal_Tag("TVS_WorkspaceDeleteTag", result, tag);
        return result;
    }

    internal static int TVS_GetTagWorkspace(int cfm_handle, ref string tag, out string value)
    {
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbValue = new StringBuilder(Global.TV_MAX_REPORT_OPTIONS_TAG_LENGTH);
        int result = UnsafeNativeMethods.Unmanaged_TVS_GetTagWorkspace(cfm_handle, sbTag, sbValue);
        // A missing workspace tag yields a null value and the raw WS_MISSING_TAG code with no
        // check; every other code goes through CheckRetVal_Tag.
        value = (result != (int)TVError.WS_MISSING_TAG) ? sbValue.ToString() : null;
        if (result != (int)TVError.WS_MISSING_TAG) { CheckRetVal_Tag("TVS_WorkspaceGetTag", result, tag); }
        return result;
    }

    internal static int TVS_SetTagWorkspace(int cfm_handle, ref string tag, ref string value, bool allowCreate)
    {
        // allowCreate is passed on as TRUE/FALSE, letting the native setter add a tag that does
        // not yet exist.
        int allowCreateInt = (allowCreate) ? TVConstant.TRUE : TVConstant.FALSE;
        StringBuilder sbTag = new StringBuilder(tag);
        StringBuilder sbValue = new StringBuilder(value);
        int result = UnsafeNativeMethods.Unmanaged_TVS_SetTagWorkspace(cfm_handle, sbTag, sbValue, allowCreateInt);
        CheckRetVal_Tag("TVS_WorkspaceSetTag", result, tag);
        return result;
    }

    internal static void TVS_DumpTags(int cfm_handle)
    {
        // Returns nothing; the only observable outcome here is whether a ValidationException is
        // thrown.
        int result = UnsafeNativeMethods.Unmanaged_TVS_DumpTags(cfm_handle);
        CheckRetVal("TVS_DumpTags", result);
    }
    public static string GetBuildDateTime()
    {
        // Fixed 100-character buffer; the native return value is ignored and the buffer's text is
        // returned as-is.
        StringBuilder sb = new StringBuilder(100);
        UnsafeNativeMethods.Unmanaged_Build_DateTime(sb);
        return sb.ToString();
    }

    public static int Import(int documentHandle, int fileType, string jsonText)
    {
        // Only TYPE_JSON is handled; any other fileType throws a plain Exception before native
        // code runs.
        if (TVConstants.TYPE_JSON == fileType)
        {
            var sb = new StringBuilder(jsonText);
            // The length passed is jsonText's character count, not its encoded byte count.
            int textLength = jsonText.Length;

            // Call the unmanaged function to import the data
            int result = UnsafeNativeMethods.Unmanaged_JSON_Import(documentHandle, sb, textLength);

            CheckRetVal("Import", result);
            return result;
        }
        throw new Exception("Import failed. Invalid fileType.");
    }

    public static int Export(int documentHandle, int fileType, out string jsonText, out int bufferSize)
    {
        if (TVConstants.TYPE_JSON == fileType)
        {
            // The buffer capacity is TVConstants.TYPE_JSON_MAX, and bufferSize starts at 0 and
            // goes by ref so the native side can report the size it used.
            var buffer = new StringBuilder(TVConstants.TYPE_JSON_MAX);
            bufferSize = 0;
            int result = UnsafeNativeMethods.Unmanaged_JSON_Export(documentHandle, buffer, ref bufferSize);

            jsonText = buffer.ToString();
            CheckRetVal("Export", result);
            return result;
        }
        throw new Exception("Export failed. Invalid fileType.");
    }

    public static int ErrorString(int documentHandle, out string errorString)
    {
        var error = new StringBuilder(TVConstants.MAX_MESSAGE);
        // MAX_MESSAGE sets both the buffer capacity and the length argument, so the two stay in
        // step when one changes.
        int result = UnsafeNativeMethods.Unmanaged_ErrorString(documentHandle, error, TVConstants.MAX_MESSAGE);
        errorString = error.ToString();
        CheckRetVal("ErrorString", result);
        return result;
    }

    public static int GetExpirationDate(int documentHandle, out DateTime dtExpiration)
    {
        TVSDate tvsDate;
        // There is no status check; the _d field is converted through TVDate.ToDateTime whatever
        // code came back.
        int result = UnsafeNativeMethods.Unmanaged_GetExpirationDate(documentHandle, out tvsDate);
        int expDate = tvsDate._d;
        dtExpiration = TVDate.ToDateTime(expDate);
        return result;
    }

    /// <summary>
    /// NOERROR yields an empty string. Any other code becomes "Name [Method code]", where Name is
    /// the TVError member or "Undefined Error" if none matches; a code c with no member, reported
    /// from CFM_Solve, gives "Undefined Error [CFM_Solve c]".
    /// </summary>
    internal static string GetStringResourceFromRetVal(string callingMethodName, int retVal)
    {
        if (retVal == (int)TVError.NOERROR) { return string.Empty; }
        var tmp = (TVError)retVal;
        string error = Enum.GetName(tmp.GetType(), tmp);
        string strVal = (error != null) ? error : "Undefined Error";
        return String.Format("{0} [{1} {2}]", strVal, callingMethodName, retVal);
    }

    /// <summary>
    /// Central gate for most wrappers: any code other than NOERROR becomes a ValidationException
    /// carrying the formatted name, method and number.
    /// </summary>
    private static void CheckRetVal(string callingMethod, int retVal)
    {
        if (retVal != (int)TVError.NOERROR)
        {
            throw new ValidationException(GetStringResourceFromRetVal(callingMethod, retVal));
        }
    }

    /// <summary>
    /// Like CheckRetVal, but WS_INVALID_TAG and WS_INVALID_TAG_VALUE also pass, which is why tag
    /// wrappers can return those codes normally.
    /// </summary>
    private static void CheckRetVal_Tag(string callingMethod, int retVal, string tag)
    {
        if (retVal != (int)TVError.NOERROR
            && retVal != (int)TVError.WS_INVALID_TAG && retVal != (int)TVError.WS_INVALID_TAG_VALUE)
        {
            throw new ValidationException(string.Format(GetStringResourceFromRetVal(callingMethod, retVal), tag));
        }
    }

}
