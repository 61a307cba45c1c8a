// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerConnectionStatusEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
/// <summary>
/// Reports one connection step as text, with a numeric status code and a description, all read-only
/// to handlers. StatusCode reads 0 when nothing assigns it, so 0 alone does not prove a status was
/// set.
/// </summary>
public class HtmlmailerConnectionStatusEventArgs : System.EventArgs {
  
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }

  
  public int StatusCode {
    get { return _StatusCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


internal string Charset = null;
internal string _ConnectionEvent = null;
internal int _StatusCode = 0;
internal string _Description = null;

public HtmlmailerConnectionStatusEventArgs()
 {
 }
}
}
