// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerSSLStatusEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
public class HtmlmailerSSLStatusEventArgs : System.EventArgs {
  
  public string Message {
    get { return _Message; }
  }


internal string Charset = null;
internal string _Message = null;

public HtmlmailerSSLStatusEventArgs()
 {
 }
}
}
