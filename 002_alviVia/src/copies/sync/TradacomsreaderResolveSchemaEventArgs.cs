// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderResolveSchemaEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   Fires whenever a new transaction set is encountered and no schema is found for it.
  /// </summary>	
  public class TradacomsreaderResolveSchemaEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _TransactionCode;
    /// <summary>The transaction code.</summary>
    public string TransactionCode {
      get { return _TransactionCode; }
    }
		
    internal string _StandardVersion;
    /// <summary>The version of the standard.</summary>
    public string StandardVersion {
      get { return _StandardVersion; }
    }
  }
}
