// Copied from src/nsoftware/IPWorksEDI/VdareaderEndInterchangeEventArgs.cs: the async public namespace uses VdareaderEndInterchangeEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the EndInterchange event of Vdareader.
  /// </summary>
  public class VdareaderEndInterchangeEventArgs : EventArgs {
    /// <summary>
    /// Filled by the reader before EndInterchange fires.
    /// </summary>
    internal string Charset = null;

    internal string _Tag = null;
    /// <summary>
    ///<para>The tag of the segment indicating the start of a new interchange.</para>
    /// </summary>
    public string Tag {
      get { return _Tag; }
    }

    internal string _ControlNumber = null;
    /// <summary>
    ///<para>An interchange control number identifying the interchange envelope just processed.</para>
    /// </summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }

    /// <summary>
    /// Raw segment text as read.
    /// </summary>
    internal string _FullSegment = null;
    /// <summary>
    ///<para>The STX/TRADACOMS segment for the interchange just processed.</para>
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }

  }
}
