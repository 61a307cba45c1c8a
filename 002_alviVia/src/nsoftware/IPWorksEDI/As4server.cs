/*
 * Exposes an AS4 server as a designer-visible component that wraps one core AS4ServerI object,
 * created in the constructor and held in obj. Property accessors forward to obj and rethrow any
 * alviVia.ewr as IPWorksEDIAs4serverException, and the action methods do the same after an
 * RTKCheck license step. The Fire methods build an event-args object, pass it to any subscribed
 * handler, and send handler exceptions back through obj.TT. A handler runs on the raising thread
 * unless InvokeThrough names another SynchronizationContext, in which case InvokeEvent posts the
 * call there and waits for it. The constructor validates the license along one of three paths,
 * with As4serverExtraValues as the LicenseProvider that LicenseManager consults.
 */
using System;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Permissions;
using System.Threading;
using alviVia;

namespace nsoftware.IPWorksEDI{
[DefaultEvent("OnTokenAuthentication")]
[LicenseProvider(typeof(As4serverExtraValues))]
public class As4server : System.ComponentModel.Component, alviVia.BLu {

  /// <summary>
  /// Each event has its own delegate type taking the sender and a dedicated args class; the Fire
  /// methods always pass this component as the sender.
  /// </summary>
  public delegate void OnErrorHandler(object sender, As4serverErrorEventArgs e);
  public delegate void OnLogHandler(object sender, As4serverLogEventArgs e);
  public delegate void OnRecipientInfoHandler(object sender, As4serverRecipientInfoEventArgs e);
  public delegate void OnSignerCertInfoHandler(object sender, As4serverSignerCertInfoEventArgs e);
  public delegate void OnTokenAuthenticationHandler(object sender, As4serverTokenAuthenticationEventArgs e);

  /// <summary>
  /// Returns httpCtx when it is set and otherwise the result of GetHttpContextBase; any exception
  /// thrown while doing so is swallowed and turned into null.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  /// <summary>
  /// As written this always returns null, so GetHttpContext yields a non-null value only when
  /// httpCtx holds an object.
  /// </summary>
  private static object GetHttpContextBase() {
     return null;
  }

	/// <summary>
	/// Static, so it is shared by every instance; the constructor reads it through GetHttpContext
	/// to choose its licensing path.
	/// </summary>
	static object httpCtx = null;

  /// <summary>
  /// Creates an instance of the object with the given UI context.
  /// </summary>
  public As4server(object uiContext) : this() {
    
    // Chaining to this() runs the full constructor first, so obj already exists when the context
    // is handed to it; a null context is simply not passed on.
    if (uiContext != null) {
      obj.S(uiContext);
    }
  }

	/// <summary>
	/// Creates an instance of the object with default properties.
	/// </summary>
  public As4server() : this(null, null) {
  }

	/// <summary>
	/// Creates an instance of the object with default properties.
	/// </summary>
  public As4server(string rtk) : this(null, rtk) {
  }
  

  /// <summary>
  /// Creates an instance of the type As4server.
  /// </summary>
	/// <param name="container">
	/// An instance of System.ComponentModel.IConatiner.
	/// </param>
  public As4server(IContainer container) : this(container, null) {
  }

	/// <summary>
	/// Becomes true after RTKCheck has completed once, so later calls on this instance return
	/// without repeating the license call.
	/// </summary>
	bool rtk_pass = false;

	/// <summary>
	/// Creates an instance of the type As4server.
	/// </summary>
	/// <param name="container">
	/// An instance of System.ComponentModel.IConatiner.
	/// </param>
  public As4server(IContainer container, string rtk) {
    // Adding to the container first means the container will dispose this component, and with it
    // the core object, together with its other components.
    if (container != null) container.Add(this);
    // syncObj must exist before the core object because it is passed to AS4ServerI and later
    // locked by InvokeEvent. If an ewr is thrown here it is swallowed: construction still
    // finishes, but the remaining default values below are not applied.
    try  {
      syncObj = new object();
      obj = new AS4ServerI(this, syncObj);

      ((ewY)obj).u("IPWorksEDI");
      ((ewY)obj).E("8797");
      // These starting values match the DefaultValue attributes on the properties further down,
      // for example AES128GCM for EncryptionAlgorithm, sha-256 for SignatureAlgorithm, and the two
      // OASIS URIs for Service and ServiceAction. Changing one here without changing its attribute
      // would make the designer misjudge which values need to be serialized.
      obj.PB("");  // AgreementRef
      obj.Pk("");  // AsyncReceiptInfoDir
      obj.PM("");  // ConversationId
      obj.Pf("AES128GCM");  // EncryptionAlgorithm
      obj.fj("");  // IncomingDirectory
      obj.fy("");  // LogDirectory
      obj.PP("");  // MPC
      obj.PL(0);  // Profile
      obj.Py(0);  // ReceiptReplyMode
      obj.Pc("");  // RefToMessageId
      obj.X("");  // RequestHeadersString
      obj.Pw("http://docs.oasis-open.org/ebxml-msg/as4/200902/service");  // Service
      obj.Pq("http://docs.oasis-open.org/ebxml-msg/as4/200902/action");  // ServiceAction
      obj.PX("");  // ServiceType
      obj.PZ("sha-256");  // SignatureAlgorithm

  } catch (alviVia.ewr) {
  }
		// An explicit key is stored and checked at once. When GetHttpContext returns an object at
		// runtime, validation runs under a temporary Jat license context. Otherwise the standard
		// LicenseManager.Validate is used, and its License is kept in lob so that MyDispose can
		// release it.
		if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    }
    else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // The lock on typeof(LicenseManager) serializes the swap of the process-wide CurrentContext
      // between threads. LockContext keeps other code from replacing the context while Validate
      // runs, and the finally block unlocks it and restores the saved context even when Validate
      // throws. That exception is swallowed, so construction still completes.
      lock (typeof(LicenseManager)) {
        LicenseContext savedLicenseContext = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new alviVia.Jat();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(As4server), this);
        }
        catch (System.Exception) {
        }
        finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedLicenseContext;
        }
      }
    }
    else {
      // LicenseManager.Validate throws a LicenseException when the provider returns no license.
      // As4serverExtraValues.GetLicense returns null only for a null context, so in practice this
      // call usually gets back a JaN.
      lob = LicenseManager.Validate(typeof(As4server), this);
    }
	}

  /// <summary>
  /// Information about the component.  Click to visit the product web page.
  /// </summary>
  [Description("Information about the component. Click to visit the product web page.")]
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.IPWorksEDI.AboutAs4serverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
  public string About {
    // The getter returns a fixed build string and the setter discards whatever is assigned, so the
    // value shown in the property grid never changes.
    get { return "IPWorks EDI 2022 [Build 8797]"; }
    set {  }
  }

  /// <summary>
  /// Hidden from the property browser, although its content is still written by the designer
  /// serializer.
  /// </summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Runtime license key (derived automatically from the development license).")]
  public string RuntimeLicense {
    get {
		  // A key that is already stored and non-empty is returned unchanged. Otherwise a key is
		  // requested from Jai.o and cached in rtk for later reads.
		  if (rtk != null && rtk.Length > 0) return rtk;
		  else {
        try {
          // securitykey is passed by reference, but its value is not used after the call.
          int securitykey = 0;
          rtk = alviVia.Jai.o(85, typeof(As4server), ref securitykey);
        }
        catch (Exception) {
        }

        // If Jai.o threw or produced no key, callers get an empty string rather than null.
        return (rtk == null ? "" : rtk);
      }
    }

    set {
		  // Null and empty assignments are ignored and leave the current key in place.
		  if (value != null && value.Length > 0) {
        rtk = value;
	    }
	    // The string "-" clears the key. It is non-empty, so it is first stored by the check above
	    // and then replaced with null, which makes the next read request a fresh key from Jai.o.
	    if (value=="-") rtk = null;
    }
  }

	/// <summary>
	/// Runs Jai.u at most once per instance with the current key. rtk_pass is set only after that
	/// call returns, so if Jai.u throws, the next public call tries again.
	/// </summary>
	void RTKCheck() {
		if (rtk_pass) return;

	  alviVia.Jai.u(85, typeof(As4server), rtk);
		rtk_pass = true;
	}

  /// <summary>
  /// lob is set to null after disposal so that a repeated Dispose does not release the license
  /// twice. obj is not set to null, so a second Dispose reaches obj.Dispose again.
  /// </summary>
  private void MyDispose() {
    if (lob != null) {
      lob.Dispose();
      lob = null;
    }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// The finally block ensures Component.Dispose still runs, removing the component from its
  /// container and raising Disposed, even if releasing the license or the core object throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }
  /// <summary>
  /// Each event keeps its subscribers in a private delegate field, so the matching Fire method can
  /// check it for null and invoke it directly.
  /// </summary>
  private OnErrorHandler errorHandler;

  ///<summary>Information about errors during data delivery.</summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError {
    add { errorHandler += value; }
    remove { errorHandler -= value; }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description)
  {
    // With no subscriber, the method returns before building any args. Unlike the other Fire
    // methods, a failing Error handler is not passed to ReportEventError, which would only call
    // the same handler again; it goes straight to obj.TT.
    if (errorHandler == null) return;
    As4serverErrorEventArgs e = new As4serverErrorEventArgs() ;
    
    e.Charset = ((ewY)obj).H();
    e._ErrorCode = errorCode;
    e._Description = description;
    
		try {
		  // The call is marshalled only when an invoker is set and it is not the current thread's
		  // SynchronizationContext. In every other case the handler runs synchronously on the
		  // raising thread.
		  if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
			InvokeEvent(errorHandler, e);
		  } else errorHandler(this, e);
		}
    catch (Exception ex) {
      // Code -1 together with the handler's message lets the core tell a failure inside a handler
      // apart from its own errors.
      alviVia.ewr exc = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
      obj.TT(exc);
    }
  }
  private OnLogHandler logHandler;

  ///<summary>Fired with log information while processing a message.</summary>
  [Description("Fired with log information while processing a message.")]
  public event OnLogHandler OnLog {
    add { logHandler += value; }
    remove { logHandler -= value; }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireLog(string logType, string logMessage)
  {
    // Returns early when there is no subscriber, so logging adds nothing beyond the null check
    // unless someone listens.
    if (logHandler == null) return;
    As4serverLogEventArgs e = new As4serverLogEventArgs() ;
    
    e.Charset = ((ewY)obj).H();
    e._LogType = logType;
    e._LogMessage = logMessage;
    
		try {
		  if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
			InvokeEvent(logHandler, e);
		  } else logHandler(this, e);
		}
    catch (Exception ex) {
      // A failing Log handler is reported twice: first to any Error subscribers through
      // ReportEventError, then to the core through obj.TT. If ReportEventError itself throws,
      // obj.TT is not reached.
      alviVia.ewr exc = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
      ReportEventError(exc);
      obj.TT(exc);
    }
  }
  private OnRecipientInfoHandler recipientInfoHandler;

  ///<summary>Fired for each recipient certificate of the encrypted message.</summary>
  [Description("Fired for each recipient certificate of the encrypted message.")]
  public event OnRecipientInfoHandler OnRecipientInfo {
    add { recipientInfoHandler += value; }
    remove { recipientInfoHandler -= value; }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireRecipientInfo(string issuer, string serialNumber, string subjectKeyIdentifier, string encryptionAlgorithm)
  {
    // Runs once for each call, so a message with several recipient certificates produces several
    // separate args objects.
    if (recipientInfoHandler == null) return;
    As4serverRecipientInfoEventArgs e = new As4serverRecipientInfoEventArgs() ;
    
    e.Charset = ((ewY)obj).H();
    e._Issuer = issuer;
    e._SerialNumber = serialNumber;
    e._SubjectKeyIdentifier = subjectKeyIdentifier;
    e._EncryptionAlgorithm = encryptionAlgorithm;
    
		try {
		  if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
			InvokeEvent(recipientInfoHandler, e);
		  } else recipientInfoHandler(this, e);
		}
    catch (Exception ex) {
      alviVia.ewr exc = new alviVia.ewr(ex, -1, "An unhandled error occurred in the RecipientInfo event handler: " + ex.Message);
      ReportEventError(exc);
      obj.TT(exc);
    }
  }
  private OnSignerCertInfoHandler signerCertInfoHandler;

  ///<summary>This event is fired during verification of the signed message.</summary>
  [Description("This event is fired during verification of the signed message.")]
  public event OnSignerCertInfoHandler OnSignerCertInfo {
    add { signerCertInfoHandler += value; }
    remove { signerCertInfoHandler -= value; }
  }

  /// <summary>
  /// certEncoded is stored by reference in the args, not copied, so a handler sees the caller's own
  /// byte array.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireSignerCertInfo(string issuer, string serialNumber, string subjectKeyIdentifier, byte[] certEncoded)
  {
    if (signerCertInfoHandler == null) return;
    As4serverSignerCertInfoEventArgs e = new As4serverSignerCertInfoEventArgs() ;
    
    e.Charset = ((ewY)obj).H();
    e._Issuer = issuer;
    e._SerialNumber = serialNumber;
    e._SubjectKeyIdentifier = subjectKeyIdentifier;
    e._CertEncodedB = certEncoded;
    
		try {
		  if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
			InvokeEvent(signerCertInfoHandler, e);
		  } else signerCertInfoHandler(this, e);
		}
    catch (Exception ex) {
      alviVia.ewr exc = new alviVia.ewr(ex, -1, "An unhandled error occurred in the SignerCertInfo event handler: " + ex.Message);
      ReportEventError(exc);
      obj.TT(exc);
    }
  }
  private OnTokenAuthenticationHandler tokenAuthenticationHandler;

  ///<summary>Fired when the client makes use of UsernameToken authentication.</summary>
  [Description("Fired when the client makes use of UsernameToken authentication.")]
  public event OnTokenAuthenticationHandler OnTokenAuthentication {
    add { tokenAuthenticationHandler += value; }
    remove { tokenAuthenticationHandler -= value; }
  }

  /// <summary>
  /// password and accept are one-element arrays that act as in/out parameters, so each must hold at
  /// least one element. Element 0 seeds the args, and after the handlers run it receives their
  /// final values. For example, if accept[0] is false and a handler sets e.Accept = true, then
  /// accept[0] is true on return.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireTokenAuthentication(string user, string[] password, string passwordType, bool[] accept)
  {
    // With no subscriber, the method returns before the copy-back at the end, so both arrays keep
    // the values the caller passed in.
    if (tokenAuthenticationHandler == null) return;
    As4serverTokenAuthenticationEventArgs e = new As4serverTokenAuthenticationEventArgs() ;
    
    e.Charset = ((ewY)obj).H();
    e._User = user;
    e._Password = password[0];
    e._PasswordType = passwordType;
    e._Accept = accept[0];
    
		try {
		  if (invoker != null && !invoker.Equals(SynchronizationContext.Current)) {
			InvokeEvent(tokenAuthenticationHandler, e);
		  } else tokenAuthenticationHandler(this, e);
		}
    catch (Exception ex) {
      alviVia.ewr exc = new alviVia.ewr(ex, -1, "An unhandled error occurred in the TokenAuthentication event handler: " + ex.Message);
      ReportEventError(exc);
      obj.TT(exc);
    }
    // This runs after the catch block, so whatever a handler set before it threw is still copied
    // back, unless ReportEventError itself throws.
    password[0] = e._Password;
    accept[0] = e._Accept;
  }
  /// <summary>
  /// Raises Error directly on the current thread, bypassing InvokeThrough and leaving Charset
  /// unset. ErrorCode comes from ce.E() and Description from ce.P(). An exception thrown here
  /// escapes the calling Fire method's catch block.
  /// </summary>
  private void ReportEventError(alviVia.ewr ce) {
    if (errorHandler == null) return;
    As4serverErrorEventArgs e = new As4serverErrorEventArgs();
    e._ErrorCode = ce.E();
    e._Description = ce.P();
    errorHandler(this, e);
  }
    
    

  /// <summary>
  /// If set to a valid Control, all event calls are synchronized through it.
  /// </summary>
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    // Null is the default and means handlers run on whichever thread raised the event.
    get { return invoker; }
    set { invoker = value; }
  }

  /// <summary>
  /// Posts the handler call to invoker, then keeps calling ewz.F(syncObj, 10) until the posted
  /// callback sets finished. DynamicInvoke wraps a handler's exception in a
  /// TargetInvocationException; the inner exception is unwrapped and rethrown on this thread so
  /// that the Fire method's catch can report it. Holding syncObj means only one marshalled event
  /// runs at a time.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs)
  {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post(new SendOrPostCallback(
        delegate(object s) {
          try {
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }), null);

      while (!finished) {
        alviVia.ewz.F(syncObj, 10);
      }
      // The finally block in the callback sets finished even when the handler throws, so the loop
      // ends and the captured error can be rethrown here.
      if (handlerError != null) throw handlerError;
    }
  }

  ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Reads go through the ewY view of the core object and writes go through Tl, so the value is
    // held by the core object and not in a field of this class.
    get { return ((ewY)obj).M(); }
    set { obj.Tl(value); }
  }

  ///<summary>The agreement reference.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The agreement reference.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string AgreementRef {
    // Every property accessor from here on has this shape: forward to the core object and turn an
    // ewr into an IPWorksEDIAs4serverException, which takes its message, help link and HResult
    // from the ewr.
    get {
        try {
            return obj.Wa();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PB(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>Defines information about the originating party.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Defines information about the originating party.")]
  public EBPartyInfo AS4From {
    get {
        try {
            // Each read builds a new EBPartyInfo around the Bdd returned by the core object, and a
            // null Bdd becomes a null property value.
            Bdd retVal = obj.ac();
            return retVal != null ? new EBPartyInfo(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            // A null value is passed through as null; otherwise the Bdd wrapped by the EBPartyInfo
            // is handed to the core object.
            obj.Pj(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  /// <summary>
  /// Follows the designer's ShouldSerialize naming rule: AS4From is written only when it is
  /// non-null. Because it calls the getter, it can throw an IPWorksEDIAs4serverException.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAS4From()
  {
    return AS4From != null;
  }

  ///<summary>Defines information about the responding party.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("Defines information about the responding party.")]
  public EBPartyInfo AS4To {
    get {
        try {
            Bdd retVal = obj.aE();
            return retVal != null ? new EBPartyInfo(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pi(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeAS4To()
  {
    return AS4To != null;
  }

  ///<summary>A directory to hold information used for asynchronous receipt verification.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("A directory to hold information used for asynchronous receipt verification.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string AsyncReceiptInfoDir {
    get {
        try {
            return obj.ak();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pk(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The certificate with private key used for decryption.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The certificate with private key used for decryption.")]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate Certificate {
    get {
        try {
             // As with the party properties, each read creates a new Certificate wrapper, and a
             // null etP from the core object gives null.
             etP retVal = obj.av();
             return retVal != null ? new Certificate(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pn(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate()
  {
    return this.Certificate != null;
  }

  ///<summary>The Conversation Id of the message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The Conversation Id of the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ConversationId {
    get {
        try {
            return obj.aB();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PM(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The EDI data.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The EDI data.")]
  public EBDataList EDIData {
    get {
        try {
            // A new EBDataList is built around the core object's data on every read. This property
            // has no setter, so callers change the contents through the list itself.
            return new EBDataList(obj.aZ(), false);
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>The algorithm used to encrypt the EDI data.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("AES128GCM")]
  [Description("The algorithm used to encrypt the EDI data.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string EncryptionAlgorithm {
    get {
        try {
            return obj.ag();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pf(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>A collection of errors.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("A collection of errors.")]
  public EBErrorList Errors {
    get {
        try {
            // Each read returns a new EBErrorList wrapper around the collection returned by
            // obj.NM().
            return new EBErrorList(obj.NM(), false);
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>The directory to which incoming files are saved.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The directory to which incoming files are saved.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string IncomingDirectory {
    get {
        try {
            return obj.Sq();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.fj(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The receipt included with the request.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The receipt included with the request.")]
  [ReadOnly(true)]
  public EBReceipt IncomingReceipt {
    get {
        try {
            Bdt retVal = obj.Ng();
            return retVal != null ? new EBReceipt(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  /// <summary>
  /// Always false, so the read-only incoming receipt is never written out by the designer
  /// serializer.
  /// </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeIncomingReceipt()
  {
    return false;
  }

  ///<summary>The path to a directory for logging.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The path to a directory for logging.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string LogDirectory {
    get {
        try {
            return obj.Sd();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.fy(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The log file written.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The log file written.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public string LogFile {
    get {
        try {
            return obj.SU();
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>The unique Id of the message.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The unique Id of the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string MessageId {
    get {
        try {
            return obj.Na();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pt(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>A collection of message properties.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("A collection of message properties.")]
  public EBPropertyList MessageProperties {
    get {
        try {
            return new EBPropertyList(obj.Nk(), false);
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>The MPC (Message Partition Channel) from which files are requested.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The MPC (Message Partition Channel) from which files are requested.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string MPC {
    get {
        try {
            return obj.ar();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PP(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The original SOAP message used to verify the receipt.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The original SOAP message used to verify the receipt.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OriginalSOAPMessage {
    get {
        try {
            return obj.aO();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pe(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The original SOAP message Id used to verify the receipt.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The original SOAP message Id used to verify the receipt.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OriginalSOAPMessageId {
    get {
        try {
            return obj.aI();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PS(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The AS4 profile.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue(As4serverProfiles.ebpfStandard)]
  [Description("The AS4 profile.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public As4serverProfiles Profile {
    get {
        try {
            // The core object's int is cast straight to As4serverProfiles, and the setter casts
            // back with (int). Both directions depend on the enum's numeric values.
            return (As4serverProfiles) obj.ah();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PL((int) value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The receipt of a message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The receipt of a message.")]
  public EBReceipt Receipt {
    get {
        try {
            Bdt retVal = obj.Nq();
            return retVal != null ? new EBReceipt(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Ph(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeReceipt()
  {
    return Receipt != null;
  }

  ///<summary>The expected receipt reply mode.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue(As4serverReceiptReplyModes.rrmSync)]
  [Description("The expected receipt reply mode.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public As4serverReceiptReplyModes ReceiptReplyMode {
    get {
        try {
            // Same int-to-enum cast as Profile, here with As4serverReceiptReplyModes.
            return (As4serverReceiptReplyModes) obj.al();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Py((int) value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The public certificate used to encrypt files when sending.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The public certificate used to encrypt files when sending.")]
  public CertificateList RecipientCerts {
    get {
        try {
            // Returns a new CertificateList on each read and has no setter, so certificates are
            // changed through the list.
            return new CertificateList(obj.af(), false);
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>Specifies the RefToMessageId in the message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("Specifies the RefToMessageId in the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string RefToMessageId {
    get {
        try {
            return obj.NS();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pc(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

	/// <summary>
  /// The HTTP request to be processed.
  /// </summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [Description("The HTTP request to be processed.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	public byte[] RequestB {
    // RequestB and Request are two views of the same request buffer: both read it through obj.WE
    // and both write it through obj.GP.
    get {
        try {
            return obj.WE();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            // The caller's array is cloned, so changing it after the assignment does not affect
            // the stored request. Null is passed through as null.
            obj.GP(value != null ? (byte[])value.Clone() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The HTTP request to be processed.</summary>
  [Browsable(false)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The HTTP request to be processed.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string Request {
    get {
        try {
            // The bytes are decoded with the charset returned by the core object's H(), so the
            // same bytes can produce different strings under different charset settings.
            return alviVia.BSx.V(obj.WE(), ((ewY)obj).H());
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            // Encoded with the same charset that the getter uses to decode.
            obj.GP(alviVia.BSx.L(value, ((ewY)obj).H()));
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  /// <summary>
  /// A third way to set the request buffer, for when only part of the caller's array is wanted.
  /// Like the property setters and unlike the methods below, it does not call RTKCheck.
  /// </summary>
  public void SetRequest(byte[] value, int offset, int length) {
    try {
      obj.GP(alviVia.ewa.B(value, offset, length));
    }
    catch(alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }


  ///<summary>The HTTP headers in the AS4 request.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The HTTP headers in the AS4 request.")]
  public HeaderList RequestHeaders {
    get {
        try {
            // Each read returns a new HeaderList wrapper around the collection returned by
            // obj.R().
            return new HeaderList(obj.R(), false);
        }
        catch(alviVia.ewr _ex) {
            throw new IPWorksEDIAs4serverException(_ex);
        }
    }
  }

  ///<summary>The HTTP headers in the AS4 request.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The HTTP headers in the AS4 request.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string RequestHeadersString {
    get {
        try {
            return obj.n();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.X(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The service which acts on the message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/service")]
  [Description("The service which acts on the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string Service {
    get {
        try {
            return obj.NE();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pw(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The action within a service that acts on the message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("http://docs.oasis-open.org/ebxml-msg/as4/200902/action")]
  [Description("The action within a service that acts on the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ServiceAction {
    get {
        try {
            return obj.WM();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Pq(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The type of service.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("")]
  [Description("The type of service.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string ServiceType {
    get {
        try {
            return obj.NB();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PX(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>Signature algorithm to be used in the message.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DefaultValue("sha-256")]
  [Description("Signature algorithm to be used in the message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public string SignatureAlgorithm {
    get {
        try {
            return obj.Wg();
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PZ(value);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  ///<summary>The public certificate used to verify signatures.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The public certificate used to verify signatures.")]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SignerCert {
    get {
        try {
             etP retVal = obj.Wq();
             return retVal != null ? new Certificate(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.Gk(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSignerCert()
  {
    return SignerCert != null;
  }

  ///<summary>The certificate with private key used to sign messages and files.</summary>
  [Browsable(true)]
  [Category("AS4Server")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Description("The certificate with private key used to sign messages and files.")]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public Certificate SigningCert {
    get {
        try {
             etP retVal = obj.ay();
             return retVal != null ? new Certificate(retVal) : null;
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
    set {
        try {
            obj.PV(value != null ? value.Unwrap() : null);
        }
        catch(alviVia.ewr _ex) {
            IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
            throw _ipwex;
        }
    }
  }

  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCert()
  {
    return SigningCert != null;
  }

  ///<summary>
  ///Sets the value of a configuration setting for the component.
  ///</summary>
  ///<param name="configurationString">The configuration setting to be modified.</param>
  public string Config(string configurationString) {
    // Four query strings are answered here, before RTKCheck and without calling the core object;
    // for example, "BuildInfo" returns "22.0.8797", which matches the build shown in About. Any
    // other string, including null, falls through to the core object.
    if (configurationString == "NodeID") return alviVia.BhC.F();
    else if (configurationString == "BuildInfo") return "22.0.8797";
    else if (configurationString == "MajorVersion") return "22";
    else if (configurationString == "LicenseInfo") return alviVia.Jai.E(85, typeof(As4server), rtk, "");
    // TrimStart with an empty array strips leading white space, and the prefix test ignores case.
    // So "  usefipscompliantapi=true" triggers the Jai.E(rtk) call, while the bare query
    // "UseFIPSCompliantAPI" has no '=' and does not.
    if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      alviVia.Jai.E(rtk);
    RTKCheck();
    try {
      return obj.TO(configurationString);
    }
    catch (alviVia.ewr _ex) {
      IPWorksEDIAs4serverException _ipwex = new IPWorksEDIAs4serverException(_ex);
      throw _ipwex;
    }
  }

	///<summary>Processes events from the internal message queue.</summary>
  public void DoEvents() {
    // Each action method from here on follows the same pattern: run RTKCheck, make one call on the
    // core object, and turn an ewr into an IPWorksEDIAs4serverException.
    RTKCheck();
    try {
      obj.vc();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

	/// <summary>
	///Interrupts the current method.
	///</summary>
  public void Interrupt() {
    RTKCheck();
    try {
      obj.OZ();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

	/// <summary>
	///Parses the current request.
	///</summary>
  public void ParseRequest() {
    RTKCheck();
    try {
      obj.a();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

	/// <summary>
	///Reads the HTTP request.
	///</summary>
  public void ReadRequest() {
    RTKCheck();
    try {
      obj.g();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

	/// <summary>
	/// Reset the As4server.
	/// </summary>
  public void Reset() {
    RTKCheck();
    try {
      obj.vm();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

  public void SendAckResponse() {
    RTKCheck();
    try {
      obj.V();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

	/// <summary>
	///Sends the response to the client.
	///</summary>
  public void SendResponse() {
    RTKCheck();
    try {
      obj.L();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

  public void SetRequestStream(System.IO.Stream inputStream) {
    RTKCheck();
    try {
      // The cast is BSi's conversion from Stream, which wraps any stream that is not a view of a BSi.
      obj.Y((alviVia.BSi)inputStream);
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

  public void VerifyReceipt() {
    RTKCheck();
    try {
      obj.X();
    }
    catch (alviVia.ewr _ex) {
      throw new IPWorksEDIAs4serverException(_ex);
    }
  }

  /// <summary>
  /// Static and shared by all instances, because LicenseManager.UnlockContext must receive the same
  /// object that LockContext was given.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private License lob; // LicenseManager property object.
  private alviVia.AS4ServerI obj; // shared core object
  private object syncObj; // object to sync on
  private string rtk; // runtime license key
  /// <summary>
  /// Target context for InvokeEvent; stays null until InvokeThrough is set.
  /// </summary>
  private SynchronizationContext invoker;
  
  };
/// <summary>
/// Gets its message from ex.P() and its HelpLink from ex.F(). HResult copies ex.E() when that value
/// is negative and otherwise falls back to the constant -2147221504; for example, a code of -1
/// gives HResult -1, and a code of 5 gives the fallback.
/// </summary>
public class IPWorksEDIAs4serverException : System.ApplicationException {
  public IPWorksEDIAs4serverException(alviVia.ewr ex) : base(ex.P()) {
    base.HelpLink = ex.F();
    if (ex != null && ex.E() < 0) base.HResult = ex.E();
    else base.HResult = -2147221504;
  }
}
	/// <summary>
	/// At runtime, GetLicense returns a JaN built from the key saved in the license context and
	/// also copies that key into the instance's RuntimeLicense. When there is no saved key, or the
	/// mode is not runtime, it asks Jai.o for a key, saves any key it gets into the context, and
	/// returns JaN(null). It returns null only when context is null.
	/// </summary>
	internal sealed class As4serverExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			JaN nokLicense = null;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					// A SecurityException while reading the saved key is treated the same as
					// having no saved key.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if (key != null) {
					// The key is converted to bytes in the system default encoding with a trailing
					// NUL, so "abc" becomes four bytes, the last of them zero.
					nokLicense = new JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// The cast assumes the instance is an As4server, which holds for the Validate
					// calls in the As4server constructor because they pass this.
					As4server c = (As4server)instance;
					c.RuntimeLicense = key;
				}
				if (nokLicense != null)
					return nokLicense;
			}
			if (nokLicense == null) {
				string key = null;
				int res = 0;
				try {
					key = Jai.o(85, type, ref res);
				} catch (Exception) { }
				// Stores the key in the license context, where a later runtime call to
				// GetSavedLicenseKey for this type can read it back.
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new JaN(null);
		}
	}
}
