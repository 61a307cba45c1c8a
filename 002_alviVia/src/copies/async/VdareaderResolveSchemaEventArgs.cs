// Copied from src/nsoftware/IPWorksEDI/VdareaderResolveSchemaEventArgs.cs: the async public namespace uses VdareaderResolveSchemaEventArgs but lacked it.
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using nsoftware.async;
  /// <summary>
  ///   The set of parameters reported in the ResolveSchema event of Vdareader.
  /// </summary>
  public class VdareaderResolveSchemaEventArgs : EventArgs {
    /// <summary>
    /// Lets a handler pick a schema from the transaction code and version.
    /// </summary>
    internal string Charset = null;

    internal string _TransactionCode = null;
    /// <summary>
    ///<para>The transaction type being sent.</para>
    /// </summary>
    public string TransactionCode {
      get { return _TransactionCode; }
    }

    internal string _StandardVersion = null;
    /// <summary>
    ///<para>What standard version was sent.</para>
    /// </summary>
    public string StandardVersion {
      get { return _StandardVersion; }
    }

  }
}
