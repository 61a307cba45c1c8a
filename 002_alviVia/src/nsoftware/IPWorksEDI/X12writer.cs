/*
 * X12writer wraps a Bxq engine as a component that writes X12 EDI output. Most methods run
 * RTKCheck once per instance, forward to one engine call, and rethrow engine ewr errors as
 * IPWorksEDIX12writerException. FireError, FireOutput and FireWarning fill event-args objects with
 * the engine's charset and raise the events. They call handlers inline, or post them to
 * InvokeThrough and wait. The constructor configures the engine before licensing, then takes the
 * key from an explicit string, a substituted Jat context, or LicenseManager.Validate with the
 * X12writerExtraValues provider.
 */
using System;
using System.ComponentModel;
using System.Security;
using System.Runtime.Serialization;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.IPWorksEDI {
    [DefaultEvent("OnWarning")]
    [LicenseProvider(typeof(X12writerExtraValues))]
	public class X12writer : System.ComponentModel.Component, BNw, BiB {

    	/// <summary>
    	/// Static and shared by all instances; passed to LockContext and UnlockContext so only this
    	/// class can unlock the substituted context.
    	/// </summary>
    	private static readonly object licenseManagerLock = new object();
		private static object httpCtx = null;

		/// <summary>
		/// Returns httpCtx when set, else GetHttpContextBase; any exception becomes null, which
		/// makes the constructor skip its Jat branch.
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
		/// No container and no runtime key, so licensing goes through LicenseManager.
		/// </summary>
		public X12writer() : this(null, null) {}

		public X12writer(string rtk) : this(null, rtk) {}

		public X12writer(System.ComponentModel.IContainer container) : this(container, null) {}

		/// <summary>
		/// Set once RTKCheck has handed the key to Jai.u, so later calls on this instance skip the
		/// check.
		/// </summary>
		private bool rtk_pass = false;
		public X12writer(System.ComponentModel.IContainer container, string rtk) {
			if (container != null)
				container.Add(this);

			// The engine exists before any licensing so RTKCheck and property accessors have an
			// object to call; an ewr thrown during setup is dropped.
			try {
                syncObj = new object();
                // syncObj is shared with the engine and is also the lock and wait object in
                // InvokeEvent.
                obj = new Bxq(this, syncObj);
				((Bxq) obj).u("IPWorksEDI");
(((ewY) obj)).E("8797");
((Bxq) obj).P(0);
((Bxq) obj).C("");
(((BdL) obj)).S(0);
			} catch (ewr err) {
				// ignore errors on init
			}
            
			// An explicit key wins: it is stored and checked at once, LicenseManager is not
			// consulted, and lob stays null.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// The current context is swapped for a Jat and locked; the finally block unlocks
				// and restores the old context even when Validate throws, and the returned license
				// is not kept.
				lock (typeof(LicenseManager)) {
					LicenseContext __oldContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(X12writer), this);
					} catch (Exception ex1) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = __oldContext;
					}
				}
			} else {
				// Uses the provider named in the class attribute; the license is kept in lob so
				// MyDispose can release it.
				lob = LicenseManager.Validate(typeof(X12writer), this);
			}
		}

		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutX12writerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			// The getter returns a fixed string and the setter discards its value.
			get { return "IPWorks EDI 2022 [Build 8797]"; }
            set {}
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("X12Writer")]
		public string RuntimeLicense {
			// A non-empty stored key is returned as is; otherwise Jai.o is asked, its result (even
			// null) cached in rtk, and "" returned in place of null. Exceptions from Jai.o are
			// swallowed.
			get { 
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int oem = 0;
					rtk = Jai.o(61, typeof(X12writer), ref oem);
				} catch (Exception ex2) {
				}
                return rtk != null ? rtk : "";
			}
			// Null or empty leaves the key unchanged. "-" clears it: it is first stored, then the
			// second check resets rtk to null, so the next get asks Jai.o again.
			set { 
				if (value != null && value.Length > 0) {
					rtk = value;
				}
				if (value == "-") rtk = null;
            }
		}

		/// <summary>
		/// If Jai.u throws, rtk_pass stays false and the exception reaches the caller, so the next
		/// method call checks again.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
                Jai.u(61, typeof(X12writer), rtk);
				rtk_pass = true;
			}
		}

		/// <summary>
		/// Releases the license first, then the engine; lob is nulled so a repeated call does not
		/// dispose it twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) ((Bxq) obj).Dispose();
		}

		/// <summary>
		/// The finally block makes the base Component disposal run even if MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			} finally {
				base.Dispose(disposing);
			}
		}

		#region Events

		#region OnError Event

		public delegate void OnErrorHandler(object sender, X12writerErrorEventArgs e);
		/// <summary>
		/// Handler list for OnError; ReportEventError reads it too.
		/// </summary>
		private OnErrorHandler uvn;
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError {
			// Lock-free add: combines with a snapshot and retries until CompareExchange confirms
			// no other thread changed the field meanwhile, so concurrent subscriptions are not
			// lost. The other add and remove accessors follow the same pattern.
			add {
				OnErrorHandler prev, current;
				do {
					prev = uvn;
					current = (OnErrorHandler) Delegate.Combine(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvn, current, prev) != prev);
			}
			remove {
				OnErrorHandler prev, current;
				do {
					prev = uvn;
					current = (OnErrorHandler) Delegate.Remove(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvn, current, prev) != prev);
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (uvn != null) {
				X12writerErrorEventArgs e = new X12writerErrorEventArgs();
				e.Charset = (((ewY) obj)).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// The non-short-circuit & evaluates both sides; with invoker null the result
					// is false and handlers run inline on the calling thread.
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(uvn, e);
					} else uvn(this, e);
				} catch (Exception ex) {
					ewr __ex = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(__ex);
				}
			}
		}
		#endregion
    
		#region OnOutput Event

		public delegate void OnOutputHandler(object sender, X12writerOutputEventArgs e);
		private OnOutputHandler uvo;
		[Description("Fires whenever a segment is complete.")]
		public event OnOutputHandler OnOutput {
			add {
				OnOutputHandler prev, current;
				do {
					prev = uvo;
					current = (OnOutputHandler) Delegate.Combine(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvo, current, prev) != prev);
			}
			remove {
				OnOutputHandler prev, current;
				do {
					prev = uvo;
					current = (OnOutputHandler) Delegate.Remove(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvo, current, prev) != prev);
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireOutput(byte[] outputData) {
			if (uvo != null) {
				// Charset is captured so the args' OutputData can decode the bytes later.
				X12writerOutputEventArgs e = new X12writerOutputEventArgs();
				e.Charset = (((ewY) obj)).H();
				e._OutputDataB = outputData;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(uvo, e);
					} else uvo(this, e);
				} catch (Exception ex) {
					ewr __ex = new ewr(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
					// A failing Output handler is first reported through OnError, then handed to
					// the engine through TT.
					ReportEventError(__ex);
					obj.TT(__ex);
				}
			}
		}
		#endregion
    
		#region OnWarning Event

		public delegate void OnWarningHandler(object sender, X12writerWarningEventArgs e);
		private OnWarningHandler uvp;
		[Description("Fires whenever a validation warning is encountered.")]
		public event OnWarningHandler OnWarning {
			add {
				OnWarningHandler prev, current;
				do {
					prev = uvp;
					current = (OnWarningHandler) Delegate.Combine(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvp, current, prev) != prev);
			}
			remove {
				OnWarningHandler prev, current;
				do {
					prev = uvp;
					current = (OnWarningHandler) Delegate.Remove(prev, value);
				} while (System.Threading.Interlocked.CompareExchange(ref uvp, current, prev) != prev);
			}
		}

		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			// All seven values are copied into the args before any handler runs.
			if (uvp != null) {
				X12writerWarningEventArgs e = new X12writerWarningEventArgs();
				e.Charset = (((ewY) obj)).H();
				e._WarnCode = warnCode;
				e._Message = message;
				e._SegmentNumber = segmentNumber;
				e._SegmentTag = segmentTag;
				e._SegmentErrorCode = segmentErrorCode;
				e._ElementErrorCode = elementErrorCode;
				e._ElementPosition = elementPosition;
				try {
					if (invoker != null & invoker != System.Threading.SynchronizationContext.Current) {
						InvokeEvent(uvp, e);
					} else uvp(this, e);
				} catch (Exception ex) {
					ewr __ex = new ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
					ReportEventError(__ex);
					obj.TT(__ex);
				}
			}
		}
		#endregion
    
        /// <summary>
        /// Raises OnError inline on the current thread, bypassing InvokeThrough and leaving Charset
        /// null. If an Error handler throws here, the exception leaves the calling catch block
        /// before obj.TT is reached.
        /// </summary>
        private void ReportEventError(ewr ce) {
			if (uvn != null) {
				X12writerErrorEventArgs e = new X12writerErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				uvn(this, e);
			}
        }
        
        #region Invoke event on a different thread

		/// <summary>
		/// Null means handlers run on the thread that fires the event.
		/// </summary>
		private System.Threading.SynchronizationContext invoker = null;

		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}

		/// <summary>
		/// Posts the handler call to invoker and loops on ewz.F(syncObj, 10) until the callback
		/// sets finished. A handler exception, unwrapped from TargetInvocationException, is
		/// rethrown here so the calling Fire method's catch handles it.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
            lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				// Only TargetInvocationException is captured; finished is set in finally in every
				// case so the wait loop ends.
				invoker.Post(new System.Threading.SendOrPostCallback((object o) => {
					try {
						onEventDelegate.DynamicInvoke(new Object[] { this, onEventArgs });
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally { finished = true; }
				}), null);
				while (!finished)
					ewz.F(syncObj, 10);
				if (handlerError != null) throw handlerError;
            }
		}
		#endregion
    
		#endregion

		#region Properties
        /// <summary>
        /// Distinct from SyncRoot, which reads and writes the engine's own value rather than this
        /// field.
        /// </summary>
        private object syncObj;
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public object SyncRoot {
        	get { return (((ewY) obj)).M(); }
        	set { obj.Tl(value); }
        }

		[Description("Controls how the output file is opened.")]
		[DefaultValue(X12writerFileWriteModes.fwmCreate)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("X12Writer")]
		public X12writerFileWriteModes FileWriteMode {
			// Each property maps onto one engine call, converting the enum to and from int and
			// wrapping ewr in IPWorksEDIX12writerException; properties do not call RTKCheck.
			get {
				try {
					return (X12writerFileWriteModes)obj.B();
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
			set {
				try {
					obj.P((int) value);
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}

		[Description("Contains the output data.")]
		[Browsable(false)]
		[ReadOnly(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("X12Writer")]
		public byte[] OutputDataB {
			get {
				try {
					return obj.w();
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}

		[Description("Contains the output data.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("X12Writer")]
		public string OutputData {
			get {
				try {
					// Decodes the same bytes as OutputDataB, using the engine's current charset
					// through BSx.V.
					return BSx.V(obj.w(), (((ewY) obj)).H());
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}

		[Description("Specifies the name of the EDI file to write to.")]
		[DefaultValue("")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("X12Writer")]
		public string OutputFile {
			get {
				try {
					return obj.S();
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
			set {
				try {
					obj.C(value);
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}
		
		[Description("The format of the schema file.")]
		[DefaultValue(X12writerSchemaFormats.schemaAutomatic)]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Category("X12Writer")]
		public X12writerSchemaFormats SchemaFormat {
			get {
				try {
					return (X12writerSchemaFormats)(((BdL) obj)).H();
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
			set {
				try {
					obj.S((int) value);
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}

		[Description("What to append after each segment delimiter.")]
		[DefaultValue(X12writerSuffixes.suffixNone)]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("X12Writer")]
		public X12writerSuffixes Suffix {
			get {
				try {
					return (X12writerSuffixes)obj.a();
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
			set {
				try {
					obj.a((int) value);
				}
				catch (ewr err) {
					throw new IPWorksEDIX12writerException(err);
				}
			}
		}
		#endregion

		#region Methods
		public void CompileSchema(string xsdSchema, string binSchema) {
			// Like each method below, checks the key first, then forwards to a single engine call
			// and wraps ewr errors.
			RTKCheck();
			try {
				obj.n(xsdSchema, binSchema);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		// Current config settings:
		// NodeID() As String (readonly)
		// BuildInfo() As String (readonly)
		// MajorVersion() As String (readonly)
		// LicenseInfo() As String (readonly)
		public string Config(string configurationString) {
			// Four read-only names are answered here without RTKCheck or the engine; matching is
			// exact and case-sensitive, so "nodeid" goes to the engine instead.
			if (configurationString == "NodeID") return BhC.F();
			if (configurationString == "BuildInfo") return "22.0.8797";
			if (configurationString == "MajorVersion") return "22";
			if (configurationString == "LicenseInfo") return Jai.E(61, typeof(X12writer), rtk, "");
			// A setting starting with UseFIPSCompliantAPI (case-insensitive, leading whitespace
			// ignored, '=' after position 0) first calls Jai.E(rtk), then still goes to the engine
			// like any other string.
			if (configurationString != null && configurationString.TrimStart(new char[]{ }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				Jai.E(rtk);
			}
			RTKCheck();
			try {
				// The cast to Bxq reaches the engine's TO, which handles every setting not
				// answered above.
				return (((Bxq) obj)).TO(configurationString);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void CreateFunctionalGroupFooter() {
			RTKCheck();
			try {
				obj.ic();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void CreateInterchangeFooter() {
			RTKCheck();
			try {
				obj.iV();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void CreateTransactionFooter() {
			RTKCheck();
			try {
				obj.iB();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public string DisplaySchemaInfo() {
			RTKCheck();
			try {
				return obj.JM();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void EndElement() {
			RTKCheck();
			try {
				obj.iM();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void EndSegment() {
			RTKCheck();
			try {
				obj.ii();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void Flush() {
			RTKCheck();
			try {
				obj.z();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				obj.xe(fileName);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void LoadSchemaStream(System.IO.Stream schemaStream) {
			RTKCheck();
			try {
				// The caller's stream is cast to BSi before the engine receives it.
				obj.xl((BSi)schemaStream);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void RepeatElement() {
			RTKCheck();
			try {
				obj.ie();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				obj.u();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void SetOutputStream(System.IO.Stream outputStream) {
			RTKCheck();
			try {
				// Same cast to BSi as in LoadSchemaStream, for the stream output is written to.
				obj.wx((BSi)outputStream);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void SkipComponent() {
			RTKCheck();
			try {
				obj.iN();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void SkipElement() {
			RTKCheck();
			try {
				obj.iH();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void StartElement() {
			RTKCheck();
			try {
				obj.iD();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void StartFunctionalGroupHeader() {
			RTKCheck();
			try {
				obj.it();
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void StartInterchangeHeader(string version) {
			RTKCheck();
			try {
				obj.ww(version);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void StartSegment(string segmentType) {
			RTKCheck();
			try {
				obj.wO(segmentType);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void StartTransactionHeader(string code) {
			RTKCheck();
			try {
				obj.wg(code);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void WriteComponentString(string value) {
			RTKCheck();
			try {
				obj.wM(value);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void WriteElementString(string value) {
			RTKCheck();
			try {
				obj.wj(value);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		public void WriteTransaction(string value) {
			RTKCheck();
			try {
				obj.we(value);
			}
			catch (ewr err) {
				throw new IPWorksEDIX12writerException(err);
			}
		}

		#endregion

		#region Objects
		/// <summary>
		/// The engine behind every property and method; created in the constructor and disposed in
		/// MyDispose.
		/// </summary>
		private Bxq obj;
        #endregion
        
        #region System.ComponentModel.License

		/// <summary>
		/// Set by the constructor or RuntimeLicense; read by RTKCheck, Config and the
		/// RuntimeLicense getter.
		/// </summary>
		private string rtk;
		/// <summary>
		/// Only set when LicenseManager.Validate runs in the constructor; otherwise null.
		/// </summary>
		private System.ComponentModel.License lob;
        #endregion

    }
    
	#region Extra Classes
	/// Provides data for the X12writer.Error event.
	public class X12writerErrorEventArgs : EventArgs {
		/// The error code.
		public int ErrorCode {
			get { return _ErrorCode; }
		}

		/// The error description.
		public string Description {
			get { return _Description; }
		}

		/// The character set that Error Description is encoded in.
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		#region Constructors
		public X12writerErrorEventArgs() {
		}
		#endregion
	}

	/// Provides data for the X12writer.Output event.
	public class X12writerOutputEventArgs : EventArgs {
		/// The written data.
		public byte[] OutputDataB {
			get { return _OutputDataB; }
		}

		/// The written data.
		public string OutputData {
			// Decodes on each read with the charset captured when the event fired.
			get { return BSx.V(OutputDataB, Charset); }
		}

		/// The character set that the written data is encoded in.
		internal string Charset = null;
		internal byte[] _OutputDataB = null;

		#region Constructors
		public X12writerOutputEventArgs() {
		}
		#endregion
	}

	/// Provides data for the X12writer.Warning event.
	public class X12writerWarningEventArgs : EventArgs {
		/// List of available warning codes.
		public int WarnCode {
			get { return _WarnCode; }
		}

		/// Message.
		public string Message {
			get { return _Message; }
		}

		/// Number.
		public int SegmentNumber {
			get { return _SegmentNumber; }
		}

		/// Tag.
		public string SegmentTag {
			get { return _SegmentTag; }
		}

		/// Segment error code.
		public string SegmentErrorCode {
			get { return _SegmentErrorCode; }
		}

		/// Element error code.
		public string ElementErrorCode {
			get { return _ElementErrorCode; }
		}

		/// Element position.
		public int ElementPosition {
			get { return _ElementPosition; }
		}

		internal string Charset = null;
		internal int _WarnCode = 0;
		internal string _Message = null;
		internal int _SegmentNumber = 0;
		internal string _SegmentTag = null;
		internal string _SegmentErrorCode = null;
		internal string _ElementErrorCode = null;
		internal int _ElementPosition = 0;

		#region Constructors
		public X12writerWarningEventArgs() {
		}
		#endregion
	}

	[Serializable]
	public class IPWorksEDIX12writerException : IPWorksEDIException {
		public IPWorksEDIX12writerException() {}
		public IPWorksEDIX12writerException(string msg) : base(msg) {}
		public IPWorksEDIX12writerException(string msg, Exception e) : base(msg, e) {}
		protected IPWorksEDIX12writerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
		[System.Security.SecurityCritical]
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
			base.GetObjectData(info, context);
		}
		/// <summary>
		/// Builds the public exception from the engine's ewr; every wrapping catch in X12writer
		/// uses this.
		/// </summary>
		internal IPWorksEDIX12writerException(ewr e) : base(e) {}
	}

	/// <summary>
	/// Same flow as X12validatorExtraValues, but for X12writer and with the same argument 61 that
	/// RuntimeLicense and RTKCheck pass to Jai.
	/// </summary>
	internal sealed class X12writerExtraValues : System.ComponentModel.LicenseProvider {

		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			JaN lic = null;
			if (context == null) return null;
			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				string key = null;
				try {
					// A SecurityException while reading the saved key is ignored and treated as no
					// key.
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException ex1) {
				}
				if (key != null) {
					lic = new JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// The saved key is copied into the instance so RTKCheck and Config see it.
					X12writer c = (X12writer)instance;
					c.RuntimeLicense = key;
				}
				if (lic != null)
					return lic;
			}
			if (lic == null) {
				string key = null;
				int oem = 0;
				try {
					key = Jai.o(61, type, ref oem);
				} catch (Exception ex2) {
				}
				// The key is saved only when Jai.o returns one; a failure there is swallowed.
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			// Reached outside runtime or when no key was saved; the result is still a non-null
			// license built from null.
			return new JaN(null);
		}
    
	}
	#endregion

}
