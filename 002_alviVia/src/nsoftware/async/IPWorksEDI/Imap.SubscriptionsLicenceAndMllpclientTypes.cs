/*
 * Adds three cancellable mailbox operations to the Imap component, defines a license provider for
 * it, and declares the Mllpclient exception and event-argument types. Each Imap operation checks
 * `RTKCheck` and waits on its own guard unless the component is disposed. It then gives the
 * cancellation token to `obj` and awaits one `obj` call. Finally it resets the token to `None` and
 * releases the guard, wrapping `alviVia.Jqo` failures in `IPWorksEDIImapException`. Each
 * event-args class stores its data in internal fields, exposes it through read-only properties,
 * and keeps a `Charset` used to turn byte arrays into strings.
 */
using System;
using System.ComponentModel;
using System.Text;
using nsoftware.async.IPWorksEDI;
namespace nsoftware.async.IPWorksEDI{
    #region Imap
    /// <summary>
    /// The Imap component is used to access a message store via the IMAP4rev1 protocol.
    /// </summary>
    public partial class Imap : System.ComponentModel.Component, alviVia.oC, alviVia.ae {
    /// <summary>
    /// Each of the three operations waits on its own guard, so a subscribe call never waits behind
    /// an unsubscribe or unset-flags call. `guardAcquired` records whether the wait finished, so
    /// that `finally` releases only a guard this call actually took.
    /// </summary>
    async System.Threading.Tasks.Task SubscribeMailboxAsync(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool guardAcquired = false;

      try {
        // The guard is waited on only while the component is not disposed. The release in finally
        // runs only if the wait completed, so the two stay paired.
        if (!disposed) {
          await SubscribeMailboxGuard.WaitAsync(cancellationToken);
          guardAcquired = true;
        }

        // The token is set on `obj` just before the awaited call so that call can see
        // cancellation. The `finally` block puts back `CancellationToken.None` so the next
        // operation does not inherit this caller's token.
        obj.n(cancellationToken);
    	await obj.Yp();
      }
      catch (alviVia.Jqo e) {
        // Only `alviVia.Jqo` failures are translated here: `CheckCancelException` sees each one
        // before it is wrapped in `IPWorksEDIImapException`. Any other exception type, including
        // one thrown by `WaitAsync`, passes through unchanged.
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        // If the component was disposed while the call ran, the guard is left unreleased even when
        // `guardAcquired` is true.
        if(guardAcquired && !disposed)
          SubscribeMailboxGuard.Release();
      }
    }


    /// <summary>
    /// Same guard, token and exception sequence as `SubscribeMailboxAsync`, with
    /// `UnsubscribeMailboxGuard` and `obj.YR()` in their places.
    /// </summary>
    async System.Threading.Tasks.Task UnsubscribeMailboxAsync(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();

      bool guardAcquired = false;
      try {
        if (!disposed) {
          await UnsubscribeMailboxGuard.WaitAsync(cancellationToken);
          guardAcquired = true;
        }

        obj.n(cancellationToken);
    	await obj.YR();
      }
      catch (alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if(guardAcquired && !disposed)
          UnsubscribeMailboxGuard.Release();
      }
    }


    /// <summary>
    /// Same guard, token and exception sequence as `SubscribeMailboxAsync`, with
    /// `UnsetMessageFlagsGuard` and `obj.Yt()` in their places.
    /// </summary>
    async System.Threading.Tasks.Task UnsetMessageFlagsAsync(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();

      bool guardAcquired = false;
      try {
        if (!disposed) {
          await UnsetMessageFlagsGuard.WaitAsync(cancellationToken);
          guardAcquired = true;
        }

        obj.n(cancellationToken);
    	await obj.Yt();
      }
      catch (alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIImapException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if(guardAcquired && !disposed)
          UnsetMessageFlagsGuard.Release();
      }
    }


    /// <summary>
    /// Subscribe the selected mailbox.
    /// </summary>
    public async System.Threading.Tasks.Task SubscribeMailboxAsync() { await SubscribeMailboxAsync(System.Threading.CancellationToken.None); }
    /// <summary>
    /// Unsubscribe the selected mailbox.
    /// </summary>
    public async System.Threading.Tasks.Task UnsubscribeMailboxAsync() { await UnsubscribeMailboxAsync(System.Threading.CancellationToken.None); }
    /// <summary>
    /// Unsets the message flags.
    /// </summary>
    public async System.Threading.Tasks.Task UnsetMessageFlagsAsync() { await UnsetMessageFlagsAsync(System.Threading.CancellationToken.None); }
    }
    #endregion
}
namespace nsoftware.@async.IPWorksEDI {
    #region ImapExtraValues
    /// <summary>
    /// At runtime it prefers a license key already saved in the `LicenseContext` and copies that
    /// key onto the `Imap` instance. Otherwise it looks the key up through `alviVia.M.G` and saves
    /// it into the context, where a later runtime call can read it back.
    /// </summary>
    sealed class ImapExtraValues : LicenseProvider {
      public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
		alviVia.w lic = null;

        // A null context returns no license at once, before either lookup runs.
        if (context == null) return null;

        if (context.UsageMode == LicenseUsageMode.Runtime) {

            //Attempt to retrieve the key from the context
            string key = null;
            try {
                // A `SecurityException` is swallowed, so a missing permission is handled the same
                // way as having no saved key.
                key = context.GetSavedLicenseKey(type, null);
            }
            catch (System.Security.SecurityException) { }

            if (key != null) {
                // The key is encoded with `Encoding.Default` and a trailing NUL is appended; for
                // example, key "AB" becomes three bytes: 'A', 'B', 0.
                lic = new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));

                // The cast throws `InvalidCastException` if `instance` is not an `Imap`. A null
                // `instance` makes the next line throw `NullReferenceException`.
                Imap x = (Imap)instance;
                x.RuntimeLicense = key;
            }

            if (lic != null) return lic;
        }

        //If we don't get it, look the key up and save it in the context
        if (lic == null) {
            string key = null;
            int warning = 0;
            try {
                // Any exception from the lookup is swallowed, which leaves `key` null so nothing
                // gets saved.
                key = alviVia.M.G(31, type, ref warning);
            }
            catch (Exception) { }

            // Saving the key lets a later runtime call find it through `GetSavedLicenseKey`.
            if (key != null) context.SetSavedLicenseKey(type, key);
        }

		// Whether or not the lookup found a key, this path returns a license built from null
		// rather than from the key.
		return new alviVia.w(null);
      }
	}
    #endregion

    #region IPWorksEDIImapException
    [System.Serializable]
    public class IPWorksEDIMllpclientException : IPWorksEDIException {
      public IPWorksEDIMllpclientException() : base() { }
      public IPWorksEDIMllpclientException(string msg) : base(msg) { }
      public IPWorksEDIMllpclientException(string msg, Exception e) : base(msg, e) { }
      protected IPWorksEDIMllpclientException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
      /// <summary>
      /// Only delegates to the base class, since this type adds no fields of its own to serialize.
      /// </summary>
      [System.Security.SecurityCritical]
      override public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
        base.GetObjectData(info, context);
      }
      internal IPWorksEDIMllpclientException(alviVia.Jqo e) : base(e) { }
    }
    #endregion

    #region ImapSSLServerAuthenticationEventArgs
    /// <summary>
    /// Carries the server certificate's details to a handler. `Accept` is the only settable
    /// property, so the handler's decision is what it writes there; it starts as false unless set.
    /// </summary>
    public class MllpclientSSLServerAuthenticationEventArgs : EventArgs {
      #region Properties
      /// <summary>
      /// `CertEncoded` uses this charset to decode `CertEncodedB`.
      /// </summary>
      internal string Charset = null;
      public byte[] CertEncodedB {
        get { return _CertEncodedB; }
        }
      internal byte[] _CertEncodedB = null;
      public string CertEncoded {
        // Decoded again from the byte array on every read, so no string copy is cached.
        get { return alviVia.Joz.Y(CertEncodedB, Charset); }
        }
      public string CertSubject {
        get { return _CertSubject; }
        }
      internal string _CertSubject = null;
      public string CertIssuer {
        get { return _CertIssuer; }
        }
      internal string _CertIssuer = null;
      public string Status {
        get { return _Status; }
        }
      internal string _Status = null;
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
        }
      internal bool _Accept = false;
      #endregion
    }
    #endregion

    #region ImapSSLStatusEventArgs
    public class MllpclientSSLStatusEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public string Message {
        get { return _Message; }
        }
      internal string _Message = null;
      #endregion
    }
    #endregion

    #region ImapConnectedEventArgs
    /// <summary>
    /// Holds the status code and description reported when a connection is made; both are read-only
    /// to handlers.
    /// </summary>
    public class MllpclientConnectedEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public int StatusCode {
        get { return _StatusCode; }
        }
      internal int _StatusCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
      #endregion
    }
    #endregion

    #region ImapConnectionStatusEventArgs
    /// <summary>
    /// `ConnectionEvent` names the kind of connection change, and it comes with a status code and
    /// description.
    /// </summary>
    public class MllpclientConnectionStatusEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public string ConnectionEvent {
        get { return _ConnectionEvent; }
        }
      internal string _ConnectionEvent = null;
      public int StatusCode {
        get { return _StatusCode; }
        }
      internal int _StatusCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
      #endregion
    }
    #endregion

    #region ImapDisconnectedEventArgs
    public class MllpclientDisconnectedEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public int StatusCode {
        get { return _StatusCode; }
        }
      internal int _StatusCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
      #endregion
    }
    #endregion

    #region ImapEndTransferEventArgs
    /// <summary>
    /// Carries no public data, only the internal `Charset`, so the event itself is the signal.
    /// </summary>
    public class MllpclientEndTransferEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      #endregion
    }
    #endregion

    #region ImapErrorEventArgs
    /// <summary>
    /// `ErrorCode` and `Description` are set internally, and a handler can only read them.
    /// </summary>
    public class MllpclientErrorEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public int ErrorCode {
        get { return _ErrorCode; }
        }
      internal int _ErrorCode = 0;
      public string Description {
        get { return _Description; }
        }
      internal string _Description = null;
      #endregion
    }
    #endregion

    #region ImapLogEventArgs
    /// <summary>
    /// Holds a numeric `LogLevel`, the message text and a `LogType` string.
    /// </summary>
    public class MllpclientLogEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      public int LogLevel {
        get { return _LogLevel; }
        }
      internal int _LogLevel = 0;
      public string Message {
        get { return _Message; }
        }
      internal string _Message = null;
      public string LogType {
        get { return _LogType; }
        }
      internal string _LogType = null;
      #endregion
    }
    #endregion

    #region ImapStartTransferEventArgs
    /// <summary>
    /// Like the end-transfer args, it carries only the internal `Charset`.
    /// </summary>
    public class MllpclientStartTransferEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      #endregion
    }
    #endregion

    #region ImapTransferEventArgs
    public class MllpclientTransferEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      /// <summary>
      /// A long, so counts above `int.MaxValue` still fit.
      /// </summary>
      public long BytesTransferred {
        get { return _BytesTransferred; }
        }
      internal long _BytesTransferred = 0;
      public byte[] DataB {
        get { return _DataB; }
        }
      internal byte[] _DataB = null;
      /// <summary>
      /// Decodes `DataB` with `Charset` on every read, the same way `CertEncoded` does.
      /// </summary>
      public string Data {
        get { return alviVia.Joz.Y(DataB, Charset); }
        }
      #endregion
    }
    #endregion

    #region ImapAckInEventArgs
    public class MllpclientAckInEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      /// <summary>
      /// Read-only, reporting whether an incoming acknowledgement was accepted.
      /// </summary>
      public bool Accepted {
        get { return _Accepted; }
        }
      internal bool _Accepted = false;
      #endregion
    }
    #endregion

    #region ImapAckOutEventArgs
    public class MllpclientAckOutEventArgs : EventArgs {
      #region Properties
      internal string Charset = null;
      /// <summary>
      /// Unlike `AckIn`'s `Accepted`, this flag is writable so a handler can set it for an outgoing
      /// acknowledgement; it defaults to false.
      /// </summary>
      public bool Accept {
        get { return _Accept; }
        set { _Accept = value; }
        }
      internal bool _Accept = false;
      #endregion
    }
    #endregion
}
