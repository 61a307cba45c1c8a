/*
 * Carries an error code and its description to error event handlers, where both values can only be
 * read.
 */
using System;
using System.ComponentModel;
 
 
 

namespace nsoftware.@async.IPWorksEDI {
  public class CargoreaderErrorEventArgs : System.EventArgs {
    
    //constructor
    public CargoreaderErrorEventArgs() {}
    

    internal string Charset = null;
    /// <summary>
    /// Stays 0 until code in this assembly assigns it.
    /// </summary>
    internal int _ErrorCode = 0;
    public int ErrorCode {
      get { return _ErrorCode; }
      }
    internal string _Description = null;
    public string Description {
      get { return _Description; }
      }
  
  }

}
