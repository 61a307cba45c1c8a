namespace nsoftware.IPWorksEDI {
	using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the Warning event of Tradacomswriter.
  /// </summary>
  public class TradacomswriterWarningEventArgs : EventArgs {
    /// <summary>
    /// The warning fields are all set by FireWarning before handlers run.
    /// </summary>
    internal string Charset = null;

    internal int _WarnCode = 0;
    /// <summary>
    ///<para>Code indicating the warning that occurred.</para>
    /// </summary>
    public int WarnCode {
      get { return _WarnCode; }
    }

    internal string _Message = null;
    /// <summary>
    ///<para>A string containing the warning description.</para>
    /// </summary>
    public string Message {
      get { return _Message; }
    }

    /// <summary>
    /// Ints default to 0 and strings to null when the caller supplies no value.
    /// </summary>
    internal int _SegmentNumber = 0;
    /// <summary>
    ///<para>The number of a segment that triggered the warning.</para>
    /// </summary>
    public int SegmentNumber {
      get { return _SegmentNumber; }
    }

    internal string _SegmentTag = null;
    /// <summary>
    ///<para>The tag of a segment that triggered the warning.</para>
    /// </summary>
    public string SegmentTag {
      get { return _SegmentTag; }
    }

    internal string _SegmentErrorCode = null;
    /// <summary>
    ///<para>The error code from validation (TRADACOMS standard).</para>
    /// </summary>
    public string SegmentErrorCode {
      get { return _SegmentErrorCode; }
    }

    internal string _ElementErrorCode = null;
    /// <summary>
    ///<para>The error code from validation (TRADACOMS standard).</para>
    /// </summary>
    public string ElementErrorCode {
      get { return _ElementErrorCode; }
    }

    /// <summary>
    /// Position of the element or component within the segment, as reported by the writer.
    /// </summary>
    internal int _ElementPosition = 0;
    /// <summary>
    ///<para>The position number of an element or component which triggered the warning.</para>
    /// </summary>
    public int ElementPosition {
      get { return _ElementPosition; }
    }

  }

}
