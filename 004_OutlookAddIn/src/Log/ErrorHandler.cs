/*
 * Routes log4net internal errors to the Windows event log while damping repeats. Only the first
 * error is written, except that errors whose exception message mentions "network" are always
 * written and re-arm logging of the next error.
 */
using log4net.Core;
using System;

namespace OutlookAddIn.Log
{
    class ErrorHandler : IErrorHandler
    {
        private const string NETWORK_ERROR = "network";
        private bool _loggedInitialError;

        public ErrorHandler()
        {
            _loggedInitialError = false;
        }

        public void Error(string pMessage)
        {
            LogToEventLog(pMessage, null);
        }

        public void Error(string pMessage, Exception pException)
        {
            LogToEventLog(pMessage, pException);
        }

        public void Error(string pMessage, Exception pException, ErrorCode pErrorCode)
        {
            var message = string.Format("{0} Error Code {1}", pMessage, pErrorCode);
            LogToEventLog(message, pException);
        }

        private void LogToEventLog(string pMessage, Exception pException)
        {
            // Trace: a first disk error is written and sets the flag, and a second disk error is
            // dropped. A network error is then written and clears the flag, so the next
            // non-network error is written again. The match ignores case because the message is
            // lowercased.
            if (_loggedInitialError == false || (pException != null && pException.Message.ToLower().Contains(NETWORK_ERROR) == true))
            {
                if (pException != null)
                {
                    EventLogger.WriteEntry(pMessage, pException);
                }
                else
                {
                    EventLogger.WriteEntry(pMessage);
                }

                if (pException != null && pException.Message.ToLower().Contains(NETWORK_ERROR) == true)
                {
                    _loggedInitialError = false;
                }
                else
                {
                    _loggedInitialError = true;
                }
            }
        }
    }
}
