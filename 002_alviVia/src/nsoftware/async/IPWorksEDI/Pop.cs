using System;
using System.ComponentModel;
using System.Security;

using nsoftware.async.IPWorksEDI;

namespace nsoftware.async.IPWorksEDI {
    /// <summary>
    ///   The Pop component retrieves mail from a mail server using the POP3 protocol.
    /// </summary>
    /// <remarks>
    ///   The Pop component is used for accessing and retrieving messages from a POP3 mailbox. It provides mechanisms for authenticating, navigating, and retrieving messages in a POP3 message store.
    /// 
    ///  <para>To use this component, set the properties User, Password, and MailServer to appropriate values. Then call Connect to establish a connection with the POP3 message store. Once the connection is established, the component is ready to use.</para>
    ///  <para>The Pop component follows the POP3 protocol closely and allows full control over all commands. Here's how to retrieve messages:</para> 
    ///  <para>* The Connect method logs onto the server.</para> 
    ///  <para>* The ListMessageSizes method lists the messages on the server, firing the OnMessageList event for every message.</para> 
    ///  <para>* MessageNumber can then be set to specify which message to download.</para>
    ///  <para>* Use the Retrieve method to download the message, which will fire the OnTransfer event.</para>
    ///  <para>You can then access the message's contents via events and properties of the component.</para>
    ///  <para>You can also download the messages to a local file by setting LocalFile. You also have the option to download only the headers (RetrieveHeaders). If the whole message has already been downloaded, and it is stored on the server, you can retrieve just the headers as well.</para>
    ///  <para>Use the functions QueryMessageSize and QueryTotalSize to get the size of a single message or the whole store, respectively. ListMessageUIDs can be used to retrieve message unique identifiers independently from the message headers, which is useful for bookmarking messages across sessions.</para>
    /// </remarks>
    [DefaultEvent("OnTransfer")]
    [LicenseProviderAttribute(typeof(nsoftware.async.IPWorksEDI.PopExtraValues))]
	public class Pop : System.ComponentModel.Component
	, alviVia.or, alviVia.ae
	{
		alviVia.uN obj = null;
		object syncObj;
        private static readonly Object licenseManagerLock = new Object();

		private static object httpCtx = null;
		/// <summary>
		/// Returns the cached httpCtx, or the base lookup when that is null. Any exception is
		/// turned into null. The result only decides which licence branch the constructor takes.
		/// </summary>
		private static System.Object GetHttpContext()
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
        /// Always returns null here, so GetHttpContext returns null unless httpCtx is set.
        /// </summary>
        private static
         object GetHttpContextBase()
		{
			return null;
		}

        //Helper method to check whether the supplied exception chain holds a TaskCanceledException and to rethrow it to propagate the cancellation request.
        private void CheckCancelException(Exception e)
        {
            while (e != null)
            {
                if (e is System.Threading.Tasks.TaskCanceledException)
                    throw e;
                e = e.InnerException;
            }
        }

		#region Constructors and destructor

        /// <summary>
        /// Creates a new Pop instance.
        /// </summary>
        public Pop() : this(null, null) {}

        /// <summary>
        /// Creates a new Pop instance.
        /// </summary>
        public Pop(string rtk) : this(null, rtk) {}

        /// <summary>
        /// Creates a new Pop instance using the given container.
        /// </summary>
        public Pop(System.ComponentModel.IContainer container) : this(container, null) {}

        /// <summary>
        /// Creates a new Pop instance using the given container.
        /// </summary>
        public Pop(System.ComponentModel.IContainer container, string rtk)
		{
            // Added to the container before setup, so a failure below still leaves the component
            // registered with it.
            if (container != null) container.Add(this);
            try
            {
			    syncObj = new object();
			    // obj shares syncObj with this class. The same object is locked in InvokeEvent and
			    // passed to the wait helper there.
			    obj = new alviVia.uN(this, syncObj);
			    // Initial settings pushed into obj. Several match the DefaultValue attributes on
			    // the properties: AuthMechanism 0, IncludeHeaders false, empty LocalFile and
			    // MailServer, MaxLines 0, MessageNumber 1, empty Password and User, SSLProvider 0,
			    // SSLStartMode 3, Timeout 60. Keep the two in step when changing defaults.
			    obj.E("IPWorksEDI");
			    obj.C("8797");
			    obj.KQ(0);
			    obj.Ib(false);
			    obj.QO("");
			    obj.KJ("");
			    obj.Ic(0);
			    obj.Is(1);
			    obj.KZ("");
			    obj.Da((int)(0));
			    obj.bc((int)(3));
			    obj.cv(60);
			    obj.Kh("");
            } catch (alviVia.Jqo) {
            }

            // Licence path, taken in order: if alviVia.JY.F() is true, the key check is skipped; a
            // key passed to the constructor is checked at once; a runtime host with a non-null
            // context uses a substitute LicenseContext; otherwise standard LicenseManager
            // validation runs and its License is kept in lob.
            if (alviVia.JY.F()) {
                rtk_pass = true;
            } else if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
                /* User has supplied a key during construction. */
            } else if (Pop.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
                // LicenseManager.CurrentContext is process-wide. Locking on the LicenseManager
                // type keeps other code that uses the same lock from seeing the substitute
                // context.
                lock (typeof(System.ComponentModel.LicenseManager)) {
                    System.ComponentModel.LicenseContext saved = System.ComponentModel.LicenseManager.CurrentContext;
                    try {
                        System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
                        // LockContext stops other code from changing CurrentContext while Validate
                        // runs. The unlock and the restore happen in finally, so the previous
                        // context always comes back, even on failure.
                        System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.Validate(typeof(Pop), this);
                    } catch (Exception) { /* Eat it. */
                    } finally {
                        System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                        System.ComponentModel.LicenseManager.CurrentContext = saved;
                    }
                }
            } else {
                // Validate throws LicenseException if no licence is granted, so in this branch
                // construction fails without one. The returned License is disposed in MyDispose.
                lob = System.ComponentModel.LicenseManager.Validate(typeof(Pop), this);
            }
        }


        bool disposed = false;

        bool rtk_pass = false;
        string rtk = null;

        System.ComponentModel.License lob = null;

        private System.Threading.SynchronizationContext invoker;

        /// <summary>
        /// One semaphore per public method, each allowing one holder. They stop two concurrent
        /// calls of the same method, not calls of different methods.
        /// </summary>
        private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim DeleteGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ListMessageSizesGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ListMessageUIDsGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim LocalizeDateGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim QueryMessageSizeGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim QueryMessageUIDGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim QueryTotalSizeGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim RetrieveGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim RetrieveHeadersGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim SendCommandGuard = new System.Threading.SemaphoreSlim(1, 1);
        private System.Threading.SemaphoreSlim SetMessageStreamGuard = new System.Threading.SemaphoreSlim(1, 1);

        [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
        [ParenthesizePropertyName(true)]
		[Description("Information about the component. Click to visit the product web page.")]
        [Editor("nsoftware.async.IPWorksEDI.AboutPopTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About 
		{
			get 
			{ 
				// Fixed text; the setter ignores any value so that designer serialization of About
				// has no effect.
				return "IPWorks EDI 2022 [Build 8797]";
			}
			set { }
		}

		[Category("POP")]
		[DefaultValue("")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense
        {
			// Returns a key that is set and non-empty. Otherwise it asks alviVia.M.G for one and
			// caches the result in rtk. A failure leaves rtk unchanged, and a null result is shown
			// as "".
			get
			{
			    if (rtk != null && rtk.Length > 0) return rtk;
                else {
                    try
                    {
                        int d = 0;
                        rtk = (string)(alviVia.M.G(24, typeof(Pop), ref d));
                    } catch (Exception) {}
                    return rtk ?? "";
                }
			}
			set
			{
			    // Null or empty values are ignored and leave the current key in place. Only "-"
			    // clears it.
			    if (value != null && value.Length > 0) rtk = value;
                if (value == "-") rtk = null;
			}
		}

        /// <summary>
        /// Runs the key check once per instance. rtk_pass is set only after alviVia.M.k returns, so
        /// a check that throws is attempted again on the next call.
        /// </summary>
        private void RTKCheck()
        {
            if (!rtk_pass) {
                alviVia.M.k(24, typeof(Pop), rtk);
                rtk_pass = true;
            }
        }

        /// <summary>
        /// Disposes the stored License and obj. It runs on every Dispose call; lob is nulled so it
        /// is disposed only once, but obj is not nulled, so obj.Dispose runs again on a repeated
        /// Dispose.
        /// </summary>
        private void MyDispose()
        {
            if (lob != null) {
                lob.Dispose();
                lob = null;
            }

            if (obj == null) return;
            obj.Dispose();
        }

		protected override void Dispose(bool disposing)
        {
            try {
				MyDispose(); 
				// The disposed flag makes the semaphore disposal run once. Methods check this flag
				// before waiting on or releasing a guard, so they do not touch a disposed
				// semaphore.
				if (!disposed) {
					disposed = true;
					ConfigGuard.Dispose();
					ConnectGuard.Dispose();
					DeleteGuard.Dispose();
					DisconnectGuard.Dispose();
					DoEventsGuard.Dispose();
					InterruptGuard.Dispose();
					ListMessageSizesGuard.Dispose();
					ListMessageUIDsGuard.Dispose();
					LocalizeDateGuard.Dispose();
					QueryMessageSizeGuard.Dispose();
					QueryMessageUIDGuard.Dispose();
					QueryTotalSizeGuard.Dispose();
					ResetGuard.Dispose();
					RetrieveGuard.Dispose();
					RetrieveHeadersGuard.Dispose();
					SendCommandGuard.Dispose();
					SetMessageStreamGuard.Dispose();
				}
			}
            finally { base.Dispose(disposing); }
        }

		#endregion

	#region Events

		/// <summary>
		///   Fired to indicate changes in the connection state.
		/// </summary>
		[Description("This event is fired to indicate changes in the connection state.")]
		public event System.EventHandler<PopConnectionStatusEventArgs> OnConnectionStatus;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (OnConnectionStatus != null)
			{
				PopConnectionStatusEventArgs e = new PopConnectionStatusEventArgs();
				
				// Every event args object carries obj's current charset, so any text the handler
				// reads is decoded with the charset in force when the event fired.
				e.Charset = obj.j();
				e._ConnectionEvent = connectionEvent;
				e._StatusCode = statusCode;
				e._Description = description;

                try
                {
                    // Marshal only when a context is set and the current thread is not on it. If
                    // the thread is already on that context, the handler is called directly;
                    // posting and then waiting would deadlock that thread. Both operands of the
                    // single & are always evaluated, which is harmless here because both are plain
                    // comparisons.
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnConnectionStatus, e);
                    }
                    else
                    {
					    OnConnectionStatus(this, e);
                    }
                }
                catch (Exception exception)
                {
                    // A handler exception is never rethrown to the caller. It is wrapped with code
                    // -1, reported through OnError, and passed to obj.N.
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired when the message completes transferring.
		/// </summary>
		[Description("This event is fired when the message completes transferring.")]
		public event System.EventHandler<PopEndTransferEventArgs> OnEndTransfer;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransfer(int direction)
		{
			if (OnEndTransfer != null)
			{
				PopEndTransferEventArgs e = new PopEndTransferEventArgs();
				
				e.Charset = obj.j();
				e._Direction = direction;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnEndTransfer, e);
                    }
                    else
                    {
					    OnEndTransfer(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the EndTransfer event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<PopErrorEventArgs> OnError;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description)
		{
			if (OnError != null)
			{
				PopErrorEventArgs e = new PopErrorEventArgs();
				
				e.Charset = obj.j();
				e._ErrorCode = errorCode;
				e._Description = description;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnError, e);
                    }
                    else
                    {
					    OnError(this, e);
                    }
                }
                catch (Exception exception)
                {
                    // Unlike the other Fire methods, a handler error here is not sent through
                    // ReportEventError. That would raise OnError again from inside the OnError
                    // failure path.
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired for every message header being retrieved.
		/// </summary>
		[Description("This event is fired for every message header being retrieved.")]
		public event System.EventHandler<PopHeaderEventArgs> OnHeader;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireHeader(string field, string value)
		{
			if (OnHeader != null)
			{
				PopHeaderEventArgs e = new PopHeaderEventArgs();
				
				e.Charset = obj.j();
				e._Field = field;
				e._Value = value;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnHeader, e);
                    }
                    else
                    {
					    OnHeader(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the Header event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired for every message listed by <see cref="IPWorksEDI.Pop.ListMessageSizes">ListMessageSizes</see> and/or <see cref="IPWorksEDI.Pop.ListMessageUIDs">ListMessageUIDs</see> .
		/// </summary>
		[Description("This event is fired for every message listed by ListMessageSizes and/or ListMessageUIDs .")]
		public event System.EventHandler<PopMessageListEventArgs> OnMessageList;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireMessageList(int messageNumber, string messageUID, int messageSize)
		{
			if (OnMessageList != null)
			{
				PopMessageListEventArgs e = new PopMessageListEventArgs();
				
				e.Charset = obj.j();
				e._MessageNumber = messageNumber;
				e._MessageUID = messageUID;
				e._MessageSize = messageSize;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnMessageList, e);
                    }
                    else
                    {
					    OnMessageList(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the MessageList event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Traces the commands sent to the mail server, and the respective replies.
		/// </summary>
		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event System.EventHandler<PopPITrailEventArgs> OnPITrail;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FirePITrail(int direction, string message)
		{
			if (OnPITrail != null)
			{
				PopPITrailEventArgs e = new PopPITrailEventArgs();
				
				e.Charset = obj.j();
				e._Direction = direction;
				e._Message = message;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnPITrail, e);
                    }
                    else
                    {
					    OnPITrail(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the PITrail event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired after the server presents its certificate to the client.
		/// </summary>
		[Description("Fired after the server presents its certificate to the client.")]
		public event System.EventHandler<PopSSLServerAuthenticationEventArgs> OnSSLServerAuthentication;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (OnSSLServerAuthentication != null)
			{
				PopSSLServerAuthenticationEventArgs e = new PopSSLServerAuthenticationEventArgs();
				
				e.Charset = obj.j();
				// The encoded certificate bytes are passed as they are, without copying.
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				// Only the first element of accept is read and written back. The caller must pass
				// an array with at least one element.
				e._Accept = accept[0];

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnSSLServerAuthentication, e);
                    }
                    else
                    {
					    OnSSLServerAuthentication(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
				// Copies the handler's decision back into the one-element array, the only way it
				// reaches the caller. The copy runs after the catch, so a throwing handler still
				// returns whatever Accept held when it threw.
				accept[0] = e._Accept;
			}
		}
		/// <summary>
		///   Shows the progress of the secure connection.
		/// </summary>
		[Description("Shows the progress of the secure connection.")]
		public event System.EventHandler<PopSSLStatusEventArgs> OnSSLStatus;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSSLStatus(string message)
		{
			if (OnSSLStatus != null)
			{
				PopSSLStatusEventArgs e = new PopSSLStatusEventArgs();
				
				e.Charset = obj.j();
				e._Message = message;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnSSLStatus, e);
                    }
                    else
                    {
					    OnSSLStatus(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the SSLStatus event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired when the message starts transferring.
		/// </summary>
		[Description("This event is fired when the message starts transferring.")]
		public event System.EventHandler<PopStartTransferEventArgs> OnStartTransfer;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransfer(int direction)
		{
			if (OnStartTransfer != null)
			{
				PopStartTransferEventArgs e = new PopStartTransferEventArgs();
				
				e.Charset = obj.j();
				e._Direction = direction;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnStartTransfer, e);
                    }
                    else
                    {
					    OnStartTransfer(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the StartTransfer event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}
		/// <summary>
		///   Fired when the message is transferred from <em> MailServer </em> .
		/// </summary>
		[Description("This event is fired when the message is transferred from MailServer .")]
		public event System.EventHandler<PopTransferEventArgs> OnTransfer;

		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL)
		{
			if (OnTransfer != null)
			{
				PopTransferEventArgs e = new PopTransferEventArgs();
				
				e.Charset = obj.j();
				e._Direction = direction;
				e._BytesTransferred = bytesTransferred;
				e._PercentDone = percentDone;
				// The buffer is handed over as is, without copying.
				e._TextB = text;
				e._EOL = EOL;

                try
                {
                    if ((invoker != null) & (invoker != System.Threading.SynchronizationContext.Current))
                    {
                        InvokeEvent(OnTransfer, e);
                    }
                    else
                    {
					    OnTransfer(this, e);
                    }
                }
                catch (Exception exception)
                {
                    alviVia.Jqo ce = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the Transfer event handler: " + exception.Message);
                    ReportEventError(ce);
                    obj.N(ce);
                }
			}
		}

        /// <summary>
        /// Raises OnError synchronously on the current thread, without going through InvokeThrough,
        /// to report a handler failure. The code and text come from the wrapped exception.
        /// </summary>
        private void ReportEventError(alviVia.Jqo ce)
		{
            if (OnError != null) {
                // Charset is not set on these args, unlike the args built in FireError.
                PopErrorEventArgs e = new PopErrorEventArgs();
                // ErrorCode and Description come from the wrapped exception. For handler failures
                // the code is the -1 given when it was built.
                e._ErrorCode = ce.n();
                e._Description = ce.S();
                OnError(this, e);
            }
        }

		#endregion
		#region Methods
		/// <summary>
		/// The Description mentions a Control, but the type is SynchronizationContext. For example,
		/// assign SynchronizationContext.Current captured on a UI thread. Null means handlers run
		/// on whichever thread fires the event.
		/// </summary>
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
        public System.Threading.SynchronizationContext InvokeThrough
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

        /// <summary>
        /// Runs an event handler on the InvokeThrough context and waits for it to finish. Callers
        /// use it only when a context is set and they are not already on it.
        /// </summary>
        private void InvokeEvent(Delegate onEvent, object onEventArgs)
        {
            // Held for the whole post-and-wait, so only one marshalled event is in flight per
            // instance. A second firing thread waits here until the first handler has finished.
            lock (syncObj)
            {
                bool done = false;
                Exception handlerError = null;
                // Post queues the handler on the chosen context and returns at once. The loop
                // below turns this into a synchronous call, so values a handler writes into the
                // event args are visible after InvokeEvent returns.
                invoker.Post(delegate(object e)
                {
                    try
                    {
                        // DynamicInvoke runs every subscriber of the multicast delegate in order,
                        // with this component as sender.
                        onEvent.DynamicInvoke(new[] { this, onEventArgs });
                    }
                    catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                    finally { done = true; }
                }, null);

                // Blocks the firing thread until the posted handler has run, waking every 10 ms on
                // syncObj. The flag is set in a finally block, so a handler that throws still ends
                // the wait; that exception is rethrown here after the wait.
                while (!done) { alviVia.Jq.I(syncObj, 10); }
                if (handlerError != null) throw handlerError;
            }
        }

		
        #endregion
	
		#region Properties

		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot
		{
			// Reads the lock object from obj. The setter hands a caller-chosen object to obj, so
			// the component and the caller can synchronize on the same lock.
			get { return ((alviVia.JY)obj).k(); }
			set { obj.T(value); }
		}

		/// <summary>
		///   The authentication mechanism to use when connecting to the mail server.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(PopAuthMechanisms.amUserPassword)]
		[Category("POP")]
		[Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
		public PopAuthMechanisms AuthMechanism
		{
			get
			{
			    try
			    {
					// Casts the int from obj to the enum without a range check, so an undefined
					// value can come back as a number with no named member.
					return (PopAuthMechanisms)(((alviVia.Sz)obj).n());
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					// The enum goes to obj as its int value. Every setter converts a Jqo from obj
					// into IPWorksEDIPopException.
					obj.KQ((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Shows whether the component is connected.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This shows whether the component is connected.")]
		public bool Connected
		{
			get
			{
			    try
			    {
					return obj.Ay();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   A set of properties related to firewall access.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("POP")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall
		{
			get
			{
			    try
			    {
					alviVia.hP val = obj.tE();
					// Each read wraps obj's current value in a new Firewall. Changes to a wrapper
					// only reach obj if it is assigned back through the setter. Null passes
					// through in both directions.
					return (val == null) ? null : new Firewall(val);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					// Null is passed to obj as null. A Firewall is unwrapped to the object obj
					// stores.
					obj.DK((value == null) ? null : value.Unwrap());
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeFirewall()
		{
			// The designer serializes Firewall only when a value exists.
			return (this.Firewall != null);
		}


		/// <summary>
		///   The current status of the component.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue(true)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The current status of the component.")]
		public bool Idle
		{
			get
			{
			    try {
					return obj.a();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Instructs the component to include the headers in the MessageText and LocalFile.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("POP")]
		[Description("This property instructs the component to include the headers in the MessageText and LocalFile.")]
		public bool IncludeHeaders
		{
			get
			{
			    try {
					return obj.RQ();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.Ib(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The last reply from the server.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The last reply from the server.")]
		public string LastReply
		{
			get
			{
			    try
			    {
					return (obj.S());
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Path to a local file to download the message body. If the file exists, it is overwritten (optional).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("This property includes the path to a local file to download the message body. If the file exists, it is overwritten (optional).")]
		public string LocalFile
		{
			get
			{
			    try
			    {
					return obj.g();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.QO(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The name of the local host or user-assigned IP interface through which connections are initiated or accepted.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost
		{
			get
			{
			    try
			    {
					return obj.AQ();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.bK(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The server port for POP (default 110).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue(110)]
		[Category("POP")]
		[Description("This property includes the server port for POP (default 110).")]
		public int MailPort
		{
			get
			{
			    try
			    {
					// No initial value is set for the port in the constructor, so the value read
					// comes from obj, not from the DefaultValue of 110.
					return obj.RR();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.Kp(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The name or address of a mail server (internet post office server).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("This property includes the name or address of a mail server (internet post office server).")]
		public string MailServer
		{
			get
			{
			    try
			    {
					return obj.Rv();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.KJ(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The maximum number of message lines other than headers to retrieve.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(0)]
		[Category("POP")]
		[Description("This property includes the maximum number of message lines other than headers to retrieve.")]
		public int MaxLines
		{
			get
			{
			    try
			    {
					return obj.RG();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					// Set to 0 by the constructor.
					obj.Ic(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Raw message content.
		/// </summary>
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property provides the raw message content.")]
		public byte[] MessageB
		{
			get
			{
			    try
			    {
					// The raw bytes as obj holds them, with no charset conversion.
					return obj.Ru();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Raw message content.
		/// </summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property provides the raw message content.")]
		public string Message
		{
			get
			{
			    try
			    {
					// Decodes the same bytes as MessageB using the charset obj currently reports,
					// so the string depends on that setting at read time.
					return alviVia.Joz.Y(obj.Ru(), obj.j());
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the CC header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the CC header of the last retrieved message.")]
		public string MessageCc
		{
			get
			{
			    try
			    {
					return obj.Rd();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The number of messages in the mailbox.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue(0)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the number of messages in the mailbox.")]
		public int MessageCount
		{
			get
			{
			    try
			    {
					return obj.Ri();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the date header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the date header of the last retrieved message.")]
		public string MessageDate
		{
			get
			{
			    try
			    {
					return obj.Rk();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the from header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the from header of the last retrieved message.")]
		public string MessageFrom
		{
			get
			{
			    try
			    {
					return obj.RH();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   A collection of the message headers as retrieved from the server.
		/// </summary>
		[Browsable(true)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This property includes a collection of the message headers as retrieved from the server.")]
		public HeaderList MessageHeaders
		{
			get
			{
			    try
			    {
					// A new HeaderList is built on each read over obj's current headers.
					return new HeaderList(obj.Rp(), true);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   A string representation of the full headers of the message as retrieved from the server.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes a string representation of the full headers of the message as retrieved from the server.")]
		[Category("POP")]
		public string MessageHeadersString
		{
			get
			{
			    try
			    {
					return obj.Re();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The current (selected) message.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(1)]
		[Category("POP")]
		[Description("This property includes the current (selected) message.")]
		public int MessageNumber
		{
			get
			{
			    try
			    {
					return obj.Rn();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					// The constructor sets this to 1, matching DefaultValue(1). Later operations
					// use it to pick the message.
					obj.Is(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   A collection of recipients for the current message.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		[Category("POP")]
		[Description("This property includes a collection of recipients for the current message.")]
		public MessageRecipientList MessageRecipients
		{
			get
			{
			    try
			    {
					// A new MessageRecipientList is built on each read over obj's current
					// recipients.
					return new MessageRecipientList(obj.z(), true);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the Reply-To header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the Reply-To header of the last retrieved message.")]
		public string MessageReplyTo
		{
			get
			{
			    try
			    {
					return obj.Ro();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the Subject header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the Subject header of the last retrieved message.")]
		public string MessageSubject
		{
			get
			{
			    try
			    {
					return obj.RB();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The full text of the message as retrieved from the server.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("This property includes the full text of the message as retrieved from the server.")]
		public string MessageText
		{
			get
			{
			    try
			    {
					return obj.Rc();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The value of the To header of the last retrieved message.
		/// </summary>
		[Browsable(true)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("This property includes the value of the To header of the last retrieved message.")]
		public string MessageTo
		{
			get
			{
			    try
			    {
					return obj.Ra();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The password for the mailbox user.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("This property includes the password for the mailbox user.")]
		public string Password
		{
			get
			{
			    try
			    {
					return obj.Rt();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.KZ(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   Server certificate to accept unconditionally.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("POP")]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
		public Certificate SSLAcceptServerCert
		{
			get
			{
			    try
			    {
					alviVia.No val = obj.bZ();
					// Returns a new wrapper on every read, so two reads give distinct Certificate
					// objects. Null stays null.
					return (val == null) ? null : new Certificate(val);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					// Null is passed through; a Certificate is unwrapped before being handed to
					// obj.
					obj.bb((value == null) ? null : value.Unwrap());
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLAcceptServerCert()
		{
			// The designer serializes this certificate only when it is set.
			return (SSLAcceptServerCert != null);
		}

		/// <summary>
		///   The certificate to be used during SSL negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("POP")]
		[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("The certificate to be used during SSL negotiation.")]
		public Certificate SSLCert
		{
			get
			{
			    try
			    {
					alviVia.No val = obj.As();
					return (val == null) ? null : new Certificate(val);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.bA((value == null) ? null : value.Unwrap());
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLCert()
		{
			// The designer serializes SSLCert only when one is set.
			return (SSLCert != null);
		}

		/// <summary>
		///   Whether TLS/SSL is enabled.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("POP")]
		[Description("Whether TLS/SSL is enabled.")]
		public bool SSLEnabled
		{
			get
			{
			    try
			    {
					return obj.Fs();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.DD(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   This specifies the SSL/TLS implementation to use.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(PopSSLProviders.sslpAutomatic)]
		[Category("POP")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("This specifies the SSL/TLS implementation to use.")]
		public PopSSLProviders SSLProvider
		{
			get
			{
			    try
			    {
					// Cast from int without validation, as with AuthMechanism.
					return (PopSSLProviders)(obj.Fz());
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.Da((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   An X509 certificate object.
		/// </summary>
		[ReadOnly(true)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("POP")]
		[Description("The server certificate for the last established connection.")]
		public Certificate SSLServerCert
		{
			get
			{
			    try
			    {
					alviVia.No val = obj.Ab();
					return (val == null) ? null : new Certificate(val);
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		bool ShouldSerializeSSLServerCert()
		{
			// Never serialized: this is the certificate the server presented on the last
			// connection, a run-time value.
			return false;
		}

		/// <summary>
		///   Determines how the component starts the SSL negotiation.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(PopSSLStartModes.sslNone)]
		[Category("POP")]
		[Description("Determines how the component starts the SSL negotiation.")]
		public PopSSLStartModes SSLStartMode
		{
			get
			{
			    try
			    {
					// Cast from int without validation. The constructor sets 3 while DefaultValue
					// names sslNone, so both should stay the same number.
					return (PopSSLStartModes)(obj.bp());
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.bc((int)value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   A timeout for the component.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(60)]
		[Category("POP")]
		[Description("A timeout for the component.")]
		public int Timeout
		{
			get
			{
			    try
			    {
					// Read through the alviVia.Md view of obj and set through cv, which the
					// constructor sets to 60.
					return obj.k();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.cv(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}

		/// <summary>
		///   The user identifier for the mailbox.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue("")]
		[Category("POP")]
		[Description("This property includes the user identifier for the mailbox.")]
		public string User
		{
			get
			{
			    try
			    {
					return obj.RL();
				}
				catch(alviVia.Jqo e)
				{
					throw (new IPWorksEDIPopException(e));
				}
			}
			set
			{
			    try
			    {
					obj.Kh(value);
				}
				catch(alviVia.Jqo e)
				{
					throw(new IPWorksEDIPopException(e));
				}
			}
		}
	

		/// <summary>
	    ///  Sets or retrieves a configuration setting.
	    /// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString)
        {
             return await Config(configurationString, new System.Threading.CancellationToken());
        }

		/// <summary>
	    ///  Sets or retrieves a configuration setting.
	    /// </summary>
        public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken)
		{
			// These keys are answered here, before the licence check and before obj is involved.
			// So they work even when RTKCheck would throw.
			if(configurationString=="NodeID")
                return alviVia.wB.a();
            if(configurationString=="BuildInfo")
                return "22.0.8797";
			if(configurationString=="MajorVersion")
                return "22";
			if(configurationString=="LicenseInfo")
				return (((string)(alviVia.M.W(24, typeof(Pop), rtk, ""))));
			// Only a setting in the form "UseFIPSCompliantAPI=..." with a key before the '='
			// triggers this extra call. The match ignores leading spaces and case. A plain read of
			// the key does not trigger it.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				alviVia.M.N(rtk);
			// Every call except the keys above goes through the runtime key check first. After one
			// success the check is skipped.
			RTKCheck();

			bool configGuardTaken = false;
			try
            {
                // The guard lets only one Config call into obj at a time. Calls of other methods
                // use other guards, so they can still overlap with Config. The disposed check
                // skips the wait once the semaphores have been disposed.
                if(!disposed)
                { await ConfigGuard.WaitAsync(cancellationToken); configGuardTaken = true; }

                ((alviVia.JY)obj).n(cancellationToken);
				string retVal = await obj.U(configurationString);
				return retVal;
			}
			catch(alviVia.Jqo e)
			{
                // Runs before wrapping. A cancellation must reach the caller as
                // TaskCanceledException, not as IPWorksEDIPopException.
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                ((alviVia.JY)obj).n(new System.Threading.CancellationToken());
                // Release is paired with a completed wait above, and only while not disposed.
                if(!disposed && configGuardTaken)
                    ConfigGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Connects to the store of a mail server, and optionally authenticates.
		/// </summary>
		public async System.Threading.Tasks.Task Connect()
        {
             // The parameterless overloads pass a default token, which can never be cancelled.
             await Connect(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Connects to the store of a mail server, and optionally authenticates.
		/// </summary>
        public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool connectGuardTaken = false;
			try
			{
                if(!disposed)
                { await ConnectGuard.WaitAsync(cancellationToken); connectGuardTaken = true; }

				obj.n(cancellationToken);
				// Runs while holding only ConnectGuard. A Connect can run at the same time as a
				// Retrieve or another method, since those use their own guards.
				await obj.AA();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && connectGuardTaken)
                    ConnectGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Deletes the current message, which is defined by <see cref="IPWorksEDI.Pop.MessageNumber">MessageNumber</see> .
		/// </summary>
		public async System.Threading.Tasks.Task Delete()
        {
             await Delete(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Deletes the current message, which is defined by <see cref="IPWorksEDI.Pop.MessageNumber">MessageNumber</see> .
		/// </summary>
        public async System.Threading.Tasks.Task Delete(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool deleteGuardTaken = false;
			try
            {
                if(!disposed)
                { await DeleteGuard.WaitAsync(cancellationToken); deleteGuardTaken = true; }

                obj.n(cancellationToken);
				// Acts on the message picked by MessageNumber.
				await obj.F();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && deleteGuardTaken)
                    DeleteGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Disconnects from the store of the mail server.
		/// </summary>
		public async System.Threading.Tasks.Task Disconnect()
        {
             await Disconnect(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Disconnects from the store of the mail server.
		/// </summary>
        public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool disconnectGuardTaken = false;
			try
            {
                if(!disposed)
                { await DisconnectGuard.WaitAsync(cancellationToken); disconnectGuardTaken = true; }

                obj.n(cancellationToken);
				await obj.AW();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && disconnectGuardTaken)
                    DisconnectGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
		public async System.Threading.Tasks.Task DoEvents()
        {
             await DoEvents(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Processes events from the internal message queue.
		/// </summary>
        public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool doEventsGuardTaken = false;
			try
            {
                if(!disposed)
                { await DoEventsGuard.WaitAsync(cancellationToken); doEventsGuardTaken = true; }

                obj.n(cancellationToken);
				await obj.m();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && doEventsGuardTaken)
                    DoEventsGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Interrupts the current method.
		/// </summary>
		public async System.Threading.Tasks.Task Interrupt()
        {
             await Interrupt(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Interrupts the current method.
		/// </summary>
        public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool interruptGuardTaken = false;
			try
            {
                if(!disposed)
                { await InterruptGuard.WaitAsync(cancellationToken); interruptGuardTaken = true; }

                obj.n(cancellationToken);
				// Holds only InterruptGuard, so it can run while another method is still in
				// progress.
				await obj.bv();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && interruptGuardTaken)
                    InterruptGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Retrieves information about messages in the POP mailbox.
		/// </summary>
		public async System.Threading.Tasks.Task ListMessageSizes()
        {
             await ListMessageSizes(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Retrieves information about messages in the POP mailbox.
		/// </summary>
        public async System.Threading.Tasks.Task ListMessageSizes(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool listMessageSizesGuardTaken = false;
			try
            {
                if(!disposed)
                { await ListMessageSizesGuard.WaitAsync(cancellationToken); listMessageSizesGuardTaken = true; }

                obj.n(cancellationToken);
				// OnMessageList fires for each message, once per message, during this await.
				await obj.n();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && listMessageSizesGuardTaken)
                    ListMessageSizesGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Retrieves the list of unique message IDs.
		/// </summary>
		public async System.Threading.Tasks.Task ListMessageUIDs()
        {
             await ListMessageUIDs(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Retrieves the list of unique message IDs.
		/// </summary>
        public async System.Threading.Tasks.Task ListMessageUIDs(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool listMessageUIDsGuardTaken = false;
			try
            {
                if(!disposed)
                { await ListMessageUIDsGuard.WaitAsync(cancellationToken); listMessageUIDsGuardTaken = true; }

                obj.n(cancellationToken);
				// Also reports through OnMessageList.
				await obj.u();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && listMessageUIDsGuardTaken)
                    ListMessageUIDsGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Localize a message date by changing the time zone, if necessary.
		/// </summary>
		public async System.Threading.Tasks.Task<string> LocalizeDate(string dateTime)
        {
             return await LocalizeDate(dateTime, new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Localize a message date by changing the time zone, if necessary.
		/// </summary>
        public async System.Threading.Tasks.Task<string> LocalizeDate(string dateTime, System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool localizeDateGuardTaken = false;
			try
            {
                if(!disposed)
                { await LocalizeDateGuard.WaitAsync(cancellationToken); localizeDateGuardTaken = true; }

                obj.n(cancellationToken);
				// Goes through the same guard and cancellation pattern even though no server call
				// is implied by its signature.
				string retVal = await obj.Kv(dateTime);
				return retVal;
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && localizeDateGuardTaken)
                    LocalizeDateGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Queries the size of a message in the POP mailbox.
		/// </summary>
		public async System.Threading.Tasks.Task<long> QueryMessageSize()
        {
             return await QueryMessageSize(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Queries the size of a message in the POP mailbox.
		/// </summary>
        public async System.Threading.Tasks.Task<long> QueryMessageSize(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool queryMessageSizeGuardTaken = false;
			try
            {
                if(!disposed)
                { await QueryMessageSizeGuard.WaitAsync(cancellationToken); queryMessageSizeGuardTaken = true; }

                obj.n(cancellationToken);
				// Measures the message picked by MessageNumber.
				long retVal = await obj.R();
				return retVal;
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && queryMessageSizeGuardTaken)
                    QueryMessageSizeGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Queries the unique identifier (UID) of a message in the POP mailbox.
		/// </summary>
		public async System.Threading.Tasks.Task<string> QueryMessageUID()
        {
             return await QueryMessageUID(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Queries the unique identifier (UID) of a message in the POP mailbox.
		/// </summary>
        public async System.Threading.Tasks.Task<string> QueryMessageUID(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool queryMessageUIDGuardTaken = false;
			try
            {
                if(!disposed)
                { await QueryMessageUIDGuard.WaitAsync(cancellationToken); queryMessageUIDGuardTaken = true; }

                obj.n(cancellationToken);
				return await obj.t();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && queryMessageUIDGuardTaken)
                    QueryMessageUIDGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Queries the total size of the current POP mailbox.
		/// </summary>
		public async System.Threading.Tasks.Task<long> QueryTotalSize()
        {
             return await QueryTotalSize(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Queries the total size of the current POP mailbox.
		/// </summary>
        public async System.Threading.Tasks.Task<long> QueryTotalSize(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool queryTotalSizeGuardTaken = false;
			try
            {
                if(!disposed)
                { await QueryTotalSizeGuard.WaitAsync(cancellationToken); queryTotalSizeGuardTaken = true; }

                obj.n(cancellationToken);
				return await obj.L();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && queryTotalSizeGuardTaken)
                    QueryTotalSizeGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Resets any resources used by the component.
		/// </summary>
		public async System.Threading.Tasks.Task Reset()
        {
             await Reset(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Resets any resources used by the component.
		/// </summary>
        public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool resetGuardTaken = false;
			try
			{
                if(!disposed)
                { await ResetGuard.WaitAsync(cancellationToken); resetGuardTaken = true; }

				obj.n(cancellationToken);
				await obj.U();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && resetGuardTaken)
                    ResetGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Retrieves a message.
		/// </summary>
		public async System.Threading.Tasks.Task Retrieve()
        {
             await Retrieve(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Retrieves a message.
		/// </summary>
        public async System.Threading.Tasks.Task Retrieve(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool retrieveGuardTaken = false;
			try
            {
                if(!disposed)
                { await RetrieveGuard.WaitAsync(cancellationToken); retrieveGuardTaken = true; }

                obj.n(cancellationToken);
				// Retrieves the message picked by MessageNumber. OnStartTransfer, OnTransfer and
				// OnEndTransfer fire during this await.
				await obj.i();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && retrieveGuardTaken)
                    RetrieveGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Retrieves headers from the mail server.
		/// </summary>
		public async System.Threading.Tasks.Task RetrieveHeaders()
        {
             await RetrieveHeaders(new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Retrieves headers from the mail server.
		/// </summary>
        public async System.Threading.Tasks.Task RetrieveHeaders(System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool retrieveHeadersGuardTaken = false;
			try
            {
                if(!disposed)
                { await RetrieveHeadersGuard.WaitAsync(cancellationToken); retrieveHeadersGuardTaken = true; }

                obj.n(cancellationToken);
				// OnHeader fires for each header during this await.
				await obj.M();
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && retrieveHeadersGuardTaken)
                    RetrieveHeadersGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Sends a command to the mail server.
		/// </summary>
		public async System.Threading.Tasks.Task SendCommand(string command)
        {
             await SendCommand(command, new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Sends a command to the mail server.
		/// </summary>
        public async System.Threading.Tasks.Task SendCommand(string command, System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool sendCommandGuardTaken = false;
			try
            {
                if(!disposed)
                { await SendCommandGuard.WaitAsync(cancellationToken); sendCommandGuardTaken = true; }

                obj.n(cancellationToken);
				// Passes the text to obj as is; the reply can be read afterwards from LastReply.
				await obj.Kd(command);
			}
			catch(alviVia.Jqo e)
			{
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && sendCommandGuardTaken)
                    SendCommandGuard.Release();
            }
		}
		
    
	    /// <summary>
		///   Sets the stream where the contents of the message is written to.
		/// </summary>
		public async System.Threading.Tasks.Task SetMessageStream(System.IO.Stream messageStream)
        {
             await SetMessageStream(messageStream, new System.Threading.CancellationToken());
        }

		/// <summary>
		///   Sets the stream where the contents of the message is written to.
		/// </summary>
        public async System.Threading.Tasks.Task SetMessageStream(System.IO.Stream messageStream, System.Threading.CancellationToken cancellationToken)
		{
			RTKCheck();

			bool setMessageStreamGuardTaken = false;
			try
            {
                if(!disposed)
                { await SetMessageStreamGuard.WaitAsync(cancellationToken); setMessageStreamGuardTaken = true; }

                obj.n(cancellationToken);
				// A direct cast: a stream that is not an alviVia.JaJ throws InvalidCastException.
				// That exception is not caught by the Jqo handler below, so it reaches the caller
				// unwrapped.
				await obj.KU((alviVia.JaJ)(messageStream));
			}
			catch(alviVia.Jqo e)
			{
                // Same order as the other methods: surface a cancellation first, then wrap any
                // other Jqo.
                CheckCancelException(e);
				throw (new IPWorksEDIPopException(e));
			}
            finally
            {
                obj.n(new System.Threading.CancellationToken());
                if(!disposed && setMessageStreamGuardTaken)
                    SetMessageStreamGuard.Release();
            }
		}
		
    
	#endregion

	}

}
