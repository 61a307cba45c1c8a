// Copied from src/nsoftware/async/IPWorksEDI/Tradacomsreader.cs: the sync public namespace uses TradacomsreaderWarningEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Web;
using System.Threading;
using System.Threading.Tasks;
using alviVia;
namespace nsoftware.IPWorksEDI {

  /// <summary>
  ///   A class detailing a validation or parsing warning.
  /// </summary>	
  public class TradacomsreaderWarningEventArgs : System.EventArgs {
    private string _Charset;
    /// <summary>The character set of the incoming data.</summary>
    /// <remarks>The character set applied to parsing single-byte string data.</remarks>
    public string Charset {
      get { return _Charset; }
      set { _Charset = value; }
    }
		
    internal int _WarnCode;
    /// <summary>A constant describing the warning condition encountered.</summary>
    public int WarnCode {
      get { return _WarnCode; }
    }
		
    internal string _Message;
    /// <summary>Message describing the warning condition encountered.</summary>
    public string Message {
      get { return _Message; }
    }
		
    /// <summary>
    /// SegmentNumber and ElementPosition are ints, and the Fire method passes them through
    /// unchanged.
    /// </summary>
    internal int _SegmentNumber;
    /// <summary>The number of the segment in the transaction set that caused the warning condition.
    /// </summary>
    public int SegmentNumber {
      get { return _SegmentNumber; }
    }
		
    internal string _SegmentTag;
    /// <summary>The tag of the current warning segment.
    /// </summary>
    public string SegmentTag {
      get { return _SegmentTag; }
    }
		
    internal string _TechnicalErrorCode;
    /// <summary>Any technical error code that may be associated with the warning.
    /// </summary>
    public string TechnicalErrorCode {
      get { return _TechnicalErrorCode; }
    }
		
    internal string _SegmentErrorCode;
    /// <summary>Any segment error code that may be associated with the warning.
    /// </summary>
    public string SegmentErrorCode {
      get { return _SegmentErrorCode; }
    }
		
    internal string _ElementErrorCode;
    /// <summary>Any element error code that may be associated with the warning.
    /// </summary>
    public string ElementErrorCode {
      get { return _ElementErrorCode; }
    }
		
    internal int _ElementPosition;
    /// <summary>The position of the element in the segment that caused the warning condition.
    /// </summary>
    public int ElementPosition {
      get { return _ElementPosition; }
    }
  }
}
