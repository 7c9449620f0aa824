/*
 * Sets each document-level setting of a fresh document and reads it back, including the default
 * year length before it is changed.
 */
using Xunit;

namespace TValue6Engine2.Tests
{
    public class DocumentTests
    {
        [Fact]
        public void DocumentSettingsReadBack()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);

            doc.SetLabel("Car loan");
            Assert.Equal("Car loan", doc.GetLabel());
            doc.SetComputeMethod(TVConstants.TVComputeMethod.USRule);
            Assert.Equal(TVConstants.TVComputeMethod.USRule, doc.GetComputeMethod());
            // The year length is 365 days before any call sets it.
            Assert.Equal(TVConstants.TVYearLength.Y365, doc.GetYearLength());
            doc.SetYearLength(TVConstants.TVYearLength.Y360);
            Assert.Equal(TVConstants.TVYearLength.Y360, doc.GetYearLength());
            doc.SetDateCounting(TVConstants.TVDateCounting.ThirtyOver360);
            Assert.Equal(TVConstants.TVDateCounting.ThirtyOver360, doc.GetDateCounting());
            // Amortization basis and odd-days handling are set and read together as a pair.
            doc.SetAmortBasis(TVConstants.TVCanadianBasis.AnnualBasis, TVConstants.TVCanadianOddDays.OddDaysCompounded);
            doc.GetAmortBasis(out var basis, out var oddDays);
            Assert.Equal((TVConstants.TVCanadianBasis.AnnualBasis, TVConstants.TVCanadianOddDays.OddDaysCompounded), (basis, oddDays));
            doc.SetWholeAmounts(true);
            Assert.True(doc.GetWholeAmounts());

            doc.Delete();
            ws.Delete();
        }
    }
}
