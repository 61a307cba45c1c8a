// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientAckInEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    public class MllpclientAckInEventArgs : EventArgs {
      internal string Charset = null;
      public bool Accepted {
        get { return _Accepted; }
        }
      internal bool _Accepted = false;
    }
}
