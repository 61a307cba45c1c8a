// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerEndTransferEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
public class HtmlmailerEndTransferEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }


internal string Charset = null;
internal int _Direction = 0;

public HtmlmailerEndTransferEventArgs()
 {
 }
}
}
