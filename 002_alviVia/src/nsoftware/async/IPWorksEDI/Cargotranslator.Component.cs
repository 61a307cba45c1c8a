/*
 * Wraps an inner translation engine, held in obj, in a designer-friendly Component for converting
 * Cargo-IMP data. Each property accessor forwards to obj and rethrows any Jqo as
 * IPWorksEDICargotranslatorException. Each async operation first runs RTKCheck, then waits on its
 * own one-slot SemaphoreSlim. It hands the cancellation token to obj for the call and swaps in
 * CancellationToken.None in finally. The constructor builds obj and settles licensing before any
 * other member is used. FireError and FireResolveSchema build event args and either call handlers
 * directly or marshal them through InvokeThrough.
 */
using System;
using System.ComponentModel;

using alviVia;

namespace nsoftware.@async.IPWorksEDI{
	/// <summary>
	/// OnResolveSchema is what designers pick by default, and the license provider named here is
	/// the one LicenseManager.Validate consults in the constructor.
	/// </summary>
	[DefaultEvent("OnResolveSchema")]
	[LicenseProvider(typeof(CargotranslatorExtraValues))]
	/// <summary>
	///   Used for converting between Cargo-IMP and XML or EDI.
	/// </summary>
	public class Cargotranslator : System.ComponentModel.Component, alviVia.JdS, alviVia.Jdh {
		/// <summary>
		/// Passed to LockContext and UnlockContext so that, while Validate runs, no other code can
		/// replace the temporarily installed LicenseContext.
		/// </summary>
		private static readonly Object licenseManagerLock = new Object();
		private static Object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when set, else GetHttpContextBase(), which gives null here; any
		/// exception is swallowed and reported as null, which steers the constructor away from its
		/// context-swapping license branch.
		/// </summary>
		private static Object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}

		private static Object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// The engine behind every property and operation; created in the constructor with this and
		/// syncObj.
		/// </summary>
		private alviVia.JJu obj;
		/// <summary>
		/// Shared with obj and locked by InvokeEvent for the whole time it waits on a marshalled
		/// handler.
		/// </summary>
		private Object syncObj;

		/// <summary>
		/// Runtime key: set by the constructor or the RuntimeLicense setter, or filled lazily by
		/// the RuntimeLicense getter.
		/// </summary>
		private string rtk;

		/// <summary>
		/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so
		/// a cancelled call surfaces as cancellation instead of being wrapped. Example: a Jqo whose
		/// inner exception is a TaskCanceledException is rethrown as that inner exception on the
		/// second pass of the loop.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is System.Threading.Tasks.TaskCanceledException)
					throw e;
				e = e.InnerException;
			}
		}

		/// <summary>
		/// All shorter constructors chain into the two-argument one with null for what they omit.
		/// </summary>
		public Cargotranslator() : this(null, null) { }

		public Cargotranslator(string rtk) : this(null, rtk) { }

		public Cargotranslator(System.ComponentModel.IContainer container) : this(container, null) { }

		/// <summary>
		/// License returned by the plain Validate path; released in MyDispose.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// Set once by Dispose; after that the operations neither wait on nor release their guards,
		/// because the guards are disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Once true, RTKCheck does nothing further.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// One guard per operation, each admitting a single caller, so two Translate calls run one
		/// at a time while Translate and Reset do not wait for each other.
		/// </summary>
		private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetInputStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		private System.Threading.SemaphoreSlim TranslateGuard = new System.Threading.SemaphoreSlim(1,1);

		/// <summary>
		/// The container is joined first, so the component is added even if licensing later throws.
		/// </summary>
		public Cargotranslator(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);		
			// A Jqo raised while setting up obj is swallowed, so construction still reaches the
			// licensing checks.
			try {
				syncObj = new object();
				obj = new alviVia.JJu(this, syncObj);
				((alviVia.JY)obj).E("IPWorksEDI");
				obj.C("8797");
				((alviVia.JJx)obj).M("");
				// Same call the Overwrite setter makes, so Overwrite starts as false, matching its
				// DefaultValue.
				obj.E(false);
			}
			catch (alviVia.Jqo) { }
			// Licensing is chosen in order: JY.F() true skips every check, an explicit key is
			// checked at once, a runtime HTTP-context case validates under a swapped context with
			// errors ignored, and otherwise a plain Validate runs.
			if (alviVia.JY.F()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				// Ensures there is no license popup.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// Saved so that finally can put the caller's context back whatever Validate
					// does.
					System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The result is not stored in lob here, and any failure is swallowed by
						// the empty catch.
						System.ComponentModel.LicenseManager.Validate(typeof(Cargotranslator), this);
					}
					catch(Exception) {}
					finally {
						// Unlock has to come before restoring the context, because LicenseManager
						// refuses to change CurrentContext while it is locked.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = ctx;
					}
				} // lock
			} else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so on this path a failure escapes the constructor.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Cargotranslator), this);
			}
		}

		///<summary>Shows details about the IPWorks EDI component.</summary>
		[System.ComponentModel.Editor("nsoftware.async.IPWorksEDI.AboutCargotranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")][System.ComponentModel.DefaultValue("IPWorks EDI 2022 - www.product-vendor.example")][System.ComponentModel.Description("Information about the component. Click to visit the product web page.")][System.ComponentModel.ParenthesizePropertyName(true)]
		public string About {
			// Fixed text; the setter discards whatever is assigned.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { return; }
		}

		///<summary>The runtime license key.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)][System.ComponentModel.DefaultValue("")][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")] 
		public string RuntimeLicense {
			// Returns the cached key when non-empty; otherwise asks M.G and caches its answer. Any
			// exception leaves rtk as it was and yields "" when it is still null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int key = 0;
					rtk = alviVia.M.G(62, typeof(Cargotranslator), ref key);
				} catch (Exception) {}
				return rtk ?? "";
			}
			// Null or empty values are ignored. "-" clears the key: it is first stored, then
			// replaced by null, so the next get computes a key again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// rtk_pass is set only after M.k returns, so a failing check throws to the caller and is
		/// retried on the next operation.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(62, typeof(Cargotranslator), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is nulled after disposal so a repeated Dispose skips it.
		/// </summary>
		private void MyDispose() {
			if (lob != null) { lob.Dispose(); lob = null; }
			if (obj != null) obj.Dispose();
		}
		/// <summary>
		/// base.Dispose runs even if MyDispose throws, and the guards are disposed only on the
		/// first call.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					ConfigGuard.Dispose();
					LoadSchemaGuard.Dispose();
					ResetGuard.Dispose();
					SetInputStreamGuard.Dispose();
					SetOutputStreamGuard.Dispose();
					TranslateGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		#region Events

		/// <summary>
		/// Subscribers to OnError; null means no one is listening.
		/// </summary>
		private EventHandler<CargotranslatorErrorEventArgs> errorHandler;
		///<summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
			public event EventHandler<CargotranslatorErrorEventArgs> OnError {
			// The compare-exchange loop retries until no other thread changed the handler between
			// the read and the write, so concurrent subscribe and unsubscribe calls never lose a
			// handler.
			add { EventHandler<CargotranslatorErrorEventArgs> oldval, newval;
				do {
					oldval = errorHandler;
					newval = (EventHandler<CargotranslatorErrorEventArgs>)System.Delegate.Combine(oldval, value);
				} while (oldval != System.Threading.Interlocked.CompareExchange<EventHandler<CargotranslatorErrorEventArgs>>(ref errorHandler, newval, oldval));
			}
			remove { EventHandler<CargotranslatorErrorEventArgs> oldval, newval;
				do {
					oldval = errorHandler;
					newval = (EventHandler<CargotranslatorErrorEventArgs>)System.Delegate.Remove(oldval, value);
				} while (oldval != System.Threading.Interlocked.CompareExchange<EventHandler<CargotranslatorErrorEventArgs>>(ref errorHandler, newval, oldval));
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (errorHandler != null) {
				CargotranslatorErrorEventArgs args = new CargotranslatorErrorEventArgs();
				args.Charset = ((alviVia.JY)obj).j();
				args._ErrorCode = errorCode;
				args._Description = description;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(errorHandler, args);
					}
					else {
						errorHandler(this, args);
					}
				} catch (Exception e) {
					alviVia.Jqo ce = new alviVia.Jqo(e, -1, "An unhandled error occurred in the Error event handler: " + e.Message);
					obj.N(ce);
				}
			}
		}
		private EventHandler<CargotranslatorResolveSchemaEventArgs> resolveSchemaHandler;
		///<summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
		[Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
			public event EventHandler<CargotranslatorResolveSchemaEventArgs> OnResolveSchema {
			add { EventHandler<CargotranslatorResolveSchemaEventArgs> oldval, newval;
				do {
					oldval = resolveSchemaHandler;
					newval = (EventHandler<CargotranslatorResolveSchemaEventArgs>)System.Delegate.Combine(oldval, value);
				} while (oldval != System.Threading.Interlocked.CompareExchange<EventHandler<CargotranslatorResolveSchemaEventArgs>>(ref resolveSchemaHandler, newval, oldval));
			}
			remove { EventHandler<CargotranslatorResolveSchemaEventArgs> oldval, newval;
				do {
					oldval = resolveSchemaHandler;
					newval = (EventHandler<CargotranslatorResolveSchemaEventArgs>)System.Delegate.Remove(oldval, value);
				} while (oldval != System.Threading.Interlocked.CompareExchange<EventHandler<CargotranslatorResolveSchemaEventArgs>>(ref resolveSchemaHandler, newval, oldval));
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string messageIdentifier, string version) {
			if (resolveSchemaHandler != null) {
				CargotranslatorResolveSchemaEventArgs args = new CargotranslatorResolveSchemaEventArgs();
				args.Charset = ((alviVia.JY)obj).j();
				args._MessageIdentifier = messageIdentifier;
				args._Version = version;
				try {
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(resolveSchemaHandler, args);
					}
					else {
						resolveSchemaHandler(this, args);
					}
				} catch (Exception e) {
					alviVia.Jqo ce = new alviVia.Jqo(e, -1, "An unhandled error occurred in the ResolveSchema event handler: " + e.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}
		/// <summary>
		/// Calls the error handler directly on the current thread, ignoring InvokeThrough and
		/// leaving Charset unset. An exception from that handler is not caught here, so it leaves
		/// FireResolveSchema's catch block before obj.N is reached.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if (errorHandler != null) {
				CargotranslatorErrorEventArgs args = new CargotranslatorErrorEventArgs();
				args._ErrorCode = ce.n();
				args._Description = ce.S();
				errorHandler(this, args);
			}
		}

		/// <summary>
		/// Null means handlers run on whichever thread raises the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;
		///<summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
			[Browsable(true)]
			[DefaultValue(null)]
			public System.Threading.SynchronizationContext InvokeThrough
		{
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler to invoker, then blocks the calling thread under syncObj until the
		/// posted callback has run. DynamicInvoke wraps handler exceptions in
		/// TargetInvocationException, so the inner exception is captured and rethrown here, where
		/// the Fire method's catch handles it.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
		{
			lock (syncObj) {
				// Set in a finally block, so a handler that throws still ends the wait; the
				// exception is rethrown to the caller after the wait.
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(new System.Threading.SendOrPostCallback(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				}), null);

				// Polls the flag, calling Jq.I(syncObj, 10) between checks.
				while (!finished)
					alviVia.Jq.I(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}

		#endregion

		///<summary>Gets/sets the object to be used for thread synchronization when setting/getting properties.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")] 
		public object SyncRoot {
			// Both directions go straight to obj; nothing is stored in this class.
			get { return ((alviVia.JY)obj).k(); }
			set { obj.T(value); }
		}

		///<summary>A collection of errors that occurred when parsing the Cargo-IMP messages.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("A collection of errors that occurred when parsing the Cargo-IMP messages.")] 
		public CargoErrorList Errors {
			get {
				try { 
					// A new CargoErrorList wrapping obj.E() is built on every get.
					return new CargoErrorList(obj.E(), true);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>The data to translate.</summary>
		[System.ComponentModel.Browsable(true)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)][System.ComponentModel.DefaultValue("")][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The data to translate.")] 
		public string InputData {
			// Like every accessor below, only Jqo is converted into
			// IPWorksEDICargotranslatorException; other exception types pass through unchanged.
			get {
				try { 
					return ((alviVia.JJx)obj).n();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.M(value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>Path of the input data.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue("")][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The file to translate.")] 
		public string InputFile {
			get {
				try { 
					return obj.i();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.a(value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>The format of the input data.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue(CargotranslatorInputFormats.eifCargo)][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The format of the input data.")] 
		public CargotranslatorInputFormats InputFormat {
			get {
				try { 
					// The int from obj is cast without a range check, so a value with no named
					// enum member still comes back as that number.
					return (CargotranslatorInputFormats) obj.n();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					// Casting to int passes undefined enum values through as plain numbers for obj
					// to accept or reject.
					obj.n((int) value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>The translated data.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue("")][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The translated data.")] 
		public string OutputData {
			get {
				try { 
					return obj.o();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.P(value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>Path of the output file.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue("")][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The file to which the translated data will be written.")] 
		public string OutputFile {
			get {
				try { 
					return obj.V();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.j(value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>The format of the output data.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue(CargotranslatorOutputFormats.eofXML)][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("The format of the output data.")] 
		public CargotranslatorOutputFormats OutputFormat {
			get {
				try { 
					// Same unchecked int-to-enum cast as InputFormat.
					return (CargotranslatorOutputFormats) obj.S();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.S((int) value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>Whether to overwrite the file.</summary>
		[System.ComponentModel.Browsable(true)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)][System.ComponentModel.DefaultValue(false)][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("Whether to overwrite the file.")] 
		public bool Overwrite {
			get {
				try { 
					return obj.B();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.E(value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}

		///<summary>What to append after each segment delimiter.</summary>
		[System.ComponentModel.Browsable(false)][System.ComponentModel.DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Hidden)][System.ComponentModel.DefaultValue(CargotranslatorSuffixes.suffixCRLF)][System.ComponentModel.Category("CargoTranslator")][System.ComponentModel.Description("What to append after each segment delimiter.")] 
		public CargotranslatorSuffixes Suffix {
			get {
				try { 
					// Same unchecked int-to-enum cast as InputFormat.
					return (CargotranslatorSuffixes) obj.g();
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
			set {
				try { 
					obj.g((int) value);
				}
				catch (alviVia.Jqo ex) {
					throw new IPWorksEDICargotranslatorException(ex);
				}
			}
		}


		/// <summary>
		/// Shorthand for the cancellable overload with CancellationToken.None.
		/// </summary>
		public System.Threading.Tasks.Task<string> Config(string configurationString) {
			return Config(configurationString, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Four keys are answered locally, before the license check and the guard, and only on an
		/// exact case-sensitive match; "buildinfo" therefore falls through to the engine.
		/// </summary>
		public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			if (configurationString == "NodeID")
				return alviVia.wB.a();
			if (configurationString == "BuildInfo")
				return "22.0.8797";
			if (configurationString == "MajorVersion")
				return "22";
			if (configurationString == "LicenseInfo")
				return alviVia.M.W(62, typeof(Cargotranslator), rtk, "");
			// Matches case-insensitively after leading spaces and needs an '=' past the first
			// character. For example, "UseFIPSCompliantAPI=true" triggers M.N(rtk) and is then
			// still passed on to obj.U.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				alviVia.M.N(rtk);

			RTKCheck();
			bool acquired = false;
			try {
				// Once disposed, the guard is skipped and the call reaches obj without
				// serialization.
				if (!disposed) {
					// If cancelled while waiting, the await throws an OperationCanceledException,
					// not a Jqo, so it escapes unwrapped and acquired stays false.
					await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				((alviVia.JY)(obj)).n(cancellationToken);
				string retval = await obj.U(configurationString).ConfigureAwait(false);
				return retval;
			} catch (alviVia.Jqo ex) {
				// A cancellation buried inside the Jqo is rethrown as is; anything else is
				// wrapped.
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				((alviVia.JY)(obj)).n(System.Threading.CancellationToken.None);
				// Releases only what was taken, and never a disposed semaphore, which would throw
				// ObjectDisposedException.
				if (acquired && !disposed)
					ConfigGuard.Release();
			}
		}

		/// <summary>
		/// Shorthand for the cancellable overload with CancellationToken.None.
		/// </summary>
		public System.Threading.Tasks.Task LoadSchema(string fileName) {
			return LoadSchema(fileName, System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Follows Config's guard, token and wrapping pattern, with LoadSchemaGuard serializing
		/// schema loads.
		/// </summary>
		public async System.Threading.Tasks.Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
					await LoadSchemaGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				obj.n(cancellationToken);
				await obj.S(fileName).ConfigureAwait(false);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (acquired && !disposed)
					LoadSchemaGuard.Release();
			}
		}

		public System.Threading.Tasks.Task Reset() {
			return Reset(System.Threading.CancellationToken.None);
		}

		/// <summary>
		/// Uses its own guard, so a Reset does not wait for a Translate that is in progress.
		/// </summary>
		public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
					await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				obj.n(cancellationToken);
				await obj.yQ().ConfigureAwait(false);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (acquired && !disposed)
					ResetGuard.Release();
			}
		}

		///<summary>Configures the input stream.</summary>
		public System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream) {
			// Shorthand for the cancellable overload with CancellationToken.None.
			return SetInputStream(inputStream, System.Threading.CancellationToken.None);
		}

		///<summary>Configures the input stream.</summary>
		public async System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
					await SetInputStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				obj.n(cancellationToken);
				// The cast to alviVia.JaJ happens inside the try, but only Jqo is caught, so any
				// other exception from it reaches the caller unwrapped.
				await obj.k((alviVia.JaJ)inputStream).ConfigureAwait(false);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (acquired && !disposed)
					SetInputStreamGuard.Release();
			}
		}

		///<summary>Configures the output stream.</summary>
		public System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream) {
			return SetOutputStream(outputStream, System.Threading.CancellationToken.None);
		}

		///<summary>Configures the output stream.</summary>
		public async System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
					await SetOutputStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				obj.n(cancellationToken);
				// As in SetInputStream, only a Jqo from the cast or the call is wrapped.
				await obj.D((alviVia.JaJ)outputStream).ConfigureAwait(false);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				obj.n(System.Threading.CancellationToken.None);
				if (acquired && !disposed)
					SetOutputStreamGuard.Release();
			}
		}

		///<summary>Translates the input data.</summary>
		public System.Threading.Tasks.Task Translate() {
			// Shorthand for the cancellable overload with CancellationToken.None.
			return Translate(System.Threading.CancellationToken.None);
		}

		///<summary>Translates the input data.</summary>
		public async System.Threading.Tasks.Task Translate(System.Threading.CancellationToken cancellationToken) {
			// Same guard, token and wrapping pattern as the other operations, serialized only
			// against other Translate calls through TranslateGuard.
			RTKCheck();
			bool acquired = false;
			try {
				if (!disposed) {
					await TranslateGuard.WaitAsync(cancellationToken).ConfigureAwait(false);
					acquired = true;
				}

				obj.n(cancellationToken);
				await obj.q().ConfigureAwait(false);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDICargotranslatorException(ex);
			} finally {
				// The token is cleared even on failure, so a later call never sees this call's
				// token.
				obj.n(System.Threading.CancellationToken.None);
				if (acquired && !disposed)
					TranslateGuard.Release();
			}
		}

	}

}
