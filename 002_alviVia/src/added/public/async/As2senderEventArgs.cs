/*
 * Event-argument holders for the As2sender component. Each class exposes read-only properties
 * backed by internal underscore fields that start as null, 0 or false, plus an internal Charset.
 * The byte fields LogMessageB, CertEncodedB and TextB also get a string property that passes the
 * bytes and Charset to alviVia.Joz.Y on every read. Only Accept on SSLServerAuthentication has a
 * setter; the SetCookie fields, Secure included, are read-only to handlers.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the As2sender component (As2sender.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class As2senderConnectedEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Connected and Disconnected share the same StatusCode and Description pair with 0 and null
    /// defaults, so the class type is what tells the two events apart.
    /// </summary>
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As2senderDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As2senderEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Direction is kept as a raw int starting at 0; StartTransfer, EndTransfer and Transfer each
    /// carry the same field.
    /// </summary>
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class As2senderErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As2senderHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class As2senderLogEventArgs : EventArgs {
    internal string Charset = null;
    public string LogType { get { return _LogType; } }
    internal string _LogType = null;
    /// <summary>
    /// The getter returns the stored array itself, so element changes made by a handler reach
    /// _LogMessageB and the derived LogMessage.
    /// </summary>
    public byte[] LogMessageB { get { return _LogMessageB; } }
    internal byte[] _LogMessageB = null;
    public string LogMessage { get { return alviVia.Joz.Y(LogMessageB, Charset); } }
  }
  public class As2senderSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    public string CertEncoded { get { return alviVia.Joz.Y(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// A handler can write this; left alone, it keeps the default false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class As2senderSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class As2senderSetCookieEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
    /// <summary>
    /// Expires is kept as a string, not a DateTime, so no date parsing happens here and whatever
    /// text assembly code assigns is passed through unchanged.
    /// </summary>
    public string Expires { get { return _Expires; } }
    internal string _Expires = null;
    public string Domain { get { return _Domain; } }
    internal string _Domain = null;
    public string Path { get { return _Path; } }
    internal string _Path = null;
    /// <summary>
    /// Secure is read-only like the other cookie fields and stays false until assembly code assigns
    /// _Secure.
    /// </summary>
    public bool Secure { get { return _Secure; } }
    internal bool _Secure = false;
  }
  public class As2senderSignerCertInfoEventArgs : EventArgs {
    internal string Charset = null;
    public string Issuer { get { return _Issuer; } }
    internal string _Issuer = null;
    public string SerialNumber { get { return _SerialNumber; } }
    internal string _SerialNumber = null;
    public string SubjectKeyIdentifier { get { return _SubjectKeyIdentifier; } }
    internal string _SubjectKeyIdentifier = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    public string CertEncoded { get { return alviVia.Joz.Y(CertEncodedB, Charset); } }
  }
  public class As2senderStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class As2senderTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public long BytesTransferred { get { return _BytesTransferred; } }
    /// <summary>
    /// BytesTransferred is a long, so counts past int.MaxValue fit. PercentDone beside it is a
    /// separate int field and is not computed from BytesTransferred in this class.
    /// </summary>
    internal long _BytesTransferred = 0;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Text is derived from TextB and Charset on each get, so reading it repeatedly repeats the
    /// conversion rather than using a cached string.
    /// </summary>
    public string Text { get { return alviVia.Joz.Y(TextB, Charset); } }
  }
}
