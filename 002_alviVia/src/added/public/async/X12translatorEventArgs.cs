/*
 * Holds the values of each X12translator event in one object per event kind, as read-only
 * properties over internal fields. No property in these classes has a setter, so a handler can
 * read what the component put in but cannot hand anything back through these objects. Because the
 * fields are internal, only code in the same assembly can fill them. A string left unfilled reads
 * as null and a number as 0.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the X12translator component (X12translator.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class X12translatorEndFunctionalGroupEventArgs : EventArgs {
    /// <summary>
    /// Charset has no public accessor, so a handler can neither see nor change it.
    /// </summary>
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    /// <summary>
    /// Count passes _Count through unchanged. An unfilled count reads 0, the same as a real count
    /// of zero, so a handler cannot tell the two apart from this value alone.
    /// </summary>
    public int Count { get { return _Count; } }
    internal int _Count = 0;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// End-of-interchange args match the end-of-group args without Count: they carry only Tag,
  /// ControlNumber and FullSegment.
  /// </summary>
  public class X12translatorEndInterchangeEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// End-of-loop args carry nothing public, so a handler learns only that a loop ended; the loop
  /// name comes only from the start event.
  /// </summary>
  public class X12translatorEndLoopEventArgs : EventArgs {
    internal string Charset = null;
  }
  /// <summary>
  /// End-of-transaction args have the same four values as the end-of-group args, with Count again
  /// an int that defaults to 0.
  /// </summary>
  public class X12translatorEndTransactionEventArgs : EventArgs {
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
  public class X12translatorErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  /// <summary>
  /// ResolveSchema args give the transaction code and standard version as two separate read-only
  /// strings, so nothing a handler does can travel back through this object.
  /// </summary>
  public class X12translatorResolveSchemaEventArgs : EventArgs {
    internal string Charset = null;
    public string TransactionCode { get { return _TransactionCode; } }
    internal string _TransactionCode = null;
    public string StandardVersion { get { return _StandardVersion; } }
    internal string _StandardVersion = null;
  }
  /// <summary>
  /// Segment args combine the segment Tag, its Name, the LoopName and the FullSegment text; all
  /// four stay null if not filled.
  /// </summary>
  public class X12translatorSegmentEventArgs : EventArgs {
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
  public class X12translatorStartFunctionalGroupEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  public class X12translatorStartInterchangeEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// Start-of-loop args carry Name only. The matching end-of-loop args have no name, so a handler
  /// that needs it at the end must keep it from this event.
  /// </summary>
  public class X12translatorStartLoopEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
  }
  /// <summary>
  /// Start-of-transaction args add Code to the Tag, ControlNumber and FullSegment found on the
  /// other start events.
  /// </summary>
  public class X12translatorStartTransactionEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string Code { get { return _Code; } }
    internal string _Code = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// Warning args hold eight values. WarnCode, SegmentNumber and ElementPosition are ints that read
  /// 0 when unset, while Message, SegmentTag and the three error-code strings read null.
  /// </summary>
  public class X12translatorWarningEventArgs : EventArgs {
    internal string Charset = null;
    public int WarnCode { get { return _WarnCode; } }
    internal int _WarnCode = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
    public int SegmentNumber { get { return _SegmentNumber; } }
    internal int _SegmentNumber = 0;
    public string SegmentTag { get { return _SegmentTag; } }
    internal string _SegmentTag = null;
    public string TechnicalErrorCode { get { return _TechnicalErrorCode; } }
    internal string _TechnicalErrorCode = null;
    public string SegmentErrorCode { get { return _SegmentErrorCode; } }
    internal string _SegmentErrorCode = null;
    public string ElementErrorCode { get { return _ElementErrorCode; } }
    internal string _ElementErrorCode = null;
    public int ElementPosition { get { return _ElementPosition; } }
    internal int _ElementPosition = 0;
  }
}
