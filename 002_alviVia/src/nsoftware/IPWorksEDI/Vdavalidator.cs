using System;
using System.IO;
using System.Threading;
using System.ComponentModel;
using alviVia;

namespace nsoftware.IPWorksEDI {
	///<summary>
	///
	///    The Vdavalidator class implements an EDI document parser and validator for VDA documents.
	///
	///    <p>The parser parses and validates an EDI document according to the loaded schemas and the SchemaFormat property. Validation errors are reported in the <tt>OnValidationError</tt> event and in the ValidationErrors collection.</p>
	///
	/// <p><b>Event-Driven Processing</b></p>
	/// 
	/// <p><tt>OnStartTransaction</tt> and <tt>OnEndTransaction</tt> are fired, respectively, when a transaction set begins and ends, and while a transaction is loaded, individual segments are reported in the <tt>OnSegment</tt> event.</p>
	///
	/// </summary>
	/// 
	[DefaultEvent("OnValidationError")]
	[LicenseProvider(typeof(VdavalidatorExtraValues))]
	public class Vdavalidator : System.ComponentModel.Component, Biz, Bie {

		private Bxh obj;
		private object syncObj;
		private string rtk;
		private License lob;
		private static readonly object licenseManagerLock = new object();

		#pragma warning disable
		#region HttpContext Detection
		private static object httpCtx = null;
		private static object GetHttpContext() {
			try { return httpCtx ?? GetHttpContextBase(); }
			catch { /* failed to get context */ }
			return null;
		}
		private static object GetHttpContextBase() { return null; }
		#endregion
		#pragma warning restore

		// Construction/destruction

		/// <summary>
		///  Creates an instance of VDAValidator.
		/// </summary>
		public Vdavalidator():this(null, null) {
		}

		/// <summary>
		///  Creates an instance of VDAValidator.
		/// </summary>
		public Vdavalidator( string rtk ):this(null, rtk) {
		}
	
		/// <summary>
		///  Creates an instance of VDAValidator.
		/// </summary>
		public Vdavalidator(System.ComponentModel.IContainer container):this(container, null) {
		}

		private bool rtk_pass = false;

		/// <summary>
		///  Creates an instance of VDAValidator.
		/// </summary>
		public Vdavalidator(System.ComponentModel.IContainer container, string rtk) {
			
		  if (container != null)
			container.Add(this);

			
			// Failures of the initial parser setup are swallowed so construction still completes;
			// later calls report their own errors.
			try {
				syncObj = new object();
				obj = new Bxh(this, syncObj);
				obj.u("IPWorksEDI");
    obj.E("8797");
				obj.H("");
				obj.S(0);
			}
			catch (IPWorksEDIException) { }

			// An explicit key takes priority over the LicenseManager paths below. The key is
			// checked immediately, so a bad key fails construction here rather than at first use.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null
					 && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
					// CurrentContext is process-wide state, so it is swapped under a lock. The old
					// context is restored in finally, so other components see the original context
					// even if validation throws.
					lock (typeof(LicenseManager))
					{
						LicenseContext savedLicenseContext = System.ComponentModel.LicenseManager.CurrentContext;
						try
						{
							System.ComponentModel.LicenseManager.CurrentContext = new Jat();
							System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.Validate(typeof(Vdavalidator), this);
						}
						catch (Exception){ }
						finally
						{
							System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
							System.ComponentModel.LicenseManager.CurrentContext = savedLicenseContext;
						}
					}
				}
				else { this.lob = System.ComponentModel.LicenseManager.Validate(typeof(Vdavalidator), this); }
	
		}

		///<summary>The provider license info.</summary>
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutVdavalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[DefaultValue("IPWorks EDI 2022 - www.edi-components.example")]
		public string About {
			// The value is fixed, and the setter ignores input so that designer serialization of
			// this property has no effect.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set {}
		}

		/// <summary>Runtime license key.</summary>
		[Category("VDAValidator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable (false)]
		public string RuntimeLicense {
			// A non-empty stored key is returned unchanged. Otherwise a key is fetched once,
			// cached in rtk, and an empty string is returned if the lookup fails or yields null.
			get { 
				if(rtk != null && rtk.Length > 0) return rtk;
				else
				{
					try
					{
						int rtkValidationResult = 0;
						rtk = Jai.o(34, typeof(Vdavalidator), ref rtkValidationResult);
					}
					catch (Exception){ }
					return rtk == null ? "" : rtk;
				}
			}
			// Null and empty values are ignored, so they never clear a key that is already set.
			// Only "-" clears it, which lets the getter look a key up again.
			set { 
				if(value != null && value.Length > 0)
				{
					rtk = value;
				}
				if(value == "-") rtk = null;
			}
		}
		
		/// <summary>
		/// Does the key check at most once per instance. rtk_pass is set only after Jai.u returns,
		/// so if that call throws, the flag stays false and the check runs again on the next method
		/// call.
		/// </summary>
		private void RTKCheck() {
	   		if (rtk_pass) {
				return;
			}
			else {
				Jai.u(34, typeof(Vdavalidator), rtk);
				rtk_pass = true;
			}
		}
	

		/// <summary>
		///  Cleans up the VDAValidator.
		/// </summary>
		/// 
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs in finally so that component-container cleanup happens even if
		/// releasing the parser throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}


		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		/// <remarks>
		/// End Functional Group events are fired whenever a control segment is read that marks the end of an interchange.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;  // OnEndFunctionalGroupHandler is a delegate. OnEndFunctionalGroup is an Event.

		/// <summary>
		/// This method raises the OnEndFunctionalGroup event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnEndFunctionalGroup.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag,string controlNumber,int count,string fullSegment) {

			// Arguments are built only when someone is subscribed, so events with no handler cost
			// nothing beyond this check.
			if (OnEndFunctionalGroup != null) {
				VdavalidatorEndFunctionalGroupEventArgs e = new VdavalidatorEndFunctionalGroupEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;

				try {
					// The handler is marshalled only when a context is set and the firing thread
					// is not already on it. Posting from that context to itself and then blocking
					// would wait on the very thread that has to run the handler.
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnEndFunctionalGroup, e);
					}
					else OnEndFunctionalGroup(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		/// <remarks>
		/// End Interchange events are fired whenever a control segment is read that marks the end of an interchange.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;  // OnEndInterchangeHandler is a delegate. OnEndInterchange is an Event.

		/// <summary>
		/// This method raises the OnEndInterchange event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnEndInterchange.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag,string controlNumber,string fullSegment) {

			if (OnEndInterchange != null) {
				VdavalidatorEndInterchangeEventArgs e = new VdavalidatorEndInterchangeEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnEndInterchange, e);
					}
					else OnEndInterchange(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;  // OnEndLoopHandler is a delegate. OnEndLoop is an Event.

		/// <summary>
		/// This method raises the OnEndLoop event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnEndLoop.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {

			if (OnEndLoop != null) {
				VdavalidatorEndLoopEventArgs e = new VdavalidatorEndLoopEventArgs();

				e.Charset = ((ewY)obj).H();

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnEndLoop, e);
					}
					else OnEndLoop(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;  // OnEndTransactionHandler is a delegate. OnEndTransaction is an Event.

		/// <summary>
		/// This method raises the OnEndTransaction event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnEndTransaction.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag,string controlNumber,int count,string fullSegment) {

			if (OnEndTransaction != null) {
				VdavalidatorEndTransactionEventArgs e = new VdavalidatorEndTransactionEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnEndTransaction, e);
					}
					else OnEndTransaction(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		/// <remarks>
		///  The event is fired in case of exceptions in any of the events fired by this class. It is not fired for errors while processing the EDI document.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;  // OnErrorHandler is a delegate. OnError is an Event.

		/// <summary>
		/// This method raises the OnError event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode,string description) {

			if (OnError != null) {
				VdavalidatorErrorEventArgs e = new VdavalidatorErrorEventArgs();



				e.Charset = ((ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnError, e);
					}
					else OnError(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		/// <remarks>
		/// If a new transaction set is encountered and the appropriate schema cannot be found the ResolveSchema event is fired.
		/// 
		/// The event responder may create the schema based on the values of the TransactionCode and the StandardVersion and call LoadSchema() to load the schema and allow validation to proceed.
		/// </remarks>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;  // OnResolveSchemaHandler is a delegate. OnResolveSchema is an Event.

		/// <summary>
		/// This method raises the OnResolveSchema event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnResolveSchema.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode,string standardVersion) {

			if (OnResolveSchema != null) {
				VdavalidatorResolveSchemaEventArgs e = new VdavalidatorResolveSchemaEventArgs();



				e.Charset = ((ewY)obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnResolveSchema, e);
					}
					else OnResolveSchema(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a data segment in a transaction set is read.
		/// </summary>
		/// <remarks>
		/// Segment events are fired when data segments in a transaction set are read.
		/// </remarks>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;  // OnSegmentHandler is a delegate. OnSegment is an Event.

		/// <summary>
		/// This method raises the OnSegment event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnSegment.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag,string name,string loopName,string fullSegment) {

			if (OnSegment != null) {
				VdavalidatorSegmentEventArgs e = new VdavalidatorSegmentEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnSegment, e);
					}
					else OnSegment(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		/// <remarks>
		/// Start Function Group events are fired whenever a control segment is read that marks the start of a functional group.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;  // OnStartFunctionalGroupHandler is a delegate. OnStartFunctionalGroup is an Event.

		/// <summary>
		/// This method raises the OnStartFunctionalGroup event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnStartFunctionalGroup.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag,string controlNumber,string fullSegment) {

			if (OnStartFunctionalGroup != null) {
				VdavalidatorStartFunctionalGroupEventArgs e = new VdavalidatorStartFunctionalGroupEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnStartFunctionalGroup, e);
					}
					else OnStartFunctionalGroup(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		/// <remarks>
		/// Start Interchange events are fired whenever a control segment is read that marks the start of an interchange.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;  // OnStartInterchangeHandler is a delegate. OnStartInterchange is an Event.

		/// <summary>
		/// This method raises the OnStartInterchange event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnStartInterchange.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag,string controlNumber,string fullSegment) {

			if (OnStartInterchange != null) {
				VdavalidatorStartInterchangeEventArgs e = new VdavalidatorStartInterchangeEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnStartInterchange, e);
					}
					else OnStartInterchange(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;  // OnStartLoopHandler is a delegate. OnStartLoop is an Event.

		/// <summary>
		/// This method raises the OnStartLoop event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnStartLoop.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {

			if (OnStartLoop != null) {
				VdavalidatorStartLoopEventArgs e = new VdavalidatorStartLoopEventArgs();

				e.Charset = ((ewY)obj).H();
				e._Name = name;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnStartLoop, e);
					}
					else OnStartLoop(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		/// <remarks>
		/// Start Transaction events are fired whenever a control segment is read that marks the start of a transaction.
		/// </remarks>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;  // OnStartTransactionHandler is a delegate. OnStartTransaction is an Event.

		/// <summary>
		/// This method raises the OnStartTransaction event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnStartTransaction.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag,string controlNumber,string code,string fullSegment) {

			if (OnStartTransaction != null) {
				VdavalidatorStartTransactionEventArgs e = new VdavalidatorStartTransactionEventArgs();



				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;

				try {
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnStartTransaction, e);
					}
					else OnStartTransaction(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Fires whenever a validation error is encountered.
		/// </summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event OnValidationErrorHandler OnValidationError;  // OnValidationErrorHandler is a delegate. OnValidationError is an Event.

		/// <summary>
		/// This method raises the OnValidationError event. Not intended to be called in your code. Instead, choose the "Events" tab in the Properties window, and
		/// double-click on OnValidationError.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode,string message,int segmentNumber,string segmentTag,string technicalErrorCode,string segmentErrorCode,string elementErrorCode,int elementPosition,int line,int column) {

			if (OnValidationError != null) {
				VdavalidatorValidationErrorEventArgs e = new VdavalidatorValidationErrorEventArgs();



				e.Charset = ((ewY)obj).H();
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
					if (invoker != null && invoker != SynchronizationContext.Current){
						 InvokeEvent(OnValidationError, e);
					}
					else OnValidationError(this, e);

				}
				catch (Exception ex) {
					IPWorksEDIException ce = new IPWorksEDIException(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
					ReportEventError(ce);
					obj.TT(ce);
					return;
				}

			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread, even when InvokeThrough is set. The args
		/// carry no Charset here, unlike those built in the Fire methods. Any exception thrown by
		/// the OnError handler propagates out of the catch block that called this.
		/// </summary>
		private void ReportEventError(IPWorksEDIException ce)
		{
			if(OnError != null) {
				VdavalidatorErrorEventArgs e = new VdavalidatorErrorEventArgs();
				e._ErrorCode = ce.ErrorCode;
				e._Description = ce.Message;
				OnError(this, e);
			}
		}

		/// <summary>
		/// If set to a valid SynchronizationContext, all event calls are synchronized through it.
		/// </summary>
		/// <remarks>
		/// InvokeThrough provides a thread-safe way of manipulating objects through events. If set, all event calls for the current component are posted to the given SynchronizationContext and the firing thread waits until the handler has run. When InvokeThrough is not set (or set to null), events are fired directly from internal component threads.
		/// 
		/// </remarks> // Description used in Designer Editor window
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		private SynchronizationContext invoker;

		/// <summary>
		/// Runs a handler on the InvokeThrough context and blocks the firing thread until it has
		/// finished. Holding syncObj for the whole wait serializes overlapping calls, so only one
		/// posted handler is outstanding at a time.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Post is asynchronous, so the wait loop below is what makes this call behave
				// synchronously for the parser. If the target context never runs the posted
				// callback, this loop never exits.
				invoker.Post(
					(obj) => {
						// DynamicInvoke runs on the context's thread. An exception thrown by the
						// handler is rethrown after the wait, so the Fire methods turn it into an
						// OnError report.
						try {
							onEventDelegate.DynamicInvoke(new object[2] { this, onEventArgs });
						}
						catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
						finally {
							finished = true;
						}
					}
					, null);

				// Polls in 10 ms slices rather than waiting once, so completion is noticed even if
				// no signal arrives from the posted callback.
				while (!finished) {
					ewz.F(syncObj, 10); //give this invoker 10 ms to execute, so onEventDelegate will be called
				}
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		///  This returns an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable (false)]
		public object SyncRoot {
			get{
				// Reading and writing SyncRoot go through the parser object, so the lock object
				// used by callers may differ from the private syncObj used by InvokeEvent.
				return ((ewY)obj).M();
			}
			set {
				obj.Tl(value);
			}
		}


		// Properties


		/// <summary>
		///  The version of the EDI specification.
		/// </summary>
		/// <remarks>
		///   This property is filled in upon start of a transaction, and indicates the last EDI standard version encountered in the current document.
		/// </remarks>
		[Category("VDAValidator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly (true)]
		[Browsable (false)]
		[Description("The version of the EDI specification.")]
		[DefaultValue("")]
		public string EDIStandardVersion {
			get {
			try{
				return ((BdL)obj).L();
}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}

		/// <summary>
		///  The data to parse.
		/// </summary>
		/// <remarks>
		///  If data has been loaded using the Validate method, this property holds the loaded data.
		/// </remarks>
		[Category("VDAValidator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable (true)]
		[Description("The data to parse.")]
		[DefaultValue("")]
		public string InputData {
			get {
			try{
				return obj.M();
}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
			set {
			try{
				obj.H(value);
			}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}

		/// <summary>
		///  The file to parse.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Category("VDAValidator")]
		[Description("The file to parse.")]
		public string InputFile {
			get {
			try{
				return ((Bgw)obj).V();
}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
			set {
			try{
				obj.o(value);
			}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}

		/// <summary>
		///  The format of the schema file.
		/// </summary>
		/// <remarks>
		///   The SchemaFormat property specifies which schema format to use when validating the input EDI document.
		///   
		///   When SchemaFormat is set to schemaAutomatic (the default), the file extension of an external schema (xsd or bin) can be used to determine what format the schema is.
		/// </remarks>
		[DefaultValue(VdavalidatorSchemaFormats.schemaAutomatic)]
		[Browsable (true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("VDAValidator")]
		[Description("The format of the schema file.")]
		public VdavalidatorSchemaFormats SchemaFormat {
			get {
			try{
				return (VdavalidatorSchemaFormats) obj.H();
}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
			set {
			try{
				// The enum is passed as its integer value, so the enum values must stay in step
				// with the codes the parser object accepts.
				obj.S((int)value);
			}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}

		/// <summary>
		///  Collection of validation errors for the current document.
		/// </summary>
		/// <remarks>
		///   The ValidationErrors collection contains the details of validation errors for the current document. It is the equivalent to the OnValidationError event.
		/// </remarks>
		[Category("VDAValidator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable (false)]
		[Description("Collection of validation errors for the current document.")]
		public ValidationErrorDetailList ValidationErrors {
			get {
			try{
				// A new list wrapper is created on every read, so callers should keep the returned
				// object instead of reading the property repeatedly in a loop.
				return new ValidationErrorDetailList(obj.L(), true);}
			catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}


		// Methods
		/// <summary>
		/// Compiles and saves a binary representation (binschema) of the specified xml schema.
		/// </summary>
		/// <remarks>
		///   This method takes the specified XSD schema file (xsdSchema) and outputs a binary representation in the specified location as binSchema.
		/// </remarks>
		public void CompileSchema(string xsdSchema, string binSchema) {
			// Every public operation below performs the key check before it touches the parser.
			// New methods should follow the same order.
			RTKCheck();
		try{
			obj.n(xsdSchema, binSchema);}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}

		/// <summary>
		///  This method sets or retrieves configuration settings.
		/// </summary>
		public string Config(string configurationString) {
			// These four keys are answered without the key check or the parser object, so they
			// work even when licensing has not been satisfied.
			if (configurationString == "NodeID")
				return BhC.F();
			else if (configurationString == "BuildInfo")
				return "22.0.8797";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return Jai.E(34, typeof(Vdavalidator), rtk, "");
			else {if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
			{
				Jai.E(rtk);
			}
			// Every other configuration string goes through the key check before reaching the
			// parser.
			RTKCheck();
	  
				try{
					return obj.TO(configurationString);
				}
				catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
			}
		}
	  
		/// <summary>
		///  Retrieves schema information for the current VDA Version.
		/// </summary>
		public string DisplaySchemaInfo() {
			RTKCheck();
		try{
			return obj.JM();
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
	  
		/// <summary>
		///  Retrieves XML information for the current document.
		/// </summary>
		public string DisplayXMLInfo() {
			RTKCheck();
		try{
			return obj.uI();
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
	  
		/// <summary>
		///  Flushes the parser.
		/// </summary>
		public void Flush() {
			RTKCheck();
		try{
			obj.uD();
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
	  
		/// <summary>
		///  Loads the schema into memory for use in parsing the document.
		/// </summary>
		/// <remarks>
		///   This method loads the schema into memory for use in parsing the EDI document.
		///  
		/// </remarks>
		public void LoadSchema(string fileName) {
			RTKCheck();
		try{
			obj.xe(fileName);
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
		
		
		
		
		/// <summary>
		///  Loads the schema into memory for use in parsing the document.
		/// </summary>
		/// <remarks>
		///   This method loads the schema into memory for use in parsing the EDI document.
		///  
		/// </remarks>
		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
		try{
			// The stream is cast to BSi, so a stream that is not a BSi throws
			// InvalidCastException. That exception is not converted to
			// IPWorksEDIVdavalidatorException.
			obj.xl((BSi)schemaStream);
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
		
	  
		/// <summary>
		///  Resets all state.
		/// </summary>
		/// <remarks>
		///   This method frees all internal memory.
		/// </remarks>
		public void Reset() {
			RTKCheck();
		try{
			obj.uo();
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
	  
		/// <summary>
		///  This method sets the stream to read the input document from. 
		/// </summary>
		/// <remarks>
		///  This method sets the stream to read the input data from. If specified, SetInputStream overrides other input mechanisms such as the InputData.
		///  
		///  If a custom stream is specified, it must remain open until validation is completed.
		/// </remarks>
		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
		try{
			// Uses the same cast as LoadSchemaStream. The stream is kept by the parser, so it must
			// stay open until Validate has finished.
			obj.B((BSi)inputStream);
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}
	  
		/// <summary>
		///  Validates the input document according to a predefined schema.
		/// </summary>
		/// <remarks>
		///   Validates the input document according to a predefined schema.
		/// </remarks>
		public void Validate() {
			RTKCheck();
		try{
			obj.V();
		}
		catch (IPWorksEDIException e) { throw new IPWorksEDIVdavalidatorException(e); }
		}

		#region Inner Classes 
 
		#region OnEndFunctionalGroupHandler 
 
		/// <summary> 
		/// This delegate is for the EndFunctionalGroup event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// End Functional Group events are fired whenever a control segment is read that marks the end of an interchange. 
		/// </remarks> 
		public delegate void OnEndFunctionalGroupHandler(object sender, VdavalidatorEndFunctionalGroupEventArgs e);
 
		#endregion 
 
		#region OnEndInterchangeHandler 
 
		/// <summary> 
		/// This delegate is for the EndInterchange event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// End Interchange events are fired whenever a control segment is read that marks the end of an interchange. 
		/// </remarks> 
		public delegate void OnEndInterchangeHandler(object sender, VdavalidatorEndInterchangeEventArgs e);
 
		#endregion 
 
		#region OnEndLoopHandler 
 
		/// <summary> 
		/// This delegate is for the EndLoop event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Fires when the end of a loop is detected in a transaction set. 
		/// </remarks> 
		public delegate void OnEndLoopHandler(object sender, VdavalidatorEndLoopEventArgs e);
 
		#endregion 
 
		#region OnEndTransactionHandler 
 
		/// <summary> 
		/// This delegate is for the EndTransaction event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// End Transaction events are fired whenever a control segment is read that marks the end of a transaction. 
		/// </remarks> 
		public delegate void OnEndTransactionHandler(object sender, VdavalidatorEndTransactionEventArgs e);
 
		#endregion 
 
		#region OnErrorHandler 
 
		/// <summary> 
		/// This delegate is for the Error event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// The event is fired in case of exceptions in any of the events fired by this class. It is not fired for errors while processing the EDI document. 
		/// </remarks> 
		public delegate void OnErrorHandler(object sender, VdavalidatorErrorEventArgs e);
 
		#endregion 
 
		#region OnResolveSchemaHandler 
 
		/// <summary> 
		/// This delegate is for the ResolveSchema event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// If a new transaction set is encountered and the appropriate schema cannot be found the ResolveSchema event is fired. 
		/// 
		/// The event responder may create the schema based on the values of the TransactionCode and the StandardVersion and call LoadSchema() to load the schema and allow validation to proceed. 
		/// </remarks> 
		public delegate void OnResolveSchemaHandler(object sender, VdavalidatorResolveSchemaEventArgs e);
 
		#endregion 
 
		#region OnSegmentHandler 
 
		/// <summary> 
		/// This delegate is for the Segment event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Segment events are fired when data segments in a transaction set are read. 
		/// </remarks> 
		public delegate void OnSegmentHandler(object sender, VdavalidatorSegmentEventArgs e);
 
		#endregion 
 
		#region OnStartFunctionalGroupHandler 
 
		/// <summary> 
		/// This delegate is for the StartFunctionalGroup event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Start Function Group events are fired whenever a control segment is read that marks the start of a functional group. 
		/// </remarks> 
		public delegate void OnStartFunctionalGroupHandler(object sender, VdavalidatorStartFunctionalGroupEventArgs e);
 
		#endregion 
 
		#region OnStartInterchangeHandler 
 
		/// <summary> 
		/// This delegate is for the StartInterchange event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Start Interchange events are fired whenever a control segment is read that marks the start of an interchange. 
		/// </remarks> 
		public delegate void OnStartInterchangeHandler(object sender, VdavalidatorStartInterchangeEventArgs e);
 
		#endregion 
 
		#region OnStartLoopHandler 
 
		/// <summary> 
		/// This delegate is for the StartLoop event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Fires when the starting of a loop is detected in a transaction set. 
		/// </remarks> 
		public delegate void OnStartLoopHandler(object sender, VdavalidatorStartLoopEventArgs e);
 
		#endregion 
 
		#region OnStartTransactionHandler 
 
		/// <summary> 
		/// This delegate is for the StartTransaction event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Start Transaction events are fired whenever a control segment is read that marks the start of a transaction. 
		/// </remarks> 
		public delegate void OnStartTransactionHandler(object sender, VdavalidatorStartTransactionEventArgs e);
 
		#endregion 
 
		#region OnValidationErrorHandler 
 
		/// <summary> 
		/// This delegate is for the ValidationError event. 
		/// </summary> 
		/// <param name="sender"> 
		/// The object that fired the event. 
		/// </param> 
		/// <param name="e"> 
		/// The event arguments. 
		/// </param> 
		/// <remarks> 
		/// Fires whenever a validation error is encountered. 
		/// </remarks> 
		public delegate void OnValidationErrorHandler(object sender, VdavalidatorValidationErrorEventArgs e);
 
		#endregion 
 
		#endregion // Inner classes 
	}
}
