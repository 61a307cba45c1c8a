using OutlookAddIn.GUI;
using OutlookAddIn.Log;
using OutlookAddIn.Settings;
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Tests
{
    /// <summary>
    /// One test a job, through the add-in as ThisAddIn joins it.
    /// </summary>
    public class AddInTests
    {
        /// <summary>
        /// The log4net configuration beside the add-in assembly. The log-location tests rewrite
        /// this file, and log4net picks up the change.
        /// </summary>
        private static readonly string ConfigPath = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "log4net_log_config.xml");

        [Fact]
        public void TaggedMailAddedToSentItemsReachesTheProcessorAndUntaggedDoesNot()
        {
            using (var host = new LoadedAddIn())
            {
                var tagged = LoadedAddIn.Mail("tagged", true);
                var untagged = LoadedAddIn.Mail("untagged", false);
                Ui.Run(() =>
                {
                    host.SentItems.Items.Add(tagged);
                    host.SentItems.Items.Add(untagged);
                });

                // The add-in clears the tag and saves the item once it has handled it. Both must
                // hold before the log is checked.
                Assert.True(Ui.Until(() => !LoadedAddIn.Tagged(tagged) && tagged.Saved, 5000));
                // Gives the untagged item time to be logged, so its absence below means something.
                Thread.Sleep(500);
                Assert.True(host.Logged("\"tagged\" handed to the processor"));
                Assert.False(host.Logged("\"untagged\" handed to the processor"));
            }
        }

        [Fact]
        public void TimerScanHandsTaggedMailOfAKeptPackageToTheProcessor()
        {
            // A new folder under packages each run, so parallel or earlier runs don't share it.
            var package = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "packages", Guid.NewGuid().ToString());
            Directory.CreateDirectory(package);
            try
            {
                // Sent before the add-in was loaded, so no ItemAdd event reaches it.
                var tagged = LoadedAddIn.Mail("tagged", true);
                var untagged = LoadedAddIn.Mail("untagged", false);
                using (var host = new LoadedAddIn("16.0.0.0", tagged, untagged))
                {
                    // The wait is long because only the timer scan can reach mail that was sent
                    // before loading.
                    Assert.True(Ui.Until(() => !LoadedAddIn.Tagged(tagged), 40000));
                    Thread.Sleep(500);
                    Assert.False(host.Logged("\"untagged\" handed to the processor"));
                }
            }
            finally
            {
                // Non-recursive, so this throws if anything is left in the package folder.
                Directory.Delete(package);
            }
        }

        [Fact]
        public void ShutdownStopsTheMonitor()
        {
            var host = new LoadedAddIn();
            // Disposed before the mail is added. After 500 ms the item must still carry its tag.
            host.Dispose();
            var tagged = LoadedAddIn.Mail("tagged", true);
            Ui.Run(() => host.SentItems.Items.Add(tagged));
            Thread.Sleep(500);
            Assert.True(LoadedAddIn.Tagged(tagged));
        }

        [Fact]
        public void MessageOptionsButtonShowsTheDialog()
        {
            using (var host = new LoadedAddIn())
            {
                Assert.Equal(new[] { "Message Options" }, Ui.Press(host.AddIn.ExplorerButtons.btnMessageOptions_Click));
            }
        }

        [Fact]
        public void HelpAndKnowledgeBaseButtonsLogTheirFailureToStartABrowser()
        {
            using (var host = new LoadedAddIn())
            {
                Ui.Press(host.AddIn.ExplorerButtons.btnHelpGuide_Click);
                Ui.Press(host.AddIn.ExplorerButtons.btnKnowledgebase_Click);
                Assert.True(host.Logged("Launching help guide"));
                Assert.True(host.Logged("Launching knowledgebase"));
            }
        }

        [Fact]
        public void GeneralConfigurationButtonAppliesTheLogFileLocation()
        {
            var location = Path.Combine(Path.GetTempPath(), "OutlookAddIn.Tests.logs." + Guid.NewGuid());
            using (var host = new LoadedAddIn())
            {
                var before = new AddinSettings().LogFileLocation;
                try
                {
                    var titles = Ui.Press(host.AddIn.ExplorerButtons.btnGeneralConfiguration_Click, form =>
                    {
                        // The dialog must hold exactly one TextBox; Single throws on none or
                        // several.
                        form.Controls.OfType<TextBox>().Single().Text = location;
                    });
                    Assert.Equal(new[] { "General Configuration" }, titles);
                    Assert.Equal(location, new AddinSettings().LogFileLocation);
                }
                finally
                {
                    // Put back so later tests log to the location they had before.
                    Ui.Run(() => Logger.SetLogFileLocation(before));
                    // Lets log4net's reload of the file pass before the next test.
                    Thread.Sleep(1500);
                    // The folder exists only if log4net created a file there.
                    if (Directory.Exists(location)) Directory.Delete(location, true);
                }
            }
        }

        [Fact]
        public void AboutButtonShowsTheDialog()
        {
            using (var host = new LoadedAddIn())
            {
                Assert.Equal(new[] { "About" }, Ui.Press(host.AddIn.ExplorerButtons.btnAbout_Click));
            }
        }

        [Fact]
        public void ActiveMailItemIsTheInspectorsItemOrTheInlineResponse()
        {
            using (var host = new LoadedAddIn())
            {
                var opened = LoadedAddIn.Mail("opened", false);
                new Outlook.Inspector(host.Application, opened, "opened - Message").Activate();
                // Only an inspector is open, so its item is returned.
                Assert.Same(opened, ActiveMailItem.GetActiveMailItem(null, host.Application));

                var reply = LoadedAddIn.Mail("reply", false);
                var explorer = new Outlook.Explorer(host.Application, "Inbox") { ActiveInlineResponse = reply };
                // The explorer is activated after the inspector, so its inline response is
                // returned instead.
                explorer.Activate();
                Assert.Same(reply, ActiveMailItem.GetActiveMailItem(null, host.Application));
            }
        }

        [Fact]
        public void SetLogFileLocationRewritesTheConfigurationAndTheSettingAndLogsThere()
        {
            var location = Path.Combine(Path.GetTempPath(), "OutlookAddIn.Tests.logs." + Guid.NewGuid());
            using (var host = new LoadedAddIn())
            {
                var before = new AddinSettings().LogFileLocation;
                try
                {
                    Logger.SetLogFileLocation(location);
                    var xml = new XmlDocument();
                    xml.Load(ConfigPath);
                    var logFile = Path.Combine(location, Logger.LogFileName);
                    // The file value holds the full path, the location joined with the log file
                    // name.
                    Assert.Equal(logFile, xml.SelectSingleNode("/log4net/appender/file/@value").Value);
                    Assert.Equal(location, new AddinSettings().LogFileLocation);
                    // log4net watches the file and opens the new log.
                    Assert.True(Ui.Until(() =>
                    {
                        // Written on every poll, because log4net may still be on the old file when
                        // the first line goes out.
                        Logger.Log.Info("after the move");
                        return File.Exists(logFile) && Files.ReadShared(logFile).Contains("after the move");
                    }, 5000));
                }
                finally
                {
                    Logger.SetLogFileLocation(before);
                    // The same reload wait, kept before the folder is deleted.
                    Thread.Sleep(1500);
                    Directory.Delete(location, true);
                }
            }
        }
    }
}
