using System;

namespace nsoftware.IPWorksEDI {
  ///<summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
  public class CargovalidatorResolveSchemaEventArgs : System.EventArgs {
    #region Properties
    /// <summary>
    /// Internal charset field with no public accessor.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Identifier and version of the message that has no schema, filled in before raising.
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

    public CargovalidatorResolveSchemaEventArgs() {}
  }
}
