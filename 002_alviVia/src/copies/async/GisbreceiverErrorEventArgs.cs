// Copied from src/nsoftware/IPWorksEDI/gisbreceiver.cs: the async public namespace uses GisbreceiverErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Threading;
using System.Text;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {

  public class GisbreceiverErrorEventArgs : EventArgs {
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

    /// <summary>
    /// Set by FireError from the component charset. The error arguments built by ReportEventError
    /// leave it null.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    public GisbreceiverErrorEventArgs() {
    }
  }
}
