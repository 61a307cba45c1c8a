/*
 * Exposes an inner engine, held in obj, as a Component with properties, events and task-returning
 * methods for input and output data, files, streams, schemas and renaming rules. The constructor
 * creates obj with this instance and a shared lock object, then runs one of three license checks;
 * RTKCheck repeats the runtime-key check lazily at the start of each async method. Each async
 * method takes its own one-slot SemaphoreSlim, gives the caller's CancellationToken to obj, awaits
 * obj, then resets the token and releases the semaphore, turning alviVia.Jqo into
 * IPWorksEDIHl7translatorException unless a TaskCanceledException is nested inside it. The public
 * Fire methods build event arguments, run handlers directly or through InvokeThrough, and send
 * handler failures to OnError and to obj.N. Properties forward to obj with the same exception
 * conversion.
 */
#pragma warning disable 1591
#pragma warning disable 0420


using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;

namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	/// LicenseProvider names the provider type that LicenseManager.Validate consults in the
	/// constructor; DefaultEvent makes OnWarning the event a designer opens by default.
	/// </summary>
	[LicenseProvider(typeof(Hl7translatorExtraValues))]
	[DefaultEvent("OnWarning")]
	public class Hl7translator : System.ComponentModel.Component, alviVia.JgB, alviVia.Jdv {
		#region Private Fields Initializations
		/// <summary>
		/// Inner engine that every property and method forwards to; it is created in the
		/// constructor with this instance and syncObj, and MyDispose disposes it.
		/// </summary>
		private alviVia.JBK obj;
		/// <summary>
		/// Runtime key, taken from the constructor argument, the RuntimeLicense setter or the
		/// RuntimeLicense getter's lookup; null means none was given. RTKCheck,
		/// Config("LicenseInfo") and the FIPS branch of Config pass the field as it stands.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Holds the License from LicenseManager.Validate in the constructor's last branch, the
		/// only branch that keeps one; MyDispose disposes and clears it.
		/// </summary>
		private License lob;
		/// <summary>
		/// Set by the first Dispose call. From then on the async methods neither wait on nor
		/// release their guards, because the semaphores have been disposed.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// True once a license check has passed, either through alviVia.JY.F() in the constructor
		/// or through RTKCheck; while true, RTKCheck does nothing.
		/// </summary>
		private bool rtk_pass = false;
		/// <summary>
		/// One SemaphoreSlim with a single slot for each async method, so two calls to the same
		/// method run one after the other. Different methods take different guards and do not wait
		/// for each other. Dispose disposes all thirteen.
		/// </summary>
		private readonly SemaphoreSlim AddRenamingRuleGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim ExportXMLSchemaGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim LoadRenamingRulesGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim SaveRenamingRulesGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim SetOutputStreamGuard = new SemaphoreSlim(1, 1);
		private readonly SemaphoreSlim TranslateGuard = new SemaphoreSlim(1, 1);
		#endregion

		/// <summary>
		/// Key for LicenseManager.LockContext and UnlockContext; the unlock must pass the same
		/// object as the lock, so one static readonly instance serves every constructor call.
		/// </summary>
		static readonly object licenseManagerLock = new object();
		static object httpCtx = null;
		/// <summary>
		/// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase; any
		/// exception becomes null, so the constructor's check on it cannot throw from here.
		/// </summary>
		static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			}
			catch {
				return null;
			}
		}
		static object GetHttpContextBase() {
			return null;
		}
		/// <summary>
		/// Walks the InnerException chain of a caught alviVia.Jqo and rethrows the first
		/// TaskCanceledException, so cancellation reaches the caller as itself instead of wrapped
		/// in IPWorksEDIHl7translatorException. Example: Jqo holding an exception that holds a
		/// TaskCanceledException rethrows that third one. If the chain has none the method returns
		/// and the caller wraps. A plain OperationCanceledException fails the is test and stays
		/// wrapped. throw e gives the exception a new stack trace starting here.
		/// </summary>
		private void CheckCancelException(Exception e) {
			while (e != null) {
				if (e is TaskCanceledException) {
					throw e;
				}
				e = e.InnerException;
			}
		}

		#region Constructors and Destructors
		/// <summary>
		/// The three shorter constructors chain to the (container, rtk) one, passing null for what
		/// they leave out.
		/// </summary>
		public Hl7translator()
			: this(null, null) { }
		public Hl7translator(string rtk)
			: this(null, rtk) { }
		public Hl7translator(IContainer container)
			: this(container, null) { }
		public Hl7translator(IContainer container, string rtk) {
			/* If the Container implementation is non-null then add this component to its list of contained components. */
			if (container != null) container.Add(this);
			// Any alviVia.Jqo from creating or setting up obj is swallowed, so construction always
			// goes on to the license check.
			try {
				// syncObj must exist before obj, because obj's constructor receives it and
				// InvokeEvent later locks and waits on the same object.
				syncObj = new object();
				obj = new alviVia.JBK(this, syncObj);
				obj.E("IPWorksEDI");
				obj.C("8797");
				// aW, Y and aT are the calls the Overwrite, SchemaFormat and UseSchemaName setters
				// make, so obj starts with false, 0 and false for those; Overwrite and
				// UseSchemaName list false as their DefaultValue.
				obj.aW(false);
				obj.Y(0);
				obj.aT(false);
			} catch (alviVia.Jqo) { }
			// There are three ways to license: the alviVia.JY.F() check, an explicit runtime key,
			// or LicenseManager validation. Only one runs.
			if (alviVia.JY.F()) {
				// With rtk_pass already true, RTKCheck never calls alviVia.M.k for this instance.
				rtk_pass = true;
			}
			else if (rtk != null) {
				// rtk is stored before RTKCheck because RTKCheck reads the field, not the
				// argument; an exception from the check leaves the constructor.
				this.rtk = rtk;
				RTKCheck();
			}
			else if ((GetHttpContext() != null) && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type object keeps other code that locks it from
				// swapping CurrentContext while this block has its own context in place.
				lock (typeof(LicenseManager)) {
					System.ComponentModel.LicenseContext currentLicenseContext = LicenseManager.CurrentContext;
					try {
						// The context is replaced first and then locked, so other code cannot
						// change CurrentContext while Validate runs against alviVia.e.
						LicenseManager.CurrentContext = new alviVia.e();
						LicenseManager.LockContext(licenseManagerLock);

						// The returned License is not kept and any exception is swallowed, so lob
						// stays null in this branch.
						LicenseManager.Validate(typeof(Hl7translator), this);
					}
					catch (Exception) { }
					finally {
						// Unlock comes before the restore because LicenseManager refuses changes
						// to CurrentContext while it is locked; this order puts back the caller's
						// context even when Validate threw.
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = currentLicenseContext;
					}
				}
			}
			else {
				// LicenseManager.Validate throws LicenseException when the provider finds no valid
				// license; it is not caught here, so the constructor fails. The kept License is
				// disposed in MyDispose.
				lob = LicenseManager.Validate(typeof(Hl7translator), this);
			}
		}
		#endregion

		#region Licensing
		/// <summary>
		/// The getter returns fixed text and the setter discards whatever is assigned, so the
		/// property always reads the same.
		/// </summary>
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example")]
		[Editor("nsoftware.async.IPWorksEDI.AboutHl7translatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[DefaultValue("")]
		[Category("HL7Translator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(false)]
		[Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
			// A non-empty rtk is returned as is. Otherwise alviVia.M.G is asked for a key, its
			// result is stored in rtk, and any exception is swallowed, so the getter returns ""
			// rather than throwing. Once a non-empty key is stored, later reads return it without
			// calling M.G again.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int c = 0;
					rtk = alviVia.M.G(74, typeof(Hl7translator), ref c);
				}
				catch (Exception) { }
				return rtk ?? "";
			}
			// null and "" leave rtk unchanged; "-" is stored and then cleared, so assigning "-"
			// resets rtk to null; any other text replaces it. rtk_pass is not touched, so a check
			// that already passed stays passed.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// rtk_pass is set only after alviVia.M.k returns, so if M.k throws, the exception goes to
		/// the caller and the next call runs the check again. Every async method, and Config past
		/// its fixed answers, calls this first.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(74, typeof(Hl7translator), rtk);
				rtk_pass = true;
			}
		}
		#endregion

		#region Destructors and Dispose Pattern
		/// <summary>
		/// lob is disposed and set to null, so a second call skips it. obj is disposed on every
		/// call, since Dispose runs this before checking disposed.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		/// <summary>
		/// base.Dispose sits in finally so the Component part is disposed even when disposing obj,
		/// lob or a guard throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					// Mark as disposed at the start so that redundant calls do not get into an infinite loop due to invoking from event callbacks.
					disposed = true;

					// Guards are disposed only once, under the disposed check; the async methods
					// test disposed before waiting on or releasing them.
					AddRenamingRuleGuard.Dispose();
					ConfigGuard.Dispose();
					DisplaySchemaInfoGuard.Dispose();
					ExportXMLSchemaGuard.Dispose();
					GenerateAckGuard.Dispose();
					LoadRenamingRulesGuard.Dispose();
					LoadSchemaGuard.Dispose();
					LoadSchemaStreamGuard.Dispose();
					ResetGuard.Dispose();
					SaveRenamingRulesGuard.Dispose();
					SetInputStreamGuard.Dispose();
					SetOutputStreamGuard.Dispose();
					TranslateGuard.Dispose();
				}
			}
			finally {
				// Component.Dispose(bool) also removes the component from the container it was
				// added to in the constructor.
				base.Dispose(disposing);
			}
		}
		#endregion

		#region Event declarations
		#region Event OnEndFunctionalGroup
		/// <summary>
		/// Backing delegate for OnEndFunctionalGroup; the add and remove accessors replace it
		/// atomically and FireEndFunctionalGroup reads it. null means no handlers.
		/// </summary>
		private EventHandler<Hl7translatorEndFunctionalGroupEventArgs> onEndFunctionalGroup;
		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<Hl7translatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup {
			// Lock-free add: read the current list, combine the new handler onto it, and store the
			// result only if the field still holds what was read. If another thread changed it in
			// between, CompareExchange returns that newer list, which differs from prev, so the
			// loop combines again onto it; no handler is lost.
			add { EventHandler<Hl7translatorEndFunctionalGroupEventArgs> handler = onEndFunctionalGroup; EventHandler<Hl7translatorEndFunctionalGroupEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndFunctionalGroupEventArgs> newHandler = (EventHandler<Hl7translatorEndFunctionalGroupEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onEndFunctionalGroup, newHandler, prev); } while (handler != prev); }
			// Same retry loop with Delegate.Remove, which drops the last matching occurrence.
			// Removing a handler that is not attached leaves the list unchanged; removing the only
			// one sets the field to null, which the Fire method treats as no subscribers.
			remove { EventHandler<Hl7translatorEndFunctionalGroupEventArgs> handler = onEndFunctionalGroup; EventHandler<Hl7translatorEndFunctionalGroupEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndFunctionalGroupEventArgs> newHandler = (EventHandler<Hl7translatorEndFunctionalGroupEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onEndFunctionalGroup, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			// With no handler attached nothing is built and nothing runs. Otherwise the arguments
			// are copied into the underscore fields of a new args object, one object per firing.
			if (onEndFunctionalGroup != null) {
				Hl7translatorEndFunctionalGroupEventArgs e = new Hl7translatorEndFunctionalGroupEventArgs();
				// Charset is read from obj through its alviVia.JY view at every firing, so a
				// change made between firings shows up in the next event.
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					// Handlers go through InvokeEvent only when InvokeThrough is set to a context
					// other than the current one. On the context's own thread the handler is
					// called directly, because posting to a single-threaded context from inside it
					// would queue the handler behind InvokeEvent's own wait.
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onEndFunctionalGroup, e); } else { this.onEndFunctionalGroup(this, e); }
				}
				catch (Exception ex) {
					// A handler's exception is wrapped in an alviVia.Jqo with code -1 and the
					// handler's message after a fixed prefix, passed to OnError handlers through
					// ReportEventError, then given to obj.N. This catch does not rethrow it.
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnEndInterchange
		/// <summary>
		/// Backing delegate for OnEndInterchange, handled the same way as onEndFunctionalGroup.
		/// </summary>
		private EventHandler<Hl7translatorEndInterchangeEventArgs> onEndInterchange;
		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<Hl7translatorEndInterchangeEventArgs> OnEndInterchange {
			// Same compare-and-swap retry as the OnEndFunctionalGroup accessors, on
			// onEndInterchange.
			add { EventHandler<Hl7translatorEndInterchangeEventArgs> handler = onEndInterchange; EventHandler<Hl7translatorEndInterchangeEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndInterchangeEventArgs> newHandler = (EventHandler<Hl7translatorEndInterchangeEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onEndInterchange, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorEndInterchangeEventArgs> handler = onEndInterchange; EventHandler<Hl7translatorEndInterchangeEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndInterchangeEventArgs> newHandler = (EventHandler<Hl7translatorEndInterchangeEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onEndInterchange, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			// Unlike the functional-group end, no count is passed; the args carry only tag,
			// control number and the full segment.
			if (onEndInterchange != null) {
				Hl7translatorEndInterchangeEventArgs e = new Hl7translatorEndInterchangeEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onEndInterchange, e); } else { this.onEndInterchange(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnEndLoop
		/// <summary>
		/// Backing delegate for OnEndLoop.
		/// </summary>
		private EventHandler<Hl7translatorEndLoopEventArgs> onEndLoop;
		/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event EventHandler<Hl7translatorEndLoopEventArgs> OnEndLoop {
			add { EventHandler<Hl7translatorEndLoopEventArgs> handler = onEndLoop; EventHandler<Hl7translatorEndLoopEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndLoopEventArgs> newHandler = (EventHandler<Hl7translatorEndLoopEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onEndLoop, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorEndLoopEventArgs> handler = onEndLoop; EventHandler<Hl7translatorEndLoopEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndLoopEventArgs> newHandler = (EventHandler<Hl7translatorEndLoopEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onEndLoop, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			// The args carry only Charset; there are no loop details to copy for this event.
			if (onEndLoop != null) {
				Hl7translatorEndLoopEventArgs e = new Hl7translatorEndLoopEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onEndLoop, e); } else { this.onEndLoop(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnEndTransaction
		/// <summary>
		/// Backing delegate for OnEndTransaction.
		/// </summary>
		private EventHandler<Hl7translatorEndTransactionEventArgs> onEndTransaction;
		/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event EventHandler<Hl7translatorEndTransactionEventArgs> OnEndTransaction {
			add { EventHandler<Hl7translatorEndTransactionEventArgs> handler = onEndTransaction; EventHandler<Hl7translatorEndTransactionEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndTransactionEventArgs> newHandler = (EventHandler<Hl7translatorEndTransactionEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onEndTransaction, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorEndTransactionEventArgs> handler = onEndTransaction; EventHandler<Hl7translatorEndTransactionEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorEndTransactionEventArgs> newHandler = (EventHandler<Hl7translatorEndTransactionEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onEndTransaction, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			// Builds args from tag, control number, count and full segment, then dispatches and
			// reports failures as in FireEndFunctionalGroup.
			if (onEndTransaction != null) {
				Hl7translatorEndTransactionEventArgs e = new Hl7translatorEndTransactionEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onEndTransaction, e); } else { this.onEndTransaction(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnError
		/// <summary>
		/// Backing delegate for OnError; ReportEventError also reads it, so Error handlers receive
		/// failures raised inside other event handlers.
		/// </summary>
		private EventHandler<Hl7translatorErrorEventArgs> onError;
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<Hl7translatorErrorEventArgs> OnError {
			add { EventHandler<Hl7translatorErrorEventArgs> handler = onError; EventHandler<Hl7translatorErrorEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorErrorEventArgs> newHandler = (EventHandler<Hl7translatorErrorEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onError, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorErrorEventArgs> handler = onError; EventHandler<Hl7translatorErrorEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorErrorEventArgs> newHandler = (EventHandler<Hl7translatorErrorEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onError, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Information about errors during data delivery.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// Failures in an Error handler go to obj.N only and skip ReportEventError, so a
			// throwing Error handler is not run a second time for its own failure.
			if (onError != null) {
				Hl7translatorErrorEventArgs e = new Hl7translatorErrorEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onError, e); } else { this.onError(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnResolveSchema
		/// <summary>
		/// Backing delegate for OnResolveSchema.
		/// </summary>
		private EventHandler<Hl7translatorResolveSchemaEventArgs> onResolveSchema;
		/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event EventHandler<Hl7translatorResolveSchemaEventArgs> OnResolveSchema {
			add { EventHandler<Hl7translatorResolveSchemaEventArgs> handler = onResolveSchema; EventHandler<Hl7translatorResolveSchemaEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorResolveSchemaEventArgs> newHandler = (EventHandler<Hl7translatorResolveSchemaEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onResolveSchema, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorResolveSchemaEventArgs> handler = onResolveSchema; EventHandler<Hl7translatorResolveSchemaEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorResolveSchemaEventArgs> newHandler = (EventHandler<Hl7translatorResolveSchemaEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onResolveSchema, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			// The args carry the transaction code and standard version; they are read by the same
			// handlers that may throw, and such a throw is reported as in the other Fire methods.
			if (onResolveSchema != null) {
				Hl7translatorResolveSchemaEventArgs e = new Hl7translatorResolveSchemaEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onResolveSchema, e); } else { this.onResolveSchema(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnSegment
		/// <summary>
		/// Backing delegate for OnSegment.
		/// </summary>
		private EventHandler<Hl7translatorSegmentEventArgs> onSegment;
		/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event EventHandler<Hl7translatorSegmentEventArgs> OnSegment {
			add { EventHandler<Hl7translatorSegmentEventArgs> handler = onSegment; EventHandler<Hl7translatorSegmentEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorSegmentEventArgs> newHandler = (EventHandler<Hl7translatorSegmentEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onSegment, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorSegmentEventArgs> handler = onSegment; EventHandler<Hl7translatorSegmentEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorSegmentEventArgs> newHandler = (EventHandler<Hl7translatorSegmentEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onSegment, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			// Copies tag, name, loop name and full segment into a new args object for each firing.
			if (onSegment != null) {
				Hl7translatorSegmentEventArgs e = new Hl7translatorSegmentEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onSegment, e); } else { this.onSegment(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnStartFunctionalGroup
		/// <summary>
		/// Backing delegate for OnStartFunctionalGroup.
		/// </summary>
		private EventHandler<Hl7translatorStartFunctionalGroupEventArgs> onStartFunctionalGroup;
		/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event EventHandler<Hl7translatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup {
			add { EventHandler<Hl7translatorStartFunctionalGroupEventArgs> handler = onStartFunctionalGroup; EventHandler<Hl7translatorStartFunctionalGroupEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartFunctionalGroupEventArgs> newHandler = (EventHandler<Hl7translatorStartFunctionalGroupEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onStartFunctionalGroup, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorStartFunctionalGroupEventArgs> handler = onStartFunctionalGroup; EventHandler<Hl7translatorStartFunctionalGroupEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartFunctionalGroupEventArgs> newHandler = (EventHandler<Hl7translatorStartFunctionalGroupEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onStartFunctionalGroup, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			// Same shape as FireStartInterchange: tag, control number and full segment.
			if (onStartFunctionalGroup != null) {
				Hl7translatorStartFunctionalGroupEventArgs e = new Hl7translatorStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onStartFunctionalGroup, e); } else { this.onStartFunctionalGroup(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnStartInterchange
		/// <summary>
		/// Backing delegate for OnStartInterchange.
		/// </summary>
		private EventHandler<Hl7translatorStartInterchangeEventArgs> onStartInterchange;
		/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event EventHandler<Hl7translatorStartInterchangeEventArgs> OnStartInterchange {
			add { EventHandler<Hl7translatorStartInterchangeEventArgs> handler = onStartInterchange; EventHandler<Hl7translatorStartInterchangeEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartInterchangeEventArgs> newHandler = (EventHandler<Hl7translatorStartInterchangeEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onStartInterchange, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorStartInterchangeEventArgs> handler = onStartInterchange; EventHandler<Hl7translatorStartInterchangeEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartInterchangeEventArgs> newHandler = (EventHandler<Hl7translatorStartInterchangeEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onStartInterchange, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			// Builds the args and dispatches them; with InvokeThrough on another context the
			// caller's thread waits in InvokeEvent until the handler has run.
			if (onStartInterchange != null) {
				Hl7translatorStartInterchangeEventArgs e = new Hl7translatorStartInterchangeEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onStartInterchange, e); } else { this.onStartInterchange(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnStartLoop
		/// <summary>
		/// Backing delegate for OnStartLoop.
		/// </summary>
		private EventHandler<Hl7translatorStartLoopEventArgs> onStartLoop;
		/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event EventHandler<Hl7translatorStartLoopEventArgs> OnStartLoop {
			add { EventHandler<Hl7translatorStartLoopEventArgs> handler = onStartLoop; EventHandler<Hl7translatorStartLoopEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartLoopEventArgs> newHandler = (EventHandler<Hl7translatorStartLoopEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onStartLoop, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorStartLoopEventArgs> handler = onStartLoop; EventHandler<Hl7translatorStartLoopEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartLoopEventArgs> newHandler = (EventHandler<Hl7translatorStartLoopEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onStartLoop, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			// Only the loop name is passed besides Charset.
			if (onStartLoop != null) {
				Hl7translatorStartLoopEventArgs e = new Hl7translatorStartLoopEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Name = name;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onStartLoop, e); } else { this.onStartLoop(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnStartTransaction
		/// <summary>
		/// Backing delegate for OnStartTransaction.
		/// </summary>
		private EventHandler<Hl7translatorStartTransactionEventArgs> onStartTransaction;
		/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event EventHandler<Hl7translatorStartTransactionEventArgs> OnStartTransaction {
			add { EventHandler<Hl7translatorStartTransactionEventArgs> handler = onStartTransaction; EventHandler<Hl7translatorStartTransactionEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartTransactionEventArgs> newHandler = (EventHandler<Hl7translatorStartTransactionEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onStartTransaction, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorStartTransactionEventArgs> handler = onStartTransaction; EventHandler<Hl7translatorStartTransactionEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorStartTransactionEventArgs> newHandler = (EventHandler<Hl7translatorStartTransactionEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onStartTransaction, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			// Adds the code argument to tag, control number and full segment before dispatching.
			if (onStartTransaction != null) {
				Hl7translatorStartTransactionEventArgs e = new Hl7translatorStartTransactionEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onStartTransaction, e); } else { this.onStartTransaction(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#region Event OnWarning
		/// <summary>
		/// Backing delegate for OnWarning, the component's default event.
		/// </summary>
		private EventHandler<Hl7translatorWarningEventArgs> onWarning;
		/// <summary>Fires whenever a validation warning is encountered.</summary>
		[Description("Fires whenever a validation warning is encountered.")]
		public event EventHandler<Hl7translatorWarningEventArgs> OnWarning {
			add { EventHandler<Hl7translatorWarningEventArgs> handler = onWarning; EventHandler<Hl7translatorWarningEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorWarningEventArgs> newHandler = (EventHandler<Hl7translatorWarningEventArgs>)Delegate.Combine(prev, value); handler = Interlocked.CompareExchange(ref onWarning, newHandler, prev); } while (handler != prev); }
			remove { EventHandler<Hl7translatorWarningEventArgs> handler = onWarning; EventHandler<Hl7translatorWarningEventArgs> prev; do { prev = handler; EventHandler<Hl7translatorWarningEventArgs> newHandler = (EventHandler<Hl7translatorWarningEventArgs>)Delegate.Remove(prev, value); handler = Interlocked.CompareExchange(ref onWarning, newHandler, prev); } while (handler != prev); }
		}

		/// <summary>Fires whenever a validation warning is encountered.</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			// Carries eight values: warning code, message, segment number and tag, three
			// error-code strings and the element position, each copied into its own args field.
			if (onWarning != null) {
				Hl7translatorWarningEventArgs e = new Hl7translatorWarningEventArgs();
				e.Charset = ((alviVia.JY)this.obj).j();
				e._WarnCode = warnCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) { InvokeEvent(this.onWarning, e); } else { this.onWarning(this, e); }
				}
				catch (Exception ex) {
					alviVia.Jqo ce = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(ce);
					obj.N(ce);
				}
			}
		}

		#endregion
		#endregion
		#region Event Handling Utils
		/// <summary>
		/// Calls OnError handlers directly on the current thread, even when InvokeThrough is set,
		/// with the values of ce.n() and ce.S() as ErrorCode and Description; Charset is not set on
		/// these args. With no Error handler attached nothing happens.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if (onError != null) {
				Hl7translatorErrorEventArgs e = new Hl7translatorErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				this.onError(this, e);
			}
		}

		/// <summary>
		/// Context used by the Fire methods; null by default, in which case every handler runs on
		/// the thread that fires it.
		/// </summary>
		System.Threading.SynchronizationContext invoker = null;

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Holding syncObj for the whole wait means a second InvokeEvent on this instance cannot
		/// post until the first handler has finished, so posted handlers run one at a time.
		/// </summary>
		private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Post is asynchronous, so this thread polls the flag until the context has run
				// the handler. A handler that throws still sets the flag through the finally
				// block, so the wait always ends. Its exception is rethrown here after the wait,
				// so the catch in the Fire method sees it.
				invoker.Post(delegate(object obj) {
					try {
						// DynamicInvoke wraps a handler's exception in TargetInvocationException;
						// the inner exception is kept so the Fire method's message shows the
						// handler's own text.
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					}
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally { finished = true; }
				}, null);
				// Ten is the per-poll wait passed to alviVia.Jq.I on syncObj. The loop condition
				// is what ends the wait.
				while (!finished)
					alviVia.Jq.I(syncObj, 10);
				// throw handlerError gives that exception a new stack trace starting here; the
				// Fire method's catch then wraps it.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Lock object made in the constructor and handed to obj; InvokeEvent locks and waits on
		/// it. The SyncRoot property reads through ((alviVia.JY)obj).k() and writes through obj.T,
		/// and neither changes this field.
		/// </summary>
		private object syncObj;
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot { get { return ((alviVia.JY)this.obj).k(); } set { this.obj.T(value); } }

		#endregion

		#region Public properties

		/// <summary>The data to translate.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The data to translate.")]
		[Category("HL7Translator")]
		public string InputData {
			// Every property forwards to obj and converts its alviVia.Jqo into
			// IPWorksEDIHl7translatorException, so callers only ever catch that one type.
			get {
				try {
					return obj.B();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.M(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The file to translate.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to translate.")]
		[Category("HL7Translator")]
		public string InputFile {
			get {
				try {
					return obj.V();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.a(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The format of the input data.</summary>
		[Browsable(false)]
		[DefaultValue(Hl7translatorInputFormats.hifHL7)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the input data.")]
		[Category("HL7Translator")]
		public Hl7translatorInputFormats InputFormat {
			get {
				try {
					// The int from obj.a() is cast to the enum without a range check, so a value
					// with no named member comes back as that bare number.
					return (Hl7translatorInputFormats)obj.a();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					// (int)value passes the enum's underlying integer; no range check is made
					// here.
					obj.B((int)value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The translated data.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The translated data.")]
		[Category("HL7Translator")]
		public string OutputData {
			get {
				try {
					return obj.F();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.S(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The file to which the translated data will be written.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to which the translated data will be written.")]
		[Category("HL7Translator")]
		public string OutputFile {
			get {
				try {
					return obj.H();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.k(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The format of the output data.</summary>
		[Browsable(false)]
		[DefaultValue(Hl7translatorOutputFormats.hofXML)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The format of the output data.")]
		[Category("HL7Translator")]
		public Hl7translatorOutputFormats OutputFormat {
			get {
				try {
					// Same unchecked cast from int as InputFormat, for the output format.
					return (Hl7translatorOutputFormats)obj.k();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.aM((int)value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>Whether to overwrite the file.</summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether to overwrite the file.")]
		[Category("HL7Translator")]
		public bool Overwrite {
			get {
				try {
					return obj.z();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.aW(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The rule defining how EDI elements are renamed when translating to XML or JSON.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
		[Category("HL7Translator")]
		public string RenamingRule {
			get {
				try {
					return obj.u();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.aN(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The number of renaming rules.</summary>
		[Browsable(false)]
		[DefaultValue(0)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The number of renaming rules.")]
		[Category("HL7Translator")]
		public int RenamingRuleCount {
			get {
				try {
					// Read-only: there is no setter, so the count changes only through the rule
					// methods or obj itself.
					return obj.w();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The index of the current renaming rule.</summary>
		[Browsable(false)]
		[DefaultValue(-1)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The index of the current renaming rule.")]
		[Category("HL7Translator")]
		public int RenamingRuleIndex {
			get {
				try {
					// Plain obj.j() with no cast; SchemaFormat and the event Charset reach j()
					// through other interface views of obj, so each cast decides which member is
					// read.
					return obj.j();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.aa(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>The format of the schema file.</summary>
		[Browsable(true)]
		[DefaultValue(Hl7translatorSchemaFormats.schemaAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The format of the schema file.")]
		[Category("HL7Translator")]
		public Hl7translatorSchemaFormats SchemaFormat {
			get {
				try {
					// The call goes through the alviVia.Jed view of obj; keep the cast, because on
					// obj's own type j() is the member RenamingRuleIndex reads.
					return (Hl7translatorSchemaFormats)((alviVia.Jed)obj).j();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.Y((int)value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>What to append after each segment delimiter.</summary>
		[Browsable(false)]
		[DefaultValue(Hl7translatorSuffixes.suffixCRLF)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("What to append after each segment delimiter.")]
		[Category("HL7Translator")]
		public Hl7translatorSuffixes Suffix {
			get {
				try {
					// Unchecked cast from int, as in the other enum properties; the setter passes
					// (int)value to obj.ax.
					return (Hl7translatorSuffixes)obj.ii();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.ax((int)value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		/// <summary>Whether the output XML uses element names based on name defined in the schema.</summary>
		[Browsable(true)]
		[DefaultValue(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("Whether the output XML uses element names based on name defined in the schema.")]
		[Category("HL7Translator")]
		public bool UseSchemaName {
			get {
				try {
					return obj.it();
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
			set {
				try {
					obj.aT(value);
				}
				catch (alviVia.Jqo ex) { throw new IPWorksEDIHl7translatorException(ex); }
			}
		}

		#endregion
		#region Public methods
		/// <summary>
		/// Every one-argument overload below passes CancellationToken.None, so those calls cannot
		/// be cancelled.
		/// </summary>
		public Task AddRenamingRule(string rule) {
			return AddRenamingRule(rule, CancellationToken.None);
		}

		public async Task AddRenamingRule(string rule, CancellationToken cancellationToken) {
			// The license check runs before the guard is taken, so a failed check throws without
			// holding or releasing anything.
			RTKCheck();
			// If the token is cancelled while waiting, WaitAsync throws OperationCanceledException
			// here, before the try, so the finally does not release a slot this call never took.
			if (!this.disposed) await AddRenamingRuleGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				await this.obj.ak(rule);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				// Resetting to None keeps a finished call's token from applying to later work in
				// obj. Only alviVia.Jqo is converted above; any other exception passes through
				// unwrapped, and this finally still runs.
				this.obj.n(CancellationToken.None);
	
				// Release is skipped after disposal, matching the skipped wait, because the
				// semaphore is gone.
				if (!this.disposed) AddRenamingRuleGuard.Release();
			}
		}

		/// <summary>
		/// Delegates with CancellationToken.None.
		/// </summary>
		public Task<string> Config(string configurationString) {
			return Config(configurationString, CancellationToken.None);
		}

		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// The fixed keys are compared case-sensitively with == and answered before RTKCheck or
			// the guard, so they work even when the license check would fail. A null string
			// matches none of them.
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
				// Passes rtk as it stands, which may be null, together with an empty string.
				return alviVia.M.W(74, typeof(Hl7translator), rtk, "");
			}
			// Example: "UseFIPSCompliantAPI=true" starts with the key ignoring case and has '=' at
			// index 19, so alviVia.M.N runs and the string still goes on to obj.U.
			// "UseFIPSCompliantAPI" with no '=' gives IndexOf -1 and skips it. IndexOf works on
			// the untrimmed string, so leading spaces raise the index but keep it above zero.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				alviVia.M.N(this.rtk);
			}
			// From here Config follows the same check, guard, token and release steps as the other
			// async methods.
			RTKCheck();
			if (!this.disposed) await ConfigGuard.WaitAsync(cancellationToken);
			try {
				((alviVia.JY)this.obj).n(cancellationToken);
				return await obj.U(configurationString);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				((alviVia.JY)this.obj).n(CancellationToken.None);
	
				if (!this.disposed) ConfigGuard.Release();
			}
		}

		public Task<string> DisplaySchemaInfo() {
			return DisplaySchemaInfo(CancellationToken.None);
		}

		/// <summary>
		/// Guard pattern as in AddRenamingRule; the string from obj.L() is returned unchanged.
		/// </summary>
		public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				return await this.obj.L();
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) DisplaySchemaInfoGuard.Release();
			}
		}

		/// <summary>
		/// Delegates with CancellationToken.None.
		/// </summary>
		public Task ExportXMLSchema(string schemaFile) {
			return ExportXMLSchema(schemaFile, CancellationToken.None);
		}

		public async Task ExportXMLSchema(string schemaFile, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await ExportXMLSchemaGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				// The schema file name is passed to obj.ap as given; no check on it is made here.
				await this.obj.ap(schemaFile);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) ExportXMLSchemaGuard.Release();
			}
		}

		public Task<string> GenerateAck() {
			return GenerateAck(CancellationToken.None);
		}

		/// <summary>
		/// Returns whatever string obj.iF() produces, under GenerateAckGuard only, so it does not
		/// wait for a running Translate.
		/// </summary>
		public async Task<string> GenerateAck(CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await GenerateAckGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				return await this.obj.iF();
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) GenerateAckGuard.Release();
			}
		}

		public Task LoadRenamingRules(string ruleFile) {
			return LoadRenamingRules(ruleFile, CancellationToken.None);
		}

		/// <summary>
		/// The rule file path goes to obj.ar unchecked; a failure there arrives as alviVia.Jqo and
		/// is converted below.
		/// </summary>
		public async Task LoadRenamingRules(string ruleFile, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await LoadRenamingRulesGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				await this.obj.ar(ruleFile);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) LoadRenamingRulesGuard.Release();
			}
		}

		public Task LoadSchema(string fileName) {
			return LoadSchema(fileName, CancellationToken.None);
		}

		/// <summary>
		/// LoadSchema and LoadSchemaStream use separate guards, so a file load and a stream load
		/// can overlap unless the caller awaits one before starting the other.
		/// </summary>
		public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await LoadSchemaGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				// The file name is handed to obj.If as given.
				await this.obj.If(fileName);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) LoadSchemaGuard.Release();
			}
		}

		public Task LoadSchemaStream(Stream schemaStream) {
			return LoadSchemaStream(schemaStream, CancellationToken.None);
		}

		/// <summary>
		/// A cancelled WaitAsync throws before the stream is cast or handed over.
		/// </summary>
		public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				// The stream is cast to alviVia.JaJ before it is handed to obj. The same cast is
				// used for SetInputStream and SetOutputStream.
				await this.obj.IJ((alviVia.JaJ)schemaStream);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) LoadSchemaStreamGuard.Release();
			}
		}

		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Only ResetGuard is taken, so a Reset can overlap a running call to another method; await
		/// other calls before resetting when order matters.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await ResetGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				// The reset itself is whatever obj.ym does; errors from it are converted like the
				// others.
				await this.obj.ym();
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) ResetGuard.Release();
			}
		}

		public Task SaveRenamingRules(string ruleFile) {
			return SaveRenamingRules(ruleFile, CancellationToken.None);
		}

		/// <summary>
		/// Saves through obj.aJ under its own guard, independent of LoadRenamingRules and
		/// AddRenamingRule.
		/// </summary>
		public async Task SaveRenamingRules(string ruleFile, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await SaveRenamingRulesGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				await this.obj.aJ(ruleFile);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) SaveRenamingRulesGuard.Release();
			}
		}

		public Task SetInputStream(Stream inputStream) {
			return SetInputStream(inputStream, CancellationToken.None);
		}

		/// <summary>
		/// The stream is passed on after the alviVia.JaJ cast; the caller must await this before
		/// starting Translate, since the two take different guards.
		/// </summary>
		public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await SetInputStreamGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				await this.obj.ag((alviVia.JaJ)inputStream);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) SetInputStreamGuard.Release();
			}
		}

		public Task SetOutputStream(Stream outputStream) {
			return SetOutputStream(outputStream, CancellationToken.None);
		}

		/// <summary>
		/// Same pattern as SetInputStream, through obj.ad and SetOutputStreamGuard.
		/// </summary>
		public async Task SetOutputStream(Stream outputStream, CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await SetOutputStreamGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				await this.obj.ad((alviVia.JaJ)outputStream);
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) SetOutputStreamGuard.Release();
			}
		}

		public Task Translate() {
			return Translate(CancellationToken.None);
		}

		/// <summary>
		/// Translate takes only TranslateGuard, so inputs, outputs, schemas and rules set by other
		/// methods are in place only if their calls were awaited first.
		/// </summary>
		public async Task Translate(CancellationToken cancellationToken) {
			RTKCheck();
			if (!this.disposed) await TranslateGuard.WaitAsync(cancellationToken);
			try {
				this.obj.n(cancellationToken);
				// obj.ic runs with the caller's token set; cancellation nested in its alviVia.Jqo
				// is rethrown by CheckCancelException rather than wrapped.
				await this.obj.ic();
			}
			catch (alviVia.Jqo ex) { CheckCancelException(ex); throw new IPWorksEDIHl7translatorException(ex); }
			finally {
				// The token is cleared even when the translation failed or was cancelled, and only
				// then is the guard released.
				this.obj.n(CancellationToken.None);
	
				if (!this.disposed) TranslateGuard.Release();
			}
		}
		#endregion



	}
}
