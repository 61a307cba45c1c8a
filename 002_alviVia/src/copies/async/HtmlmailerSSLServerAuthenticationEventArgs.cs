// Copied from src/nsoftware/IPWorksEDI/Htmlmailer.cs: the async public namespace uses HtmlmailerSSLServerAuthenticationEventArgs but lacked it.
using System;
namespace nsoftware.@async.IPWorksEDI {
  using System.ComponentModel;
  using alviVia;
  using System.Security.Cryptography.X509Certificates;
/// <summary>
/// Gives a handler the server certificate with its subject, issuer and status, and takes the
/// decision back through Accept, which starts false.
/// </summary>
public class HtmlmailerSSLServerAuthenticationEventArgs : System.EventArgs {
  
  /// <summary>
  /// Returns the stored array itself, not a copy, so writes to it change what CertEncoded yields
  /// afterwards.
  /// </summary>
  public byte[] CertEncodedB {
    get { return _CertEncodedB; }
  }

  /// <summary>
  /// Each read passes CertEncodedB and Charset straight to alviVia.Joz.Y. Unlike the As3receiver
  /// version, it has no null check that returns null for missing bytes.
  /// </summary>
  public string CertEncoded {
    get { return alviVia.Joz.Y(CertEncodedB, Charset); }
  }

  
  public string CertSubject {
    get { return _CertSubject; }
  }

  
  public string CertIssuer {
    get { return _CertIssuer; }
  }

  
  public string Status {
    get { return _Status; }
  }

  
  public bool Accept {
    get { return _Accept; }
    set { 
      _Accept = value;
    }
  }


internal string Charset = null;
internal byte[] _CertEncodedB = null;
internal string _CertSubject = null;
internal string _CertIssuer = null;
internal string _Status = null;
internal bool _Accept = false;

public HtmlmailerSSLServerAuthenticationEventArgs()
 {
 }
}
}
