/*
 * Wraps an engine object (alviVia.JwM) in a designer-friendly component that exposes TRADACOMS
 * translation settings as properties, engine notifications as .NET events and operations as
 * Task-returning async methods. The constructor builds the engine around a shared lock object,
 * sets starting values, then takes one of four license paths before any operation runs. Each async
 * operation calls RTKCheck, waits on its own one-slot semaphore, hands the caller's token to the
 * engine and wraps engine failures in IPWorksEDITradacomstranslatorException unless a
 * TaskCanceledException is in the exception chain. The Fire* methods build event args and run
 * handlers inline or through InvokeThrough, reporting handler failures and passing them to obj.N.
 * Dispose releases the license, the engine and, on its first run, every semaphore.
 */
using System;
using System.ComponentModel;
using System.Runtime;

using nsoftware.IPWorksEDI.Internal;

using System.Threading.Tasks;
using System.Threading;

using System.Runtime.CompilerServices;

namespace nsoftware.@async.IPWorksEDI {
	/// <summary>
	/// Component whose operations are async and whose settings are synchronous pass-throughs to
	/// obj. Several engine members share a name and differ only by the interface cast used to reach
	/// them, so casts such as (alviVia.JY)obj must be kept exactly as written.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(TradacomstranslatorExtraValues))]
	public class Tradacomstranslator : System.ComponentModel.Component,alviVia.JdY, alviVia.Jdv{
		/// <summary>
		/// Created in the constructor with this instance and syncObj. Every property, event Charset
		/// value and operation goes through it. It stays null only if the JwM constructor itself
		/// throws alviVia.Jqo, which the constructor swallows, and MyDispose checks for that case.
		/// </summary>
		private alviVia.JwM obj;
		/// <summary>
		/// Lock shared with the engine. InvokeEvent holds it while a posted handler runs and passes
		/// it to alviVia.Jq.I on each wait round.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime key. It comes from the constructor argument, the RuntimeLicense setter or the
		/// lazy lookup in the RuntimeLicense getter. It is used by RTKCheck and by the LicenseInfo
		/// and UseFIPSCompliantAPI cases in Config.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License object returned by LicenseManager.Validate in the last constructor branch.
		/// MyDispose disposes it and sets it to null, so a second Dispose does not touch it again.
		/// </summary>
		private System.ComponentModel.License lob;
		/// <summary>
		/// When non-null and not the caller's current SynchronizationContext, Fire* methods send
		/// handlers through InvokeEvent instead of calling them inline.
		/// </summary>
		private SynchronizationContext invoker;
		/// <summary>
		/// Static key passed to both LockContext and UnlockContext. Unlocking needs the same object
		/// that locked, so every instance shares this one.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Checked first by GetHttpContext. The result decides whether the constructor takes the
		/// context-swapping license branch.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Any exception is turned into null, so choosing a constructor branch never throws from
		/// here.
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
		/// Walks the InnerException chain and rethrows the first TaskCanceledException found.
		/// Cancellation therefore reaches the caller as cancellation, not as a wrapped component
		/// exception. Example: a Jqo whose inner exception wraps a TaskCanceledException rethrows
		/// that TaskCanceledException. If no link matches, the method returns and the caller wraps
		/// the Jqo.
		/// </summary>
		private void CheckCancelException(System.Exception e) {
			for (; e != null; e = e.InnerException)
				if (e is TaskCanceledException)
					throw e;
		}
	

	/// <summary>The default constructor.</summary>
		public Tradacomstranslator() : this(null, null){
		}
	
	/// <summary>The constructor via a runtime license key.</summary>
		public Tradacomstranslator(string rtk) : this(null, rtk){
		}
	
	/// <summary>A constructor used by the Visual Studio.NET IDE.</summary>
		public Tradacomstranslator(System.ComponentModel.IContainer container) : this(container, null){
		}
	
	/// <summary>
	/// Set once, in the first Dispose. After that the async methods neither wait on nor release
	/// their semaphores, because those semaphores have been disposed and WaitAsync or Release on
	/// them would throw ObjectDisposedException.
	/// </summary>
	private bool disposed = false;
	/// <summary>
	/// Once true, RTKCheck does nothing. The first constructor branch sets it directly, and a
	/// successful RTKCheck sets it after alviVia.M.k returns.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// One semaphore per operation, each with an initial and maximum count of 1. Calls to the same
	/// operation on one instance run one at a time. Different operations use different semaphores
	/// and do not block each other.
	/// </summary>
	private SemaphoreSlim AddRenamingRuleGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim ExportXMLSchemaGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim LoadRenamingRulesGuard = new SemaphoreSlim(1, 1);

	/// <summary>
	/// LoadSchema and LoadSchemaStream have separate guards, so a file load and a stream load can
	/// be in progress at the same time.
	/// </summary>
	private SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1, 1);

	private SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim SaveRenamingRulesGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);

	private SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1, 1);

	/// <summary>
	/// Serializes overlapping Translate calls on one instance. Calls that change inputs or outputs
	/// use their own guards, so this guard does not block them.
	/// </summary>
	private SemaphoreSlim TranslateGuard = new SemaphoreSlim(1, 1);

	/// <summary>A constructor used by the Visual Studio.NET IDE via a runtime license key.</summary>
		public Tradacomstranslator(System.ComponentModel.IContainer container, string rtk){
		// Registering with a designer container means disposing the container also disposes this
		// component.
		if (container != null) container.Add(this);
		
		// Engine setup errors of type alviVia.Jqo are swallowed, so the license step below still
		// runs. aW, Y and aT are the same calls the Overwrite, SchemaFormat and UseSchemaName
		// setters make, so Overwrite and UseSchemaName start false, and 0 is passed to the
		// SchemaFormat call.
		try{
			syncObj = new object();
			obj = new alviVia.JwM(this, syncObj);
			obj.E("IPWorksEDI");
			obj.C("8797");
			obj.aW(false);
			obj.Y(0);
			obj.aT(false);
		}catch(alviVia.Jqo){}
		// Branch order matters. If alviVia.JY.F() returns true, no check runs. Otherwise an
		// explicit key is checked at once through RTKCheck. Otherwise, when GetHttpContext is
		// non-null at runtime, validation runs under a swapped license context. Otherwise the
		// standard LicenseManager.Validate runs, which throws LicenseException when no license is
		// granted.
		if(alviVia.JY.F()){
				rtk_pass = true;
		}else if (rtk != null){
			this.rtk = rtk;
			RTKCheck();
		}else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
			// Locking on the LicenseManager type serializes context swaps across all instances in
			// the process, so two constructors cannot overwrite each other's saved oldContext.
			lock (typeof(System.ComponentModel.LicenseManager)) {
				System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
				try {
					// An alviVia.e instance is installed as the current context only for the
					// Validate call. Any failure from Validate is ignored, so this branch never
					// stops construction.
					System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
					System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.Validate(typeof(Tradacomstranslator), this);
				} catch (System.Exception) {
					// do nothing
				} finally {
					// Unlock comes before restoring the context because setting CurrentContext
					// while the context is locked throws InvalidOperationException.
					System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
					System.ComponentModel.LicenseManager.CurrentContext = oldContext;
				}
			}
		} else lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomstranslator), this);
}
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorksEDI.AboutTradacomstranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// Fixed text. The setter discards every value, so designer serialization can assign it
			// without effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}
		
	/// <summary>The runtime license.</summary>
		[Browsable(false)]
		[Category("TRADACOMSTranslator")]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense{
			// Returns the cached key when it is non-empty. Otherwise it asks alviVia.M.G and
			// caches the result. Lookup exceptions are ignored, and the getter returns "" rather
			// than null.
			get{
				if (rtk != null && rtk.Length > 0) return rtk;
				try{
					int cxhw = 0;
					rtk = alviVia.M.G(68, typeof(Tradacomstranslator), ref cxhw);
				}catch(Exception){}
				return rtk ?? "";
			}
			// Null and "" leave the key unchanged. Example: setting "-" first stores "-" because
			// its length is 1, then the second test resets rtk to null, so the next get performs
			// the lookup again.
			set{
				if (value != null && value.Length > 0) rtk = value;
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// rtk_pass is set only after alviVia.M.k returns. If that call throws, the flag stays
		/// false and the next operation tries the check again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.M.k(68, typeof(Tradacomstranslator), rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>Default disposal method.</summary>
		private void MyDispose() {
			// Safe to run more than once: lob is nulled after disposal, and obj is only
			// null-checked, so obj.Dispose may run again on repeated Dispose calls.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}

		/// <summary>
		/// MyDispose runs on every call, but the semaphores are disposed only on the first one.
		/// base.Dispose sits in finally, so Component cleanup, such as leaving the container and
		/// raising Disposed, happens even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed)
				{
					disposed = true;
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
			base.Dispose(disposing);
			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<TradacomstranslatorEndFunctionalGroupEventArgs> OnEndFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			// All Fire* methods follow this pattern. They return early when there are no
			// subscribers, so no args object is built. They copy the engine's Charset and the
			// arguments into the event args, then run the handler.
			if (OnEndFunctionalGroup == null)
				return;

			TradacomstranslatorEndFunctionalGroupEventArgs e = new TradacomstranslatorEndFunctionalGroupEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Count = count;
			e._FullSegment = fullSegment;

			try {
				// InvokeEvent is used only when a context is set and the caller is not already on
				// that same context instance. Otherwise the handler runs inline on the calling
				// thread.
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnEndFunctionalGroup, e);
				} else {
					OnEndFunctionalGroup?.Invoke(this, e);
				}
			}catch(Exception ex){
				// A handler exception becomes an alviVia.Jqo with code -1 and a message naming the
				// event. ReportEventError raises OnError with it, and the Jqo is then passed to
				// obj.N.
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event EventHandler<TradacomstranslatorEndInterchangeEventArgs> OnEndInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			// Same flow as FireEndFunctionalGroup, but the args carry no count.
			if (OnEndInterchange == null)
				return;

			TradacomstranslatorEndInterchangeEventArgs e = new TradacomstranslatorEndInterchangeEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnEndInterchange, e);
				} else {
					OnEndInterchange?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndInterchange event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event EventHandler<TradacomstranslatorEndLoopEventArgs> OnEndLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			// The args carry only Charset, so handlers learn which loop ended only by tracking the
			// names from earlier StartLoop events.
			if (OnEndLoop == null)
				return;

			TradacomstranslatorEndLoopEventArgs e = new TradacomstranslatorEndLoopEventArgs();
			e.Charset = ((alviVia.JY)obj).j();

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnEndLoop, e);
				} else {
					OnEndLoop?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndLoop event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event EventHandler<TradacomstranslatorEndTransactionEventArgs> OnEndTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			// Same flow as FireEndFunctionalGroup, with tag, control number, count and full
			// segment copied.
			if (OnEndTransaction == null)
				return;

			TradacomstranslatorEndTransactionEventArgs e = new TradacomstranslatorEndTransactionEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Count = count;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnEndTransaction, e);
				} else {
					OnEndTransaction?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransaction event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event EventHandler<TradacomstranslatorErrorEventArgs> OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			// A failing handler here skips ReportEventError, which would raise OnError again from
			// inside the OnError handler. It is only passed to obj.N.
			if (OnError == null)
				return;

			TradacomstranslatorErrorEventArgs e = new TradacomstranslatorErrorEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._ErrorCode = errorCode;
			e._Description = description;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
				} else {
					OnError?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event EventHandler<TradacomstranslatorResolveSchemaEventArgs> OnResolveSchema;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			// Raised with the transaction code and standard version. The args expose no field
			// through which a handler returns a schema, so any schema must be supplied by other
			// calls.
			if (OnResolveSchema == null)
				return;

			TradacomstranslatorResolveSchemaEventArgs e = new TradacomstranslatorResolveSchemaEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._TransactionCode = transactionCode;
			e._StandardVersion = standardVersion;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnResolveSchema, e);
				} else {
					OnResolveSchema?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a data segment in a transaction set is read.
		/// </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event EventHandler<TradacomstranslatorSegmentEventArgs> OnSegment;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			// Raised for data segments, with schema name and loop name alongside the raw segment
			// text.
			if (OnSegment == null)
				return;

			TradacomstranslatorSegmentEventArgs e = new TradacomstranslatorSegmentEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._Name = name;
			e._LoopName = loopName;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnSegment, e);
				} else {
					OnSegment?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Segment event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event EventHandler<TradacomstranslatorStartFunctionalGroupEventArgs> OnStartFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			// Same flow as FireStartInterchange, for the start of a functional group.
			if (OnStartFunctionalGroup == null)
				return;

			TradacomstranslatorStartFunctionalGroupEventArgs e = new TradacomstranslatorStartFunctionalGroupEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnStartFunctionalGroup, e);
				} else {
					OnStartFunctionalGroup?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event EventHandler<TradacomstranslatorStartInterchangeEventArgs> OnStartInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange == null)
				return;

			TradacomstranslatorStartInterchangeEventArgs e = new TradacomstranslatorStartInterchangeEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnStartInterchange, e);
				} else {
					OnStartInterchange?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartInterchange event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event EventHandler<TradacomstranslatorStartLoopEventArgs> OnStartLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			// The loop name given here is the only place a loop is identified, because FireEndLoop
			// passes no name.
			if (OnStartLoop == null)
				return;

			TradacomstranslatorStartLoopEventArgs e = new TradacomstranslatorStartLoopEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Name = name;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnStartLoop, e);
				} else {
					OnStartLoop?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartLoop event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event EventHandler<TradacomstranslatorStartTransactionEventArgs> OnStartTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			// Like the other control-segment events, but also carries the transaction code.
			if (OnStartTransaction == null)
				return;

			TradacomstranslatorStartTransactionEventArgs e = new TradacomstranslatorStartTransactionEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Code = code;
			e._FullSegment = fullSegment;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnStartTransaction, e);
				} else {
					OnStartTransaction?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransaction event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}

		/// <summary>
		///   Fires whenever a validation warning is encountered.
		/// </summary>
		[Description("Fires whenever a validation warning is encountered.")]
		public event EventHandler<TradacomstranslatorWarningEventArgs> OnWarning;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			// Copies all eight values, including segment number and element position, so a handler
			// can locate the warning without parsing FullSegment.
			if (OnWarning == null)
				return;

			TradacomstranslatorWarningEventArgs e = new TradacomstranslatorWarningEventArgs();
			e.Charset = ((alviVia.JY)obj).j();
			e._WarnCode = warnCode;
			e._Message = message;
			e._SegmentNumber = segmentNumber;
			e._SegmentTag = segmentTag;
			e._TechnicalErrorCode = technicalErrorCode;
			e._SegmentErrorCode = segmentErrorCode;
			e._ElementErrorCode = elementErrorCode;
			e._ElementPosition = elementPosition;

			try {
				if (this.invoker != null && !ReferenceEquals(this.invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnWarning, e);
				} else {
					OnWarning?.Invoke(this, e);
				}
			}catch(Exception ex){
				alviVia.Jqo gex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: "+ex.Message);
				ReportEventError(gex);
				obj.N(gex);			}
		}



		/// <summary>
		/// Raises OnError directly on the current thread, without going through invoker, and leaves
		/// Charset unset. The error code comes from ce.n() and the description from ce.Message.
		/// </summary>
		private void ReportEventError(alviVia.Jqo ce) {
			if(OnError != null) {
				var e = new TradacomstranslatorErrorEventArgs();
				e._ErrorCode = ce.n();
				e._Description = ce.Message;
				OnError(this, e);
			}
		}

		/// <summary>
		/// Gets or sets the object to be used to invoke events.
		/// </summary>
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public SynchronizationContext InvokeThrough {
			// Read by every Fire* method at the moment it fires. Changing it affects later events,
			// not a handler that is already running.
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Turns the asynchronous Post into a blocking call. The handler is posted to invoker, then
		/// the loop repeats alviVia.Jq.I(syncObj, 10) until the posted code sets finished. syncObj
		/// is held throughout.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post((obj) => {
					try {
						// DynamicInvoke wraps anything the handler throws in
						// TargetInvocationException. The inner exception is kept so the original
						// error can be rethrown.
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				}, null);

				while (!finished) {
					alviVia.Jq.I(syncObj, 10);
				}
				// Rethrowing on the calling thread lets the Fire* catch block handle a posted
				// handler failure the same way as an inline one.
				if (handlerError != null) throw handlerError;
			}
		}
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			// Get and set reach different engine members, and nothing is stored in this class.
			get { return ((alviVia.JY)obj).k();  }
			set { obj.T(value); }
		}
	#region Properties
		///<summary>The data to translate.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("TRADACOMSTranslator")]
		[Description("The data to translate.")]
		public string InputData{
			// Every property forwards to the engine and converts alviVia.Jqo into the
			// component-specific exception type. Other exception types pass through unchanged.
			get{
				// Property bodies hold no local state. Each get and set goes straight to obj, so
				// values reflect the engine at the moment of access.
				try{
				return obj.B();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.M(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The file to translate.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("TRADACOMSTranslator")]
		[Description("The file to translate.")]
		public string InputFile{
			get{
				try{
				return obj.V();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.a(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The format of the input data.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TradacomstranslatorInputFormats.tifTRADACOMS)]
		[Category("TRADACOMSTranslator")]
		[Description("The format of the input data.")]
		public TradacomstranslatorInputFormats InputFormat{
			get{
				try{
				// The engine's int is cast straight to the enum, so a value with no named member
				// comes back as a bare number, not an error.
				return (TradacomstranslatorInputFormats)obj.a();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.B((int)value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The translated data.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("TRADACOMSTranslator")]
		[Description("The translated data.")]
		public string OutputData{
			get{
				try{
				// The getter returns whatever the engine currently holds. It is read after
				// Translate when output is not sent to a file or stream.
				return obj.F();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.S(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The file to which the translated data will be written.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("TRADACOMSTranslator")]
		[Description("The file to which the translated data will be written.")]
		public string OutputFile{
			get{
				try{
				return obj.H();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.k(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The format of the output data.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TradacomstranslatorOutputFormats.tofXML)]
		[Category("TRADACOMSTranslator")]
		[Description("The format of the output data.")]
		public TradacomstranslatorOutputFormats OutputFormat{
			get{
				try{
				// obj.k() without a cast is OutputFormat, while ((alviVia.JY)obj).k() in SyncRoot
				// and obj.k(string) in OutputFile are different members. Keep the exact call form
				// when editing.
				return (TradacomstranslatorOutputFormats)obj.k();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.aM((int)value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>Whether to overwrite the file.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("TRADACOMSTranslator")]
		[Description("Whether to overwrite the file.")]
		public bool Overwrite{
			get{
				try{
				return obj.z();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				// Same call the constructor makes with false, so a new instance starts with
				// Overwrite false.
				obj.aW(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The rule defining how EDI elements are renamed when translating to XML or JSON.</summary>
		
		[Category("TRADACOMSTranslator")]
		[Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[DefaultValue("")]
		public string RenamingRule{
			get{
				try{
				return obj.u();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.aN(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The number of renaming rules.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(0)]
		[Category("TRADACOMSTranslator")]
		[Description("The number of renaming rules.")]
		[ReadOnly(true)]
		public int RenamingRuleCount{
			get{
				try{
				// Read-only here. The count changes only through the engine, for example via
				// AddRenamingRule or LoadRenamingRules.
				return obj.w();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>The index of the current renaming rule.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(-1)]
		[Category("TRADACOMSTranslator")]
		[Description("The index of the current renaming rule.")]
		public int RenamingRuleIndex{
			get{
				try{
				// obj.j() without a cast is this index, while SchemaFormat and the event Charset
				// values reach other j members through alviVia.Jed and alviVia.JY casts.
				return obj.j();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.aa(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}

		///<summary>The format of the schema file.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(TradacomstranslatorSchemaFormats.schemaAutomatic)]
		[Category("TRADACOMSTranslator")]
		[Description("The format of the schema file.")]
		public TradacomstranslatorSchemaFormats SchemaFormat{
			get{
				try{
				// The alviVia.Jed cast selects a different j member from the uncast obj.j() used
				// by RenamingRuleIndex. Removing the cast would return the rule index instead.
				return (TradacomstranslatorSchemaFormats)((alviVia.Jed)obj).j();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.Y((int)value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}

		///<summary>What to append after each segment delimiter.</summary>
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(TradacomstranslatorSuffixes.suffixCRLF)]
		[Category("TRADACOMSTranslator")]
		[Description("What to append after each segment delimiter.")]
		public TradacomstranslatorSuffixes Suffix{
			get{
				try{
				return (TradacomstranslatorSuffixes)obj.ii();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				obj.ax((int)value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
		
		///<summary>Whether the output XML uses element names based on name defined in the schema.</summary>
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[DefaultValue(false)]
		[Category("TRADACOMSTranslator")]
		[Description("Whether the output XML uses element names based on name defined in the schema.")]
		public bool UseSchemaName{
			get{
				try{
				return obj.it();
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
			set{
				try{
				// Same call the constructor makes with false, so a new instance starts with
				// UseSchemaName false.
				obj.aT(value);
				}catch(alviVia.Jqo ex){ throw new IPWorksEDITradacomstranslatorException(ex); }
			}
		}
	#endregion

		#region Methods
	
		/// <summary>
		///   Adds a new renaming rule.
		/// </summary>
		
		public Task AddRenamingRule(string rule){
		// Overloads without a token pass CancellationToken.None, so they cannot be cancelled while
		// waiting for the guard.
		return AddRenamingRule(rule, CancellationToken.None);
		}
		
		/// <summary>
		/// Shared pattern for every async operation. RTKCheck runs first. If the token is cancelled
		/// during WaitAsync, OperationCanceledException is thrown before try, so the unacquired
		/// guard is not released. In finally, obj.n receives CancellationToken.None to pair the
		/// earlier call. Only alviVia.Jqo is translated, and other exception types pass through
		/// unchanged.
		/// </summary>
		public async Task AddRenamingRule(string rule, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await AddRenamingRuleGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ak(rule);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					AddRenamingRuleGuard.Release();
			}
		}
	
	
		public Task<string> Config(string configurationString){
		return Config(configurationString, CancellationToken.None);
		}
		
		public async Task<string> Config(string configurationString, CancellationToken cancellationToken){
			// Four exact, case-sensitive keys are answered locally without RTKCheck or the guard.
			// Example: Config("MajorVersion") returns "22" at once, while "majorversion" goes on
			// to the engine.
			if (configurationString == "NodeID") return alviVia.wB.a();
			if (configurationString == "BuildInfo") return "22.0.8797";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return alviVia.M.W(68, typeof(Tradacomstranslator), rtk, "");
			// Example: "  usefipscompliantapi=true" triggers alviVia.M.N(rtk), because leading
			// whitespace is trimmed, the prefix test ignores case and '=' appears after position
			// 0. A bare "UseFIPSCompliantAPI" does not. In both cases the string still goes to the
			// engine below.
			if (configurationString != null && configurationString.TrimStart(Array.Empty<char>()).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) alviVia.M.N(rtk);
			RTKCheck(); 
			if (!disposed)
				await ConfigGuard.WaitAsync(cancellationToken);
			try{
				((alviVia.JY)obj).n(cancellationToken);
				return await obj.U(configurationString);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				((alviVia.JY)obj).n(CancellationToken.None);
				if (!disposed)
					ConfigGuard.Release();
			}
		}
	
	
		/// <summary>
		///   Returns a human-readable description of the loaded schema.
		/// </summary>
		
		public Task<string> DisplaySchemaInfo(){
		return DisplaySchemaInfo(CancellationToken.None);
		}
		
		/// <summary>
		/// Returns the engine's string unchanged. It is serialized only against other
		/// DisplaySchemaInfo calls, not against schema loads.
		/// </summary>
		public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				return await obj.L();
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					DisplaySchemaInfoGuard.Release();
			}
		}
	
	
		public Task ExportXMLSchema(string schemaFile){
		return ExportXMLSchema(schemaFile, CancellationToken.None);
		}
		
		/// <summary>
		/// The path goes straight to obj.ap. Errors about it surface as
		/// IPWorksEDITradacomstranslatorException only when the engine raises alviVia.Jqo.
		/// </summary>
		public async Task ExportXMLSchema(string schemaFile, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await ExportXMLSchemaGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ap(schemaFile);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					ExportXMLSchemaGuard.Release();
			}
		}
	
	
		public Task<string> GenerateAck(){
		return GenerateAck(CancellationToken.None);
		}
		
		/// <summary>
		/// Returns the string produced by obj.iF under its own guard. The result is not stored in
		/// this class.
		/// </summary>
		public async Task<string> GenerateAck(CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await GenerateAckGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				return await obj.iF();
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					GenerateAckGuard.Release();
			}
		}
	
	
		/// <summary>
		///   Loads the renaming rules.
		/// </summary>
		
		public Task LoadRenamingRules(string ruleFile){
		return LoadRenamingRules(ruleFile, CancellationToken.None);
		}
		
		/// <summary>
		/// Serialized only against other LoadRenamingRules calls, so AddRenamingRule or
		/// SaveRenamingRules on the same instance can run at the same time.
		/// </summary>
		public async Task LoadRenamingRules(string ruleFile, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await LoadRenamingRulesGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ar(ruleFile);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					LoadRenamingRulesGuard.Release();
			}
		}
	
	
		public Task LoadSchema(string fileName){
		return LoadSchema(fileName, CancellationToken.None);
		}
		
		/// <summary>
		/// The file name goes to obj.If unchanged. Relative paths resolve however the engine
		/// resolves them.
		/// </summary>
		public async Task LoadSchema(string fileName, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await LoadSchemaGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.If(fileName);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					LoadSchemaGuard.Release();
			}
		}
	
	
		public Task LoadSchemaStream(System.IO.Stream schemaStream){
		return LoadSchemaStream(schemaStream, CancellationToken.None);
		}
		
		/// <summary>
		/// The Stream is cast to alviVia.JaJ before the call. Any exception from that cast other
		/// than alviVia.Jqo passes through unwrapped.
		/// </summary>
		public async Task LoadSchemaStream(System.IO.Stream schemaStream, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.IJ((alviVia.JaJ)schemaStream);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					LoadSchemaStreamGuard.Release();
			}
		}
	
	
		public Task Reset(){
		return Reset(CancellationToken.None);
		}
		
		/// <summary>
		/// Guarded only against other Reset calls, so a Reset can overlap a running Translate on
		/// the same instance.
		/// </summary>
		public async Task Reset(CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await ResetGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ym();
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					ResetGuard.Release();
			}
		}
	
	
		/// <summary>
		///   Saves the renaming rules to a file.
		/// </summary>
		
		public Task SaveRenamingRules(string ruleFile){
		return SaveRenamingRules(ruleFile, CancellationToken.None);
		}
		
		/// <summary>
		/// Mirror of LoadRenamingRules with a separate guard, so saving and loading can overlap on
		/// one instance.
		/// </summary>
		public async Task SaveRenamingRules(string ruleFile, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await SaveRenamingRulesGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.aJ(ruleFile);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					SaveRenamingRulesGuard.Release();
			}
		}
	
	
		/// <summary>
		///   Sets the input stream.
		/// </summary>
		
		public Task SetInputStream(System.IO.Stream inputStream){
		return SetInputStream(inputStream, CancellationToken.None);
		}
		
		/// <summary>
		/// Same JaJ cast as LoadSchemaStream. This call is serialized only against other
		/// SetInputStream calls, not against Translate.
		/// </summary>
		public async Task SetInputStream(System.IO.Stream inputStream, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await SetInputStreamGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ag((alviVia.JaJ)inputStream);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					SetInputStreamGuard.Release();
			}
		}
	
	
		/// <summary>
		///   Sets the output stream.
		/// </summary>
		
		public Task SetOutputStream(System.IO.Stream outputStream){
		return SetOutputStream(outputStream, CancellationToken.None);
		}
		
		/// <summary>
		/// Same JaJ cast as SetInputStream, with its own guard, so input and output streams can be
		/// set at the same time.
		/// </summary>
		public async Task SetOutputStream(System.IO.Stream outputStream, CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await SetOutputStreamGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ad((alviVia.JaJ)outputStream);
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					SetOutputStreamGuard.Release();
			}
		}
	
	
		public Task Translate(){
		return Translate(CancellationToken.None);
		}
		
		/// <summary>
		/// Events raised during obj.ic go through the Fire* methods. If InvokeThrough is set, each
		/// one blocks until its posted handler finishes, so a context that waits on this Task can
		/// never run those handlers.
		/// </summary>
		public async Task Translate(CancellationToken cancellationToken){
			RTKCheck(); 
			if (!disposed)
				await TranslateGuard.WaitAsync(cancellationToken);
			try{
				obj.n(cancellationToken);
				await obj.ic();
			} catch (alviVia.Jqo ex) {
				CheckCancelException(ex);
				throw new IPWorksEDITradacomstranslatorException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed)
					TranslateGuard.Release();
			}
		}
		#endregion
	}
}
