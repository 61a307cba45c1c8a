// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientLogEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    /// <summary>
    /// Event data for one Mllpclient log entry: its level, message text and type. These are
    /// read-only to handlers and filled through the internal fields. LogLevel stays 0 and the
    /// strings stay null until set.
    /// </summary>
    public class MllpclientLogEventArgs : EventArgs {
      internal string Charset = null;
      public int LogLevel {
        get { return _LogLevel; }
        }
      internal int _LogLevel = 0;
      public string Message {
        get { return _Message; }
        }
      internal string _Message = null;
      public string LogType {
        get { return _LogType; }
        }
      internal string _LogType = null;
    }
}
