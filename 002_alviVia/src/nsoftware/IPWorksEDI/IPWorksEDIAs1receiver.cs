/*
 * Wraps an AS1 receiving engine, held in obj, as a designer-aware Component. Public properties and
 * methods forward to engine members and rethrow engine ewr errors as the component's own exception
 * type. The constructor creates the engine with a private lock object, seeds its settings, then
 * takes one of three license paths. Each Fire method builds event args carrying the engine's
 * charset and raises its event, either directly or marshalled through the InvokeThrough
 * SynchronizationContext. Handler exceptions go to OnError and then to the engine. Operational
 * methods run a once-per-instance runtime license check before their engine call, and disposal
 * releases the license and the engine.
 */
namespace nsoftware.IPWorksEDI {
using System;
using System.ComponentModel;
using System.Collections;
using System.Security;
using System.Threading;
#pragma warning disable CS1591
// currently don't have documentation for certain properties, but don't want 
// warnings for them.

    // summary>        The As1receiver component allows reception of secure AS-1 messages.</summary>
    [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(nsoftware.IPWorksEDI.As1receiverExtraValues))]
    public class As1receiver : System.ComponentModel.Component, alviVia.BLx, alviVia.eNw {
    
  /// <summary>
  /// Static and shared by every instance; GetHttpContext prefers it over GetHttpContextBase
  /// whenever it is non-null.
  /// </summary>
  static private object httpCtx = null;
  /// <summary>
  /// Returns httpCtx when set, otherwise the result of GetHttpContextBase. Any exception from
  /// either is swallowed and becomes null, so the constructor's license test cannot throw at this
  /// step.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
    }
    return null;
  }
  
  /// <summary>
  /// Returns null as shown, so GetHttpContext yields null whenever httpCtx is null and the
  /// constructor falls to its LicenseManager.Validate branch.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }
  /// <summary>
  /// The engine that every property, method and Fire helper reads from or calls into; created once
  /// in the constructor with this component and syncObj, and disposed in MyDispose.
  /// </summary>
  private alviVia.SyncAs1ReceiverEngine obj;
  /// <summary>
  /// Private lock object given to the engine at construction; InvokeEvent holds it while waiting
  /// for a posted handler and passes it to the wait helper on each poll.
  /// </summary>
  private object syncObj;
  /// <summary>
  /// Runtime license key: set by the constructor or the RuntimeLicense setter, filled lazily by the
  /// RuntimeLicense getter, and handed to the license helpers in RTKCheck and Config.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Static key for LicenseManager.LockContext and UnlockContext, so the swapped license context
  /// stays locked only for the length of one Validate call.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  /// <summary>
  /// License returned by LicenseManager.Validate on the default construction path; disposed and
  /// cleared in MyDispose.
  /// </summary>
  private System.ComponentModel.License lob; // for .net licensing  
  /// <summary>
  /// Becomes true only after RTKCheck's helper call returns, so later calls on this instance skip
  /// the check.
  /// </summary>
  private bool rtk_pass = false;

  /*
   * The As1receiver component allows reception of secure AS-1 messages.
   */
  public As1receiver() : this((System.ComponentModel.IContainer)null, (string)null) {}
  public As1receiver(string rtk) : this((System.ComponentModel.IContainer)null, rtk) {}
  public As1receiver(System.ComponentModel.IContainer container) : this(container, (string)null) {}
  /// <summary>
  /// Every constructor chains here. Adding to a non-null container first lets that container
  /// dispose the component along with itself. Engine creation and seeding come next, then exactly
  /// one license path runs: an explicit key, the HTTP-context path, or plain
  /// LicenseManager.Validate.
  /// </summary>
  public As1receiver(System.ComponentModel.IContainer container, string rtk) { 
    if (container != null) container.Add(this);
    
    // The seeding calls use the same engine setters as the public properties: xy as in From, z as
    // in LogDirectory, xO as in MailServer, xm as in Password, hb as in Request, hE as in
    // RequestHeadersString, xe as in SendTo, M as in SSLProvider, xU as in SSLStartMode and xN as
    // in User. An ewr thrown by any call is swallowed, and the calls after the failing one are
    // skipped.
    try {
      syncObj = new Object();
      obj = new alviVia.SyncAs1ReceiverEngine(this, syncObj);
      obj.u("IPWorksEDI");
      obj.E("8797");
      obj.xy("");
      obj.z("");
      obj.xO("");
      obj.xm("");
      obj.hb(new byte[0]);
      obj.hE("");
      obj.xe("");
      obj.M(0);
      // SSLStartMode is seeded with the raw int 3 through the same setter that the property feeds
      // its enum value into after casting it to int.
      obj.xU(3);
      obj.xN("");
    } catch (alviVia.ewr) { }

    // check for a runtime license for the class
    if (rtk != null) {
      // An explicit key takes priority over designer licensing and is checked at once, so a bad
      // key fails construction rather than the first method call.
      this.rtk = rtk;
      RTKCheck();
    }
    else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
      // LicenseManager.CurrentContext is process-wide, so the swap, the validation and the restore
      // all happen under a lock on the LicenseManager type.
      lock (typeof(System.ComponentModel.LicenseManager)) {
        System.ComponentModel.LicenseContext savedContext =
            System.ComponentModel.LicenseManager.CurrentContext;
        // Any exception from validation on this path is swallowed, so construction continues
        // whatever Validate reports.
        try {
          // A replacement context is installed and then locked with licenseManagerLock, so other
          // code cannot change it while Validate runs.
          System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorksEDI.As1receiver), this);
        }
        catch (System.Exception) {
        }
        finally {
          // The finally block unlocks first and restores second, because a locked context rejects
          // any change to CurrentContext; both steps run even when Validate throws.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = savedContext;
        }
      }
    }
    else {
      // Default path. Validate throws a LicenseException when no valid license is found, which
      // aborts construction. The license it returns is kept in lob so MyDispose can release it.
      lob = System.ComponentModel.LicenseManager.Validate(typeof(nsoftware.IPWorksEDI.As1receiver), this);
    }
  }  
  
      /// <summary>
      /// The getter returns a fixed string and the setter discards its value, so the property only
      /// shows information in a designer and serialization round-trips change nothing.
      /// </summary>
      [DefaultValue("IPWorks EDI 2022 - www.componentvendor.example")]
      [ParenthesizePropertyName(true)]
  [Editor("nsoftware.IPWorksEDI.AboutAs1receiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Description("Information about the component. Click to visit the product web page.")]
  public string About {
    get  {
      return "IPWorks EDI 2022 [Build 8797]";
    }
    set {}
  }
  /// <summary>
  /// Getting the key can derive and cache one. Setting the key overrides the derived value, and
  /// setting "-" clears it.
  /// </summary>
  [Browsable(false)]
      [DefaultValue("")]
      [Category("AS1Receiver")]
      [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {                                  
    get {                                                 
      // A stored non-empty key is returned unchanged; otherwise the getter asks alviVia.Jai.o for
      // a key and caches the result in rtk for later reads.
      if (rtk != null && rtk.Length > 0) return rtk;                    
      else 
      {
        // Failures are swallowed and a null result is turned into an empty string, so reading this
        // property neither throws nor returns null.
        try {
			      int i = 0;
			      rtk = alviVia.Jai.o(96, typeof(nsoftware.IPWorksEDI.As1receiver), ref i);
		    } catch (System.Exception) { }
		    return rtk ?? "";
      }
    }                                                     
    // Null and empty values leave the key unchanged. "-" is first stored like any other non-empty
    // key and then cleared, so after setting it the getter derives a key again. For example, with
    // rtk holding "abc", setting "-" leaves rtk null.
    set {        
      if (value != null && value.Length > 0)                                                 
      {
			  rtk = value;
      }                                             
      if (value == "-") rtk = null;
    }    
  }
 

  /// <summary>
  /// Runs the helper check at most once per instance. rtk_pass is set only after Jai.u returns, so
  /// a throwing check leaves the flag false and the next public call checks again. It is called
  /// outside the callers' try blocks, so its exceptions reach the caller unwrapped.
  /// </summary>
  private void RTKCheck(){
    if(!rtk_pass){
      alviVia.Jai.u(96, typeof(nsoftware.IPWorksEDI.As1receiver), rtk);
      
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Disposes the license and nulls lob so a repeated call does not dispose it twice, then disposes
  /// the engine if one was created.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// MyDispose runs inside try, so base.Dispose still runs, removing the component from its
  /// container and raising Disposed, even if releasing the engine throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try { MyDispose(); }
    finally { base.Dispose(disposing); }
  }
  // summary>        This event is fired to indicate changes in the connection state.</summary>
  [Description("This event is fired to indicate changes in the connection state.")]
  public event OnConnectionStatusHandler OnConnectionStatus;
  public delegate void OnConnectionStatusHandler(object sender, As1receiverConnectionStatusEventArgs e);
  /// <summary>
  /// Every Fire method follows the same steps. With no subscribers it does nothing. Otherwise it
  /// builds fresh args whose Charset comes from the engine, raises the event directly when
  /// InvokeThrough is unset or is the current context, and otherwise marshals the call through
  /// InvokeEvent. A handler exception is wrapped as an ewr with code -1 and a message naming the
  /// event, raised through OnError via ReportEventError, and then passed to the engine's TT.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
    if (OnConnectionStatus != null) {
      As1receiverConnectionStatusEventArgs e = new As1receiverConnectionStatusEventArgs();
      // Charset is the same engine value that the Request property uses to convert between stored
      // bytes and text.
      e.Charset = ((alviVia.ewY)obj).H();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // Comparing with SynchronizationContext.Current stops a caller already running in the
        // target context from posting to itself, where InvokeEvent's wait for the posted callback
        // would not end.
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnConnectionStatus, e);
        }
        else OnConnectionStatus(this, e);
      }
      catch (Exception exception) {
        // The -1 becomes the ErrorCode seen by OnError subscribers, and the text names the failing
        // event and includes the handler's own message.
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the ConnectionStatus event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Fired when the message text completes transferring.</summary>
  [Description("Fired when the message text completes transferring.")]
  public event OnEndTransferHandler OnEndTransfer;
  public delegate void OnEndTransferHandler(object sender, As1receiverEndTransferEventArgs e);
  /// <summary>
  /// Carries no data beyond Charset; raising, marshalling and error reporting match
  /// FireConnectionStatus.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireEndTransfer() {
    if (OnEndTransfer != null) {
      As1receiverEndTransferEventArgs e = new As1receiverEndTransferEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnEndTransfer, e);
        }
        else OnEndTransfer(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the EndTransfer event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Information about errors during data delivery.</summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  public delegate void OnErrorHandler(object sender, As1receiverErrorEventArgs e);
  /// <summary>
  /// Unlike the other Fire methods, a handler exception here goes only to the engine's TT and skips
  /// ReportEventError, because that would raise OnError again from inside the OnError handler that
  /// just failed.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null) {
      As1receiverErrorEventArgs e = new As1receiverErrorEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnError, e);
        }
        else OnError(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the Error event handler: " + exception.Message);
        obj.TT(ex);       
      }
    }
  }

  // summary>        This event is fired for every message header being retrieved.</summary>
  [Description("This event is fired for every message header being retrieved.")]
  public event OnHeaderHandler OnHeader;
  public delegate void OnHeaderHandler(object sender, As1receiverHeaderEventArgs e);
  /// <summary>
  /// Field and value are passed to the args unchanged, one pair per call, with the usual
  /// raise-and-report handling.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireHeader(string field, string value) {
    if (OnHeader != null) {
      As1receiverHeaderEventArgs e = new As1receiverHeaderEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Field = field;
      e._Value = value;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnHeader, e);
        }
        else OnHeader(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the Header event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Fired with log information while processing a message.</summary>
  [Description("Fired with log information while processing a message.")]
  public event OnLogHandler OnLog;
  public delegate void OnLogHandler(object sender, As1receiverLogEventArgs e);
  /// <summary>
  /// The log payload stays a byte array in _LogMessageB, with the engine's Charset next to it for
  /// any conversion to text.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireLog(string logType, byte[] logMessage) {
    if (OnLog != null) {
      As1receiverLogEventArgs e = new As1receiverLogEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._LogType = logType;
      e._LogMessageB = logMessage;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnLog, e);
        }
        else OnLog(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the Log event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Traces the commands sent to the mail server, and the respective replies.</summary>
  [Description("Traces the commands sent to the mail server, and the respective replies.")]
  public event OnPITrailHandler OnPITrail;
  public delegate void OnPITrailHandler(object sender, As1receiverPITrailEventArgs e);
  /// <summary>
  /// Direction is passed through as a plain int without any range check here.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePITrail(int direction, string message) {
    if (OnPITrail != null) {
      As1receiverPITrailEventArgs e = new As1receiverPITrailEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Direction = direction;
      e._Message = message;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnPITrail, e);
        }
        else OnPITrail(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the PITrail event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        This event is fired during verification of the signed message.</summary>
  [Description("This event is fired during verification of the signed message.")]
  public event OnSignerCertInfoHandler OnSignerCertInfo;
  public delegate void OnSignerCertInfoHandler(object sender, As1receiverSignerCertInfoEventArgs e);
  /// <summary>
  /// The encoded certificate bytes go into _CertEncodedB as given, alongside the issuer, serial
  /// number and subject key identifier strings.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded) {
    if (OnSignerCertInfo != null) {
      As1receiverSignerCertInfoEventArgs e = new As1receiverSignerCertInfoEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Issuer = issuer;
      e._SerialNumber = serialNumber;
      e._SubjectKeyIdentifier = subjectKeyIdentifier;
      e._CertEncodedB = certEncoded;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSignerCertInfo, e);
        }
        else OnSignerCertInfo(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the SignerCertInfo event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Fired after the server presents its certificate to the client.</summary>
  [Description("Fired after the server presents its certificate to the client.")]
  public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
  public delegate void OnSSLServerAuthenticationHandler(object sender, As1receiverSSLServerAuthenticationEventArgs e);
  /// <summary>
  /// accept is an in/out flag in a one-element array: its first element seeds e._Accept, and
  /// e._Accept is written back after the handler runs. accept must be non-null and have at least
  /// one element, or the method throws before any handler runs.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (OnSSLServerAuthentication != null) {
      As1receiverSSLServerAuthenticationEventArgs e = new As1receiverSSLServerAuthenticationEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._CertEncodedB = certEncoded;
      e._CertSubject = certSubject;
      e._CertIssuer = certIssuer;
      e._Status = status;
      e._Accept = accept[0];
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLServerAuthentication, e);
        }
        else OnSSLServerAuthentication(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the SSLServerAuthentication event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
      // The write-back sits after the try/catch, so it happens on every path, including a handler
      // exception, and returns whatever value e._Accept held at that point.
      accept[0] = e._Accept;
    }
  }

  // summary>        Shows the progress of the secure connection.</summary>
  [Description("Shows the progress of the secure connection.")]
  public event OnSSLStatusHandler OnSSLStatus;
  public delegate void OnSSLStatusHandler(object sender, As1receiverSSLStatusEventArgs e);
  /// <summary>
  /// Carries one status message string; otherwise identical in flow to the other Fire methods.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSSLStatus(string message) {
    if (OnSSLStatus != null) {
      As1receiverSSLStatusEventArgs e = new As1receiverSSLStatusEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._Message = message;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnSSLStatus, e);
        }
        else OnSSLStatus(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the SSLStatus event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Fired when the message text starts transferring (on either a send or receive).</summary>
  [Description("Fired when the message text starts transferring (on either a send or receive).")]
  public event OnStartTransferHandler OnStartTransfer;
  public delegate void OnStartTransferHandler(object sender, As1receiverStartTransferEventArgs e);
  /// <summary>
  /// Carries no data beyond Charset, like FireEndTransfer, and is handled the same way.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireStartTransfer() {
    if (OnStartTransfer != null) {
      As1receiverStartTransferEventArgs e = new As1receiverStartTransferEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnStartTransfer, e);
        }
        else OnStartTransfer(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the StartTransfer event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  // summary>        Fired while the message text gets transferred to or from MailServer .</summary>
  [Description("Fired while the message text gets transferred to or from MailServer .")]
  public event OnTransferHandler OnTransfer;
  public delegate void OnTransferHandler(object sender, As1receiverTransferEventArgs e);
  /// <summary>
  /// bytesTransferred is a long, so counts above the int range reach handlers intact.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTransfer(long bytesTransferred) {
    if (OnTransfer != null) {
      As1receiverTransferEventArgs e = new As1receiverTransferEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._BytesTransferred = bytesTransferred;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) {
          InvokeEvent(OnTransfer, e);
        }
        else OnTransfer(this, e);
      }
      catch (Exception exception) {
        alviVia.ewr ex = new alviVia.ewr(exception, -1,
            "An unhandled error occurred in the Transfer event handler: " + exception.Message);
        ReportEventError(ex);
        obj.TT(ex);       
      }
    }
  }

  /// <summary>
  /// Copies ErrorCode and Description from the wrapped exception's E() and P() into new args and
  /// raises OnError. It calls the handler directly on the current thread, not through
  /// InvokeThrough, and leaves Charset unset on these args.
  /// </summary>
  private void ReportEventError(alviVia.ewr ce) {
    if (OnError != null) {
      As1receiverErrorEventArgs e = new As1receiverErrorEventArgs();
      e._ErrorCode = ce.E();
      e._Description = ce.P();
      OnError(this, e);
    }
  } // ReportEventError

  /// <summary>
  /// Null means events are raised on whichever thread calls the Fire method.
  /// </summary>
  SynchronizationContext invoker = null;

  /// <summary>
  /// Any SynchronizationContext can be assigned. The Fire methods marshal through it only when it
  /// differs from the caller's current context, and null turns marshalling off.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(null)] // don't default to any particular object to avoid chance of serialisation
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    get {
      return invoker;
    }
    set {
      invoker = value;
    }
  }
  /// <summary>
  /// Posts the handler call to invoker and blocks until it has run, which gives the Fire methods
  /// synchronous delivery on top of the asynchronous Post. Holding syncObj makes concurrent Fire
  /// calls from different threads deliver one at a time. The Fire methods call this only when
  /// invoker is non-null.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      // Post returns at once, so completion and any handler error are passed back through the
      // captured finished and handlerError locals.
      invoker.Post(new SendOrPostCallback ((object obj) => {
        try {
          // DynamicInvoke wraps a handler exception in a TargetInvocationException on the
          // context's thread. The inner exception is rethrown after the wait, so the Fire
          // method's catch reports it through OnError.
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
        }
        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
        finally {
          // Set in finally so the wait ends even if DynamicInvoke throws something other than
          // TargetInvocationException; that other exception stays on the context's thread.
          finished = true;
        }
      }), null);
      // On each pass it calls alviVia.ewz.F with syncObj and 10, repeating until the posted
      // callback has set finished.
      while (!finished) {
        alviVia.ewz.F(syncObj, 10);
      }
      if (handlerError != null) throw handlerError;
    }
  }

  /// <summary>
  /// Unlike the other properties, neither accessor catches ewr, so engine errors from M() or Tl
  /// pass through unconverted.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  public object SyncRoot {
    get {
      return ((alviVia.ewY)obj).M();
    }
    set {
      obj.Tl(value);
    }
  }

  // summary>        Collection of files attached to the current message.</summary>

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Category("AS1Receiver")]
  [Description("Collection of files attached to the current message.")]
  public EDIAttachmentList Attachments {
    // Each read builds a new EDIAttachmentList over obj.WM(). An engine ewr is rethrown as the
    // component exception, the same conversion every property below uses.
    get {
      try {
        return new EDIAttachmentList(obj.WM(), true);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  // summary>        This is the certificate store for the decryption and receipt signing certificate.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AS1Receiver")]
  [Description("The decryption and receipt signing certificate.")]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate Certificate {
    // A null engine certificate is returned as null, not as an empty wrapper. The setter passes
    // the unwrapped engine object, or null to clear it.
    get {
      try {
        alviVia.etP impl = ((alviVia.SyncAs2ReceiverEngine)obj).B();
        return impl != null ? new Certificate(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.j(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// The designer serializer finds this method by name and writes code for Certificate only when
  /// one is set. Reading the property calls the engine, so an engine error surfaces here as the
  /// component exception.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() {
    return (this.Certificate != null); 
  }

  // summary>        The compression format used on the incoming message.</summary>

  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(As1receiverCompressionFormats.cfNone)]
  [Category("AS1Receiver")]
  [Description("The compression format used on the incoming message.")]
  public As1receiverCompressionFormats CompressionFormat {
    // The engine's int is cast straight to the enum. C# accepts values with no named member, so an
    // unknown format yields an unnamed enum value rather than an error.
    get {
      try {
        return (As1receiverCompressionFormats) obj.aW();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  // summary>        This shows whether the component is connected.</summary>

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(false)]
  [Category("AS1Receiver")]
  [Description("This shows whether the component is connected.")]
  public bool Connected {
    // Writable as well as readable: the setter hands the requested state to the engine's xT
    // without first comparing it to the current value from tJ.
    get {
      try {
        return obj.tJ();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xT(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  // summary>        The EDI data sent in Request .</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AS1Receiver")]
  [Description("The EDI data sent in Request .")]
    [ReadOnly(true)]
  public EDIData EDIData {
    // Null when the engine holds no data. ProcessRequest's remarks link this value to the
    // decrypted content of RequestB.
    get {
      try {
        alviVia.BdK impl = obj.aT();
        return impl != null ? new EDIData(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Always false, so the designer never writes code for this read-only value.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeEDIData() {
    return false; 
  }

  // summary>        A set of properties related to firewall access.</summary>

  
  [Category("AS1Receiver")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Description("A set of properties related to firewall access.")]
  public Firewall Firewall {
    // The getter wraps the engine's firewall object, or returns null. The setter unwraps a
    // Firewall, or passes null to clear it.
    get {
      try {
        alviVia.etK impl = obj.ty();
        return impl != null ? new Firewall(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xv(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Designer code is written only when the engine currently reports a firewall object.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeFirewall() {
    return (this.Firewall != null); 
  }

  // summary>        The sender of the original message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The sender of the original message.")]
  public string From {
    // Seeded with an empty string by the constructor through the same xy setter used below.
    get {
      try {
        return obj.o();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xy(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
 
  public string LocalHost {
    // Unlike most writable strings here, this one is not seeded by the constructor, so its first
    // value is whatever fm returns from a fresh engine.
    get {
      try {
        return obj.fm();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xW(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The path to a directory for logging.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The path to a directory for logging.")]
  public string LogDirectory {
    // Seeded empty by the constructor through z. The file that is written is reported separately
    // by the read-only LogFile.
    get {
      try {
        return obj.ar();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.z(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The log file written.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The log file written.")]
  [ReadOnly(true)]
  public string LogFile {
    // Read-only; served by the engine's ak, with ewr errors converted like the other properties.
    get {
      try {
        return obj.ak();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The value of the Cc header of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The value of the Cc header of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageCc {
    // Read-only text from the engine's M(); the parameterless overload differs from the int
    // overload that SSLProvider writes through.
    get {
      try {
        return obj.M();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The number of messages waiting in the mailbox.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [Category("AS1Receiver")]
  [Description("The number of messages waiting in the mailbox.")]
  [ReadOnly(true)]
  public int MailMessageCount {
    // Read-only int from the engine's B(), returned without caching, so each read asks the engine
    // again.
    get {
      try {
        return obj.B();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The message date for the currently selected message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The message date for the currently selected message.")]
  [ReadOnly(true)]
  public string MailMessageDate {
    // Returned as the engine's string, with no parsing into a date type here.
    get {
      try {
        return obj.k();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The sender of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The sender of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageFrom {
    // Read-only; the sender of the mail message as reported by q(), separate from the From
    // property, which is writable.
    get {
      try {
        return obj.q();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The message headers for the currently selected message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The message headers for the currently selected message.")]
  [ReadOnly(true)]
  public string MailMessageHeaders {
    // All headers of the selected message as one string from n(), with no splitting here.
    get {
      try {
        return obj.n();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The message number on the incoming mail server.</summary>

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [Category("AS1Receiver")]
  [Description("The message number on the incoming mail server.")]
  public int MailMessageNumber {
    // Writable: the setter passes any int to xl without a range check in this wrapper.
    get {
      try {
        return obj.i();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xl(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The value of the ReplyTo header of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The value of the ReplyTo header of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageReplyTo {
    // Read-only; read through z(), the parameterless overload, unlike the string setter that
    // LogDirectory uses.
    get {
      try {
        return obj.z();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The size of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [Category("AS1Receiver")]
  [Description("The size of the mail message.")]
  [ReadOnly(true)]
  public int MailMessageSize {
    // Size as an int from tv(), returned without conversion.
    get {
      try {
        return obj.tv();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The subject of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The subject of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageSubject {
    // Read-only subject string from tt().
    get {
      try {
        return obj.tt();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The text of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The text of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageText {
    // Read-only message text from tx(), returned as one string.
    get {
      try {
        return obj.tx();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The recipient of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The recipient of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageTo {
    // Read-only recipient from tw(); the writable SendTo is a separate value.
    get {
      try {
        return obj.tw();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The unique id of the mail message.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The unique id of the mail message.")]
  [ReadOnly(true)]
  public string MailMessageUID {
    // Read-only identifier from tG().
    get {
      try {
        return obj.tG();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The address of your mail server.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The address of your mail server.")]
  [Browsable(true)]
  public string MailServer {
    // Seeded empty by the constructor. Connect's own summary covers the case of an unset server.
    get {
      try {
        return obj.td();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xO(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The MDN-based receipt generated by the component.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AS1Receiver")]
  [Description("The MDN-based receipt generated by the component.")]
  public MDNReceipt MDNReceipt {
    // The getter wraps the engine's receipt, or returns null. The setter lets a caller replace the
    // receipt held by the engine, or clear it with null.
    get {
      try {
        alviVia.Bgo impl = obj.af();
        return impl != null ? new MDNReceipt(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.ca(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Designer code is written only while a receipt exists, reading it through the getter above.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeMDNReceipt() {
    return (this.MDNReceipt != null); 
  }

  // summary>        The recipient for the Message Disposition Notification (MDN).</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The recipient for the Message Disposition Notification (MDN).")]
    [ReadOnly(true)]
  public string MDNTo {
    // Read-only; served by aI and converted on error like the rest.
    get {
      try {
        return obj.aI();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The message ID of the incoming message.</summary>

  [ReadOnly(true)]
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The message ID of the incoming message.")]
  public string MessageId {
    // Read-only message identifier from ac().
    get {
      try {
        return obj.ac();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The password for your incoming mail server.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The password for your incoming mail server.")]
  public string Password {
    // Stored and returned as a plain string through xm and tH, and seeded empty by the
    // constructor.
    get {
      try {
        return obj.tH();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xm(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The AS1 request to be processed.</summary>

  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("AS1Receiver")]
  [Description("The AS1 request to be processed.")]
  public byte[] RequestB {
    // The getter returns Na()'s array with no clone here. The setter clones a non-null array, so
    // later changes to the caller's array do not reach the stored request; null is passed through
    // as null.
    get {
      try {
        return obj.Na();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.hb((byte[]) (value != null ? value.Clone() : null));
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  

  /// <summary>
  /// Text view of the same storage as RequestB. The getter converts Na()'s bytes with the engine
  /// charset H() through alviVia.BSx.V, and the setter converts the text with alviVia.BSx.L and the
  /// same charset before storing it through hb.
  /// </summary>
  [Browsable(true)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The AS1 request to be processed.")]
  public string Request {
    get {
      try {
        return alviVia.BSx.V(obj.Na(), ((alviVia.ewY)obj).H());
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.hb(alviVia.BSx.L(value, ((alviVia.ewY)obj).H()));
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }      
    /// <summary>
    /// Stores the result of alviVia.ewa.B over value, offset and length through hb, the same
    /// storage that RequestB and Request use.
    /// </summary>
    public void SetRequest(byte[] value, int offset, int length) {
      try {
        obj.hb(alviVia.ewa.B(value, offset, length));
              }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  // summary>        The headers in the AS1 request.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("AS1Receiver")]
  [Description("The headers in the AS1 request.")]
  public HeaderList RequestHeaders {
    // A new HeaderList is built over obj.NS() on every read, with false as its second argument,
    // where Attachments passes true.
    get {
      try {
        return new HeaderList(obj.NS(), false);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The headers in the AS1 request.</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The headers in the AS1 request.")]
  public string RequestHeadersString {
    // String form of the request headers, set through hE, the same setter that the constructor
    // seeds with an empty string.
    get {
      try {
        return obj.Nk();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.hE(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The result of invoking ParseRequest .</summary>

  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [DefaultValue(0)]
  [ReadOnly(true)]
  [Category("AS1Receiver")]
  [Description("The result of invoking ParseRequest .")]
  public int ScanResult {
    // Read-only int from NE(), read after ParseRequest rather than returned by it.
    get {
      try {
        return obj.NE();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The recipient of the original message.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The recipient of the original message.")]
  [Browsable(true)]
  public string SendTo {
    // Seeded empty by the constructor through xe, the setter used here.
    get {
      try {
        return obj.C();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xe(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        Your trading partner's certificate.</summary>
    [Browsable(false)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Category("AS1Receiver")]
  [Description("Your trading partner's certificate.")]
  public Certificate SignerCert {
    // Hidden from the property grid and from designer code, but still readable through ah and
    // settable through hc in code.
    get {
      try {
        alviVia.etP impl = obj.ah();
        return impl != null ? new Certificate(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.hc(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }  
  
  /// <summary>
  /// Designer code is written only while a signer certificate is set.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSignerCert() {
    return SignerCert != null; 
  }

  // summary>        Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS1Receiver")]
  [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
  public Certificate SSLAcceptServerCert {
    // The getter wraps fO's certificate, or returns null. The setter unwraps the given
    // certificate, or passes null, to xQ.
    get {
      try {
        alviVia.etP impl = obj.fO();
        return impl != null ? new Certificate(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xQ(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Designer code is written only while an accepted server certificate is set.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLAcceptServerCert() {
    return SSLAcceptServerCert != null; 
  }

  // summary>        The certificate to be used during SSL negotiation.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("AS1Receiver")]
  [Description("The certificate to be used during SSL negotiation.")]
  public Certificate SSLCert {
    // Same wrap and unwrap pattern as the other certificate properties, through aa and F.
    get {
      try {
        alviVia.etP impl = obj.aa();
        return impl != null ? new Certificate(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.F(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Designer code is written only while an SSL certificate is set.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() {
    return SSLCert != null; 
  }

  // summary>        This specifies the SSL/TLS implementation to use.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(As1receiverSSLProviders.sslpAutomatic)]
  
  [Category("AS1Receiver")]
  [Description("This specifies the SSL/TLS implementation to use.")]
  [Browsable(true)]
  public As1receiverSSLProviders SSLProvider {
    // The enum is cast to int for the engine's M and back from aN. The constructor's M(0) seeds
    // this setting with the int 0.
    get {
      try {
        return (As1receiverSSLProviders) obj.aN();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.M((int)value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The server certificate for the last established connection.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Browsable(true)]
  [Category("AS1Receiver")]
  [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
  public Certificate SSLServerCert {
    // Read-only; a new wrapper over tM's certificate on each read, or null.
    get {
      try {
        alviVia.etP impl = obj.tM();
        return impl != null ? new Certificate(impl) : null;
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }
  
  /// <summary>
  /// Always false, so this read-only certificate never reaches designer code.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLServerCert() {
    return false; 
  }

  // summary>        Determines how the component starts the SSL negotiation. By default, SSL will not be used.</summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue(As1receiverSSLStartModes.sslNone)]
  [Category("AS1Receiver")]
  [Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
  [Browsable(true)]
  public As1receiverSSLStartModes SSLStartMode {
    // Cast to int for xU and back from te, with no range check in either direction.
    get {
      try {
        return (As1receiverSSLStartModes) obj.te();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xU((int)value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  // summary>        The username for your incoming mail server.</summary>
  [Browsable(true)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [DefaultValue("")]
  [Category("AS1Receiver")]
  [Description("The username for your incoming mail server.")]
  public string User {
    // Seeded empty by the constructor through xN, the setter used here.
    get {
      try {
        return obj.tp();
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
    set {
      try {
        obj.xN(value);
      }
      catch (alviVia.ewr ex) {
        throw new IPWorksEDIAs1receiverException(ex);
      }
    }
  }

  /// <summary>
  /// Answers a few keys locally and forwards everything else to the engine's TO, returning its
  /// result.
  /// </summary>
  public string Config(string configurationString) {
    // These exact, case-sensitive keys return before RTKCheck, so they work without the runtime
    // license check and never reach the engine.
    if(configurationString == "NodeID") return alviVia.BhC.F();
    if(configurationString == "BuildInfo") return "22.0.8797";
    if(configurationString == "MajorVersion") return "22";
    // LicenseInfo comes from a license helper given the type and the current rtk, which may be
    // null.
    if(configurationString == "LicenseInfo") return alviVia.Jai.E(96, typeof(nsoftware.IPWorksEDI.As1receiver), rtk, "");
    // Leading whitespace is trimmed (TrimStart with an empty array trims whitespace), the prefix
    // is matched without regard to case, and '=' must appear after index 0 of the untrimmed
    // string. For example, " usefipscompliantapi=true" matches with '=' at index 20, so Jai.E(rtk)
    // runs. The string is still forwarded below.
    if(configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      alviVia.Jai.E(rtk);
    }
    // Every other string, including null and a FIPS setting after its helper call, runs the
    // license check and then goes to the engine.
    RTKCheck();
    try {
      return obj.TO(configurationString);
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }
  // summary>        Connect to the MailServer using the settings of the mail server and credentials provided. If no server is set then an exception will be generated. There is no need to call this method to check for new mail as CheckMail connects to the mail server automatically. This method can be useful when checking to see if valid credentials have been entered when authentication is required.</summary>
  public void Connect() {
    // Same shape as every method below: the license check runs outside the try, then a single
    // engine call whose ewr is rethrown as the component exception.
    RTKCheck();
    try {
      obj.tU();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Builds an MDN receipt from an EDI request.</summary>
  // param name="headers">The received request's Request Headers.</param>
  // param name="MDN">The received request's MIME headers containing the MDN parameters.</param>
  // param name="message">The received request's content from which to generate an MDN receipt.</param>
  // remarks>        Builds the MDN receipt and sets its value in the corresponding MDNReceipt. This property can then be serialized and sent back to the sender to inform them of the result of their AS1 transaction.</remarks>
  public void CreateMDNReceipt(string headers, string MDN, string message) {
    // The three strings go to the engine's C in the order headers, MDN, message.
    RTKCheck();
    try {
      obj.C(headers, MDN, message);
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Delete the message selected with SelectMailMessage from the mail server.</summary>
  public void DeleteMessage() {
    // Takes no argument; the engine's ts acts on its own current selection.
    RTKCheck();
    try {
      obj.ts();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Disconnect from the mail server.</summary>
  public void Disconnect() {
    // Forwards to the engine's to after the license check.
    RTKCheck();
    try {
      obj.to();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Parses the Request .</summary>
  public void ParseRequest() {
    // Returns nothing; the outcome is read afterwards through ScanResult.
    RTKCheck();
    try {
      obj.xa();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Processes files previously queued in a directory.</summary>
  public void ProcessQueue(string directory) {
    // The directory string is passed to xI as given, with no checks here.
    RTKCheck();
    try {
      obj.xI(directory);
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Processes the Request .</summary>
  // remarks>        After the message in RequestB has been processed EDIData contains the decrypted data.
  public void ProcessRequest() {
    // Forwards to fJ. EDIData is where the result becomes visible afterwards.
    RTKCheck();
    try {
      obj.fJ();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Queues the current request for later processing in the specified directory.</summary>
  public void Queue(string directory) {
    // The directory is passed to xK as given; ProcessQueue reads from a directory in the same way.
    RTKCheck();
    try {
      obj.xK(directory);
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Reads the next HTTP request.</summary>
  // remarks>        Reads HTTP requests. You may loop on this method for continuous processing.
  public void ReadRequest() {
    // Forwards to fy each call, so a loop makes one engine call per pass.
    RTKCheck();
    try {
      obj.fy();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Resets the component.</summary>
  // remarks>        Resets the component.
  public void Reset() {
    // Forwards to fT. InvokeThrough, rtk and rtk_pass live in this wrapper and are left unchanged.
    RTKCheck();
    try {
      obj.fT();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Selects a message from the mail server.</summary>
  public void SelectMailMessage() {
    // Takes no argument and forwards to the engine's t.
    RTKCheck();
    try {
      obj.t();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  // summary>        Sends the response to the original HTTP request.</summary>
  public void SendResponse() {
    // Forwards to fe after the license check, with the same error conversion as the other methods.
    RTKCheck();
    try {
      obj.fe();
    }
    catch (alviVia.ewr ex) {
      throw new IPWorksEDIAs1receiverException(ex);
    }
  }

  
}
}
