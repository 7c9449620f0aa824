using System;
using System.IO;
using TValue6Engine2;
using static Enums.TVCustomGroupType;

namespace CustomEvents_Sample
{
    /// <summary>
    /// Console sample that runs three independent steps against one workspace. Each step creates
    /// its own document and deletes it when it is done.
    /// </summary>
    class Program
    {
        /// <summary>
        /// The sample treats engine amounts as cents. A solved 200000.0 is printed as 2000 after
        /// this division.
        /// </summary>
        private const double CENTS_PER_DOLLAR = 100.0;

        /// <summary>
        /// Show the request text on the console
        /// </summary>
        /// <param name="text"></param>
        private static void ShowLine(string text)
        {
            Console.WriteLine(text);
        }

        /// <summary>
        /// The group listing runs first, so group ID 3, which the lease step expects, can be
        /// checked on screen before that step uses it.
        /// </summary>
        static void Main()
        {
            // Passed only to the workspace constructor. All three steps share the resulting
            // workspace.
            long customerId = 1;

            // create the workspace
            var tvWorkspace = new TVWorkspace(customerId);

            // Print all of the current groups
            ShowAllGroups(tvWorkspace);

            // calculate our Lease
            PerformLeaseGuideCalculation(tvWorkspace);

            // create a schedule with custom events
            CreateScheduleWithCustomEvents(tvWorkspace);
 
            // wait for the user to finalize
            Console.WriteLine("");
            Console.WriteLine("Press Enter to continue.");
            // Blocks until Enter so the console window stays open on the results.
            Console.ReadLine();
        }

        /// <summary>
        /// Create a Child and Spousal Support Schedule.
        /// </summary>
        /// <param name="tvWorkspace"></param>
        private static void CreateScheduleWithCustomEvents(TVWorkspace tvWorkspace)
        {
            ShowLine("Create Custom Group with Events");

            // open a new document so we can drop things onto it
            var tvDocument = new TVDocument(tvWorkspace);

            // These events are applicable for the Deadbeat parent that is required to pay Spousal and Child support.
            // This scenario assumes when they stopped trying to make the court-ordered payments amongst payment would
            // immediately accrue interest.
            // This method will calculate the interest due, and serialize a T-Value 6 file with the computed values.

            // any variables you wish to use for your events or computations
            string label = "Mr Deadbeat got divorced in 2016. Since then, he has not made his required spousal or child support payments.\r\n" +
                    "His daughter was 16 years old, so payments are only required until she hits 18, or for two years.\r\n" +
                    "This requires him to pay 4.5% interest on past amounts.\r\n" +
                    "This sample will calculate the final payment amount and generate a TValue 6 file with the contents.\r\n";
            DateTime divorceDate = new DateTime(2016, 8, 1);
            // Monthly amounts in cents: 200000.0 is 2,000.00 and 50000.00 is 500.00.
            var spousalSupportAmount = 200000.0;
            var childSupportAmount = 50000.00;
            // The spousal series runs 60 months (months 0 to 59). The child series runs 24 months
            // (months 0 to 23).
            var spousalSupportNumber = 60;
            var childSupportNumber = 24;
            // Given in percent. SetPeriodAndRate below receives 4.5 / 100 = 0.045.
            double interestRate = 4.5;

            var customGroupName = "Spousal Support Group";
            var customGroupType = TVConstants.TVCustomGroupType.LoanPayment;
            var customGroupIsDefault = true;

            // create the group that will hold our events
            tvDocument.CustomGroups.Add(out int customGroupID, customGroupName, customGroupType, customGroupIsDefault);

            // Create the Custom Events we will use in the engine
            string[] loanEvents = { "Spousal Support", "Child Support", "Goldfish Support"};
            string[] paymentEvents = { "Deadbeat Payment" };
            // Add writes each new ID into the slot with the same index as its name. So
            // loanEventIDs[0] is the spousal event and loanEventIDs[1] is the child event, and the
            // rows below depend on that order.
            int[] loanEventIDs = new int[loanEvents.Length];
            int[] paymentEventIDs = new int[paymentEvents.Length];
            for (var idx = 0; idx < loanEvents.Length; idx++)
            {
                tvDocument.CustomEvents.Add(loanEvents[idx], TVConstants.TVCustomEventBaseType.Loan, true, customGroupID, out loanEventIDs[idx]);
            }

            for (var idx = 0; idx < paymentEvents.Length; idx++)
            {
                tvDocument.CustomEvents.Add(paymentEvents[idx], TVConstants.TVCustomEventBaseType.Payment, false, customGroupID, out paymentEventIDs[idx]);
            }

            // set our settings that are desired
            tvDocument.SetComputeMethod(TVConstants.TVComputeMethod.Normal);

            // Takes a fraction, not a percent. The lease step passes 0.045 directly for the same
            // 4.5%.
            tvDocument.CashFlowMatrix.SetPeriodAndRate(TVConstants.TVPeriod.Monthly, interestRate/100.00);
            tvDocument.SetLabel(label);

            // Initialize out values we will update in our rows
            int calculatedRow;

            // Plot our loan events
            calculatedRow = 1;
            // Rows are numbered from 1 and must exist before their fields are set. calculatedRow
            // always names the row AddLine just created.
            tvDocument.CashFlowMatrix.AddLine();
            tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Loan, loanEventIDs[0]);  
            tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(divorceDate));
            tvDocument.CashFlowMatrix.SetAmount(calculatedRow, spousalSupportAmount);
            tvDocument.CashFlowMatrix.SetNumber(calculatedRow, spousalSupportNumber);
            tvDocument.CashFlowMatrix.SetEventPeriod(calculatedRow, TVConstants.TVEventPeriod.Monthly);
   
            tvDocument.CashFlowMatrix.AddLine();
            // Incremented after AddLine so the index matches the newest row.
            calculatedRow++;
            tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Loan, loanEventIDs[1]);
            tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(divorceDate));
            tvDocument.CashFlowMatrix.SetAmount(calculatedRow, childSupportAmount);
            tvDocument.CashFlowMatrix.SetNumber(calculatedRow, childSupportNumber);
            tvDocument.CashFlowMatrix.SetEventPeriod(calculatedRow, TVConstants.TVEventPeriod.Monthly);

            // Now add payment for deadbeat, he has no idea how much he will owe when he starts to make payments

            tvDocument.CashFlowMatrix.AddLine();
            calculatedRow++;

            // Month 60 after the divorce date. That is one month after the last spousal draw at
            // month 59 and well after the last child draw at month 23.
            DateTime date = divorceDate.AddMonths(spousalSupportNumber);
            tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Payment, paymentEventIDs[0]);
            tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(date));
            // Solve computes this amount. Only one value may be unknown per solve (see
            // TVS_ERR_COMP_TOO_MANY).
            tvDocument.CashFlowMatrix.SetAmountUnknown(calculatedRow);     
            // A single lump-sum payment rather than a series.
            tvDocument.CashFlowMatrix.SetNumber(calculatedRow, 1);

            // Sort everything
            tvDocument.SortMergeAllLines();
            // The schedule must be sorted before it is solved (see TVS_ERR_NOT_SORTED), so the
            // sort comes first.
            tvDocument.Solve();

            // Sorting may reorder rows, so the payment is read from the last row rather than from
            // row 3. Its month-60 date places it after every loan row.
            var calculatedAmount = tvDocument.CashFlowMatrix.GetAmount(tvDocument.CashFlowMatrix.NumberOfLines);
            ShowLine("The reconciliation amount due is " + (calculatedAmount/CENTS_PER_DOLLAR).ToString());         

            // GetTempPath ends with a directory separator, so plain concatenation yields a path
            // inside the temp folder.
            string filename = Path.GetTempPath() + "Reconciliation.tv6";
            tvDocument.FileSave(filename, (int)TVConstants.TVFileSource.TV_FILESOURCE_TVALUE_REV6);
            ShowLine("This Reconciliation file was successfully created in the Windows Temp Folder. It was saved under the name " + filename);
            

            // close the document, we no longer need it
            tvDocument.Delete();
            ShowLine("");
        }

        /// <summary>
        /// Perform the Lease Guide test.
        /// </summary>
        /// <param name="tvWorkspace"></param>
        private static void PerformLeaseGuideCalculation(TVWorkspace tvWorkspace)
        {
            ShowLine("Lease Test");

            // open a new document so we can drop things onto it
            var tvDocument = new TVDocument(tvWorkspace);

            // Hard-coded group ID. The name and type check below keeps the lease step from running
            // against a different group stored under ID 3.
            int leaseGroupID = 3;

            tvDocument.CustomGroups.Get(leaseGroupID,out string groupName, out TVConstants.TVCustomGroupType groupType, out bool groupIsDefault);
            if (groupName == "Leases and Lease Payments" && groupType == TVConstants.TVCustomGroupType.LoanPayment)
            {
                // get all the loan and payment events associated with the group id
                // we will use the first item of each
                int[] loanEventIDs = new int[] { };
                int[] paymentEventIDs = new int[] { };
                // Both arrays start empty and are replaced through ref with this group's event
                // IDs.
                tvDocument.CustomEvents.List(leaseGroupID, ref loanEventIDs, ref paymentEventIDs);

                // verify we have minimum number of events
                if (loanEventIDs.Length >= 2 && paymentEventIDs.Length >= 2)
                {
                    // get our selected loan and payment IDs
                    var loanEventID = loanEventIDs[0];
                    // Roles come from list order. The first loan event is used for the down
                    // payment, the first payment event for regular payments and the second payment
                    // event for the residual.
                    var loanTotalDollarsFinancedID = loanEventIDs[1];
                    var paymentPaymentOnTimeID = paymentEventIDs[0];
                    var paymentResidualValueID = paymentEventIDs[1];

                    // Set up the date of our events.
                    DateTime loanDate = new DateTime(2021, 6, 8);

                    // any variables you wish to use for your events or computations
                    var downPayment = 2000000.0;
                    // The advance payments are one row on the signing date with unknown weight 2,
                    // and the regular series is shortened by the same count. With 36 payments, 2
                    // are taken up front and 34 follow monthly.
                    var paymentsInAdvance = 2; // We will allow for paymentsInAdvance to be up to 2 payments.
                    var numberOfMonthlyPayments = 36;
                    // In cents: 500000.00 is 5,000.00. Setting it to 0 omits the residual row
                    // entirely.
                    var residualValue = 500000.00;
                    var interestRate = 0.045; // use Monthly interest

                    // Set up out options
                    tvDocument.SetComputeMethod(TVConstants.TVComputeMethod.Normal);
                    // Sets the document's year length to 365 days.
                    tvDocument.SetYearLength(TVConstants.TVYearLength.Y365);
                    tvDocument.CashFlowMatrix.SetPeriodAndRate(TVConstants.TVPeriod.Monthly, interestRate); 

                    // Initialize out values we will update in our rows
                    int calculatedRow;
              
                    // Plot our loan down payment event
                    calculatedRow = 1;
                    tvDocument.CashFlowMatrix.AddLine();
                    tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Loan, loanEventID);
                    tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(loanDate));
                    tvDocument.CashFlowMatrix.SetAmount(calculatedRow, downPayment);
                    tvDocument.CashFlowMatrix.SetNumber(calculatedRow, 1);
                    
                    // Now add in any payments in advance
                    if(paymentsInAdvance > 0)
                    {
                        tvDocument.CashFlowMatrix.AddLine();
                        calculatedRow++;
                        tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Payment, paymentPaymentOnTimeID);
                        tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(loanDate));
                        tvDocument.CashFlowMatrix.SetAmountUnknown(calculatedRow);
                        tvDocument.CashFlowMatrix.SetUnknownWeight(calculatedRow, paymentsInAdvance);
                        tvDocument.CashFlowMatrix.SetNumber(calculatedRow, 1);
                        tvDocument.CashFlowMatrix.SetEventPeriod(calculatedRow, TVConstants.TVEventPeriod.Monthly);
                    }

                    // add the number of monthly payments required to payoff the lease
                    // we will add our residual value at the end
                    tvDocument.CashFlowMatrix.AddLine();
                    calculatedRow++;
                    tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Payment, paymentPaymentOnTimeID);
                    // loanDate moves forward here and again for the residual row, so after this it
                    // no longer holds the signing date.
                    loanDate = loanDate.AddMonths(1);
                    tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(loanDate));
                    tvDocument.CashFlowMatrix.SetAmountUnknown(calculatedRow);
                    // 36 - 2 = 34 regular payments, falling in months 1 to 34.
                    tvDocument.CashFlowMatrix.SetNumber(calculatedRow, numberOfMonthlyPayments-paymentsInAdvance);
                    tvDocument.CashFlowMatrix.SetEventPeriod(calculatedRow, TVConstants.TVEventPeriod.Monthly);

                    // Now add residual value.  Use 0 if no residual value
                    if (residualValue > 0)
                    {
                        tvDocument.CashFlowMatrix.AddLine();
                        calculatedRow++;
                        tvDocument.CashFlowMatrix.SetEvent(calculatedRow, TVConstants.TVEventType.Payment, paymentResidualValueID);
                        // Starting from month 1, this adds 34 + 1 = 35 months, putting the
                        // residual at month 36 after signing. That is two months after the last
                        // regular payment at month 34.
                        loanDate = loanDate.AddMonths(numberOfMonthlyPayments - paymentsInAdvance + 1);
                        tvDocument.CashFlowMatrix.SetStartDate(calculatedRow, TVDate.Create(loanDate));
                        tvDocument.CashFlowMatrix.SetAmount(calculatedRow, residualValue);
                        tvDocument.CashFlowMatrix.SetNumber(calculatedRow, 1);
                        tvDocument.CashFlowMatrix.SetEventPeriod(calculatedRow, TVConstants.TVEventPeriod.Monthly);
                    }

                    // Rows were added in date order (signing, signing, month 1, month 36), so no
                    // sort precedes this solve.
                    tvDocument.Solve();
                   
                    // Row 2 is the advance-payment row only while paymentsInAdvance > 0. With 0 it
                    // is the regular-payment row.
                    var calculatedAmount = tvDocument.CashFlowMatrix.GetAmount(2);
                    ShowLine("The Lease amount is " +  (calculatedAmount / CENTS_PER_DOLLAR).ToString());

                    string filename = Path.GetTempPath() + "LeaseSample.tv6";
                    tvDocument.FileSave(filename, (int) TVConstants.TVFileSource.TV_FILESOURCE_TVALUE_REV6);
                    ShowLine("This Lease file was successfully created in the Windows Temp Folder. It was saved under the name " + filename);
                }
                else
                {
                    ShowLine($"There are insufficient events in Group {leaseGroupID}. Two loan events and two payment events are required. There are {loanEventIDs.Length} loan events and {paymentEventIDs.Length} payment events.");
                }
            }
            else
            { 
                ShowLine($"Group {leaseGroupID} is not named {"Leases and Lease Payments"}. It is named {groupName}. Aborting test.");
            }

            // close the document, we no longer need it
            tvDocument.Delete();
            ShowLine("");
        }

        /// <summary>
        /// Show all Groups and their data.
        /// </summary>
        /// <param name="tvWorkspace"></param>
        private static void ShowAllGroups(TVWorkspace tvWorkspace)
        {
            ShowLine("List Test - This function will show all active groups along with their events and values");

            // open a new document so we can drop things onto it
            var tvDocument = new TVDocument(tvWorkspace);

            // need three lists, the Group IDs, the Loan Event IDs, and the Payment Event IDs
            int[] customGroupIDs = new int[] { };
            // Reused for every group. List replaces their contents on each pass, so nothing
            // carries over from the previous group.
            int[] customLoanEventIDs = new int[] { };
            int[] customPaymentEventIDs = new int[] { };

            tvDocument.CustomGroups.List(ref customGroupIDs);

            // how many custom groups do we have?
            var idx = 0;
            var numGroups = customGroupIDs.Length;
            ShowLine($"Number of Groups: {numGroups}");
            for (idx = 0; idx < numGroups; idx++)
            {
                // We get the Custom Group ID back from the group
                var groupID = customGroupIDs[idx];

                // Get the information about the Group
                tvDocument.CustomGroups.Get(groupID, out string groupName, out TVConstants.TVCustomGroupType groupType, out bool groupIsDefault); 
                // A negative alignment left-justifies and pads: {groupName,-29} pads to 29
                // characters. Longer values are not truncated and push the later columns right.
                ShowLine($"    {idx + 1,-2} {groupID,-2} {groupName,-29} {groupType,-12} {groupIsDefault,-5}");

                // list all of the loan and payment events for this group
                tvDocument.CustomEvents.List(groupID, ref customLoanEventIDs, ref customPaymentEventIDs);

                ShowLine($"        Loan Events: {customLoanEventIDs.Length}");
                for (var idx2 = 0; idx2 < customLoanEventIDs.Length; idx2++)
                {
                    // get the loan event information
                    var eventID = customLoanEventIDs[idx2];
                    // The returned group ID is not printed, because the event is already listed
                    // under groupID.
                    tvDocument.CustomEvents.Get(eventID, out string eventName, out TVConstants.TVCustomEventBaseType eventType, out bool eventDefault, out int groupIDOfEvent);
                    ShowLine($"            {idx2 + 1,-2} {eventID,-3} {eventName,-20} {eventType,-10} {eventDefault,-5}");
                }

                // list all of our payment events too
                ShowLine($"        Payment Events: {customPaymentEventIDs.Length}");
                for (var idx2 = 0; idx2 < customPaymentEventIDs.Length; idx2++)
                {
                    // get the payment event information
                    var eventID = customPaymentEventIDs[idx2];
                    tvDocument.CustomEvents.Get(eventID, out string eventName, out TVConstants.TVCustomEventBaseType eventType, out bool eventDefault, out int groupIDOfEvent);
                    ShowLine($"            {idx2 + 1,-2} {eventID,-3} {eventName,-20} {eventType,-10} {eventDefault,-5}");
                }
            }

            // close the document, we no longer need it
            tvDocument.Delete();
            ShowLine("");
        }
    }
}
