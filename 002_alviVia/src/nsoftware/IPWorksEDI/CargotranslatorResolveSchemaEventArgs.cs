using System;

namespace nsoftware.IPWorksEDI {
  ///<summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
  public class CargotranslatorResolveSchemaEventArgs : System.EventArgs {
    #region Properties
    /// <summary>
    /// Set by the translator from the engine's charset; not exposed publicly.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Identifier and version of the message that has no schema loaded yet.
    /// </summary>
    internal string _MessageIdentifier = null;
    public string MessageIdentifier {
      get { return _MessageIdentifier; }
    }

    internal string _Version = null;
    public string Version {
      get { return _Version; }
    }
    #endregion

    public CargotranslatorResolveSchemaEventArgs() {}
  }
}
