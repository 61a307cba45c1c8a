/*
 * Wraps an inner object, obj, in a component whose public surface is async. Each property forwards
 * to obj and rewraps alviVia.Jqo exceptions in the component's own exception type. Each async
 * method follows the same steps: it checks the runtime license once and takes its own one-slot
 * semaphore. It then hands the caller's CancellationToken to obj.n and awaits the matching obj
 * call. In finally, it hands CancellationToken.None to obj.n and releases the semaphore. The
 * public Fire methods raise the events, either directly or through the InvokeThrough context, and
 * report handler failures through Error and obj.N. The constructor creates obj and settles
 * licensing in one of four ways, and Dispose releases the kept license, obj and every semaphore.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.@async.IPWorksEDI {

	/// <summary>
	///   The X12validator class provides the capability to validate an X12 or EDIFACT EDI document.
	/// </summary>
	[DefaultEvent("OnValidationError")]
	[LicenseProvider(typeof(X12validatorExtraValues))]
	public class X12validator : Component, alviVia.JtP, alviVia.Jdr {
		/// <summary>
		/// Passed as the key to LicenseManager.LockContext and UnlockContext, so only code holding
		/// this same object can change CurrentContext while the constructor's forced validation
		/// runs. Being static, the key is shared by every instance.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Static and not assigned in this class. GetHttpContext returns it when it is non-null and
		/// otherwise falls back to GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Every property, async method and event argument's Charset goes through this object. It
		/// is created in the constructor with this component and syncObj, and disposed in
		/// MyDispose.
		/// </summary>
		alviVia.JwS obj;
		/// <summary>
		/// Shared with obj at construction and locked by InvokeEvent for the whole time a posted
		/// handler runs, so marshalled events from one component are handed over one at a time.
		/// </summary>
		object syncObj;

		/// <summary>
		/// Any exception while reading the context yields null, so the constructor falls through to
		/// its plain validation branch instead of failing. With httpCtx null and GetHttpContextBase
		/// returning null, the result here is null.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return X12validator.httpCtx ?? X12validator.GetHttpContextBase();
			} catch {
				return null;
			}
		}

		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// Walks the InnerException chain from e downward and rethrows the first
		/// TaskCanceledException it finds, so cancellation reaches the caller as cancellation
		/// rather than wrapped. If none is found it returns, and the caller wraps e. Example: for a
		/// Jqo whose inner exception is a TaskCanceledException, the loop throws on its second
		/// pass.
		/// </summary>
		private void CheckCancelException(Exception e) {
			for (; e != null; e = e.InnerException) {
				if (e is System.Threading.Tasks.TaskCanceledException) {
					throw e;
				}
			}
		}
		#region Constructors and Destructor
		/// <summary>
		///   Constructor for the X12validator class.
		/// </summary>
		public X12validator() : this(null, null) {}

		/// <summary>
		/// Supplies a runtime key without a container; the main constructor stores the key and
		/// checks it at once, so a bad key fails construction.
		/// </summary>
		public X12validator(string rtk) : this(null, rtk) {}

		/// <summary>
		/// Registers the component with the given container and uses the default licensing path.
		/// </summary>
		public X12validator(IContainer container) : this(container, null) {}

		/// <summary>
		/// Runtime key. It is set by the constructor, by the RuntimeLicense setter, or lazily by
		/// its getter, and is passed to the license checks in RTKCheck and Config.
		/// </summary>
		String rtk;
		/// <summary>
		/// License returned by LicenseManager.Validate in the constructor's last branch, kept so
		/// MyDispose can dispose it. It stays null on the other branches.
		/// </summary>
		System.ComponentModel.License lob;
		/// <summary>
		/// Set once by Dispose. Afterwards the async methods neither wait on nor release their
		/// semaphores, which Dispose has already disposed.
		/// </summary>
		bool disposed = false;
		/// <summary>
		/// Once true, RTKCheck does nothing. It is set by the constructor when alviVia.JY.F()
		/// returns true, or by RTKCheck after its check returns without throwing.
		/// </summary>
		bool rtk_pass = false;

		public X12validator(IContainer container, string rtk) {
			// The component joins the container before any licensing step runs, so it is already
			// registered even if a later step throws.
			if (container != null)
				container.Add(this);

			// obj is configured with fixed values through E, C, j and Y. An alviVia.Jqo thrown
			// anywhere in this block is swallowed, so construction always goes on to the licensing
			// branches.
			try {
				syncObj = new Object();
				obj = new alviVia.JwS(this, syncObj);
				obj.E("IPWorksEDI");
				obj.C("8797");
				obj.j("");
				obj.Y(0);
			} catch (alviVia.Jqo) {
			}
			// Only the first branch that applies runs. alviVia.JY.F() returning true marks the
			// license as passed. Otherwise a supplied key is stored and checked immediately.
			// Otherwise a non-null HTTP context at runtime triggers the forced validation below.
			// Otherwise LicenseManager.Validate runs and its license is kept in lob.
			if (alviVia.JY.F()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null &&
					System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Technology that is meant to simplify licensing for web pages may mistakenly call
				// the component's constructor on the web server, where the component's functionality
				// should not be used. This code detects such use and forces a license exception.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					// The current context is saved so the finally block can restore it whatever
					// Validate does.
					System.ComponentModel.LicenseContext prevLc = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// A new alviVia.e object becomes the license context for this one Validate
						// call only.
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
						// Locking after the swap keeps other code from replacing the context while
						// Validate runs.
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						// The result is discarded, so lob stays null on this path.
						System.ComponentModel.LicenseManager.Validate(typeof(X12validator), this);
					} catch (Exception) {
						// The exception is expected to happen - ignore it here.
					} finally {
						// Unlocking must come before restoring prevLc, because LicenseManager
						// refuses to set CurrentContext while the context is locked. Reversing
						// these two lines would throw from the finally block and leave the swapped
						// context in place.
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = prevLc;
					}
				}
			} else {
				// LicenseManager.Validate throws a LicenseException when no valid license is
				// granted, which fails the constructor. On success the license is kept so
				// MyDispose can dispose it.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(X12validator), this);
			}
		}

		/// <summary>
		/// Information about the component. Click to visit the product web page.
		/// </summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorksEDI.AboutX12validatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		public string About {
			// Always returns the same fixed text regardless of any assignment.
			get {
				return "IPWorks EDI 2022 [Build 8797]";
			}
			// Assigned values are discarded, so the getter's text never changes.
			set {}
		}

		/// <summary>
		/// Each public async method has its own one-slot semaphore. Two concurrent calls to the
		/// same method run one after the other, while calls to different methods do not wait on
		/// each other. SetInputStreamGuard and ValidateGuard follow the same scheme further down.
		/// </summary>
		readonly SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Serializes Config calls, except for the special keys that Config answers before taking
		/// it.
		/// </summary>
		readonly SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);

		readonly SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);

		readonly SemaphoreSlim DisplayXMLInfoGuard = new SemaphoreSlim(1, 1);

		readonly SemaphoreSlim FlushGuard = new SemaphoreSlim(1, 1);

		readonly SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);

		readonly SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		/// All of these guards are disposed together in Dispose, once only, under the disposed
		/// flag.
		/// </summary>
		readonly SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		///   Runtime license key (derived automatically from the development license).
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Category("X12Validator")]
		[Browsable(false)]
		[DefaultValue("")]
		public string RuntimeLicense {
			// Returns a non-empty stored key as it is. Otherwise it asks alviVia.M.G for one,
			// caches the result in rtk and returns it. Exceptions are ignored and a null result
			// becomes an empty string, so the getter never returns null.
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					try {
						int rtksz = 0;
						// Once this stores a non-empty key, later reads return it without calling
						// again.
						rtk = alviVia.M.G(35, typeof(X12validator), ref rtksz);
					} catch (Exception) { }
					return rtk ?? "";
				}
			}

			// null and an empty string leave the stored key unchanged. Example: assigning "-"
			// first stores "-" through the length test, then the next line replaces it with null,
			// so the following getter read fetches a key again.
			set {
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// Succeeds at most once per component: rtk_pass is set only after alviVia.M.k returns. If
		/// the check throws, the exception reaches the caller and the next call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(35, typeof(X12validator), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is cleared after disposal so a second Dispose does not dispose it again. obj is not
		/// cleared, so obj.Dispose runs on every call to Dispose.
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
		///   Cleans up the X12validator class.
		/// </summary>
		protected override void Dispose(bool disposing) {
			// MyDispose runs on every call, while the semaphores are disposed only on the first.
			// base.Dispose sits in finally so the base component's cleanup still runs if anything
			// above throws.
			try {
				MyDispose();
				if (!this.disposed) {
					// The flag is set before the semaphores are disposed, so a method that starts
					// afterwards skips WaitAsync instead of touching a disposed semaphore. A
					// method already holding one checks the flag again before Release.
					this.disposed = true;
					CompileSchemaGuard.Dispose();
					ConfigGuard.Dispose();
					DisplaySchemaInfoGuard.Dispose();
					DisplayXMLInfoGuard.Dispose();
					FlushGuard.Dispose();
					LoadSchemaGuard.Dispose();
					LoadSchemaStreamGuard.Dispose();
					ResetGuard.Dispose();
					SetInputStreamGuard.Dispose();
					ValidateGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// Backing delegate for OnEndFunctionalGroup. FireEndFunctionalGroup reads it directly, and
		/// only the accessor loops below change it.
		/// </summary>
		private EventHandler<X12validatorEndFunctionalGroupEventArgs> EndFunctionalGroup;
		/// <summary>
		///   Fires whenever a control segment is read that marks the end of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<X12validatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup {
			// Lock-free add: combines the handler with a snapshot of the field and publishes the
			// result only if the field still holds that snapshot, otherwise it retries. Example:
			// threads A and B both read list L. A installs L+a, B's exchange then returns L+a
			// instead of L, so B loops and installs L+a+b, and neither handler is lost.
			add {
				EventHandler<X12validatorEndFunctionalGroupEventArgs> prev;
				EventHandler<X12validatorEndFunctionalGroupEventArgs> current = this.EndFunctionalGroup;
				EventHandler<X12validatorEndFunctionalGroupEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndFunctionalGroupEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndFunctionalGroup, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Same retry loop with Delegate.Remove. Removing a handler that was never added leaves
			// the list unchanged, and removing the last one sets the field back to null.
			remove {
				EventHandler<X12validatorEndFunctionalGroupEventArgs> prev;
				EventHandler<X12validatorEndFunctionalGroupEventArgs> current = this.EndFunctionalGroup;
				EventHandler<X12validatorEndFunctionalGroupEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndFunctionalGroupEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndFunctionalGroup, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Public but hidden from editor completion by the attribute. The args carry the segment
		/// tag, control number, count and full segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			// Args are built only when a handler is attached, so with no subscribers the call
			// costs one null test.
			if (EndFunctionalGroup != null) {
				X12validatorEndFunctionalGroupEventArgs e = new X12validatorEndFunctionalGroupEventArgs();
				// Charset comes from ((alviVia.JY)obj).j() and is filled in the same way on the
				// args of every Fire method.
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;

				try {
					// Handlers go through InvokeEvent only when InvokeThrough is set and the
					// caller is not already running under that context. Otherwise they run
					// synchronously on the calling thread, which avoids posting to, and then
					// waiting on, the very context the caller occupies.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(EndFunctionalGroup, e);
					} else 
						EndFunctionalGroup(this, e);
				} catch (Exception exception) {
					// A handler exception is wrapped with error code -1 and a message naming the
					// event. It is raised through the Error event by ReportEventError and then
					// passed to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnEndInterchange, changed only through the compare-and-swap
		/// accessors below.
		/// </summary>
		private EventHandler<X12validatorEndInterchangeEventArgs> EndInterchange;
		/// <summary>
		///   Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<X12validatorEndInterchangeEventArgs> OnEndInterchange {
			// Retries until the combined list is installed over an unchanged snapshot; see the
			// OnEndFunctionalGroup add accessor for a worked case.
			add {
				EventHandler<X12validatorEndInterchangeEventArgs> prev;
				EventHandler<X12validatorEndInterchangeEventArgs> current = this.EndInterchange;
				EventHandler<X12validatorEndInterchangeEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndInterchangeEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndInterchange, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Mirror of add, using Delegate.Remove inside the same retry loop.
			remove {
				EventHandler<X12validatorEndInterchangeEventArgs> prev;
				EventHandler<X12validatorEndInterchangeEventArgs> current = this.EndInterchange;
				EventHandler<X12validatorEndInterchangeEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndInterchangeEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndInterchange, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry tag, control number and full segment, but no count, unlike the group and
		/// transaction end events.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (EndInterchange != null) {
				X12validatorEndInterchangeEventArgs e = new X12validatorEndInterchangeEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					// Same dispatch rule: marshal through InvokeThrough only when the caller is on
					// a different context.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(EndInterchange, e);
					} else 
						EndInterchange(this, e);
				} catch (Exception exception) {
					// The failure is reported through Error first and then handed to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the EndInterchange event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnEndLoop.
		/// </summary>
		private EventHandler<X12validatorEndLoopEventArgs> EndLoop;
		/// <summary>
		///   Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event EventHandler<X12validatorEndLoopEventArgs> OnEndLoop {
			// Lock-free add, identical in shape to the other events.
			add {
				EventHandler<X12validatorEndLoopEventArgs> prev;
				EventHandler<X12validatorEndLoopEventArgs> current = this.EndLoop;
				EventHandler<X12validatorEndLoopEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndLoopEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndLoop, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove, identical in shape to the other events.
			remove {
				EventHandler<X12validatorEndLoopEventArgs> prev;
				EventHandler<X12validatorEndLoopEventArgs> current = this.EndLoop;
				EventHandler<X12validatorEndLoopEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndLoopEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndLoop, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Takes no arguments, so the args object carries only Charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (EndLoop != null) {
				X12validatorEndLoopEventArgs e = new X12validatorEndLoopEventArgs();
				e.Charset = ((alviVia.JY)obj).j();

				try {
					// Marshalled through InvokeEvent when InvokeThrough is set and differs from
					// the current context.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(EndLoop, e);
					} else 
						EndLoop(this, e);
				} catch (Exception exception) {
					// The wrapped error names EndLoop in its message, which lets Error handlers
					// tell which event's handler failed.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the EndLoop event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnEndTransaction.
		/// </summary>
		private EventHandler<X12validatorEndTransactionEventArgs> EndTransaction;
		/// <summary>
		///   Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event EventHandler<X12validatorEndTransactionEventArgs> OnEndTransaction {
			// Lock-free add.
			add {
				EventHandler<X12validatorEndTransactionEventArgs> prev;
				EventHandler<X12validatorEndTransactionEventArgs> current = this.EndTransaction;
				EventHandler<X12validatorEndTransactionEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndTransactionEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndTransaction, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorEndTransactionEventArgs> prev;
				EventHandler<X12validatorEndTransactionEventArgs> current = this.EndTransaction;
				EventHandler<X12validatorEndTransactionEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorEndTransactionEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.EndTransaction, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry the same four values as the functional-group end: tag, control number, count
		/// and full segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (EndTransaction != null) {
				X12validatorEndTransactionEventArgs e = new X12validatorEndTransactionEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;

				try {
					// Direct call or marshalled call, chosen as in the other Fire methods.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(EndTransaction, e);
					} else 
						EndTransaction(this, e);
				} catch (Exception exception) {
					// The handler failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the EndTransaction event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnError. Besides FireError, ReportEventError also invokes it
		/// directly whenever another event's handler throws.
		/// </summary>
		private EventHandler<X12validatorErrorEventArgs> Error;
		/// <summary>
		///  Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<X12validatorErrorEventArgs> OnError {
			// Lock-free add.
			add {
				EventHandler<X12validatorErrorEventArgs> prev;
				EventHandler<X12validatorErrorEventArgs> current = this.Error;
				EventHandler<X12validatorErrorEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorErrorEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.Error, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorErrorEventArgs> prev;
				EventHandler<X12validatorErrorEventArgs> current = this.Error;
				EventHandler<X12validatorErrorEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorErrorEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.Error, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry the error code and description as given.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (Error != null) {
				X12validatorErrorEventArgs e = new X12validatorErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					// Marshalled or direct, as in the other Fire methods.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(Error, e);
					} else 
						Error(this, e);
				} catch (Exception exception) {
					// Unlike the other Fire methods, this one does not call ReportEventError,
					// which would invoke the same Error handlers that just threw; the failure goes
					// only to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the Error event handler: " + exception.Message);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnResolveSchema.
		/// </summary>
		private EventHandler<X12validatorResolveSchemaEventArgs> ResolveSchema;
		/// <summary>
		///   Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event EventHandler<X12validatorResolveSchemaEventArgs> OnResolveSchema {
			// Lock-free add.
			add {
				EventHandler<X12validatorResolveSchemaEventArgs> prev;
				EventHandler<X12validatorResolveSchemaEventArgs> current = this.ResolveSchema;
				EventHandler<X12validatorResolveSchemaEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorResolveSchemaEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ResolveSchema, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorResolveSchemaEventArgs> prev;
				EventHandler<X12validatorResolveSchemaEventArgs> current = this.ResolveSchema;
				EventHandler<X12validatorResolveSchemaEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorResolveSchemaEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ResolveSchema, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry the transaction code and standard version.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (ResolveSchema != null) {
				X12validatorResolveSchemaEventArgs e = new X12validatorResolveSchemaEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(ResolveSchema, e);
					} else 
						ResolveSchema(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the ResolveSchema event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnSegment.
		/// </summary>
		private EventHandler<X12validatorSegmentEventArgs> Segment;
		/// <summary>
		///   Fires whenever a data segment in a transaction set is read.
		/// </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event EventHandler<X12validatorSegmentEventArgs> OnSegment {
			// Lock-free add.
			add {
				EventHandler<X12validatorSegmentEventArgs> prev;
				EventHandler<X12validatorSegmentEventArgs> current = this.Segment;
				EventHandler<X12validatorSegmentEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorSegmentEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.Segment, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorSegmentEventArgs> prev;
				EventHandler<X12validatorSegmentEventArgs> current = this.Segment;
				EventHandler<X12validatorSegmentEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorSegmentEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.Segment, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry the segment tag, name, loop name and full segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (Segment != null) {
				X12validatorSegmentEventArgs e = new X12validatorSegmentEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(Segment, e);
					} else 
						Segment(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the Segment event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnStartFunctionalGroup.
		/// </summary>
		private EventHandler<X12validatorStartFunctionalGroupEventArgs> StartFunctionalGroup;
		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event EventHandler<X12validatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup {
			// Lock-free add.
			add {
				EventHandler<X12validatorStartFunctionalGroupEventArgs> prev;
				EventHandler<X12validatorStartFunctionalGroupEventArgs> current = this.StartFunctionalGroup;
				EventHandler<X12validatorStartFunctionalGroupEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartFunctionalGroupEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartFunctionalGroup, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorStartFunctionalGroupEventArgs> prev;
				EventHandler<X12validatorStartFunctionalGroupEventArgs> current = this.StartFunctionalGroup;
				EventHandler<X12validatorStartFunctionalGroupEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartFunctionalGroupEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartFunctionalGroup, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry tag, control number and full segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (StartFunctionalGroup != null) {
				X12validatorStartFunctionalGroupEventArgs e = new X12validatorStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(StartFunctionalGroup, e);
					} else 
						StartFunctionalGroup(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnStartInterchange.
		/// </summary>
		private EventHandler<X12validatorStartInterchangeEventArgs> StartInterchange;
		/// <summary>
		///   Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event EventHandler<X12validatorStartInterchangeEventArgs> OnStartInterchange {
			// Lock-free add.
			add {
				EventHandler<X12validatorStartInterchangeEventArgs> prev;
				EventHandler<X12validatorStartInterchangeEventArgs> current = this.StartInterchange;
				EventHandler<X12validatorStartInterchangeEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartInterchangeEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartInterchange, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorStartInterchangeEventArgs> prev;
				EventHandler<X12validatorStartInterchangeEventArgs> current = this.StartInterchange;
				EventHandler<X12validatorStartInterchangeEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartInterchangeEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartInterchange, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry tag, control number and full segment, the same set as the interchange end.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (StartInterchange != null) {
				X12validatorStartInterchangeEventArgs e = new X12validatorStartInterchangeEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(StartInterchange, e);
					} else 
						StartInterchange(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the StartInterchange event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnStartLoop.
		/// </summary>
		private EventHandler<X12validatorStartLoopEventArgs> StartLoop;
		/// <summary>
		///   Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event EventHandler<X12validatorStartLoopEventArgs> OnStartLoop {
			// Lock-free add.
			add {
				EventHandler<X12validatorStartLoopEventArgs> prev;
				EventHandler<X12validatorStartLoopEventArgs> current = this.StartLoop;
				EventHandler<X12validatorStartLoopEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartLoopEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartLoop, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorStartLoopEventArgs> prev;
				EventHandler<X12validatorStartLoopEventArgs> current = this.StartLoop;
				EventHandler<X12validatorStartLoopEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartLoopEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartLoop, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry only the loop name besides Charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (StartLoop != null) {
				X12validatorStartLoopEventArgs e = new X12validatorStartLoopEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Name = name;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(StartLoop, e);
					} else 
						StartLoop(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the StartLoop event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnStartTransaction.
		/// </summary>
		private EventHandler<X12validatorStartTransactionEventArgs> StartTransaction;
		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event EventHandler<X12validatorStartTransactionEventArgs> OnStartTransaction {
			// Lock-free add.
			add {
				EventHandler<X12validatorStartTransactionEventArgs> prev;
				EventHandler<X12validatorStartTransactionEventArgs> current = this.StartTransaction;
				EventHandler<X12validatorStartTransactionEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartTransactionEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartTransaction, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorStartTransactionEventArgs> prev;
				EventHandler<X12validatorStartTransactionEventArgs> current = this.StartTransaction;
				EventHandler<X12validatorStartTransactionEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorStartTransactionEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.StartTransaction, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// Args carry tag, control number, code and full segment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (StartTransaction != null) {
				X12validatorStartTransactionEventArgs e = new X12validatorStartTransactionEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(StartTransaction, e);
					} else 
						StartTransaction(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the StartTransaction event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}

		/// <summary>
		/// Backing delegate for OnValidationError.
		/// </summary>
		private EventHandler<X12validatorValidationErrorEventArgs> ValidationError;
		/// <summary>
		///   Fires whenever a validation error is encountered.
		/// </summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event EventHandler<X12validatorValidationErrorEventArgs> OnValidationError {
			// Lock-free add.
			add {
				EventHandler<X12validatorValidationErrorEventArgs> prev;
				EventHandler<X12validatorValidationErrorEventArgs> current = this.ValidationError;
				EventHandler<X12validatorValidationErrorEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorValidationErrorEventArgs>)Delegate.Combine(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ValidationError, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
			// Lock-free remove.
			remove {
				EventHandler<X12validatorValidationErrorEventArgs> prev;
				EventHandler<X12validatorValidationErrorEventArgs> current = this.ValidationError;
				EventHandler<X12validatorValidationErrorEventArgs> next;
				bool updated;
				do {
					prev = current;
					next = (EventHandler<X12validatorValidationErrorEventArgs>)Delegate.Remove(prev, value);
					current = System.Threading.Interlocked.CompareExchange(ref this.ValidationError, next, prev);
					updated = (object)current == (object)prev;
				} while (!updated);
			}
		}

		/// <summary>
		/// All ten arguments are copied onto the args object unchanged, including segment number,
		/// the three error-code strings, element position, line and column.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
			if (ValidationError != null) {
				X12validatorValidationErrorEventArgs e = new X12validatorValidationErrorEventArgs();
				e.Charset = ((alviVia.JY)obj).j();
				e._ErrorCode = errorCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._TechnicalErrorCode = technicalErrorCode;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				e._Line = line;
				e._Column = column;

				try {
					// Marshalled or direct, as elsewhere.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(ValidationError, e);
					} else 
						ValidationError(this, e);
				} catch (Exception exception) {
					// The failure goes to Error and then to obj.N.
					alviVia.Jqo ex = new alviVia.Jqo(exception, -1, "An unhandled error occurred in the ValidationError event handler: " + exception.Message);
					ReportEventError(ex);
					obj.N(ex);
				}
			}
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Raises Error directly on the current thread, not through InvokeThrough, and leaves
		/// Charset unset on the args it builds. Error code and description are read from ce.n() and
		/// ce.S(). An exception thrown by an Error handler here escapes to the calling Fire method.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if (Error != null) {
				X12validatorErrorEventArgs e = new X12validatorErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.S();
				Error(this, e);
			}
		}

		/// <summary>
		/// When null, the default, every handler runs on the thread that called the Fire method.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler call to invoker and, still holding syncObj, calls
		/// alviVia.Jq.I(syncObj, 10) repeatedly until the posted callback sets finished.
		/// DynamicInvoke wraps a handler's exception in TargetInvocationException, so the inner
		/// exception is kept and rethrown here on the calling thread, where the Fire method's catch
		/// reports it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;

				// The lambda's parameter is named obj and hides the field inside the callback; the
				// state passed with Post is null.
				invoker.Post((System.Object obj) => {
					try {
						onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// Set in finally so the wait loop below ends even when the handler throws.
						finished = true;
					}
				} , null);

				while (!finished) alviVia.Jq.I(syncObj, 10);
				// Only the handler's own exception is rethrown. Exceptions other than
				// TargetInvocationException are not caught inside the callback, so finished is
				// still set and the wait still ends.
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion

		#region Misc
		/// <summary>
		///   Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Reads and writes go straight to obj.k and obj.T; nothing is stored in this
			// component.
			get { return obj.k(); }
			set { obj.T(value); }
		}

		#endregion

		#region Properties
		[Browsable(false)]
		[Category("X12Validator")]
		[Description("The version of the EDI specification.")]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string EDIStandardVersion {
			// Read-only. An alviVia.Jqo from obj becomes the component's exception with e as its
			// source, and other exceptions pass through unchanged.
			get {
				try {
					return obj.E();
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}
		}

		[Browsable(true)]
		[Category("X12Validator")]
		[Description("The data to parse.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string InputData {
			// Reads and writes go to obj.P and obj.j, with the same exception wrapping as the
			// other properties.
			get {
				try {
					return obj.P();
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}

			set {
				try {
					obj.j(value);
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}
		}

		[Browsable(false)]
		[Category("X12Validator")]
		[Description("The file to parse.")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string InputFile {
			// Reads and writes go to obj.t and obj.D, wrapped the same way.
			get {
				try {
					return obj.t();
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}

			set {
				try {
					obj.D(value);
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}
		}

		[Browsable(true)]
		[Category("X12Validator")]
		[Description("The format of the schema file.")]
		[DefaultValue(X12validatorSchemaFormats.schemaAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public X12validatorSchemaFormats SchemaFormat {
			// obj is cast to alviVia.Jed to read an int, which is cast to the enum without a range
			// test. An int with no matching member therefore comes back as an unnamed enum value.
			get {
				try {
					return (X12validatorSchemaFormats) ((alviVia.Jed)obj).j();
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}

			// The setter sends the enum's int value to obj.Y, the same call the constructor made
			// with 0.
			set {
				try {
					obj.Y((int) value);
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}
		}

		[Browsable(false)]
		[Category("X12Validator")]
		[Description("Collection of validation errors for the current document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ValidationErrorDetailList ValidationErrors {
			// A new ValidationErrorDetailList is built around obj.n() on every read, so two reads
			// return two distinct list objects.
			get {
				try {
					return new ValidationErrorDetailList(obj.n(), true);
				} catch (alviVia.Jqo e) { throw new IPWorksEDIX12validatorException(e); }
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Same as the overload below with a token that is never cancelled.
		/// </summary>
		public Task CompileSchema(string xsdSchema, string binSchema) {
			return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
		}

		/// <summary>
		/// The template for every async method below: license check, per-method semaphore, token
		/// handed to obj.n, awaited obj call, exception translation, then reset and release in
		/// finally.
		/// </summary>
		public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken) {
			// Runs before the try, so a license failure throws without taking the semaphore and is
			// not wrapped.
			RTKCheck();

			bool compileSchemaHeld = false;
			try {
				// Skipped after Dispose. If the token is cancelled while waiting, WaitAsync throws
				// OperationCanceledException, which the Jqo catch does not handle.
				// compileSchemaHeld then stays false, so finally does not release a slot this call
				// never took.
				if (!disposed) { await CompileSchemaGuard.WaitAsync(cancellationToken).ConfigureAwait(false); compileSchemaHeld = true; }

				// Handed over only after the semaphore is held, so a waiting call cannot replace
				// the token of the call currently running.
				obj.n(cancellationToken);
				await obj.P(xsdSchema, binSchema).ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				// Cancellation found inside e is rethrown as it is; anything else is wrapped
				// below.
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				// Resetting to None keeps a finished call's token from applying to a later call.
				obj.n(CancellationToken.None);
				// Released only if this call took the slot and the component has not been disposed
				// meanwhile.
				if (!disposed && compileSchemaHeld) CompileSchemaGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task<string> Config(string configurationString) => Config(configurationString, CancellationToken.None);

		public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
			// These four keys are answered before the license check, without the semaphore or obj.
			// NodeID comes from alviVia.wB.a(), the build and major version are fixed strings, and
			// LicenseInfo comes from alviVia.M.W with the stored key.
			if (configurationString == "NodeID") return alviVia.wB.a();
			if (configurationString == "BuildInfo") return "22.0.8797";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return alviVia.M.W(35, typeof(X12validator), rtk, "");

			// Example: "  usefipscompliantapi=true" matches, because leading whitespace is
			// trimmed, the prefix test ignores case and '=' appears after position 0.
			// "UseFIPSCompliantAPI" without '=' does not match. On a match alviVia.M.N receives
			// the stored key, and the string still goes on to obj.U below.
			if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				alviVia.M.N(this.rtk);

			RTKCheck();

			bool configHeld = false;
			try {
				if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken).ConfigureAwait(false); configHeld = true; }

				obj.n(cancellationToken);
				// Any other key, including a matched FIPS setting, is passed to obj.U, and its
				// string result is returned as it is.
				string retval = await obj.U(configurationString).ConfigureAwait(false);
				return retval;

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				// The token is reset and the slot released even when a special key was not
				// involved and obj.U threw.
				obj.n(CancellationToken.None);
				if (!disposed && configHeld) ConfigGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task<string> DisplaySchemaInfo() {
			return DisplaySchemaInfo(CancellationToken.None);
		}

		/// <summary>
		/// Same template as CompileSchema; the string comes from obj.L().
		/// </summary>
		public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
			RTKCheck();

			bool displaySchemaInfoHeld = false;
			try {
				if (!disposed) { await DisplaySchemaInfoGuard.WaitAsync(cancellationToken).ConfigureAwait(false); displaySchemaInfoHeld = true; }

				obj.n(cancellationToken);
				return await obj.L().ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && displaySchemaInfoHeld) DisplaySchemaInfoGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task<string> DisplayXMLInfo() {
			return DisplayXMLInfo(CancellationToken.None);
		}

		/// <summary>
		/// Same template; the string comes from obj.BP().
		/// </summary>
		public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken) {
			RTKCheck();

			bool displayXMLInfoHeld = false;
			try {
				if (!disposed) { await DisplayXMLInfoGuard.WaitAsync(cancellationToken).ConfigureAwait(false); displayXMLInfoHeld = true; }

				obj.n(cancellationToken);
				return await obj.BP().ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && displayXMLInfoHeld) DisplayXMLInfoGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task Flush() {
			return Flush(CancellationToken.None);
		}

		/// <summary>
		/// Same template around obj.Bc(). Its semaphore is separate from ValidateGuard, so Flush
		/// does not wait for a running Validate.
		/// </summary>
		public async Task Flush(CancellationToken cancellationToken) {
			RTKCheck();

			bool flushHeld = false;
			try {
				if (!disposed) { await FlushGuard.WaitAsync(cancellationToken).ConfigureAwait(false); flushHeld = true; }

				obj.n(cancellationToken);
				await obj.Bc().ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && flushHeld) FlushGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task LoadSchema(string fileName) {
			return LoadSchema(fileName, CancellationToken.None);
		}

		/// <summary>
		/// Same template; fileName is passed to obj.If as given, with no check made here.
		/// </summary>
		public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
			RTKCheck();

			bool loadSchemaHeld = false;
			try {
				if (!disposed) { await LoadSchemaGuard.WaitAsync(cancellationToken).ConfigureAwait(false); loadSchemaHeld = true; }

				obj.n(cancellationToken);
				await obj.If(fileName).ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && loadSchemaHeld) LoadSchemaGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task LoadSchemaStream(System.IO.Stream schemaStream) {
			return LoadSchemaStream(schemaStream, CancellationToken.None);
		}

		/// <summary>
		/// Same template. The stream is explicitly converted to alviVia.JaJ inside the try, so an
		/// exception from that conversion is wrapped only if it is an alviVia.Jqo, and otherwise
		/// propagates as it is.
		/// </summary>
		public async Task LoadSchemaStream(System.IO.Stream schemaStream, CancellationToken cancellationToken) {
			RTKCheck();

			bool loadSchemaStreamHeld = false;
			try {
				if (!disposed) { await LoadSchemaStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); loadSchemaStreamHeld = true; }

				obj.n(cancellationToken);
				await obj.IJ((alviVia.JaJ)schemaStream).ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && loadSchemaStreamHeld) LoadSchemaStreamGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task Reset() {
			return Reset(CancellationToken.None);
		}

		/// <summary>
		/// Same template around obj.Bd(). Only ResetGuard is taken, so a Reset can overlap a
		/// Validate or SetInputStream running on another thread.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken) {
			RTKCheck();

			bool resetHeld = false;
			try {
				if (!disposed) { await ResetGuard.WaitAsync(cancellationToken).ConfigureAwait(false); resetHeld = true; }

				obj.n(cancellationToken);
				await obj.Bd().ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && resetHeld) ResetGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task SetInputStream(System.IO.Stream inputStream) {
			return SetInputStream(inputStream, CancellationToken.None);
		}

		/// <summary>
		/// Declared here rather than with the other guards, yet disposed with them in Dispose.
		/// </summary>
		private readonly SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Same template as LoadSchemaStream, including the explicit conversion of the stream to
		/// alviVia.JaJ before obj.M receives it.
		/// </summary>
		public async Task SetInputStream(System.IO.Stream inputStream, CancellationToken cancellationToken) {
			RTKCheck();

			bool setInputStreamHeld = false;
			try {
				if (!disposed) { await SetInputStreamGuard.WaitAsync(cancellationToken).ConfigureAwait(false); setInputStreamHeld = true; }

				obj.n(cancellationToken);
				await obj.M((alviVia.JaJ)inputStream).ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
			}
		}

		/// <summary>
		/// Forwards with a token that is never cancelled.
		/// </summary>
		public Task Validate() {
			return Validate(CancellationToken.None);
		}

		/// <summary>
		/// Declared next to Validate, and likewise disposed together with the other guards.
		/// </summary>
		private readonly SemaphoreSlim ValidateGuard = new SemaphoreSlim(1, 1);

		/// <summary>
		/// Same template around obj.S(). Only ValidateGuard is held, so input, schema or reset
		/// calls on other threads are not blocked while validation runs.
		/// </summary>
		public async Task Validate(CancellationToken cancellationToken) {
			RTKCheck();

			bool validateHeld = false;
			try {
				if (!disposed) { await ValidateGuard.WaitAsync(cancellationToken).ConfigureAwait(false); validateHeld = true; }

				obj.n(cancellationToken);
				await obj.S().ConfigureAwait(false);

			} catch (alviVia.Jqo e) {
				CheckCancelException(e);
				throw new IPWorksEDIX12validatorException(e);
			} finally {
				obj.n(CancellationToken.None);
				// As in every method here, the slot is released only if this call took it and
				// Dispose has not run.
				if (!disposed && validateHeld) ValidateGuard.Release();
			}
		}

		#endregion

	}

}
