// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientConnectionStatusEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    /// <summary>
    /// Event data for a change in an Mllpclient connection: the event name, a status code and a
    /// description. Each is read-only over an internal field set inside the assembly.
    /// </summary>
    public class MllpclientConnectionStatusEventArgs : EventArgs {
      /// <summary>
      /// No getter here reads this field.
      /// </summary>
      internal string Charset = null;
      public string ConnectionEvent {
        get { return _ConnectionEvent; }
        }
      internal string _ConnectionEvent = null;
      public int StatusCode {
        get { return _StatusCode; }
        }
      internal int _StatusCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
    }
}
