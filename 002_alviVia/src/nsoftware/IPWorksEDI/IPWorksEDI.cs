/*
 * Wraps a BwK parser in a designer-friendly Component that reads Cargo-IMP messages, adding
 * license checks, event dispatch and exception translation. The constructor builds BwK with this
 * component and a shared lock object, then either checks an explicit runtime key or goes through
 * LicenseManager, which uses CargoreaderExtraValues. Properties and methods forward to BwK and
 * rethrow its ewr errors as IPWorksEDICargoreaderException, and most methods run RTKCheck first.
 * FireError and FireResolveSchema raise the events either on the calling thread or posted to the
 * InvokeThrough context while the caller waits.
 */
using System;
using System.Threading;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.IO;
using System.Security.Permissions;
using alviVia;
namespace nsoftware.IPWorksEDI {
	/// <summary>Thrown when IPWorks EDI encounters an error.</summary>
	[System.Serializable()]
	public class IPWorksEDICargoreaderException : IPWorksEDIException {
		
		public IPWorksEDICargoreaderException() {}

		public IPWorksEDICargoreaderException(string msg): base (msg) {}

		public IPWorksEDICargoreaderException(string msg, Exception e): base (msg, e) {}

		protected IPWorksEDICargoreaderException(SerializationInfo info, StreamingContext context): base (info, context) {}

		[System.Security.SecurityCritical]
		override public void GetObjectData(SerializationInfo info, StreamingContext context) {
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// The catch blocks in Cargoreader use this constructor to rethrow an ewr failure as this
		/// exception type.
		/// </summary>
		internal IPWorksEDICargoreaderException(ewr e) : base(e) {}
	}

	/// <summary>
	/// The details of an error in Cargoreader.
	/// </summary>
	public class CargoreaderErrorEventArgs : EventArgs {
		/// <summary>Code that indicates the type of error that occurred.</summary>
		public int ErrorCode {
			get { return this._ErrorCode; }
		}
		/// <summary>Description of the error.</summary>
		public string Description {
			get { return this._Description; }
		}

		/// <summary>
		/// FireError fills this from the parser's H() result; ReportEventError leaves it null.
		/// </summary>
		internal string Charset = null;
		internal int _ErrorCode = 0;
		internal string _Description = null;

		public CargoreaderErrorEventArgs() {}
	}

	/// <summary>
	/// Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.
	/// </summary>
	public class CargoreaderResolveSchemaEventArgs : EventArgs {
		/// <summary>The message identifier.</summary>
		public string MessageIdentifier {
			get { return this._MessageIdentifier; }
		}
		/// <summary>The message version.</summary>
		public string Version {
			get { return this._Version; }
		}

		internal string Charset = null;
		internal string _MessageIdentifier = null;
		internal string _Version = null;

		public CargoreaderResolveSchemaEventArgs() {}
	}

	/// <summary>The Cargoreader component is used to parse Cargo-Imp messages.</summary>
	[LicenseProvider(typeof(CargoreaderExtraValues))]
	[DefaultEvent("OnResolveSchema")]
	public class Cargoreader : Component, BLq, BLf {
		/// <summary>
		/// Passed to LockContext and UnlockContext so that only this code can unlock LicenseManager
		/// while the temporary Jat context is installed.
		/// </summary>
		private static readonly object licenseManagerLock = new object();
		private static object GetHttpContext() {
			// Returns httpCtx if it is set, otherwise GetHttpContextBase(); any exception in
			// either becomes null.
			try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
		}
		private static object GetHttpContextBase()
		{
			return null;
		}
		private static object httpCtx = null;

		public delegate void OnErrorHandler(object sender, CargoreaderErrorEventArgs e);
		public delegate void OnResolveSchemaHandler(object sender, CargoreaderResolveSchemaEventArgs e);

		/// <summary>
		/// The BwK instance that every property and method forwards to; it is created with this
		/// component and syncObj.
		/// </summary>
		private BwK obj;
		/// <summary>
		/// Shared with BwK and locked by InvokeEvent for the whole posted call.
		/// </summary>
		private object syncObj;
		private string rtk;
		/// <summary>
		/// The license returned by LicenseManager.Validate; MyDispose releases it.
		/// </summary>
		private System.ComponentModel.License lob;

		public Cargoreader() : this(null, null) {}
		public Cargoreader(string rtk) : this(null, rtk) {}
		public Cargoreader(IContainer container) : this(container, null) {}
		/// <summary>
		/// Makes RTKCheck pass rtk to Jai.u only once per instance.
		/// </summary>
		private bool rtk_pass = false;
		public Cargoreader(IContainer container, string rtk) {
			if (container != null)
				container.Add(this);
			// An ewr raised during setup is swallowed, so construction goes on to licensing.
			try {
				this.syncObj = new object();
				this.obj = new BwK(this, this.syncObj);
				((ewY)obj).u("IPWorksEDI");
				obj.E("8797");
				obj.u("");
			} catch (ewr) {}
			// With an explicit key, it is checked at once. In a web context at runtime, validation
			// runs under a temporary Jat context and its errors are ignored. Otherwise
			// LicenseManager.Validate throws LicenseException on failure and the result is kept in
			// lob.
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking on the LicenseManager type serializes swapping the process-wide
				// CurrentContext, and the finally block always restores the previous context and
				// unlocks.
				lock (typeof(LicenseManager)) {
					LicenseContext licenseContext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new Jat();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Cargoreader), this);
					} catch (Exception) {
					} finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = licenseContext;
					}
				}
			} else {
				this.lob = LicenseManager.Validate(typeof(Cargoreader), this);
			}
		}

		#region Properties
		/// <summary>This shows the dialog box that displays information about the component.</summary>
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutCargoreaderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		[DefaultValue("")]
		[Category("CargoReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public string RuntimeLicense {
			get {
				// A cached non-empty key is returned as is. Otherwise Jai.o is asked once and its
				// result is cached, and a failure yields an empty string.
				if (this.rtk != null && this.rtk.Length > 0) return this.rtk;
				try {
					int res = 0;
					this.rtk = Jai.o(60, typeof(Cargoreader), ref res);
				} catch (Exception) {}
				return this.rtk ?? "";
			}
			set {
				// Null and empty values are ignored. "-" first sets rtk to "-" and is then cleared
				// to null, so the getter derives the key again.
				if (value != null && value.Length > 0)
					this.rtk = value;
				if (value == "-") this.rtk = null;
			}
		}
		#endregion Properties

		//Private functions
		private void RTKCheck() {
			if (!rtk_pass) {
				Jai.u(60, typeof(Cargoreader), rtk);
				rtk_pass = true;
			}
		}
		
		/// <summary>
		/// The parser is disposed but obj keeps its reference; lob is nulled so a second call does
		/// not dispose it twice.
		/// </summary>
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null)
				obj.Dispose();
		}
		protected override void Dispose(bool disposing) {
			try { MyDispose(); } finally { base.Dispose(disposing); }
		}

		#region Events
		/// <summary>Information about errors during data delivery.</summary>
		[Description("Information about errors during data delivery.")]
		public event Cargoreader.OnErrorHandler OnError;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError != null) {
				CargoreaderErrorEventArgs e = new CargoreaderErrorEventArgs();
				e.Charset = ((ewY)(object)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
					// When InvokeThrough is set and the caller is not already in that context, the
					// handler is marshalled through InvokeEvent. Otherwise it runs synchronously
					// on this thread.
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnError, e);
					} else OnError(this, e);
				} catch (Exception ex) {
					// A handler exception is wrapped as an ewr with code -1 and passed to obj.TT
					// instead of propagating to the caller.
					ewr je__ = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
					obj.TT(je__);
				}
			}
		}

		/// <summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
		[
		Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
		public event Cargoreader.OnResolveSchemaHandler OnResolveSchema;

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(string messageIdentifier, string version) {
			if (OnResolveSchema != null) {
				CargoreaderResolveSchemaEventArgs e = new CargoreaderResolveSchemaEventArgs();
				e.Charset = ((ewY)(object)obj).H();
				e._MessageIdentifier = messageIdentifier;
				e._Version = version;
				try {
					if (invoker != null && invoker != SynchronizationContext.Current) {
						InvokeEvent(OnResolveSchema, e);
					} else OnResolveSchema(this, e);
				} catch (Exception ex) {
					ewr je__ = new ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
					// Unlike FireError, a failing ResolveSchema handler is also reported through
					// OnError before being passed to obj.TT.
					ReportEventError(je__);
					obj.TT(je__);
				}
			}
		}

		/// <summary>
		/// Raises OnError directly on the current thread, bypassing InvokeThrough. The code and
		/// text come from ce.E() and ce.P().
		/// </summary>
		private void ReportEventError(ewr ce) {
			if (OnError != null) {
				CargoreaderErrorEventArgs e = new CargoreaderErrorEventArgs();
				e._ErrorCode = ce.E();
				e._Description = ce.P();
				OnError(this, e);
			}
		}

		private SynchronizationContext invoker;
		/// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[Browsable(true)]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get {
				return invoker;
			}
			set {
				invoker = value;
			}
		}

		/// <summary>
		/// Holds syncObj, posts the call to the invoker, and waits until the callback finishes. An
		/// exception thrown by the handler arrives wrapped in TargetInvocationException, so its
		/// inner exception is captured and rethrown here.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
		{
			lock (syncObj)
			{
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(new SendOrPostCallback((obj) =>
        		{
            		try 
            		{
                		onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
            		}
            		catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
            		finally
            		{
                		// Set in finally so the wait loop ends even when the handler throws.
                		finished = true;
            		}
				}), null);
				while (!finished)
            	{
                	// Repeats ewz.F(syncObj, 10) until the posted callback sets finished.
                	ewz.F(syncObj, 10);
            	}
				if (handlerError != null) throw handlerError;
			}
		}
		#endregion Events
		#region Public Properties
		/// <summary>Gets or sets an object that can be used to synchronize access to this component.
		/// </summary>
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object SyncRoot {
			get
			{
				return ((ewY)(object)obj).M();
			}
			set
			{
				obj.Tl(value);
			}
		}

		/// <summary>A collection of errors that occurred when parsing the Cargo-IMP messages.</summary>
		[Description("A collection of errors that occurred when parsing the Cargo-IMP messages.")]
		[Browsable(false)]
		[Category("CargoReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CargoErrorList Errors {
			get {
				try {
					// Each get builds a new CargoErrorList over obj.g(), so repeated reads give
					// separate wrapper objects.
					return new CargoErrorList(obj.g(), true);
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
		}

		/// <summary>The data to parse.</summary>
		/// <remarks>
		/// This property holds Cargo-IMP messages that will be parsed by the Parse method.
		/// </remarks>
		[DefaultValue("")]
		[Description("The data to parse.")]
		[Browsable(true)]
		[Category("CargoReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public string InputData {
			get {
				try {
					return obj.n();
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
			set {
				try {
					obj.u(value);
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
		}

		/// <summary>The file to parse.</summary>
		[Browsable(false)]
		[DefaultValue("")]
		[Description("The file to parse.")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("CargoReader")]
		public string InputFile {
			get {
				try {
					return obj.S();
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
			set {
				try {
					obj.Y(value);
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
		}

		/// <summary>Collection of values after parsing the Cargo-Imp messages.</summary>
		[Browsable(false)]
		[Description("Collection of values after parsing the Cargo-Imp messages.")]
		[Category("CargoReader")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public CargoValueList Values {
			get {
				try {
					return new CargoValueList(obj.q(), true);
				} catch (ewr jex) {
					throw new IPWorksEDICargoreaderException(jex);
				}
			}
		}

		#endregion Properties
		#region Public Methods
		/// <summary>Sets, or retrieves, one of several component configurations which are primarily diagnostic and/or provisional.</summary>
		/// <param name="configurationString">Configuration option to process.</param>
		public string Config(string configurationString) {
			// NodeID, BuildInfo, MajorVersion and LicenseInfo are answered locally and return
			// before RTKCheck. For a value such as "UseFIPSCompliantAPI=true", IndexOf('=') is 19,
			// which is greater than 0, so Jai.E(rtk) is called and the string still falls through
			// to obj.TO.
			if (configurationString == "NodeID")
				return BhC.F();
			else if (configurationString == "BuildInfo")
				return "22.0.8797";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return Jai.E(60, typeof(Cargoreader), rtk, "");
			else if (configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
				Jai.E(rtk);
			RTKCheck();
			try {
				return obj.TO(configurationString);
			} catch (ewr jex) {
				throw new IPWorksEDICargoreaderException(jex);
			}
		}

		/// <summary>Load a schema to use for parsing when the schema needed can be specified before the message is found.</summary>
		/// <param name="fileName">The name of the file containing the schema to use.</param>
		public void LoadSchema(string fileName) {
			// The schema is loaded by BwK through D(fileName); only ewr failures are converted.
			RTKCheck();
			try {
				obj.D(fileName);
			} catch (ewr jex) {
				throw new IPWorksEDICargoreaderException(jex);
			}
		}

		/// <summary>Parses a Cargo-Imp message.</summary>
		public void Parse() {
			RTKCheck();
			try {
				// BwK parses the current input source through a(); its ewr errors become
				// IPWorksEDICargoreaderException.
				obj.a();
			} catch (ewr jex) {
				throw new IPWorksEDICargoreaderException(jex);
			}
		}

		/// <summary>Resets the state of the component.</summary>
		public void Reset() {
			RTKCheck();
			try {
				// Clears the parser state through fh(), after the same RTKCheck as the other
				// methods.
				obj.fh();
			} catch (ewr jex) {
				throw new IPWorksEDICargoreaderException(jex);
			}
		}

		/// <summary>Sets the input source using a Stream object.</summary>
		/// <param name="inputStream">The stream to set as input.</param>
		public void SetInputStream(Stream inputStream) {
			RTKCheck();
			try {
				// The stream is cast to BSi before being handed to the parser. Only ewr errors are
				// translated, so a failed cast surfaces as the runtime's own exception.
				obj.o((BSi) inputStream);
			} catch (ewr jex) {
				throw new IPWorksEDICargoreaderException(jex);
			}
		}


		#endregion Methods

	}

	/// <summary>
	/// LicenseManager calls this provider for Cargoreader. A null context yields no license. At
	/// runtime, a saved key produces a JaN built from the key's bytes plus a trailing NUL, and the
	/// key is copied into the instance's RuntimeLicense. With no saved key, or outside runtime
	/// mode, a key is derived with Jai.o, saved into the context when non-null, and JaN(null) is
	/// returned.
	/// </summary>
	internal sealed class CargoreaderExtraValues : LicenseProvider {
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
			JaN nokLicense = null;
			if (context == null)
				return null;
			if (context.UsageMode == LicenseUsageMode.Runtime) {
				string key = null;
				try {
					key = context.GetSavedLicenseKey(type, null);
				} catch (System.Security.SecurityException) {}
				if (key != null) {
					nokLicense = new JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
					// Assumes the instance being licensed is a Cargoreader; this holds for the
					// Validate calls in the constructor above.
					Cargoreader c = (Cargoreader)instance;
					c.RuntimeLicense = key;
				}
				if (nokLicense != null)
					return nokLicense;
			}
			if (nokLicense == null) {
				string key = null;
				int res = 0;
				try {
					key = Jai.o(60, type, ref res);
				} catch (Exception) { }
				if (key != null)
					context.SetSavedLicenseKey(type, key);
			}
			return new JaN(null);
		}
	}
}
