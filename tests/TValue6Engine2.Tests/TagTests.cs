/*
 * Checks that a document tag belongs to one document, while a workspace tag is shared by every
 * document of its workspace even though it is set and read through a document. Also checks that a
 * missing tag reads as an empty string.
 */
using Xunit;

namespace TValue6Engine2.Tests
{
    public class TagTests
    {
        [Fact]
        public void DocumentAndWorkspaceTags()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);
            var other = new TVDocument(ws);

            TVTag.Document.SetTag(doc, "Note", "one");
            Assert.True(TVTag.Document.TagExists(doc, "Note"));
            // Setting a tag that already exists overwrites its value rather than adding a second
            // one.
            TVTag.Document.SetTag(doc, "Note", "two");
            Assert.Equal("two", TVTag.Document.GetTag(doc, "Note"));
            TVTag.Document.DeleteTag(doc, "Note");
            Assert.False(TVTag.Document.TagExists(doc, "Note"));

            TVTag.Workspace.SetTag(doc, TVTag.Workspace.TAG_YEAR_LENGTH, "360");
            // The tag set through doc is seen, and later deleted, through other, because both
            // documents share ws.
            Assert.True(TVTag.Workspace.TagExists(other, TVTag.Workspace.TAG_YEAR_LENGTH));
            Assert.Equal("360", TVTag.Workspace.GetTag(other, TVTag.Workspace.TAG_YEAR_LENGTH));
            TVTag.Workspace.DeleteTag(other, TVTag.Workspace.TAG_YEAR_LENGTH);
            Assert.False(TVTag.Workspace.TagExists(doc, TVTag.Workspace.TAG_YEAR_LENGTH));

            other.Delete();
            doc.Delete();
            ws.Delete();
        }

        [Fact]
        public void Rule_MissingTagReadsEmpty()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);

            Assert.Equal("", TVTag.Document.GetTag(doc, "Missing"));
            Assert.False(TVTag.Document.TagExists(doc, "Missing"));
            Assert.Equal("", TVTag.Workspace.GetTag(doc, "Missing"));
            Assert.False(TVTag.Workspace.TagExists(doc, "Missing"));

            doc.Delete();
            ws.Delete();
        }
    }
}
