/*
 * Wraps one native document, created in the parent workspace by MarshalManager.Doc_Create, and
 * exposes its loan settings, solving, APR, line expand/compress/sort operations, file load and
 * save, import and export, and custom event and group management as thin methods that forward to
 * MarshalManager calls keyed by the document handle. Most wrappers treat a nonzero return code as
 * failure and throw an Exception that carries the code, but GetLabel, SetLabel and GetYearLength
 * don't check a return code at all. The constructor must finish Doc_Create before it builds the
 * cash flow matrix, amortization schedule and settings objects, because those are given this
 * document and its handle. The nested CustomEvent and CustomGroup helpers keep a back reference to
 * the document and read its DocumentHandle on every call. The private Test_ methods step settings
 * through several values and return a status string.
 */
using System;
using System.Collections.Generic;

namespace TValue6Engine2
{
    /// <summary>
    /// Owns the handle to one native document; every public member forwards to MarshalManager with
    /// that handle, so a document is only usable after the constructor has returned normally.
    /// </summary>
    public class TVDocument
    {
        /// <summary>
        /// Workspace passed to the constructor; its WorkspaceHandle is the parent for Doc_Create
        /// and its logger's enabled flag decides whether this document logs.
        /// </summary>
        internal TVWorkspace _ParentWorkspace;
        /// <summary>
        /// Assigned early in the constructor and used by both constructor catch blocks, Solve,
        /// GetExpirationDate, Import, Export and ErrorString.
        /// </summary>
        internal Logging _Logging;
        /// <summary>
        /// Filled in as the out parameter of Doc_Create; read directly by a few methods and through
        /// DocumentHandle by the rest, so both paths see the same value.
        /// </summary>
        internal int _DocumentHandle;
        /// <summary>
        /// Built in the constructor's second phase, once the handle exists, and exposed read-only
        /// through CashFlowMatrix.
        /// </summary>
        internal TVCashFlowMatrix _cashFlowMatrix;
        /// <summary>
        /// Built in the second phase after the cash flow matrix and given the handle directly as
        /// well as this document.
        /// </summary>
        internal TVAmortizationSchedule _amortizationSchedule;

        /// <summary>
        /// This is an object that corresponds with the CF.DLL/FME.DLL AmortScheduleSetttings class (which has no methods).
        /// </summary>
        internal AmortizationScheduleSettings _amortizationScheduleSettings;

        /// <summary>
        /// This is an object that corresponds to the CF.DLL/FME.DLL CustomEvent class (which has only static methods).
        /// </summary>
        public CustomEvent CustomEvents;

        /// <summary>
        /// This is an object that corresponds to the CF.DLL.FME.DLL CustomGroup class (which has only static methods).
        /// </summary>
        public CustomGroup CustomGroups;

        /// <summary>
        /// Runs in two phases with separate try/catch blocks, so the thrown message says whether
        /// native document creation (Part 1) or building the helper objects (Part 2) failed; each
        /// catch logs the original exception and then throws a new Exception built only from its
        /// message text.
        /// </summary>
        public TVDocument(TVWorkspace parentWorkspace)
        {
            // Reused as the formatted log text and as the message for a rethrown exception.
            string s;
            try
            {
                // The nested helpers only read DocumentHandle when their methods run, so they can
                // be created here, before Doc_Create has produced a handle.
                _ParentWorkspace = parentWorkspace;
                CustomEvents = new CustomEvent(this);
                CustomGroups = new CustomGroup(this);

                // The workspace's logger must already exist, since its enabled flag is read here
                // to create this document's own logger.
                _Logging = new Logging(_ParentWorkspace._Logging._IsLoggingEnabled);
                _Logging.Log("TVDocument.cs, TVDocument ctor started.");

                // Doc_Create returns 0 on success and writes the new handle into _DocumentHandle;
                // any other code is turned into an exception, which the catch below rewraps.
                int returnValue = MarshalManager.Doc_Create(parentWorkspace.WorkspaceHandle, out _DocumentHandle);
                if (returnValue != 0)
                {
                    throw new Exception("TVDocument Doc_Create failed. Please verify that only one instance of TValue is running. ");
                }
                // The {0:x} format logs the handle as lowercase hex, so a handle of 255 logs as
                // documentHandle=ff.
                s = String.Format("TVDocument ctor. documentHandle={0:x}", _DocumentHandle);
                _Logging.Log(s);
            }
            catch (Exception exc)
            {
                _Logging.LogException(exc, "TVDocument ctor Part 1 failed.");
                // The message appends the caught exception's Message and its InnerException after
                // a CR/LF; a null InnerException formats as an empty string, so the text then just
                // ends after the line break.
                s = String.Format("TVDocument ctor Part 1 failed. Please verify that only one instance of TValue is running. Please verify that your license has not expired. {0}\r\n{1}", exc.Message, exc.InnerException);
                throw new Exception(s);
            }
            try
            {
                // Each of these three constructions receives this document, so they run after Part
                // 1; if any throws, the later ones are not built and the constructor throws.
                _cashFlowMatrix = new TVCashFlowMatrix(this);
                _amortizationSchedule = new TVAmortizationSchedule(this, _DocumentHandle);

                // Settings are built last and can later be replaced through the internal
                // AmortizationScheduleSettings setter.
                _amortizationScheduleSettings = new AmortizationScheduleSettings(this);
            }
            catch (Exception exc)
            {
                _Logging.LogException(exc, "TVDocument ctor Part 2 failed.");
                s = String.Format("TVDocument ctor Part 2 failed. {0}", exc.Message);
                throw new Exception(s);
            }

            // Logged only when both phases succeed, so a log holding the start line without this
            // one points to a constructor failure.
            _Logging.Log("TVDocument.cs, TVDocument ctor finished.");
        }

        /// <summary>
        /// Read-only view of the native handle that most wrappers and both nested helpers pass to
        /// MarshalManager.
        /// </summary>
        public int DocumentHandle
        {
            get { return _DocumentHandle; }
        }

        public TVCashFlowMatrix CashFlowMatrix
        {
            get { return _cashFlowMatrix; }
        }

        public TVAmortizationSchedule AmortizationSchedule
        {
            get { return _amortizationSchedule; }
        }

        /// <summary>
        /// The internal setter lets code in this assembly swap the settings object; the getter just
        /// hands back whatever was last stored.
        /// </summary>
        internal AmortizationScheduleSettings AmortizationScheduleSettings
        {
            get { return _amortizationScheduleSettings; }
            set { _amortizationScheduleSettings = value; }
        }

        /// <summary>
        /// Delete - Manually delete a document object.
        /// </summary>
        public void Delete()
        {
            int returnValue;

            // Asks the native side to delete the document; _DocumentHandle keeps its value
            // afterwards.
            returnValue = MarshalManager.Doc_Delete(_DocumentHandle);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("Delete failed. ReturnValue={0} ", returnValue));
            }
        }


        #region Property Methods.

        /// <summary>
        /// GetLabel - Get the user-defined label for the loan.
        /// </summary>
        public string GetLabel()
        {
            string label;

            // No return code is checked here, so the result is whatever CFM_GetLabel writes to the
            // out parameter.
            MarshalManager.CFM_GetLabel(DocumentHandle, out label);
            return label;
        }

        /// <summary>
        /// SetLabel - Set the user-defined label for the loan.
        /// </summary>
        public void SetLabel(string text)
        {
            // The text is passed by ref, so the native call may write to this local copy, but the
            // caller's string variable is unaffected; no return code is checked.
            MarshalManager.CFM_SetLabel(DocumentHandle, ref text);
        }

        /// <summary>
        /// GetComputeMethod - Get the compute method.
        /// </summary>
        public TVConstants.TVComputeMethod GetComputeMethod()
        {
            int returnValue;
            TVConstants.TVComputeMethod computeMethod;

            // The compute method is read through the native amortization-method getter; a nonzero
            // code throws and the out value is discarded.
            returnValue = MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("GetComputeMethod failed. ReturnValue={0} ", returnValue));
            }

            return computeMethod;
        }

        /// <summary>
        /// SetComputeMethod - Set the compute method.
        /// </summary>
        public void SetComputeMethod(TVConstants.TVComputeMethod computeMethod)
        {
            // Stores the compute method through CFM_AmortMethod, the setter paired with
            // CFM_GetAmortMethod above.
            int returnValue = MarshalManager.CFM_AmortMethod(DocumentHandle, computeMethod);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SetComputeMethod failed. ReturnValue={0} ", returnValue));
            }
        }

        /// <summary>
        /// GetYearLength - Get the length of the year.
        /// </summary>
        public TVConstants.TVYearLength GetYearLength()
        {
            TVConstants.TVYearLength yearLength;

            // Unlike most getters here, the return code of CFM_GetYearLength is ignored and the
            // out value is returned as written.
            MarshalManager.CFM_GetYearLength(DocumentHandle, out yearLength);
            return yearLength;
        }

        /// <summary>
        /// SetYearLength - Specifies the length of years to use for compound interest computations.
        /// </summary>
        public void SetYearLength(TVConstants.TVYearLength yearLength)
        {
            // Changes the year length the native side uses for compound interest; a nonzero code
            // throws.
            int returnValue = MarshalManager.CFM_YearLength(DocumentHandle, yearLength);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SetYearLength failed. ReturnValue={0} ", returnValue));
            }
        }

        /// <summary>
        /// GetDateCounting - Get the date counting method.
        /// </summary>
        public TVConstants.TVDateCounting GetDateCounting()
        {
            int returnValue;
            TVConstants.TVDateCounting dateCounting;

            // Nonzero codes throw, so a returned value always comes from a call that reported
            // success.
            returnValue = MarshalManager.CFM_GetDateCounting(DocumentHandle, out dateCounting);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("GetDateCounting failed. ReturnValue={0} ", returnValue));
            }

            return dateCounting;
        }

        /// <summary>
        /// SetDateCounting - Set the date counting method.
        /// </summary>
        public void SetDateCounting(TVConstants.TVDateCounting dateCounting)
        {
            // Pairs with GetDateCounting; both map straight onto native get and set calls.
            int returnValue = MarshalManager.CFM_SetDateCounting(DocumentHandle, dateCounting);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SetDateCounting failed. ReturnValue={0} ", returnValue));
            }
        }

        /// <summary>
        /// GetAmortBasis - Get the Quoted Canadian Basis and Compounded setting for Odd Days.
        /// </summary>
        public void GetAmortBasis(out TVConstants.TVCanadianBasis canadianBasis, out TVConstants.TVCanadianOddDays canadianOddDays)
        {
            int returnValue;

            // Reads the Canadian basis first; if this call fails, the odd-days read below is never
            // attempted and the exception names the failing step.
            returnValue = MarshalManager.CFM_GetCanadianQuotation(DocumentHandle, out canadianBasis);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("GetAmortBasis, GetCanadianQuotation failed. ReturnValue={0}", returnValue));
            }

            // Second of the two native reads that make up the amortization basis; its own failure
            // produces a message naming GetDailyMode.
            returnValue = MarshalManager.CFM_GetDailyMode(DocumentHandle, out canadianOddDays);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("GetAmortBasis, GetDailyMode failed. ReturnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// SetAmortBasis - Set the Quoted Canadian Basis and Compounded setting for Odd Days.
        /// </summary>
        public void SetAmortBasis(TVConstants.TVCanadianBasis canadianBasis, TVConstants.TVCanadianOddDays canadianOddDays)
        {
            // Both values go to the native side in one call, passed by ref, so any write-back only
            // touches these parameter copies and not the caller's variables.
            int returnValue = MarshalManager.CFM_SetAmortBasis(DocumentHandle, ref canadianBasis, ref canadianOddDays);

            if (returnValue != 0)
            {
                throw new Exception(String.Format("SetAmortBasis failed. ReturnValue={0} ", returnValue));
            }
        }

        /// <summary>
        /// GetWholeAmounts - Get the Whole Dollar Mode setting. See CFM_GetWholeDollarMode in tvpublicdoc.dll
        /// </summary>
        public bool GetWholeAmounts()
        {
            bool wholeAmounts;

            // The Whole Dollar Mode flag is read as a bool; a nonzero code throws instead of
            // returning.
            int returnValue = MarshalManager.CFM_GetWholeDollarMode(DocumentHandle, out wholeAmounts);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("GetWholeAmounts failed. ReturnValue={0} ", returnValue));
            }

            return wholeAmounts;
        }

        /// <summary>
        /// GetWholeAmountsDefault - Get the default level of support for whole amounts.
        /// </summary>
        public bool GetWholeAmountsDefault()
        {
            // Constant default that doesn't depend on the document or the native side.
            return false;
        }

        /// <summary>
        /// SetWholeAmounts - Set the Whole Dollar Mode setting. See CFM_SetWholeDollarMode in tvpublicdoc.dll
        /// </summary>
        public void SetWholeAmounts(bool wholeAmounts)
        {
            // Stores the Whole Dollar Mode flag; GetWholeAmounts reads it back.
            int returnValue = MarshalManager.CFM_SetWholeDollarMode(DocumentHandle, wholeAmounts);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SetWholeAmounts failed. ReturnValue={0} ", returnValue));
            }
        }

        /// <summary>
        /// Solve - Analyze the loan.
        /// </summary>
        public void Solve()
        {
            // Start and finish are logged around the native solve; on failure the finish line is
            // skipped and the exception carries the return code.
            _Logging.Log("TVDocument.cs, Solve started.");

            int returnValue = MarshalManager.CFM_Solve(DocumentHandle);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("Solve failed. ReturnValue={0} ", returnValue));
            }
            _Logging.Log("TVDocument.cs, Solve finished.");
        }

        /// <summary>
        /// ComputeAPR - Compute APR result.
        /// </summary>
        public void ComputeAPR(out double apr, out double loans, out double pmts, out double fc, out bool isAprUndefined)
        {
            // The native call fills all five outputs; the checks below sort four cases out of the
            // return code and isAprUndefined.
            int returnValue = MarshalManager.CFM_ComputeAPR(DocumentHandle, out apr, out loans, out pmts, out fc, out isAprUndefined);

            // Case traced: a return code of TVS_ERR_APR_OUT_OF_RANGE together with isAprUndefined
            // true returns normally, leaving the outputs as the native call set them.
            if (returnValue == (int)TVConstants.TVError.TVS_ERR_APR_OUT_OF_RANGE && isAprUndefined)
            {
                // Undefined is acceptable. (Transaction is not covered by Regulation Z.)
                return;
            }

            // Any other nonzero code throws, including TVS_ERR_APR_OUT_OF_RANGE when
            // isAprUndefined is false.
            if (returnValue != 0)
            {
                throw new Exception(String.Format("ComputeAPR failed. ReturnValue={0} ", returnValue));
            }

            // A zero return code with isAprUndefined true still throws, so a normal return means
            // either a defined APR or the accepted out-of-range case above.
            if (isAprUndefined)
            {
                throw new Exception(String.Format("ComputeAPR failed. APR Is undefined. "));
            }
        }

        #endregion Property Methods.

        #region ExpandAllLines... lines.

        /// <summary>
        /// Expand a line.
        /// </summary>
        public void ExpandThisLine(int line)
        {
            // The line number goes to the native side unchanged; any range check happens there and
            // shows up as a nonzero code.
            int returnValue = MarshalManager.CFM_ExpandLine(DocumentHandle, line);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("ExpandThisLine failed. returnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// ExpandAllLines - Expand all lines.
        /// </summary>
        public void ExpandAllLines()
        {
            // Expands every line in one native call; the document must already exist, since the
            // handle is the only input.
            int returnValue = MarshalManager.CFM_Expand(DocumentHandle);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("ExpandAllLines failed. returnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// CompressThisLine - Compress a line.
        /// </summary>
        public void CompressThisLine(int line)
        {
            // Counterpart of ExpandThisLine, with the same unchecked line argument and error
            // handling.
            int returnValue = MarshalManager.CFM_CompressLine(DocumentHandle, line);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("CompressThisLine failed. returnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// CompressAllLines - Compress all lines.
        /// </summary>

        public void CompressAllLines()
        {
            // Compresses every line in one native call; a nonzero code throws.
            int returnValue = MarshalManager.CFM_Compress(DocumentHandle);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("CompressAllLines failed. returnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// SortMergeAllLines - Sort then merge all cash flow events.
        /// </summary>
        public void SortMergeAllLines()
        {
            // One native call both sorts and merges the cash flow events; a nonzero code throws
            // with the code.
            int returnValue = MarshalManager.CFM_Sort_All(DocumentHandle);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SortMergeAllLines failed. returnValue={0}", returnValue));
            }
        }

        /// <summary>
        /// SortByStartDatesOnly - Sorts all the cash flows of this document, by start date only.
        /// </summary>
        public void SortByStartDatesOnly()
        {
            // Sort cash flow matrix block lines by start date only.
            int returnValue = MarshalManager.CFM_Sort_StartDates(DocumentHandle);
            // Unlike SortMergeAllLines, this only orders by start date; failures throw with the
            // native code.
            if (returnValue != 0)
            {
                throw new Exception(String.Format("SortByStartDatesOnly failed. returnValue={0}", returnValue));
            }
        }
        #endregion ExpandAllLines... lines.

        #region File operations.
        /// <summary>
        /// Loads the file into this document; fileVersion receives the version the native loader
        /// reports, and a nonzero code throws with it.
        /// </summary>
        public void FileLoad(string fname, out int fileVersion)
        {
            int returnValue = MarshalManager.TVDocument_File_Load(DocumentHandle, fname, out fileVersion);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("FileLoad failed. Error={0}", returnValue));
            }
        }

        public void FileSave(string fname, int fileVersion)
        {
            // Fixed to false, so saving through this method never asks the native side to append
            // to an existing file.
            bool appendMode = false;
            // The caller chooses the file version to write, and a nonzero code throws with it.
            int returnValue = MarshalManager.TVDocument_File_Save(DocumentHandle, fname, fileVersion, appendMode);
            if (returnValue != 0)
            {
                throw new Exception(String.Format("FileSave failed. Error={0}", returnValue));
            }
        }
        #endregion File operations.

        #region Test Property Functions.

        /// <summary>
        /// Steps the compute method through Normal, USRule, Canadian and Rule78, setting two
        /// Canadian basis combinations along the way; no return code or read-back value is
        /// compared, so it returns "OK" unless an exception is thrown.
        /// </summary>
        private string Test_ComputeMethod()
        {
            // Read initial values.
            TVConstants.TVComputeMethod computeMethod;
            // The starting values read here are overwritten later and never written back, so the
            // document ends in Rule78 with the annual basis and compounded odd days.
            MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);
            TVConstants.TVCanadianBasis canadianBasis;
            MarshalManager.CFM_GetCanadianQuotation(DocumentHandle, out canadianBasis);
            TVConstants.TVCanadianOddDays canadianOddDays;
            MarshalManager.CFM_GetDailyMode(DocumentHandle, out canadianOddDays);

            // Change to Normal.
            MarshalManager.CFM_AmortMethod(DocumentHandle, TVConstants.TVComputeMethod.Normal);

            // Verify change occurred.
            MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);

            // Change to US Rule.
            MarshalManager.CFM_AmortMethod(DocumentHandle, TVConstants.TVComputeMethod.USRule);

            // Verify change occurred.
            MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);

            // Change to Canadian Semiannual mode
            canadianBasis = TVConstants.TVCanadianBasis.SemiannualBasis;
            // First combination: semiannual basis with straight-line odd days, set together in one
            // call.
            canadianOddDays = TVConstants.TVCanadianOddDays.OddDaysStraightLine;
            MarshalManager.CFM_SetAmortBasis(DocumentHandle, ref canadianBasis, ref canadianOddDays);

            // Backup.
            MarshalManager.CFM_GetCanadianQuotation(DocumentHandle, out canadianBasis);
            MarshalManager.CFM_GetDailyMode(DocumentHandle, out canadianOddDays);

            // Change to Canadian Annual mode
            canadianBasis = TVConstants.TVCanadianBasis.AnnualBasis;
            // Second combination: annual basis with compounded odd days, set before switching the
            // compute method to Canadian.
            canadianOddDays = TVConstants.TVCanadianOddDays.OddDaysCompounded;
            MarshalManager.CFM_SetAmortBasis(DocumentHandle, ref canadianBasis, ref canadianOddDays);

            // Backup.
            MarshalManager.CFM_GetCanadianQuotation(DocumentHandle, out canadianBasis);
            MarshalManager.CFM_GetDailyMode(DocumentHandle, out canadianOddDays);

            // Change to Canadian.
            MarshalManager.CFM_AmortMethod(DocumentHandle, TVConstants.TVComputeMethod.Canadian);

            // Verify change occurred.
            MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);

            // Change to Rule 78.
            MarshalManager.CFM_AmortMethod(DocumentHandle, TVConstants.TVComputeMethod.Rule78);

            // Verify change occurred.
            MarshalManager.CFM_GetAmortMethod(DocumentHandle, out computeMethod);

            return "OK";
        }

        /// <summary>
        /// Sets the year length to 360, 364 and then 365 days, reading after each step; the
        /// document is left at 365 and the read values are not compared.
        /// </summary>
        private string Test_YearLength()
        {
            // Read initial value.
            TVConstants.TVYearLength yearLength;
            MarshalManager.CFM_GetYearLength(DocumentHandle, out yearLength);

            // Change to 360 days.
            MarshalManager.CFM_YearLength(DocumentHandle, TVConstants.TVYearLength.Y360);

            // Verify change occurred.
            MarshalManager.CFM_GetYearLength(DocumentHandle, out yearLength);

            // Change to 364 days.
            MarshalManager.CFM_YearLength(DocumentHandle, TVConstants.TVYearLength.Y364);

            //Verify change occurred.
            MarshalManager.CFM_GetYearLength(DocumentHandle, out yearLength);

            // Change to 365 days.
            MarshalManager.CFM_YearLength(DocumentHandle, TVConstants.TVYearLength.Y365);

            // Verify change occurred.
            MarshalManager.CFM_GetYearLength(DocumentHandle, out yearLength);

            return "OK";
        }

        /// <summary>
        /// Switches date counting to 30/360 and then back to Normal, leaving Normal in place
        /// whatever the starting value was.
        /// </summary>
        private string Test_DateCounting()
        {
            // Read initial value.
            TVConstants.TVDateCounting dateCounting;
            MarshalManager.CFM_GetDateCounting(DocumentHandle, out dateCounting);

            // Change to 30/360.
            MarshalManager.CFM_SetDateCounting(DocumentHandle, TVConstants.TVDateCounting.ThirtyOver360);

            // Verify change occurred.
            MarshalManager.CFM_GetDateCounting(DocumentHandle, out dateCounting);

            // Change to Actual.
            MarshalManager.CFM_SetDateCounting(DocumentHandle, TVConstants.TVDateCounting.Normal);

            // Verify change occurred.
            MarshalManager.CFM_GetDateCounting(DocumentHandle, out dateCounting);

            return "OK";
        }

        /// <summary>
        /// Writes a weight of 2.0 through the amount-unknown setter and reads it back through the
        /// general unknown-weight getter; the values are not compared.
        /// </summary>
        private string Test_WeightedUnknowns()
        {
            double weightFactor;
            MarshalManager.CFM_GetUnknownWeight(DocumentHandle, out weightFactor);

            weightFactor = 2.0;
            MarshalManager.CFM_SetAmountUnknownWeight(DocumentHandle, weightFactor);

            MarshalManager.CFM_GetUnknownWeight(DocumentHandle, out weightFactor);

            return "OK";
        }

        private string Test_EventPeriod()
        {
            return "";
        }
        #endregion Test Property Functions.

        #region New Property Functions.
        public DateTime GetExpirationDate()
        {
            // On success the native call supplies a DateTime directly, so no TVDate conversion is
            // needed here.
            int returnValue = MarshalManager.GetExpirationDate(_DocumentHandle, out DateTime expirationDate);

            if (returnValue != 0)
            {
                string s = String.Format("GetExpirationDate failed. ReturnValue={0} ", returnValue);
                throw new Exception(s);
            }

            // Date parts are logged without zero padding, so month 5 and day 7 log as -5-7.
            string s1 = String.Format("TVDocument.cs, GetExpirationDate. Date={0}-{1}-{2}",
                expirationDate.Year, expirationDate.Month, expirationDate.Day);
            _Logging.Log(s1);

            return expirationDate;
        }

        #endregion New Property Functions.

        /// <summary>
        /// Nonzero codes throw, so the value returned is always 0; the exception message and log
        /// hold the stringType (labelled fileType) and the full input text.
        /// </summary>
        public int Import(int stringType, string text)
        {
            int returnValue = MarshalManager.Import(_DocumentHandle, stringType, text);
            if (returnValue != 0)
            {
                string s = String.Format("TVDocument.cs, Import. fileType={0}, text={1}", stringType, text);
                _Logging.Log(s);
                throw new Exception(s);
            }
            return returnValue;
        }

        public int Export(int stringType, out string text)
        {
            int textLength;

            // The native call also reports the text length, which is discarded; only the text goes
            // back to the caller.
            int returnValue = MarshalManager.Export(_DocumentHandle, stringType, out text, out textLength);
            if (returnValue != 0)
            {
                string s = String.Format("TVDocument.cs, Export. fileType={0}", stringType);
                _Logging.Log(s);
                throw new Exception(s);
            }
            // As with Import, any nonzero code throws first, so callers only ever receive 0.
            return returnValue;
        }

        public void ErrorString(out string errorString)
        {
            // Fetches the document's error text; a nonzero code from this lookup throws an
            // exception of its own.
            int returnValue = MarshalManager.ErrorString(_DocumentHandle, out errorString);

            if (returnValue != 0)
            {
                string s = String.Format("TVDocument.cs, ErrorString. returnValue={0}", returnValue);
                _Logging.Log(s);
                throw new Exception(s);
            }
        }

        /// <summary>
        /// Thin wrapper over the native custom event calls; it holds the owning document and reads
        /// its DocumentHandle on every call, so it stays bound to that document.
        /// </summary>
        public class CustomEvent
        {
            private TVDocument _tvDocument;

            /// <summary>
            /// CustomEvent - Constructor.
            /// </summary>
            /// <param name="tvDocument"></param>
            public CustomEvent(TVDocument tvDocument)
            {
                _tvDocument = tvDocument;
            }

            /// <summary>
            /// Add - Adds a custom loan event.
            /// </summary>
            /// <param name="eventName"></param> string
            /// <param name="baseType"></param> TVCustomEventBaseType
            /// <param name="showEventNameInAmortSchedule"></param> bool
            /// <param name="groupID"></param> int
            /// <param name="eventID"></param> out int
            public void Add(string eventName, TVConstants.TVCustomEventBaseType baseType, bool showEventNameInAmortSchedule,
                            int groupID, out int eventID)
            {
                int returnValue;
                // The presence-in-calculation flag isn't exposed to callers; Add always sends
                // true.
                bool presenceInCalculation = true;

                // The native side assigns the new event's ID and writes it to eventID; on a
                // nonzero code the exception names the event.
                returnValue = MarshalManager.CFM_CustomEvent_Add(_tvDocument.DocumentHandle, out eventID, eventName,
                    baseType, showEventNameInAmortSchedule, presenceInCalculation, groupID);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomEvent.Add failed. EventName='{0}', Error={1}", eventName, returnValue));
                }
            }

            /// <summary>
            /// Get - Get a custom loan event.
            /// </summary>
            /// <param name="eventID"></param> int
            /// <param name="eventName"></param> out string
            /// <param name="baseType"></param> out TVCustomEventBaseType
            /// <param name="showEventNameInAmortSchedule"></param> out bool
            /// <param name="groupID"></param> out int
            public void Get(int eventID, out string eventName, out TVConstants.TVCustomEventBaseType baseType, out bool showEventNameInAmortSchedule,
                              out int groupID)
            {
                int returnValue;
                // The native Get also reports the presence flag, which is read into this local and
                // discarded.
                bool presenceInCalculation;

                returnValue = MarshalManager.CFM_CustomEvent_Get(_tvDocument.DocumentHandle, eventID, out eventName,
                    out baseType, out showEventNameInAmortSchedule, out presenceInCalculation, out groupID);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomEvent.Get failed. EventID={0}, Error={1}", eventID, returnValue));
                }
            }

            /// <summary>
            /// Update - Updates a custom loan event.
            /// </summary>
            /// <param name="eventID"></param> int
            /// <param name="eventName"></param> string
            /// <param name="baseType"></param> TVCustomEventBaseType
            /// <param name="showEventNameInAmortSchedule"></param> bool
            /// <param name="groupID"></param> int
            public void Update(int eventID, string eventName, TVConstants.TVCustomEventBaseType baseType, bool showEventNameInAmortSchedule,
                             int groupID)
            {
                int returnValue;
                // Update, like Add, always sends true for the presence flag, so callers can't
                // change it.
                bool presenceInCalculation = true;

                returnValue = MarshalManager.CFM_CustomEvent_Update(_tvDocument.DocumentHandle, eventID, eventName,
                    baseType, showEventNameInAmortSchedule, presenceInCalculation, groupID);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomEvent.Update failed. EventID={0}, Error={1}", eventID, returnValue));
                }
            }

            /// <summary>
            /// Delete - Deletes a custom loan event.
            /// </summary>
            /// <param name="eventID"></param> int
            public void Delete(int eventID)
            {
                // The native delete either succeeds with 0, refuses with TVS_ERR_CE_NOT_DELETABLE,
                // or fails with another code.
                int returnValue = MarshalManager.CFM_CustomEvent_Delete(_tvDocument.DocumentHandle, eventID);

                // The not-deletable code is checked first so it gets its own message; any other
                // nonzero code falls through to the generic message below.
                if (returnValue == (int)TVConstants.TVError.TVS_ERR_CE_NOT_DELETABLE)
                {
                    throw new Exception(String.Format("CustomEvent.Delete failed. EventID cannot be deleted. EventID={0}", eventID));
                }

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomEvent.Delete failed. EventID={0}, Error={1}", eventID, returnValue));
                }
            }

            /// <summary>
            /// List - Lists all of the supported custom loan event.
            /// </summary>
            public void List(int groupID, ref int[] loanEventIDTable, ref int[] paymentEventIDTable)
            {
                // Both tables are passed by ref, so the native call can fill or replace the arrays
                // the caller passed in for the given group.
                int returnValue = MarshalManager.CFM_CustomEvent_List(_tvDocument.DocumentHandle, groupID,
                    ref loanEventIDTable, ref paymentEventIDTable);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomEvent.List failed. GroupID={0}, Error={1}", groupID, returnValue));
                }
            }
        }

        /// <summary>
        /// Group counterpart of CustomEvent, with the same back reference to the owning document
        /// and the same return-code handling.
        /// </summary>
        public class CustomGroup
        {
            private TVDocument _tvDocument;
            /// <summary>
            /// Fixed count of 20 custom groups, visible only inside this assembly.
            /// </summary>
            internal const int MAX_NUMBER_CUSTOM_GROUPS = 20;

            public CustomGroup(TVDocument tvDocument)
            {
                _tvDocument = tvDocument;
            }

            /// <summary>
            /// Add - Adds a custom cash flow group.
            /// </summary>
            /// <param name="groupID"></param> out int
            /// <param name="groupName"></param> string
            /// <param name="groupType"></param> TVCustomGroupType
            /// <param name="include"></param> bool
            public void Add(out int groupID, string groupName, TVConstants.TVCustomGroupType groupType, bool include)
            {
                int returnValue;
                // As with custom events, the presence-in-calculation flag is always sent as true
                // on Add.
                bool presentInCalculation = true;

                // The native side assigns the new group's ID into groupID; include is passed
                // through as the caller gave it.
                returnValue = MarshalManager.CFM_CustomEventGroup_Add(_tvDocument.DocumentHandle, out groupID,
                    groupName, groupType, include, presentInCalculation);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomGroup.Add failed. GroupName='{0}', Error={1}", groupName, returnValue));
                }
            }

            /// <summary>
            /// Get - Gets a custom cash flow group.
            /// </summary>
            /// <param name="groupID"></param> int
            /// <param name="groupName"></param> out string
            /// <param name="groupType"></param> out TVCustomGroupType
            /// <param name="include"></param> out bool
            public void Get(int groupID, out string groupName, out TVConstants.TVCustomGroupType groupType, out bool include)
            {
                int returnValue;
                // The presence flag comes back from the native Get and is discarded here.
                bool presentInCalculation;

                returnValue = MarshalManager.CFM_CustomEventGroup_Get(_tvDocument.DocumentHandle, groupID,
                    out groupName, out groupType, out include, out presentInCalculation);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomGroup.Get failed. GroupID={0}, Error={1}", groupID, returnValue));
                }
            }

            /// <summary>
            /// Update - Updates a custom cash flow group.
            /// </summary>
            /// <param name="groupID"></param> int
            /// <param name="groupName"></param> string
            /// <param name="groupType"></param> TVCustomGroupType
            /// <param name="include"></param> bool
            public void Update(int groupID, string groupName, TVConstants.TVCustomGroupType groupType, bool include)
            {
                int returnValue;
                // Update also fixes the presence flag to true, so only name, type and include can
                // change.
                bool presentInCalculation = true;

                returnValue = MarshalManager.CFM_CustomEventGroup_Update(_tvDocument.DocumentHandle, groupID,
                    groupName, groupType, include, presentInCalculation);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomGroup.Update failed. GroupID={0}, Error={1}", groupID, returnValue));
                }
            }

            /// <summary>
            /// Delete - Deletes a group event.
            /// </summary>
            /// <param name="groupID"></param> int
            public void Delete(int groupID)
            {
                // Like CustomEvent.Delete, the not-deletable code is handled first with its own
                // message before the generic failure check.
                int returnValue = MarshalManager.CFM_CustomEventGroup_Delete(_tvDocument.DocumentHandle, groupID);

                if (returnValue == (int)TVConstants.TVError.TVS_ERR_CE_NOT_DELETABLE)
                {
                    throw new Exception(String.Format("CustomEvent.Delete failed. GroupID cannot be deleted. EventID={0}", groupID));
                }

                if (returnValue != 0)
                {
                    // The document's error text is fetched on a generic failure; if that lookup
                    // itself fails, ErrorString's exception is thrown instead of the one below.
                    _tvDocument.ErrorString(out string errorString);

                    throw new Exception(String.Format("CustomGroup.Delete failed. GroupID={0}, Error={1}", groupID, returnValue));
                }
            }

            /// <summary>
            /// List - Lists all of the supported custom loan group ID's.
            /// </summary>
            public void List(ref int[] groupIDTable)
            {
                // The count starts at 0 and is passed by ref next to the table; the native side
                // may update it, but the value isn't returned to the caller.
                int groupCount = 0;
                int returnValue = MarshalManager.CFM_CustomEventGroup_List(_tvDocument.DocumentHandle, ref groupCount, ref groupIDTable);

                if (returnValue != 0)
                {
                    throw new Exception(String.Format("CustomGroup.List failed. Error={0}", returnValue));
                }
            }
        }

    }

}
