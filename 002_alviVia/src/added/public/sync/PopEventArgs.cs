/*
 * Event argument classes for the Pop component, each built from internal fields the component
 * fills and public properties over them. The only setter is Accept on SSLServerAuthentication, and
 * every other member is get-only for handlers. The byte payloads CertEncodedB and TextB also have
 * string views, computed on each read from the bytes and the Charset field.
 */
using System;

namespace nsoftware.IPWorksEDI {
  // Event arguments of the Pop component (Pop.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class PopConnectionStatusEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// ConnectionEvent is a string and StatusCode an int, and this class checks neither against a
    /// fixed set of values.
    /// </summary>
    public string ConnectionEvent { get { return _ConnectionEvent; } }
    internal string _ConnectionEvent = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class PopEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class PopErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class PopHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class PopMessageListEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// MessageNumber and MessageSize are ints, while MessageUID is kept as a string.
    /// </summary>
    public int MessageNumber { get { return _MessageNumber; } }
    internal int _MessageNumber = 0;
    public string MessageUID { get { return _MessageUID; } }
    internal string _MessageUID = null;
    public int MessageSize { get { return _MessageSize; } }
    internal int _MessageSize = 0;
  }
  public class PopPITrailEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class PopSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Built on each read from CertEncodedB and Charset, with no cached result.
    /// </summary>
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// Initialized to false, and it is the only member among these Pop classes that a handler can
    /// set.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class PopSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class PopStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class PopTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
    /// <summary>
    /// PercentDone is an int supplied by the component next to the long BytesTransferred, and
    /// nothing here keeps it within a range.
    /// </summary>
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    /// <summary>
    /// The getter hands out the stored array itself, so changes to its contents are seen by
    /// anything else holding it.
    /// </summary>
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Derived anew from TextB and Charset on every read instead of being stored.
    /// </summary>
    public string Text { get { return alviVia.BSx.V(TextB, Charset); } }
    public bool EOL { get { return _EOL; } }
    internal bool _EOL = false;
  }
}
