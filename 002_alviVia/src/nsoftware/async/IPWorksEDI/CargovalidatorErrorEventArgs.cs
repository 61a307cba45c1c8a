/*
 * Carries an error code and description to validator error handlers, who can only read them; code
 * in the same assembly fills the internal fields.
 */
using System;

namespace nsoftware.@async.IPWorksEDI {
public class CargovalidatorErrorEventArgs : EventArgs
{
  // Fields
  internal String Charset = null;

  internal int _ErrorCode = 0;
  internal String _Description = null;

  // Properties
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  public String Description {
    get { return _Description; }
  }

  #region Constructors

  // Constructors
  public CargovalidatorErrorEventArgs() {}
  #endregion
}
}
