using log4net;
using log4net.Appender;
using OutlookAddIn.GUI;
using OutlookAddIn.Log;
using OutlookAddIn.Settings;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddIn.Tests
{
    /// <summary>
    /// The rules the jobs rest on.
    /// </summary>
    public class RuleTests
    {
        private static readonly string ConfigPath = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "log4net_log_config.xml");

        [Fact]
        public void StatusShowsTheFirstSetFlagInItsOrderThenTheConnection()
        {
            using (var host = new LoadedAddIn())
            {
                var state = host.AddIn.AddinState;
                // One text per flag, in ascending flag value. Enum.GetValues returns the flags
                // sorted that way, and each pass clears the lowest flag still set.
                var texts = new[] { "Add-in not initialized properly.", "Add-in version does not match the server version.", "Add-in disabled: services unavailable.", "Add-in disabled: no policy.", "Add-in disabled: server certificate not trusted.", "License unavailable." };
                var flags = Enum.GetValues(typeof(ADDIN_STATE)).Cast<ADDIN_STATE>().ToArray();
                // Every flag set at once, so only the first one in order may show.
                state.State = flags.Aggregate((a, b) => a | b);
                foreach (var text in texts)
                {
                    Assert.Equal(text, host.AddIn.DisplayStatus.GetDisplayStatus());
                    state.State &= ~flags.First(f => (state.State & f) == f);
                }
                // After the six clears only DISCONNECTED is left, so it must be the highest flag.
                Assert.Equal(ADDIN_STATE.DISCONNECTED, state.State);
                // The text ends in a space, where a reason is appended when one is set.
                Assert.Equal("Disconnected from server. ", host.AddIn.DisplayStatus.GetDisplayStatus());
                // No flag set means connected.
                state.State = 0;
                Assert.Equal("Connected to server.", host.AddIn.DisplayStatus.GetDisplayStatus());
            }
        }

        [Fact]
        public void DisconnectedStatusNamesTheReason()
        {
            using (var host = new LoadedAddIn())
            {
                var state = host.AddIn.AddinState;
                state.State = ADDIN_STATE.DISCONNECTED;
                // Indexed by the enum's int value, so UNAUTHORIZED_STATE must run 0 to 4 in this
                // order.
                var reasons = new[] { "Credentials expired.", "Bad credentials.", "Account disabled.", "Account locked.", "Credentials not provided." };
                foreach (UNAUTHORIZED_STATE reason in Enum.GetValues(typeof(UNAUTHORIZED_STATE)))
                {
                    state.UnauthorizedState = reason;
                    Assert.Equal("Disconnected from server. " + reasons[(int)reason], host.AddIn.DisplayStatus.GetDisplayStatus());
                }
            }
        }

        [Fact]
        public void InlineResponseIsReadFromVersion15Only()
        {
            using (var host = new LoadedAddIn("14.0.0.0"))
            {
                var explorer = new Outlook.Explorer(host.Application, "Inbox") { ActiveInlineResponse = LoadedAddIn.Mail("reply", false) };
                explorer.Activate();
                // On a 14.x host the inline response is set but never read, so the result is null.
                Assert.Null(ActiveMailItem.GetActiveMailItem(null, host.Application));
            }
        }

        [Fact]
        public void LoadPointsEveryAppenderAtTheDefaultOrTheSetLocationAndWritesOnlyAChangedSetting()
        {
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // Two appenders each have a file element. The third file element sits inside a
                // layout and must keep "z".
                File.WriteAllText(ConfigPath, "<log4net><appender name='a'><file value='x'/></appender><appender name='b'><file value='y'/><layout><file value='z'/></layout></appender></log4net>");
                // An empty location means the default under the assembly's logs folder. That
                // default is written back to the setting exactly once.
                var settings = new Settings("");
                Logger.Load(settings);
                var defaultFile = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "logs", Logger.LogFileName);
                Assert.Equal(new[] { defaultFile, defaultFile, "z" }, FileValues());
                Assert.Equal(1, settings.Writes);

                // A location that is already set is used as it is and never written back.
                settings = new Settings("/var/tmp/addin");
                Logger.Load(settings);
                Assert.Equal(new[] { "/var/tmp/addin/" + Logger.LogFileName, "/var/tmp/addin/" + Logger.LogFileName, "z" }, FileValues());
                Assert.Equal(0, settings.Writes);
            }
            finally
            {
                File.WriteAllText(ConfigPath, original);
            }
        }

        [Fact]
        public void AnUnreadableConfigurationIsLeftAsItIsWithAWarning()
        {
            var original = File.ReadAllText(ConfigPath);
            try
            {
                // An unclosed root makes the XML unreadable. Load must show one warning and leave
                // the file byte for byte.
                File.WriteAllText(ConfigPath, "<log4net>");
                var titles = Ui.Press(() => Logger.Load(new Settings("/var/tmp/addin")));
                Assert.Equal(new[] { "Log file configuration" }, titles);
                Assert.Equal("<log4net>", File.ReadAllText(ConfigPath));
            }
            finally
            {
                File.WriteAllText(ConfigPath, original);
            }
        }

        [Fact]
        public void EventLoggerWritesErrorEntriesWithTheExceptions()
        {
            // Touching EventLogs runs its static constructor first, which points Mono's event log
            // at a fresh folder.
            var log = EventLogs.Application();
            var before = EventLogs.Count(log);
            EventLogger.WriteEntry("sending failed", new Exception("outer", new Exception("inner")));
            // The newest entry is the last one.
            var entry = log.Entries[log.Entries.Count - 1];
            Assert.Equal(before + 1, log.Entries.Count);
            Assert.Equal(EventLogEntryType.Error, entry.EntryType);
            Assert.StartsWith("Error Message \"sending failed\", Exception Message \"outer\", Inner Exception Message \"inner\"", entry.Message);
        }

        [Fact]
        public void ErrorHandlerOfTheLogWritesTheFirstErrorThenNetworkErrorsAndTheOneAfterEach()
        {
            var log = EventLogs.Application();
            using (new LoadedAddIn())
            {
                // The appender name comes from the shipped configuration.
                var handler = LogManager.GetRepository().GetAppenders().OfType<AppenderSkeleton>().Single(a => a.Name == "LogFileAppender").ErrorHandler;
                Assert.Equal("OutlookAddIn.Log.ErrorHandler", handler.GetType().FullName);
                var before = EventLogs.Count(log);
                handler.Error("first");
                handler.Error("second", new Exception("disk full"));
                handler.Error("third", new Exception("The Network is down"));
                handler.Error("fourth", new Exception("disk full"), log4net.Core.ErrorCode.WriteFailure);
                handler.Error("fifth");
                // Keeps only the text before the first comma. The bare "first" shows a plain error
                // is written without the "Error Message" prefix.
                var written = log.Entries.Cast<EventLogEntry>().Skip(before).Select(e => e.Message.Split(',')[0]).ToArray();
                // second is dropped as an ordinary exception. third is written because it names
                // the network. fourth is the one after a network error. fifth is dropped again.
                Assert.Equal(new[] { "first", "Error Message \"third\"", "Error Message \"fourth Error Code WriteFailure\"" }, written);
            }
        }

        /// <summary>
        /// Every file value anywhere in the document, in document order.
        /// </summary>
        private static string[] FileValues()
        {
            var xml = new XmlDocument();
            xml.Load(ConfigPath);
            return xml.SelectNodes("//file/@value").Cast<XmlNode>().Select(n => n.Value).ToArray();
        }

        /// <summary>
        /// Counts setter calls, so a test can tell whether Load wrote the location back.
        /// </summary>
        private sealed class Settings : IAddinSettings
        {
            private string _logFileLocation;
            public int Writes;

            public Settings(string pLogFileLocation)
            {
                _logFileLocation = pLogFileLocation;
            }

            public string LogFileLocation
            {
                get { return _logFileLocation; }
                set { _logFileLocation = value; Writes++; }
            }
        }
    }

    /// <summary>
    /// Mono keeps the event log in files under the folder MONO_EVENTLOG_TYPE names.
    /// </summary>
    internal static class EventLogs
    {
        static EventLogs()
        {
            var folder = Path.Combine(Path.GetTempPath(), "OutlookAddIn.Tests.eventlog");
            // A folder left by an earlier run is removed, so counts start from an empty log.
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            Environment.SetEnvironmentVariable("MONO_EVENTLOG_TYPE", "local:" + folder);
        }

        public static EventLog Application()
        {
            return new EventLog("Application");
        }

        /// <summary>
        /// The log is made by its first entry.
        /// </summary>
        public static int Count(EventLog pLog)
        {
            // Before its first entry the log does not exist, and this counts as 0.
            return EventLog.Exists(pLog.Log) ? pLog.Entries.Count : 0;
        }
    }
}
