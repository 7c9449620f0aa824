namespace TValue6Engine2
{
    /// <summary>
    /// TVAmortizationSchedule - the amortization schedule of a document and the names of its lines.
    /// </summary>
    public class TVAmortizationSchedule
    {
        internal AmortizationLineTypes amortizationLineTypes;

        public TVAmortizationSchedule(TVDocument parentDocument, int documentHandle)
        {
            amortizationLineTypes = new AmortizationLineTypes(documentHandle);
        }

        /// <summary>
        /// AmortizationLineType - how an event's lines are named in the schedule.
        /// </summary>
        internal class AmortizationLineType
        {
            public string Name;
            public bool IsEnumerateEnabled;
        }

        /// <summary>
        /// AmortizationLineTypes - the document's custom events by event id, read when asked.
        /// </summary>
        internal class AmortizationLineTypes
        {
            private int DocumentHandle;

            public AmortizationLineTypes(int documentHandle)
            {
                DocumentHandle = documentHandle;
            }

            /// <summary>
            /// Every read asks the native layer again and builds a new object, so changing the
            /// returned Name or flag is not stored anywhere.
            /// </summary>
            public AmortizationLineType this[int eventID]
            {
                get
                {
                    MarshalManager.CFM_CustomEvent_Get(DocumentHandle, eventID, out string name, out TVConstants.TVCustomEventBaseType baseType,
                        out bool isInAmortSchedule, out bool isEditable, out int groupID);
                    // Enumeration is enabled exactly when the custom event is not flagged as shown
                    // in the amortization schedule.
                    return new AmortizationLineType { Name = name, IsEnumerateEnabled = !isInAmortSchedule };
                }
            }
        }
    }

    /// <summary>
    /// AmortizationScheduleSettings - the settings of a document's amortization schedule.
    /// </summary>
    internal class AmortizationScheduleSettings
    {
        public Enums.TVFiscalYearendMonth FiscalYearendMonth { get; set; }

        public AmortizationScheduleSettings(TVDocument parentDocument)
        {
            // New settings always start with a December fiscal year end.
            FiscalYearendMonth = Enums.TVFiscalYearendMonth.December;
        }
    }
}
