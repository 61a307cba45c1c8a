// Copied from src/nsoftware/IPWorksEDI/VdareaderSegmentEventArgs.cs: the async public namespace uses VdareaderSegmentEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the Segment event of Vdareader.
  /// </summary>
  public class VdareaderSegmentEventArgs : EventArgs {
    /// <summary>
    /// One instance per segment processed.
    /// </summary>
    internal string Charset = null;

    internal string _Tag = null;
    /// <summary>
    ///<para>The tag of the segment that was processed.</para>
    /// </summary>
    public string Tag {
      get { return _Tag; }
    }

    internal string _Name = null;
    /// <summary>
    ///<para>The name of the segment, as it appears in the standard.</para>
    /// </summary>
    public string Name {
      get { return _Name; }
    }

    /// <summary>
    /// Null or empty when the segment is not inside a loop.
    /// </summary>
    internal string _LoopName = null;
    /// <summary>
    ///<para>The name of the loop containing this segment, if any.</para>
    /// </summary>
    public string LoopName {
      get { return _LoopName; }
    }

    /// <summary>
    /// Includes delimiters, so it is not split into elements.
    /// </summary>
    internal string _FullSegment = null;
    /// <summary>
    ///<para>The full segment as it appears in the EDI file, including delimeters.</para>
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }

  }
}
