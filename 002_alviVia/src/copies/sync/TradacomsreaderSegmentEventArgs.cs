// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderSegmentEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class indicating a segment in a transaction set.
  /// </summary>	
  public class TradacomsreaderSegmentEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal string _Tag;
    /// <summary>The value of the tag in the segment.</summary>
    public string Tag {
      get { return _Tag; }
    }
		
    internal string _Name;
    /// <summary>The name of the segment minus any loop qualifiers.</summary>
    public string Name {
      get { return _Name; }
    }
		
    internal string _LoopName;
    /// <summary>If the segment is in a loop, this field contains the loop identifier with its qualifier.
    /// </summary>
    public string LoopName {
      get { return _LoopName; }
    }
		
    internal string _FullSegment;
    /// <summary>The segment contents in the original input format.
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }
  }
}
