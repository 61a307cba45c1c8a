/*
 * Carries no public data, only the internal Charset field.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerEndLoopEventArgs : EventArgs {
    internal string Charset = null;
  }
}
