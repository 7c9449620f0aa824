/*
 * Declares managed entry points into the native tvalue6.dll library through P/Invoke, with one
 * static extern method per exported function, each using the stdcall convention and ANSI strings.
 * Callers get integer handles (a workspace from WKS_Create, a document from Doc_Create, and the
 * cfmHandle that most functions take) and pass them back into later calls, so the native library
 * holds all the state. Several getters and setters take no row index, so the row they act on is
 * held natively, and the matching SetLine declarations are the means of choosing it. Text travels
 * through caller-sized StringBuilder buffers. Parameters declared as a single ref int or ref
 * double carry only one address.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Text;

namespace TValue6Engine2
{
    /// <summary>
    /// Holds only static members and no instance fields, so the only state is what sits behind the
    /// native handles. Because the class is internal, these raw calls can be reached only from
    /// inside this assembly.
    /// </summary>
    internal class UnsafeNativeMethods
    {
        /// <summary>
        /// A bare file name with no directory, so the platform's DLL search order decides which
        /// copy loads. The library is loaded on the first call to any member, and if it cannot be
        /// found, that call throws DllNotFoundException. A missing export shows up as
        /// EntryPointNotFoundException only when that particular method is first called.
        /// </summary>
        const string dllPath = "tvalue6.dll";

        #region Configuration Functions

        /// <summary>
        /// Takes an id by value and has no out parameter, so anything it reports comes back only as
        /// the int return value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVSVersion")]
        internal static extern int Unmanaged_TVSVersion(int id);

        /// <summary>
        /// The StringBuilder is marshaled as a null-terminated ANSI string, converted with the
        /// system code page, so characters outside that code page may be replaced. jsonTextSize is
        /// passed by value beside it, and the native side gets only a pointer, so the caller must
        /// supply a size that matches the text it sends.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "JSON_Import")]
        internal static extern int Unmanaged_JSON_Import(int cfmHandle,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder jsonText,
                                                              int jsonTextSize);

        /// <summary>
        /// jsonTextSize goes by ref, so the native side can read the size the caller offers and
        /// write back a different one. The marshaler allocates the native buffer from the builder's
        /// Capacity, so Capacity must be at least the offered size, or the native write can run
        /// past the buffer.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "JSON_Export")]
        internal static extern int Unmanaged_JSON_Export(int cfmHandle,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder jsonText,
                                                              ref int jsonTextSize);

        /// <summary>
        /// Fills a caller-allocated buffer whose length is given separately in textSize. Keeping
        /// textSize no larger than the builder's Capacity keeps the native write inside the buffer
        /// the marshaler allocated.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "ErrorString")]
        internal static extern int Unmanaged_ErrorString(int cfmHandle,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder errorString,
                                                              int textSize);
        #endregion

        #region Internal Functions

        /// <summary>
        /// custID is a 64-bit C# long. workspaceHandle is out, so the caller's variable needs no
        /// starting value. This is the only declaration here that yields a workspace handle, and
        /// Doc_Create needs one.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "WKS_Create")]
        internal static extern int Unmanaged_WKS_Create(long custID, out int workspaceHandle);

        /// <summary>
        /// Takes the handle by value, so the caller's variable still holds the old number
        /// afterwards; nothing in the type system stops that stale int from being passed again.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "WKS_Delete")]
        internal static extern int Unmanaged_WKS_Delete(int workspaceHandle);

        /// <summary>
        /// Month, day and year are separate ints in m, d, y order, so swapping month and day still
        /// compiles without a warning. The finished date comes back through out, so its previous
        /// contents are not sent in.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Date_Create")]
        internal static extern int Unmanaged_Date_Create(out TypeDefinitions.TVSDate dt, int m, int d, int y);

        /// <summary>
        /// Takes the date by ref and splits it into three out ints in the same m, d, y order that
        /// Date_Create accepts, so values read here can be passed back to Date_Create unchanged.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Date_MDY")]
        internal static extern int Unmanaged_Date_MDY(ref TypeDefinitions.TVSDate dt, out int m, out int d, out int y);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Date_Compare")]
        internal static extern int Unmanaged_Date_Compare(out TypeDefinitions.TVSDate d1, out TypeDefinitions.TVSDate d2);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Date_DaysSince1900")]
        internal static extern int Unmanaged_Date_DaysSince1900(out TypeDefinitions.TVSDate dt);

        /// <summary>
        /// Both the date and the period are passed by address through ref, so the date the caller
        /// holds can come back changed. n is a plain int count.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Date_AddPeriod")]
        internal static extern int Unmanaged_Date_AddPeriod(ref TypeDefinitions.TVSDate dt, ref TypeDefinitions.TVSPeriod per, int n);

        /// <summary>
        /// The period type and count are raw ints, so no managed-side check limits them to valid
        /// codes; any range rule is enforced natively, if at all.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Period_Create")]
        internal static extern int Unmanaged_Period_Create(out TypeDefinitions.TVSPeriod per, int period_type, int pcount);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Period_TL")]
        internal static extern int Unmanaged_Period_TL(out TypeDefinitions.TVSPeriod per, out int period_type, out int len);

        /// <summary>
        /// The rate is a double passed by value and the period is passed by address. The built rate
        /// comes back in rt through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Create")]
        internal static extern int Unmanaged_Rate_Create(out TypeDefinitions.TVSRate rt, double rate, ref TypeDefinitions.TVSPeriod p);

        /// <summary>
        /// Two managed overloads share this name. This one binds the export that takes no handle,
        /// and the next binds Rate_VP6 with a leading cfmHandle. C# picks between them by argument
        /// list, so adding or dropping the handle argument silently switches which native function
        /// runs.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_VP")]
        internal static extern int Unmanaged_Rate_VP(ref TypeDefinitions.TVSRate r, out double rval, out TypeDefinitions.TVSPeriod p);

        /// <summary>
        /// Gives the same three results as the overload without a handle, but goes through a
        /// document handle. The managed name drops the 6 suffix, so the EntryPoint string is the
        /// only place the real export name appears.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_VP6")]
        internal static extern int Unmanaged_Rate_VP(int cfmHandle,
                                                    ref TypeDefinitions.TVSRate r, out double rval,
                                                    out TypeDefinitions.TVSPeriod p);

        /// <summary>
        /// As with every Rate_*6 binding, the managed name omits the suffix that EntryPoint keeps.
        /// The rate goes in by ref and the single value comes back through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Nominal6")]
        internal static extern int Unmanaged_Rate_Nominal(int cfmHandle, ref TypeDefinitions.TVSRate r, out double rval);

        /// <summary>
        /// Same shape as the nominal getter: a handle, the rate by address, and one double out.
        /// Only the export name tells them apart.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Effective6")]
        internal static extern int Unmanaged_Rate_Effective(int cfmHandle, ref TypeDefinitions.TVSRate r, out double rval);

        /// <summary>
        /// Unlike the getter, rval is ref rather than out, so the caller's value is passed in by
        /// address. The rate r is also ref, which lets the native side change the caller's copy.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_SetEffective6")]
        internal static extern int Unmanaged_Rate_SetEffective(int cfmHandle, ref TypeDefinitions.TVSRate r, ref double rval);

        /// <summary>
        /// Getter half of a pair with Rate_SetPeriodic6: out here, ref there, for the same double.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Periodic6")]
        internal static extern int Unmanaged_Rate_Periodic(int cfmHandle, ref TypeDefinitions.TVSRate r, out double rval);

        /// <summary>
        /// Setter half: both the rate and the new value are passed by address, so the caller must
        /// hold them in variables rather than pass literals.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_SetPeriodic6")]
        internal static extern int Unmanaged_Rate_SetPeriodic(int cfmHandle, ref TypeDefinitions.TVSRate r, ref double rval);

        /// <summary>
        /// Daily getter in the same out pattern as the effective and periodic getters.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Daily6")]
        internal static extern int Unmanaged_Rate_Daily(int cfmHandle, ref TypeDefinitions.TVSRate r, out double rval);

        /// <summary>
        /// Daily setter in the same ref pattern as the other Rate_Set*6 calls.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_SetDaily6")]
        internal static extern int Unmanaged_Rate_SetDaily(int cfmHandle, ref TypeDefinitions.TVSRate r, ref double rval);

        /// <summary>
        /// Returns the double directly with no separate int result, so these four bound functions
        /// (Rate_Min, Rate_Max and their *6 forms) give back nothing except the value itself.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Min")]
        internal static extern double Unmanaged_Rate_Min();

        /// <summary>
        /// Overload bound to Rate_Min6. Whether a handle is passed is all that decides between this
        /// and the overload with no parameters.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Min6")]
        internal static extern double Unmanaged_Rate_Min(int cfmHandle);

        /// <summary>
        /// Upper-bound counterpart of Rate_Min, with no handle and the value returned directly.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Max")]
        internal static extern double Unmanaged_Rate_Max();

        /// <summary>
        /// Handle-taking overload bound to Rate_Max6, chosen the same way as the Rate_Min pair.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Rate_Max6")]
        internal static extern double Unmanaged_Rate_Max(int cfmHandle);

        /// <summary>
        /// Takes only a line count and has no out parameter, so anything it produces arrives as the
        /// int return value. number_of_lines is a 64-bit long on the managed side, while
        /// CFM_CreateFromFile takes its extra_lines count as an int.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Create")]
        internal static extern int Unmanaged_CFM_Create(long number_of_lines);

        /// <summary>
        /// Needs a workspace handle from WKS_Create, and the new document handle arrives through
        /// out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Doc_Create")]
        internal static extern int Unmanaged_Doc_Create(int workspaceHandle, out int documentHandle);

        /// <summary>
        /// Takes the handle by value, so, as with WKS_Delete, the caller's variable keeps its old
        /// number afterwards.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Doc_Delete")]
        internal static extern int Unmanaged_Doc_Delete(int documentHandle);

        /// <summary>
        /// The file name is marshaled as ANSI text, so path characters outside the system code page
        /// may not reach the native side intact. An ordinary string has to be wrapped in a
        /// StringBuilder before the call.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_CreateFromFile")]
        internal static extern int Unmanaged_CFM_CreateFromFile([MarshalAs(UnmanagedType.LPStr)] StringBuilder fname, int extra_lines);

        /// <summary>
        /// These file calls share one pattern: a handle, then a path as ANSI text in a
        /// StringBuilder. The int return is the only result.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_ReadTValue5File")]
        internal static extern int Unmanaged_CFM_ReadTValue5File(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fname);

        /// <summary>
        /// Writes through the same handle-and-path pattern as the read calls above.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_WriteToFile")]
        internal static extern int Unmanaged_CFM_WriteToFile(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fname);

        /// <summary>
        /// Writing counterpart of CFM_ReadTValue5File, with the same parameter shape.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_WriteTValue5File")]
        internal static extern int Unmanaged_CFM_WriteTValue5File(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fname);

        /// <summary>
        /// nFileVersion comes back through out, and TVDocument_File_Save takes an nFileVersion by
        /// value, so the value read here can be handed straight to the save call.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_File_Load")]
        internal static extern int Unmanaged_TVDocument_File_Load(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fname, out int nFileVersion);

        /// <summary>
        /// nCheckOnly is a plain int flag, not a bool, so no boolean marshaling conversion happens.
        /// What a given value changes is decided natively.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_File_Save")]
        internal static extern int Unmanaged_TVDocument_File_Save(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder fname, int nFileVersion, int nCheckOnly);

        /// <summary>
        /// The setters and getters that follow take no line argument, so the line they act on is
        /// held natively. This call and CFM_GetCurrentLine are the declared ways to set and read
        /// that position, so set it before calling them.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetLine")]
        internal static extern int Unmanaged_CFM_SetLine(int cfmHandle, int line);

        /// <summary>
        /// The amount is a double passed by value, and the line it applies to is the one chosen by
        /// CFM_SetLine.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetAmount")]
        internal static extern int Unmanaged_CFM_SetAmount(int cfmHandle, double amt);

        /// <summary>
        /// The date is passed by address through ref, and the native current line decides where it
        /// lands.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetDate")]
        internal static extern int Unmanaged_CFM_SetDate(int cfmHandle, ref TypeDefinitions.TVSDate dt);

        /// <summary>
        /// nop is a plain int passed by value. CFM_GetPaymentNumber reads it back through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetPaymentNumber")]
        internal static extern int Unmanaged_CFM_SetPaymentNumber(int cfmHandle, int nop);

        /// <summary>
        /// The period is passed by address; its getter CFM_GetPeriod returns one through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetPeriod")]
        internal static extern int Unmanaged_CFM_SetPeriod(int cfmHandle, ref TypeDefinitions.TVSPeriod p);

        /// <summary>
        /// The rate is passed by address in the same way as the date and period setters.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetRate")]
        internal static extern int Unmanaged_CFM_SetRate(int cfmHandle, ref TypeDefinitions.TVSRate r);

        /// <summary>
        /// Reads the series value through out; CFM_SetSeries takes the same int by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetSeries")]
        internal static extern int Unmanaged_CFM_GetSeries(int cfmHandle, out int series);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetSeries")]
        internal static extern int Unmanaged_CFM_SetSeries(int cfmHandle, int series);

        /// <summary>
        /// Reads two doubles and a day count at once, in the same order CFM_SetLoanDetail takes
        /// them, so values read here can be passed straight back.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetLoanDetail")]
        internal static extern int Unmanaged_CFM_GetLoanDetail(int cfmHandle, out double pts, out double other, out int ppi_days);

        /// <summary>
        /// All three values go by value, in the order pts, other, ppi_days; the two doubles can be
        /// swapped without a compiler warning.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetLoanDetail")]
        internal static extern int Unmanaged_CFM_SetLoanDetail(int cfmHandle, double pts, double other, int ppi_days);

        /// <summary>
        /// The Set*Unknown calls take only the handle, so they act on the native current line. The
        /// Is*Unknown calls take an explicit line and do not depend on that position.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetAmountUnknown")]
        internal static extern int Unmanaged_CFM_SetAmountUnknown(int cfmHandle);

        /// <summary>
        /// The only result is the int return value; no out parameter carries it.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_IsAmountUnknown")]
        internal static extern int Unmanaged_CFM_IsAmountUnknown(int cfmHandle, int line);

        /// <summary>
        /// Marks through the current line, like CFM_SetAmountUnknown; CFM_IsRateUnknown reads by
        /// explicit line.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetRateUnknown")]
        internal static extern int Unmanaged_CFM_SetRateUnknown(int cfmHandle);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_IsRateUnknown")]
        internal static extern int Unmanaged_CFM_IsRateUnknown(int cfmHandle, int line);

        /// <summary>
        /// Same handle-only shape as the other Set*Unknown calls.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetNumberUnknown")]
        internal static extern int Unmanaged_CFM_SetNumberUnknown(int cfmHandle);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_IsNumberUnknown")]
        internal static extern int Unmanaged_CFM_IsNumberUnknown(int cfmHandle, int line);

        /// <summary>
        /// The weight is a double passed by value, and CFM_GetUnknownWeight reads a weight back
        /// through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetAmountUnknownWeight")]
        internal static extern int Unmanaged_CFM_SetAmountUnknownWeight(int cfmHandle, double weight);

        /// <summary>
        /// Takes only the handle, so every input it works from must already be in the native state
        /// set through the earlier CFM_Set* calls on the same handle.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Solve")]
        internal static extern int Unmanaged_CFM_Solve(int cfmHandle);

        /// <summary>
        /// The amount arrives through out, separate from the int return value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUnknownPayment")]
        internal static extern int Unmanaged_CFM_GetUnknownPayment(int cfmHandle, out double amt);

        /// <summary>
        /// Four doubles come back in one call, in the order apr, loans, pmts, fc. All are double,
        /// so mixing up the order of the out arguments compiles without a warning.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_ComputeAPR")]
        internal static extern int Unmanaged_CFM_ComputeAPR(int cfmHandle, out double apr, out double loans, out double pmts, out double fc);

        /// <summary>
        /// Handle-only call; it has no outputs besides the int return value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_RestoreUnknown")]
        internal static extern int Unmanaged_CFM_RestoreUnknown(int cfmHandle);

        /// <summary>
        /// The date comes back through out, so the caller's variable needs no starting value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetEndDate")]
        internal static extern int Unmanaged_CFM_GetEndDate(int cfmHandle, out TypeDefinitions.TVSDate dt);

        /// <summary>
        /// Same out-date pattern as CFM_GetEndDate.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetNextPaymentDate")]
        internal static extern int Unmanaged_CFM_GetNextPaymentDate(int cfmHandle, out TypeDefinitions.TVSDate dt);

        /// <summary>
        /// This setter has no Set prefix. The method is a raw int passed by value, and its getter
        /// is CFM_GetAmortMethod further down.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_AmortMethod")]
        internal static extern int Unmanaged_CFM_AmortMethod(int cfmHandle, int method);

        /// <summary>
        /// These getters mirror the setters above and, like them, take no line argument, so they
        /// read whichever line CFM_SetLine last chose.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetAmount")]
        internal static extern int Unmanaged_CFM_GetAmount(int cfmHandle, out double amt);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetStartDate")]
        internal static extern int Unmanaged_CFM_GetStartDate(int cfmHandle, out TypeDefinitions.TVSDate dt);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetPaymentNumber")]
        internal static extern int Unmanaged_CFM_GetPaymentNumber(int cfmHandle, out int nop);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetPeriod")]
        internal static extern int Unmanaged_CFM_GetPeriod(int cfmHandle, out TypeDefinitions.TVSPeriod p);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetRate")]
        internal static extern int Unmanaged_CFM_GetRate(int cfmHandle, out TypeDefinitions.TVSRate r);

        /// <summary>
        /// Takes only the handle. The Amort_* calls below read rows by a position chosen with
        /// Amort_SetLine, and Amort_Destroy takes the same handle.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Amortize")]
        internal static extern int Unmanaged_CFM_Amortize(int cfmHandle);

        /// <summary>
        /// Chooses the row that Amort_GetData reads, since Amort_GetData has no row argument.
        /// Amort_GetSize and Amort_GetLine report the row count and the current position, so a loop
        /// can set each row in turn and read it.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_SetLine")]
        internal static extern int Unmanaged_Amort_SetLine(int cfmHandle, int amort_line);

        /// <summary>
        /// numLoans and numPayments go by ref, so the caller passes in a count and may get a
        /// different one back. loanTotals, paymentTotals and data are ref double, which passes one
        /// address; to receive several values, the caller passes the first element of a double
        /// array long enough for what the native side writes. szMemo needs a builder whose Capacity
        /// covers the memo text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_GetData")]
        internal static extern int Unmanaged_Amort_GetData(int cfmHandle,
                                                ref int numLoans,
                                                ref double loanTotals,
                                                ref int numPayments,
                                                ref double paymentTotals,
                                                out int event_id,
                                                out int event_type,
                                                out int sequence,
                                                out TypeDefinitions.TVSDate dt,
                                                out TypeDefinitions.TVSRate rt,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szMemo,
                                                out int mask,
                                                out int data_size,
                                                ref double data);

        /// <summary>
        /// Takes the same cfmHandle as Amort_SetLine and Amort_GetData, so no separate amortization
        /// handle exists to track.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_Destroy")]
        internal static extern int Unmanaged_Amort_Destroy(int cfmHandle);

        /// <summary>
        /// month is a 16-bit short marshaled as two bytes, while CFM_GetFiscalMonth returns its
        /// value through an out int.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_SetFiscalYear")]
        internal static extern int Unmanaged_Amort_SetFiscalYear(int cfmHandle, short month);

        /// <summary>
        /// A report is named by the reportId the caller supplies together with cfmHandle. No
        /// separate report handle is returned, so the same pair must be repeated on Report_SetLine,
        /// Report_GetData and Report_Destroy.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_Create")]
        internal static extern int Unmanaged_Report_Create(int reportId, int cfmHandle);

        /// <summary>
        /// Needs the same reportId and handle pair that was given to Report_Create.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_Destroy")]
        internal static extern int Unmanaged_Report_Destroy(int reportId, int cfmHandle);

        /// <summary>
        /// Chooses the row Report_GetData reads, the same way Amort_SetLine serves Amort_GetData.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_SetLine")]
        internal static extern int Unmanaged_Report_SetLine(int reportId, int cfmHandle, int report_line);

        /// <summary>
        /// type and dataCount go by ref, so each is passed in and can be overwritten. data is a
        /// single address, so the caller passes the first element of a double array sized to the
        /// count it offers. szLine needs a builder whose Capacity covers the line text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_GetData")]
        internal static extern int Unmanaged_Report_GetData(int reportId, int cfmHandle,
                                                            ref int type,
                                                            [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLine,
                                                            ref int dataCount,
                                                            ref double data);

        /// <summary>
        /// All seven outputs are ref int. groupID, loanCount and paymentCount carry single values,
        /// while the four table parameters pass only the address of their first element, so each
        /// should be the first element of an int array large enough for what the native side
        /// writes.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_CustomEventStats")]
        internal static extern int Unmanaged_TVDocument_CustomEventStats(int cfmHandle,
                                                        ref int groupID,
                                                        ref int loanCount,
                                                        ref int paymentCount,
                                                        ref int loanCountTable,
                                                        ref int loanIDTable,
                                                        ref int paymentCountTable,
                                                        ref int paymentIDTable);

        /// <summary>
        /// The date goes in by address, and the two balances come back through out, pbal first and
        /// ibal second.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Balance")]
        internal static extern int Unmanaged_CFM_Balance(int cfmHandle,
                                                        ref TypeDefinitions.TVSDate dt,
                                                        out double pbal, out double ibal);

        /// <summary>
        /// The directions are the reverse of CFM_Balance: the amount is ref and the date comes back
        /// through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_BalanceDate")]
        internal static extern int Unmanaged_CFM_BalanceDate(int cfmHandle,
                                                        out TypeDefinitions.TVSDate dt,
                                                        ref double amt);

        /// <summary>
        /// A run of getters that share one shape: a handle in and a single int out, with the
        /// parameter named data on most of them, so only the export name tells them apart at the
        /// call site.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetAmortMethod")]
        internal static extern int Unmanaged_CFM_GetAmortMethod(int cfmHandle, out int data);

        /// <summary>
        /// Single int read through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetOverlapPayments")]
        internal static extern int Unmanaged_CFM_GetOverlapPayments(int cfmHandle, out int data);

        /// <summary>
        /// Three outputs, an amount, a date and an int flag, all out, so none needs a starting
        /// value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetRoundingAmount")]
        internal static extern int Unmanaged_CFM_GetRoundingAmount(int cfmHandle,
            out double roundingAmount,
            out TypeDefinitions.TVSDate roundingDate,
            out int showRounding);

        /// <summary>
        /// All three selectors are 16-bit shorts. An int variable needs an explicit cast to pass
        /// here, while a constant within the short range converts on its own.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_ApplyRoundingAmount")]
        internal static extern int Unmanaged_CFM_ApplyRoundingAmount(int cfmHandle,
            short nTypeofAdjustment, short nSpecificLine, short nWhereToApply);

        /// <summary>
        /// Getter half of a pair with CFM_SetWholeDollarMode, which takes the same int by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetWholeDollarMode")]
        internal static extern int Unmanaged_CFM_GetWholeDollarMode(int cfmHandle, out int data);

        /// <summary>
        /// Mode is a raw int passed by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetWholeDollarMode")]
        internal static extern int Unmanaged_CFM_SetWholeDollarMode(int cfmHandle, int data);

        /// <summary>
        /// Reads the year length through out. The matching setter is CFM_YearLength, which has no
        /// Set prefix.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetYearLength")]
        internal static extern int Unmanaged_CFM_GetYearLength(int cfmHandle, out int data);

        /// <summary>
        /// days_per_year goes by value as a plain int, with no managed-side range check.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_YearLength")]
        internal static extern int Unmanaged_CFM_YearLength(int cfmHandle, int days_per_year);

        /// <summary>
        /// Getter half of the date-counting pair; the method code is a raw int.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetDateCountingMethod")]
        internal static extern int Unmanaged_CFM_GetDateCountingMethod(int cfmHandle, out int dateCountMethod);

        /// <summary>
        /// Takes the counting-method code by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetDateCountingMethod")]
        internal static extern int Unmanaged_CFM_SetDateCountingMethod(int cfmHandle, int dateCountMethod);

        /// <summary>
        /// No setter with this name is declared here. The only setter taking Canadian-named
        /// arguments is CFM_SetAmortBasis.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetCanadianQuotation")]
        internal static extern int Unmanaged_CFM_GetCanadianQuotation(int cfmHandle, out int data);

        /// <summary>
        /// Single int read through out; no matching setter is declared here.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetDailyMode")]
        internal static extern int Unmanaged_CFM_GetDailyMode(int cfmHandle, out int data);

        /// <summary>
        /// The unknown count, field and row are three separate single-int reads, so each needs its
        /// own call.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUnknownCount")]
        internal static extern int Unmanaged_CFM_GetUnknownCount(int cfmHandle, out int data);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUnknownField")]
        internal static extern int Unmanaged_CFM_GetUnknownField(int cfmHandle, out int data);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUnknownRow")]
        internal static extern int Unmanaged_CFM_GetUnknownRow(int cfmHandle, out int data);

        /// <summary>
        /// Single int read through out, with no line argument.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetSize")]
        internal static extern int Unmanaged_CFM_GetSize(int cfmHandle, out int data);

        /// <summary>
        /// Getter half of a pair with CFM_SetOpenFlag, declared further down.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetOpenFlag")]
        internal static extern int Unmanaged_CFM_GetOpenFlag(int cfmHandle, out int data);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetFiscalMonth")]
        internal static extern int Unmanaged_CFM_GetFiscalMonth(int cfmHandle, out int data);

        /// <summary>
        /// Reads the position that CFM_SetLine chooses and that the line-less setters and getters
        /// act on.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetCurrentLine")]
        internal static extern int Unmanaged_CFM_GetCurrentLine(int cfmHandle, out int data);

        /// <summary>
        /// Single int read. Insert and Delete below change the lines, so read this again after
        /// either rather than reusing an earlier value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetMaxLine")]
        internal static extern int Unmanaged_CFM_GetMaxLine(int cfmHandle, out int data);

        /// <summary>
        /// Four caller-supplied buffers are filled in one call. The declaration carries no sizes
        /// and the native side receives only pointers, so each builder must already have enough
        /// Capacity for its text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUserEvents")]
        internal static extern int Unmanaged_CFM_GetUserEvents(int cfmHandle,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrLoan,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrPmnt,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrDep,
                                                              [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrWith);

        /// <summary>
        /// Reads the amortization position that Amort_SetLine chooses.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_GetLine")]
        internal static extern int Unmanaged_Amort_GetLine(int cfmHandle, out int line);

        /// <summary>
        /// Row count for a loop driven by Amort_SetLine.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Amort_GetSize")]
        internal static extern int Unmanaged_Amort_GetSize(int cfmHandle, out int size);

        /// <summary>
        /// Three doubles come back in the same order CFM_SetSeriesData takes them, so values read
        /// here can be passed straight back.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetSeriesData")]
        internal static extern int Unmanaged_CFM_GetSeriesData(int cfmHandle, out double data1, out double data2, out double data3);

        /// <summary>
        /// Reads the weight that CFM_SetAmountUnknownWeight takes.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetUnknownWeight")]
        internal static extern int Unmanaged_CFM_GetUnknownWeight(int cfmHandle, out double weight);

        /// <summary>
        /// Compress and Expand take only the handle. The *Line forms take one line index directly
        /// instead of using the current position.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Compress")]
        internal static extern int Unmanaged_CFM_Compress(int cfmHandle);

        /// <summary>
        /// Takes an explicit line rather than the CFM_SetLine position.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_CompressLine")]
        internal static extern int Unmanaged_CFM_CompressLine(int cfmHandle, int line);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_ExpandLine")]
        internal static extern int Unmanaged_CFM_ExpandLine(int cfmHandle, int line);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Expand")]
        internal static extern int Unmanaged_CFM_Expand(int cfmHandle);

        /// <summary>
        /// Handle-only call, like CFM_Sort_StartDates below.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Sort_All")]
        internal static extern int Unmanaged_CFM_Sort_All(int cfmHandle);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Sort_StartDates")]
        internal static extern int Unmanaged_CFM_Sort_StartDates(int cfmHandle);

        /// <summary>
        /// Insert and Delete take the line index directly.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Insert")]
        internal static extern int Unmanaged_CFM_Insert(int cfmHandle, int line);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Delete")]
        internal static extern int Unmanaged_CFM_Delete(int cfmHandle, int line);

        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_Trim")]
        internal static extern int Unmanaged_CFM_Trim(int cfmHandle);

        /// <summary>
        /// Three doubles by value, in the same order CFM_GetSeriesData returns them.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetSeriesData")]
        internal static extern int Unmanaged_CFM_SetSeriesData(int cfmHandle, double data1, double data2, double data3);

        /// <summary>
        /// Same four-buffer layout as CFM_GetUserEvents, so builders filled there can be passed
        /// back unchanged.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetUserEvents")]
        internal static extern int Unmanaged_CFM_SetUserEvents(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrLoan,
                                                               [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrPmnt,
                                                               [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrDep,
                                                               [MarshalAs(UnmanagedType.LPStr)] StringBuilder pUsrWith);
        /// <summary>
        /// nOpen is a plain int passed by value, the setter half of CFM_GetOpenFlag.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetOpenFlag")]
        internal static extern int Unmanaged_CFM_SetOpenFlag(int cfmHandle, int nOpen);

        /// <summary>
        /// Has no out parameter, so its int return value is its only output.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetLabelSize")]
        internal static extern int Unmanaged_CFM_GetLabelSize(int cfmHandle);

        /// <summary>
        /// The builder's Capacity must cover the label before the call, because the declaration
        /// passes no length.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetLabel")]
        internal static extern int Unmanaged_CFM_GetLabel(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLabel);

        /// <summary>
        /// The label goes in as ANSI text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetLabel")]
        internal static extern int Unmanaged_CFM_SetLabel(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLabel);

        /// <summary>
        /// Both Canadian-named arguments are plain ints passed by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetAmortBasis")]
        internal static extern int Unmanaged_CFM_SetAmortBasis(int cfmHandle, int canadian_basis, int canadian_odd_days);

        /// <summary>
        /// dumpFlags is a raw int, and szLabel is marshaled as ANSI text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Dump")]
        internal static extern int Unmanaged_Dump(int cfmHandle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szLabel, int dumpFlags);

        /// <summary>
        /// index selects the option. The setter takes nVal by value, and the getter below returns
        /// it through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetReportOptions")]
        internal static extern int Unmanaged_CFM_SetReportOptions(int cfm_handle, int index, int nVal);

        /// <summary>
        /// Reads the option at index through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetReportOptions")]
        internal static extern int Unmanaged_CFM_GetReportOptions(int cfm_handle, int index, out int nVal);

        /// <summary>
        /// Getter half of a pair with CFM_SetEventEx; the id comes back through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetEventEx")]
        internal static extern int Unmanaged_CFM_GetEventEx(int cfm_handle, out int nUserEventID);

        /// <summary>
        /// Takes the user event id by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetEventEx")]
        internal static extern int Unmanaged_CFM_SetEventEx(int cfm_handle, int nUserEventID);

        /// <summary>
        /// The only declaration here that yields a stateHandle, through out. Restore, Free and Dump
        /// take that handle by ref, so they receive its address and can rewrite the caller's
        /// variable.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_Data_Save")]
        internal static extern int Unmanaged_TVDocument_Data_Save(int cfm_handle, out int stateHandle);

        /// <summary>
        /// stateHandle is passed by address, so the caller's variable can come back changed.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_Data_Restore")]
        internal static extern int Unmanaged_TVDocument_Data_Restore(int cfm_handle, ref int stateHandle);

        /// <summary>
        /// Same by-ref handle as Restore.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_Data_Free")]
        internal static extern int Unmanaged_TVDocument_Data_Free(int cfm_handle, ref int stateHandle);

        /// <summary>
        /// Same by-ref handle as Restore and Free.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_Data_Dump")]
        internal static extern int Unmanaged_TVDocument_Data_Dump(int cfm_handle, ref int stateHandle);

        #region Custom Events

        /// <summary>
        /// The new event id comes back through out. baseType is passed by value as declared in
        /// TVConstants, and the display flag, editable flag and group id are plain ints, so no
        /// boolean marshaling applies.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEvent_Add")]
        internal static extern int Unmanaged_CustomEvent_Add(int cfm_handle, out int nEventID,
                                                             [MarshalAs(UnmanagedType.LPStr)] StringBuilder szEventName,
                                                             TVConstants.TVCustomEventBaseType baseType,
                                                             int bShowAsStringInAmortSchedule, int bIsEditable, int nGroupID);

        // Get event information
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEvent_Get")]
        internal static extern int Unmanaged_CustomEvent_Get(int cfm_handle, int nEventID,
                                                             ref StringBuilder szEventName,
                                                             out TVConstants.TVCustomEventBaseType baseType,
                                                             out int bShowAsStringInAmortSchedule, out int bIsEditable,
                                                             out int nGroupID);

        // Update event information
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEvent_Update")]
        internal static extern int Unmanaged_CustomEvent_Update(int cfm_handle, int nEventID,
                                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szEventName,
                                                                TVConstants.TVCustomEventBaseType baseType,
                                                                int bShowAsStringInAmortSchedule, int bIsEditable, int nGroupID);


        // Delete an event
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEvent_Delete")]
        internal static extern int Unmanaged_CustomEvent_Delete(int cfm_handle, int nEventID);

        // List all event ids
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEvent_List")]
        internal static extern int Unmanaged_CustomEvent_List(int cfm_handle, ref int loanMaximumNumber, ref IntPtr loanEventIDTable,
                                                              ref int paymentMaximumNumber, ref IntPtr paymentEventIDTable,
                                                              int groupID);

        // Add event group information
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEventGroup_Add")]
        internal static extern int Unmanaged_CustomEventGroup_Add(int cfm_handle, out int nGroupID,
                                                                  [MarshalAs(UnmanagedType.LPStr)] StringBuilder szGroupName,
                                                                  int groupType, int bInclude, int bIsEditable);

        // Get event group information
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEventGroup_Get")]
        internal static extern int Unmanaged_CustomEventGroup_Get(int cfm_handle, int nGroupID,
                                                                  ref StringBuilder szGroupName, out int groupType, out int bInclude, out int bIsEditable);

        // Update event group information
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEventGroup_Update")]
        internal static extern int Unmanaged_CustomEventGroup_Update(int cfm_handle, int nGroupID,
                                                                     [MarshalAs(UnmanagedType.LPStr)] StringBuilder szGroupName,
                                                                     int groupType, int bInclude, int bIsEditable);

        // Delete a group
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEventGroup_Delete")]
        internal static extern int Unmanaged_CustomEventGroup_Delete(int cfm_handle, int nGroupID);

        // List all group ids
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CustomEventGroup_List")]
        internal static extern int Unmanaged_CustomEventGroup_List(int cfm_handle, ref int maximumNumber, ref IntPtr groupIDTable);
        #endregion

        #region CFM Memo

        /// <summary>
        /// The declaration passes no length, so the native side cannot tell how much room the
        /// buffer has; the caller must give the builder enough Capacity first.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetMemo")]
        internal static extern int Unmanaged_CFM_GetMemo(int cfm_handle,
                                                         [MarshalAs(UnmanagedType.LPStr)] StringBuilder szNewEventName);

        /// <summary>
        /// The text goes in as ANSI through the same kind of buffer the getter fills.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetMemo")]
        internal static extern int Unmanaged_CFM_SetMemo(int cfm_handle,
                                                         [MarshalAs(UnmanagedType.LPStr)] StringBuilder szNewEventName);
        #endregion

        #region PIA Type

        // Get PIA Type
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetPIAType")]
        internal static extern int Unmanaged_CFM_GetPIAType(int cfm_handle, out int nPIAType);

        // Set PIA Type
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetPIAType")]
        internal static extern int Unmanaged_CFM_SetPIAType(int cfm_handle, int nPIAType);
        #endregion

        #region EOM

        /// <summary>
        /// Reads the value through out; CFM_SetEOM takes it by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_GetEOM")]
        internal static extern int Unmanaged_CFM_GetEOM(int cfm_handle, out int EOMValue);

        /// <summary>
        /// EOMValue is a raw int passed by value.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_SetEOM")]
        internal static extern int Unmanaged_CFM_SetEOM(int cfm_handle, int EOMValue);

        /// <summary>
        /// mybyte is passed as one address. How many bytes are written there is decided natively,
        /// so the caller's storage behind that reference must be large enough.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "CFM_EOMValidValues")]
        internal static extern int Unmanaged_CFM_EOMValidValues(int cfm_handle, int nLineNumber, ref byte mybyte);
        #endregion

        #region Tag
        // TEST function
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_Test")]
        internal static extern int Unmanaged_TVS_Test(int cfm_handle);


        /// <summary>
        /// Unlike the other report calls, it takes no reportId, only the handle. All three results
        /// come back through out.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_Get_DateRange")]
        internal static extern int Unmanaged_Report_Get_DateRange(int cfm_handle, out int ShowFullReport,
                                                                  out TypeDefinitions.TVSDate dtStartDate, out TypeDefinitions.TVSDate dtEndDate);

        /// <summary>
        /// Every argument is ref, even the int flag, so each is passed by address from the caller's
        /// variables.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Report_Set_DateRange")]
        internal static extern int Unmanaged_Report_Set_DateRange(int cfm_handle, ref int ShowFullReport,
                                                                  ref TypeDefinitions.TVSDate dtStartDate, ref TypeDefinitions.TVSDate dtEndDate);

        /// <summary>
        /// Tag name and value both go as ANSI strings on the document handle.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_CreateTag")]
        internal static extern int Unmanaged_TVS_CreateTag(int cfm_handle,
                                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag,
                                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        /// <summary>
        /// Only the tag name is passed.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_DeleteTag")]
        internal static extern int Unmanaged_TVS_DeleteTag(int cfm_handle,
                                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag);

        /// <summary>
        /// szValue receives text, so its Capacity must be set large enough before the call; szTag
        /// only needs to hold the name.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_GetTag")]
        internal static extern int Unmanaged_TVS_GetTag(int cfm_handle,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        /// <summary>
        /// Both strings go in as ANSI text.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_SetTag")]
        internal static extern int Unmanaged_TVS_SetTag(int cfm_handle,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        /// <summary>
        /// The workspace-level tag calls still take cfm_handle, not a handle from WKS_Create.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_DeleteWorkspaceTag")]
        internal static extern int Unmanaged_TVS_DeleteWorkspaceTag(int cfm_handle,
                                                    [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag);

        /// <summary>
        /// As with TVS_GetTag, the value builder needs enough Capacity before the call.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_GetTagWorkspace")]
        internal static extern int Unmanaged_TVS_GetTagWorkspace(int cfm_handle,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue);

        /// <summary>
        /// bAllowCreate is an int, not a bool, so no boolean marshaling conversion happens.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_SetTagWorkspace")]
        internal static extern int Unmanaged_TVS_SetTagWorkspace(int cfm_handle,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szTag,
                                                [MarshalAs(UnmanagedType.LPStr)] StringBuilder szValue, int bAllowCreate);

        /// <summary>
        /// Handle-only call; its int return value is the only result.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_DumpTags")]
        internal static extern int Unmanaged_TVS_DumpTags(int cfm_handle);
        #endregion
        /// <summary>
        /// There is no MarshalAs attribute, but CharSet.Ansi still marshals the StringBuilder as an
        /// ANSI buffer. With no handle and no size argument, the builder's Capacity is the only
        /// limit on what can be written.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "Build_DateTime")]
        internal static extern int Unmanaged_Build_DateTime(StringBuilder szBuild);

        /// <summary>
        /// group, loanCount and paymentCount come back through out. The four table parameters and
        /// the two totals are ref, passing the address of a first element, so the caller supplies
        /// arrays large enough for the counts. The remaining outputs are single values through out,
        /// including aprError and APR.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVDocument_Totals")]
        internal static extern int Unmanaged_TVDocument_Totals(int cfmHandle,
                                                        out int group,
                                                        out int loanCount,
                                                        out int paymentCount,
                                                        ref int loanCountTable,
                                                        ref int loanIDTable,
                                                        ref int paymentCountTable,
                                                        ref int paymentIDTable,
                                                        ref double loanTotals,
                                                        ref double paymentTotals,
                                                        out double interestTotals,
                                                        out int openFlag,
                                                        out double remainingBalance,
                                                        out TypeDefinitions.TVSDate balanceDate,
                                                        out int aprError,
                                                        out double APR);

        /// <summary>
        /// The update text goes in as ANSI, and the int return value is the only result.
        /// </summary>
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_UpdateKeyFile")]
        internal static extern int Unmanaged_TVS_UpdateKeyFile(int cfm_handle, [MarshalAs(UnmanagedType.LPStr)] StringBuilder szUpdateString);

        // Save workspace settings
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "TVS_SaveWorkspace")]
        internal static extern int Unmanaged_TVS_SaveWorkspace(int cfm_handle, int enumSaveType);

        // Get the expiration date
        [DllImport(dllPath, CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi, EntryPoint = "GetExpirationDate")]
        internal static extern int Unmanaged_GetExpirationDate(int cfm_handle, out TypeDefinitions.TVSDate dtExpiration);
        #endregion
    }
}
