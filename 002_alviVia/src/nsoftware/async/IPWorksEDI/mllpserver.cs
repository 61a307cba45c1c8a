/*
 * Wraps an asynchronous MLLP server engine (the obj field) as a component. Properties forward
 * reads and writes to that engine and turn engine exceptions (alviVia.Jqo) into
 * IPWorksEDIMllpserverException. Public Fire methods build an event-args object, run the
 * subscribed handler either directly or through the InvokeThrough synchronization context, and
 * route handler exceptions to OnError and back into the engine. Apart from the early Config keys,
 * each async method first runs the one-time license check and then takes its own semaphore. It
 * hands its cancellation token to the engine for the call and resets it to None afterwards. The
 * constructor sets engine defaults and then chooses a licensing path; Dispose frees the license,
 * the engine and, once, the semaphores.
 */
namespace nsoftware.@async.IPWorksEDI {
  using System;
  using System.ComponentModel;
  using nsoftware.IPWorksEDI;

  ///<summary>
  ///  The MLLPServer component services HL7 connections from clients using the Minimal Lower Layer Protocol (MLLP).
  ///</summary>
  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(MllpserverExtraValues))]
  public class Mllpserver : System.ComponentModel.Component, alviVia.Jgg, alviVia.aM {
    /// <summary>
    /// Engine that does the protocol work. It is built in the constructor with this instance and
    /// syncObj, and every property and method below delegates to it.
    /// </summary>
    private alviVia.AsyncMllpServerEngine obj;
    /// <summary>
    /// Lock object created before the engine and handed to it. InvokeEvent holds it while waiting
    /// for a marshalled handler, and the same object is passed to alviVia.Jq.I inside that wait
    /// loop.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Runtime license string. Null means none is known; the RuntimeLicense getter fills it lazily,
    /// and the setter clears it when given "-".
    /// </summary>
    private string rtk;
    /// <summary>
    /// License returned by LicenseManager.Validate on the constructor's last branch; the other
    /// branches leave it null. MyDispose disposes it and then sets it to null.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// Static value returned by GetHttpContext when it is non-null.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Returns httpCtx if set, otherwise the result of GetHttpContextBase. Any exception yields
    /// null. The constructor takes its context-swapping license branch only when this result is
    /// non-null.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); }
      catch { return null; }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks e and then each InnerException in turn. The first TaskCanceledException found is
    /// rethrown as is, so a cancelled engine call reaches the caller as cancellation instead of
    /// being wrapped in IPWorksEDIMllpserverException. If no link in the chain matches, it returns
    /// and the caller wraps e as usual.
    /// </summary>
    private void CheckCancelException(Exception e) {
      for (; e != null; e = e.InnerException) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
      }
    }

    ///<summary>Creates an instance of the Mllpserver class.</summary>
    public Mllpserver() : this((System.ComponentModel.IContainer) null, (string) null) { }

    ///<summary>Creates an instance of the Mllpserver class with a RuntimeLicense.</summary>
    public Mllpserver(string rtk) : this((System.ComponentModel.IContainer) null, rtk) { }

    ///<summary>Creates an instance of the Mllpserver class.</summary>
    public Mllpserver(IContainer container) : this(container, (string) null) { }

    /// <summary>
    /// Set true by the first Dispose. Async methods check it so they return early after disposal
    /// and never call Release on a SemaphoreSlim that has already been disposed, which would throw
    /// ObjectDisposedException.
    /// </summary>
    bool disposed = false;
    /// <summary>
    /// Latches true once the license check has passed, so RTKCheck does its work at most once per
    /// instance.
    /// </summary>
    bool rtk_pass = false;
    /// <summary>
    /// Each guard starts with one slot and allows at most one, so concurrent calls to the same
    /// method run one at a time. Different methods use different guards and do not wait on each
    /// other here.
    /// </summary>
    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim ShutdownGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StartListeningGuard = new System.Threading.SemaphoreSlim(1,1);
    private System.Threading.SemaphoreSlim StopListeningGuard = new System.Threading.SemaphoreSlim(1,1);

    ///<summary>Creates an instance of the Mllpserver class with a RuntimeLicense.</summary>
    public Mllpserver(IContainer container, string rtk)
    {
      // The instance is added to the container before the engine exists, so the container holds it
      // even if engine setup fails below.
      if(container != null) container.Add(this);
      // Engine setup. The values passed to a, be, bI and bW are the same calls the DefaultTimeout,
      // KeepAlive, LocalPort and SSLAuthenticateClients setters make, so they put those properties
      // at 0, false, 0 and false, matching their DefaultValue attributes.
      try {
        syncObj = new object();
        obj = new alviVia.AsyncMllpServerEngine(this, syncObj);
        obj.E("IPWorksEDI");
        ((alviVia.JY)obj).C("8797");
        // Starts DefaultTimeout at 0 through the same engine call its setter uses.
        obj.a(0);
        obj.be(false);
        obj.bI(0);
        // Any alviVia.Jqo thrown during setup is swallowed below and construction continues with
        // whatever obj holds.
        obj.bW(false);
      }
      catch(alviVia.Jqo) {
      }
      // License branches are tried in order. If JY.F() is true, checks are skipped. Otherwise a
      // supplied rtk is stored and checked at once by RTKCheck. Failing that, the context-swapping
      // branch runs. In the last case LicenseManager.Validate is called, and it throws
      // LicenseException when no valid license is found.
      if(alviVia.JY.F()) {
        rtk_pass = true;
      }
      else if(rtk != null) {
        // Stores the supplied key before RTKCheck, because RTKCheck reads this.rtk.
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes this swap of CurrentContext with other
        // code that locks the same object. LockContext stops others from changing the context
        // while Validate runs. The finally block unlocks and restores the previous context even
        // when Validate throws; that exception is swallowed and the License it would return is not
        // kept, so lob stays null on this path.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext currentCtx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
            // LockContext and UnlockContext must receive the same key object, which is why the
            // static licenseManagerLock is used for both.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Mllpserver), this);
          } catch (Exception) {
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = currentCtx;
          }
        }
      }
      else {
        // The returned License is kept in lob so MyDispose can dispose it.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Mllpserver), this);
      }
    }
    /// <summary>
    /// Static key shared by every instance for LicenseManager.LockContext and UnlockContext.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    #region Properties

    ///<summary>Information about the component. Click to visit the product web page.</summary>
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorksEDI.AboutMllpserverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About { get { return "IPWorks EDI 2022 [Build 8797]"; } set { } }

    ///<summary>Runtime license key (derived automatically from the development license).</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    [Category("MLLPServer")]
    [Description("Runtime license key (derived automatically from the development license).")]
    public string RuntimeLicense {
      // Returns the stored key when it is non-empty. Otherwise it asks alviVia.M.G for one and
      // caches the answer in rtk, so later reads skip that call. Exceptions from M.G are
      // swallowed, and a null result is returned as "".
      get { 
        if(rtk != null && rtk.Length > 0)
          return rtk;
        try {
          int ct = 0;
          rtk = alviVia.M.G(82, typeof(Mllpserver), ref ct);
        }
        catch(Exception) {
        }
        return rtk != null ? rtk : "";
      }
      // Null or empty values leave rtk unchanged. "-" clears it: it is first stored by the length
      // check and then replaced with null, so the next get falls back to M.G.
      set {
        if(value != null && value.Length > 0)
          rtk = value;
        if(value == "-")
          rtk = null;
      }
    }

    /// <summary>
    /// Runs alviVia.M.k with the current rtk only until it succeeds once. If M.k throws, rtk_pass
    /// stays false and the exception propagates: out of the constructor, or into the returned task
    /// when called from an async method.
    /// </summary>
    private void RTKCheck() {
      if(!rtk_pass) {
        alviVia.M.k(82, typeof(Mllpserver), this.rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// Runs on every Dispose call, before the disposed check. lob is nulled so it is disposed once,
    /// but obj is not nulled, so a repeated Dispose calls the engine's Dispose again.
    /// </summary>
    private void MyDispose() {
      if(lob != null) {
        lob.Dispose();
        lob = null;
      }
      if(obj != null) obj.Dispose();
    }

    ///<include file='Package/Mllpserver.xml' path='doc/cleanup' />
    protected override void Dispose(bool disposing) {
	// The engine is released first. The guards are disposed only on the first call. If MyDispose
	// throws, guard disposal is skipped, but base.Dispose still runs in the finally block.
	try {
	  MyDispose();
          if(!disposed)
	  {
	    disposed = true;
          ConfigGuard.Dispose();
          DisconnectGuard.Dispose();
          DoEventsGuard.Dispose();
          InterruptGuard.Dispose();
          ResetGuard.Dispose();
          SendGuard.Dispose();
          ShutdownGuard.Dispose();
          StartListeningGuard.Dispose();
          StopListeningGuard.Dispose();
	  }
        }
        finally {
          base.Dispose(disposing);
        }
      }

    #endregion Properties

    #region Events

    ///<summary>Fires immediately after receiving an acknowledgement from a client.</summary>
    [Description("Fires immediately after receiving an acknowledgement from a client.")]
    public event EventHandler<MllpserverAckInEventArgs> OnAckIn;

    /// <summary>
    /// Pattern shared by the Fire methods. Args are built only when a handler is subscribed, and
    /// Charset is taken from the engine's j(). If InvokeThrough is set and differs from the current
    /// SynchronizationContext, the call goes through InvokeEvent, which blocks until the handler
    /// finishes. Otherwise the handler runs inline. A handler exception is wrapped in an
    /// alviVia.Jqo with code -1, reported through OnError, and passed to the engine's N.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAckIn(string connectionId, bool accepted) {
      if (OnAckIn != null) {
        MllpserverAckInEventArgs e = new MllpserverAckInEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._Accepted = accepted;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnAckIn, e);
          } else {
            OnAckIn(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the AckIn event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>Fires immediately before sending an acknowledgement to a client.</summary>
    [Description("Fires immediately before sending an acknowledgement to a client.")]
    public event EventHandler<MllpserverAckOutEventArgs> OnAckOut;

    /// <summary>
    /// accept is a one-element in/out slot and must have at least one element. Its value seeds the
    /// args, and whatever the args hold after the handler ran is copied back to accept[0], even
    /// when the handler threw.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireAckOut(string connectionId, bool[] accept) {
      if (OnAckOut != null) {
        MllpserverAckOutEventArgs e = new MllpserverAckOutEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._Accept = accept[0];
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnAckOut, e);
          } else {
            OnAckOut(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the AckOut event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
        // Copied back only inside the subscribed branch. With no handler, accept[0] keeps the
        // caller's value.
        accept[0] = e._Accept;
      }
    }

    ///<summary>This event is fired immediately after a connection completes (or fails).</summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
    public event EventHandler<MllpserverConnectedEventArgs> OnConnected;

    /// <summary>
    /// Passes the status code and description through unchanged; the handler receives them as given
    /// by the caller.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnected(string connectionId, int statusCode, string description) {
      if (OnConnected != null) {
        MllpserverConnectedEventArgs e = new MllpserverConnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnConnected, e);
          } else {
            OnConnected(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>This event is fired when a request for connection comes from a remote host.</summary>
    [Description("This event is fired when a request for connection comes from a remote host.")]
    public event EventHandler<MllpserverConnectionRequestEventArgs> OnConnectionRequest;

    /// <summary>
    /// Same in/out use of accept[0] as FireAckOut. The remote address and port are passed to the
    /// handler only for its decision.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionRequest(string address, int port, bool[] accept) {
      if (OnConnectionRequest != null) {
        MllpserverConnectionRequestEventArgs e = new MllpserverConnectionRequestEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Address = address;
        e._Port = port;
        e._Accept = accept[0];
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnConnectionRequest, e);
          } else {
            OnConnectionRequest(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ConnectionRequest event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
        // The handler's decision, or the untouched seed value if it threw, is what the caller
        // reads back from accept[0].
        accept[0] = e._Accept;
      }
    }

    ///<summary>This event is fired when a connection is closed.</summary>
    [Description("This event is fired when a connection is closed.")]
    public event EventHandler<MllpserverDisconnectedEventArgs> OnDisconnected;

    /// <summary>
    /// Same pattern as FireConnected, raised for a closed connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireDisconnected(string connectionId, int statusCode, string description) {
      if (OnDisconnected != null) {
        MllpserverDisconnectedEventArgs e = new MllpserverDisconnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnDisconnected, e);
          } else {
            OnDisconnected(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>Fires after incoming HL7 data finishes transferring.</summary>
    [Description("Fires after incoming HL7 data finishes transferring.")]
    public event EventHandler<MllpserverEndTransferEventArgs> OnEndTransfer;

    /// <summary>
    /// Carries only the connection id.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(string connectionId) {
      if (OnEndTransfer != null) {
        MllpserverEndTransferEventArgs e = new MllpserverEndTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          } else {
            OnEndTransfer(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>This event fires information about errors during data delivery.</summary>
    [Description("This event fires information about errors during data delivery.")]
    public event EventHandler<MllpserverErrorEventArgs> OnError;

    /// <summary>
    /// Unlike the other Fire methods, a handler exception here goes straight to the engine's N
    /// without ReportEventError, because ReportEventError would call the same failing OnError
    /// handler again.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(string connectionId, int errorCode, string description) {
      if (OnError != null) {
        MllpserverErrorEventArgs e = new MllpserverErrorEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else {
            OnError(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(ce);
        }
      }
    }

    ///<summary>Provides logging information.</summary>
    [Description("Provides logging information.")]
    public event EventHandler<MllpserverLogEventArgs> OnLog;

    /// <summary>
    /// Log level, message and log type are passed through unchanged.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string connectionId, int logLevel, string message, string logType) {
      if (OnLog != null) {
        MllpserverLogEventArgs e = new MllpserverLogEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else {
            OnLog(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>This event is fired when the client presents its credentials to the server.</summary>
    [Description("This event is fired when the client presents its credentials to the server.")]
    public event EventHandler<MllpserverSSLClientAuthenticationEventArgs> OnSSLClientAuthentication;

    /// <summary>
    /// The encoded certificate bytes are stored in the args as given, without copying in this
    /// method. accept[0] is an in/out slot handled as in FireAckOut.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (OnSSLClientAuthentication != null) {
        MllpserverSSLClientAuthenticationEventArgs e = new MllpserverSSLClientAuthenticationEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLClientAuthentication, e);
          } else {
            OnSSLClientAuthentication(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLClientAuthentication event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
        accept[0] = e._Accept;
      }
    }

    ///<summary>This event fires when a Secure Sockets Layer (SSL) connection is requested.</summary>
    [Description("This event fires when a Secure Sockets Layer (SSL) connection is requested.")]
    public event EventHandler<MllpserverSSLConnectionRequestEventArgs> OnSSLConnectionRequest;

    /// <summary>
    /// Four one-element arrays act as in/out slots. Each seeds the args, and after the handler runs
    /// all four are copied back, so a handler can supply the certificate store type, store,
    /// password and subject for this connection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {
      if (OnSSLConnectionRequest != null) {
        MllpserverSSLConnectionRequestEventArgs e = new MllpserverSSLConnectionRequestEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._SupportedCipherSuites = supportedCipherSuites;
        e._SupportedSignatureAlgs = supportedSignatureAlgs;
        e._CertStoreType = certStoreType[0];
        e._CertStore = certStore[0];
        e._CertPassword = certPassword[0];
        e._CertSubject = certSubject[0];
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLConnectionRequest, e);
          } else {
            OnSSLConnectionRequest(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLConnectionRequest event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
        // Runs even when the handler threw, so any values it set before failing are still returned
        // to the caller.
        certStoreType[0] = e._CertStoreType;
        certStore[0] = e._CertStore;
        certPassword[0] = e._CertPassword;
        certSubject[0] = e._CertSubject;
      }
    }

    ///<summary>This event is fired to show the progress of the secure connection.</summary>
    [Description("This event is fired to show the progress of the secure connection.")]
    public event EventHandler<MllpserverSSLStatusEventArgs> OnSSLStatus;

    /// <summary>
    /// Carries the connection id and a status message.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string connectionId, string message) {
      if (OnSSLStatus != null) {
        MllpserverSSLStatusEventArgs e = new MllpserverSSLStatusEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._Message = message;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          } else {
            OnSSLStatus(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>Fires before incoming HL7 data begins transferring.</summary>
    [Description("Fires before incoming HL7 data begins transferring.")]
    public event EventHandler<MllpserverStartTransferEventArgs> OnStartTransfer;

    /// <summary>
    /// Carries only the connection id.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(string connectionId) {
      if (OnStartTransfer != null) {
        MllpserverStartTransferEventArgs e = new MllpserverStartTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          } else {
            OnStartTransfer(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    ///<summary>Fires during incoming data transfer.</summary>
    [Description("Fires during incoming data transfer.")]
    public event EventHandler<MllpserverTransferEventArgs> OnTransfer;

    /// <summary>
    /// The data buffer is stored in the args as given; bytesTransferred is passed alongside it.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(string connectionId, long bytesTransferred, byte[] data) {
      if (OnTransfer != null) {
        MllpserverTransferEventArgs e = new MllpserverTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionId = connectionId;
        e._BytesTransferred = bytesTransferred;
        e._dataB = data;
        try {
          if(invoker != null &&  invoker != System.Threading.SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          } else {
            OnTransfer(this, e);
          }
        }
        catch(Exception ex) {
          alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }

    /// <summary>
    /// Raises OnError directly on the calling thread, without going through InvokeThrough. Only
    /// ErrorCode, taken from ce.n(), and Description, taken from ce.S(), are filled; ConnectionId
    /// and Charset are left unset.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce) {
      if(OnError != null) {
        MllpserverErrorEventArgs e = new MllpserverErrorEventArgs();
        e._ErrorCode = ce.n();
        e._Description = ce.S();
        OnError(this, e);
      }
    }

    /// <summary>
    /// Target context for event handlers. Null means handlers always run inline on the thread that
    /// called the Fire method.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;
    /// <summary> Gets or sets a synchronization context through which events should be invoked.</summary>
    /// <remarks> Assign a valid <see cref="System.Threading.SynchronizationContext"/> to this property to have all events invoked through the specified synchronization context.</remarks>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get {
        return this.invoker;
      }
      set {
        invoker = value;
      }
    }

    /// <summary>Note that waiting on this event will block all <see cref="Mllpserver"/> requests.</summary>
    void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      // syncObj stays locked for the whole wait, so other code locking it waits until the handler
      // finishes. The delegate is posted to the target context, and this thread loops until the
      // callback sets finished. A handler exception is captured from TargetInvocationException and
      // rethrown here, where the calling Fire method's catch reports it like an inline failure.
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        // finished is set in a finally block, so a throwing handler still ends the wait.
        // DynamicInvoke wraps that exception in TargetInvocationException on the posting thread;
        // its inner exception is rethrown here after the wait.
        invoker.Post(delegate (object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        // Loops until the posted callback's finally block sets finished, calling alviVia.Jq.I with
        // syncObj on each pass.
        while (!finished) {
          alviVia.Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    /// <summary>
    /// Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    /// <value>
    /// The object to synchronize on.
    /// </value>
    /// <remarks>
    /// When the component is invoked from a multi-threaded application, 
    /// <see cref="SyncRoot"/> provides 
    /// a handle that can be used by the application to synchronize access to the component.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // Both accessors delegate to the engine: the getter reads k() and the setter passes the
      // value to T().
      get
      {
        return ((alviVia.JY)(obj)).k();
      }
      set {
        obj.T(value);
      }
    }

    ///<summary>A map of connected clients.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MLLPServer")]
    [Description("A map of connected clients.")]
    public MLLPConnectionMap Connections {
      // Every read builds a new MLLPConnectionMap around the engine's vv() result.
      get { 
        try {
          return new MLLPConnectionMap(obj.vv());
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>This property includes an initial timeout value to be used by incoming connections.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0)]
    [Category("MLLPServer")]
    [Description("This property includes an initial timeout value to be used by incoming connections.")]
    public int DefaultTimeout {
      // Each accessor forwards to the engine and turns an alviVia.Jqo into
      // IPWorksEDIMllpserverException; the properties below follow the same pattern. The
      // constructor starts this value at 0 through a(0).
      get {
        try {
          return obj.D();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.a(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>When True, KEEPALIVE packets are enabled (for long connections).</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("MLLPServer")]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
    public bool KeepAlive {
      // Getter reads Al(); setter calls be, the same call the constructor uses to start it at
      // false.
      get {
        try {
          return obj.Al();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.be(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>If set to True, the component accepts incoming connections on LocalPort.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Category("MLLPServer")]
    [Description("If set to True, the component accepts incoming connections on LocalPort.")]
    public bool Listening {
      // Read-only here; the value comes from the engine's i().
      get {
        try {
          return obj.i();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("MLLPServer")]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      // Getter reads AQ() and setter calls bK. The constructor sets no value for this property.
      get {
        try {
          return obj.AQ();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.bK(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(0)]
    [Category("MLLPServer")]
    [Description("This property includes the Transmission Control Protocol (TCP) port in the local host where the component listens.")]
    public int LocalPort {
      // Setter calls bI, the same call the constructor uses to start the port at 0.
      get {
        try {
          return obj.AK();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.bI(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>If set to True, the server asks the client(s) for a certificate.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("MLLPServer")]
    [Description("If set to True, the server asks the client(s) for a certificate.")]
    public bool SSLAuthenticateClients {
      // Setter calls bW, the same call the constructor uses to start this at false.
      get {
        try {
          return obj.Ac();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.bW(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>The certificate to be used during SSL negotiation.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("MLLPServer")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("The certificate to be used during SSL negotiation.")]
    public Certificate SSLCert {
      get {
        try {
          // A null engine certificate maps to null. Otherwise each read wraps the engine value in
          // a new Certificate. The setter passes value.Unwrap(), or null to clear it.
          alviVia.No retVal = obj.As();
          return retVal != null ? new Certificate(retVal) : null;
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.bA((value != null)  ? value.Unwrap() : null);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }
    /// <summary>
    /// Designer serialization hook: SSLCert is serialized only when a certificate is set. It reads
    /// SSLCert, so an engine error surfaces here too.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }

    ///<summary>Whether TLS/SSL is enabled.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(false)]
    [Category("MLLPServer")]
    [Description("Whether TLS/SSL is enabled.")]
    public bool SSLEnabled {
      get {
        try {
          // Getter reads Fs(); setter calls DD. The constructor sets no value for this property.
          return obj.Fs();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.DD(value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }

    ///<summary>The MLLP version to use.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(MllpserverVersions.mvVersion2)]
    [Category("MLLPServer")]
    [Description("The MLLP version to use.")]
    public MllpserverVersions Version {
      get {
        try {
          // Converted by plain casts between the enum and int in both directions; no range check
          // is done here.
          return (MllpserverVersions) obj.w();
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
      set {
        try {
          obj.Y((int) value);
        }
        catch(alviVia.Jqo e) {
          throw new IPWorksEDIMllpserverException(e);
        }
      }
    }
    #endregion

    #region Methods

    /// <summary>Sets or retrieves a configuration setting.</summary>
    public System.Threading.Tasks.Task<string> Config(string configurationString) {
      // Runs the cancellable overload with CancellationToken.None.
      return Config(configurationString, System.Threading.CancellationToken.None);
    }
    /// <summary>Sets or retrieves a configuration setting.</summary>
    public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      // Four keys are answered locally, without RTKCheck, the guard or the engine. The match is
      // exact and case-sensitive, so "nodeid" or " NodeID" go to the engine instead.
      if (configurationString == "NodeID") {
                return alviVia.wB.a();
      }
      if (configurationString == "BuildInfo") {
                return "22.0.8797";
      }
      if (configurationString == "MajorVersion") {
                return "22";
      }
      if (configurationString == "LicenseInfo") {
        return alviVia.M.W(82, typeof(Mllpserver), this.rtk, "");
      }
      // A setting of the form "UseFIPSCompliantAPI=..." calls M.N with rtk before the string is
      // forwarded. The '=' must come after index 0 of the untrimmed string. Example:
      // "UseFIPSCompliantAPI=true" has '=' at 19, so M.N runs; "UseFIPSCompliantAPI" alone has no
      // '=', so IndexOf returns -1 and only the engine sees the query.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        alviVia.M.N(this.rtk);
      }
      RTKCheck();
      bool configHeld = false;
      try {
        // After disposal, Config returns an empty string instead of calling the engine.
        if (disposed) return string.Empty;
        // If cancelled while waiting, WaitAsync throws OperationCanceledException. That is not an
        // alviVia.Jqo, so it passes through unwrapped, and configHeld stays false so the finally
        // block does not release a slot that was never taken.
        await ConfigGuard.WaitAsync(cancellationToken);
        configHeld = true;
        ((alviVia.JY)obj).n(cancellationToken);
        // The engine's string result is returned as is.
        string retVal = await obj.U(configurationString);
        return retVal;
      }
      catch(alviVia.Jqo e) {
        // A cancellation buried in the engine exception's InnerException chain is rethrown first;
        // every other engine error is wrapped.
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
        // The engine token is reset to None even when the guard was never acquired. Release runs
        // only when the slot was taken and the semaphore has not been disposed in the meantime.
        if (!disposed && configHeld) ConfigGuard.Release();
      }
    }

    /// <summary>Disconnects a client.</summary>
    public System.Threading.Tasks.Task Disconnect(string connectionId) {
      // Runs the cancellable overload with CancellationToken.None.
      return Disconnect(connectionId, System.Threading.CancellationToken.None);
    }
    /// <summary>Disconnects a client.</summary>
    public async System.Threading.Tasks.Task Disconnect(string connectionId, System.Threading.CancellationToken cancellationToken) {
      // Same structure as Config: license check, disposed check, guard, token set on the engine,
      // call, then reset and release in finally.
      RTKCheck();
      bool disconnectHeld = false;
      try {
        if (disposed) return;
        await DisconnectGuard.WaitAsync(cancellationToken);
        disconnectHeld = true;
        obj.n(cancellationToken);
        // Calls R(connectionId) through the alviVia.Sr interface view of the engine.
        await ((alviVia.Sr)obj).R(connectionId);
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && disconnectHeld) DisconnectGuard.Release();
      }
    }

    /// <summary>Processes events from the internal message queue.</summary>
    public System.Threading.Tasks.Task DoEvents() {
      // Runs the cancellable overload with CancellationToken.None.
      return DoEvents(System.Threading.CancellationToken.None);
    }
    /// <summary>Processes events from the internal message queue.</summary>
    public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls the engine's m().
      RTKCheck();
      bool doEventsHeld = false;
      try {
        if (disposed) return;
        await DoEventsGuard.WaitAsync(cancellationToken);
        doEventsHeld = true;
        obj.n(cancellationToken);
        await obj.m();
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && doEventsHeld) DoEventsGuard.Release();
      }
    }

    /// <summary>Interrupts the current operation on a connection.</summary>
    public System.Threading.Tasks.Task Interrupt(string connectionId) {
      // Runs the cancellable overload with CancellationToken.None.
      return Interrupt(connectionId, System.Threading.CancellationToken.None);
    }
    /// <summary>Interrupts the current operation on a connection.</summary>
    public async System.Threading.Tasks.Task Interrupt(string connectionId, System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls q(connectionId) on the engine;
      // StopListening calls the parameterless q().
      RTKCheck();
      bool interruptHeld = false;
      try {
        if (disposed) return;
        await InterruptGuard.WaitAsync(cancellationToken);
        interruptHeld = true;
        obj.n(cancellationToken);
        await obj.q(connectionId);
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && interruptHeld) InterruptGuard.Release();
      }
    }

    /// <summary>Resets the component and terminates all actions.</summary>
    public System.Threading.Tasks.Task Reset() {
      // Runs the cancellable overload with CancellationToken.None.
      return Reset(System.Threading.CancellationToken.None);
    }
    /// <summary>Resets the component and terminates all actions.</summary>
    public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls the parameterless U(); Config
      // calls the string overload.
      RTKCheck();
      bool resetHeld = false;
      try {
        if (disposed) return;
        await ResetGuard.WaitAsync(cancellationToken);
        resetHeld = true;
        obj.n(cancellationToken);
        await obj.U();
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && resetHeld) ResetGuard.Release();
      }
    }

    /// <summary>Sends HL7 data to a connected client.</summary>
    public System.Threading.Tasks.Task Send(string connectionId) {
      // Runs the cancellable overload with CancellationToken.None.
      return Send(connectionId, System.Threading.CancellationToken.None);
    }
    /// <summary>Sends HL7 data to a connected client.</summary>
    public async System.Threading.Tasks.Task Send(string connectionId, System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls R(connectionId) on the engine
      // itself, where Disconnect calls R through the alviVia.Sr interface.
      RTKCheck();
      bool sendHeld = false;
      try {
        if (disposed) return;
        await SendGuard.WaitAsync(cancellationToken);
        sendHeld = true;
        obj.n(cancellationToken);
        await obj.R(connectionId);
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && sendHeld) SendGuard.Release();
      }
    }

    /// <summary>Stops the component and frees resources.</summary>
    public System.Threading.Tasks.Task Shutdown() {
      // Runs the cancellable overload with CancellationToken.None.
      return Shutdown(System.Threading.CancellationToken.None);
    }
    /// <summary>Stops the component and frees resources.</summary>
    public async System.Threading.Tasks.Task Shutdown(System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls the engine's S().
      RTKCheck();
      bool shutdownHeld = false;
      try {
        if (disposed) return;
        await ShutdownGuard.WaitAsync(cancellationToken);
        shutdownHeld = true;
        obj.n(cancellationToken);
        await obj.S();
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && shutdownHeld) ShutdownGuard.Release();
      }
    }

    /// <summary>Starts listening to incoming connections on LocalPort.</summary>
    public System.Threading.Tasks.Task StartListening() {
      // Runs the cancellable overload with CancellationToken.None.
      return StartListening(System.Threading.CancellationToken.None);
    }
    /// <summary>Starts listening to incoming connections on LocalPort.</summary>
    public async System.Threading.Tasks.Task StartListening(System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls g() through the alviVia.Sr
      // interface.
      RTKCheck();
      bool startListeningHeld = false;
      try {
        if (disposed) return;
        await StartListeningGuard.WaitAsync(cancellationToken);
        startListeningHeld = true;
        obj.n(cancellationToken);
        await ((alviVia.Sr)obj).g();
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && startListeningHeld) StartListeningGuard.Release();
      }
    }

    /// <summary>Stops listening on the LocalPort.</summary>
    public System.Threading.Tasks.Task StopListening() {
      // Runs the cancellable overload with CancellationToken.None.
      return StopListening(System.Threading.CancellationToken.None);
    }
    /// <summary>Stops listening on the LocalPort.</summary>
    public async System.Threading.Tasks.Task StopListening(System.Threading.CancellationToken cancellationToken) {
      // Same structure as Disconnect, with its own guard. It calls the engine's parameterless q().
      RTKCheck();
      bool stopListeningHeld = false;
      try {
        if (disposed) return;
        await StopListeningGuard.WaitAsync(cancellationToken);
        stopListeningHeld = true;
        obj.n(cancellationToken);
        await obj.q();
      }
      catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpserverException(e);
      }
      finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && stopListeningHeld) StopListeningGuard.Release();
      }
    }


    #endregion
  }

}
