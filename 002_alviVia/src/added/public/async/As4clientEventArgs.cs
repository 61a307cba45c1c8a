/*
 * Plain carriers for the data of each As4client event. Every value sits in an internal underscore
 * field that the component writes, and the public property beside it reads that field back. Only
 * three properties have setters: Accept on the SSL server authentication event, and Accept and
 * Password on the token authentication event. These are therefore the only values a handler can
 * change. Byte payloads are stored as arrays. Their string forms (CertEncoded, Text) are never
 * stored; each read rebuilds them from the array and the instance's Charset field through
 * alviVia.Joz.Y.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the As4client component (As4client.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class As4clientConnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As4clientDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As4clientEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class As4clientErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As4clientHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class As4clientLogEventArgs : EventArgs {
    internal string Charset = null;
    public string LogType { get { return _LogType; } }
    internal string _LogType = null;
    public string LogMessage { get { return _LogMessage; } }
    internal string _LogMessage = null;
  }
  public class As4clientRecipientInfoEventArgs : EventArgs {
    internal string Charset = null;
    public string Issuer { get { return _Issuer; } }
    internal string _Issuer = null;
    public string SerialNumber { get { return _SerialNumber; } }
    internal string _SerialNumber = null;
    public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
    internal string _SubjectKeyIdentifier = null;
    public string EncryptionAlgorithm { get { return _EncryptionAlgorithm; } }
    internal string _EncryptionAlgorithm = null;
  }
  public class As4clientSSLServerAuthenticationEventArgs : EventArgs {
    /// <summary>
    /// CertEncoded below reads this field. Whatever Charset holds at the moment of that read goes
    /// to alviVia.Joz.Y together with the bytes.
    /// </summary>
    internal string Charset = null;
    /// <summary>
    /// Returns the stored array itself, not a copy. Writing into the returned array therefore
    /// changes what CertEncoded yields on later reads.
    /// </summary>
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Rebuilt on every read rather than cached, so each call makes a new string from CertEncodedB
    /// and Charset as they stand then.
    /// </summary>
    public string CertEncoded { get { return alviVia.Joz.Y(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// One of the few writable members on these events. Whatever a handler assigns stays in _Accept
    /// for the component. If no handler sets it, it keeps its default of false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class As4clientSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class As4clientSetCookieEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
    public string Expires { get { return _Expires; } }
    internal string _Expires = null;
    public string Domain { get { return _Domain; } }
    internal string _Domain = null;
    public string Path { get { return _Path; } }
    internal string _Path = null;
    public bool Secure { get { return _Secure; } }
    internal bool _Secure = false;
  }
  public class As4clientSignerCertInfoEventArgs : EventArgs {
    /// <summary>
    /// As on the SSL server authentication event, Charset here is read only by CertEncoded, which
    /// pairs it with CertEncodedB.
    /// </summary>
    internal string Charset = null;
    public string Issuer { get { return _Issuer; } }
    internal string _Issuer = null;
    public string SerialNumber { get { return _SerialNumber; } }
    internal string _SerialNumber = null;
    public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
    internal string _SubjectKeyIdentifier = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Computed fresh from the shared CertEncodedB array on each access. A change made to that
    /// array through the getter shows up in the next result.
    /// </summary>
    public string CertEncoded { get { return alviVia.Joz.Y(CertEncodedB, Charset); } }
  }
  public class As4clientStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class As4clientTokenAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public string User { get { return _User; } }
    internal string _User = null;
    /// <summary>
    /// The only writable string among these events. A handler may overwrite the value the component
    /// filled in. The getter and setter both go straight to _Password, with no checks.
    /// </summary>
    public string Password { get { return _Password; } set { _Password = value; } }
    internal string _Password = null;
    public string PasswordType { get { return _PasswordType; } }
    internal string _PasswordType = null;
    /// <summary>
    /// Independent of Password: a handler can set either one, both or neither. An untouched event
    /// keeps Accept at false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class As4clientTransferEventArgs : EventArgs {
    /// <summary>
    /// Read only by Text, which converts TextB with it.
    /// </summary>
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    /// <summary>
    /// A long, while Direction and PercentDone are ints, so counts above int range fit here.
    /// </summary>
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Not stored: each read passes TextB and Charset to alviVia.Joz.Y again.
    /// </summary>
    public string Text { get { return alviVia.Joz.Y(TextB, Charset); } }
  }
}
