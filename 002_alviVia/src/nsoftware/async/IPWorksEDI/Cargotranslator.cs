/*
 * Defines the event argument types for Cargotranslator. One carries an error code and description;
 * the other carries the message identifier and version of a schema to resolve. Fields are
 * internal, so the component fills them while handlers only read them.
 */
namespace nsoftware.@async.IPWorksEDI {
  #region Event Argument Classes
  #region CargotranslatorErrorEventArgs
  public class CargotranslatorErrorEventArgs : System.EventArgs {
    /// <summary>
    /// Charset is internal and not exposed through any property of this class.
    /// </summary>
    internal string Charset = null;
    
    public int ErrorCode {
      get {
        return _ErrorCode;
      }
    }
    internal int _ErrorCode = 0;
    
    public string Description {
      get {
        return _Description;
      }
    }
    internal string _Description = null;

  }
  #endregion
  
  #region CargotranslatorResolveSchemaEventArgs
  public class CargotranslatorResolveSchemaEventArgs : System.EventArgs {
    internal string Charset = null;
    
    public string MessageIdentifier {
      get {
        return _MessageIdentifier;
      }
    }
    /// <summary>
    /// Stays null until the raising code sets it.
    /// </summary>
    internal string _MessageIdentifier = null;
    
    public string Version {
      get {
        return _Version;
      }
    }
    internal string _Version = null;

  }
  #endregion
  
  #endregion
}
