/*
 * Event data with a read-only error code and description, filled through internal fields by code
 * in this assembly. Charset has no public accessor.
 */
using System;

namespace nsoftware.IPWorksEDI {
  ///<summary>Information about errors during data delivery.</summary>
  public class CargovalidatorErrorEventArgs : System.EventArgs {
    #region Properties
    internal string Charset = null;

    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    internal string _Description = null;
    public string Description {
      get { return _Description; }
    }
    #endregion

    public CargovalidatorErrorEventArgs() {}
  }
}
