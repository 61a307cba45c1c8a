// Copied from src/nsoftware/IPWorksEDI/As4serverTokenAuthenticationEventArgs.cs: the async public namespace uses As4serverTokenAuthenticationEventArgs but lacked it.
using System;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    /// <summary>
    /// Lets a handler see a token's user, password and password type and answer through Accept,
    /// whose backing field is false when nothing assigns it.
    /// </summary>
    public class As4serverTokenAuthenticationEventArgs : System.EventArgs {
     
     internal string Charset;
    
     internal string _User;
     public string User { get { return _User; } }
     internal string _Password;
     /// <summary>
     /// Password and Accept are the only members with setters, so they are the two values a handler
     /// can change.
     /// </summary>
     public string Password { get { return _Password; } set { _Password = value; } }
     internal string _PasswordType;
     public string PasswordType { get { return _PasswordType; } }
     internal bool _Accept;
     public bool Accept { get { return _Accept; } set { _Accept = value; } }
    
  } /* As4serverTokenAuthenticationEventArgs */
}
