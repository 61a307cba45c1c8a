/*
 * Event data holding output bytes; OutputData turns them into text through alviVia.Joz.Y with the
 * Charset field, again on every read.
 */
using nsoftware.IPWorksEDI;

using System;

namespace nsoftware.@async.IPWorksEDI {
public class CargowriterOutputEventArgs : EventArgs {

  internal string Charset = null;

  /// <summary>Message data.</summary>
  public byte[] OutputDataB
  {
    get { return _OutputDataB; }
  }

  internal byte[] _OutputDataB = null;

  /// <summary>Message data.</summary>
  public string OutputData
  {
    get { return alviVia.Joz.Y(OutputDataB, Charset); }
  }
}
}
