/*
 * Carries the event data of the Edifactvalidator component in twelve classes. Eleven match the
 * reader's event set, and ValidationError takes the place of Warning and adds Line and Column.
 * Public members are get-only wrappers over internal fields that assembly code fills in. Unset
 * strings come back as null and unset ints as 0.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the Edifactvalidator component (Edifactvalidator.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class EdifactvalidatorEndFunctionalGroupEventArgs : EventArgs {
    /// <summary>
    /// Each class has this internal field, but no property here exposes it and nothing here reads
    /// it.
    /// </summary>
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    /// <summary>
    /// An int that defaults to 0. Only the group-end and transaction-end data carry it.
    /// </summary>
    public int Count { get { return _Count; } }
    internal int _Count = 0;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// Has no Count, unlike the group-end class.
  /// </summary>
  public class EdifactvalidatorEndInterchangeEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// Holds no public data beyond the fact that the event was raised.
  /// </summary>
  public class EdifactvalidatorEndLoopEventArgs : EventArgs {
    internal string Charset = null;
  }
  public class EdifactvalidatorEndTransactionEventArgs : EventArgs {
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
  /// <summary>
  /// ErrorCode defaults to 0 and Description to null.
  /// </summary>
  public class EdifactvalidatorErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  /// <summary>
  /// Both properties are read-only and default to null.
  /// </summary>
  public class EdifactvalidatorResolveSchemaEventArgs : EventArgs {
    internal string Charset = null;
    public string TransactionCode { get { return _TransactionCode; } }
    internal string _TransactionCode = null;
    public string StandardVersion { get { return _StandardVersion; } }
    internal string _StandardVersion = null;
  }
  /// <summary>
  /// The only class here with LoopName, which is null unless it is assigned.
  /// </summary>
  public class EdifactvalidatorSegmentEventArgs : EventArgs {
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
  public class EdifactvalidatorStartFunctionalGroupEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  public class EdifactvalidatorStartInterchangeEventArgs : EventArgs {
    internal string Charset = null;
    public string Tag { get { return _Tag; } }
    internal string _Tag = null;
    public string ControlNumber { get { return _ControlNumber; } }
    internal string _ControlNumber = null;
    public string FullSegment { get { return _FullSegment; } }
    internal string _FullSegment = null;
  }
  /// <summary>
  /// Exposes only Name.
  /// </summary>
  public class EdifactvalidatorStartLoopEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
  }
  /// <summary>
  /// Code is exposed only by this start class.
  /// </summary>
  public class EdifactvalidatorStartTransactionEventArgs : EventArgs {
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
  /// Shares the eight warning-style fields of the other components and adds Line and Column, both
  /// ints that default to 0. The ErrorCode here is an int, while TechnicalErrorCode,
  /// SegmentErrorCode and ElementErrorCode are strings.
  /// </summary>
  public class EdifactvalidatorValidationErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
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
    public int Line { get { return _Line; } }
    internal int _Line = 0;
    public int Column { get { return _Column; } }
    internal int _Column = 0;
  }
}
