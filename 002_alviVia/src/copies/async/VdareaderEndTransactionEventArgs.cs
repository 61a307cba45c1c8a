// Copied from src/nsoftware/IPWorksEDI/VdareaderEndTransactionEventArgs.cs: the async public namespace uses VdareaderEndTransactionEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the EndTransaction event of Vdareader.
  /// </summary>
  public class VdareaderEndTransactionEventArgs : EventArgs {
    /// <summary>
    /// Filled by the reader before EndTransaction fires.
    /// </summary>
    internal string Charset = null;

    internal string _Tag = null;
    /// <summary>
    ///<para>The tag of the segment indicating the start of a new transaction.</para>
    /// </summary>
    public string Tag {
      get { return _Tag; }
    }

    internal string _ControlNumber = null;
    /// <summary>
    ///<para>A transaction control number identifying the transaction envelope just processed.</para>
    /// </summary>
    public string ControlNumber {
      get { return _ControlNumber; }
    }

    /// <summary>
    /// Segment count, not a transaction count as in the group event.
    /// </summary>
    internal int _Count = 0;
    /// <summary>
    ///<para>The number of segments in the message just processed.</para>
    /// </summary>
    public int Count {
      get { return _Count; }
    }

    internal string _FullSegment = null;
    /// <summary>
    ///<para>The trailer segment for the transaction just processed.</para>
    /// </summary>
    public string FullSegment {
      get { return _FullSegment; }
    }

  }
}
