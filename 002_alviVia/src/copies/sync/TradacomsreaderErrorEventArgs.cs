// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderErrorEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>	
  public class TradacomsreaderErrorEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal int _ErrorCode;
    /// <summary>Error code from an asynchronous operation.</summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }
		
    internal string _Description;
    /// <summary>Detailed error description from an asynchronous operation.</summary>
    public string Description {
      get { return _Description; }
    }
  }
}
