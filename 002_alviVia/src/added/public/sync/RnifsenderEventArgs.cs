/*
 * Carries the values of each Rnifsender event as read-only properties over internal fields. Accept
 * on the Redirect and SSLServerAuthentication arguments is the only member a handler can write.
 * Every class also has an internal Charset with no public getter, and only the two string views of
 * byte data, CertEncoded and Text, use it. Fields left unset keep their defaults: null for strings
 * and arrays, 0 for numbers and false for flags.
 */
using System;

namespace nsoftware.IPWorksEDI {
  // Event arguments of the Rnifsender component (Rnifsender.cs): the component fills the fields
  // before it raises the event and reads back the ones a handler may set.
  public class RnifsenderConnectedEventArgs : EventArgs {
    /// <summary>
    /// Internal with no getter. Nothing in this class reads it; only classes that hold byte arrays
    /// pass it on.
    /// </summary>
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class RnifsenderDisconnectedEventArgs : EventArgs {
    internal string Charset = null;
    public int StatusCode { get { return _StatusCode; } }
    internal int _StatusCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class RnifsenderEndTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class RnifsenderErrorEventArgs : EventArgs {
    internal string Charset = null;
    public int ErrorCode { get { return _ErrorCode; } }
    internal int _ErrorCode = 0;
    public string Description { get { return _Description; } }
    internal string _Description = null;
  }
  public class RnifsenderHeaderEventArgs : EventArgs {
    internal string Charset = null;
    public string Field { get { return _Field; } }
    internal string _Field = null;
    public string Value { get { return _Value; } }
    internal string _Value = null;
  }
  public class RnifsenderRedirectEventArgs : EventArgs {
    internal string Charset = null;
    public string Location { get { return _Location; } }
    internal string _Location = null;
    /// <summary>
    /// Starts false, so a handler that never assigns it leaves false in place. Setting it true is
    /// the only way to change what is read back.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class RnifsenderSSLServerAuthenticationEventArgs : EventArgs {
    internal string Charset = null;
    /// <summary>
    /// Returns the stored array itself, not a copy, so a change a handler makes to its elements is
    /// visible to anything else holding that array.
    /// </summary>
    public byte[] CertEncodedB { get { return _CertEncodedB; } }
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// Not cached: each read hands the current CertEncodedB and Charset to alviVia.BSx.V and
    /// returns its result, so the string depends on both fields at the moment of reading.
    /// </summary>
    public string CertEncoded { get { return alviVia.BSx.V(CertEncodedB, Charset); } }
    public string CertSubject { get { return _CertSubject; } }
    internal string _CertSubject = null;
    public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertIssuer = null;
    public string Status { get { return _Status; } }
    internal string _Status = null;
    /// <summary>
    /// Same default as the Redirect Accept: it stays false unless the handler assigns true.
    /// </summary>
    public bool Accept { get { return _Accept; } set { _Accept = value; } }
    internal bool _Accept = false;
  }
  public class RnifsenderSSLStatusEventArgs : EventArgs {
    internal string Charset = null;
    public string Message { get { return _Message; } }
    internal string _Message = null;
  }
  public class RnifsenderSetCookieEventArgs : EventArgs {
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
  public class RnifsenderStartTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
  }
  public class RnifsenderTransferEventArgs : EventArgs {
    internal string Charset = null;
    public int Direction { get { return _Direction; } }
    internal int _Direction = 0;
    /// <summary>
    /// Held as a long, so totals past int.MaxValue (2,147,483,647) still fit, while PercentDone
    /// stays an int.
    /// </summary>
    public long BytesTransferred { get { return _BytesTransferred; } }
    internal long _BytesTransferred = 0;
    public int PercentDone { get { return _PercentDone; } }
    internal int _PercentDone = 0;
    /// <summary>
    /// Like CertEncodedB, this hands out the stored array reference rather than a copy.
    /// </summary>
    public byte[] TextB { get { return _TextB; } }
    internal byte[] _TextB = null;
    /// <summary>
    /// Derived the same way as CertEncoded: TextB and Charset go to alviVia.BSx.V on every read,
    /// and no string of its own is stored.
    /// </summary>
    public string Text { get { return alviVia.BSx.V(TextB, Charset); } }
  }
}
