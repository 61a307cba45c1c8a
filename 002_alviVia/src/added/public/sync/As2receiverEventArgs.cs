/*
 * Defines the As2receiver event arguments as EventArgs subclasses whose public properties read
 * internal fields set by same-assembly code. Two values flow back from the handler: Duplicate on
 * EDIDataInfo and Accept on SSLServerAuthentication, both false until a handler sets them.
 * Byte-valued data, such as log messages and encoded certificates, also has a string property
 * computed from the bytes and Charset each time it is read.
 */
using System;

namespace nsoftware.IPWorksEDI {
  // Event arguments of the As2receiver component (As2receiver.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class As2receiverCEMRequestEventArgs : EventArgs {
    /// <summary>
    /// CEM request and CEM response args have the same shape: a RequestId and an As2From string,
    /// both read-only and null if unfilled.
    /// </summary>
    internal string Charset = null;
    public string RequestId { get { return _RequestId; } }
    internal string _RequestId = null;
    public string As2From { get { return _As2From; } }
    internal string _As2From = null;
  }
  public class As2receiverCEMResponseEventArgs : EventArgs {
    internal string Charset = null;
    public string RequestId { get { return _RequestId; } }
    internal string _RequestId = null;
    public string As2From { get { return _As2From; } }
    internal string _As2From = null;
  }
  public class As2receiverEDIDataInfoEventArgs : EventArgs {
    internal string Charset = null;
    public string Name { get { return _Name; } }
    internal string _Name = null;
    public string DataType { get { return _DataType; } }
    internal string _DataType = null;
    /// <summary>
    /// Duplicate is writable and starts false, so if the handler does not set it, it stays false.
    /// </summary>
    public bool Duplicate { get { return _Duplicate; } set { _Duplicate = value; } }
    internal bool _Duplicate = false;
  }
  public class As2receiverErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class As2receiverLogEventArgs : EventArgs {
    internal string Charset = null;
    public string LogType { get { return _LogType; } }
    internal string _LogType = null;
    public byte[] LogMessageB { get { return _LogMessageB; } }
    internal byte[] _LogMessageB = null;
    public string LogMessage { get { return alviVia.BSx.V(LogMessageB, Charset); } }
  }
  /// <summary>
  /// Recipient info holds the issuer, serial number, subject key identifier and encryption
  /// algorithm as strings only, with no encoded certificate bytes, unlike the signer info below.
  /// </summary>
  public class As2receiverRecipientInfoEventArgs : EventArgs {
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
  public class As2receiverSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// CertEncodedB returns the same array object each time, so a handler that changes its bytes
    /// also changes what CertEncoded reads next.
    /// </summary>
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
    /// Accept starts false, so a handler that does not set it leaves the value false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class As2receiverSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class As2receiverSignerCertInfoEventArgs : EventArgs {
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
    /// CertEncoded has no backing field; it is derived from CertEncodedB and Charset through
    /// alviVia.BSx.V on every read.
    /// </summary>
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
  }
}
