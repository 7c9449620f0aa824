/*
 * Checks the side effects of starting a workspace: the config and log files written beside the
 * engine assembly. It also checks the reported versions and the refusals for customer ID 0 and for
 * the expiration date.
 */
using System;
using System.IO;
using Xunit;

namespace TValue6Engine2.Tests
{
    public class WorkspaceTests
    {
        [Fact]
        public void WorkspaceConfigLogVersionAndCustomerId()
        {
            string folder = Path.GetDirectoryName(typeof(TVWorkspace).Assembly.Location);
            string config = Path.Combine(folder, "TValueEngine.config");
            string log = Path.Combine(folder, "TValueEngine.log");
            try
            {
                // With no config present, creating and deleting a workspace writes a new config
                // file.
                File.Delete(config);
                new TVWorkspace(1).Delete();
                Assert.True(File.Exists(config));

                // A minimal config that turns logging on makes the next constructor write to the
                // log, and ResetLogging then empties it.
                File.WriteAllText(config, "<TValueEngine><Parameters><Logging><Enabled>true</Enabled></Logging></Parameters></TValueEngine>");
                File.Delete(log);
                var ws = new TVWorkspace(1);
                Assert.Contains("TVWorkspace ctor started", File.ReadAllText(log));
                ws.ResetLogging();
                Assert.Equal("", File.ReadAllText(log));
                Assert.Equal("6.0.1.760", TVWorkspace.GetTValue6DllVersion());
                Assert.NotEmpty(ws.GetBuildDateTime());
                ws.Delete();

                Assert.StartsWith("Invalid CustomerId", Assert.Throws<Exception>(() => new TVWorkspace(0)).Message);
            }
            finally
            {
                // Both files are removed even when an assertion fails, so other tests start with
                // no config and no log.
                File.Delete(config);
                File.Delete(log);
            }
        }

        [Fact]
        public void EngineVersion()
        {
            var engine = new TValue6Engine2();
            engine.Version(out int major, out int minor, out int revision, out int build);

            Assert.Equal((6, 0, 1, 760), (major, minor, revision, build));
            // The old-style string writes major and minor as two digits each, then the build
            // number, so 6, 0, 1, 760 gives 0601.760.
            Assert.Equal("0601.760", engine.Version_Old);
        }

        [Fact]
        public void ExpirationDateRefusedWithoutLicence()
        {
            var ws = new TVWorkspace(1);
            var doc = new TVDocument(ws);

            Assert.StartsWith("GetExpirationDate failed", Assert.Throws<Exception>(() => doc.GetExpirationDate()).Message);

            doc.Delete();
            ws.Delete();
        }
    }
}
