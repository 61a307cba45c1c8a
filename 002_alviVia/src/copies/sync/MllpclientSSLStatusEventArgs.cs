// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientSSLStatusEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    public class MllpclientSSLStatusEventArgs : EventArgs {
      internal string Charset = null;
      public string Message {
        get { return _Message; }
        }
      internal string _Message = null;
    }
}
