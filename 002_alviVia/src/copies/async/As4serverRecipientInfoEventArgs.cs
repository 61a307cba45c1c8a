// Copied from src/nsoftware/IPWorksEDI/As4serverRecipientInfoEventArgs.cs: the async public namespace uses As4serverRecipientInfoEventArgs but lacked it.
using System;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    /// <summary>
    /// Holds the certificate identifiers and the encryption algorithm for one As4server recipient.
    /// The internal fields can be set only from inside the assembly, and each public getter returns
    /// its field as is, so a field never assigned reads as null.
    /// </summary>
    public class As4serverRecipientInfoEventArgs : System.EventArgs {
     
     internal string Charset;
    
     internal string _Issuer;
     public string Issuer { get { return _Issuer; } }
     internal string _SerialNumber;
     public string SerialNumber { get { return _SerialNumber; } }
     internal string _SubjectKeyIdentifier;
     public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
     internal string _EncryptionAlgorithm;
     public string EncryptionAlgorithm { get { return _EncryptionAlgorithm; } }
    
  } /* As4serverRecipientInfoEventArgs */
}
