// Copied from src/nsoftware/IPWorksEDI/VdawriterWarningEventArgs.cs: the async public namespace uses VdawriterWarningEventArgs but lacked it.
using System;
using nsoftware.IPWorksEDI.ipworksedi;
namespace nsoftware.@async.IPWorksEDI {
  /// <summary>
  /// Carries one Vdawriter warning to handlers. Each public getter returns an internal field that
  /// code in the same assembly fills before raising the event, so handlers see read-only values.
  /// Numbers default to 0 and strings to null when left unset.
  /// </summary>
  public class VdawriterWarningEventArgs : EventArgs {
    /// <summary>
    /// Charset is held with the other fields, but no getter here reads it.
    /// </summary>
    internal string Charset = null;
    public int WarnCode { get { return _WarnCode; } }
    internal int _WarnCode = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
    public int SegmentNumber { get { return _SegmentNumber; } }
    internal int _SegmentNumber = 0;
    public string SegmentTag { get { return _SegmentTag; } }
    internal string _SegmentTag = null;
    public string SegmentErrorCode { get { return _SegmentErrorCode; } }
    internal string _SegmentErrorCode = null;
    public string ElementErrorCode { get { return _ElementErrorCode; } }
    internal string _ElementErrorCode = null;
    public int ElementPosition { get { return _ElementPosition; } }
    internal int _ElementPosition = 0;
  }
}
