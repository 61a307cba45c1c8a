// Copied from src/nsoftware/IPWorksEDI/VdawriterOutputEventArgs.cs: the async public namespace uses VdawriterOutputEventArgs but lacked it.
using System;
using nsoftware.IPWorksEDI.ipworksedi;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Arguments for the Output event, carrying one completed segment's bytes.
  /// </summary>
  public class VdawriterOutputEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] OutputDataB { get { return _OutputDataB; } }
    internal byte[] _OutputDataB = null;
    /// <summary>
    /// Decodes on every read using the encoding captured when the event fired.
    /// </summary>
    public string OutputData { get { return alviVia.Joz.Y(OutputDataB, Charset); } }
  }
}
