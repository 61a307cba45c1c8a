/*
 * Hl7validator is a component wrapper that hands every property read, setting and operation to a
 * single Bgf object created in the constructor, wrapping that object's ewr exceptions in
 * IPWorksEDIHl7validatorException. The engine reports parsing and validation progress back through
 * the public Fire methods, which fill event-args objects and run the matching event handler.
 * Handlers run either on the calling thread or on the SynchronizationContext set in InvokeThrough,
 * which InvokeEvent uses while the engine's thread waits. A license check runs in the constructor,
 * and RTKCheck runs once per instance before the first public operation. Dispose releases the
 * License object and the engine.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// The Hl7Validator component validates data against the HL7 standard and exposes structural information about the data.
	/// </summary>
	[DefaultEvent("OnValidationError")]
	[LicenseProvider(typeof(Hl7validatorExtraValues))]
	public class Hl7validator : Component, Bit, Bie {
		/// <summary>
		/// Static key passed to both LockContext and UnlockContext; unlocking needs this same
		/// object, and every instance shares it.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		/// <summary>
		/// Starts as null; GetHttpContext returns it when it is set and otherwise falls back to
		/// GetHttpContextBase.
		/// </summary>
		private static object httpCtx = null;

		/// <summary>
		/// Every property and method below delegates to this object; it holds this component and
		/// syncObj, so engine callbacks reach the Fire methods.
		/// </summary>
		private Bgf obj;
		/// <summary>
		/// Shared with obj and locked by InvokeEvent for the whole of a marshalled handler call, so
		/// two marshalled events never overlap.
		/// </summary>
		private object syncObj;
		/// <summary>
		/// Runtime license key; null or empty means none was supplied, and the RuntimeLicense
		/// getter then computes one.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Set only by the plain LicenseManager.Validate branch of the constructor; MyDispose
		/// disposes it and clears it.
		/// </summary>
		private License lob;

		/// <summary>
		/// Null means handlers run directly on whichever thread raises the event.
		/// </summary>
		private SynchronizationContext invoker = null;
		/// <summary>
		/// The three shorter constructors pass null for the container and/or key to the
		/// four-argument constructor, so all setup happens there.
		/// </summary>
		public Hl7validator() : this((IContainer)null, (string)null) {
		}

		public Hl7validator(string rtk) : this((IContainer)null, rtk) {
		}

		public Hl7validator(IContainer container) : this(container, (string)null) {
		}

		/// <summary>
		/// Becomes true only after Jai.u returns without throwing, so a failing check is tried
		/// again on the next guarded call.
		/// </summary>
		private bool rtk_pass = false;
		public Hl7validator(IContainer container, string rtk) {
			// Adding to the container first means that disposing the container also disposes this
			// component, even if the license check below throws.
			if (container != null) container.Add(this);

			// The engine receives its setup calls right after creation, before any license path
			// runs; an ewr thrown here is swallowed and construction continues.
			try {
				syncObj = new object();
				obj = new Bgf(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				obj.H("");
				obj.S(0);
			} catch (ewr) {
			}

			// An explicit key skips LicenseManager entirely and checks the key at once through
			// RTKCheck.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
				// Locking on the LicenseManager type serializes this context swap across threads
				// and instances that use the same lock.
				lock (typeof(LicenseManager)) {
					LicenseContext oldContext = LicenseManager.CurrentContext;
					try {
						// The context is replaced before LockContext because CurrentContext cannot
						// be changed while it is locked; in finally, the context is unlocked
						// before the old one is restored, for the same reason.
						LicenseManager.CurrentContext = new Jat();
						LicenseManager.LockContext(licenseManagerLock);
						// In this branch the License result is discarded and any failure is
						// swallowed, so lob stays null.
						LicenseManager.Validate(typeof(Hl7validator), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = oldContext;
					}
				}
			}
			else {
				// LicenseManager.Validate throws LicenseException when no valid license is found,
				// so construction fails here; the returned License is kept in lob until Dispose.
				lob = LicenseManager.Validate(typeof(Hl7validator), this);
			}
		}

		/// <summary>
		/// Information about the component.
		/// </summary>
		[Editor("nsoftware.IPWorksEDI.AboutHl7validatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[ParenthesizePropertyName(true)]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		public string About {
			// Returns a fixed string; the setter below discards any value assigned.
			get {
				return "IPWorks EDI 2022 [Build 8797]";
			}
			set {
			}
		}

		[Category("HL7Validator")]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense {
			// A stored non-empty key wins; otherwise Jai.o is called and its result is cached in
			// rtk, so later reads skip the call once it yields a non-empty value.
			get {
				if ((rtk != null) && (rtk.Length > 0))
					return rtk;

				try {
					int qgg = 0;
					rtk = Jai.o(32, typeof(Hl7validator), ref qgg);
				} catch (Exception) {
				}
				// When Jai.o throws or returns null, the getter yields an empty string rather than
				// null.
				return rtk ?? "";
			}
			set {
				// Null and empty values leave the current key unchanged, and "-" clears it: it is
				// stored first and then replaced with null, so the next read computes a key again.
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Guards each public operation; the flag makes the Jai.u check run at most once per
		/// instance after it succeeds.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				Jai.u(32, typeof(Hl7validator), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// lob is set to null after disposal, so a second Dispose call does not dispose the License
		/// again.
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
		/// base.Dispose runs in finally, so the component is still removed from its container and
		/// Disposed is raised even if releasing lob or obj throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;

		/// <summary>
		/// Each Fire method follows the same pattern: it does nothing when no handler is attached,
		/// fills a fresh event-args object, then either marshals through InvokeEvent (when
		/// InvokeThrough is set and is not the current context) or calls the handler directly.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			// The null check comes before any args object is built, so events without subscribers
			// cost nothing.
			if (OnEndFunctionalGroup != null) {
				Hl7validatorEndFunctionalGroupEventArgs e = new Hl7validatorEndFunctionalGroupEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						// InvokeEvent rethrows a handler's exception on this thread, so marshalled
						// and direct calls both end in the catch below.
						InvokeEvent(OnEndFunctionalGroup, e);
					} else OnEndFunctionalGroup(this, e);
				} catch (Exception ee) {
					// A handler's exception never escapes to the engine as-is: it is wrapped in an
					// ewr with code -1 and the handler's message, reported through OnError, then
					// passed to obj.TT.
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;

		/// <summary>
		/// Same dispatch and error handling as FireEndFunctionalGroup, with tag, control number and
		/// full segment text copied into the args.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
				Hl7validatorEndInterchangeEventArgs e = new Hl7validatorEndInterchangeEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndInterchange, e);
					} else OnEndInterchange(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the EndInterchange event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;

		/// <summary>
		/// Same dispatch pattern; the args carry only Charset.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
				Hl7validatorEndLoopEventArgs e = new Hl7validatorEndLoopEventArgs();
				e.Charset = ((ewY)obj).H();
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndLoop, e);
					} else OnEndLoop(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the EndLoop event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;

		/// <summary>
		/// Same dispatch pattern, with a count added to the tag, control number and segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
				Hl7validatorEndTransactionEventArgs e = new Hl7validatorEndTransactionEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnEndTransaction, e);
					} else OnEndTransaction(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the EndTransaction event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;

		/// <summary>
		/// Unlike the other Fire methods, a handler failure here is not sent back through
		/// ReportEventError, which would call the same OnError handler again; it goes only to
		/// obj.TT.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				Hl7validatorErrorEventArgs e = new Hl7validatorErrorEventArgs();
				e.Charset = ((ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the Error event handler: " + ee.Message);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;

		/// <summary>
		/// Same dispatch pattern; the args carry the transaction code and standard version the
		/// engine passed in.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
				Hl7validatorResolveSchemaEventArgs e = new Hl7validatorResolveSchemaEventArgs();
				e.Charset = ((ewY)obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnResolveSchema, e);
					} else OnResolveSchema(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a data segment in a transaction set is read.
		/// </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;

		/// <summary>
		/// Same dispatch pattern, with the segment's tag, name, loop name and full text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
				Hl7validatorSegmentEventArgs e = new Hl7validatorSegmentEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnSegment, e);
					} else OnSegment(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the Segment event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;

		/// <summary>
		/// Same dispatch pattern as FireStartInterchange, for the functional-group level.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
				Hl7validatorStartFunctionalGroupEventArgs e = new Hl7validatorStartFunctionalGroupEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartFunctionalGroup, e);
					} else OnStartFunctionalGroup(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;

		/// <summary>
		/// Same dispatch pattern, with tag, control number and full segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				Hl7validatorStartInterchangeEventArgs e = new Hl7validatorStartInterchangeEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartInterchange, e);
					} else OnStartInterchange(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the StartInterchange event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;

		/// <summary>
		/// Same dispatch pattern; only the loop name is passed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				Hl7validatorStartLoopEventArgs e = new Hl7validatorStartLoopEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Name = name;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartLoop, e);
					} else OnStartLoop(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the StartLoop event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;

		/// <summary>
		/// Same dispatch pattern, with a transaction code added to the tag, control number and
		/// segment text.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
				Hl7validatorStartTransactionEventArgs e = new Hl7validatorStartTransactionEventArgs();
				e.Charset = ((ewY)obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnStartTransaction, e);
					} else OnStartTransaction(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the StartTransaction event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Fires whenever a validation error is encountered.
		/// </summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event OnValidationErrorHandler OnValidationError;

		/// <summary>
		/// Same dispatch pattern with ten values copied into the args, which keep the segment
		/// number, tag, element position, line and column together for one error.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
			if (OnValidationError != null) {
				Hl7validatorValidationErrorEventArgs e = new Hl7validatorValidationErrorEventArgs();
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
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnValidationError, e);
					} else OnValidationError(this, e);
				} catch (Exception ee) {
					ewr iwxE = new ewr(ee, -1, "An unhandled error occurred in the ValidationError event handler: " + ee.Message);
					ReportEventError(iwxE);
					obj.TT(iwxE);
				}
			}
		}

		/// <summary>
		/// Calls OnError directly on the current thread, even when InvokeThrough is set, and leaves
		/// Charset unset; an exception from an OnError handler here is not caught and leaves the
		/// calling Fire method's catch block.
		/// </summary>
		private void ReportEventError(ewr ce) {
			if (OnError != null) {
				Hl7validatorErrorEventArgs e = new Hl7validatorErrorEventArgs();
				// The ewr's E() and P() values become the error code and description, so a handler
				// failure arrives as code -1 with the wrapped message.
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
		/// </summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			// Null disables marshalling; any non-null context other than the raising thread's
			// makes every event go through InvokeEvent.
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Posts the handler call to the invoker and waits for it to finish, so events still
		/// complete in order and the raising thread sees a handler's result before the engine
		/// continues.
		/// </summary>
		private void InvokeEvent(Delegate method, object eventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// DynamicInvoke wraps a handler exception in TargetInvocationException; only its
				// inner exception is kept, so callers see the handler's own exception type.
				invoker.Post(new SendOrPostCallback((object state) => {
					try {
						method.DynamicInvoke(new object[] { this, eventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						// Set in finally so the waiting loop ends even when the handler throws;
						// the exception itself is rethrown here after the wait.
						finished = true;
					}
				}), null);
				// Polls the finished flag, calling ewz.F with syncObj and 10 between checks; if
				// the invoker never runs posted callbacks, this loop does not end.
				while (!finished) {
					ewz.F(syncObj, 10);
				}
				// The handler's exception is rethrown on the raising thread while syncObj is still
				// held, which the lock statement releases as it unwinds.
				if (handlerError != null) throw handlerError;
			}
		}

		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Reading and writing go through different members of obj (M through the ewY cast, and
			// Tl), so the value read is whatever obj reports, not a copy held here.
			get {
				return ((ewY)obj).M();
			}
			set {
				obj.Tl(value);
			}
		}

		[Description("The version of the EDI specification.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("HL7Validator")]
		public string EDIStandardVersion {
			// Read-only and taken from obj via the BdL cast; like every wrapper here, only ewr
			// exceptions are converted to IPWorksEDIHl7validatorException, and any other exception
			// passes through unchanged.
			get {
				try {
					return ((BdL)obj).L();
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
		}

		/// <summary>
		/// The data to parse.
		/// </summary>
		[Description("The data to parse.")]
		[Category("HL7Validator")]
		[Browsable(true)]
		[DefaultValue("")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string InputData {
			// Both accessors forward straight to obj with no local caching, so the value read
			// reflects obj's current state.
			get {
				try {
					return obj.M();
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
			set {
				try {
					obj.H(value);
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
		}

		/// <summary>
		/// The file to parse.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("The file to parse.")]
		[DefaultValue("")]
		[Browsable(false)]
		[Category("HL7Validator")]
		public string InputFile {
			// The getter reads through the Bgw cast while the setter calls obj directly.
			get {
				try {
					return ((Bgw)obj).V();
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
			set {
				try {
					obj.o(value);
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
		}

		/// <summary>
		/// The format of the schema file.
		/// </summary>
		[Description("The format of the schema file.")]
		[Category("HL7Validator")]
		[Browsable(true)]
		[DefaultValue(Hl7validatorSchemaFormats.schemaAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Hl7validatorSchemaFormats SchemaFormat {
			// The enum is stored in obj as an int and cast back on read, so an int with no named
			// member comes back as an unnamed enum value.
			get {
				try {
					return (Hl7validatorSchemaFormats)obj.H();
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
			set {
				try {
					obj.S((int)value);
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
		}

		/// <summary>
		/// Collection of validation errors for the current document.
		/// </summary>
		[Description("Collection of validation errors for the current document.")]
		[Category("HL7Validator")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(false)]
		public ValidationErrorDetailList ValidationErrors {
			// Each read builds a new ValidationErrorDetailList around obj.L(), so callers should
			// keep one reference rather than reading the property in a loop.
			get {
				try {
					return new ValidationErrorDetailList(obj.L(), true);
				} catch (ewr iwxE) {
					throw new IPWorksEDIHl7validatorException(iwxE);
				}
			}
		}

		/// <summary>
		/// RTKCheck runs before the try, so a license failure surfaces as its own exception and is
		/// not wrapped as an IPWorksEDIHl7validatorException.
		/// </summary>
		public void CompileSchema(string xsdSchema, string binSchema) {
			RTKCheck();
			try {
				obj.n(xsdSchema, binSchema);
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		public string Config(string configurationString) {
			// Four exact, case-sensitive keys are answered locally without RTKCheck or the engine;
			// for example, "BuildInfo" returns the fixed build string, while "buildinfo" falls
			// through to obj.TO.
			if (configurationString == "NodeID") return BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return Jai.E(32, typeof(Hl7validator), rtk, "");

			// Matches after leading whitespace is trimmed and ignores case, but needs an '=' past
			// the first character: "  usefipscompliantapi=true" triggers Jai.E(rtk), while a bare
			// "UseFIPSCompliantAPI" does not; either way the string is then forwarded to obj.TO.
			if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Returns obj's text unchanged; the engine decides its content.
		/// </summary>
		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return obj.JM();
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		public string DisplayXMLInfo() {
			RTKCheck();
			try {
				return obj.uI();
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Same guard-then-forward pattern as the other operations: RTKCheck first, then obj, with
		/// ewr failures wrapped.
		/// </summary>
		public void Flush() {
			RTKCheck();
			try {
				obj.uD();
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// The file name is passed to obj as given; any check of the path is left to obj.
		/// </summary>
		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				obj.xe(fileName);
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// The Stream is cast to BSi inside the try block; a failure from that cast is not an ewr,
		/// so it is not wrapped.
		/// </summary>
		public void LoadSchemaStream(Stream schemaStream) {
			RTKCheck();
			try {
				obj.xl((BSi)schemaStream);
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Same guard-then-forward pattern; what is cleared depends on obj.uo.
		/// </summary>
		public void Reset() {
			RTKCheck();
			try {
				obj.uo();
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Same cast to BSi as LoadSchemaStream before the stream is handed to obj.
		/// </summary>
		public void SetInputStream(Stream inputStream) {
			RTKCheck();
			try {
				obj.B((BSi)inputStream);
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Events raised by obj while this call runs reach the Fire methods above on the engine's
		/// thread before the call returns or throws.
		/// </summary>
		public void Validate() {
			RTKCheck();
			try {
				obj.V();
			} catch (ewr iwxE) {
				throw new IPWorksEDIHl7validatorException(iwxE);
			}
		}

		/// <summary>
		/// Any exception while resolving the context becomes null, which sends the constructor to
		/// its plain LicenseManager.Validate branch.
		/// </summary>
		private static object GetHttpContext() {
			try {
				return httpCtx ?? GetHttpContextBase();
			} catch {
				return null;
			}
		}

		/// <summary>
		/// Always returns null, so GetHttpContext is non-null only when httpCtx is set.
		/// </summary>
		private static object GetHttpContextBase() {
			return null;
		}

		/// <summary>
		/// One delegate per public event; each handler receives this component as sender and the
		/// matching Hl7validator event-args type.
		/// </summary>
		public delegate void OnEndFunctionalGroupHandler(object sender, Hl7validatorEndFunctionalGroupEventArgs e);
		public delegate void OnEndInterchangeHandler(object sender, Hl7validatorEndInterchangeEventArgs e);
		public delegate void OnEndLoopHandler(object sender, Hl7validatorEndLoopEventArgs e);
		public delegate void OnEndTransactionHandler(object sender, Hl7validatorEndTransactionEventArgs e);
		public delegate void OnErrorHandler(object sender, Hl7validatorErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, Hl7validatorResolveSchemaEventArgs e);
		public delegate void OnSegmentHandler(object sender, Hl7validatorSegmentEventArgs e);
		public delegate void OnStartFunctionalGroupHandler(object sender, Hl7validatorStartFunctionalGroupEventArgs e);
		public delegate void OnStartInterchangeHandler(object sender, Hl7validatorStartInterchangeEventArgs e);
		public delegate void OnStartLoopHandler(object sender, Hl7validatorStartLoopEventArgs e);
		public delegate void OnStartTransactionHandler(object sender, Hl7validatorStartTransactionEventArgs e);
		public delegate void OnValidationErrorHandler(object sender, Hl7validatorValidationErrorEventArgs e);
	}
}
