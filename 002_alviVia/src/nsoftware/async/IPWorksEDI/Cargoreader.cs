/*
 * Wraps a core Cargo-IMP reader object as a designer-friendly component with task-based methods.
 * The constructor builds the core and then runs one of several license checks. Properties pass
 * straight through to the core, turning its EdiException into IPWorksEDICargoreaderException. Each
 * async method calls RTKCheck, takes its own one-slot semaphore unless the component is disposed,
 * and hands its cancellation token to the core. It resets that token to None in finally, and a
 * TaskCanceledException anywhere in the inner-exception chain is rethrown as it is rather than
 * wrapped. Core events come back through FireError and FireResolveSchema, which can be marshalled
 * onto the InvokeThrough context.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI {
	using IComponentEvents=alviVia.Jdh;
	using NodeId=alviVia.wB;
	using CargoreaderCore=alviVia.JJx;
	using WaitHelper=alviVia.Jq;
	using EdiException=alviVia.Jqo;
	using LicenseHelper=alviVia.M;
	using ComponentCore=alviVia.JY;
	using InputStreamAdapter=alviVia.JaJ;
	using RuntimeLicenseContext=alviVia.e;
    [System.ComponentModel.DefaultEvent("OnResolveSchema")]
    [System.ComponentModel.LicenseProviderAttribute(typeof(CargoreaderExtraValues))]
	public class Cargoreader : System.ComponentModel.Component, IComponentEvents {
		/// <summary>
		/// Core instance created in the constructor; every property, event and method below
		/// delegates to it.
		/// </summary>
		private CargoreaderCore obj;
		/// <summary>
		/// Lock object shared with the core at construction; InvokeEvent locks on it and passes it
		/// to WaitHelper.I while waiting for a posted handler.
		/// </summary>
		private Object syncObj;
		/// <summary>
		/// Set on the first Dispose; once true, the async methods neither wait on nor release their
		/// semaphores, because those semaphores have been disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Runtime license string, supplied by the constructor or the RuntimeLicense setter; null
		/// means none has been given.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch, kept so
		/// MyDispose can dispose it.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Static key passed to both LockContext and UnlockContext, so only this code can unlock
		/// the context it locked.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when set, otherwise GetHttpContextBase; any exception becomes null, so
		/// callers only need a null test.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx??GetHttpContextBase();
			}
			catch (Exception)
			{
				return null;
			}
		}
		private static object GetHttpContextBase()
		{
			return null;
		}
		/// <summary>
		/// Walks e and its InnerException chain and rethrows the first TaskCanceledException it
		/// finds. If there is none it returns normally, and the caller then wraps e.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}
		public Cargoreader() : this(null, null) {}
		public Cargoreader(string rtk) : this (null, rtk) {}
		public Cargoreader(System.ComponentModel.IContainer container) : this (container, null) {}
		/// <summary>
		/// One SemaphoreSlim(1,1) per operation, so two concurrent calls to the same operation run
		/// one after the other, while different operations do not wait on each other.
		/// </summary>
		private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ParseGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
		private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1,1);
		public Cargoreader(System.ComponentModel.IContainer container, string rtk) {
			// Adding to the container lets the container dispose this component along with its
			// other members.
			if (container != null) container.Add(this);
			// An EdiException during core setup is swallowed and construction goes on to the
			// license step; if the core's own constructor threw, obj stays null.
			try {
				syncObj = new Object();
				obj = new CargoreaderCore(this, syncObj);
				((ComponentCore)obj).E("IPWorksEDI");
				obj.C("8797");
				obj.M("");
			}
			catch (EdiException) {
			}
			// License branches are tried in order: ComponentCore.F() true marks the check passed,
			// then an explicit rtk is checked at once, then an HTTP context at runtime, and
			// otherwise plain validation.
			if(ComponentCore.F()) {
				rtk_pass = true;
			} else if(rtk !=null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// CurrentContext is process-wide, so swapping it happens under a lock and
				// LockContext; finally always unlocks and then restores the saved context.
				lock(typeof(System.ComponentModel.LicenseManager)) {
					object _savedCtx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new RuntimeLicenseContext();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// Exceptions from Validate are dropped in this branch, whereas in the last
						// branch a failed LicenseManager.Validate throws out of the constructor.
						System.ComponentModel.LicenseManager.Validate(typeof(Cargoreader), this);
					} catch(Exception) {
					} finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = (System.ComponentModel.LicenseContext)_savedCtx;
					}
				}
			} else {
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Cargoreader), this);
			}
		}
		[System.ComponentModel.Editor("nsoftware.async.IPWorksEDI.AboutCargoreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
		[System.ComponentModel.DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		[System.ComponentModel.ParenthesizePropertyName(true)]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			// Any assigned value is discarded, so About always reads the fixed string.
			set{}
		}
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[Category("CargoReader")]
		[System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// When rtk is null or empty, asks LicenseHelper.G for a key and caches it in rtk; a
			// failure is ignored and the getter returns "" instead of null.
			get { if(rtk!=null && rtk.Length>0) return rtk; else {try {int l=0; rtk=LicenseHelper.G(60,typeof(Cargoreader),ref l);} catch(Exception) {} return rtk ?? ""; }}
			set {
				// Null or empty leaves rtk unchanged. "-" first passes the length test and is
				// stored, then the next line clears it, so "-" ends as rtk == null.
				if(value!=null && value.Length>0) rtk=value;
				if (value=="-") rtk = null;
			}
		}
		private bool rtk_pass = false;
		/// <summary>
		/// rtk_pass is set only after LicenseHelper.k returns. If k throws, the exception reaches
		/// the caller and the check is retried on the next call.
		/// </summary>
		private void RTKCheck() {
			if(!rtk_pass) {
				LicenseHelper.k(60,typeof(Cargoreader),rtk);
				rtk_pass = true;
			}
		}
		/// <summary>
		/// Runs on every Dispose call; lob is nulled so it is disposed once, but obj.Dispose is
		/// called again on each repeat.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		/// <summary>
		/// The semaphores are disposed only on the first call. base.Dispose sits in finally so the
		/// base Component still disposes even if the core's disposal throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					ConfigGuard.Dispose();
					LoadSchemaGuard.Dispose();
					ParseGuard.Dispose();
					ResetGuard.Dispose();
					SetInputStreamGuard.Dispose();
				}
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		[System.ComponentModel.Description("Information about errors during data delivery.")]
		public event EventHandler<CargoreaderErrorEventArgs> OnError;
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				CargoreaderErrorEventArgs e = new CargoreaderErrorEventArgs();
				e.Charset = ((ComponentCore)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// Reference comparison: a different SynchronizationContext instance counts as
					// another context even if it targets the same thread.
					if (invoker != null && !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnError, e);
					} else {
						OnError(this, e);
					}
				} catch (Exception ex) {
					EdiException exception = new EdiException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(exception);
				}
			}
		}
		
		[System.ComponentModel.Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
		public event EventHandler<CargoreaderResolveSchemaEventArgs> OnResolveSchema;
		[EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
		public void FireResolveSchema(string messageIdentifier, string version) {
			if (OnResolveSchema != null) {
				CargoreaderResolveSchemaEventArgs e = new CargoreaderResolveSchemaEventArgs();
				e.Charset = ((ComponentCore)obj).j();
				e._MessageIdentifier = messageIdentifier;
				e._Version = version;
				try {
					if (invoker != null && !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
						InvokeEvent(OnResolveSchema, e);
					} else {
						OnResolveSchema(this, e);
					}
				} catch (Exception ex) {
					EdiException exception = new EdiException(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(exception);
					obj.N(exception);
				}
			}
		}
		
		/// <summary>
		/// Calls OnError inline on the current thread, ignoring InvokeThrough, and leaves Charset
		/// unset. An exception from that handler leaves this method, so the obj.N call after it is
		/// not reached.
		/// </summary>
		private void ReportEventError(EdiException ce) {
			if (OnError != null) {
				CargoreaderErrorEventArgs e = new CargoreaderErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				OnError(this, e);
			}
		}
		/// <summary>
		/// Null means events are raised on whatever thread the core uses.
		/// </summary>
		private SynchronizationContext invoker;
		[System.ComponentModel.DefaultValue(null)]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value;}
		}
		
		/// <summary>
		/// Posts the handler to invoker, then loops calling WaitHelper.I(syncObj, 10) until the
		/// posted delegate sets finished. DynamicInvoke wraps handler exceptions in
		/// TargetInvocationException, so the inner exception is captured and rethrown here on the
		/// calling thread.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// Set in finally so the wait loop ends whether the handler succeeded or
						// threw.
						finished = true;
					}
				}, null);
				while (!finished) {
					WaitHelper.I(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}
		
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public Object SyncRoot { 
			get { return ((ComponentCore)obj).k(); } 
			set { obj.T(value); }
		}

			/// <summary>
		/// A collection of errors that occurred when parsing the Cargo-IMP messages.
		/// </summary>
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Description("A collection of errors that occurred when parsing the Cargo-IMP messages.")]
		[System.ComponentModel.Category("CargoReader")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public CargoErrorList Errors {
			get { 
				try {
					// Builds a new CargoErrorList over the core's data on every read.
					return new CargoErrorList(this.obj.E(), true);
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
		}
		/// <summary>
		/// The data to parse.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Description("The data to parse.")]
		[System.ComponentModel.Category("CargoReader")]
		[System.ComponentModel.Browsable(true)]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		public string InputData {
			get { 
				try {
					return this.obj.n();
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
			set { 
				try {
					this.obj.M( value);
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
		}
		/// <summary>
		/// The file to parse.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[System.ComponentModel.DefaultValue("")]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("CargoReader")]
		[System.ComponentModel.Description("The file to parse.")]
		public string InputFile {
			get { 
				try {
					return this.obj.i();
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
			set { 
				try {
					this.obj.a( value);
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
		}
		/// <summary>
		/// Collection of values after parsing the Cargo-Imp messages.
		/// </summary>
		[System.ComponentModel.Description("Collection of values after parsing the Cargo-Imp messages.")]
		[System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
		[System.ComponentModel.Browsable(false)]
		[System.ComponentModel.Category("CargoReader")]
		public CargoValueList Values {
			get { 
				try {
					// Builds a new CargoValueList over the core's data on every read.
					return new CargoValueList(this.obj.S(), true);
				}
				catch (EdiException e) {
					throw new IPWorksEDICargoreaderException(e);
				}
			}
		}

		/// <summary>
		///   Gets or sets a string that represents a configuration setting for the control. 
		/// </summary>
		/// <param name="configurationString">
		/// Configuration setting string.
		/// </param>
			/// <returns>The configuration setting after performing the operation.</returns>
			public Task<string> Config (string configurationString) {
			return Config(configurationString,CancellationToken.None);
		}
		public async Task<string> Config (string configurationString, CancellationToken cancellationToken) {
			string ret;
			// These four exact, case-sensitive keys are answered locally, before RTKCheck and
			// without the guard; "nodeid" in lower case falls through to the core.
			if (configurationString == "NodeID") {
				return NodeId.a();
			}
			if (configurationString == "BuildInfo") {
				return "22.0.8797";
			}
			if (configurationString == "MajorVersion") {
				return "22";
			}
			if (configurationString == "LicenseInfo") {
				return LicenseHelper.W(60,typeof(Cargoreader),rtk, "");
			}
			// TrimStart with an empty array trims whitespace. "  UseFIPSCompliantAPI=true" matches
			// because '=' is at index > 0, while a bare "UseFIPSCompliantAPI" query does not
			// match; either way the string still goes on to the core.
			if (configurationString != null && configurationString.TrimStart(new char[] {}).StartsWith("UseFIPSCompliantAPI",StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				LicenseHelper.N(rtk);
			}
			RTKCheck();
			// WaitAsync is awaited before the try, so if it is cancelled it throws without
			// reaching the finally that would release a slot never taken.
			if (!disposed) await ConfigGuard.WaitAsync(cancellationToken);
			try {
				((ComponentCore)obj).n(cancellationToken);
				ret = await obj.U(configurationString);
				return ret;
			}
			catch (EdiException e) {
				// The cancellation check runs before wrapping, so a cancelled call surfaces as
				// TaskCanceledException.
				CheckCancelException(e);
				throw new IPWorksEDICargoreaderException(e);
			}
			finally {
				((ComponentCore)obj).n(CancellationToken.None);
				if (!disposed) ConfigGuard.Release();
			}
		}

			/// <summary>
	/// Loads the schema specified from a file.
	/// </summary>
	/// <param name="fileName">Input file name.</param>
		public Task LoadSchema (string fileName) {
			return LoadSchema(fileName,CancellationToken.None);
		}
		public async Task LoadSchema (string fileName, CancellationToken cancellationToken) {
			RTKCheck();
			// Same guard, token and exception pattern as Config.
			if (!disposed) await LoadSchemaGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.S(fileName);
				return;
			}
			catch (EdiException e) {
				CheckCancelException(e);
				throw new IPWorksEDICargoreaderException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) LoadSchemaGuard.Release();
			}
		}

		/// <summary>
	/// Parses the source data and populates values and errors.
	/// </summary>
		public Task Parse () {
			return Parse(CancellationToken.None);
		}
		public async Task Parse (CancellationToken cancellationToken) {
			RTKCheck();
			// Same guard, token and exception pattern as Config.
			if (!disposed) await ParseGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.j();
				return;
			}
			catch (EdiException e) {
				CheckCancelException(e);
				throw new IPWorksEDICargoreaderException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ParseGuard.Release();
			}
		}

		/// <summary>
	/// Resets the Cargoreader object to its initial state.
	/// </summary>
		public Task Reset () {
			return Reset(CancellationToken.None);
		}
		public async Task Reset (CancellationToken cancellationToken) {
			RTKCheck();
			// Same guard, token and exception pattern as Config.
			if (!disposed) await ResetGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				await obj.yQ();
				return;
			}
			catch (EdiException e) {
				CheckCancelException(e);
				throw new IPWorksEDICargoreaderException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) ResetGuard.Release();
			}
		}

			/// <summary>
	/// Specifies the input stream instead of <b>InputFile</b> or <b>InputData</b>.
	/// </summary>
	/// <param name="inputStream">Input stream.</param>
		public Task SetInputStream (System.IO.Stream inputStream) {
			return SetInputStream(inputStream,CancellationToken.None);
		}
		public async Task SetInputStream (System.IO.Stream inputStream, CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) await SetInputStreamGuard.WaitAsync(cancellationToken);
			try {
				obj.n(cancellationToken);
				// The cast happens inside the try with the guard held, so whatever it throws still
				// reaches the finally that restores the token and releases the guard; only
				// EdiException is wrapped.
				await obj.k((InputStreamAdapter)inputStream);
				return;
			}
			catch (EdiException e) {
				CheckCancelException(e);
				throw new IPWorksEDICargoreaderException(e);
			}
			finally {
				obj.n(CancellationToken.None);
				if (!disposed) SetInputStreamGuard.Release();
			}
		}

	}
}
