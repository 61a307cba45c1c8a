/*
 * Writes error entries to the Windows Application event log under a fixed source. It falls back to
 * the log4net file logger when the source cannot be set up or a write fails.
 */
using System;
using System.Diagnostics;

namespace OutlookAddIn.Log
{
    public static class EventLogger
    {
        #region Private Static Readonly Fields
        private const string EVENT_LOG_SOURCE = "EFT Outlook Add-in";
        private const string EVENT_LOG_NAME = "Application";
        private static bool _configured;
        #endregion

        #region Constructor
        /// <summary>
        /// Runs once, on first use of the class. Creating an event source can throw, for example
        /// without sufficient rights; then _configured stays false and every later message goes to
        /// the file logger instead.
        /// </summary>
        static EventLogger()
        {
            try
            {
                if (!EventLog.SourceExists(EVENT_LOG_SOURCE))
                {
                    EventLog.CreateEventSource(EVENT_LOG_SOURCE, EVENT_LOG_NAME);
                }
                _configured = true;
            }
            catch (Exception e)
            {
                LogToFile("Error setting up event log logger", e);
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// pException must not be null, because its members are read directly. Only the first inner
        /// exception's message is included, not any deeper ones.
        /// </summary>
        public static void WriteEntry(string pMessage, Exception pException)
        {
            var exceptionMessage = string.Empty;
            if (pException.InnerException != null)
            {
                exceptionMessage = string.Format("Error Message \"{0}\", Exception Message \"{1}\", Inner Exception Message \"{2}\", Stack Trace \"{3}\"", pMessage, pException.Message, pException.InnerException.Message, pException.StackTrace);
            }
            else
            {
                exceptionMessage = string.Format("Error Message \"{0}\", Exception Message \"{1}\", Stack Trace \"{2}\"", pMessage, pException.Message, pException.StackTrace);
            }

            WriteMessage(exceptionMessage);
        }

        public static void WriteEntry(string pMessage)
        {
            WriteMessage(pMessage);
        }
        #endregion

        #region Private Methods
        private static void WriteMessage(string pMessage)
        {
            try
            {
                if (_configured)
                {
                    // Entries are always written with the Error type, whatever the caller's
                    // message.
                    EventLog.WriteEntry(EVENT_LOG_SOURCE, pMessage, EventLogEntryType.Error);
                }
                else
                {
                    LogToFile(pMessage);
                }
            }
            catch (Exception e)
            {
                LogToFile("Error writing to event log", e);
            }
        }

        /// <summary>
        /// Messages are dropped silently while Logger.Log is null, which is the case until
        /// Logger.Load has run.
        /// </summary>
        private static void LogToFile(string pMessage, Exception pException)
        {
            if (Logger.Log != null)
            {
                Logger.Log.Error(pMessage, pException);
            }
        }

        private static void LogToFile(string pMessage)
        {
            if (Logger.Log != null)
            {
                Logger.Log.Error(pMessage);
            }
        }
        #endregion
    }
}
