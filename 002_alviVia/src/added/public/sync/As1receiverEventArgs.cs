/*
 * Gives each As1receiver event its own EventArgs class with read-only properties over internal
 * fields. The exception is SSLServerAuthentication, whose Accept property a handler can set.
 * Values carried as bytes, such as log messages and encoded certificates, appear twice: once as a
 * byte-array property and once as a string property derived from those bytes and the internal
 * Charset on every read.
 */
using System;

namespace nsoftware.IPWorksEDI {
  // Event arguments of the As1receiver component (IPWorksEDIAs1receiver.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class As1receiverConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// Charset is never public, yet it is passed along with the bytes by the string twins of byte
    /// properties (LogMessage, CertEncoded), so their result depends on it.
    /// </summary>
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As1receiverEndTransferEventArgs : EventArgs {
    internal string Charset = null;
  }
  public class As1receiverErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As1receiverHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class As1receiverLogEventArgs : EventArgs {
    internal string Charset = null;
    public string LogType { get { return _LogType; } }
    internal string _LogType = null;
    /// <summary>
    /// LogMessageB hands out the stored array itself rather than a copy, so writing to its elements
    /// changes the bytes LogMessage later reads.
    /// </summary>
    public byte[] LogMessageB { get { return _LogMessageB; } }
    internal byte[] _LogMessageB = null;
    /// <summary>
    /// LogMessage keeps no string of its own. Each read calls alviVia.BSx.V with LogMessageB and
    /// Charset, so the value is recomputed every time.
    /// </summary>
    public string LogMessage { get { return alviVia.BSx.V(LogMessageB, Charset); } }
  }
  public class As1receiverPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class As1receiverSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// Accept is the only settable property in this file and starts false, so a handler that leaves
    /// it alone leaves it false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class As1receiverSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class As1receiverSignerCertInfoEventArgs : EventArgs {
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
    /// CertEncoded, like LogMessage, is rebuilt from its byte field on each read.
    /// </summary>
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
  }
  public class As1receiverStartTransferEventArgs : EventArgs {
    internal string Charset = null;
  }
  public class As1receiverTransferEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// BytesTransferred is a long rather than an int, so counts past about 2.1 billion still fit.
    /// </summary>
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
  }
}
