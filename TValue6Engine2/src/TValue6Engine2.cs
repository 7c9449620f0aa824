/*
 * Defines event and event-group data holders, a fixed set of six built-in event groups, tag-name
 * constants with static helpers that read and write tags through MarshalManager native calls, and
 * a workspace wrapper. TVWorkspace's constructor has to succeed before any other step. It reads
 * the config file, creates the log, checks the native library's presence and version, and gets a
 * workspace handle from WKS_Create. The tag helpers then reach native storage through a
 * TVDocument's DocumentHandle, or through handle 0 when the Workspace helpers get no document.
 * Delete hands the same workspace handle back to the native side.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.IO;
using System.ComponentModel;
using Enums;
using System.Diagnostics;
using System.Xml.Serialization;

namespace TValue6Engine2
{
    /// <summary>
    /// Pairs an event type name with a custom-event base type; both fields are public and are set
    /// only by the constructor.
    /// </summary>
    internal class ConvertEventType
    {
        public string EventTypeName;
        public TVConstants.TVCustomEventBaseType EventBaseType;

        public ConvertEventType(string eventTypeName, TVConstants.TVCustomEventBaseType eventBaseType)
        {
            EventTypeName = eventTypeName;
            EventBaseType = eventBaseType;
        }
    }

    /// <summary>
    /// Pairs a period name with a period type and a count; all three are stored exactly as passed,
    /// with no range check on PCount.
    /// </summary>
    internal class ConvertPeriod
    {
        public string PeriodName;
        public Enums.TVSPeriodType PeriodType;
        public int PCount;

        public ConvertPeriod(string periodName, Enums.TVSPeriodType periodType, int pcount)
        {
            PeriodName = periodName;
            PeriodType = periodType;
            PCount = pcount;
        }
    }

    /// <summary>
    /// TVEvent stores an Event, used as input to TVSerie
    /// </summary>
    public class TVEvent
    {
        #region "Constants"
        /// <summary>
        /// Hex color strings for each base event type. Initialize below writes the same color
        /// literals inline, so changing a color means updating both places.
        /// </summary>
        public const string COLOR_LOAN = "#008000";
        public const string COLOR_PAYMENT = "#6b8e23";
        public const string COLOR_DEPOSIT = "#D2691e";
        public const string COLOR_WITHDRAWAL = "#F08080";
        public const string COLOR_RATE_CHANGE = "#00FFFFFF";

        /// <summary>
        /// Base types are plain strings rather than an enum, so matching depends on exact text,
        /// including the space in "Rate Change".
        /// </summary>
        public const string EventBaseType_Undefined = "Undefined";
        public const string EventBaseType_Loan = "Loan";
        public const string EventBaseType_Payment = "Payment";
        public const string EventBaseType_Deposit = "Deposit";
        public const string EventBaseType_Withdrawal = "Withdrawal";
        public const string EventBaseType_RateChange = "Rate Change";
        #endregion

        #region "Properties"
        public int EventId { get; set; }
        public int EventGroupId { get; set; }
        public string EventName { get; set; }
        /// <summary>
        /// Expected to hold one of the EventBaseType_ strings above, but the setter accepts any
        /// text.
        /// </summary>
        public string EventBaseType { get; set; }
        public string EventColorName { get; set; }
        #endregion

        #region "Constructors"
        /// <summary>
        /// Defaults give id 0, an empty name and color, and the Undefined base type, so a new event
        /// never carries null strings.
        /// </summary>
        public TVEvent()
        {          
            EventId = 0;
            EventGroupId = 0;
            EventName = "";
            EventBaseType = EventBaseType_Undefined;
            EventColorName = "";
        }

        /// <summary>
        /// Stores every argument as given; nothing checks that eventGroupId matches the group whose
        /// Events list the event is later added to.
        /// </summary>
        public TVEvent(int eventId, int eventGroupId, string eventName,
            string eventBaseType, string eventColorName)
        {
            EventId = eventId;
            EventGroupId = eventGroupId;
            EventName = eventName;
            EventBaseType = eventBaseType;
            EventColorName = eventColorName;
        }
        #endregion
    }

    /// <summary>
    /// TVEventGroup stores an Event Group
    /// </summary>
    public class TVEventGroup
    {
        #region "Constants"
        /// <summary>
        /// In Initialize's data, LoanPayment groups hold only Loan and Payment events, and
        /// DepositWithdrawal groups hold only Deposit and Withdrawal events.
        /// </summary>
        public const string GroupBaseType_Undefined = "Undefined";
        public const string GroupBaseType_LoanPayment = "LoanPayment";
        public const string GroupBaseType_DepositWithdrawal = "DepositWithdrawal";
        #endregion

        #region "Properties"
        public int EventGroupId { get; set; }
        public string EventGroupName { get; set; }
        public string GroupBaseType { get; set; }
        /// <summary>
        /// Initialize creates groups 1 and 2 with false here and groups 3 to 6 with true.
        /// </summary>
        public bool CanBeDeleted { get; set; }
        /// <summary>
        /// Both constructors start this as an empty list, so callers can Add to it at once unless
        /// the public setter is later given null.
        /// </summary>
        public List<TVEvent> Events { get; set; }
        #endregion

        #region "Constructors"
        public TVEventGroup()
        {
            EventGroupId = 0;
            EventGroupName = "";
            GroupBaseType = GroupBaseType_Undefined;
            CanBeDeleted = false;
            Events = new List<TVEvent>();
        }

        public TVEventGroup(int eventGroupId, string eventGroupName,
            string groupBaseType, 
            bool canBeDeleted)
        {
            EventGroupId = eventGroupId;
            EventGroupName = eventGroupName;
            GroupBaseType = groupBaseType;
            CanBeDeleted = canBeDeleted;
            Events = new List<TVEvent>();
        }
        #endregion
    }

    /// <summary>
    /// TVEventGroupList stores an Event Group List
    /// </summary>
    public class TVEventGroupList
    {
        #region "Constructors"
        public TVEventGroupList()
        {  
        }
        #endregion

        /// <summary>
        /// Read the event group list
        /// </summary>
        public static List<TVEventGroup> Read()
        {
            // Initialize builds a new list on every call, so edits made to a list returned here
            // are not seen by later reads.
            return Initialize();
        }

        /// <summary>
        /// Write the event group list
        /// </summary>
        public static void Write(List<TVEventGroup> listTVEventGroup)
        {
            throw new Exception("Write not implemented.");
        }

        /// <summary>
        /// Builds six groups holding fourteen events with ids 1 to 14, and each event's group id
        /// equals its group's id. Later groups give events names that differ from their base type:
        /// "Lease" and "Commission" both have base type Loan, and "Residual" has base type Payment.
        /// </summary>
        public static List<TVEventGroup> Initialize()
        {
            List<TVEventGroup> list = new List<TVEventGroup>();

            TVEventGroup tVEventGroup = new TVEventGroup(1, "Loans and Payments", "LoanPayment", false);
            tVEventGroup.Events.Add(new TVEvent(1, 1, "Loan", "Loan", "#008000"));
            tVEventGroup.Events.Add(new TVEvent(2, 1, "Payment", "Payment", "#6b8e23"));
            list.Add(tVEventGroup);

            tVEventGroup = new TVEventGroup(2, "Deposits and Withdrawals", "DepositWithdrawal", false);
            tVEventGroup.Events.Add(new TVEvent(3, 2, "Deposit", "Deposit", "#D2691e"));
            tVEventGroup.Events.Add(new TVEvent(4, 2, "Withdrawal", "Withdrawal", "#F08080"));
            list.Add(tVEventGroup);

            // From this group on, groups are deletable and several differently named events share
            // one base type.
            tVEventGroup = new TVEventGroup(3, "Leases and Lease Payments", "LoanPayment", true);
            tVEventGroup.Events.Add(new TVEvent(5, 3, "Lease", "Loan", "#008000"));
            tVEventGroup.Events.Add(new TVEvent(6, 3, "Commission", "Loan", "#008000"));
            tVEventGroup.Events.Add(new TVEvent(7, 3, "Lease Payment", "Payment", "#6b8e23"));
            tVEventGroup.Events.Add(new TVEvent(8, 3, "Residual", "Payment", "#6b8e23"));
            list.Add(tVEventGroup);

            tVEventGroup = new TVEventGroup(4, "Invests and Returns", "DepositWithdrawal", true);
            tVEventGroup.Events.Add(new TVEvent(9, 4, "Invest", "Deposit", "#D2691e"));
            tVEventGroup.Events.Add(new TVEvent(10, 4, "Return", "Withdrawal", "#F08080"));
            list.Add(tVEventGroup);

            tVEventGroup = new TVEventGroup(5, "Custom Loan Payment 1", "LoanPayment", true);
            tVEventGroup.Events.Add(new TVEvent(11, 5, "Custom Loan", "Loan", "#008000"));
            tVEventGroup.Events.Add(new TVEvent(12, 5, "Custom Payment", "Payment", "#6b8e23"));
            list.Add(tVEventGroup);

            tVEventGroup = new TVEventGroup(6, "Custom Deposit Withdrawal 1", "DepositWithdrawal", true);
            tVEventGroup.Events.Add(new TVEvent(13, 6, "Custom Deposit", "Deposit", "#D2691e"));
            tVEventGroup.Events.Add(new TVEvent(14, 6, "Custom Withdrawal", "Withdrawal", "#F08080"));
            list.Add(tVEventGroup);

            return list;
        }
    }

    public class TVTag
    {
        /// <summary>
        /// Passes the workspace's handle to the native dump call; the argument must be a
        /// TVWorkspace or the cast throws InvalidCastException.
        /// </summary>
        private static void DumpTagsWorkspace(object handle)
        {
            MarshalManager.TVS_DumpTags(((TVWorkspace)handle).WorkspaceHandle);
        }

        /// <summary>
        /// Same as above with a document's handle; any argument that is not a TVDocument makes the
        /// cast throw.
        /// </summary>
        private static void DumpTagsDocument(object handle)
        {
            MarshalManager.TVS_DumpTags(((TVDocument)handle).DocumentHandle);
        }

        /// <summary>
        /// Handle 0 is the same value the Workspace helpers pass to the native tag calls when no
        /// document is given.
        /// </summary>
        private static void DumpTagsZero()
        {
            MarshalManager.TVS_DumpTags(0);
        }

        public TVTag()
        {
        }

        #region "Workspace"
        /// <summary>
        /// TVTag.Workspace Property Tags.
        /// </summary>
        public static class Workspace
        {
            //// data type: string
            //// values: 
            //// ActualActual         
            //// 365/365
            //// 365/360
            //// 365/366(US)
            //// 365/366(Canadian)
            //// 366/360
            //// 366/365
            //// 366/366
            //// 30/360 (ISMA European)
            //// 30/360 (Bond Basis)
            //// 30/360 (SIA)
            //// 30/360 (German)
            //// UKBanks Basis 
            public const string TAG_COMPUTE_METHOD = "ComputeMethod";

            //// data type: string
            //// values = Actual, Actual/365, Actual/366, 360, 365, 366
            public const string TAG_YEAR_LENGTH = "YearLength";

            //// needed by the German compute method
            //// data type: string
            //// values: EndOfMonth
            ////         EffectiveDate
            ////         SpecificDate
            public const string TAG_DATE_COUNT_METHOD = "DateCountMethod";

            //// There are two ways to compute year basis in Canada:
            //// a year of 365 days with interest paid on odd days,
            //// a year of 366 days with no odd days
            //// data type: string 
            public const string TAG_CANADIAN_YEAR_BASIS = "CanadianYearBasis";

            //// used by Canadian compute method
            //// data type: string
            //// 365/365 Only, 365/366 Only, 365 & 366, 365 with Odd days, 366 with Odd days, & 365/366 with Odd Days
            public const string TAG_CANADIAN_ODD_DAYS = "CanadianOddDays";

            //// data type: string Text Yes/No
            //// EventValues always displayed with no decimal values.
            public const string TAG_IS_WHOLE_DOLLAR_ONLY = "IsWholeDollarOnly";
            //// note>   This also applies to non-dollar values

            //// data type: string
            //// values: Day, Week, OctaDay, SemiMonth, BiMonth, SemiQuarter, Month, Quarter, CertainPeriod, HalfYear, Year, FiscalYear, 
            ////         BiennialYear, QuadrennialYear, DecadeYear, ADayPeriod, Life
            public const string TAG_DEFAULT_COMPOUND_PERIOD = "DefaultCompoundPeriod";

            //// data type: string
            //// values: Loan, Payment, Deposit, Withdrawal, Rate Change
            public const string TAG_DEFAULT_EVENT = "DefaultEvent";
            /// <summary>
            /// These include and totals names share their string values with the Document tag
            /// constants; the helper class they are passed to decides which native store is used.
            /// </summary>
            public const string TAG_IS_DEFAULT_SECOND_EVENT_DATE_SAME_AS_FIRST = "IsDefaultSecondEventDateSameAsFirst";
            public const string TAG_INCLUDE_DATE = "IncludeDate";
            public const string TAG_INCLUDE_TIME = "IncludeTime";
            public const string TAG_INCLUDE_LABEL = "IncludeLabel";
            public const string TAG_INCLUDE_COMPOUND_PERIOD = "IncludeCompoundPeriod";

            //// data type: string Text Yes/No
            //// do we combine multiple CF events that occur on the same date, into a single event?
            public const string TAG_COMBINE_USER_COLUMNS = "CombineUserColumns";
            public const string TAG_INCLUDE_MEMO = "IncludeMemo";
            public const string TAG_IS_TOTALS_ONLY = "IsTotalsOnly";
            public const string TAG_INCLUDE_MONTHLY_TOTALS = "IncludeMonthlyTotals";
            public const string TAG_INCLUDE_QUARTERLY_TOTALS = "IncludeQuarterlyTotals";
            public const string TAG_INCLUDE_ANNUAL_TOTALS = "IncludeAnnualTotals";
            public const string TAG_INCLUDE_GRAND_TOTALS = "IncludeGrandTotals";
            public const string TAG_INCLUDE_NOMINAL_RATE = "IncludeNominalRate";
            public const string TAG_INCLUDE_EFFECTIVE_RATE = "IncludeEffectiveRate";
            public const string TAG_INCLUDE_PERIODIC_RATE = "IncludePeriodicRate";
            public const string TAG_INCLUDE_DAILY_RATE = "IncludeDailyRate";
            public const string TAG_INCLUDE_RATE_CHANGES = "IncludeRateChanges";

            ///<summary>
            ///fiscal year ending month
            ///data type: int
            ///Jan=1
            ///Feb=2
            ///Mar=3
            ///Apr=4
            ///May=5
            ///Jun=6
            ///Jul=7
            ///Aug=8
            ///Sep=9
            ///Oct=10
            ///Nov=11
            ///Dec=12
            ///</summary>
            public const string TAG_FISCALYEARENDMONTH = "FiscalYearEndMonth";

            /// <summary>
            /// Output Settings
            /// </summary>
            public const string TAG_IS_SERIES_INFO_ALWAYS_VISIBLE = "IsSeriesInfoAlwaysVisible";
            public const string TAG_ROUNDING_SPECIFIC_LINE_SERIES_LOCATION = "RoundingSpecificLineSeriesLocation";
            public const string TAG_ROUNDING_SPECIFIC_LINE = "RoundingSpecificLine";
            public const string TAG_ROUNDING_ADJUSTMENT_TYPE = "RoundingAdjustmentType";

            public const string TAG_THEME_TYPE = "ThemeType";

            /// <summary>
            /// Test if a Tag has been set.
            /// </summary>
            /// <param name="tvDocument">Null if not used.</param>
            public static bool TagExists(TVDocument tvDocument, string tagName)
            {
                // With a document, the workspace-tag store is queried through that document's
                // handle; without one, the plain tag store is queried at handle 0.
                bool retVal;
                //// Look at the document level when a document is given
                if (tvDocument != null)
                {
                    retVal = MarshalManager.TVS_WorkspaceTagExists(tvDocument.DocumentHandle, ref tagName);
                }
                else
                {
                    retVal = MarshalManager.TVS_TagExists(0, ref tagName);
                }

                return retVal;
            }

            /// <summary>
            /// Will return an empty string if not found.
            /// </summary>
            public static string GetTag(TVDocument tvDocument, string tagName)
            {
                // Starts empty so a missing tag yields "", which a caller cannot tell apart from a
                // tag set to an empty string.
                string value = "";

                //// Look at the document level when a document is given
                if (tvDocument != null)
                {
                    // The existence check runs first so the native read is made only for a tag
                    // that is present; otherwise value keeps its empty start.
                    if (MarshalManager.TVS_WorkspaceTagExists(tvDocument.DocumentHandle, ref tagName))
                        MarshalManager.TVS_GetTagWorkspace(tvDocument.DocumentHandle, ref tagName, out value);
                }
                else if (MarshalManager.TVS_TagExists(0, ref tagName))
                    MarshalManager.TVS_GetTag(0, ref tagName, out value);

                return value;
            }

            /// <summary>
            /// Unlike TagExists and GetTag, this method needs a non-null tvDocument, because its
            /// DocumentHandle is read directly and a null throws NullReferenceException.
            /// </summary>
            public static void SetTag(TVDocument tvDocument, string tagName, string value)
            {
                int index;

                //// try to set the doc tag first
                if (MarshalManager.TVS_WorkspaceTagExists(tvDocument.DocumentHandle, ref tagName))
                    index = MarshalManager.TVS_SetTagWorkspace(tvDocument.DocumentHandle, ref tagName, ref value, true);
                else
                    index = MarshalManager.TVS_SetTagWorkspace(tvDocument.DocumentHandle, ref tagName, ref value, true);

                // A nonzero native return counts as failure and is thrown with the tag name and
                // code, so code 3 for tag YearLength gives "Workspace SetTag(YearLength) failed.
                // Error code 3".
                if (index != 0)
                    throw new Exception(string.Format("Workspace SetTag({0}) failed. Error code {1}", tagName, index));
            }

            /// <summary>
            /// A tag that does not exist is skipped without error, and a null document throws
            /// NullReferenceException when its handle is read.
            /// </summary>
            public static void DeleteTag(TVDocument tvDocument, string tagName)
            {
                //// try to delete the doc tag first
                if (MarshalManager.TVS_WorkspaceTagExists(tvDocument.DocumentHandle, ref tagName))
                    MarshalManager.TVS_DeleteWorkspaceTag(tvDocument.DocumentHandle, ref tagName);
            }
        }
        #endregion

        #region "Document"
        /// <summary>
        /// TValueDocument.Report Property Tags.
        /// </summary>
        public static class Document
        {
            /// <summary>
            /// These names address tags stored on the document itself. Some share text with
            /// Workspace tags, but they go through the plain TVS_ tag calls on DocumentHandle
            /// instead of the workspace-tag calls.
            /// </summary>
            public const string TAG_INCLUDE_DATE = "IncludeDate";
            public const string TAG_INCLUDE_TIME = "IncludeTime";
            public const string TAG_INCLUDE_LABEL = "IncludeLabel";
            public const string TAG_INCLUDE_ROUNDING_MESSAGE = "IncludeRoundingMessage";
            public const string TAG_INCLUDE_COMPOUND_PERIOD = "IncludeCompoundPeriod";
            public const string TAG_COMBINE_USER_COLUMNS = "CombineUserColumns";
            public const string TAG_INCLUDE_MEMO = "IncludeMemo";
            public const string TAG_IS_TOTALS_ONLY = "IsTotalsOnly";
            public const string TAG_INCLUDE_MONTHLY_TOTALS = "IncludeMonthlyTotals";
            public const string TAG_INCLUDE_QUARTERLY_TOTALS = "IncludeQuarterlyTotals";
            public const string TAG_INCLUDE_ANNUAL_TOTALS = "IncludeAnnualTotals";
            public const string TAG_INCLUDE_GRAND_TOTALS = "IncludeGrandTotals";
            public const string TAG_INCLUDE_NOMINAL_RATE = "IncludeNominalRate";
            public const string TAG_INCLUDE_EFFECTIVE_RATE = "IncludeEffectiveRate";
            public const string TAG_INCLUDE_PERIODIC_RATE = "IncludePeriodicRate";
            public const string TAG_INCLUDE_DAILY_RATE = "IncludeDailyRate";
            public const string TAG_INCLUDE_RATE_CHANGES = "IncludeRateChanges";
            public const string TAG_INCLUDE_APR = "IncludeAPR";

            ///<summary>
            ///fiscal year ending month
            ///data type: int
            ///Jan=1
            ///Feb=2
            ///Mar=3
            ///Apr=4
            ///May=5
            ///Jun=6
            ///Jul=7
            ///Aug=8
            ///Sep=9
            ///Oct=10
            ///Nov=11
            ///Dec=12
            ///</summary>
            public const string TAG_FISCAL_YEAREND_MONTH = "FiscalYearEndMonth";

            /// <summary>
            /// Header/Footer Editing feature
            /// </summary>
            public const string TAG_HEADER_TEMPLATE_A = "HeaderTemplateA";
            public const string TAG_FOOTER_TEMPLATE_A = "FooterTemplateA";
            public const string TAG_HEADER_TEMPLATE_B = "HeaderTemplateB";
            public const string TAG_FOOTER_TEMPLATE_B = "FooterTemplateB";

            public const string TAG_REPORT_ITEMS = "ReportItems";

            /// <summary>
            /// Needs a non-null document; unlike Workspace.TagExists there is no fallback to handle
            /// 0.
            /// </summary>
            public static bool TagExists(TVDocument tvDocument, string tagName)
            {
                return MarshalManager.TVS_TagExists(tvDocument.DocumentHandle, ref tagName);
            }

            /// <summary>
            /// Will return an empty string if not found.
            /// </summary>
            public static string GetTag(TVDocument tvDocument, string tagName)
            {
                // Stays empty when the tag is missing, matching the Workspace version's contract.
                string value = "";

                if (MarshalManager.TVS_TagExists(tvDocument.DocumentHandle, ref tagName))
                    MarshalManager.TVS_GetTag(tvDocument.DocumentHandle, ref tagName, out value);

                return value;
            }

            public static void SetTag(TVDocument tvDocument, string tagName, string value)
            {
                int index;

                // An existing tag is updated with TVS_SetTag and a missing one is created with
                // TVS_CreateTag, so SetTag works as an upsert whichever state the tag is in.
                if (MarshalManager.TVS_TagExists(tvDocument.DocumentHandle, ref tagName))
                    index = MarshalManager.TVS_SetTag(tvDocument.DocumentHandle, ref tagName, ref value);
                else
                    index = MarshalManager.TVS_CreateTag(tvDocument.DocumentHandle, ref tagName, ref value);

                // Both native calls report success as 0; any other value is thrown with the tag
                // name and the code.
                if (index != 0)
                    throw new Exception(string.Format("Document SetTag({0}) failed. Error code {1}", tagName, index));
            }

            public static void DeleteTag(TVDocument tvDocument, string tagName)
            {
                // A missing tag is skipped, so a second delete of the same tag does nothing.
                if (MarshalManager.TVS_TagExists(tvDocument.DocumentHandle, ref tagName))
                    MarshalManager.TVS_DeleteTag(tvDocument.DocumentHandle, ref tagName);
            }
        }
        #endregion
    }

    /// <summary>
    /// TVWorkspace stores a workspace and contains methods for the workspace
    /// </summary>
    public class TVWorkspace
    {
        /// <summary>
        /// Lowest packed version the constructor accepts; it is compared against the value built
        /// from the four version parts below.
        /// </summary>
        private const int TVALUE6_VERSION = 100729592;

        #region "Constructors"
        /// <summary>
        /// TVWorkspace Constructor.
        /// </summary>
        public TVWorkspace(long customerId)
        {
            //// Error check before setting Logging  
            ConfigFile.TValueEngine configFile;

            //// Create Config File
            string message;
            // The config must be checked and read first, because the log file's enabled flag comes
            // from it. A failure here is rethrown as a plain Exception whose message prefixes the
            // original one.
            try
            {
                ConfigFile.CheckConfigFileExists();

                //// Read TValueEngine Config File
                configFile = ConfigFile.ReadConfigFile();
            }
            catch (Exception e)
            {
                message = String.Format("Unable to create Config File. {0}", e.Message);
                throw new Exception(message);
            }

            //// Create Log File
            try
            {
                // Once this succeeds _Logging is set, so every later step can log, and Delete and
                // ResetLogging depend on it being set here.
                _Logging = new Logging(configFile.Parameters.Logging.Enabled);
                _Logging.CreateLogFile();
                _Logging.Log("TVWorkspace.cs, TVWorkspace ctor started.");
            }
            catch (Exception e)
            {
                message = String.Format("Unable to create Log File. {0}", e.Message);
                throw new Exception(message);
            }

            //// Check if TValue6.dll is in project directory
            try
            {
                // The DLL file check runs only for desktop application types and looks in the
                // current directory, the same one GetCurrentDirectory returns.
                if (SupportSystem.GetAppType() == SupportSystem.ApplicationType.Desktop)
                {
                    string path = Directory.GetCurrentDirectory();
                    path = System.IO.Path.Combine(path, "TValue6.dll");
                    if (!File.Exists(path))
                    {
                        message = String.Format("Unable to find TValue6.dll. Expected path={0} ", path);
                        _Logging.Log(message);
                        throw new Exception(message);
                    }

                    _Logging.Log("TVWorkspace.cs, TValue6.dll found.");
                }
            }
            catch (Exception)
            {
                _Logging.Log("TVWorkspace.cs, Unable to search for TValue6.dll.");
            }

            //// Check TValue6.dll version
            int major, minor, rel, build;
            int millenium, century, decade;

            try
            {
                TValue6Engine2 engine = new TValue6Engine2();
                engine.Version(out major, out minor, out rel, out build);
                millenium = major << 24;
                century = minor << 20;
                decade = rel << 16;
                if (millenium + century + decade + build < TVALUE6_VERSION)
                {
                    message = String.Format("TValue6.dll has bad version number. Current version={0}.{1}.{2}.{3}", major, minor, rel, build);
                    _Logging.Log(message);
                    throw new Exception(message);
                }

                _Logging.Log("TVWorkspace.cs, TValue6.dll version number is OK.");
            }
            catch (Exception e)
            {
                throw e;
            }

            //// Create workspace and get its handle
            try
            {
                // _CustomerId is stored before the native call so the failure message can report
                // it. WKS_Create fills _WorkspaceHandle through its out parameter and returns 0 on
                // success.
                _CustomerId = customerId;
                int retVal = MarshalManager.WKS_Create(customerId, out _WorkspaceHandle);
                if (retVal != 0)
                {
                    message = String.Format("Invalid CustomerId. CustomerId={0} ReturnValue={1}", _CustomerId, retVal);
                    _Logging.Log(message);
                    throw new Exception(message);
                }

                _Logging.Log("TVWorkspace.cs, CustomerId is OK.");
            }
            catch (AccessViolationException e)
            {
                // An access violation raised by the native create is rethrown as a plain Exception
                // carrying a hint that another application of the same kind may be running.
                message = "System.AccessViolationException. Please verify that no other TValue applications are running. \r\n" + e.Message;
                throw new Exception(message);
            }
            catch (Exception e)
            {
                throw e;
            }

            _Logging.Log("TVWorkspace.cs, TVWorkspace ctor finished.\r\n");
        }

        #endregion
        /// <summary>
        /// Property WorkspaceHandle(System.Int32) is read-only and get the WorkspaceHandle which is created during the ctor.
        /// </summary>

        #region "Properties"
        public Int32 WorkspaceHandle
        {
            // Returns the handle set by WKS_Create in the constructor; this is also the value
            // Delete passes to WKS_Delete.
            get
            {
                return _WorkspaceHandle;
            }
        }
        #endregion
        /// <summary>
        /// GetCurrentDirectory() gets the current directory.  
        /// </summary>

        public static string GetCurrentDirectory()
        {
            // Wraps Directory.GetCurrentDirectory, the directory in which the constructor looks
            // for the DLL.
            return Directory.GetCurrentDirectory();
        }

        /// <summary>
        /// GetTValue6DllVersion() gets the version of the TValue6.dll.  
        /// </summary>
        /// <returns>string x.y.r.b where:
        /// x = millenium
        /// y = century
        /// r = decade
        /// b = build
        /// </returns>
        public static string GetTValue6DllVersion()
        {
            int version = MarshalManager.TVSVersion(0);
            int mask;

            //// Process millenium
            mask = unchecked((int)0xFF000000);
            int millenium = (version & mask);
            millenium >>= 24;

            //// Process century
            mask = 0xF00000;
            int century = (version & mask);
            century >>= 20;

            //// Process decade
            mask = 0xF0000;
            int decade = (version & mask);
            decade >>= 16;

            //// Process build
            mask = 0xFFFF;
            int build = (version & mask);

            return string.Format("{0}.{1}.{2}.{3}", millenium, century, decade, build);
        }

        /// <summary>
        /// Delete frees the memory allocated for this workspace. This method must be called before releasing the workspace object.
        /// </summary>
        /// <remarks>TVWorkspace.Delete()</remarks>
        public void Delete()
        {
            // The native call returns 0 on success. Any other value throws, and the log line below
            // is then not written.
            int retVal = MarshalManager.WKS_Delete(_WorkspaceHandle);
            if (retVal != 0)
            {
                throw new Exception(string.Format("Delete failed. Please check for invalid workspaceHandle. ReturnValue={0} ", retVal));
            }

            _Logging.Log("TVWorkspace.cs, Delete.");
        }

        /// <summary>
        /// ResetLogging is a diagnostic function that deletes and creates the Log File.
        /// </summary>
        public void ResetLogging()
        {
            // Deleting before creating leaves a fresh, empty log file; this needs the _Logging
            // object set by the constructor.
            _Logging.DeleteLogFile();
            _Logging.CreateLogFile();
        }

        /// <summary>
        /// Both fields are internal, so other types in the assembly can read and change them
        /// directly.
        /// </summary>
        internal Logging _Logging;
        internal int _WorkspaceHandle;
        /// <summary>
        /// Copied from the constructor argument; in this file it is read only by the
        /// creation-failure message.
        /// </summary>
        private long _CustomerId;

        public string GetBuildDateTime()
        {
            // Passes through the string MarshalManager returns, with no formatting added.
            return MarshalManager.GetBuildDateTime();
        }
    }
}
