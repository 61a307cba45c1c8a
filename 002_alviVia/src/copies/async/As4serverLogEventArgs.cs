// Copied from src/nsoftware/IPWorksEDI/As4serverLogEventArgs.cs: the async public namespace uses As4serverLogEventArgs but lacked it.
using System;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    public class As4serverLogEventArgs : System.EventArgs {
     
     /// <summary>
     /// Charset records the component charset in effect when the log entry fired.
     /// </summary>
     internal string Charset;
    
     internal string _LogType;
     public string LogType { get { return _LogType; } }
     internal string _LogMessage;
     public string LogMessage { get { return _LogMessage; } }
    
  } /* As4serverLogEventArgs */
}
