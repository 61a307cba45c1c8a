/*
 * Defines the event-argument classes for four reader notifications: the start of an interchange,
 * of a loop and of a transaction, plus a warning. Each class exposes get-only public properties,
 * each backed by an internal field, so only code in the same assembly can fill in values.
 * Consumers can only read them. Fields that are never assigned keep their defaults of null or 0.
 */
using System;

namespace nsoftware.IPWorksEDI {
  public class X12readerStartInterchangeEventArgs : EventArgs {

    public string Tag  {
      get {
        return this._Tag;
      }
    }
    /// <summary>
    /// Internal rather than private so the raising code in this assembly can assign it after
    /// construction; Tag returns null until then.
    /// </summary>
    internal string _Tag = null;

    public string ControlNumber  {
      get {
        return this._ControlNumber;
      }
    }
    internal string _ControlNumber = null;

    public string FullSegment  {
      get {
        return this._FullSegment;
      }
    }
    internal string _FullSegment = null;

    // Included only for the purpose of capturing the underlying string encoding.
    internal string Charset = null;

    /// <summary>
    /// Sets nothing, so every field starts at its default and must be assigned before the args are
    /// handed to handlers.
    /// </summary>
    public X12readerStartInterchangeEventArgs() {
    }
  }

  public class X12readerStartLoopEventArgs : EventArgs {

    public string Name  {
      get {
        return this._Name;
      }
    }
    /// <summary>
    /// Stays null unless assigned, in which case Name also reads null.
    /// </summary>
    internal string _Name = null;

    // Included only for the purpose of capturing the underlying string encoding.
    internal string Charset = null;

    public X12readerStartLoopEventArgs() {
    }
  }

  public class X12readerStartTransactionEventArgs : EventArgs {

    public string Tag  {
      get {
        return this._Tag;
      }
    }
    internal string _Tag = null;

    public string ControlNumber  {
      get {
        return this._ControlNumber;
      }
    }
    internal string _ControlNumber = null;

    public string Code  {
      get {
        return this._Code;
      }
    }
    internal string _Code = null;

    public string FullSegment  {
      get {
        return this._FullSegment;
      }
    }
    internal string _FullSegment = null;

    // Included only for the purpose of capturing the underlying string encoding.
    internal string Charset = null;

    public X12readerStartTransactionEventArgs() {
    }
  }

  public class X12readerWarningEventArgs : EventArgs {

    public int WarnCode  {
      get {
        return this._WarnCode;
      }
    }
    /// <summary>
    /// Reads 0 until assigned, so a handler cannot tell from the value alone whether a code of 0
    /// was set.
    /// </summary>
    internal int _WarnCode = 0;

    public string Message  {
      get {
        return this._Message;
      }
    }
    internal string _Message = null;

    public int SegmentNumber  {
      get {
        return this._SegmentNumber;
      }
    }
    /// <summary>
    /// Like _WarnCode, defaults to 0 until the assembly assigns a segment number.
    /// </summary>
    internal int _SegmentNumber = 0;

    public string SegmentTag  {
      get {
        return this._SegmentTag;
      }
    }
    internal string _SegmentTag = null;

    public string TechnicalErrorCode  {
      get {
        return this._TechnicalErrorCode;
      }
    }
    internal string _TechnicalErrorCode = null;

    public string SegmentErrorCode  {
      get {
        return this._SegmentErrorCode;
      }
    }
    internal string _SegmentErrorCode = null;

    public string ElementErrorCode  {
      get {
        return this._ElementErrorCode;
      }
    }
    internal string _ElementErrorCode = null;

    public int ElementPosition  {
      get {
        return this._ElementPosition;
      }
    }
    /// <summary>
    /// Also defaults to 0 when no element position has been assigned.
    /// </summary>
    internal int _ElementPosition = 0;

    // Included only for the purpose of capturing the underlying string encoding.
    internal string Charset = null;

    /// <summary>
    /// Like the other args classes, construction leaves all eight warning fields at null or 0 for
    /// the assembly to fill.
    /// </summary>
    public X12readerWarningEventArgs() {
    }
  }

}
