/*
 * Data for the end of an X12 interchange: tag, control number and full segment text, read-only in
 * public and filled through internal fields.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerEndInterchangeEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
}
