/*
 * Event data for Vdawriter.OnOutput: the raw bytes, plus OutputData, which decodes them with
 * Charset on every read.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class VdawriterOutputEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] OutputDataB { get { return _OutputDataB; } }
    internal byte[] _OutputDataB = null;
    public string OutputData { get { return alviVia.BSx.V(OutputDataB, Charset); } }
  }
}
