/*
 * Carry each Imap event's values from the component to its handlers. Every class pairs internal
 * fields, which code in the same assembly fills, with public getters, so handlers can read the
 * values but not change them. Only two members also have setters, IdleInfo's Cancel and
 * SSLServerAuthentication's Accept, and both start false. Every class has an internal Charset
 * field, and in this file only the certificate class reads it, to turn raw certificate bytes into
 * text on each read. Fields the component leaves unfilled keep their defaults: null for strings
 * and 0 for numbers.
 */
using System;

namespace nsoftware.async.IPWorksEDI {
  // Event arguments of the Imap component (Imap.EventsAndProperties.cs, Imap.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class ImapConnectionStatusEventArgs : EventArgs {
    /// <summary>
    /// No getter of this class reads Charset; it stays null unless the component sets it.
    /// </summary>
    internal string Charset = null;
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    /// <summary>
    /// Defaults to 0, so a status the component never filled reads the same as a filled 0.
    /// </summary>
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class ImapEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    /// <summary>
    /// Direction is a bare int with no named values here; the same field, with the same default of
    /// 0, recurs in the PITrail, StartTransfer and Transfer arguments.
    /// </summary>
    internal int _Direction = 0;
  }
  public class ImapErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class ImapHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class ImapIdleInfoEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
    public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }
    /// <summary>
    /// Starts false, so a handler that never sets Cancel hands false back.
    /// </summary>
    internal bool _Cancel = false;
  }
  public class ImapMailboxACLEventArgs : EventArgs {
    internal string Charset = null;
    public string Mailbox { get { return _Mailbox; } }
    internal string _Mailbox = null;
    public string User { get { return _User; } }
    internal string _User = null;
    public string Rights { get { return _Rights; } }
    internal string _Rights = null;
  }
  public class ImapMailboxListEventArgs : EventArgs {
    internal string Charset = null;
    public string Mailbox { get { return _Mailbox; } }
    internal string _Mailbox = null;
    public string Separator { get { return _Separator; } }
    internal string _Separator = null;
    public string Flags { get { return _Flags; } }
    internal string _Flags = null;
  }
  public class ImapMessageInfoEventArgs : EventArgs {
    internal string Charset = null;
    public string MessageId { get { return _MessageId; } }
    internal string _MessageId = null;
    public string Subject { get { return _Subject; } }
    internal string _Subject = null;
    public string MessageDate { get { return _MessageDate; } }
    internal string _MessageDate = null;
    public string From { get { return _From; } }
    internal string _From = null;
    public string Flags { get { return _Flags; } }
    internal string _Flags = null;
    public long Size { get { return _Size; } }
    /// <summary>
    /// A long, so sizes past the int range, such as 3,000,000,000 bytes, fit without overflow; it
    /// reads 0 until filled.
    /// </summary>
    internal long _Size = 0;
  }
  public class ImapMessagePartEventArgs : EventArgs {
    internal string Charset = null;
    public string PartId { get { return _PartId; } }
    internal string _PartId = null;
    public long Size { get { return _Size; } }
    internal long _Size = 0;
    public string ContentType { get { return _ContentType; } }
    internal string _ContentType = null;
    public string Filename { get { return _Filename; } }
    internal string _Filename = null;
    public string ContentEncoding { get { return _ContentEncoding; } }
    internal string _ContentEncoding = null;
    public string Parameters { get { return _Parameters; } }
    internal string _Parameters = null;
    public string MultipartMode { get { return _MultipartMode; } }
    internal string _MultipartMode = null;
    public string ContentId { get { return _ContentId; } }
    internal string _ContentId = null;
    public string ContentDisposition { get { return _ContentDisposition; } }
    internal string _ContentDisposition = null;
  }
  public class ImapPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class ImapSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Returns the stored array itself, not a copy, so a handler that writes into it changes what
    /// later reads see, CertEncoded among them.
    /// </summary>
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Computed on every read from CertEncodedB and Charset through alviVia.Joz.Y; nothing is
    /// cached, so each read repeats the conversion and follows any change to those fields.
    /// </summary>
    public string CertEncoded { get { return alviVia.Joz.Y(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    /// <summary>
    /// Starts false, so unless a handler sets Accept to true the component reads false back.
    /// </summary>
    internal bool _Accept = false;
  }
  public class ImapSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class ImapStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class ImapTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public long BytesTransferred { get { return _BytesTransferred; } }
    /// <summary>
    /// A long counter, unlike PercentDone, which is an int; both read 0 until the component fills
    /// them.
    /// </summary>
    internal long _BytesTransferred = 0;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    public string Text { get { return _Text; } }
    internal string _Text = null;
  }
}
