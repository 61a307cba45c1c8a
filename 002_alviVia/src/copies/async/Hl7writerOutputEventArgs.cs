// Copied from src/nsoftware/IPWorksEDI/Hl7writer.cs: the async public namespace uses Hl7writerOutputEventArgs but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using System.IO;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
public class Hl7writerOutputEventArgs : System.EventArgs {
  
  public byte[] OutputDataB {
    get { return _OutputDataB; }
  }

  public string OutputData {
    // Decoded from the bytes on every read using the component charset captured when the event
    // fired.
    get { return alviVia.Joz.Y(OutputDataB, Charset); }
  }


internal string Charset = null;
internal byte[] _OutputDataB = null;

public Hl7writerOutputEventArgs()
 {
 }
}
}
