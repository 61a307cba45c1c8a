/*
 * Read-only event data carrying a message identifier and version, both filled through internal
 * fields by code in the same assembly.
 */
using nsoftware.IPWorksEDI;

using System;

namespace nsoftware.@async.IPWorksEDI {
public class CargowriterResolveSchemaEventArgs : EventArgs {

  internal string Charset = null;

  public string MessageIdentifier
  {
    get { return _MessageIdentifier; }
  }

  internal string _MessageIdentifier = null;

  public string Version
  {
    get { return _Version; }
  }

  internal string _Version = null;

}
}
