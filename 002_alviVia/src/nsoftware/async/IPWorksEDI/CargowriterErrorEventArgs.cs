/*
 * Read-only event data pairing an error code with its description, both filled through internal
 * fields by code in the same assembly.
 */
using nsoftware.IPWorksEDI;

using System;
using System.ComponentModel;

namespace nsoftware.@async.IPWorksEDI {
public class CargowriterErrorEventArgs : EventArgs {

  internal string Charset = null;

  public int ErrorCode
  {
    get { return _ErrorCode; }
  }

  internal int _ErrorCode = 0;

  public string Description
  {
    get { return _Description; }
  }

  internal string _Description = null;

}
}
