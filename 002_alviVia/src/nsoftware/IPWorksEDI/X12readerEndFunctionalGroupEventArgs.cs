/*
 * Data for the end of an X12 functional group: tag, control number, a count and the full segment
 * text. All are read-only in public and set within the assembly through internal fields.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerEndFunctionalGroupEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public int Count { get { return _Count; } }
    internal int _Count = 0;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
}
