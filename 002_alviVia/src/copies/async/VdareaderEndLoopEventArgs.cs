// Copied from src/nsoftware/IPWorksEDI/VdareaderEndLoopEventArgs.cs: the async public namespace uses VdareaderEndLoopEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the EndLoop event of Vdareader.
  /// </summary>
  public class VdareaderEndLoopEventArgs : EventArgs {
    /// <summary>
    /// The event carries no data beyond the charset.
    /// </summary>
    internal string Charset = null;

  }
}
