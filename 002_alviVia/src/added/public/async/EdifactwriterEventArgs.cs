/*
 * Defines the three event data classes of the Edifactwriter component: error, output and warning.
 * Each property only reads an internal field that the component assigns, and unset fields read as
 * null or 0.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the Edifactwriter component (Edifactwriter.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class EdifactwriterErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class EdifactwriterOutputEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] OutputDataB { get { return _OutputDataB; } }
    internal byte[] _OutputDataB = null;
    /// <summary>
    /// Not stored: each read passes OutputDataB and the current Charset to alviVia.Joz.Y and
    /// returns its result, so a null Charset is passed along as is.
    /// </summary>
    public string OutputData { get { return alviVia.Joz.Y(OutputDataB, Charset); } }
  }
  public class EdifactwriterWarningEventArgs : EventArgs {
    internal string Charset = null;
    public int WarnCode { get { return _WarnCode; } }
    internal int _WarnCode = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
    public int SegmentNumber { get { return _SegmentNumber; } }
    internal int _SegmentNumber = 0;
    public string SegmentTag { get { return _SegmentTag; } }
    /// <summary>
    /// Unlike the reader's warning data, this class has no TechnicalErrorCode.
    /// </summary>
    internal string _SegmentTag = null;
    public string SegmentErrorCode { get { return _SegmentErrorCode; } }
    internal string _SegmentErrorCode = null;
    public string ElementErrorCode { get { return _ElementErrorCode; } }
    internal string _ElementErrorCode = null;
    public int ElementPosition { get { return _ElementPosition; } }
    internal int _ElementPosition = 0;
  }
}
