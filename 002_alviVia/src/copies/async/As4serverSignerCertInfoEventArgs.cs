// Copied from src/nsoftware/IPWorksEDI/As4serverSignerCertInfoEventArgs.cs: the async public namespace uses As4serverSignerCertInfoEventArgs but lacked it.
using System;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.@async.IPWorksEDI {
    /// <summary>
    /// Holds the identifiers of an As4server signer certificate. Unlike the As3receiver version, it
    /// gives the encoded certificate only as bytes, with no string form. CertEncodedB returns the
    /// stored array itself, so writing into it changes the field.
    /// </summary>
    public class As4serverSignerCertInfoEventArgs : System.EventArgs {
     
     internal string Charset;
    
     internal string _Issuer;
     public string Issuer { get { return _Issuer; } }
     internal string _SerialNumber;
     public string SerialNumber { get { return _SerialNumber; } }
     internal string _SubjectKeyIdentifier;
     public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
     internal byte[] _CertEncodedB;
     public byte[] CertEncodedB { get { return _CertEncodedB; } }
    
  } /* As4serverSignerCertInfoEventArgs */
}
