// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderStartTransactionEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class indicating a new transaction set.
  /// </summary>	
  public class TradacomsreaderStartTransactionEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>Contains the value of the last MHD1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last MHD2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    internal string _Code;
    /// <summary>The transaction set code.</summary>
    public string Code {
      get { return _Code; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }
}
