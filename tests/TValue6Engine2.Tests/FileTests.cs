/*
 * Round-trips a filled document through FileSave/FileLoad into another workspace and through
 * Export/Import as JSON. It also checks that a refused load or import throws and leaves its error
 * in ErrorString. FillDocument builds the same two-line document each time, and EventIdOf reads a
 * line's event id even for a custom event. Temporary files get a GUID name, and they and the
 * workspaces are deleted in finally even when an assertion fails.
 */
using System;
using System.IO;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class FileTests
    {
        /// <summary>
        /// The label contains a CR LF pair, so both round trips must keep line breaks.
        /// </summary>
        private const string Label = "Support\r\nreconciliation";

        // Line 1: a loan of a custom event in a new custom group; line 2: a payment with an unknown amount of weight 2.
        private static void FillDocument(TVDocument doc, out int customEventId)
        {
            doc.CustomGroups.Add(out int groupId, "File test group", TVConstants.TVCustomGroupType.LoanPayment, true);
            // The custom event's id goes back to the caller through customEventId.
            doc.CustomEvents.Add("File test loan", TVConstants.TVCustomEventBaseType.Loan, true, groupId, out customEventId);
            doc.SetLabel(Label);
            TVCashFlowMatrix matrix = doc.CashFlowMatrix;
            // The document's own rate, set without a line number: monthly at 4.5%.
            matrix.SetPeriodAndRate(TVConstants.TVPeriod.Monthly, 0.045);
            matrix.AddLine();
            matrix.SetEvent(1, TVConstants.TVEventType.Loan, customEventId);
            matrix.SetStartDate(1, TVDate.Create(new DateTime(2024, 1, 15)));
            matrix.SetAmount(1, 10000.25);
            // The memo contains double quotes, which must survive both formats.
            matrix.SetMemo(1, "first \"loan\"");
            matrix.AddLine();
            matrix.SetEvent(2, TVConstants.TVEventType.Payment, 0);
            matrix.SetStartDate(2, TVDate.Create(new DateTime(2024, 2, 15)));
            matrix.SetAmountUnknown(2);
            matrix.SetNumber(2, 12);
            matrix.SetEventPeriod(2, TVConstants.TVEventPeriod.Monthly);
            matrix.SetUnknownWeight(2, 2.0);
        }

        // GetEvent sets the line's event id, then throws for ids outside the built-in events.
        private static int EventIdOf(TVCashFlowMatrix matrix, int line)
        {
            // Declared outside the try so the catch can fall through to return it. Because out
            // writes through a reference, the id set before the throw is kept.
            int id = 0;
            try
            {
                matrix.GetEvent(line, out id);
            }
            catch (Exception e) when (e.Message.StartsWith("Unknown EventID"))
            {
            }
            return id;
        }

        [Fact]
        public void FileSave_ThenFileLoad_InAnotherWorkspace_ReadsTheDocumentBack()
        {
            var ws = new TVWorkspace(1);
            // The load goes into a document of a separate workspace.
            var ws2 = new TVWorkspace(1);
            // A unique temp file name for each run.
            string path = Path.Combine(Path.GetTempPath(), "FileTests_" + Guid.NewGuid().ToString("N") + ".tv6");
            try
            {
                var doc = new TVDocument(ws);
                FillDocument(doc, out _);
                doc.FileSave(path, (int)TVConstants.TVFileSource.TV_FILESOURCE_TVALUE_REV6);

                // An event of its own first, so that the loaded event's id differs from the saved one's
                var loaded = new TVDocument(ws2);
                loaded.CustomGroups.Add(out int otherGroupId, "Other group", TVConstants.TVCustomGroupType.LoanPayment, true);
                loaded.CustomEvents.Add("Other loan", TVConstants.TVCustomEventBaseType.Loan, true, otherGroupId, out _);
                loaded.FileLoad(path, out int version);

                // Loading reports version 6 for a file saved with this source.
                Assert.Equal(6, version);
                Assert.Equal(Label, loaded.GetLabel());
                TVCashFlowMatrix expected = doc.CashFlowMatrix, actual = loaded.CashFlowMatrix;
                Assert.Equal(2, actual.NumberOfLines);
                // Both lines must match field by field between the saved and the loaded document.
                for (int line = 1; line <= 2; line++)
                {
                    Assert.Equal(expected.GetAmount(line), actual.GetAmount(line));
                    Assert.Equal(expected.GetNumber(line), actual.GetNumber(line));
                    Assert.Equal(expected.GetStartDate(line), actual.GetStartDate(line));
                    Assert.Equal(expected.GetMemo(line), actual.GetMemo(line));
                    Assert.Equal(expected.IsAmountUnknown(line), actual.IsAmountUnknown(line));
                    Assert.Equal(expected.GetUnknownWeight(line), actual.GetUnknownWeight(line));
                }
                Assert.True(actual.IsAmountUnknown(2));
                Assert.Equal(2.0, actual.GetUnknownWeight(2));
                // The loaded event's id differs from the saved one, so it is checked by name. The
                // loaded line must point to the event recreated in this document.
                loaded.CustomEvents.Get(EventIdOf(actual, 1), out string eventName, out _, out _, out _);
                Assert.Equal("File test loan", eventName);

                // Documents are deleted inside the try, while the file and both workspaces are
                // deleted in finally.
                doc.Delete();
                loaded.Delete();
            }
            finally
            {
                File.Delete(path);
                ws.Delete();
                ws2.Delete();
            }
        }

        [Fact]
        public void Export_ThenImport_IntoANewDocument_ReadsTheDocumentBack()
        {
            var ws = new TVWorkspace(1);
            try
            {
                var doc = new TVDocument(ws);
                FillDocument(doc, out _);
                doc.Export(20, out string json);

                var imported = new TVDocument(ws);
                // Import is called with the same first argument as Export, into a second document
                // of the same workspace.
                imported.Import(20, json);

                Assert.Equal(Label, imported.GetLabel());
                Assert.Equal(2, imported.CashFlowMatrix.NumberOfLines);
                Assert.Equal(10000.25, imported.CashFlowMatrix.GetAmount(1));
                Assert.True(imported.CashFlowMatrix.IsAmountUnknown(2));
                imported.CashFlowMatrix.GetPeriodAndRate(out TVConstants.TVPeriod period, out double rate);
                Assert.Equal(TVConstants.TVPeriod.Monthly, period);
                // The document's monthly 4.5% rate survives the JSON round trip.
                Assert.Equal(0.045, rate);

                doc.Delete();
                imported.Delete();
            }
            finally
            {
                ws.Delete();
            }
        }

        [Fact]
        public void RefusedFileLoadAndImport_Throw_AndErrorStringNamesThem()
        {
            var ws = new TVWorkspace(1);
            try
            {
                var doc = new TVDocument(ws);
                doc.ErrorString(out string fresh);
                // A new document's error string is empty.
                Assert.Equal("", fresh);

                string missing = Path.Combine(Path.GetTempPath(), "FileTests_missing_" + Guid.NewGuid().ToString("N") + ".tv6");
                // Loading a file that does not exist throws; ThrowsAny accepts any exception type.
                Assert.ThrowsAny<Exception>(() => doc.FileLoad(missing, out _));
                doc.ErrorString(out string loadError);
                // The error string names both the error code and the operation that refused the
                // load.
                Assert.Contains("TVS_ERR_FILE_BAD_FILENAME", loadError);
                Assert.Contains("TVDocument_File_Load", loadError);

                // Truncated JSON is refused, and the error names BAD_PARAMETER and JSON_Import.
                Assert.ThrowsAny<Exception>(() => doc.Import(20, "{\"Format\":"));
                doc.ErrorString(out string importError);
                Assert.Contains("BAD_PARAMETER", importError);
                Assert.Contains("JSON_Import", importError);

                doc.Delete();
            }
            finally
            {
                ws.Delete();
            }
        }
    }
}
