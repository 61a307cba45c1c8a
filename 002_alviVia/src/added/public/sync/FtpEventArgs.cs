/*
 * Carries the data of the Ftp component's events to handlers, one EventArgs class per event. Each
 * public property is a getter over an internal field of the same name with a leading underscore,
 * which the component writes before raising the event. A field the component leaves unset reads as
 * null, 0 or false. FtpSSLServerAuthenticationEventArgs.Accept is the only property with a setter,
 * so it is the one value a handler can pass back.
 */
using System;

namespace nsoftware.IPWorksEDI {
  // Event arguments of the Ftp component (Ftp.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class FtpConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class FtpDirListEventArgs : EventArgs {
    internal string Charset = null;
    public string DirEntry { get { return _DirEntry; } }
    internal string _DirEntry = null;
    public string FileName { get { return _FileName; } }
    internal string _FileName = null;
    public bool IsDir { get { return _IsDir; } }
    internal bool _IsDir = false;
    public long FileSize { get { return _FileSize; } }
    internal long _FileSize = 0;
    public string FileTime { get { return _FileTime; } }
    internal string _FileTime = null;
  }
  public class FtpEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class FtpErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class FtpPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class FtpSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Computed on every read, not stored: the CertEncodedB bytes and the Charset field go through
    /// alviVia.BSx.V, so the string depends on Charset being set along with the bytes.
    /// </summary>
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// Starts false, and the component reads back whatever this holds after the handler, so a
    /// handler that doesn't set it leaves it false.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class FtpSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
}
