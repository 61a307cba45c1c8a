// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderEndLoopEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class indicating an end to a loop within a transaction set.
  /// </summary>	
  public class TradacomsreaderEndLoopEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
  }
}
