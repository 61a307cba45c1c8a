/*
 * Data for a single X12 segment: its tag, name, loop name and full segment text. All are read-only
 * in public and filled within the assembly through internal fields.
 */
using System;
using nsoftware.IPWorksEDI.ipworksedi;

namespace nsoftware.IPWorksEDI {
  public class X12readerSegmentEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
    public string LoopName { get { return _LoopName; } }
    internal string _LoopName = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
}
