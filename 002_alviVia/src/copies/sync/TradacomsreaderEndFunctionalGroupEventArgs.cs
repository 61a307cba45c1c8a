// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderEndFunctionalGroupEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  
    
  /// <summary>
  ///   A class detailing an already parsed functional group in a transaction set.
  /// </summary>	
  public class TradacomsreaderEndFunctionalGroupEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Internal fields are filled only by the Fire methods before the handler runs. Handlers can
    /// read them but not change them. Charset is the only settable member.
    /// </summary>
    internal string _Tag;
    /// <summary>Contains the value of the last FG1 segment parsed.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _ControlNumber;
    /// <summary>Contains the value of the last FG2 segment parsed.</summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }
		
    /// <summary>
    /// The group trailer count is delivered as an int.
    /// </summary>
    internal int _Count;
    /// <summary>Contains the value of the last FG3 segment parsed.</summary>
    public int Count {
      get { return _Count; }
    }
		
    internal string _FullSegment;
    /// <summary>Contains the whole segment. All element separators are included.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }
}
