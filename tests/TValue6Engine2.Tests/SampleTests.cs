/*
 * Runs the CustomEvents_Sample program in-process, then checks both its console output and the two
 * .tv6 files it saves to the temp folder.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class SampleTests
    {
        [Fact]
        public void Sample_ListsTheGroups_ComputesTheLeaseAndTheReconciliation_AndSavesThem()
        {
            string lease = Path.GetTempPath() + "LeaseSample.tv6", reconciliation = Path.GetTempPath() + "Reconciliation.tv6";
            // Old copies are removed first, so the FileLoad calls below can only succeed on files
            // written by this run.
            File.Delete(lease);
            File.Delete(reconciliation);
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            var printed = new StringWriter();
            try
            {
                // A single newline answers the sample's closing Press Enter prompt, so the call
                // returns instead of waiting for input. The finally block puts the real console
                // streams back even if the sample throws.
                Console.SetIn(new StringReader(Environment.NewLine));
                Console.SetOut(printed);
                Assembly.Load("CustomEvents_Sample").EntryPoint.Invoke(null, null);
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }

            string text = printed.ToString();
            Assert.Contains("Number of Groups: 6", text);
            Assert.Contains("    3  3  Leases and Lease Payments     LoanPayment  True ", text);
            Assert.Contains("            2  22  Commission           Loan       True ", text);
            // 2 payments in advance of 46,153.73 cents each; the value on 1 Aug 2021 of both support series at 4.5 % monthly
            Assert.Contains("The Lease amount is 923.0747", text);
            Assert.Contains("The reconciliation amount due is 149188.2017", text);
            Assert.EndsWith("Press Enter to continue." + Environment.NewLine, text);

            var workspace = new TVWorkspace(1);
            var document = new TVDocument(workspace);
            document.FileLoad(reconciliation, out int version);
            // The saved amounts are 100 times the printed figures: 149188.2017 × 100 =
            // 14918820.17, and 923.0747 × 100 = 92307.47.
            Assert.Equal(14918820.17, document.CashFlowMatrix.GetAmount(3));
            document.FileLoad(lease, out version);
            Assert.Equal(92307.47, document.CashFlowMatrix.GetAmount(2));
            document.Delete();
            workspace.Delete();
        }
    }
}
