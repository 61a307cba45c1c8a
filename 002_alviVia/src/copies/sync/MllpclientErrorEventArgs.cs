// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    public class MllpclientErrorEventArgs : EventArgs {
      internal string Charset = null;
      public int ErrorCode {
        get { return _ErrorCode; }
        }
      internal int _ErrorCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
    }
}
