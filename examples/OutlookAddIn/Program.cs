// Plays the mail client that loads the add-in: it makes the stand-in application with its Sent Items folder,
// starts the add-in through ThisAddIn on its UI thread, adds mail to Sent Items, presses the ribbon's buttons,
// reads the status line and the active mail item, and unloads the add-in.
using OutlookAddIn;
using OutlookAddIn.Entity;
using OutlookAddIn.GUI;
using OutlookAddIn.Log;
using OutlookAddIn.Settings;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookAddInHost
{
    /// <summary>
    /// Main runs a WinForms message loop on one STA thread, and RunAsync runs inside that loop. Its
    /// awaits, timers and dialogs therefore all share that thread.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// The tick handler sets this to 1 when RunAsync throws, and Main returns it after the loop
        /// ends.
        /// </summary>
        private static int _exitCode;

        [STAThread]
        private static int Main()
        {
            // Installing this context makes each await in RunAsync resume on this thread, where
            // the forms and timers live.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            var context = new ApplicationContext();
            // A 1 ms timer starts RunAsync only once Application.Run is pumping messages. Stopping
            // it on the first tick makes it run once.
            var start = new System.Windows.Forms.Timer { Interval = 1 };
            start.Tick += async (s, e) =>
            {
                start.Stop();
                try
                {
                    await RunAsync();
                }
                catch (Exception ex)
                {
                    Console.WriteLine("FAILED: " + ex);
                    _exitCode = 1;
                }
                // This ends Application.Run after both success and failure, so Main always
                // returns.
                context.ExitThread();
            };
            start.Start();
            System.Windows.Forms.Application.Run(context);
            return _exitCode;
        }

        private static async Task RunAsync()
        {
            var application = new Outlook.Application("16.0.0.0");
            var explorer = new Outlook.Explorer(application, "Inbox - Mail");
            explorer.Activate();
            var sentItems = application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);

            // A package the add-in keeps, and its mail, sent before the add-in was loaded: only the timer scan
            // finds it.
            var packageGuid = Guid.NewGuid().ToString();
            // The folder is named by the GUID that the tagged mails carry. It is deleted after
            // shutdown.
            var packageFolder = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "packages", packageGuid);
            Directory.CreateDirectory(packageFolder);
            var early = Mail("Sent before the add-in was loaded", packageGuid);
            // This mail is added before Startup, so it is in Sent Items before the add-in runs.
            sentItems.Items.Add(early);

            var addIn = new ThisAddIn(application);
            addIn.Startup();
            var logFile = Path.Combine(new AddinSettings().LogFileLocation, Logger.LogFileName);
            Console.WriteLine("Add-in started; log file " + logFile);

            Console.WriteLine("== Sent Items: ItemAdd");
            var tagged = Mail("Tagged mail", packageGuid);
            var untagged = Mail("Untagged mail", null);
            sentItems.Items.Add(tagged);
            sentItems.Items.Add(untagged);
            // The one-second wait lets the add-in handle the two ItemAdd events before their tags
            // are printed.
            await Task.Delay(1000);
            Show(tagged);
            Show(untagged);
            Show(early);
            Console.WriteLine("== Sent Items: timer scan (every 30 s)");
            // 31 s is one second longer than the 30 s scan interval the message names.
            await Task.Delay(31000);
            Show(early);

            Console.WriteLine("== Ribbon buttons");
            var buttons = addIn.ExplorerButtons;
            Press("Message options", buttons.btnMessageOptions_Click);
            Press("Help guide", buttons.btnHelpGuide_Click);
            Press("Knowledge base", buttons.btnKnowledgebase_Click);
            Press("General configuration", buttons.btnGeneralConfiguration_Click);
            Press("About", buttons.btnAbout_Click);

            Console.WriteLine("== Status line");
            // Each state is set alone, and the status text is printed for each.
            foreach (ADDIN_STATE state in Enum.GetValues(typeof(ADDIN_STATE)))
            {
                addIn.AddinState.State = state;
                Console.WriteLine("  {0}: {1}", state, addIn.DisplayStatus.GetDisplayStatus());
            }
            // The literal 0 converts to any enum type and stands for no flag at all.
            addIn.AddinState.State = 0;
            Console.WriteLine("  (no flag): " + addIn.DisplayStatus.GetDisplayStatus());
            addIn.AddinState.State = ADDIN_STATE.DISCONNECTED;
            foreach (UNAUTHORIZED_STATE reason in Enum.GetValues(typeof(UNAUTHORIZED_STATE)))
            {
                addIn.AddinState.UnauthorizedState = reason;
                Console.WriteLine("  DISCONNECTED, {0}: {1}", reason, addIn.DisplayStatus.GetDisplayStatus());
            }

            Console.WriteLine("== Active mail item");
            var opened = Mail("Mail open in its own window", null);
            // Activating the inspector makes this mail's window the active one for
            // GetActiveMailItem. The "?." prints an empty subject if no item comes back.
            new Outlook.Inspector(application, opened, opened.Subject + " - Message").Activate();
            Console.WriteLine("  inspector: " + ActiveMailItem.GetActiveMailItem(null, application)?.Subject);
            // The explorer is activated again, so the inline response is now the active item.
            explorer.ActiveInlineResponse = Mail("RE: reply written in the explorer", null);
            explorer.Activate();
            Console.WriteLine("  inline response: " + ActiveMailItem.GetActiveMailItem(null, application)?.Subject);

            Console.WriteLine("== Log file location");
            var defaultLocation = new AddinSettings().LogFileLocation;
            var otherLocation = Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "other-logs");
            // Removing an old log here means the text read back at the end is only this run's
            // entry.
            if (File.Exists(Path.Combine(otherLocation, Logger.LogFileName)))
            {
                File.Delete(Path.Combine(otherLocation, Logger.LogFileName));
            }
            Logger.SetLogFileLocation(otherLocation);
            Console.WriteLine("  setting: " + new AddinSettings().LogFileLocation);
            Console.WriteLine("  log4net_log_config.xml: " + FileValue());
            await Task.Delay(2000);
            // This entry is written between the two location changes, so it is the one read from
            // other-logs at the end.
            Logger.Log.Info("Written to the new location");
            // Restoring the default makes the shutdown entries go to logFile, which is read below.
            Logger.SetLogFileLocation(defaultLocation);
            Console.WriteLine("  set back: " + FileValue());
            await Task.Delay(2000);

            addIn.Shutdown();
            // Directory.Delete without the recursive flag throws if anything was left in the
            // package folder.
            Directory.Delete(packageFolder);
            Console.WriteLine("Add-in shut down. Log entries of this run:");
            var lines = File.ReadAllLines(logFile);
            // The log may hold earlier runs, so the last "Add-in started" line marks where this
            // run begins.
            var first = Array.FindLastIndex(lines, l => l.Contains("Add-in started"));
            for (var i = first; i < lines.Length; i++)
            {
                // The first line of each entry; the exceptions' details are in the file.
                if (lines[i].Length > 0 && char.IsDigit(lines[i][0]))
                {
                    Console.WriteLine("  " + lines[i]);
                }
            }
            Console.WriteLine("  in other-logs: " + File.ReadAllText(Path.Combine(otherLocation, Logger.LogFileName)).Trim());
        }

        private static Outlook.MailItem Mail(string pSubject, string pPackageGuid)
        {
            var mail = new Outlook.MailItem { Subject = pSubject };
            if (pPackageGuid != null)
            {
                // Only mails given a GUID get the tag. The mail is saved after the property is
                // added.
                mail.UserProperties.Add(Properties.PackageGuidTag, Outlook.OlUserPropertyType.olText).Value = pPackageGuid;
                mail.Save();
            }
            return mail;
        }

        private static void Show(Outlook.MailItem pMail)
        {
            // Find returns null when the mail has no property of that name.
            Console.WriteLine("  \"{0}\": {1}", pMail.Subject, pMail.UserProperties.Find(Properties.PackageGuidTag) == null ? "no package tag" : "package tag set");
        }

        /// <summary>
        /// Calls the handler as the ribbon does; a dialog it opens is answered with its default button.
        /// </summary>
        private static void Press(string pButton, Action pHandler)
        {
            Console.WriteLine("  " + pButton);
            // The handler may block in a modal dialog's own message loop. This timer still ticks
            // there and clicks the accept button of the first modal form it finds.
            var closer = new System.Windows.Forms.Timer { Interval = 500 };
            closer.Tick += (s, e) =>
            {
                foreach (Form form in System.Windows.Forms.Application.OpenForms)
                {
                    if (form.Modal)
                    {
                        Console.WriteLine("    dialog \"{0}\" open; pressing {1}", form.Text, ((Button)form.AcceptButton).Text);
                        form.AcceptButton.PerformClick();
                        break;
                    }
                }
            };
            closer.Start();
            pHandler();
            // Disposing stops the timer, so it cannot press buttons in later dialogs.
            closer.Dispose();
        }

        private static string FileValue()
        {
            var xml = new System.Xml.XmlDocument();
            xml.Load(Path.Combine(OutlookAddIn.Assembly.AssemblyPath, "log4net_log_config.xml"));
            // The XPath reads the value attribute of the appender's file element, which is the log
            // file path the add-in wrote.
            return xml.SelectSingleNode("/log4net/appender/file/@value").Value;
        }
    }
}
