// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientEndTransferEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    public class MllpclientEndTransferEventArgs : EventArgs {
      internal string Charset = null;
    }
}
