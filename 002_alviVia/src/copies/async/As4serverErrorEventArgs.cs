// Copied from src/nsoftware/IPWorksEDI/As4serverErrorEventArgs.cs: the async public namespace uses As4serverErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    /// <summary>
    /// The Error event args hold the numeric code from the core error and its message text.
    /// </summary>
    public class As4serverErrorEventArgs : System.EventArgs {
     
     /// <summary>
     /// Charset is copied from the component when the event fires; ReportEventError leaves it null.
     /// </summary>
     internal string Charset;
    
     internal int _ErrorCode;
     public int ErrorCode { get { return _ErrorCode; } }
     internal string _Description;
     public string Description { get { return _Description; } }
    
  } /* As4serverErrorEventArgs */
}
