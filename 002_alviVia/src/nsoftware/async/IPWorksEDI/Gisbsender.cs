using System;
using System.ComponentModel;
using nsoftware.async.IPWorksEDI;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI {
  using alviVia;

	/// <summary>
	///   The component will connect to a GISB-compliant host and deliver GISB documents.
	/// </summary>
	[DefaultEvent("OnTransfer")]
	[LicenseProviderAttribute(typeof(GisbsenderExtraValues))] 
	public class Gisbsender : System.ComponentModel.Component, JgJ, ae {

		#region Private Helper Methods

		private static readonly object licenseManagerLock = new Object();

		private static object httpCtx = null;

		/// <summary>
		/// Any exception while getting the context is treated as "no context" and gives null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return (httpCtx != null) ? httpCtx : GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// This walks e and each InnerException in turn and throws the first TaskCanceledException
		/// it finds. If none is found it returns normally, and the caller goes on to wrap e itself.
		/// </summary>
		private void CheckCancelException(Exception e)
		{
			for (Exception ie = e; ie != null; ie = ie.InnerException)
			{
				if (ie is TaskCanceledException) throw ie;
			}
		}

		#endregion

	#region Constructors and Destructors

	 /// <summary>
	 /// Creates a new instance of the component.
	 /// </summary>
	 public Gisbsender() : this((System.ComponentModel.IContainer)null, null)
	 {
	 }

	 public Gisbsender(String rtk) : this((System.ComponentModel.IContainer)null, rtk)
	 {
	 }

	 /// <summary>
	 /// Creates a new instance of the component.
	 /// </summary>
	 public Gisbsender(System.ComponentModel.IContainer container) : this(container, null)
	 {
	 }

	/// <summary>
	/// The disposed flag is checked before each guard is awaited or released, because the
	/// SemaphoreSlim instances below are disposed together with the component.
	/// </summary>
	private bool disposed = false;
	private bool rtk_pass = false;
	/// <summary>
	/// Each semaphore is created with a count of 1, so it admits only one call at a time to its own
	/// public method.
	/// </summary>
	private readonly SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
	private readonly SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1, 1);
	private readonly SemaphoreSlim PostGuard = new SemaphoreSlim(1, 1);
	private readonly SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
	private readonly SemaphoreSlim SetPGPParamGuard = new SemaphoreSlim(1, 1);
	private readonly SemaphoreSlim SetUploadStreamGuard = new SemaphoreSlim(1, 1);
	 public Gisbsender(System.ComponentModel.IContainer container, String rtk) {
      if(container != null)
         container.Add(this);
	  
	 	// Defaults are pushed into the inner object at construction. They must match the
	 	// DefaultValue attributes on the properties, such as "1.6", 60 and the receipt strings, or
	 	// designer serialization will treat them as changed values.
	 	try {
            syncObj = new Object();
            obj = new AsyncGisbSenderEngine(this, syncObj);
            ((JY)obj).E("IPWorksEDI");
            ((JY)obj).C("8797");
            obj.E("");
            obj.S("");
            obj.M(false);
            obj.a("1.6");
            obj.cn("");
            obj.cM(new byte[] {});
            obj.ci("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5");
            obj.cE("");
            obj.cS("gisb-acknowledgement-receipt");
            obj.cF(new byte[] {});
            obj.z(false);
            obj.Da(0);
            obj.cj("");
            obj.cv(60);
            obj.gF("");
            obj.py("IPWorks EDI GISBSender Component - www.nsoftware.com");
	 	} catch (Jqo e) {}
	 	
	    // License resolution order: first JY.F(), then an explicit runtime key, then a web-hosted
	    // runtime with a temporary license context, and last the normal LicenseManager validation.
	    // Only the last branch stores a License in lob for disposal.
	    if(JY.F()) { rtk_pass = true; }
	    else if(rtk != null) { 
	    	this.rtk = rtk;
	    	RTKCheck();
	    }else if(GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) { 
	    	// The lock on the LicenseManager type, together with LockContext, keeps other threads
	    	// from seeing or replacing the temporary context. The finally block always restores
	    	// the previous context, even when Validate throws, which this branch ignores.
	    	lock(typeof(LicenseManager)) {
	    		System.ComponentModel.LicenseContext oldContext = LicenseManager.CurrentContext;
	    		try { 
	    			System.ComponentModel.LicenseManager.CurrentContext = new e();
	    			System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
	    			System.ComponentModel.LicenseManager.Validate(typeof(Gisbsender), this);
	    		} catch (Exception ex) {}
	    		finally { 
	    			System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
	    			System.ComponentModel.LicenseManager.CurrentContext = oldContext;
	    		}
	    	}
	    }else { lob = System.ComponentModel.LicenseManager.Validate(typeof(Gisbsender), this); }
	 }



	 /// <summary>
	 /// Information about the component. Click to visit the product web page.
	 /// </summary>
	 [Description("Information about the component. Click to visit the product web page.")]
	 [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
	 [ParenthesizePropertyName(true)]
	 [Editor("nsoftware.async.IPWorksEDI.AboutGisbsenderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	 public string About {
	 	// The version string is fixed, and the setter ignores any value so designer serialization
	 	// of the read-only About value has no effect.
	 	get { return "IPWorks EDI 2022 [Build 8797]"; }
	 	set {  }
	 }

   [Category("GISBSender")]
   [Description("Runtime license key (derived automatically from the development license).")]
   [DefaultValue("")]
   [Browsable(false)]
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
   public string RuntimeLicense {
    get {
	   // A key that was set or already resolved is returned at once. Otherwise one lookup is
	   // attempted, and any failure gives an empty string rather than an exception.
	   if(rtk != null && rtk.Length > 0) return rtk;
		try {
		   int c = 0;
		   rtk = M.G(97, typeof(Gisbsender), ref c);
		} catch (System.Exception e) {
		}
		return rtk != null ? rtk : "";
    } 
    // An empty or null value leaves the current key unchanged. The value "-" clears it, so the
    // getter will look it up again through M.G.
    set { if(value != null && value.Length > 0) rtk = value;  if(value == "-") rtk = null;}
   }

   /// <summary>
   /// The check runs at most once per instance, and rtk_pass stays true after it succeeds. If M.k
   /// throws, rtk_pass stays false and the check runs again on the next call.
   /// </summary>
   private void RTKCheck() {
   	  	if(!rtk_pass) {
   	    	M.k(97, typeof(Gisbsender), rtk);
   	    	rtk_pass = true;
   	  }
   }
	 

	
	/// <summary>
	/// lob is set to null after it is disposed, so repeated Dispose calls do not dispose the
	/// license twice. obj is not cleared, so its Dispose may be called more than once.
	/// </summary>
	private void MyDispose()
	{
		if (lob != null) { lob.Dispose(); lob = null; }
		if ((object)obj != null) obj.Dispose();
	}

	
	/// <summary>
	/// MyDispose runs on every call, but the guards are disposed only once, guarded by the disposed
	/// flag. base.Dispose is in a finally block so the container bookkeeping still happens if an
	/// inner dispose throws.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		try {
			MyDispose();
			if (!disposed) {
				disposed = true;
				ConfigGuard.Dispose();
				DoEventsGuard.Dispose();
				PostGuard.Dispose();
				ResetGuard.Dispose();
				SetPGPParamGuard.Dispose();
				SetUploadStreamGuard.Dispose();
			}
		} finally {
			base.Dispose( disposing );
		}
	}

	 #endregion

	#region Events

	private AsyncGisbSenderEngine obj;
	private object syncObj;
	private string rtk;
	private System.ComponentModel.License lob;

	private EventHandler<GisbsenderConnectedEventArgs>  _OnConnected;
	private EventHandler<GisbsenderDisconnectedEventArgs>  _OnDisconnected;
	private EventHandler<GisbsenderEndTransferEventArgs>  _OnEndTransfer;
	private EventHandler<GisbsenderErrorEventArgs>  _OnError;
	private EventHandler<GisbsenderHeaderEventArgs>  _OnHeader;
	private EventHandler<GisbsenderLogEventArgs>  _OnLog;
	private EventHandler<GisbsenderSetCookieEventArgs>  _OnSetCookie;
	private EventHandler<GisbsenderSSLServerAuthenticationEventArgs>  _OnSSLServerAuthentication;
	private EventHandler<GisbsenderSSLStatusEventArgs>  _OnSSLStatus;
	private EventHandler<GisbsenderStartTransferEventArgs>  _OnStartTransfer;
	private EventHandler<GisbsenderTransferEventArgs>  _OnTransfer;


	/// <summary>
	///   This event is fired immediately after a connection completes (or fails).
	/// </summary>
	/// <remarks>
	///   If the connection was made successfully StatusCode will be 0, otherwise it
	///   will be an error code and the Description parameter will contain a description
	///   of the error. 
	/// </remarks>
	[Description("This event is fired immediately after a connection completes (or fails).")]
	public event EventHandler<GisbsenderConnectedEventArgs> OnConnected
    {
		add { _OnConnected = (EventHandler<GisbsenderConnectedEventArgs>)Delegate.Combine(_OnConnected, value); }
		remove { _OnConnected = (EventHandler<GisbsenderConnectedEventArgs>)Delegate.Remove(_OnConnected, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireConnected(int statusCode, System.String description) {
      	if (_OnConnected != null)
		{	
			GisbsenderConnectedEventArgs e = new GisbsenderConnectedEventArgs();
			// Charset is taken from the inner object when the event fires, so string views of byte
			// fields follow the current setting.
			e.Charset = obj.j();
			e._StatusCode = statusCode;
			e._Description = description;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnConnected, e);
                 } else {
			 		 _OnConnected(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	// An exception from a handler is not allowed to escape into the transfer code. It
			 	// is wrapped with code -1, reported through OnError, and then handed to the inner
			 	// object with N, which decides how the running operation reacts.
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Connected event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired when a connection is closed.
	/// </summary>
	/// <remarks>
	///   This event is fired when a connection is closed, either by the server or by
	///   a call to Reset.
	///   			
	///   StatusCode and Description contain additional information about the
	///   disconnect.
	/// </remarks>
	[Description("This event is fired when a connection is closed.")]
	public event EventHandler<GisbsenderDisconnectedEventArgs> OnDisconnected
    {
		add { _OnDisconnected = (EventHandler<GisbsenderDisconnectedEventArgs>)Delegate.Combine(_OnDisconnected, value); }
		remove { _OnDisconnected = (EventHandler<GisbsenderDisconnectedEventArgs>)Delegate.Remove(_OnDisconnected, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireDisconnected(int statusCode, System.String description) {
      	if (_OnDisconnected != null)
		{	
			GisbsenderDisconnectedEventArgs e = new GisbsenderDisconnectedEventArgs();
			e.Charset = obj.j();
			e._StatusCode = statusCode;
			e._Description = description;
			 try {
				 // Events are marshalled only when a context is set and the current thread is not
				 // already running under it. Otherwise the handler is called directly, which
				 // avoids posting to its own context and waiting on itself.
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnDisconnected, e);
                 } else {
			 		 _OnDisconnected(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Disconnected event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired when a document finishes transferring.
	/// </summary>
	/// <remarks>
	///   The EndTransfer event is fired after a document has finished delivering. Direction
	///   indicates the direction of the transfer.
	/// </remarks>
	[Description("This event is fired when a document finishes transferring.")]
	public event EventHandler<GisbsenderEndTransferEventArgs> OnEndTransfer
    {
		add { _OnEndTransfer = (EventHandler<GisbsenderEndTransferEventArgs>)Delegate.Combine(_OnEndTransfer, value); }
		remove { _OnEndTransfer = (EventHandler<GisbsenderEndTransferEventArgs>)Delegate.Remove(_OnEndTransfer, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransfer(int direction) {
      	if (_OnEndTransfer != null)
		{	
			GisbsenderEndTransferEventArgs e = new GisbsenderEndTransferEventArgs();
			e.Charset = obj.j();
			e._Direction = direction;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnEndTransfer, e);
                 } else {
			 		 _OnEndTransfer(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   Information about errors during data delivery.
	/// </summary>
	/// <remarks>
	///   The event is fired in case of exceptional conditions during message processing.
	/// 
	///   ErrorCode is an integer indicating the error code, and Description is a string
	///   describing the error. If triggered by an underlying socket error, the ErrorCode
	///   will equal the SocketError received.
	/// </remarks>
	[Description("Information about errors during data delivery.")]
	public event EventHandler<GisbsenderErrorEventArgs> OnError
    {
		add { _OnError = (EventHandler<GisbsenderErrorEventArgs>)Delegate.Combine(_OnError, value); }
		remove { _OnError = (EventHandler<GisbsenderErrorEventArgs>)Delegate.Remove(_OnError, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, System.String description) {
      	if (_OnError != null)
		{	
			GisbsenderErrorEventArgs e = new GisbsenderErrorEventArgs();
			e.Charset = obj.j();
			e._ErrorCode = errorCode;
			e._Description = description;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnError, e);
                 } else {
			 		 _OnError(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	// Unlike the other Fire methods, there is no ReportEventError call here. Reporting
			 	// a failure in the Error handler back through OnError would call the same failing
			 	// handler again.
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Error event handler: " + ex2.Message);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired every time a header line comes in.
	/// </summary>
	/// <remarks>
	///   This event is fired once for each header line received from the remote host
	///   at the beginning of a response.
	/// </remarks>
	[Description("This event is fired every time a header line comes in.")]
	public event EventHandler<GisbsenderHeaderEventArgs> OnHeader
    {
		add { _OnHeader = (EventHandler<GisbsenderHeaderEventArgs>)Delegate.Combine(_OnHeader, value); }
		remove { _OnHeader = (EventHandler<GisbsenderHeaderEventArgs>)Delegate.Remove(_OnHeader, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireHeader(System.String field, System.String value) {
      	if (_OnHeader != null)
		{	
			GisbsenderHeaderEventArgs e = new GisbsenderHeaderEventArgs();
			e.Charset = obj.j();
			e._Field = field;
			e._Value = value;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnHeader, e);
                 } else {
			 		 _OnHeader(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Header event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   Fired with log information while processing a message.
	/// </summary>
	/// <remarks>
	///   LogType identifies the type of log entry and Message contains
	///   the trace.  
	///   
	///   LogType can have the following values:
	///   
	///   <table>
	///   <b>Log Event Types</b>
	///       <tr>
	///         <td class="GridHeader">Value</td>
	///         <td class="GridHeader">Description</td>
	///       </tr>
	///       <tr>
	///         <td>resource</td>
	///         <td>Information about a new system resource or method call.</td>
	///       </tr>
	///       <tr>
	///         <td>t2e</td>
	///         <td>Raw data traveling tier to external party or device.</td>
	///       </tr>
	///       <tr>
	///         <td>e2t</td>
	///         <td>Raw data traveling external party or device to tier.</td>
	///       </tr>
	///       <tr>
	///         <td>t2s</td>
	///         <td>Raw data traveling tier to datastore.</td>
	///       </tr>
	///       <tr>
	///         <td>s2t</td>
	///         <td>Raw data traveling datastore to tier.</td>
	///       </tr>
	///       <tr>
	///         <td>exception</td>
	///         <td>Information about an exception.</td>
	///       </tr>
	///       <tr>
	///         <td>warning</td>
	///         <td>Information about a warning.</td>
	///       </tr>
	///       <tr>
	///         <td>info</td>
	///         <td>General information purposely added by developer.</td>
	///       </tr>
	///       <tr>
	///         <td>reserved</td>
	///         <td>Did not assign type to entry.</td>
	///       </tr>
	///   </table>
	/// </remarks>
	[Description("Fired with log information while processing a message.")]
	public event EventHandler<GisbsenderLogEventArgs> OnLog
    {
		add { _OnLog = (EventHandler<GisbsenderLogEventArgs>)Delegate.Combine(_OnLog, value); }
		remove { _OnLog = (EventHandler<GisbsenderLogEventArgs>)Delegate.Remove(_OnLog, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireLog(System.String logType, byte[] logMessage) {
      	if (_OnLog != null)
		{	
			GisbsenderLogEventArgs e = new GisbsenderLogEventArgs();
			e.Charset = obj.j();
			e._LogType = logType;
			e._LogMessageB = logMessage;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnLog, e);
                 } else {
			 		 _OnLog(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Log event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired for every cookie set by the server.
	/// </summary>
	/// <remarks> 
	///   If non-persistent cookies are being used, Expires will be empty. 
	/// </remarks>
	[Description("This event is fired for every cookie set by the server.")]
	public event EventHandler<GisbsenderSetCookieEventArgs> OnSetCookie
    {
		add { _OnSetCookie = (EventHandler<GisbsenderSetCookieEventArgs>)Delegate.Combine(_OnSetCookie, value); }
		remove { _OnSetCookie = (EventHandler<GisbsenderSetCookieEventArgs>)Delegate.Remove(_OnSetCookie, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSetCookie(System.String name, System.String value, System.String expires, System.String domain, System.String path, bool secure) {
      	if (_OnSetCookie != null)
		{	
			GisbsenderSetCookieEventArgs e = new GisbsenderSetCookieEventArgs();
			e.Charset = obj.j();
			e._Name = name;
			e._Value = value;
			e._Expires = expires;
			e._Domain = domain;
			e._Path = path;
			e._Secure = secure;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnSetCookie, e);
                 } else {
			 		 _OnSetCookie(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the SetCookie event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   Fired after the server presents its certificate to the client.
	/// </summary>
	/// <remarks>
	///   This event is fired for informational purposes to report the server credentials.
	///   Credentials are usually checked by the provider, and CertEncoded, CertSubject, CertIssuer, and
	///   Status populated accordingly. An error should be thrown to reject the certificate.
	/// </remarks>
	[Description("Fired after the server presents its certificate to the client.")]
	public event EventHandler<GisbsenderSSLServerAuthenticationEventArgs> OnSSLServerAuthentication
    {
		add { _OnSSLServerAuthentication = (EventHandler<GisbsenderSSLServerAuthenticationEventArgs>)Delegate.Combine(_OnSSLServerAuthentication, value); }
		remove { _OnSSLServerAuthentication = (EventHandler<GisbsenderSSLServerAuthenticationEventArgs>)Delegate.Remove(_OnSSLServerAuthentication, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLServerAuthentication(byte[] certEncoded, System.String certSubject, System.String certIssuer, System.String status, bool[] accept) {
      	if (_OnSSLServerAuthentication != null)
		{	
			GisbsenderSSLServerAuthenticationEventArgs e = new GisbsenderSSLServerAuthenticationEventArgs();
			e.Charset = obj.j();
			e._CertEncodedB = certEncoded;
			e._CertSubject = certSubject;
			e._CertIssuer = certIssuer;
			e._Status = status;
			// The accept decision travels in a one-element array so the handler's choice can be
			// written back to the caller. The initial value comes from the caller, and the handler
			// may change e.Accept.
			e._Accept = accept[0];
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnSSLServerAuthentication, e);
                 } else {
			 		 _OnSSLServerAuthentication(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
			// This copy-back runs after the try/catch, so a handler that set Accept and then threw
			// still has its choice returned. When the event was marshalled, InvokeEvent has
			// already waited for the handler, so e holds its final value.
			accept[0] = e._Accept;
			
		}
	}

	/// <summary>
	///   Shows the progress of the secure connection.
	/// </summary>
	/// <remarks>
	///   This event is fired to indicate changes in the secure connection.
	/// </remarks>
	[Description("Shows the progress of the secure connection.")]
	public event EventHandler<GisbsenderSSLStatusEventArgs> OnSSLStatus
    {
		add { _OnSSLStatus = (EventHandler<GisbsenderSSLStatusEventArgs>)Delegate.Combine(_OnSSLStatus, value); }
		remove { _OnSSLStatus = (EventHandler<GisbsenderSSLStatusEventArgs>)Delegate.Remove(_OnSSLStatus, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSSLStatus(System.String message) {
      	if (_OnSSLStatus != null)
		{	
			GisbsenderSSLStatusEventArgs e = new GisbsenderSSLStatusEventArgs();
			e.Charset = obj.j();
			e._Message = message;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnSSLStatus, e);
                 } else {
			 		 _OnSSLStatus(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired when a document starts transferring (after the headers).
	/// </summary>
	/// <remarks>
	///   The StartTransfer event is fired after the headers of a
	///   document have been delivered. Direction indicates the direction of the transfer.
	/// </remarks>
	[Description("This event is fired when a document starts transferring (after the headers).")]
	public event EventHandler<GisbsenderStartTransferEventArgs> OnStartTransfer
    {
		add { _OnStartTransfer = (EventHandler<GisbsenderStartTransferEventArgs>)Delegate.Combine(_OnStartTransfer, value); }
		remove { _OnStartTransfer = (EventHandler<GisbsenderStartTransferEventArgs>)Delegate.Remove(_OnStartTransfer, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransfer(int direction) {
      	if (_OnStartTransfer != null)
		{	
			GisbsenderStartTransferEventArgs e = new GisbsenderStartTransferEventArgs();
			e.Charset = obj.j();
			e._Direction = direction;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnStartTransfer, e);
                 } else {
			 		 _OnStartTransfer(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	/// <summary>
	///   This event is fired while a document transfers (delivers document).
	/// </summary>
	/// <remarks>
	///   This event is fired while a document is delivered. Text contains a portion of 
	///   the document as it is being delivered.  Direction indicates if
	///   this information is being sent or received by the component.
	/// </remarks>
	[Description("This event is fired while a document transfers (delivers document).")]
	public event EventHandler<GisbsenderTransferEventArgs> OnTransfer
    {
		add { _OnTransfer = (EventHandler<GisbsenderTransferEventArgs>)Delegate.Combine(_OnTransfer, value); }
		remove { _OnTransfer = (EventHandler<GisbsenderTransferEventArgs>)Delegate.Remove(_OnTransfer, value); }
    }	
    
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      	if (_OnTransfer != null)
		{	
			GisbsenderTransferEventArgs e = new GisbsenderTransferEventArgs();
			e.Charset = obj.j();
			e._Direction = direction;
			e._BytesTransferred = bytesTransferred;
			e._PercentDone = percentDone;
			e._TextB = text;
			 try {
				 if ((invoker != null) && (invoker != SynchronizationContext.Current))
                 {
                     InvokeEvent(_OnTransfer, e);
                 } else {
			 		 _OnTransfer(this, e);
			 	 }
			 } catch (Exception ex2) {
			 	Jqo ex = new Jqo(ex2, -1, "An unhandled error occurred in the Transfer event handler: " + ex2.Message);
			 	ReportEventError(ex);
				obj.N(ex);
			}
		}
	}

	#region ReportEventError helper method

	/// <summary>
	/// This calls _OnError directly on the current thread, without InvokeThrough marshalling and
	/// without Charset, and does not catch exceptions. A throwing Error handler propagates to the
	/// caller of this method, which is inside the catch block of a Fire method.
	/// </summary>
	void ReportEventError(Jqo ce)  // reports error in an event
	{
		if (_OnError != null)
		{
			GisbsenderErrorEventArgs ee = new GisbsenderErrorEventArgs();
			ee._ErrorCode = ce.n();
			ee._Description = ce.S();
			_OnError(this, ee);
		}
	}
	#endregion

	 #endregion

	#region Properties

	/// <summary>
	///    If set to a valid Control, all event calls are synchronized through it.
	/// </summary>  
	[Browsable(true)]
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public SynchronizationContext InvokeThrough
	{
	    get 
	    {
	        return invoker;
	    }
	    set 
	    {
	        invoker = value;
	  	}
  	}
  	private SynchronizationContext invoker;

  	#region Invokers
  	/// <summary>
  	/// This marshals one event onto the InvokeThrough context and then blocks the raising thread
  	/// until the handler has run. Handlers can therefore write back into their event args, for
  	/// example Accept, before the firing method reads them. The lock on syncObj serializes these
  	/// hand-offs, so only one posted event is outstanding at a time.
  	/// </summary>
  	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
        lock (syncObj)
        {
            bool finished = false;
            Exception handlerError = null;
            invoker.Post(delegate(object obj)
            {
                try
                {
                    onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                }
                catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                finally
                {
                    // This is set in a finally block so the waiting thread is released even when
                    // the handler throws. DynamicInvoke wraps the handler's exception in a
                    // TargetInvocationException; its inner exception is rethrown here after the
                    // wait.
                    finished = true;
                }
            }, null);

            // This is a polling wait in steps of 10 rather than a signal. If the target context
            // never runs posted work, for example a UI thread that is itself blocked on this
            // component, the loop never ends.
            while (!finished)
            {
                Jq.I(syncObj, 10);
            }
            if (handlerError != null) throw handlerError;
        }
    }
    #endregion
             
   /// <summary>
   /// Gets or sets an object that can be used to synchronize access to this component.
   /// </summary>
	[Browsable(false)] 
   [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
   [Description("Gets or sets an object that can be used to synchronize access to this component.")]
   public Object SyncRoot {
      get { return ((JY)obj).k(); }
      set { obj.T(value); }
   }


	/// <summary>
	///   This property includes a collection of cookies.
	/// </summary>
	/// <remarks>
	///   This property includes a collection of cookies.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("GISBSender")]
	[Description("This property includes a collection of cookies.")]
	public HTTPCookieList Cookies {
		get {
			try {
				// Every get returns a new wrapper around the inner list. The false argument is
				// passed to each wrapper in the same way, and changes go through to the inner
				// object.
				return new HTTPCookieList(obj.cu(), false);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Collection of extra data elements for the outgoing request.
	/// </summary>
	/// <remarks>
	///   Collection of extra data elements for the outgoing request.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("GISBSender")]
	[Description("Collection of extra data elements for the outgoing request.")]
	public GISBElementList DataElements {
		get {
			try {
				return new GISBElementList(obj.gR(), false);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The identity of the sending system.
	/// </summary>
	/// <remarks>
	///   This property is used by the sender and receiver to identify who the message is from.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The identity of the sending system.")]
	public string DataFrom {
		get {
			try {
				return obj.g();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.E(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The identity of the receiving system.
	/// </summary>
	/// <remarks>
	///   This property is used by the sender and receiver to identify who the message is to.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The identity of the receiving system.")]
	public string DataTo {
		get {
			try {
				return obj.R();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.S(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Whether or not to encrypt the data.
	/// </summary>
	/// <remarks>
	///   If EncryptData is set to true, the component will encrypt the data in OutgoingData with the
	///   EncryptionCert.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(false)]
	[Category("GISBSender")]
	[Description("Whether or not to encrypt the data.")]
	public bool EncryptData {
		get {
			try {
				return obj.S();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.M(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}


	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("GISBSender")]
	[Description("A set of properties related to firewall access.")]
	public Firewall Firewall {
		get {
			try {
				// A null inner object gives a null Firewall, and ShouldSerializeFirewall then
				// leaves it out of designer code.
				hP val = obj.tE();
				return val != null ?  new Firewall(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.DK(value == null ? null : value.Unwrap());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeFirewall() {
		return this.Firewall != null;
	}


	/// <summary>
	///   The EDI Payload of the message.
	/// </summary>
	/// <remarks>
	///   The EDI Payload of the message.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("GISBSender")]
	[Description("The EDI Payload of the message.")]
	public GISBData GISBData {
		get {
			try {
				JBt val = obj.o();
				return val != null ?  new GISBData(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.F(value == null ? null : value.Unwrap());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeGISBData() {
		return this.GISBData != null;
	}

	/// <summary>
	///   The version of GISB/NAESB being used.
	/// </summary>
	/// <remarks>
	///   Specifies what version of GISB/NAESB to use for delivery.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("1.6")]
	[Category("GISBSender")]
	[Description("The version of GISB/NAESB being used.")]
	public string GISBVersion {
		get {
			try {
				return obj.C();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.a(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
	/// </summary>
	/// <remarks>
	///   If empty, the default IP interface will be used.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
	public string LocalHost {
		get {
			try {
				return obj.AQ();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.bK(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The path to a directory for logging.
	/// </summary>
	/// <remarks>
	///   The path to a folder where logs will be placed. If LogDirectory
	///   is not set, logs will be placed in the application's current directory.  
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The path to a directory for logging.")]
	public string LogDirectory {
		get {
			try {
				return obj.u();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cn(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The log file written.
	/// </summary>
	/// <remarks>
	///   The log file that the transport wrote to.  Log files are automatically written to LogDirectory and named based 
	///   upon application name, Application.ProductName.  If Application.ProductName is not defined, the name of the application's 
	///   executable file and its extension will be used.
	///   
	/// </remarks>
	[Browsable(true)]
	[Description("The log file written.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[ReadOnly(true)]
	public string LogFile {
		get {
			try {
				return obj.a();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   This property includes a set of properties related to proxy access.
	/// </summary>
	/// <remarks>
	///   This property includes a set of properties related to proxy access.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("GISBSender")]
	[Description("This property includes a set of properties related to proxy access.")]
	public Proxy Proxy {
		get {
			try {
				uK val = obj.sK();
				return val != null ?  new Proxy(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.gw(value == null ? null : value.Unwrap());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeProxy() {
		return this.Proxy != null;
	}

	/// <summary>
	///   Public keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts binary raw data in byte format for the public keyring.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("GISBSender")]
	[Description("Public keyring data.")]
	public byte[] PublicKeyringDataB {
		get {
			try {
				return obj.gC();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				// The array is cloned, so later changes to the caller's buffer do not change the
				// stored keyring.
				obj.cM(value == null ? null : (byte[])value.Clone());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Public keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts ASCII armored raw data in string format for the public keyring.
	///   For MIME formatted messages, this property should be used rather than PublicKeyringData.
	/// </remarks>
	[Browsable(true)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("Public keyring data.")]
	public string PublicKeyringData {
		get {
			try {
				// The string forms convert between the stored bytes and text using the component's
				// current Charset, so the string and byte properties share the same storage.
				return Joz.Y(obj.gC(), obj.j());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cM(Joz.j(value, obj.j()));
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Public keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts binary raw data in byte format for the public keyring.
	/// </remarks>
	public void SetPublicKeyringData(byte[] value, int offset, int length) {
		try {
			// Only value[offset .. offset+length) is passed on, as a fresh copy made by JqY.S. For
			// example, offset 4 with length 10 stores bytes 4 to 13.
			obj.cM(JqY.S(value, offset, length));
		} catch(Jqo e) {
			throw new IPWorksEDIGisbsenderException(e);
		}
	}

	/// <summary>
	///   [1.6] Used to indicate the security options requested for the receipt.
	/// </summary>
	/// <remarks>
	///   [1.6] Used to indicate the security options requested for the receipt.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5")]
	[Category("GISBSender")]
	[Description("[1.6] Used to indicate the security options requested for the receipt.")]
	public string ReceiptSecurity {
		get {
			try {
				return obj.n();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.ci(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   [1.6] Indicates the protocol used to sign the receipt.
	/// </summary>
	/// <remarks>
	///   [1.6] Indicates the protocol used to sign the receipt.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("[1.6] Indicates the protocol used to sign the receipt.")]
	[ReadOnly(true)]
	public string ReceiptSigningProtocol {
		get {
			try {
				return obj.gk();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   [1.6] Used to request a receipt.
	/// </summary>
	/// <remarks>
	///   [1.6] Used to request a receipt.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("[1.6] Used to request a receipt.")]
	public string ReceiptTo {
		get {
			try {
				return obj.F();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cE(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   [1.6] The type of receipt requested.
	/// </summary>
	/// <remarks>
	///   [1.6] The type of receipt requested.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("gisb-acknowledgement-receipt")]
	[Category("GISBSender")]
	[Description("[1.6] The type of receipt requested.")]
	public string ReceiptType {
		get {
			try {
				return obj.w();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cS(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The HTTP headers provided for the Response .
	/// </summary>
	/// <remarks>
	///   If ResponseMode is set to rmResponseAndHeaders, the HTTP headers provided in the Response are exposed in this property.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The HTTP headers provided for the Response .")]
	[ReadOnly(true)]
	public string ReplyHeaders {
		get {
			try {
				return obj.gp();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The status of the request.
	/// </summary>
	/// <remarks>
	///   The status of the request.
	///   
	///   After the component completes the call, it will evaluate this property and return
	///   the status of the call using the status parameter of the OnConnected or OnDisconnected
	///   event. Calls are said to be successful if status is "ok".
	///   
	///   Potential values are:
	///   
	///   ok The dispatch succeeded: 'http code'.  
	///   failed The dispatch failed: 'http code'.  
	///   Any other value is a gateway-specific error message.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("ok")]
	[Category("GISBSender")]
	[Description("The status of the request.")]
	[ReadOnly(true)]
	public string RequestStatus {
		get {
			try {
				return obj.gb();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The response returned from the server.
	/// </summary>
	/// <remarks>
	///   The response returned from the server.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("GISBSender")]
	[Description("The response returned from the server.")]
	[ReadOnly(true)]
	public byte[] ResponseContentB {
		get {
			try {
				return obj.gg();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The response returned from the server.
	/// </summary>
	/// <remarks>
	///   The response returned from the server.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The response returned from the server.")]
	public string ResponseContent {
		get {
			try {
				// This decodes the same bytes as ResponseContentB with the current Charset.
				// Changing Charset after a response changes the text returned here.
				return Joz.Y(obj.gg(), obj.j());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Secret keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts binary raw data in byte format for the secret keyring.
	/// </remarks>
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("GISBSender")]
	[Description("Secret keyring data.")]
	public byte[] SecretKeyringDataB {
		get {
			try {
				return obj.gq();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				// The array is cloned for the same reason as PublicKeyringDataB, so the caller's
				// buffer can be reused after assignment.
				obj.cF(value == null ? null : (byte[])value.Clone());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Secret keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts ASCII armored raw data in string format for the secret keyring.
	///   For MIME formatted messages, this property should be used rather than SecretKeyringData.
	/// </remarks>
	[Browsable(true)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("Secret keyring data.")]
	public string SecretKeyringData {
		get {
			try {
				return Joz.Y(obj.gq(), obj.j());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cF(Joz.j(value, obj.j()));
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Secret keyring data.
	/// </summary>
	/// <remarks>
	///   This property accepts binary raw data in byte format for the secret keyring.
	/// </remarks>
	public void SetSecretKeyringData(byte[] value, int offset, int length) {
		try {
			obj.cF(JqY.S(value, offset, length));
		} catch(Jqo e) {
			throw new IPWorksEDIGisbsenderException(e);
		}
	}

	/// <summary>
	///   Whether or not to sign the data.
	/// </summary>
	/// <remarks>
	///   Whether or not to sign the data.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(false)]
	[Category("GISBSender")]
	[Description("Whether or not to sign the data.")]
	public bool SignData {
		get {
			try {
				return obj.i();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.z(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.
	/// </summary>
	/// <remarks>
	///   This property specifies the client certificate's public key, which is used to decide to accept the Server's certificate. 
	///   If the public key in Server's certificate matches that of this certificate, Server's certificate is accepted; using a matching key-pair
	///   algorithm (such as public key cryptography).
	///   
	///   Without specifying this property, the component would attempt to validate the certificate.
	///   
	///   
	///   By default this property is empty.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Category("GISBSender")]
	[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
	public Certificate SSLAcceptServerCert {
		get {
			try {
				No val = obj.bZ();
				return val != null ?  new Certificate(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.bb(value == null ? null : value.Unwrap());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLAcceptServerCert() {
		return SSLAcceptServerCert != null;
	}

	/// <summary>
	///   The certificate to be used during SSL negotiation.
	/// </summary>
	/// <remarks>
	/// If the server requests a client certificate for authentication, the
	/// certificate supplied for this field will be used.
	/// 
	///   
	///   By default this property is empty.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Category("GISBSender")]
	[Description("The certificate to be used during SSL negotiation.")]
	public Certificate SSLCert {
		get {
			try {
				No val = obj.As();
				return val != null ?  new Certificate(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.bA(value == null ? null : value.Unwrap());
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLCert() {
		return SSLCert != null;
	}

	/// <summary>
	///   This specifies the SSL/TLS implementation to use.
	/// </summary>
	/// <remarks>
	///   This specifies the SSL/TLS implementation to use. It may be either sslpAutomatic (the default), sslpPlatform, or 
	///   sslpIPWorks. The SSL/TLS implementation determines what versions of the TLS protocol are supported and which cipher sets can be used.
	///   
	///   If set to sslpAutomatic (the default), the component will detect the best implementation to use, based on the version of your license key. If it 
	///   is a Windows or Linux license key, the component will use sslpPlatform. If it is not, the component will use sslpIPWorks.
	///   
	///   The sslpPlatform setting instructs the component to use the SSL/TLS implementation built into the operating system. This implementation is written 
	///   by Microsoft. The advantage of using sslpPlatform is that the cipher sets available and the SSL/TLS versions supported will naturally adjust as the
	///   operating system configuration changes. Additionally, the SSL/TLS implementation will automatically receive updates as Microsoft releases OS patches.
	///   sslpPlatform is supported only on Windows and Linux platforms. 
	///   
	///   The sslpIPWorks setting instructs the component to use its own SSL/TLS software implementation. The advantage of using sslpIPWorks is that the SSL-level details 
	///   of SSL communication are the same across all platforms, operating system versions, and operating system configurations. This can be very useful for testing, and 
	///   validating network protocol transactions against the component. 
	///   
	///   The component's software implementation supports RSA, DES, 3DES, TLS V1.0, TLS V1.1, TLS V1.2, SSL V3, RC4, and can be purchased separately. (sslpIPWorks cannot 
	///   be used on a cloud or mobile platform).
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(GisbsenderSSLProviders.sslpAutomatic)]
	[Category("GISBSender")]
	[Description("This specifies the SSL/TLS implementation to use.")]
	public GisbsenderSSLProviders SSLProvider {
		get {
			try {
				// The inner value is cast to the enum without a check, so an int outside the
				// defined members comes back as an undefined enum value.
				return (GisbsenderSSLProviders) obj.Fz();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.Da((int) value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The server certificate for the last established connection.
	/// </summary>
	/// <remarks>
	///   After the secure connection has been established, this property will contain the server's
	///   certificate. It may be examined to determine intermediate certificate specifics.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("GISBSender")]
	[Description("The server certificate for the last established connection.")]
	[ReadOnly(true)]
	public Certificate SSLServerCert {
		get {
			try {
				No val = obj.Ab();
				return val != null ?  new Certificate(val) : null;
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}
	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSSLServerCert() {
		// The server certificate is produced at run time by a connection, so it is never written
		// into designer code.
		return false;
	}

	/// <summary>
	///   The subject of the message.
	/// </summary>
	/// <remarks>
	///   The subject of the message. If blank, no subject header will be sent.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The subject of the message.")]
	public string Subject {
		get {
			try {
				return obj.gd();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cj(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   A timeout for the component.
	/// </summary>
	/// <remarks>
	///   This property determines when actions that do not complete will time out.
	///   
	///   The value of this property represents the length of time (in seconds) to wait before
	///   the event is canceled.
	///   
	///   When used with blocking actions, this property causes the method to return control back to the
	///   caller if the action is not completed within the specified timeframe.
	///   
	///   When used with non-blocking actions, the method will return immediately; however, the
	///   action will be automatically canceled if it does not complete within the specified
	///   timeframe.  When the action is canceled, the appropriate end event (e.g.
	///   EndTransfer, Disconnected) will be fired to notify the caller.
	///   
	///   In either case, the event that caused the return (or cancellation) will fire, notifying
	///   the caller that the event completed, and what the result was. 
	///   
	///    
	///   The default value for the Timeout property is 60 seconds.
	///   
	///   If the timeout expires, and KeepAlive was used to open the connection, the connection
	///   will be closed regardless.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(60)]
	[Category("GISBSender")]
	[Description("A timeout for the component.")]
	public int Timeout {
		get {
			try {
				return ((Md)obj).k();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.cv(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The transaction ID of the message.
	/// </summary>
	/// <remarks>
	///   The transaction ID of the current message.
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The transaction ID of the message.")]
	[ReadOnly(true)]
	public string TransactionId {
		get {
			try {
				return obj.L();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   The URL to post to.
	/// </summary>
	/// <remarks>
	///   Specifies the URL where the data will be sent.  
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Category("GISBSender")]
	[Description("The URL to post to.")]
	public string URL {
		get {
			try {
				return obj.sh();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.gF(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	/// <summary>
	///   Information about the user agent.
	/// </summary>
	/// <remarks> 
	///   Information about the user agent. For informational purposes only. 
	/// </remarks>
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("IPWorks EDI GISBSender Component - www.nsoftware.com")]
	[Category("GISBSender")]
	[Description("Information about the user agent.")]
	public string UserAgent {
		get {
			try {
				return obj.sT();
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
		set {
			try {
				obj.py(value);
			} catch(Jqo e) {
				throw new IPWorksEDIGisbsenderException(e);
			}
		}
	}

	 #endregion

	#region Methods



	async public System.Threading.Tasks.Task<string> Config(string configurationString)
	{
		return await Config(configurationString, System.Threading.CancellationToken.None);
	}

	async public System.Threading.Tasks.Task<string> Config(string configurationString, CancellationToken cancellationToken)
	{
		// These keys are answered locally before the license check and before the guard, so they
		// work even without a valid runtime license. Any other string, including null, falls
		// through to the inner object.
		if (configurationString == "NodeID") return wB.a();
		if (configurationString == "BuildInfo") return "22.0.8797";
		if (configurationString == "MajorVersion") return "22";
		if (configurationString == "LicenseInfo") return M.W(97, typeof(Gisbsender), rtk, "");
		// A UseFIPSCompliantAPI setting is recognized only when it has an '=' after at least one
		// character. M.N is called with the current key before the setting is also passed on to
		// the inner object below.
		if ((configurationString != null) && (configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase))
			&& (configurationString.IndexOf('=') > 0))
			M.N(rtk);
		

		// The license check runs before the guard is awaited, so an unlicensed call fails without
		// waiting on the semaphore.
		RTKCheck();
		// The guard is awaited only while the component is not disposed, because the semaphores
		// are disposed with it. Each public method has its own guard, so two Config calls queue
		// behind each other, but a Config and a Post may still run at the same time on the shared
		// inner object.
		if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
		try {
			((JY)obj).n(cancellationToken);
			String ret = await obj.U(configurationString);
			return ret;
		} catch (Jqo e) {
			// A TaskCanceledException anywhere in the inner-exception chain is rethrown as it
			// stands. Callers then see a normal cancellation rather than an
			// IPWorksEDIGisbsenderException, and every other Jqo is still wrapped.
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			((JY)obj).n(CancellationToken.None);
			// The release repeats the disposed test so a semaphore that was disposed while the
			// call ran is never touched. This finally block runs even when the wait above was
			// cancelled, so a cancelled wait can reach this line without having entered.
			if (!disposed) ConfigGuard.Release();
		}
	}


	async public System.Threading.Tasks.Task DoEvents()
	{
		await DoEvents(System.Threading.CancellationToken.None);
	}

	async public System.Threading.Tasks.Task DoEvents(CancellationToken cancellationToken)
	{	
		RTKCheck();
		if (!disposed) await DoEventsGuard.WaitAsync(cancellationToken);
		try {
			obj.n(cancellationToken);
			await obj.m();
		} catch (Jqo e) {
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			obj.n(CancellationToken.None);
			if (!disposed) DoEventsGuard.Release();
		}
	}

	async public System.Threading.Tasks.Task Post()
   	{
		await Post(System.Threading.CancellationToken.None);
	}

	/// <summary>
	/// Post delivers the configured GISB document under PostGuard. Events fire during the call,
	/// possibly marshalled through InvokeThrough.
	/// </summary>
	async public System.Threading.Tasks.Task Post(CancellationToken cancellationToken)
	{	
		RTKCheck();
		if (!disposed) await PostGuard.WaitAsync(cancellationToken);
		try {
			obj.n(cancellationToken);
			await obj.gu();
		} catch (Jqo e) {
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			obj.n(CancellationToken.None);
			if (!disposed) PostGuard.Release();
		}
	}

	async public System.Threading.Tasks.Task Reset()
	{
		await Reset(System.Threading.CancellationToken.None);
	}

	/// <summary>
	/// Reset runs under its own guard and can therefore overlap a Post in progress.
	/// </summary>
	async public System.Threading.Tasks.Task Reset(CancellationToken cancellationToken)
	{	
		RTKCheck();
		if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
		try {
			obj.n(cancellationToken);
			await obj.U();
		} catch (Jqo e) {
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			obj.n(CancellationToken.None);
			if (!disposed) ResetGuard.Release();
		}
	}

	async public System.Threading.Tasks.Task SetPGPParam(string name, string value)
   	{
		await SetPGPParam(name, value, System.Threading.CancellationToken.None);
	}

	async public System.Threading.Tasks.Task SetPGPParam(string name, string value, CancellationToken cancellationToken)
	{	
		RTKCheck();
		if (!disposed) await SetPGPParamGuard.WaitAsync(cancellationToken);
		try {
			obj.n(cancellationToken);
			await obj.S(name, value);
		} catch (Jqo e) {
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			obj.n(CancellationToken.None);
			if (!disposed) SetPGPParamGuard.Release();
		}
	}

	async public System.Threading.Tasks.Task SetUploadStream(System.IO.Stream uploadStream)
   	{
		await SetUploadStream(uploadStream, System.Threading.CancellationToken.None);
	}

	async public System.Threading.Tasks.Task SetUploadStream(System.IO.Stream uploadStream, CancellationToken cancellationToken)
	{	
		RTKCheck();
		if (!disposed) await SetUploadStreamGuard.WaitAsync(cancellationToken);
		try {
			obj.n(cancellationToken);
			// The cast is JaJ's conversion from Stream, which wraps any stream that is not a view of a JaJ.
			await obj.a((JaJ)uploadStream);
		} catch (Jqo e) {
			CheckCancelException(e);
			throw new IPWorksEDIGisbsenderException(e);
		}
		finally {
			obj.n(CancellationToken.None);
			if (!disposed) SetUploadStreamGuard.Release();
		}
	}

	#endregion

 }
}
