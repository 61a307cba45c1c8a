// Copied from src/nsoftware/IPWorksEDI/VdareaderEndFunctionalGroupEventArgs.cs: the async public namespace uses VdareaderEndFunctionalGroupEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the EndFunctionalGroup event of Vdareader.
  /// </summary>
  public class VdareaderEndFunctionalGroupEventArgs : EventArgs {
    /// <summary>
    /// Filled by the reader before EndFunctionalGroup fires; handlers only read it.
    /// </summary>
    internal string Charset = null;

    internal string _Tag = null;
    /// <summary>
    ///<para>The tag of the segment indicating the start of a new functional group.</para>
    /// </summary>
    public string Tag {
      get { return _Tag; }
    }

    internal string _ControlNumber = null;
    /// <summary>
    ///<para>A group control number identifying the functional group just processed.</para>
    /// </summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }

    /// <summary>
    /// Zero unless the reader sets it.
    /// </summary>
    internal int _Count = 0;
    /// <summary>
    ///<para>The number of transactions in the group just processed.</para>
    /// </summary>
    public int Count {
      get { return _Count; }
    }

    /// <summary>
    /// The raw trailer segment, so handlers can inspect values not exposed as separate fields.
    /// </summary>
    internal string _FullSegment = null;
    /// <summary>
    ///<para>The trailer segment for the functional group just processed.</para>
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }

  }
}
