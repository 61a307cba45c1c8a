/*
 * Wraps an inner alviVia.Bxx engine as a Component that parses and validates TRADACOMS data,
 * exposing its settings as properties, its operations as methods and its callbacks as .NET events.
 * Most property accessors and all operation methods forward to obj and rethrow an alviVia.ewr
 * failure as IPWorksEDITradacomsvalidatorException; the methods first run the one-time RTKCheck
 * license step, though Config skips it for a few keys it answers itself. The constructor builds
 * obj with this instance and the syncObj lock, then checks a license through a supplied runtime
 * key or through LicenseManager. Event data arrives through the public Fire methods, which fill an
 * args object, run the handler directly or through InvokeThrough, and pass any handler exception
 * to obj.TT.
 */
using System;
using System.ComponentModel;
using System.IO;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// The TRADACOMSValidator class can be used to parse and validate TRADACOMS files.
	/// </summary>
	[System.ComponentModel.DefaultEvent("OnValidationError")]
	[System.ComponentModel.LicenseProvider(typeof(TradacomsvalidatorExtraValues))]
	public class Tradacomsvalidator : System.ComponentModel.Component, alviVia.Bio, alviVia.Bie {
		/// <summary>
		/// Static, so every instance passes the same key to LicenseManager.LockContext and
		/// UnlockContext while the license context is swapped.
		/// </summary>
		private static readonly object licenseManagerLock = new object();

		#region Event Declarations
		/// <summary>
		/// Each event has its own handler delegate, paired with an event-args type that carries
		/// that event's fields plus a Charset taken from obj.
		/// </summary>
		public delegate void OnEndFunctionalGroupHandler(object sender, TradacomsvalidatorEndFunctionalGroupEventArgs e);
		public delegate void OnEndInterchangeHandler(object sender, TradacomsvalidatorEndInterchangeEventArgs e);
		public delegate void OnEndLoopHandler(object sender, TradacomsvalidatorEndLoopEventArgs e);
		public delegate void OnEndTransactionHandler(object sender, TradacomsvalidatorEndTransactionEventArgs e);
		public delegate void OnErrorHandler(object sender, TradacomsvalidatorErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, TradacomsvalidatorResolveSchemaEventArgs e);
		public delegate void OnSegmentHandler(object sender, TradacomsvalidatorSegmentEventArgs e);
		public delegate void OnStartFunctionalGroupHandler(object sender, TradacomsvalidatorStartFunctionalGroupEventArgs e);
		public delegate void OnStartInterchangeHandler(object sender, TradacomsvalidatorStartInterchangeEventArgs e);
		public delegate void OnStartLoopHandler(object sender, TradacomsvalidatorStartLoopEventArgs e);
		public delegate void OnStartTransactionHandler(object sender, TradacomsvalidatorStartTransactionEventArgs e);
		public delegate void OnValidationErrorHandler(object sender, TradacomsvalidatorValidationErrorEventArgs e);
		#endregion
	
		/// <summary>
		/// The engine that does the actual work; every forwarding member casts it to whichever
		/// engine interface carries the needed call.
		/// </summary>
		private alviVia.Bxx obj;
		
		/// <summary>
		/// Created in the constructor and handed to the engine, and also locked by InvokeEvent
		/// while a marshalled handler runs.
		/// </summary>
		private object syncObj;

	    #region Aspnetpages implementation
	    	    private static object httpCtx = null;

	    /// <summary>
	    /// Returns httpCtx when it is set, otherwise the result of GetHttpContextBase; any
	    /// exception during the lookup yields null, so the constructor falls back to another
	    /// license branch.
	    /// </summary>
	    private static object GetHttpContext() {
	    	try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
    	}
	    
		private static object GetHttpContextBase() {
	    	return null;
	    }

	    #endregion
				
		#region Constructors

		/// <summary>
		/// The license returned by LicenseManager.Validate in the constructor's last branch;
		/// MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;

		public Tradacomsvalidator() : this(null, null) { }
		public Tradacomsvalidator(string rtk) : this(null, rtk) { }
		public Tradacomsvalidator(System.ComponentModel.IContainer container) : this(container, null) { }
		/// <summary>
		/// Becomes true after the first RTKCheck call, so the key check runs once per instance,
		/// however many methods are called later.
		/// </summary>
		private bool rtk_pass = false;

		/// <summary>
		/// The three shorter constructors all chain here, passing null for whichever of container
		/// and rtk they lack.
		/// </summary>
		public Tradacomsvalidator(System.ComponentModel.IContainer container, string rtk): base() {
			// Registering with the container lets the container's own disposal reach this
			// component's Dispose.
			if (container != null) container.Add(this);
			try {
			syncObj = new object();
			// Passing this gives the engine a reference back to the component, and passing syncObj
			// lets both sides share the same lock object.
			obj = new alviVia.Bxx(this, syncObj);
			obj.u("IPWorksEDI");
			obj.E("8797");
			// H is the same call the InputData setter uses and S the one the SchemaFormat setter
			// uses, so these two lines start InputData empty and SchemaFormat at enum value 0; an
			// ewr thrown during this setup is swallowed.
			obj.H("");
			obj.S(0);
			} catch (alviVia.ewr ex) { }
			// A key supplied to the constructor is checked at once, which also sets rtk_pass, so
			// later method calls skip the check.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// LicenseManager.CurrentContext is process-wide, so the type lock keeps two
				// threads from swapping it at the same time.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					LicenseContext oldcontext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						// Validation runs under a Jat context; any exception from it is swallowed,
						// and the finally block restores the previous context even then.
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsvalidator), this);
					}
					catch (Exception e) {
					}
					finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldcontext;
					}
				}
			}
			else {
				// Without a key or HTTP context, standard LicenseManager validation applies, which
				// throws LicenseException when no valid license is found.
				lob = System.ComponentModel.LicenseManager.Validate(typeof(Tradacomsvalidator), this);
			}
		}
				
		#endregion
		
		#region Properties

		[ReadOnly(true)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TRADACOMSValidator")]
		[Description("The version of the EDI specification.")]
		[DefaultValue("")]
		public string EDIStandardVersion {
			get {
				try {
					// Read-only: the value comes from the engine's BdL interface and there is no
					// setter.
					return ((alviVia.BdL)obj).L();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
		}
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("TRADACOMSValidator")]
		[Description("The data to parse.")]
		[DefaultValue("")]
		public string InputData {
			get {
				try {
					return obj.M();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
			set {
				try {
					obj.H(value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("TRADACOMSValidator")]
		[Description("The file to parse.")]
		[DefaultValue("")]
		public string InputFile {
			get {
				try {
					// Reads through the Bgw interface while the setter calls obj.o directly;
					// either accessor rethrows an engine error as the component's exception.
					return ((alviVia.Bgw)obj).V();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
		}
		
		[Browsable(true)]
		[Category("TRADACOMSValidator")]
		[Description("The format of the schema file.")]
		[DefaultValue(TradacomsvalidatorSchemaFormats.schemaAutomatic)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public TradacomsvalidatorSchemaFormats SchemaFormat {
			get {
				try {
					// The engine stores the format as an int, so the cast maps it straight to the
					// enum without checking that the value is defined.
					return (TradacomsvalidatorSchemaFormats) obj.H();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
			set {
				try {
					obj.S((int) value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
		}
		
		[Browsable(false)]
		[Category("TRADACOMSValidator")]
		[Description("Collection of validation errors for the current document.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public ValidationErrorDetailList ValidationErrors {
			get {
				try {
					// Every read builds a new ValidationErrorDetailList around obj.L(), so callers
					// should keep the returned list rather than re-read the property in a loop.
					return new ValidationErrorDetailList(obj.L(), true);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDITradacomsvalidatorException(ex);
				}
				finally {
				}
			}
		}

		#endregion
	
		#region Methods
		
		public void CompileSchema(string xsdSchema, string binSchema) {
			// Like every operation method, this runs the license check before touching the engine,
			// so a failed check throws before any work starts.
			RTKCheck();
			try {
				obj.n(xsdSchema, binSchema);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public string Config(string configurationString) {
			// These four keys are compared exactly, are case-sensitive, and return at once without
			// RTKCheck or the engine; for example "BuildInfo" returns "22.0.8797", but "buildinfo"
			// goes on to the engine.
			if (configurationString == "NodeID") return alviVia.BhC.F();
			else if (configurationString == "BuildInfo") return "22.0.8797";
			else if (configurationString == "MajorVersion") return "22";
			else if (configurationString == "LicenseInfo") return alviVia.Jai.E(33, typeof(Tradacomsvalidator), rtk, "");
			else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
            	// Matches after trimming leading spaces and ignoring case, and needs an '=' after
            	// the first character; " usefipscompliantapi=true" qualifies, while
            	// "UseFIPSCompliantAPI" alone does not. It then still falls through to the engine
            	// call below.
            	alviVia.Jai.E(rtk);
			}
			// Every key other than the four answered above reaches the license check and is then
			// passed to the engine's TO call, whose string result is returned.
			RTKCheck();
			try {
				return ((alviVia.Bxx)obj).TO(configurationString);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return obj.JM();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public string DisplayXMLInfo() {
			RTKCheck();
			try {
				return obj.uI();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public void Flush() {
			RTKCheck();
			try {
				obj.uD();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				obj.xe(fileName);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
			try {
				// The caller's stream is cast to the engine's BSi type before it is handed over as
				// the schema source.
				obj.xl((alviVia.BSi)schemaStream);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				obj.uo();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}

		public void SetInputStream(System.IO.Stream inputStream) {
			RTKCheck();
			try {
				// Uses the same cast to BSi as LoadSchemaStream, here giving the engine its input
				// source.
				obj.B((alviVia.BSi)inputStream);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		
		public void Validate() {
			RTKCheck();
			try {
				obj.V();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDITradacomsvalidatorException(ex);
			}
			finally {
			}
		}
		#endregion
				
		#region Runtime License

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutTradacomsvalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// The getter returns a fixed string and the setter discards any value, so assigning
			// About never changes anything.
			get { return "IPWorks EDI 2022 [Build 8797]";}
			set { }
		}

		/// <summary>
		/// Null or empty means no key is known yet; RuntimeLicense fills it lazily and RTKCheck
		/// passes it to Jai.u.
		/// </summary>
		private string rtk;
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("TRADACOMSValidator")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		public string RuntimeLicense {
			get {
				// A non-empty cached key wins; only when none is cached is one derived below.
				if (rtk != null && rtk.Length > 0) return rtk;
				else {
					try {
						int c_in = 0;
						// The derived key is cached in rtk, and c_in receives a count that this
						// getter ignores.
						rtk = Jai.o(33, typeof(Tradacomsvalidator), ref c_in);
					} catch (Exception ex) { }
					// A failed derivation is swallowed, so the getter returns "" instead of
					// throwing.
					return rtk ?? "";
				}
			}
			set {
				// Null or empty values are ignored and keep the current key; after RTKCheck has
				// passed, changing the key does not rerun the check because rtk_pass stays true.
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				// "-" is first stored by the branch above and then cleared here, so the next get
				// derives a key again.
				if (value == "-") rtk = null;
			}
		}

		/// <summary>
		/// Passes the current rtk to Jai.u on the first call only; if that call throws, rtk_pass
		/// stays false and the next method call tries again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(33, typeof(Tradacomsvalidator), rtk);
				rtk_pass = true;
			}
		}

		#endregion
		
		#region Internal stuff
		/// <summary>
		/// The license is set to null after it is disposed, so a second dispose skips it, while obj
		/// keeps its reference and is disposed again on each call.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs in finally, so the Component base still cleans up when disposing the
		/// license or engine throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndFunctionalGroup != null) {
				TradacomsvalidatorEndFunctionalGroupEventArgs e = new TradacomsvalidatorEndFunctionalGroupEventArgs();
				// Charset is taken from the engine each time an event fires, so it matches the
				// engine's setting at that moment.
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					
					// The handler is marshalled only when InvokeThrough is set and differs from
					// the current thread's context; otherwise it runs on the thread that called
					// this method.
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndFunctionalGroup, e);
					} else OnEndFunctionalGroup(this, e);
				} catch (Exception ex) {
					// Error code -1 marks a handler failure, and the handler's message follows
					// this fixed prefix.
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
					ReportEventError(cex);
					// After OnError has been told, the wrapped exception is passed to the engine
					// through TT.
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a control segment is read that marks the end of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
		public event OnEndInterchangeHandler OnEndInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnEndInterchange != null) {
				TradacomsvalidatorEndInterchangeEventArgs e = new TradacomsvalidatorEndInterchangeEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndInterchange, e);
					} else OnEndInterchange(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires when the end of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the end of a loop is detected in a transaction set.")]
		public event OnEndLoopHandler OnEndLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndLoop() {
			if (OnEndLoop != null) {
				TradacomsvalidatorEndLoopEventArgs e = new TradacomsvalidatorEndLoopEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndLoop, e);
					} else OnEndLoop(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a control segment is read that marks the end of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
		public event OnEndTransactionHandler OnEndTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
			if (OnEndTransaction != null) {
				TradacomsvalidatorEndTransactionEventArgs e = new TradacomsvalidatorEndTransactionEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Count = count;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnEndTransaction, e);
					} else OnEndTransaction(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Information about errors during data delivery.
		/// </summary>
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				TradacomsvalidatorErrorEventArgs e = new TradacomsvalidatorErrorEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					// Unlike the other Fire methods, this skips ReportEventError, which would call
					// the OnError handler that has just thrown.
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a new transaction set is encountered and no schema is found for it.
		/// </summary>
		[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string transactionCode, string standardVersion) {
			if (OnResolveSchema != null) {
				TradacomsvalidatorResolveSchemaEventArgs e = new TradacomsvalidatorResolveSchemaEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._TransactionCode = transactionCode;
				e._StandardVersion = standardVersion;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnResolveSchema, e);
					} else OnResolveSchema(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a data segment in a transaction set is read.
		/// </summary>
		[Description("Fires whenever a data segment in a transaction set is read.")]
		public event OnSegmentHandler OnSegment;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireSegment(string tag, string name, string loopName, string fullSegment) {
			if (OnSegment != null) {
				TradacomsvalidatorSegmentEventArgs e = new TradacomsvalidatorSegmentEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._Name = name;
				e._LoopName = loopName;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnSegment, e);
					} else OnSegment(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a functional group.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
		public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
			if (OnStartFunctionalGroup != null) {
				TradacomsvalidatorStartFunctionalGroupEventArgs e = new TradacomsvalidatorStartFunctionalGroupEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartFunctionalGroup, e);
					} else OnStartFunctionalGroup(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of an interchange.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
		public event OnStartInterchangeHandler OnStartInterchange;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
			if (OnStartInterchange != null) {
				TradacomsvalidatorStartInterchangeEventArgs e = new TradacomsvalidatorStartInterchangeEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartInterchange, e);
					} else OnStartInterchange(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires when the starting of a loop is detected in a transaction set.
		/// </summary>
		[Description("Fires when the starting of a loop is detected in a transaction set.")]
		public event OnStartLoopHandler OnStartLoop;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartLoop(string name) {
			if (OnStartLoop != null) {
				TradacomsvalidatorStartLoopEventArgs e = new TradacomsvalidatorStartLoopEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Name = name;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartLoop, e);
					} else OnStartLoop(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a control segment is read that marks the start of a transaction.
		/// </summary>
		[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
		public event OnStartTransactionHandler OnStartTransaction;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
			if (OnStartTransaction != null) {
				TradacomsvalidatorStartTransactionEventArgs e = new TradacomsvalidatorStartTransactionEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
				e._Tag = tag;
				e._ControlNumber = controlNumber;
				e._Code = code;
				e._FullSegment = fullSegment;
				try {
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnStartTransaction, e);
					} else OnStartTransaction(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}
		
		/// <summary>
		/// Fires whenever a validation error is encountered.
		/// </summary>
		[Description("Fires whenever a validation error is encountered.")]
		public event OnValidationErrorHandler OnValidationError;
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
			if (OnValidationError != null) {
				TradacomsvalidatorValidationErrorEventArgs e = new TradacomsvalidatorValidationErrorEventArgs();
				e.Charset = ((alviVia.ewY) obj).H();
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
					
					if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(OnValidationError, e);
					} else OnValidationError(this, e);
				} catch (Exception ex) {
					alviVia.ewr cex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
					ReportEventError(cex);
					obj.TT(cex);
				}
			}
		}

		/// <summary>
		/// Builds the args from the ewr's code and text without setting Charset, and calls OnError
		/// on the current thread even when InvokeThrough is set.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (OnError != null) {
				TradacomsvalidatorErrorEventArgs e = new TradacomsvalidatorErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}
		
		/// <summary>
		/// Gets or sets an object that can be used to synchronize access to this component.
        /// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			// Both accessors go straight to the engine and do not replace the syncObj field that
			// InvokeEvent locks.
			get { return ((alviVia.ewY)obj).M(); }
			set { obj.Tl(value); }
		}
		
		/// <summary>
		/// Null by default, which sends every event straight to its handler on the raising thread.
		/// </summary>
		private System.Threading.SynchronizationContext invoker;
		
		/// <summary>
		/// If set to a valid Control, all event calls are synchronized through it.
        /// </summary>
		[Browsable(true), DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			// Takes a SynchronizationContext; events fired on a thread whose current context is
			// this same object still call the handler directly.
			get { return invoker; }
			set { invoker = value; }
		}
		
		/// <summary>
		/// Posts the handler to invoker, waits for it to finish, and rethrows any failure so the
		/// calling Fire method reports it like a direct-call failure.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			// Holding syncObj makes overlapping marshalled events from different threads take
			// turns.
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Post only queues the callback, so the finished flag and the loop below are what
				// make this call wait for the handler.
				invoker.Post(new System.Threading.SendOrPostCallback(
					delegate (object obj) {
						try {
							// DynamicInvoke wraps an exception thrown by the handler in
							// TargetInvocationException, so the catch below unwraps it to recover
							// the handler's own exception.
							onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
						}
						catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
						finally {
							// Set in finally, so the waiting loop ends even when the handler
							// throws something other than TargetInvocationException.
							finished = true;
						}
					}
				), null);
				while (!finished) alviVia.ewz.F(syncObj, 10);
				// Rethrown on the calling thread, where the Fire method's catch wraps it with code
				// -1.
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion
	}
}
