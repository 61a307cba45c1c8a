/*
 * Exposes an EDI validation engine held in obj as a Component with Task-based methods, properties
 * and events. The constructor builds obj and runs a license check whose path depends on a runtime
 * key, a static check and the LicenseManager; RTKCheck repeats the key check once before the first
 * method call. Each async method takes its own SemaphoreSlim, hands its CancellationToken to obj,
 * awaits one obj call and rewraps any EDIException, but lets a cancellation through. obj calls
 * back into the public Fire* methods, which fill event arguments and raise events either inline or
 * posted through InvokeThrough, and hand handler failures back to obj. Dispose releases the
 * license, obj and the guards.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;


using nsoftware.IPWorksEDI.Core;
using EDIException = alviVia.Jqo;
namespace nsoftware.async.IPWorksEDI{
    /// <summary>
    /// The LicenseManager.Validate call in the constructor looks up the provider named in this
    /// attribute.
    /// </summary>
    [LicenseProviderAttribute(typeof(VdavalidatorExtraValues))]
[DefaultEvent("OnValidationError")]
public class Vdavalidator : Component, alviVia.JtP, alviVia.Jdr {


/// <summary>
/// Engine that every method, property and event argument reads from or forwards to; the constructor
/// creates it with this component and syncObj.
/// </summary>
private alviVia.JwL obj;
/// <summary>
/// Runtime license key; null or empty means none has been supplied or derived yet. The constructor
/// and RuntimeLicense set it.
/// </summary>
private string rtk;
/// <summary>
/// License returned by LicenseManager.Validate on the default constructor path; MyDispose disposes
/// it and clears it.
/// </summary>
private License lob;
/// <summary>
/// Key passed to LicenseManager.LockContext and UnlockContext, so only this class can unlock the
/// context it swaps in.
/// </summary>
private static readonly object licenseManagerLock = new object();


/// <summary>
/// Stays null unless assigned; while it is null, GetHttpContext falls back to GetHttpContextBase.
/// </summary>
private static object httpCtx = null;
/// <summary>
/// Any exception from the lookup is swallowed and reported as null, so the constructor treats it
/// the same as having no context.
/// </summary>
private static object GetHttpContext() {
    try {
        return httpCtx ?? GetHttpContextBase(); 
    } catch {
        return null;
    }
} 

private static object GetHttpContextBase() {
    return null;
}



/// <summary>
/// Walks the InnerException chain and rethrows the first TaskCanceledException it finds, so a
/// cancelled call reaches the caller as a cancellation and is not wrapped in
/// IPWorksEDIVdavalidatorException. If none is found it returns, and the caller wraps the original
/// exception.
/// </summary>
private void CheckCancelException(Exception e) {
    for(; e!=null; e = e.InnerException) {
        if(e is System.Threading.Tasks.TaskCanceledException)
            throw e;
    }
}
	#region Constructors
	/// <summary>
	/// Each convenience constructor forwards to the (container, rtk) constructor with null for what
	/// it omits.
	/// </summary>
	public Vdavalidator() : this(null, null) {}
	public Vdavalidator(string rtk) : this(null, rtk) {}
	public Vdavalidator(System.ComponentModel.IContainer container) : this(container, null) {}
	#endregion

	#region Properties
	/// <summary>
	/// Set once by Dispose; each method checks it so it skips its guard after the semaphores have
	/// been disposed.
	/// </summary>
	private bool disposed = false;
	/// <summary>
	/// True once the runtime key has been checked or the static check in the constructor has
	/// passed; RTKCheck does nothing while it is true.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// One semaphore per public method, each with a count of one, so while the component is not
	/// disposed, two calls of the same method never run against obj at once; different methods can
	/// still overlap.
	/// </summary>
	private SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim DisplayXMLInfoGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim FlushGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ValidateGuard = new SemaphoreSlim(1,1);
	#endregion

	#region Constructors
#pragma warning disable 1591

	/// <summary>
	/// Order matters: syncObj must exist before obj because JwL receives it, and InvokeEvent later
	/// locks on the same object.
	/// </summary>
	public Vdavalidator(System.ComponentModel.IContainer container, string rtk) {
		if (container != null) container.Add(this);
		
		// Setup calls on obj; an EDIException from any of them is swallowed, so construction still
		// reaches the license check.
		try {
			syncObj = new object();
			obj = new alviVia.JwL(this, syncObj);
			obj.E("IPWorksEDI");
			obj.C("8797");
			obj.j("");
			obj.Y(0);
		}
		catch(EDIException){
		}
		// License paths in order: if alviVia.JY.F() returns true, no check runs; otherwise a
		// supplied key is checked at once; otherwise, when a context object is found at runtime,
		// validation runs under a temporarily swapped license context; otherwise the standard
		// LicenseManager.Validate runs and its License is kept in lob.
		if(alviVia.JY.F())
			{
				rtk_pass = true;
			}
		else if (rtk != null)
			{
				this.rtk = rtk;
				// rtk_pass is still false here, so this call performs the key check; anything it
				// throws propagates out of the constructor.
				RTKCheck();
			}
		else if(GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)
		{
			// Locking on the LicenseManager type keeps other threads that take this lock from
			// seeing the swapped CurrentContext between the swap and the restore.
			lock(typeof(LicenseManager)) 
			{
				LicenseContext old = LicenseManager.CurrentContext;
				try {
				// The replaced context is used only for this Validate call; LockContext stops
				// others from changing it until UnlockContext.
				LicenseManager.CurrentContext = new alviVia.e(); 
				LicenseManager.LockContext(licenseManagerLock);
				// Exceptions are swallowed, so on this path a failed validation does not stop
				// construction, and lob stays null.
				LicenseManager.Validate(typeof(Vdavalidator), this); 
				} catch (System.Exception) {
				} finally {
				// The unlock comes before restoring the old context because CurrentContext cannot
				// be changed while it is locked.
				LicenseManager.UnlockContext(licenseManagerLock);
				LicenseManager.CurrentContext = old;
				}
			}
		}
		else {
		// Throws LicenseException if no valid license is found, which aborts construction;
		// MyDispose disposes the returned License.
		lob = LicenseManager.Validate(typeof(Vdavalidator), this);
		}
	}
#pragma warning restore 1591

	/// <summary>
	/// The getter returns a fixed string and the setter discards its value; the attributes only
	/// shape how the property shows in a designer.
	/// </summary>
	[Editor("nsoftware.async.IPWorksEDI.AboutVdavalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[ParenthesizePropertyName(true)]
	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
	public string About { get{ return "IPWorks EDI 2022 [Build 8797]";} set{} }
	
	[Description("Runtime license key (derived automatically from the development license).")]
	[Category("VDAValidator")]
	[DefaultValue("")]
	[DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	public string RuntimeLicense { 
		get { 
		// A key already held is returned as is. Only when none is held does the getter try to
		// derive one and cache it in rtk; derivation errors are swallowed and give an empty
		// string.
		if (rtk != null && rtk.Length > 0) return rtk; 
		try {
			int pid = 0;
			rtk = alviVia.M.G(34, typeof(Vdavalidator), ref pid); 
		} catch(System.Exception) { }
		return rtk ?? "";
		} 
		// Null or empty values are ignored and keep the current key; the single value "-" clears
		// it. Example: setting "-" first stores "-" through the length test, then the next test
		// sets rtk back to null, so the next get derives a key again.
		set {  if(value != null && value.Length > 0) rtk = value; 
			if (value == "-") rtk = null; } 
		}
	private void RTKCheck()
		{
			// rtk_pass is set only after the call returns, so the check runs once when it
			// succeeds, but if it throws, the next method call tries again.
			if (!rtk_pass)
			{
				alviVia.M.k(34, typeof(Vdavalidator), rtk);
				rtk_pass = true;
			}

		}

	#region Destructor

	/// <summary>
	/// Can run more than once, since Dispose calls it before it tests disposed. lob is nulled, so
	/// it is disposed once, while obj stays referenced and is disposed on each call.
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
	protected override void Dispose(bool disposing)
	{
		try {
			MyDispose();
			// The disposed flag keeps the semaphores from being disposed twice; the methods read
			// the same flag so they do not wait on or release them afterwards.
			if( !disposed ) {
				disposed = true;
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
			// Runs in finally so the Component cleanup, such as removal from its container,
			// happens even when disposing obj or the license throws.
			base.Dispose(disposing);
		}
	}
	#endregion

	#endregion

	#region ORIGINAL_NODES


	/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
	public event EventHandler<VdavalidatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;

	/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
		// Each Fire* method follows this pattern: fill the argument object, including the Charset
		// read from obj, then call the handler only if one is attached.
		VdavalidatorEndFunctionalGroupEventArgs e = new VdavalidatorEndFunctionalGroupEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._Count = count;
		e._FullSegment = fullSegment;
		if (OnEndFunctionalGroup != null) {
			try {
			// Handlers go through InvokeEvent only when InvokeThrough is set and differs from the
			// current thread's context; posting to the current context and then blocking for the
			// result would leave the thread waiting on itself.
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnEndFunctionalGroup, e);
			else
				OnEndFunctionalGroup(this, e); 
			} catch(System.Exception ex) {
		// A throwing handler does not propagate directly: the exception is wrapped with code -1,
		// reported to any Error handler, and passed to obj.N.
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
	public event EventHandler<VdavalidatorEndInterchangeEventArgs> OnEndInterchange;

	/// <summary>Fires whenever a control segment is read that marks the end of an interchange.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
		VdavalidatorEndInterchangeEventArgs e = new VdavalidatorEndInterchangeEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._FullSegment = fullSegment;
		if (OnEndInterchange != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnEndInterchange, e);
			else
				OnEndInterchange(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
[Description("Fires when the end of a loop is detected in a transaction set.")]
	public event EventHandler<VdavalidatorEndLoopEventArgs> OnEndLoop;

	/// <summary>Fires when the end of a loop is detected in a transaction set.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndLoop() {
		// Only Charset is set; this event carries no other data.
		VdavalidatorEndLoopEventArgs e = new VdavalidatorEndLoopEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		if (OnEndLoop != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnEndLoop, e);
			else
				OnEndLoop(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
	public event EventHandler<VdavalidatorEndTransactionEventArgs> OnEndTransaction;

	/// <summary>Fires whenever a control segment is read that marks the end of a transaction.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
		VdavalidatorEndTransactionEventArgs e = new VdavalidatorEndTransactionEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._Count = count;
		e._FullSegment = fullSegment;
		if (OnEndTransaction != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnEndTransaction, e);
			else
				OnEndTransaction(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Information about errors during data delivery.</summary>
[Description("Information about errors during data delivery.")]
	public event EventHandler<VdavalidatorErrorEventArgs> OnError;

	/// <summary>Information about errors during data delivery.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		// Carries the error code and description as obj supplies them.
		VdavalidatorErrorEventArgs e = new VdavalidatorErrorEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._ErrorCode = errorCode;
		e._Description = description;
		if (OnError != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnError, e);
			else
				OnError(this, e); 
			} catch(System.Exception ex) {
		// Unlike the other Fire* methods, this one does not call ReportEventError, which would
		// call the same Error handler that just threw.
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
	public event EventHandler<VdavalidatorResolveSchemaEventArgs> OnResolveSchema;

	/// <summary>Fires whenever a new transaction set is encountered and no schema is found for it.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireResolveSchema(string transactionCode, string standardVersion) {
		VdavalidatorResolveSchemaEventArgs e = new VdavalidatorResolveSchemaEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._TransactionCode = transactionCode;
		e._StandardVersion = standardVersion;
		if (OnResolveSchema != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnResolveSchema, e);
			else
				OnResolveSchema(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
[Description("Fires whenever a data segment in a transaction set is read.")]
	public event EventHandler<VdavalidatorSegmentEventArgs> OnSegment;

	/// <summary>Fires whenever a data segment in a transaction set is read.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSegment(string tag, string name, string loopName, string fullSegment) {
		VdavalidatorSegmentEventArgs e = new VdavalidatorSegmentEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._Name = name;
		e._LoopName = loopName;
		e._FullSegment = fullSegment;
		if (OnSegment != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnSegment, e);
			else
				OnSegment(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
	public event EventHandler<VdavalidatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;

	/// <summary>Fires whenever a control segment is read that marks the start of a functional group.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
		VdavalidatorStartFunctionalGroupEventArgs e = new VdavalidatorStartFunctionalGroupEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._FullSegment = fullSegment;
		if (OnStartFunctionalGroup != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnStartFunctionalGroup, e);
			else
				OnStartFunctionalGroup(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
	public event EventHandler<VdavalidatorStartInterchangeEventArgs> OnStartInterchange;

	/// <summary>Fires whenever a control segment is read that marks the start of an interchange.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
		VdavalidatorStartInterchangeEventArgs e = new VdavalidatorStartInterchangeEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._FullSegment = fullSegment;
		if (OnStartInterchange != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnStartInterchange, e);
			else
				OnStartInterchange(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
[Description("Fires when the starting of a loop is detected in a transaction set.")]
	public event EventHandler<VdavalidatorStartLoopEventArgs> OnStartLoop;

	/// <summary>Fires when the starting of a loop is detected in a transaction set.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartLoop(string name) {
		VdavalidatorStartLoopEventArgs e = new VdavalidatorStartLoopEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Name = name;
		if (OnStartLoop != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnStartLoop, e);
			else
				OnStartLoop(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
	public event EventHandler<VdavalidatorStartTransactionEventArgs> OnStartTransaction;

	/// <summary>Fires whenever a control segment is read that marks the start of a transaction.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
		VdavalidatorStartTransactionEventArgs e = new VdavalidatorStartTransactionEventArgs();
		e.Charset = ((alviVia.JY)obj).j();
		e._Tag = tag;
		e._ControlNumber = controlNumber;
		e._Code = code;
		e._FullSegment = fullSegment;
		if (OnStartTransaction != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnStartTransaction, e);
			else
				OnStartTransaction(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}

	/// <summary>Fires whenever a validation error is encountered.</summary>
[Description("Fires whenever a validation error is encountered.")]
	public event EventHandler<VdavalidatorValidationErrorEventArgs> OnValidationError;

	/// <summary>Fires whenever a validation error is encountered.</summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
		// Ten values copied one to one from obj's callback; segment, element, line and column
		// numbers are passed on with no adjustment here.
		VdavalidatorValidationErrorEventArgs e = new VdavalidatorValidationErrorEventArgs();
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
		if (OnValidationError != null) {
			try {
			if (invoker != null && invoker != SynchronizationContext.Current)
				InvokeEvent(OnValidationError, e);
			else
				OnValidationError(this, e); 
			} catch(System.Exception ex) {
		EDIException ce = new EDIException(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
	ReportEventError(ce);
	obj.N(ce);
			}
		}
	}
	#endregion

	#region Event Handling


	#region ReportEventError
	/// <summary>
	/// Raises Error inline on the current thread, bypassing InvokeThrough, and leaves Charset
	/// unset; the code and description come from the wrapped exception.
	/// </summary>
	private void ReportEventError(EDIException ce) {
	    if(OnError != null) {
		    VdavalidatorErrorEventArgs e = new VdavalidatorErrorEventArgs();
		    e._ErrorCode = ce.n();
		    e._Description = ce.S();
		    OnError(this, e);
		}
	}
	#endregion
	/// <summary>
	/// Context used to marshal events; when it is null, handlers run on whichever thread obj calls
	/// back on.
	/// </summary>
	private SynchronizationContext invoker;
	/// <summary>
	/// If set to a valid <see cref="Control"/>, all event calls are synchronized through it.
	/// </summary>
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	[Browsable(true)]
	[DefaultValue(null)]
	
	public SynchronizationContext InvokeThrough {
		get { return invoker; }
		set { invoker = value; }
	}

	/// <summary>
	/// Created in the constructor and shared with obj; InvokeEvent locks it, so at most one
	/// InvokeEvent call posts and waits at a time.
	/// </summary>
	private object syncObj;

	/// <summary>
	/// Posts the handler call to InvokeThrough and blocks the calling thread until it has run, so
	/// an event raised through a context completes before the Fire* method returns.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
	{
		lock(syncObj)
		{
			bool finished = false;
			Exception handlerError = null;
			// DynamicInvoke wraps a handler's exception in TargetInvocationException; the inner
			// exception is kept so the waiting thread can rethrow the handler's own error.
			invoker.Post((obj) =>
			{
				try { 
					onEventDelegate.DynamicInvoke(this, onEventArgs);
				}
				catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
				finally {
					// Set in finally so that a handler that throws still releases the waiting
					// caller; the exception itself is rethrown by the waiter.
					finished = true;
				}
			}, null);

			// Repeats alviVia.Jq.I on syncObj until the posted callback sets finished.
			while(!finished)
            {
            	alviVia.Jq.I(syncObj, 10);
            }
			// Rethrown on the calling thread, where the catch in the calling Fire* method wraps it
			// and reports it.
			if (handlerError != null) throw handlerError;

		}
	}

	#region Events
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	public object SyncRoot
	{
		// Both accessors forward straight to obj with no conversion.
		get { return obj.k(); }
		set { obj.T(value); }
	}
	#endregion /* Events */

	#endregion

	#region METHODS

#pragma warning disable 1591

	/// <summary>
	/// Each overload without a token forwards CancellationToken.None, so it cannot be cancelled.
	/// </summary>
	public Task CompileSchema(string xsdSchema, string binSchema) {
		return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
	}
	/// <summary>
	/// Every async method has this shape: key check, take this method's guard, hand the token to
	/// obj, await one obj call, then in finally give obj CancellationToken.None and release the
	/// guard only if it was taken.
	/// </summary>
	public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				// If the token is cancelled while waiting, an OperationCanceledException leaves
				// before entered is set, so the finally does not release a slot that was never
				// taken; it is not an EDIException, so it is not wrapped.
				await CompileSchemaGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.P(xsdSchema, binSchema);

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			// Any EDIException that is not a cancellation is rethrown as the public exception
			// type, built from the original.
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			// Runs on success, failure and cancellation alike, so obj always receives
			// CancellationToken.None after this call's token.
			obj.n(CancellationToken.None);
			if(entered && !disposed) CompileSchemaGuard.Release();
		}
	}
	
	public Task<string> Config(string configurationString) {
		return Config(configurationString, CancellationToken.None);
	}
	public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
		// These four keys are matched exactly and case-sensitively, and are answered here without
		// the key check, the guard or obj; "nodeid" in lower case does not match and goes on to
		// obj.U.
		if(configurationString == "NodeID")
			return alviVia.wB.a();
		else if(configurationString == "BuildInfo")
			return "22.0.8797";
		else if(configurationString == "MajorVersion")
			return "22";
		else if(configurationString == "LicenseInfo")
			return alviVia.M.W(34, typeof(Vdavalidator), rtk, "");
		else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			alviVia.M.N(rtk);
		}
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await ConfigGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			// The string obj returns becomes the task result.
			var result = await obj.U(configurationString);
			return result;

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) ConfigGuard.Release();
		}
	}
	
	public Task<string> DisplaySchemaInfo() {
		return DisplaySchemaInfo(CancellationToken.None);
	}
	public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			return await obj.L();

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) DisplaySchemaInfoGuard.Release();
		}
	}
	
	public Task<string> DisplayXMLInfo() {
		return DisplayXMLInfo(CancellationToken.None);
	}
	public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await DisplayXMLInfoGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			return await obj.BP();

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) DisplayXMLInfoGuard.Release();
		}
	}
	
	public Task Flush() {
		return Flush(CancellationToken.None);
	}
	public async Task Flush(CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await FlushGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.Bc();

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) FlushGuard.Release();
		}
	}
	
	public Task LoadSchema(string fileName) {
		return LoadSchema(fileName, CancellationToken.None);
	}
	public async Task LoadSchema(string fileName, CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await LoadSchemaGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.If(fileName);

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) LoadSchemaGuard.Release();
		}
	}
	
	public Task LoadSchemaStream(Stream schemaStream) {
		return LoadSchemaStream(schemaStream, CancellationToken.None);
	}
	public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.IJ((alviVia.JaJ)schemaStream);

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) LoadSchemaStreamGuard.Release();
		}
	}
	
	public Task Reset() {
		return Reset(CancellationToken.None);
	}
	public async Task Reset(CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await ResetGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.Bd();

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) ResetGuard.Release();
		}
	}
	
	public Task SetInputStream(Stream inputStream) {
		return SetInputStream(inputStream, CancellationToken.None);
	}
	public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await SetInputStreamGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.M((alviVia.JaJ)inputStream);

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) SetInputStreamGuard.Release();
		}
	}
	
	public Task Validate() {
		return Validate(CancellationToken.None);
	}
	public async Task Validate(CancellationToken cancellationToken) {
		RTKCheck();
		bool entered = false;
		try {
			if(!disposed) {
				await ValidateGuard.WaitAsync(cancellationToken);
				entered = true;
			}
			obj.n(cancellationToken);
			await obj.S();

		}
		catch(EDIException ex){
			CheckCancelException(ex);
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
		} finally {
			obj.n(CancellationToken.None);
			if(entered && !disposed) ValidateGuard.Release();
		}

	}

#pragma warning restore 1591	


	#endregion /* METHODS */
	#region PROPERTIES



	/// <summary>
	///   The version of the EDI specification.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	[Description("The version of the EDI specification.")]
	[DefaultValue("")]
	[ReadOnly(true)]
	[Category("VDAValidator")]
	public string EDIStandardVersion {
		get {
			try {
				// Property accessors take no guard and do no key check; they read or write obj
				// directly and only rewrap an EDIException.
				return obj.E();
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
	}
	/// <summary>
	///   The data to parse.
	/// </summary>
	[Browsable(true)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
	[Description("The data to parse.")]
	[DefaultValue("")]
	[Category("VDAValidator")]
	public string InputData {
		get {
			try {
				return obj.P();
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
		set {
			try  {
				obj.j(value);
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
	}

	/// <summary>
	///   The file to parse.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
	[Description("The file to parse.")]
	[DefaultValue("")]
	[Category("VDAValidator")]
	public string InputFile {
		get {
			try {
				return obj.t();
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
		set {
			try  {
				obj.D(value);
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
	}

	/// <summary>
	///   The format of the schema file.
	/// </summary>
	[Browsable(true)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
	[Description("The format of the schema file.")]
	[DefaultValue(VdavalidatorSchemaFormats.schemaAutomatic)]
	[Category("VDAValidator")]
	public VdavalidatorSchemaFormats SchemaFormat {
		get {
			try {
				// The value from obj is cast to the enum, and an enum cast does not check the
				// value against the defined members.
				return (VdavalidatorSchemaFormats)((alviVia.Jed)obj).j();
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
		set {
			try  {
				// Stored as the enum's integer value; the constructor sets 0 the same way.
				obj.Y((int)value);
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
	}

	/// <summary>
	///   Collection of validation errors for the current document.
	/// </summary>
	[Browsable(false)]
	[DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
	[Description("Collection of validation errors for the current document.")]
	[Category("VDAValidator")]
	public ValidationErrorDetailList ValidationErrors {
		get {
			try {
				// A new list object is built on each read, so two reads return distinct instances.
				return new ValidationErrorDetailList(obj.n(), true);
			
			}
			catch(EDIException ex){
				throw new nsoftware.async.IPWorksEDI.IPWorksEDIVdavalidatorException(ex);
			}
		}
	}


	
	#endregion /* PROPERTIES */
	
	
}
}
