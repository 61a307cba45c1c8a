/*
 * Declares the Smtp event argument classes as data-only EventArgs subclasses, with internal
 * underscore fields behind public properties. All properties are get-only except Accept in
 * SmtpSSLServerAuthenticationEventArgs. The two string forms of byte data, CertEncoded and Text,
 * are recomputed through alviVia.Joz.Y from their byte array and Charset on every read.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the Smtp component (Smtp.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class SmtpConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class SmtpEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class SmtpErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  /// <summary>
  /// Carries a single read-only Address string, which is null when nothing was written to _Address.
  /// </summary>
  public class SmtpExpandEventArgs : EventArgs {
    internal string Charset = null;
    public string Address { get { return _Address; } }
    internal string _Address = null;
  }
  public class SmtpPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class SmtpSSLServerAuthenticationEventArgs : EventArgs {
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
    /// Accept defaults to false and is the only writable property in this file, so a handler that
    /// skips it leaves false in _Accept.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class SmtpSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class SmtpStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  /// <summary>
  /// Matches PopTransferEventArgs except that it has no EOL flag. BytesTransferred is a long and
  /// PercentDone is an unclamped int.
  /// </summary>
  public class SmtpTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Text is rebuilt on each read from TextB and Charset, so no cached string links one read to
    /// the next.
    /// </summary>
    public string Text { get { return alviVia.Joz.Y(TextB, Charset); } }
  }
}
