// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderStartInterchangeEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class indicating a new interchange in a transaction set.
  /// </summary>	
  public class TradacomsreaderStartInterchangeEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>Contains the value of the last STX1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last STX2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }
}
