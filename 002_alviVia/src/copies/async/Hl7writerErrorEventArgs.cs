// Copied from src/nsoftware/IPWorksEDI/Hl7writer.cs: the async public namespace uses Hl7writerErrorEventArgs but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using System.IO;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Carries an error code and text. A code of -1 marks an exception thrown by one of this
/// component's own event handlers.
/// </summary>
public class Hl7writerErrorEventArgs : System.EventArgs {
  
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


/// <summary>
/// Charset is set by FireError but not by ReportEventError, so args from that path carry a null
/// charset.
/// </summary>
internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;

public Hl7writerErrorEventArgs()
 {
 }
}
}
