// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientAckOutEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    public class MllpclientAckOutEventArgs : EventArgs {
      internal string Charset = null;
      /// <summary>
      /// An event handler sets this to choose the outgoing acknowledgment. It defaults to false.
      /// </summary>
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
        }
      internal bool _Accept = false;
    }
}
