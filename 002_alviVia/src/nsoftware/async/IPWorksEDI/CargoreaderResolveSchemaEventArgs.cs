/*
 * Passes a message identifier and version to schema-resolving handlers, where both values can only
 * be read.
 */
using System;
 
 
 

namespace nsoftware.@async.IPWorksEDI {
  public class CargoreaderResolveSchemaEventArgs : System.EventArgs {
    
    //constructor
    public CargoreaderResolveSchemaEventArgs() {}
    

    internal string Charset = null;
    /// <summary>
    /// Null until code in this assembly sets it.
    /// </summary>
    internal string _MessageIdentifier = null;
    public string MessageIdentifier {
      get { return _MessageIdentifier; }
      }
    internal string _Version = null;
    public string Version {
      get { return _Version; }
      }
  
  }

}
