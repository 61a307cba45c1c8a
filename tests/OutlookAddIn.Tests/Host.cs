/*
 * Runs the add-in under test on one dedicated STA thread with a Windows Forms message loop, and
 * gives tests a way onto it. Ui.Run sends a call to that thread, waits for it and rethrows its
 * exception on the caller. Press does the same while a timer answers modal dialogs, and Until
 * polls from the test thread. LoadedAddIn builds the mail client objects, fills Sent Items, runs
 * Startup through Ui, then keeps log events in memory until Dispose runs Shutdown the same way.
 */
using log4net;
using log4net.Appender;
using log4net.Repository.Hierarchy;
using OutlookAddIn.Entity;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

// The add-in keeps static state (its log, its Outlook thread), so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookAddIn.Tests
{
    /// <summary>
    /// The host's UI thread: one message loop for the whole run, on which the add-in starts and its handlers run.
    /// </summary>
    internal static class Ui
    {
        /// <summary>
        /// Built on first use of Ui; every later call through Context goes to the one thread
        /// StartThread made.
        /// </summary>
        private static readonly SynchronizationContext Context = StartThread();

        private static SynchronizationContext StartThread()
        {
            SynchronizationContext context = null;
            var ready = new ManualResetEventSlim();
            var thread = new Thread(() =>
            {
                // Created on the new thread itself, so work sent through it runs there and not on
                // the caller's thread.
                context = new WindowsFormsSynchronizationContext();
                // Signals the waiting caller only after context is assigned.
                ready.Set();
                // Runs the message loop with no main form, so it never ends by itself.
                System.Windows.Forms.Application.Run();
            });
            // A background thread does not keep the test process alive after the run.
            thread.IsBackground = true;
            // Windows Forms expects its UI thread to be in a single-threaded apartment.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Without this wait StartThread could return before the lambda ran, handing back null.
            ready.Wait();
            return context;
        }

        public static void Run(Action pAction)
        {
            ExceptionDispatchInfo error = null;
            // Send blocks until pAction has run on the UI thread, so Run is synchronous for the
            // caller.
            Context.Send(a =>
            {
                try
                {
                    pAction();
                }
                catch (Exception e)
                {
                    // The exception is kept and thrown again below with its original stack trace,
                    // so the test sees the real failure point.
                    error = ExceptionDispatchInfo.Capture(e);
                }
            }, null);
            error?.Throw();
        }

        /// <summary>
        /// Calls a handler on the UI thread and answers each modal dialog it opens: pAnswer may fill the form,
        /// then its default button is pressed. Gives the titles of the dialogs.
        /// </summary>
        public static List<string> Press(Action pHandler, Action<Form> pAnswer = null)
        {
            var titles = new List<string>();
            Run(() =>
            {
                // A Windows Forms timer ticks through the UI thread's message loop, which keeps
                // running inside a modal dialog's own loop, so ticks still fire while pHandler is
                // blocked showing a dialog.
                var closer = new System.Windows.Forms.Timer { Interval = 300 };
                closer.Tick += (s, e) =>
                {
                    // Takes the first open modal form; at most one dialog is handled per tick, one
                    // every 300 ms.
                    var dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
                    if (dialog != null)
                    {
                        titles.Add(dialog.Text);
                        pAnswer?.Invoke(dialog);
                        // Falls back to Close when the form has no default button.
                        if (dialog.AcceptButton != null) dialog.AcceptButton.PerformClick(); else dialog.Close();
                    }
                };
                closer.Start();
                try
                {
                    pHandler();
                }
                finally
                {
                    // Disposing stops the timer, so no tick touches a form after the handler has
                    // returned or thrown.
                    closer.Dispose();
                }
            });
            // titles was filled only on the UI thread, and Run has returned, so no tick is still
            // adding to it.
            return titles;
        }

        public static bool Until(Func<bool> pCondition, int pMilliseconds)
        {
            var end = DateTime.UtcNow.AddMilliseconds(pMilliseconds);
            // The condition is checked before the deadline, so it is always evaluated at least
            // once; with 1000 ms and 50 ms sleeps that is about 20 checks.
            while (!pCondition())
            {
                if (DateTime.UtcNow > end) return false;
                Thread.Sleep(50);
            }
            return true;
        }
    }

    /// <summary>
    /// A stand-in mail client with the add-in loaded through ThisAddIn; the log's events are kept for the test.
    /// </summary>
    internal sealed class LoadedAddIn : IDisposable
    {
        public readonly Outlook.Application Application;
        public readonly Outlook.MAPIFolder SentItems;
        public readonly ThisAddIn AddIn;
        /// <summary>
        /// Gathers log events in memory once it is attached to the root logger.
        /// </summary>
        private readonly MemoryAppender _log = new MemoryAppender();

        public LoadedAddIn(string pVersion = "16.0.0.0", params Outlook.MailItem[] pSentBefore)
        {
            Application = new Outlook.Application(pVersion);
            SentItems = Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail);
            // The mails go into Sent Items before ThisAddIn is built, so Startup already finds
            // them.
            foreach (var mail in pSentBefore)
            {
                SentItems.Items.Add(mail);
            }
            AddIn = new ThisAddIn(Application);
            // Startup runs on the UI thread and Run waits for it; the appender is attached only
            // after it returns, so Logged sees events from then on, not those written during
            // Startup.
            Ui.Run(AddIn.Startup);
            ((Hierarchy)LogManager.GetRepository()).Root.AddAppender(_log);
        }

        public static Outlook.MailItem Mail(string pSubject, bool pTagged)
        {
            var mail = new Outlook.MailItem { Subject = pSubject };
            if (pTagged)
            {
                // A tagged mail carries the PackageGuidTag user property with a fresh GUID and is
                // saved; an untagged one has no such property.
                mail.UserProperties.Add(Properties.PackageGuidTag, Outlook.OlUserPropertyType.olText).Value = Guid.NewGuid().ToString();
                mail.Save();
            }
            return mail;
        }

        public static bool Tagged(Outlook.MailItem pMail)
        {
            // Only whether the property exists counts, not its value.
            return pMail.UserProperties.Find(Properties.PackageGuidTag) != null;
        }

        public bool Logged(string pText)
        {
            // A substring match over every kept event, so looking for "sent" also matches
            // "resent".
            return _log.GetEvents().Any(e => e.RenderedMessage.Contains(pText));
        }

        public void Dispose()
        {
            // Shutdown goes through the UI thread like Startup.
            Ui.Run(AddIn.Shutdown);
        }
    }
}

namespace OutlookAddIn.Tests
{
    internal static class Files
    {
        /// <summary>
        /// Reads a file that the log may hold open.
        /// </summary>
        public static string ReadShared(string pPath)
        {
            // FileShare.ReadWrite lets the open succeed while another handle, such as the log's,
            // still has the file open for writing; a stricter share mode would make the open fail
            // with an IOException.
            using (var stream = new System.IO.FileStream(pPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
            using (var reader = new System.IO.StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
