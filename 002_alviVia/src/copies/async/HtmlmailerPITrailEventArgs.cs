// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerPITrailEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
public class HtmlmailerPITrailEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }

  
  public string Message {
    get { return _Message; }
  }


internal string Charset = null;
internal int _Direction = 0;
internal string _Message = null;

public HtmlmailerPITrailEventArgs()
 {
 }
}
}
