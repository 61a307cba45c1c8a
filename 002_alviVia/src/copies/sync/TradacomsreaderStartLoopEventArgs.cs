// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderStartLoopEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class indicating a new loop within a transaction set.
  /// </summary>	
  public class TradacomsreaderStartLoopEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    /// <summary>
    /// Holds the loop name including its qualifier. The matching EndLoop event has no name, so
    /// track start/end pairs yourself to know which loop closed.
    /// </summary>
    internal string _Name;
    /// <summary>The name of the loop as the newly encountered segment appears (with qualifier).
    /// </summary>
    public string Name {
      get { return _Name; }
    }
		
  }
}
