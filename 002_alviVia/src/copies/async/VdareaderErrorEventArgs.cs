// Copied from src/nsoftware/IPWorksEDI/VdareaderErrorEventArgs.cs: the async public namespace uses VdareaderErrorEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the Error event of Vdareader.
  /// </summary>
  public class VdareaderErrorEventArgs : EventArgs {
    /// <summary>
    /// Set by the reader before the Error event fires; handlers only read it.
    /// </summary>
    internal string Charset = null;

    internal int _ErrorCode = 0;
    /// <summary>
    ///<para>Code indicating the error that occurred.</para>
    /// </summary>
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description = null;
    /// <summary>
    ///<para>A string containing the description of the error.</para>
    /// </summary>
    public string Description {
      get { return _Description; }
    }

  }
}
