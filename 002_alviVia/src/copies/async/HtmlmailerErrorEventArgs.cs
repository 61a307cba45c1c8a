// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerErrorEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
public class HtmlmailerErrorEventArgs : System.EventArgs {
  
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;

public HtmlmailerErrorEventArgs()
 {
 }
}
}
