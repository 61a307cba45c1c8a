// Copied from src/nsoftware/async/IPWorksEDI/Imap.SubscriptionsLicenceAndMllpclientTypes.cs: the sync public namespace uses MllpclientSSLServerAuthenticationEventArgs but lacked it.
using System;
using System.ComponentModel;
using System.Text;
namespace nsoftware.IPWorksEDI {

    /// <summary>
    /// Event data for checking the server certificate: the certificate bytes, subject, issuer and a
    /// status string are read-only. Accept is the one writable member, so a handler's decision is
    /// left in _Accept for the code that raised the event.
    /// </summary>
    public class MllpclientSSLServerAuthenticationEventArgs : EventArgs {
      internal string Charset = null;
      public byte[] CertEncodedB {
        get { return _CertEncodedB; }
        }
      internal byte[] _CertEncodedB = null;
      public string CertEncoded {
        // Converts the raw certificate bytes to text through alviVia.BSx.V using Charset, on each
        // read.
        get { return alviVia.BSx.V(CertEncodedB, Charset); }
        }
      public string CertSubject {
        get { return _CertSubject; }
        }
      internal string _CertSubject = null;
      public string CertIssuer {
        get { return _CertIssuer; }
        }
      internal string _CertIssuer = null;
      public string Status {
        get { return _Status; }
        }
      internal string _Status = null;
      /// <summary>
      /// Defaults to false, so a handler that does not set it leaves it false.
      /// </summary>
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
        }
      internal bool _Accept = false;
    }
}
