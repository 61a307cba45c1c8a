/*
 * Carries one error's code and description to OnError handlers. Cargotranslator fills the internal
 * fields, and the public properties are read-only.
 */
using System;

namespace nsoftware.IPWorksEDI {
  ///<summary>Information about errors during data delivery.</summary>
  public class CargotranslatorErrorEventArgs : System.EventArgs {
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

    public CargotranslatorErrorEventArgs() {}
  }
}
