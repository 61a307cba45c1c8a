/*
 * Declares one EventArgs subclass per Oftpclient event, each holding data only, with no methods of
 * its own. Every value lives in an internal underscore field with a public property over it.
 * Get-only properties give handlers a read-only view. The few with setters (Accept, Filename,
 * Overwrite, ErrorCode, ErrorDescription, FileHash, SendEndResponse, LocalFile) write straight
 * into the same internal field that other code in the assembly reads. Where a class carries raw
 * bytes, a string twin is computed from the bytes and the internal Charset through alviVia.Joz.Y
 * on each read and is never cached. Unset fields keep their initializer defaults of null, 0 or
 * false.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the Oftpclient component (Oftpclient.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class OftpclientAcceptFileEventArgs : EventArgs {
    /// <summary>
    /// Charset has no public accessor, so only code inside the assembly can set it, and handlers
    /// never see it.
    /// </summary>
    internal string Charset = null;
    /// <summary>
    /// The four virtual-file values are get-only, so a handler can inspect the file being offered
    /// but cannot change these values through the properties.
    /// </summary>
    public string VirtualFileName { get { return _VirtualFileName; } }
    internal string _VirtualFileName = null;
    public string VirtualFileDate { get { return _VirtualFileDate; } }
    internal string _VirtualFileDate = null;
    public string Destination { get { return _Destination; } }
    internal string _Destination = null;
    public string Originator { get { return _Originator; } }
    internal string _Originator = null;
    /// <summary>
    /// Accept starts false, so a handler that never assigns it leaves false in _Accept for whatever
    /// reads the field afterwards.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
    /// <summary>
    /// Filename, Overwrite, ErrorCode and ErrorDescription are all writable. If a handler leaves
    /// them alone, Filename and ErrorDescription stay null, Overwrite stays false and ErrorCode
    /// stays 0.
    /// </summary>
    public string Filename { get { return _Filename; } set { _Filename = value; } }
    internal string _Filename = null;
    public bool Overwrite { get { return _Overwrite; } set { _Overwrite = value; } }
    internal bool _Overwrite = false;
    public int ErrorCode { get { return _ErrorCode; } set { _ErrorCode = value; } }
    internal int _ErrorCode = 0;
    public string ErrorDescription { get { return _ErrorDescription; } set { _ErrorDescription = value; } }
    internal string _ErrorDescription = null;
  }
  /// <summary>
  /// Both values are get-only. CertificateExchangeType is a bare int with no range check in this
  /// class, so a handler reads whatever number was written to the field.
  /// </summary>
  public class OftpclientCertificateReceivedEventArgs : EventArgs {
    internal string Charset = null;
    public string CertificateFileName { get { return _CertificateFileName; } }
    internal string _CertificateFileName = null;
    public int CertificateExchangeType { get { return _CertificateExchangeType; } }
    internal int _CertificateExchangeType = 0;
  }
  /// <summary>
  /// FileHash is the only writable value here. If a handler leaves it alone, it keeps whatever was
  /// last written to _FileHash, which is null by default. Signature, Creator and the reason fields
  /// stay read-only.
  /// </summary>
  public class OftpclientEndResponseEventArgs : EventArgs {
    internal string Charset = null;
    public string VirtualFileName { get { return _VirtualFileName; } }
    internal string _VirtualFileName = null;
    public string VirtualFileDate { get { return _VirtualFileDate; } }
    internal string _VirtualFileDate = null;
    public string Destination { get { return _Destination; } }
    internal string _Destination = null;
    public string Originator { get { return _Originator; } }
    internal string _Originator = null;
    public string Creator { get { return _Creator; } }
    internal string _Creator = null;
    public int ReasonCode { get { return _ReasonCode; } }
    internal int _ReasonCode = 0;
    public string ReasonText { get { return _ReasonText; } }
    internal string _ReasonText = null;
    public string FileHash { get { return _FileHash; } set { _FileHash = value; } }
    internal string _FileHash = null;
    public string Signature { get { return _Signature; } }
    internal string _Signature = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  /// <summary>
  /// Repeats the file identity fields of StartTransfer and adds the outcome: reason code and text,
  /// size and hash. All of these are read-only; SendEndResponse is the only writable value.
  /// </summary>
  public class OftpclientEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile = null;
    public string VirtualFileName { get { return _VirtualFileName; } }
    internal string _VirtualFileName = null;
    public string VirtualFileDate { get { return _VirtualFileDate; } }
    internal string _VirtualFileDate = null;
    public string Destination { get { return _Destination; } }
    internal string _Destination = null;
    public string Originator { get { return _Originator; } }
    internal string _Originator = null;
    public int ReasonCode { get { return _ReasonCode; } }
    internal int _ReasonCode = 0;
    public string ReasonText { get { return _ReasonText; } }
    internal string _ReasonText = null;
    /// <summary>
    /// FileSize is a long, so a size above int.MaxValue (2,147,483,647 bytes) is held without
    /// overflow.
    /// </summary>
    public long FileSize { get { return _FileSize; } }
    internal long _FileSize = 0;
    public string FileHash { get { return _FileHash; } }
    internal string _FileHash = null;
    /// <summary>
    /// SendEndResponse starts false, so it becomes true only when a handler sets it.
    /// </summary>
    public bool SendEndResponse { get { return _SendEndResponse; } set { _SendEndResponse = value; } }
    internal bool _SendEndResponse = false;
  }
  public class OftpclientErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class OftpclientLogEventArgs : EventArgs {
    internal string Charset = null;
    public int LogLevel { get { return _LogLevel; } }
    internal int _LogLevel = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
    public string LogType { get { return _LogType; } }
    internal string _LogType = null;
  }
  /// <summary>
  /// Unlike the Pop and Smtp trail arguments, which hold a ready string, this one keeps the payload
  /// as bytes and derives Data from them. It also carries an int CommandId and a description
  /// string.
  /// </summary>
  public class OftpclientPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public byte[] DataB { get { return _DataB; } }
    internal byte[] _DataB = null;
    /// <summary>
    /// Data is not stored. Each read calls alviVia.Joz.Y with the current DataB and Charset, so the
    /// call repeats on every access and reflects any later change to either field.
    /// </summary>
    public string Data { get { return alviVia.Joz.Y(DataB, Charset); } }
    public int CommandId { get { return _CommandId; } }
    internal int _CommandId = 0;
    public string CommandDescription { get { return _CommandDescription; } }
    internal string _CommandDescription = null;
  }
  /// <summary>
  /// Accept is the single writable value. The certificate arrives both as raw bytes in CertEncodedB
  /// and as the CertEncoded string derived from them on each read.
  /// </summary>
  public class OftpclientSSLServerAuthenticationEventArgs : EventArgs {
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
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class OftpclientSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  /// <summary>
  /// LocalFile is the only writable property. A handler that assigns it replaces the path stored in
  /// _LocalFile; one that does not leaves the earlier value, which is null by default.
  /// </summary>
  public class OftpclientStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string LocalFile { get { return _LocalFile; } set { _LocalFile = value; } }
    internal string _LocalFile = null;
    public string VirtualFileName { get { return _VirtualFileName; } }
    internal string _VirtualFileName = null;
    public string VirtualFileDate { get { return _VirtualFileDate; } }
    internal string _VirtualFileDate = null;
    public string Destination { get { return _Destination; } }
    internal string _Destination = null;
    public string Originator { get { return _Originator; } }
    internal string _Originator = null;
  }
  /// <summary>
  /// Has the same file identity fields as StartTransfer, but LocalFile is read-only here. Each
  /// instance adds BytesTransferred and raw bytes in TextB.
  /// </summary>
  public class OftpclientTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string LocalFile { get { return _LocalFile; } }
    internal string _LocalFile = null;
    public string VirtualFileName { get { return _VirtualFileName; } }
    internal string _VirtualFileName = null;
    public string VirtualFileDate { get { return _VirtualFileDate; } }
    internal string _VirtualFileDate = null;
    public string Destination { get { return _Destination; } }
    internal string _Destination = null;
    public string Originator { get { return _Originator; } }
    internal string _Originator = null;
    /// <summary>
    /// BytesTransferred is a long, like FileSize in the end-transfer class, so counts past
    /// int.MaxValue fit.
    /// </summary>
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Text is derived on each read by passing TextB and Charset to alviVia.Joz.Y, and nothing is
    /// kept between reads.
    /// </summary>
    public string Text { get { return alviVia.Joz.Y(TextB, Charset); } }
  }
}
