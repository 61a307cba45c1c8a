// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientTransferEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    /// <summary>
    /// Event data for an Mllpclient transfer: a byte count and the data as bytes. Data turns DataB
    /// into a string through alviVia.BSx.V with Charset on each read.
    /// </summary>
    public class MllpclientTransferEventArgs : EventArgs {
      internal string Charset = null;
      public long BytesTransferred {
        get { return _BytesTransferred; }
        }
      internal long _BytesTransferred = 0;
      public byte[] DataB {
        get { return _DataB; }
        }
      internal byte[] _DataB = null;
      public string Data {
        get { return alviVia.BSx.V(DataB, Charset); }
        }
    }
}
