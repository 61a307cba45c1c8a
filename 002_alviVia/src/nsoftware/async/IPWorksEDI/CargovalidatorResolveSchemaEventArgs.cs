/*
 * Carries a message identifier and version to handlers of the validator's resolve-schema event;
 * both are read-only outside the assembly, which sets the internal fields.
 */
using System;

namespace nsoftware.@async.IPWorksEDI {
public class CargovalidatorResolveSchemaEventArgs : EventArgs
{
  // Fields
  internal String Charset = null;

  internal String _MessageIdentifier = null;
  internal String _Version = null;

  // Properties
  public String MessageIdentifier {
    get { return _MessageIdentifier; }
  }

  public String Version {
    get { return _Version; }
  }

  #region Constructors

  // Constructors
  public CargovalidatorResolveSchemaEventArgs() {}
  #endregion
}
}
