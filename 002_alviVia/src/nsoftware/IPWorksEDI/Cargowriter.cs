/*
 * Exposes an internal writer object, obj, as a designer-friendly component. Output can go to a
 * string, to a file (with an overwrite flag) or to a stream, and the component also loads schemas
 * and runs Write, Finish and Reset. Each ewr thrown by obj is rethrown as
 * IPWorksEDICargowriterException. The constructor creates obj together with the shared syncObj
 * lock. FireError, FireOutput and FireResolveSchema either raise their event directly or marshal
 * it through InvokeThrough and block until the handler returns. The action methods run RTKCheck
 * first, and Dispose releases the license and obj before the base Component cleanup.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// LicenseManager.Validate looks up licenses for this type through the CargowriterExtraValues
	/// provider named here.
	/// </summary>
	[LicenseProvider(typeof(CargowriterExtraValues))]
	[DefaultEvent("OnResolveSchema")]
	public class Cargowriter : Component, alviVia.BLo, alviVia.BLf {
		/// <summary>
		/// The constructor passes this key to LicenseManager.LockContext and UnlockContext, so
		/// while the temporary context is installed only code holding this key can change
		/// CurrentContext.
		/// </summary>
		private static readonly System.Object licenseManagerLock = new System.Object();


		static object httpCtx;
		/// <summary>
		/// Returns httpCtx when it is non-null, otherwise GetHttpContextBase's result, which is
		/// null. Any exception also yields null, so the constructor's web-context branch runs only
		/// when httpCtx holds a value.
		/// </summary>
		static object GetHttpContext() 
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		} 

		static object GetHttpContextBase() { return null; } 
		/// <summary>
		/// Every property and method of the component delegates to this object, which the
		/// constructor creates with this component and syncObj.
		/// </summary>
		private alviVia.Bwr obj;
		/// <summary>
		/// Shared with obj. InvokeEvent holds it for the whole time it waits on a posted handler.
		/// </summary>
		private System.Object syncObj;
		/// <summary>
		/// Runtime key that reaches the license checks. It is set by the constructor, the
		/// RuntimeLicense setter or the license provider.
		/// </summary>
		private string rtk;
		/// <summary>
		/// License from LicenseManager.Validate on the ordinary constructor path. It stays null on
		/// the other two paths.
		/// </summary>
		private System.ComponentModel.License lob;
		
		/* Begin Event Stuff */
		
		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, CargowriterErrorEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, String description) {
			if (OnError == null) return;
			CargowriterErrorEventArgs e = new CargowriterErrorEventArgs();
			e.Charset = obj.H();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				// A handler is marshalled only when InvokeThrough is set and differs from the
				// caller's context. When both are the same, the handler runs directly, which
				// avoids posting to the current context and then blocking on it.
				if (invoker != null && !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnError, e);
					return;
				}
				OnError(this, e);
			}
			catch (System.Exception ex) {
				alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.TT(ce);
			}
		}

		[Description("Fires whenever a segment is complete.")]
		public event OnOutputHandler OnOutput;
		public delegate void OnOutputHandler(object sender, CargowriterOutputEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOutput(byte[] outputData) {
			if (OnOutput == null) return;
			CargowriterOutputEventArgs e = new CargowriterOutputEventArgs();
			e.Charset = obj.H();
			e._OutputDataB = outputData;
			try {
				if (invoker != null && !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnOutput, e);
					return;
				}
				OnOutput(this, e);
			}
			catch (System.Exception ex) {
				alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
				ReportEventError(ce);
				obj.TT(ce);
			}
		}

		[Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
		public event OnResolveSchemaHandler OnResolveSchema;
		public delegate void OnResolveSchemaHandler(object sender, CargowriterResolveSchemaEventArgs e);
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireResolveSchema(String messageIdentifier, String version) {
			if (OnResolveSchema == null) return;
			CargowriterResolveSchemaEventArgs e = new CargowriterResolveSchemaEventArgs();
			e.Charset = obj.H();
			e._MessageIdentifier = messageIdentifier;
			e._Version = version;
			try {
				if (invoker != null && !object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
					InvokeEvent(OnResolveSchema, e);
					return;
				}
				OnResolveSchema(this, e);
			}
			catch (System.Exception ex) {
				alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
				ReportEventError(ce);
				obj.TT(ce);
			}
		}

		/// <summary>
		/// Raises OnError on the calling thread, bypassing InvokeThrough, with the code and text
		/// taken from the wrapped exception. Charset stays null. An exception thrown here escapes
		/// the calling Fire method's catch block.
		/// </summary>
		private void ReportEventError(alviVia.ewr ce) {
			if (OnError == null) return;
			CargowriterErrorEventArgs e = new CargowriterErrorEventArgs();
			e._ErrorCode = ce.E();
			e._Description = ce.P();
			OnError(this, e);
		}
		
		/* End Event Stuff */
		
		/* Begin Invoke Stuff */
		
		SynchronizationContext invoker;
		[Browsable(true)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		[DefaultValue(null)]
		public SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		/// <summary>
		/// Posts the handler to invoker and loops calling ewz.F(syncObj, 10) until the posted
		/// delegate sets finished. The finally block sets that flag even when the handler throws. A
		/// TargetInvocationException is unwrapped and its inner exception is rethrown on the
		/// calling thread, so the Fire method's catch handles it as if the handler had run
		/// directly.
		/// </summary>
		private void InvokeEvent(Delegate onEventDelegate, Object onEventArgs) {
			lock (syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(this, onEventArgs);
					}
					catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
					finally {
						finished = true;
					}
				}, null);
				while (!finished) {
					alviVia.ewz.F(syncObj, 10);
				}
				if (handlerError != null) throw handlerError;
			}
		}

		/* End Invoke Stuff */

		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.IPWorksEDI.AboutCargowriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[Description("Information about the component. Click to visit the product web page.")]
		[DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
		public string About {
			// The setter discards every value.
			get { return "IPWorks EDI 2022 [Build 8797]"; } set {}
		}

		/* Begin Constructor & Destructor */
		
		public Cargowriter() : this(null, (string)null) {}
		
		public Cargowriter(string rtk) : this(null, rtk) {}
		
		public Cargowriter(System.ComponentModel.IContainer container) : this(container, (string)null) {}
		
		private bool rtk_pass = false;
		/// <summary>
		/// Adds the component to the container before building obj; an ewr thrown during that setup
		/// is swallowed. A non-null key is checked at once by RTKCheck. At runtime with a web
		/// context, validation runs under a temporary alviVia.Jat context, ignores errors and
		/// restores the old context in finally. Otherwise Validate's License is kept in lob, and
		/// Validate throws LicenseException if none is granted.
		/// </summary>
		public Cargowriter(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			try {
				syncObj = new System.Object();
				obj = new alviVia.Bwr(this, syncObj);
				obj.u("IPWorksEDI");
				obj.E("8797");
				// The Overwrite setter makes the same call, so Overwrite starts false, which
				// matches its DefaultValue.
				obj.a(false);
			} catch (alviVia.ewr) { }
			if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			}
			else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
				// Locking the LicenseManager type keeps two constructors from interleaving their
				// swaps of CurrentContext.
				lock (typeof(System.ComponentModel.LicenseManager)) {
					System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
					try {
						System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
						System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.Validate(typeof(Cargowriter), this);
					} catch (Exception) {
					} finally {
						System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
						System.ComponentModel.LicenseManager.CurrentContext = oldContext;
					}
				}
			} else lob = System.ComponentModel.LicenseManager.Validate(typeof(Cargowriter), this);
		}



		[Category("CargoWriter")]
		[DefaultValue("")]
		[Description("Contains the output data.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OutputData {
			// The accessors and methods that follow share one pattern: delegate to obj and rethrow
			// any ewr as IPWorksEDICargowriterException.
			get {
				try {
					return obj.Js();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
			set {
				try {
					obj.o(value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
		}

		[Category("CargoWriter")]
		[DefaultValue("")]
		[Description("Specifies the name of the file to write to.")]
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OutputFile {
			get {
				try {
					return obj.Jc();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
			set {
				try {
					obj.w(value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
		}

		[Category("CargoWriter")]
		[DefaultValue(false)]
		[Description("Whether to overwrite the file.")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public bool Overwrite {
			get {
				try {
					return obj.fZ();
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
			set {
				try {
					obj.a(value);
				}
				catch (alviVia.ewr ex) {
					throw new IPWorksEDICargowriterException(ex);
				}
			}
		}

		/// <summary>
		/// The four fixed keys are answered before RTKCheck. A setting that begins with
		/// UseFIPSCompliantAPI (case-insensitive, leading whitespace trimmed) and has '=' after
		/// position 0 first calls Jai.E with rtk. For example, "usefipscompliantapi=true" has '='
		/// at index 19, so it takes that branch. A null string skips these checks and goes to
		/// RTKCheck and obj.
		/// </summary>
		public string Config(string configurationString) {
			if (configurationString == "NodeID") return alviVia.BhC.F();
  else if (configurationString == "BuildInfo") return "22.0.8797";
  else if (configurationString == "MajorVersion") return "22";
  else if (configurationString == "LicenseInfo") return alviVia.Jai.E(61, typeof(Cargowriter), rtk, "");
			if (configurationString != null && configurationString.TrimStart(new char[0] { }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
				alviVia.Jai.E(rtk);
			}
			RTKCheck();
			try {
				return obj.TO(configurationString);
			} catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException (ex);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[DefaultValue("")]
		[Category("CargoWriter")]
		[Description("Runtime license key (derived automatically from the development license).")]
		[Browsable(false)]
		public string RuntimeLicense { get {
				if (((rtk != null) && (rtk.Length > 0)))
					return rtk;
				try {
					int i = 0;
					rtk = alviVia.Jai.o(61, typeof(Cargowriter), ref i);
				} catch (Exception) { }
				return (rtk == null ) ? "" : rtk;
			}
			// A null or empty value leaves rtk unchanged. "-" is non-empty, so it is first stored
			// and then cleared to null.
			set {
				if ((value != null) && (value.Length > 0)) {
					rtk = value;
				}
				if (value == "-") rtk = null;
			}
		}
		/// <summary>
		/// rtk_pass is set only after Jai.u returns, so if that call throws, the check runs again
		/// on the next call.
		/// </summary>
		private void RTKCheck() {
			if (!rtk_pass) {
				alviVia.Jai.u(61, typeof(Cargowriter), rtk);
				rtk_pass = true;
			}
		}

		private void MyDispose() {
			// lob is nulled so a second Dispose skips it.
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}

		/// <summary>
		/// base.Dispose runs in finally, so removal from the container and the Disposed event still
		/// happen when MyDispose throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
			}
			finally {
				base.Dispose(disposing);
			}
		}
		
		/* End Constructor & Destructor */
		
		/* Begin Methods */
		public void Finish() {
			RTKCheck();
			try {
				obj.Jb();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException(ex);
			}
		}

		public void LoadSchema(string fileName) {
			RTKCheck();
			try {
				obj.D(fileName);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException(ex);
			}
		}

		public void Reset() {
			RTKCheck();
			try {
				obj.fh();
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException(ex);
			}
		}

		/// <summary>
		/// A Stream that is not an alviVia.BSi makes the cast throw InvalidCastException. That
		/// exception is not an ewr, so it escapes without being wrapped.
		/// </summary>
		public void SetOutputStream(System.IO.Stream outputStream) {
			RTKCheck();
			try {
				// The stream is passed on through a cast to alviVia.BSi.
				obj.n((alviVia.BSi)outputStream);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException(ex);
			}
		}

		public void Write(string name, string value) {
			RTKCheck();
			try {
				obj.B(name, value);
			}
			catch (alviVia.ewr ex) {
				throw new IPWorksEDICargowriterException(ex);
			}
		}
		
		/* End Methods */
		
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		[Browsable(false)]
		public object SyncRoot {
			// The setter replaces the object held by obj and leaves this component's syncObj field
			// unchanged.
			get { return obj.M(); }
			set { obj.Tl(value); }
		}
	} // Closes class 
	
	/// <summary>
	/// LicenseManager uses this provider when validating Cargowriter.
	/// </summary>
	sealed class CargowriterExtraValues : System.ComponentModel.LicenseProvider {

		/// <summary>
		/// A null context yields null. At runtime, a key saved in the context is encoded with a
		/// trailing NUL using Encoding.Default, copied into the instance's RuntimeLicense and
		/// returned. The instance is cast to Cargowriter.
		/// </summary>
		public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, Object instance, bool allowExceptions) {
			alviVia.JaN lic = null;
			if (context == null) return null;

			if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				String key = null;
				try { key = context.GetSavedLicenseKey(type, null); } catch (System.Security.SecurityException) { }
				if (key != null) {
					lic = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
					Cargowriter ctrl = (Cargowriter)instance;
					ctrl.RuntimeLicense = key;
				}
				if (lic != null) return lic;
			}

			// This is reached at design time, or at runtime when no key was saved.
			// SetSavedLicenseKey records the key so that GetSavedLicenseKey can return it at
			// runtime. Both of these paths return a JaN built from null.
			if (lic == null) {
				String key = null;
				int lkind = 0;
				try{ key = alviVia.Jai.o(61, type, ref lkind); } catch (Exception) { }
				if (key != null) context.SetSavedLicenseKey(type, key);
			}
			return new alviVia.JaN(null);
		}	
	} // Closes CargowriterExtraValues
} // Closes namespace
