/*
 * Wraps a message engine held in obj as a designer-ready component that builds RNIF messages and
 * sends them over HTTP or HTTPS. The constructor creates the engine with a shared lock object,
 * seeds it with a fixed set of starting values, and then validates a license by one of three
 * paths. Almost every property is a thin get/set pass-through to the engine that rethrows engine
 * ewr exceptions as IPWorksEDIRnifsenderException. The public Fire* methods turn raw callback
 * values into event arguments, can marshal the handler call onto the InvokeThrough context, and
 * route handler failures to OnError and back to the engine. Post, Reset, ResetHeaders,
 * SetRequestHeader and most Config calls run RTKCheck before they reach the engine.
 */
using System;
using System.ComponentModel;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDI {				
	// 
	// Builds 3rd party RNIF messages for delivery to another RosettaNet provider using the HTTP or HTTPS protocol.
	// 
	[LicenseProviderAttribute(typeof(nsoftware.IPWorksEDI.RnifsenderExtraValues)),
	DefaultEvent("OnTransfer")]
	public class Rnifsender : System.ComponentModel.Component, alviVia.BiC, alviVia.eNw {
	
		/// <summary>
		/// Each delegate type pairs the sender with its own event-argument class. The matching
		/// private fields below hold the combined subscriber lists that the Fire* methods invoke.
		/// </summary>
		public delegate void OnConnectedHandler(object sender, RnifsenderConnectedEventArgs e);
		public delegate void OnDisconnectedHandler(object sender, RnifsenderDisconnectedEventArgs e);
		public delegate void OnEndTransferHandler(object sender, RnifsenderEndTransferEventArgs e);
		public delegate void OnErrorHandler(object sender, RnifsenderErrorEventArgs e);
		public delegate void OnHeaderHandler(object sender, RnifsenderHeaderEventArgs e);
		public delegate void OnRedirectHandler(object sender, RnifsenderRedirectEventArgs e);
		public delegate void OnSSLServerAuthenticationHandler(object sender, RnifsenderSSLServerAuthenticationEventArgs e);
		public delegate void OnSSLStatusHandler(object sender, RnifsenderSSLStatusEventArgs e);
		public delegate void OnSetCookieHandler(object sender, RnifsenderSetCookieEventArgs e);
		public delegate void OnStartTransferHandler(object sender, RnifsenderStartTransferEventArgs e);
		public delegate void OnTransferHandler(object sender, RnifsenderTransferEventArgs e);
		
		/// <summary>
		/// Passed to both LicenseManager.LockContext and UnlockContext. UnlockContext only releases
		/// a lock taken with the same key object, so one static instance is shared by every
		/// Rnifsender.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static, so all instances share it. GetHttpContext returns it in preference to
		/// GetHttpContextBase whenever it is non-null.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// The constructor creates the engine, nearly every property and method forwards to it, and
		/// MyDispose disposes it. It stays null if its own constructor throws an ewr, because the
		/// constructor's catch swallows that exception.
		/// </summary>
		private alviVia.SyncRnifSenderEngine obj;
		/// <summary>
		/// Handed to the engine at construction and also locked by InvokeEvent, so the engine and
		/// the event-marshalling code hold the same monitor reference.
		/// </summary>
		private object syncObj;

		/// <summary>
		/// The runtime license string. It is set from the constructor argument or the
		/// RuntimeLicense setter, filled lazily by the RuntimeLicense getter, and passed to Jai by
		/// RTKCheck and Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the License returned by LicenseManager.Validate on the plain validation path.
		/// MyDispose disposes and clears it. It stays null on the other two licensing paths.
		/// </summary>
		private System.ComponentModel.License lob;

		/// <summary>
		/// Backing fields for the events, one per event. Each is null while nothing is subscribed,
		/// and every Fire* method tests for that before doing any work. Each field is replaced only
		/// through the compare-exchange loops in the event accessors.
		/// </summary>
		private nsoftware.IPWorksEDI.Rnifsender.OnConnectedHandler uog;
		private nsoftware.IPWorksEDI.Rnifsender.OnDisconnectedHandler uoh;
		private nsoftware.IPWorksEDI.Rnifsender.OnEndTransferHandler uoi;
		private nsoftware.IPWorksEDI.Rnifsender.OnErrorHandler uoj;
		private nsoftware.IPWorksEDI.Rnifsender.OnHeaderHandler uok;
		private nsoftware.IPWorksEDI.Rnifsender.OnRedirectHandler uol;
		private nsoftware.IPWorksEDI.Rnifsender.OnSetCookieHandler uom;
		private nsoftware.IPWorksEDI.Rnifsender.OnSSLServerAuthenticationHandler uon;
		private nsoftware.IPWorksEDI.Rnifsender.OnSSLStatusHandler uoo;
		private nsoftware.IPWorksEDI.Rnifsender.OnStartTransferHandler uop;
		private nsoftware.IPWorksEDI.Rnifsender.OnTransferHandler uoq; 

      /// <summary>
      /// Returns httpCtx when it is set and otherwise asks GetHttpContextBase. Any exception from
      /// either is caught and turned into null, so the constructor only has to compare the result
      /// with null.
      /// </summary>
      private static object GetHttpContext()
      {
         try
         {
            return httpCtx ?? GetHttpContextBase();
         }
		   catch
         {
            return null;
         }
      }

      /// <summary>
      /// As shown this returns null, so GetHttpContext gives a non-null value only when httpCtx
      /// holds one.
      /// </summary>
      private static object GetHttpContextBase()
      {
         return null;
      }


		/// <summary>
		/// Set once RTKCheck has completed without throwing. This makes RTKCheck a one-time check
		/// per instance, however many public methods are called afterwards.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// Chains to the (container, rtk) constructor with no container and no runtime license, so
		/// licensing uses one of the LicenseManager paths.
		/// </summary>
		public Rnifsender() : this((System.ComponentModel.IContainer) null) {}

        /// <summary>
        /// Chains with a null container. A non-null rtk selects the runtime-license path in the
        /// main constructor.
        /// </summary>
        public Rnifsender(string rtk) : this(null, rtk) {}

		/// <summary>
		/// Chains with a null rtk, so licensing goes through LicenseManager. A non-null container
		/// takes ownership of the component.
		/// </summary>
		public Rnifsender(System.ComponentModel.IContainer container)
        : this(container, null) {}

		/// <summary>
		/// Does the construction work for the other constructors: it registers with the container,
		/// builds and seeds the engine, then validates a license. Example: new Rnifsender("key")
		/// stores "key" in rtk and calls RTKCheck at once, while new Rnifsender() goes to one of
		/// the two LicenseManager branches.
		/// </summary>
		public Rnifsender(System.ComponentModel.IContainer container, string rtk) {
			// The component is added to the container first, so disposing the container will later
			// call Dispose on it even if a later step here throws.
			if (container != null) container.Add(this);	   
			
			try
			{
				// syncObj must exist before the engine is built, because the engine constructor
				// receives it along with this.
				syncObj = new object();
				obj = new alviVia.SyncRnifSenderEngine(this, syncObj);
				((alviVia.ewY) obj).u("IPWorksEDI");
                ((alviVia.ewY) obj).E("8797");

				// Seeds the engine with the values that the DefaultValue attributes on the
				// matching properties declare. Examples are "3DES" for EncryptionAlgorithm,
				// "sha-256" for SignatureAlgorithm and 60 for Timeout. Keeping the two in step
				// lets the designer tell untouched properties from changed ones and skip
				// serializing the untouched ones. Properties not set here, such as EncryptionType,
				// ResponseType, RNIFVersion and LocalHost, keep whatever the engine starts with.
				obj.YY(""); //ActionCode
				obj.Yd(false); //ActionMessage
				obj.Yr(""); //ActionMessageStandardName
				obj.Yw(""); //ActionMessageStandardVersion
				obj.Yj(""); //BusinessActivity
				obj.dw(""); //DeliveryHeaderXML
				obj.u("3DES"); //EncryptionAlgorithm
				obj.Yv(""); //FromRole
				obj.YA(""); //FromService
				obj.Yi(0); //GlobalUsageCode
				obj.dt(""); //MessageDateTime
				obj.du(""); //MessageReceiverId
				obj.dH(""); //MessageReceiverLocation
				obj.di(""); //MessageSenderId
				obj.dk(""); //MessageSenderLocation
				obj.dP(""); //MessageTrackingId
				obj.Ye(""); //OriginalActionCode
				obj.YG(""); //OriginalMessageStandardName
				obj.Yx(""); //OriginalMessageStandardVersion
				obj.YH(""); //OriginalMessageTrackingId
				obj.Yb(""); //PartnerId
				obj.Yl(false); //PartnerKnown
				obj.Ym(""); //PartnerLocation
				obj.Yk(""); //PartnerPIPBindingId
				obj.YZ(""); //PartnerURL
				obj.YP(""); //PIPCode
				obj.Yn(""); //PIPInstanceId
				obj.YC(""); //PIPVersion
				obj.C(""); //PreambleHeaderXML
				obj.Yf(false); //ReplyMessage
				obj.dn(false); //SecureTransportRequired
				obj.j(""); //ServiceContent
				obj.dC(""); //ServiceHeaderXML
				obj.Yt(""); //SignalCode
				obj.Ys(false); //SignalMessage
				obj.Yu(""); //SignalVersion
				obj.n("sha-256"); //SignatureAlgorithm
				obj.nY(0); //SSLProvider
				obj.dj(""); //StandardName
				obj.dY(""); //StandardVersion
				obj.Tr(60); //Timeout
				obj.YO(""); //ToRole
				obj.YQ(""); //ToService
				obj.Rj(""); //URL

			}
			catch (alviVia.ewr)
			{
			}

			// Any ewr raised while creating or seeding the engine was swallowed just above, so
			// licensing still runs, and obj may then be null or only partly set up. The branch
			// order decides the license path: an explicit rtk comes first, then a non-null HTTP
			// context at runtime, and otherwise plain LicenseManager validation.
			if (rtk != null)
			{
				this.rtk = rtk;
				// Checks the given key immediately, so a bad key fails construction rather than
				// the first method call. rtk_pass then stops later calls from repeating the check.
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
			{
				// LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager
				// type makes other threads wait through the whole swap, validate and restore
				// sequence.
				lock (typeof(System.ComponentModel.LicenseManager))
				{
					// Saved so the finally block can put the caller's context back, whatever
					// Validate does.
					System.ComponentModel.LicenseContext currentContext = System.ComponentModel.LicenseManager.CurrentContext;
					try
					{
						// Validation in this branch runs with a Jat instance as the license
						// context. LockContext then stops other code from replacing that context
						// until UnlockContext is called with the same key.
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The returned License is discarded, so lob stays null on this path. Any
						// exception, including a failed validation, is swallowed by the empty
						// catch.
						System.ComponentModel.LicenseManager.Validate(typeof(Rnifsender), this);
					}
					catch (Exception)
					{
						
					}
					finally
					{
						// Unlocking comes first because LicenseManager refuses to change
						// CurrentContext while the context is locked. Swapping these two lines
						// would make the restore throw inside finally.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = currentContext;
					}
				}
			}
			else
			{
				// LicenseManager.Validate throws a LicenseException when no valid license is
				// found, so construction fails on this path. On success the License is kept in lob
				// for MyDispose to release.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Rnifsender), this);
			}
		}

		[System.ComponentModel.Editor("nsoftware.IPWorksEDI.AboutRnifsenderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About
		{
			// Returns a fixed description string. The empty setter accepts and ignores any value,
			// so the designer can assign the property without effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }                                     	
			set 
					{ 					}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("RNIFSender")]		
		public string RuntimeLicense
		{
			// Returns a non-empty rtk as it is. Otherwise it asks Jai.o for a value and caches it
			// in rtk, so later reads skip the call. If Jai.o throws, the exception is dropped and
			// the getter falls back to an empty string.
			get
			{
			    if (rtk != null && rtk.Length > 0)
			        return rtk;
			    try 
				{
				    int i = 0;
				    // The ref argument starts at zero, and its value is not read after the call.
				    rtk = alviVia.Jai.o(89, typeof(Rnifsender), ref i);
				}
				catch (Exception)
				{
				    
				}
				// Turns a null rtk, left by a swallowed failure, into an empty string, so callers
				// never receive null.
				return rtk ?? "";
			}
			// Null and empty values are ignored and leave rtk unchanged. The special value "-"
			// clears the key: the length check first stores it, and the next line replaces it with
			// null, so the next get recomputes a key through Jai.o. Example: setting "" keeps the
			// old key, while setting "-" removes it.
			set 
			{ 
				if (value != null && value.Length > 0)
				{
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Runs the Jai.u check against rtk at most once per instance. If Jai.u throws, rtk_pass
		/// stays false and the exception reaches the caller unwrapped, so the next public call
		/// repeats the check. Every public action method and most Config keys call this outside
		/// their try blocks.
		/// </summary>
		private void RTKCheck()
		{
			if (!rtk_pass)
			{
				Jai.u(89, typeof(Rnifsender), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license first and clears lob, so a second call does not dispose it again.
		/// obj is disposed but left assigned, so each call reaches obj.Dispose. A null obj, which
		/// remains when engine creation failed, is skipped.
		/// </summary>
		private void MyDispose()
		{
			if (lob != null) 
			{
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// The finally block makes sure base.Dispose runs even when releasing the license or the
		/// engine throws. base.Dispose removes the component from its container and raises
		/// Disposed.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				MyDispose();
			}
			finally
			{
				base.Dispose(disposing);
			}

		}

	
		
		// 
		// This event is fired immediately after a connection completes (or fails).
		// 
		[Description("This event is fired immediately after a connection completes (or fails).")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnConnectedHandler OnConnected
		{
			// Subscribes without a lock. The loop reads the current list, builds a new combined
			// delegate, and installs it only if the field still holds the list it read. If another
			// thread changed the field in between, CompareExchange returns that newer value and
			// the loop retries with it, so no subscription is lost. Delegates are immutable, so
			// FireConnected never sees a half-updated list.
			add
			{
				OnConnectedHandler current = uog, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uog, (OnConnectedHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			// The same compare-and-retry loop with Delegate.Remove. Removing a handler that is not
			// subscribed leaves the list unchanged, and removing the last one sets the field back
			// to null.
			remove
			{
				OnConnectedHandler current = uog, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uog, (OnConnectedHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		/// <summary>
		/// Builds the Connected arguments and raises the event, and does nothing when no one is
		/// subscribed. Charset is taken from the engine's H value. A handler exception is wrapped
		/// in an ewr, reported through OnError, and handed to the engine through TT.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnected(int statusCode, string description)
		{
			if (uog != null)
			{
				RnifsenderConnectedEventArgs e = new RnifsenderConnectedEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try 
				{
					// The handler goes through InvokeEvent only when a context is set and the
					// current thread is not already running on it. InvokeEvent blocks until its
					// posted callback finishes. Posting from inside the target context could leave
					// that callback waiting behind the blocked caller, so the direct call avoids a
					// wait that never ends.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uog, e);
					else
					    uog(this, e); 
				}
				catch(Exception fex)
				{
				    
					// -1 is the error code every Fire* method uses for a failing handler. The
					// description puts the event name in front of the handler's own message.
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Connected event handler: " + fex.Message);
					// OnError subscribers hear about the failure first, and the engine then
					// receives the same ewr through TT.
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired when a connection is closed.
		// 
		[Description("This event is fired when a connection is closed.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnDisconnectedHandler OnDisconnected
		{
			add
			{
				OnDisconnectedHandler current = uoh, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoh, (OnDisconnectedHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnDisconnectedHandler current = uoh, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoh, (OnDisconnectedHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireDisconnected(int statusCode, string description)
		{
			// Same pattern as FireConnected, for the Disconnected event. It is skipped when
			// nothing is subscribed, marshalled through InvokeEvent when needed, and handler
			// failures are reported and passed to TT.
			if (uoh != null)
			{
				RnifsenderDisconnectedEventArgs e = new RnifsenderDisconnectedEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._StatusCode = statusCode;
				e._Description = description;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uoh, e);
					else
					    uoh(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Disconnected event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired when a document finishes transferring.
		// 
		[Description("This event is fired when a document finishes transferring.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnEndTransferHandler OnEndTransfer
		{
			add
			{
				OnEndTransferHandler current = uoi, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoi, (OnEndTransferHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnEndTransferHandler current = uoi, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoi, (OnEndTransferHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			// Carries only the direction value. The rest of the flow matches FireConnected.
			if (uoi != null)
			{
				RnifsenderEndTransferEventArgs e = new RnifsenderEndTransferEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Direction = direction;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uoi, e);
					else
					    uoi(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the EndTransfer event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// Information about errors during data delivery.
		// 
		[Description("Information about errors during data delivery.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnErrorHandler OnError
		{
			add
			{
				OnErrorHandler current = uoj, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoj, (OnErrorHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnErrorHandler current = uoj, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoj, (OnErrorHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		/// <summary>
		/// Unlike the other Fire* methods, a failing Error handler is not passed to
		/// ReportEventError, which would call the same handler list again. The wrapped ewr goes
		/// only to the engine through TT.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (uoj != null)
			{
				RnifsenderErrorEventArgs e = new RnifsenderErrorEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uoj, e);
					else
					    uoj(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Error event handler: " + fex.Message);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired every time a header line comes in.
		// 
		[Description("This event is fired every time a header line comes in.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnHeaderHandler OnHeader
		{
			add
			{
				OnHeaderHandler current = uok, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uok, (OnHeaderHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnHeaderHandler current = uok, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uok, (OnHeaderHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			// Raised once per call with a single header field and its value. With no subscribers
			// the method returns before the engine's charset is read.
			if (uok != null)
			{
				RnifsenderHeaderEventArgs e = new RnifsenderHeaderEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Field = field;
				e._Value = value;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uok, e);
					else
					    uok(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Header event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired when a redirection is received from the server.
		// 
		[Description("This event is fired when a redirection is received from the server.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnRedirectHandler OnRedirect
		{
			add
			{
				OnRedirectHandler current = uol, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uol, (OnRedirectHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnRedirectHandler current = uol, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uol, (OnRedirectHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		/// <summary>
		/// accept is an in/out flag carried in a one-element array. accept[0] seeds e.Accept, and
		/// after the handler runs, even one that threw, the handler's choice is copied back for the
		/// caller to read. A null or empty array fails at the first index before any handler runs.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireRedirect(string location, bool[] accept)
		{
			if (uol != null)
			{
				RnifsenderRedirectEventArgs e = new RnifsenderRedirectEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Location = location;
				e._Accept = accept[0];
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uol, e);
					else
					    uol(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Redirect event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
				// This line runs after the catch as well, so a handler that set Accept and then
				// threw still has its answer returned.
				accept[0] = e._Accept;
			}
		}
		// 
		// This event is fired for every cookie set by the server.
		// 
		[Description("This event is fired for every cookie set by the server.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnSetCookieHandler OnSetCookie
		{
			add
			{
				OnSetCookieHandler current = uom, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uom, (OnSetCookieHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnSetCookieHandler current = uom, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uom, (OnSetCookieHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
		{
			// All six cookie values are copied into the arguments as given, with no check or
			// conversion applied here.
			if (uom != null)
			{
				RnifsenderSetCookieEventArgs e = new RnifsenderSetCookieEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Name = name;
				e._Value = value;
				e._Expires = expires;
				e._Domain = domain;
				e._Path = path;
				e._Secure = secure;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uom, e);
					else
					    uom(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the SetCookie event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// Fired after the server presents its certificate to the client.
		// 
		[Description("Fired after the server presents its certificate to the client.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnSSLServerAuthenticationHandler OnSSLServerAuthentication
		{
			add
			{
				OnSSLServerAuthenticationHandler current = uon, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uon, (OnSSLServerAuthenticationHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnSSLServerAuthenticationHandler current = uon, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uon, (OnSSLServerAuthenticationHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			// Uses the same in/out accept scheme as FireRedirect. The certificate bytes are stored
			// by reference, so a handler that modifies the array also modifies the caller's array.
			if (uon != null)
			{
				RnifsenderSSLServerAuthenticationEventArgs e = new RnifsenderSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uon, e);
					else
					    uon(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
				accept[0] = e._Accept;
			}
		}
		// 
		// Shows the progress of the secure connection.
		// 
		[Description("Shows the progress of the secure connection.")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnSSLStatusHandler OnSSLStatus
		{
			add
			{
				OnSSLStatusHandler current = uoo, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoo, (OnSSLStatusHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnSSLStatusHandler current = uoo, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoo, (OnSSLStatusHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			// Passes one status message per call. The flow matches FireConnected.
			if (uoo != null)
			{
				RnifsenderSSLStatusEventArgs e = new RnifsenderSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Message = message;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uoo, e);
					else
					    uoo(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the SSLStatus event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired when a document starts transferring (after the headers).
		// 
		[Description("This event is fired when a document starts transferring (after the headers).")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnStartTransferHandler OnStartTransfer
		{
			add
			{
				OnStartTransferHandler current = uop, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uop, (OnStartTransferHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnStartTransferHandler current = uop, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uop, (OnStartTransferHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			// Carries only the direction value, like FireEndTransfer.
			if (uop != null)
			{
				RnifsenderStartTransferEventArgs e = new RnifsenderStartTransferEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Direction = direction;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uop, e);
					else
					    uop(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the StartTransfer event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		// 
		// This event is fired while a document transfers (delivers document).
		// 
		[Description("This event is fired while a document transfers (delivers document).")]
		public event nsoftware.IPWorksEDI.Rnifsender.OnTransferHandler OnTransfer
		{
			add
			{
				OnTransferHandler current = uoq, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoq, (OnTransferHandler)System.Delegate.Combine(previous, value), previous); } while ((object)current != (object)previous);
			}
			remove
			{
				OnTransferHandler current = uoq, previous;
				do { previous = current; current = System.Threading.Interlocked.CompareExchange(ref uoq, (OnTransferHandler)System.Delegate.Remove(previous, value), previous); } while ((object)current != (object)previous);
			}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			// Carries the running byte count, the percentage and the current data chunk. text is
			// stored by reference, like the certificate bytes in FireSSLServerAuthentication.
			if (uoq != null)
			{
				RnifsenderTransferEventArgs e = new RnifsenderTransferEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				e._TextB = text;
				try 
				{
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
					    InvokeEvent(uoq, e);
					else
					    uoq(this, e); 
				}
				catch(Exception fex)
				{
				    
					alviVia.ewr ex = new alviVia.ewr(fex, -1, "An unhandled error occurred in the Transfer event handler: " + fex.Message);
					ReportEventError(ex);
					obj.TT(ex);
				}
			}
		}
		
		
		/// <summary>
		/// Raises OnError directly on the calling thread, with no InvokeThrough marshalling, no
		/// Charset and no try block of its own. If an Error handler throws here, the exception
		/// leaves the calling Fire* method's catch block, so obj.TT is not reached for that
		/// failure.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce)
		{
			if (uoj != null)
		    {
		    	RnifsenderErrorEventArgs e = new RnifsenderErrorEventArgs();
		    	e._ErrorCode = ce.E();
		    	e._Description = ce.P();
		        uoj(this, e);
		    }
		}
		
		/// <summary>
		/// Null by default, which makes every Fire* method call its handlers directly on the
		/// raising thread.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
        public System.Threading.SynchronizationContext InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}
		
		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks until it has finished. The
		/// handler is queued with Post, and this thread then waits on syncObj in 10-unit steps
		/// until the callback's finally block sets done. The wait therefore ends even when the
		/// handler throws. An exception from the handler is rethrown on this thread after the
		/// wait.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			// The lock covers both the post and the wait, so concurrent InvokeEvent calls from
			// different threads are marshalled one at a time. The lambda captures done and
			// handlerError, so the posted callback and this waiting thread share them.
			lock (syncObj)
			{
				bool done = false;
				Exception handlerError = null;
				invoker.Post((object oObj) =>
				    {
				        try
                        {
                            // DynamicInvoke wraps a handler's exception in
                            // TargetInvocationException. Only the inner exception is kept, so the
                            // caller sees the handler's own exception type.
                            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                        }
                        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                        finally
                        {
                        	done = true;
                        }
				    }, null);
				while (!done) alviVia.ewz.F(syncObj, 10);
				// The rethrow lands in the calling Fire* method's catch, which wraps it in an ewr.
				// Throwing the variable restarts the stack trace at this line.
				if (handlerError != null) throw handlerError;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	    [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors go straight to the engine with no ewr translation, unlike the other
			// properties.
			get { return obj.M(); }
			set { obj.Tl(value); }
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	    [Description("The code for this action.")]
		[DefaultValue("")]
		[Category("RNIFSender")]
		public string ActionCode {
			// Every property below has this shape: the getter and setter each forward to one
			// engine member, and an ewr from the engine is rethrown as
			// IPWorksEDIRnifsenderException. Callers therefore deal only with the public exception
			// type. Values pass through with no checks of their own here.
			get {
				try {
					return obj.oT();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YY(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
	    [Description("Whether or not this message is an action message.")]
		public bool ActionMessage {
			get {
				try {
					return obj.oS();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yd(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The name of the standard used to create this action.")]
		public string ActionMessageStandardName {
			get {
				try {
					return obj.oB();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yr(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The version of the standard used to create this action.")]
		public string ActionMessageStandardVersion {
			get {
				try {
					return obj.oQ();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yw(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
	    [Description("A collection of files attached to the current RNIF message.")]
		public RNIFAttachmentList Attachments {
			get {
				try {
					// Each read builds a new RNIFAttachmentList around the value of obj.a(), so
					// two reads return two distinct wrapper objects. The property has no setter.
					return new RNIFAttachmentList(obj.a(), false);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("RNIFSender")]
	    [Description("This property denotes the type of business activity.")]
		public string BusinessActivity {
			get {
				try {
					return obj.on();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yj(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("RNIFSender")]
	    [Description("The encryption certificate of the sender.")]
		public Certificate Certificate {
			get {
				try {
					// null maps to null in both directions. The getter wraps a non-null engine
					// value in a new Certificate, and the setter passes the given certificate's
					// Unwrap() result, or null.
					alviVia.etP val = obj.Y();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.H(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeCertificate()
		{
			// Follows the designer's ShouldSerialize convention: the certificate is written to
			// generated code only while it is non-null. The check reads the getter, which can
			// throw IPWorksEDIRnifsenderException.
			return this.Certificate != null;
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("RNIFSender")]
	    [Description("This property includes a collection of cookies.")]
		public HTTPCookieList Cookies {
			get {
				try {
					// Like Attachments, each read creates a new HTTPCookieList over obj.hQ(), and
					// there is no setter.
					return new HTTPCookieList(obj.hQ(), false);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The complete XML data from the Delivery Header.")]
		public string DeliveryHeaderXML {
			get {
				try {
					return obj.D();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dw(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("3DES")]
	    [Description("The algorithm used to encrypt the EDI data.")]
		public string EncryptionAlgorithm {
			get {
				try {
					return obj.B();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.u(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(RnifsenderEncryptionTypes.etNoEncryption)]
		[Category("RNIFSender")]
	    [Description("The encryption type for RNIF 2.0.")]
		public RnifsenderEncryptionTypes EncryptionType {
			get {
				try {
					// The engine's integer is cast straight to the enum. C# accepts any int here,
					// so a value with no named member comes back as an unnamed enum value rather
					// than an error.
					return (RnifsenderEncryptionTypes) obj.w();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					// The setter sends the enum's integer value, so the numbering of
					// RnifsenderEncryptionTypes has to agree with the integers the engine works
					// with.
					obj.Y((int) value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	    [Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
			get {
				try {
					// Uses the same null-preserving wrap and Unwrap as Certificate, and builds a
					// new Firewall wrapper on each read.
					alviVia.etK val = obj.OM();
					return val != null ? new Firewall(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.UV(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeFirewall()
		{
		    return Firewall != null;
		}
		[Category("RNIFSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Browsable(true)]
        [Description("The business role of the entity that originated this message.")]
		public string FromRole {
			get {
				try {
					return obj.ok();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yv(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The service that originated this message.")]
		public string FromService {
			get {
				try {
					return obj.ou();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YA(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(RnifsenderGlobalUsageCodes.gucTest)]
	    [Description("A universal code describing basic usage for this message.")]
		public RnifsenderGlobalUsageCodes GlobalUsageCode {
			get {
				try {
					// Cast from the engine's integer as in EncryptionType. The constructor seeds
					// the engine with 0.
					return (RnifsenderGlobalUsageCodes) obj.oP();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yi((int) value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("RNIFSender")]
	    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
			get {
				try {
					// Hidden from designer serialization and not seeded by the constructor, so it
					// starts with the engine's own value.
					return obj.UI();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Oh(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The time at which this message was sent.")]
		public string MessageDateTime {
			get {
				try {
					return obj.j();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dt(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Identity of the entity receiving this message.")]
		public string MessageReceiverId {
			get {
				try {
					return obj.P();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.du(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Location of the entity receiving this message.")]
		public string MessageReceiverLocation {
			get {
				try {
					return obj.oa();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dH(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Identity of the entity that sent this message.")]
		public string MessageSenderId {
			get {
				try {
					return obj.oo();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.di(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Location of the entity that sent this message.")]
		public string MessageSenderLocation {
			get {
				try {
					return obj.om();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dk(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Unique value that identifies this message.")]
		public string MessageTrackingId {
			get {
				try {
					return obj.ow();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dP(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The action code of the original message.")]
		public string OriginalActionCode {
			get {
				try {
					return obj.oE();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Ye(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The name of the standard used to create the original message.")]
		public string OriginalMessageStandardName {
			get {
				try {
					return obj.oL();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YG(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The version of the standard used to create the original message.")]
		public string OriginalMessageStandardVersion {
			get {
				try {
					return obj.oi();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yx(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Tracking identifier for the original message.")]
		public string OriginalMessageTrackingId {
			get {
				try {
					return obj.oC();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YH(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Identity of the partner.")]
		public string PartnerId {
			get {
				try {
					return obj.mS();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yb(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
	    [Description("Whether or not the partner is known.")]
		public bool PartnerKnown {
			get {
				try {
					return obj.mn();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yl(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("Location of the partner.")]
		public string PartnerLocation {
			get {
				try {
					return obj.mB();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Ym(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The partner-defined PIP payload binding ID.")]
		public string PartnerPIPBindingId {
			get {
				try {
					return obj.oh();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yk(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("A URL to which replies must be sent if the partner is unknown.")]
		public string PartnerURL {
			get {
				try {
					return obj.mY();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YZ(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("RosettaNet PIP code of this message.")]
		public string PIPCode {
			get {
				try {
					return obj.oZ();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YP(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The Id of this PIP instance.")]
		public string PIPInstanceId {
			get {
				try {
					return obj.ma();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yn(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("RosettaNet PIP version of this message.")]
		public string PIPVersion {
			get {
				try {
					return obj.mo();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YC(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The complete XML data from the Preamble Header.")]
		public string PreambleHeaderXML {
			get {
				try {
					return obj.L();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.C(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	    [Description("This property includes a set of properties related to proxy access.")]
		public Proxy Proxy {
			get {
				try {
					// Same null-preserving wrap and Unwrap as Firewall, with a new Proxy wrapper
					// on each read.
					alviVia.eLi val = obj.cz();
					return val != null ? new Proxy(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.RT(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeProxy()
		{
		    return Proxy != null;
		}
		[Category("RNIFSender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
	    [Description("Specifies quality of service constraints for this message.")]
		public QOSSpecificationList QOSSpecifications {
			get {
				try {
					// A new QOSSpecificationList is built around obj.mw() on each read, and there
					// is no setter.
					return new QOSSpecificationList(obj.mw(), false);
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	    [Description("The public key certificate for the receipt signature.")]
		public Certificate ReceiptSignerCert {
			get {
				try {
					alviVia.etP val = obj.k();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.k(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeReceiptSignerCert()
		{
			return ReceiptSignerCert != null;
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("RNIFSender")]
	    [Description("The encryption certificate of the recipient.")]
		public Certificate RecipientCert {
			get {
				try {
					alviVia.etP val = obj.R();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.i(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeRecipientCert()
		{
			return RecipientCert != null;
		}
		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("RNIFSender")]
	    [Description("This property is used to retrieve synchronous reply message content.")]
		public byte[] ReplyDataB {
			get {
				try {
					// Read-only. ReplyData returns a text form of the same bytes.
					return obj.mE();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
	    [Description("This property is used to retrieve synchronous reply message content.")]
		public string ReplyData {
			get {
				try {
					// Builds the text by handing the bytes from obj.mE() and the engine's H value,
					// which the events expose as Charset, to BSx.V.
					return alviVia.BSx.V(obj.mE(), ((alviVia.ewY) obj).H());
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("RNIFSender")]
	    [Description("This property is used to retrieve headers from synchronous reply messages.")]
		public string ReplyHeaders {
			get {
				try {
					return obj.mu();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
	    [Description("Whether or not this message is a reply to another message.")]
		public bool ReplyMessage {
			get {
				try {
					return obj.of();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yf(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(RnifsenderResponseTypes.rtSync)]
		[Category("RNIFSender")]
	    [Description("Requested response type. Available only in RNIF 2.0.")]
		public RnifsenderResponseTypes ResponseType {
			get {
				try {
					// Integer-to-enum cast as in EncryptionType. The constructor does not seed
					// this value, so the rtSync DefaultValue matches the actual value only if the
					// engine starts there.
					return (RnifsenderResponseTypes) obj.n();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.w((int) value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(RnifsenderRNIFVersions.v1)]
		[Category("RNIFSender")]
	    [Description("The RNIF Standard Version used to generate this message.")]
		public RnifsenderRNIFVersions RNIFVersion {
			get {
				try {
					// Like ResponseType, this is not seeded by the constructor and is cast to and
					// from an integer without range checks.
					return (RnifsenderRNIFVersions) obj.S();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.t((int) value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
	    [Description("Indicates that security is required when forwarding this message.")]
		public bool SecureTransportRequired {
			get {
				try {
					return obj.ox();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dn(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The PIP message data.")]
		public string ServiceContent {
			get {
				try {
					return obj.o();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.j(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The complete XML data from the Service Header.")]
		public string ServiceHeaderXML {
			get {
				try {
					return obj.ov();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dC(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The code for this signal.")]
		public string SignalCode {
			get {
				try {
					return obj.oY();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yt(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(false)]
	    [Description("Whether or not this message is a signal.")]
		public bool SignalMessage {
			get {
				try {
					return obj.oG();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Ys(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The version of this signal.")]
		public string SignalVersion {
			get {
				try {
					return obj.oR();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Yu(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("sha-256")]
	    [Description("Signature algorithm to be used in outgoing messages.")]
		public string SignatureAlgorithm {
			get {
				try {
					return obj.E();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.n(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("RNIFSender")]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	    [Description("Contains the certificate to use when signing messages.")]
		public Certificate SignerCert {
			get {
				try {
					// Same null-preserving wrap and Unwrap pattern as Certificate. Writes go
					// through obj.P and reads come from obj.u().
					alviVia.etP val = obj.u();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.P(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSignerCert()
		{
			return SignerCert != null;
		}
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Category("RNIFSender")]
	    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert {
			get {
				try {
					alviVia.etP val = obj.UW();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.OJ(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLAcceptServerCert()
		{
			return SSLAcceptServerCert != null;
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	    [Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert {
			get {
				try {
					alviVia.etP val = obj.UQ();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
			
					obj.Op(value != null ? value.Unwrap() : null);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLCert()
		{
			return SSLCert != null;
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(RnifsenderSSLProviders.sslpAutomatic)]
	    [Description("This specifies the SSL/TLS implementation to use.")]
		public RnifsenderSSLProviders SSLProvider {
			get {
				try {
					// Seeded with 0 by the constructor and cast both ways without range checks.
					return (RnifsenderSSLProviders) obj.Er();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.nY((int) value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[ReadOnly(true)]
	    [Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert {
			get {
				try {
					// Read-only. Each read returns null or a new Certificate around the engine's
					// value.
					alviVia.etP val = obj.UK();
					return val != null ? new Certificate(val) : null;
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		private bool ShouldSerializeSSLServerCert()
		{
			// Always false, so the designer never writes this read-only certificate to generated
			// code.
			return false;
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The name of the standard used to create this message.")]
		public string StandardName {
			get {
				try {
					return obj.i();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dj(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The version of the standard used to create this message.")]
		public string StandardVersion {
			get {
				try {
					return obj.C();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.dY(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(60)]
	    [Description("A timeout for the component.")]
		public int Timeout {
			get {
				try {
					// The getter reads through the engine viewed as egJ, while the setter calls Tr
					// on obj directly. The constructor seeds 60.
					return ((alviVia.egJ) obj).B();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Tr(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The role of the entity receiving this message.")]
		public string ToRole {
			get {
				try {
					return obj.oD();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YO(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The service for which this message is bound.")]
		public string ToService {
			get {
				try {
					return obj.oj();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.YQ(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		[Category("RNIFSender")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
	    [Description("The URL to which requests are sent.")]
		public string URL {
			get {
				try {
					return obj.cj();
				} catch(alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
			set {
				try
				{
					obj.Rj(value);
				}
				catch(alviVia.ewr e)
				{
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
		

		public string Config(string configurationString) {
            // Four keys are answered here without RTKCheck or the engine: "NodeID", "BuildInfo",
            // "MajorVersion" and "LicenseInfo". These comparisons are exact and case-sensitive, so
            // "buildinfo" or "BuildInfo " falls through to the engine. Example:
            // Config("MajorVersion") returns "22" at once.
            if (configurationString == "NodeID") 
                return alviVia.BhC.F();
            else if (configurationString == "BuildInfo") 
                return "22.0.8797"; 
            else if (configurationString == "MajorVersion") 
                return "22"; 
            else if (configurationString == "LicenseInfo") 
                return alviVia.Jai.E(89, typeof(Rnifsender), rtk, "");
		    else {
                // The extra Jai.E call on rtk runs only for a string that, after leading white
                // space, starts with UseFIPSCompliantAPI (compared case-insensitively under the
                // current culture) and contains an '='. Example: "  usefipscompliantapi=true"
                // matches, but "UseFIPSCompliantAPI" without '=' does not. A null string skips
                // this test and is passed on to obj.TO.
                if (configurationString != null &&
                    configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) &&
                    configurationString.IndexOf('=') > 0)
                {
                    alviVia.Jai.E(rtk);
                }
				// Placed after the fixed keys, so those four answers work before the license check
				// has passed.
				RTKCheck();
 				try {
					// The engine returns the setting's value, and an ewr failure becomes
					// IPWorksEDIRnifsenderException.
					return obj.TO(configurationString);
				}
				catch (alviVia.ewr e) {
					throw new IPWorksEDIRnifsenderException(e);
				}
			}
		}
	
		public void Post() {
			// Checks the license and then calls obj.mk(). An RTKCheck failure reaches the caller
			// as it was thrown, while an ewr from the engine is wrapped.
			RTKCheck();
 			try {
				obj.mk();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDIRnifsenderException(e);
			}
		}
	
		public void Reset() {
			// Same order as Post: the license check runs outside the try, then obj.vm() is called
			// with ewr translation.
			RTKCheck();
 			try {
				obj.vm();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDIRnifsenderException(e);
			}
		}
	
		public void ResetHeaders() {
			// Same order as Post, but the engine is called through its etf view.
			RTKCheck();
 			try {
				((alviVia.etf) obj).S();
			} catch(alviVia.ewr e) {
				throw new IPWorksEDIRnifsenderException(e);
			}
		}
	
		public void SetRequestHeader(string header, string value) {
			RTKCheck();
 			try {
				// Passes the header name and value unchanged to the two-argument n overload, which
				// is separate from the one-argument n that sets SignatureAlgorithm.
				obj.n(header, value);
			} catch(alviVia.ewr e) {
				throw new IPWorksEDIRnifsenderException(e);
			}
		}
		

	}
}
