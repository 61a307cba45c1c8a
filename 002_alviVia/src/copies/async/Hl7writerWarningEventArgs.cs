// Copied from src/nsoftware/IPWorksEDI/Hl7writer.cs: the async public namespace uses Hl7writerWarningEventArgs but lacked it.
using System;
using System.Text;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using System.IO;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
/// <summary>
/// Reports one writer warning with its code, its message, and the segment and element it concerns.
/// Handlers can only read these values. Never-assigned numeric fields read 0 and never-assigned
/// strings read null.
/// </summary>
public class Hl7writerWarningEventArgs : System.EventArgs {
  
  public int WarnCode {
    get { return _WarnCode; }
  }

  
  public string Message {
    get { return _Message; }
  }

  
  /// <summary>
  /// SegmentNumber and ElementPosition are plain ints, so a value of 0 looks the same as one that
  /// was never set.
  /// </summary>
  public int SegmentNumber {
    get { return _SegmentNumber; }
  }

  
  public string SegmentTag {
    get { return _SegmentTag; }
  }

  
  public string SegmentErrorCode {
    get { return _SegmentErrorCode; }
  }

  
  public string ElementErrorCode {
    get { return _ElementErrorCode; }
  }

  
  public int ElementPosition {
    get { return _ElementPosition; }
  }


internal string Charset = null;
internal int _WarnCode = 0;
internal string _Message = null;
internal int _SegmentNumber = 0;
internal string _SegmentTag = null;
internal string _SegmentErrorCode = null;
internal string _ElementErrorCode = null;
internal int _ElementPosition = 0;

public Hl7writerWarningEventArgs()
 {
 }
}
}
