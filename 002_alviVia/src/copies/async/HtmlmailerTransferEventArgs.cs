// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerTransferEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
/// <summary>
/// Describes the progress of one transfer block: its direction, a running byte count held as a long
/// so counts beyond the int range fit, a percentage, and the block contents.
/// </summary>
public class HtmlmailerTransferEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }

  
  public long BytesTransferred {
    get { return _BytesTransferred; }
  }

  
  public int PercentDone {
    get { return _PercentDone; }
  }

  
  public byte[] TextB {
    get { return _TextB; }
  }

  /// <summary>
  /// Each read hands TextB and Charset to alviVia.Joz.Y without first checking the bytes for null.
  /// </summary>
  public string Text {
    get { return alviVia.Joz.Y(TextB, Charset); }
  }


internal string Charset = null;
internal int _Direction = 0;
internal long _BytesTransferred = 0;
internal int _PercentDone = 0;
internal byte[] _TextB = null;

public HtmlmailerTransferEventArgs()
 {
 }
}
}
