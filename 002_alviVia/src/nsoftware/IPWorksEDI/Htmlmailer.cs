/*
 * Declares the HTML mailer's exception type and the argument classes for its events: connection
 * status, transfer start, progress and end, errors, PITrail, SSL status and SSL server certificate
 * checks. Each args class exposes read-only getters over internal fields, plus an internal Charset
 * field, and the firing code fills these before handlers run. Where a byte array also has a string
 * getter, as with CertEncoded and Text, the string is recomputed on each read from the bytes and
 * Charset through BSx.V, so it always matches the current bytes.
 */
using System;
#pragma warning disable 0067
namespace nsoftware.IPWorksEDI {
 using System.ComponentModel;
 using alviVia;
 using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Wraps an ewr through its internal constructor and leaves serialization entirely to the base
/// class.
/// </summary>
[Serializable]
public class IPWorksEDIHtmlmailerException : IPWorksEDIException {

  public IPWorksEDIHtmlmailerException() { }
  public IPWorksEDIHtmlmailerException(string message) : base(message) { }
  public IPWorksEDIHtmlmailerException(string message, Exception inner) : base(message, inner) { }
  protected IPWorksEDIHtmlmailerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,  System.Runtime.Serialization.StreamingContext context)
  {
    base.GetObjectData(info, context);
  }
  internal IPWorksEDIHtmlmailerException(alviVia.ewr e) : base(e) { }
}
public class HtmlmailerConnectionStatusEventArgs : System.EventArgs {
  
  public string ConnectionEvent {
    get { return _ConnectionEvent; }
  }

  
  public int StatusCode {
    get { return _StatusCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


internal string Charset = null;
internal string _ConnectionEvent = null;
internal int _StatusCode = 0;
internal string _Description = null;

public HtmlmailerConnectionStatusEventArgs()
 {
 }
}
public class HtmlmailerEndTransferEventArgs : System.EventArgs {
  
  /// <summary>
  /// Direction is a plain int, and no mapping to names is defined here.
  /// </summary>
  public int Direction {
    get { return _Direction; }
  }


internal string Charset = null;
internal int _Direction = 0;

public HtmlmailerEndTransferEventArgs()
 {
 }
}
public class HtmlmailerErrorEventArgs : System.EventArgs {
  
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;

public HtmlmailerErrorEventArgs()
 {
 }
}
public class HtmlmailerPITrailEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }

  
  public string Message {
    get { return _Message; }
  }


internal string Charset = null;
internal int _Direction = 0;
internal string _Message = null;

public HtmlmailerPITrailEventArgs()
 {
 }
}
/// <summary>
/// Accept is the only settable member in these args classes, so a handler can change it after the
/// other fields are filled. It starts false unless the firing code sets _Accept first.
/// </summary>
public class HtmlmailerSSLServerAuthenticationEventArgs : System.EventArgs {
  
  public byte[] CertEncodedB {
    get { return _CertEncodedB; }
  }

  /// <summary>
  /// Not cached; each read calls BSx.V again on the current CertEncodedB and Charset.
  /// </summary>
  public string CertEncoded {
    get { return BSx.V(CertEncodedB, Charset); }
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
public class HtmlmailerSSLStatusEventArgs : System.EventArgs {
  
  public string Message {
    get { return _Message; }
  }


internal string Charset = null;
internal string _Message = null;

public HtmlmailerSSLStatusEventArgs()
 {
 }
}
public class HtmlmailerStartTransferEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }


internal string Charset = null;
internal int _Direction = 0;

public HtmlmailerStartTransferEventArgs()
 {
 }
}
public class HtmlmailerTransferEventArgs : System.EventArgs {
  
  public int Direction {
    get { return _Direction; }
  }

  
  /// <summary>
  /// Held as a long, so counts beyond the int range are carried. PercentDone is a separate int
  /// supplied by the firing code.
  /// </summary>
  public long BytesTransferred {
    get { return _BytesTransferred; }
  }

  
  public int PercentDone {
    get { return _PercentDone; }
  }

  
  public byte[] TextB {
    get { return _TextB; }
  }

  /// <summary>
  /// Derived from TextB and Charset on every read, and returns whatever BSx.V gives when TextB is
  /// null.
  /// </summary>
  public string Text {
    get { return BSx.V(TextB, Charset); }
  }


internal string Charset = null;
internal int _Direction = 0;
internal long _BytesTransferred = 0;
internal int _PercentDone = 0;
internal byte[] _TextB = null;

public HtmlmailerTransferEventArgs()
 {
 }
}
}
