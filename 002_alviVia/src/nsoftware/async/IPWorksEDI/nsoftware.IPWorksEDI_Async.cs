using nsoftware.@async.IPWorksEDI;
using alviVia;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
#if !WINCE
#pragma warning disable 1591
#region nsoftware.async.IPWorksEDI
namespace nsoftware.async.IPWorksEDI {
	/// <summary>
	///   The VDAWriter component generates VDA and custom formatted flat files.
	/// </summary>
	[DefaultEvent("OnWarning")]
	[LicenseProvider(typeof(nsoftware.async.IPWorksEDI.VdawriterExtraValues))]
	public class Vdawriter : System.ComponentModel.Component, Jga, Jdz {
		private Jwi obj;
		private object syncObj; // sync lock object
		private static object GetHttpContext() {
			try { return (httpCtx ?? GetHttpContextBase()); } catch { return null; }
		}
		private static object httpCtx = null;
		private static object GetHttpContextBase() {
			return null;
		}
		
		private static readonly object licenseManagerLock = new object();
		// This will check if the exception is caused by a task that has been 
		// canceled and rethrows the original TaskCanceledException.
		private void CheckCancelException(Exception e) {
			if (e == null) return;
			if (e is System.Threading.Tasks.TaskCanceledException) throw e;
			CheckCancelException(e.InnerException);
		}
		public Vdawriter() : this((System.ComponentModel.IContainer)null, (string)null) { }
		public Vdawriter(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
		public Vdawriter(System.ComponentModel.IContainer container) : this(container, (string)null) { }
		
		
		
		bool disposed = false;
		bool rtk_pass = false;
		readonly System.Threading.SemaphoreSlim CompileSchemaGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim CreateFunctionalGroupFooterGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim CreateInterchangeFooterGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim CreateTransactionFooterGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim DisplaySchemaInfoGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim EndElementGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim EndSegmentGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim FlushGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim LoadSchemaStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim RepeatElementGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim SkipComponentGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim SkipElementGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim StartElementGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim StartFunctionalGroupHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim StartInterchangeHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim StartSegmentGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim StartTransactionHeaderGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim WriteComponentStringGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim WriteElementStringGuard = new System.Threading.SemaphoreSlim(1,1);
		readonly System.Threading.SemaphoreSlim WriteTransactionGuard = new System.Threading.SemaphoreSlim(1,1);

		public Vdawriter(System.ComponentModel.IContainer container, string rtk) {
			if (container != null) container.Add(this);
			
			// initialize ipworks

			try {
				syncObj = new object();
				obj = new Jwi(this, syncObj);
				obj.E("IPWorksEDI");
				obj.C("8797");
				obj.g(0);
				obj.H("");
				obj.Y(0);
			} catch (Jqo ipe) {
			}

			if (JY.F()) {
				rtk_pass = true;
			} else if (rtk != null) {
				this.rtk = rtk;
				RTKCheck();
			} else if (Vdawriter.GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
				lock(typeof(LicenseManager)) {
					System.ComponentModel.LicenseContext vcontext = LicenseManager.CurrentContext;
					try {
						LicenseManager.CurrentContext = new alviVia.e();
						LicenseManager.LockContext(licenseManagerLock);
						LicenseManager.Validate(typeof(Vdawriter), this);
					} catch (System.Exception) {
					}
					finally {
						LicenseManager.UnlockContext(licenseManagerLock);
						LicenseManager.CurrentContext = vcontext;
					}
				}
			} else {
				this.lob = LicenseManager.Validate(typeof(Vdawriter), this);
			}
		}
		
		#region Runtime Key
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Description("Runtime license key (derived automatically from the development license).")]
		[DefaultValue("")]
		[Category("VDAWriter")]
		public string RuntimeLicense {
			get {
				if (rtk != null && rtk.Length > 0) return rtk;
				try {
					int code = 0;
					rtk = M.G(70, typeof(Vdawriter), ref code);
				} catch (System.Exception e) {
				}
				return (rtk ?? "");
			}
			set {
				if ((value != null) && (value.Length > 0))
					rtk = value;
				if (value == "-") rtk=null;
			}
		}
		private string rtk;
		private void RTKCheck() {		
			if (!rtk_pass) {
				M.k(70, typeof(Vdawriter), rtk);
				rtk_pass = true;
			}
		}
		#endregion
		
		private void MyDispose() {
			if (lob != null) {
				lob.Dispose();
				lob = null;
			}
			if (obj != null) obj.Dispose();
		}
		
		System.ComponentModel.License lob;
		
		#region Component Members
		[DefaultValue("IPWorks EDI 2022 - www.vendor.example")]
		[Description("Information about the component. Click to visit the product web page.")]
		[ParenthesizePropertyName(true)]
		[Editor("nsoftware.async.IPWorksEDI.AboutVdawriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		public string About {
			get { return "IPWorks EDI 2022 [Build 8797]"; }
			set { }
		}

		protected override void Dispose(bool disposing) {
			try {
				MyDispose();
				if (!disposed) {
					disposed = true;
					this.CompileSchemaGuard.Dispose();
					this.ConfigGuard.Dispose();
					this.CreateFunctionalGroupFooterGuard.Dispose();
					this.CreateInterchangeFooterGuard.Dispose();
					this.CreateTransactionFooterGuard.Dispose();
					this.DisplaySchemaInfoGuard.Dispose();
					this.EndElementGuard.Dispose();
					this.EndSegmentGuard.Dispose();
					this.FlushGuard.Dispose();
					this.LoadSchemaGuard.Dispose();
					this.LoadSchemaStreamGuard.Dispose();
					this.RepeatElementGuard.Dispose();
					this.ResetGuard.Dispose();
					this.SetOutputStreamGuard.Dispose();
					this.SkipComponentGuard.Dispose();
					this.SkipElementGuard.Dispose();
					this.StartElementGuard.Dispose();
					this.StartFunctionalGroupHeaderGuard.Dispose();
					this.StartInterchangeHeaderGuard.Dispose();
					this.StartSegmentGuard.Dispose();
					this.StartTransactionHeaderGuard.Dispose();
					this.WriteComponentStringGuard.Dispose();
					this.WriteElementStringGuard.Dispose();
					this.WriteTransactionGuard.Dispose();
				}
			} finally {
				base.Dispose(disposing);
			}
		}

		#endregion
		
		#region Events
			
		/// <summary>
		///   Fires when information is available about errors during data delivery.
		/// </summary>
		/// <remarks>
		///   The ErrorCode indicates an error code and the Description contains a textual description
		///   of the error.
		/// </remarks>
		[Description("Information about errors during data delivery.")]
		public event System.EventHandler<VdawriterErrorEventArgs> OnError;
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireError(int errorCode, string description) {
			if (OnError == null) return;
			VdawriterErrorEventArgs e = new VdawriterErrorEventArgs();
			e.@Charset = ((JY)obj).j();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					InvokeEvent(OnError, e);
				else
					this.OnError(this, e);
			} catch(System.Exception ex) {
				Jqo be = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				obj.N(be);
			}
		}
		
		/// <summary>
		///   Fires whenever a segment is complete.
		/// </summary>
		[Description("Fires whenever a segment is complete.")]
		public event System.EventHandler<VdawriterOutputEventArgs> OnOutput;
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireOutput(byte[] outputData) {
			if (OnOutput == null) return;
			VdawriterOutputEventArgs e = new VdawriterOutputEventArgs();
			e.@Charset = ((JY)obj).j();
			e._OutputDataB = outputData;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					InvokeEvent(OnOutput, e);
				else
					this.OnOutput(this, e);
			} catch(System.Exception ex) {
				Jqo be = new Jqo(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
				ReportEventError(be);
				obj.N(be);
			}
		}

		/// <summary>
		///   Fires whenever a validation warning is encountered.
		/// </summary>
		[Description("Fires whenever a validation warning is encountered.")]
		public event System.EventHandler<VdawriterWarningEventArgs> OnWarning;
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
			if (OnWarning == null) return;
			VdawriterWarningEventArgs e = new VdawriterWarningEventArgs();
			e.@Charset = ((JY)obj).j();
			e._WarnCode = warnCode;
			e._Message = message;
			e._SegmentNumber = segmentNumber;
			e._SegmentTag = segmentTag;
			e._SegmentErrorCode = segmentErrorCode;
			e._ElementErrorCode = elementErrorCode;
			e._ElementPosition = elementPosition;
			try {
				if (invoker != null && !ReferenceEquals(invoker, SynchronizationContext.Current))
					InvokeEvent(OnWarning, e);
				else
					this.OnWarning(this, e);
			} catch(System.Exception ex) {
				Jqo be = new Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
				ReportEventError(be);
				obj.N(be);
			}
		}
		#endregion
		
		private void ReportEventError(Jqo ce) {
			if (OnError == null) return;
			VdawriterErrorEventArgs e = new VdawriterErrorEventArgs();
			e._ErrorCode = ce.n();
			e._Description = ce.S();
			this.OnError(this, e);
		}
		
		#region Properties
		private System.Threading.SynchronizationContext invoker;
		[Browsable(true)]
		[DefaultValue(null)]
		[Description("If set to a valid Control, all event calls are synchronized through it.")]
		public System.Threading.SynchronizationContext InvokeThrough {
			get { return invoker; }
			set { invoker = value; }
		}
		
		private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
			lock(syncObj) {
				bool finished = false;
				Exception handlerError = null;
				invoker.Post(delegate(object obj) {
					try {
						onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
					} catch (System.Reflection.TargetInvocationException ex) {
						handlerError = ex.InnerException;
					} finally {
						finished = true;
					}
				},null);
				while(!finished) Jq.I(syncObj, 10);
				if (handlerError != null) throw handlerError;
			}
		}
		
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Description("Gets or sets an object that can be used to synchronize access to this component.")]
		public object SyncRoot {
			get { return ((JY) obj).k(); }
			set { obj.T(value); }
		}
		
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(VdawriterFileWriteModes.fwmCreate)]
		[Category("VDAWriter")]
		[Description("Controls how the output file is opened.")]
		public VdawriterFileWriteModes FileWriteMode {
			get {
				try {
					return (VdawriterFileWriteModes) obj.P();
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
			set {
				try {
					obj.g((int) value);
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		/// <summary>
		///   Contains the output data.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[ReadOnly(true)]
		[Category("VDAWriter")]
		[Description("Contains the output data.")]
		public byte[] OutputDataB {
			get {
				try {
					return obj.k();
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		/// <summary>
		///   Contains the output data.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Description("Contains the output data.")]
		[Category("VDAWriter")]
		public string OutputData {
			get {
				try {
					return Joz.Y(obj.k(), ((JY) obj).j());
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		/// <summary>
		///   Specifies the name of the EDI file to write to.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue("")]
		[Category("VDAWriter")]
		[Description("Specifies the name of the EDI file to write to.")]
		public string OutputFile {
			get {
				try {
					return obj.C();
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
			set {
				try {
					obj.H(value);
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		/// <summary>
		///   The format of the schema file.
		/// </summary>
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[DefaultValue(VdawriterSchemaFormats.schemaAutomatic)]
		[Category("VDAWriter")]
		[Description("The format of the schema file.")]
		public VdawriterSchemaFormats SchemaFormat {
			get {
				try {
					return (VdawriterSchemaFormats) ((Jed) obj).j();
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
			set {
				try {
					obj.Y((int) value);
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		
		/// <summary>
		///    What to append after each segment delimiter.
		/// </summary>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(VdawriterSuffixes.suffixNone)]
		[Category("VDAWriter")]
		[Description("What to append after each segment delimiter.")]
		public VdawriterSuffixes Suffix {
			get {
				try {
					return (VdawriterSuffixes) obj.a();
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
			set {
				try {
					obj.D((int) value);
				} catch(Jqo ex) {
					throw new IPWorksEDIVdawriterException(ex);
				} 
			}
		}

		#endregion
		
		public async Task CompileSchema(string xsdSchema, string binSchema) {
			await CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None);
		}

		public async Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await CompileSchemaGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.P(xsdSchema, binSchema));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) CompileSchemaGuard.Release();
			}
		}

		/// <summary>
		///   Sets or retrieves a configuration setting.
		/// </summary>
		public async Task<string> Config(string configurationString) {
			return await Config(configurationString, System.Threading.CancellationToken.None);
		}

		public async Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
			if (configurationString == "NodeID")
				return wB.a();
			else if (configurationString == "BuildInfo")
				return "22.0.8797";
			else if (configurationString == "MajorVersion")
				return "22";
			else if (configurationString == "LicenseInfo")
				return M.W(70, typeof(Vdawriter), this.rtk, "");
			else
				if (configurationString != null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
					M.N(rtk);
			RTKCheck();
			if (!disposed) {
				await ConfigGuard.WaitAsync(cancellationToken);
			}
			try {
				((JY) obj).n(cancellationToken);
				return await (obj.U(configurationString));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				((JY) obj).n(CancellationToken.None);
				if (!disposed) ConfigGuard.Release();
			}
		}

		public async Task CreateFunctionalGroupFooter() {
			await CreateFunctionalGroupFooter(System.Threading.CancellationToken.None);
		}

		public async Task CreateFunctionalGroupFooter(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await CreateFunctionalGroupFooterGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wU());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) CreateFunctionalGroupFooterGuard.Release();
			}
		}

		public async Task CreateInterchangeFooter() {
			await CreateInterchangeFooter(System.Threading.CancellationToken.None);
		}

		public async Task CreateInterchangeFooter(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await CreateInterchangeFooterGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wx());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) CreateInterchangeFooterGuard.Release();
			}
		}

		public async Task CreateTransactionFooter() {
			await CreateTransactionFooter(System.Threading.CancellationToken.None);
		}

		public async Task CreateTransactionFooter(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await CreateTransactionFooterGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wj());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) CreateTransactionFooterGuard.Release();
			}
		}

		/// <summary>
		///   Returns information about the currently loaded schema.
		/// </summary>
		public async Task<string> DisplaySchemaInfo() {
			return await DisplaySchemaInfo(System.Threading.CancellationToken.None);
		}

		public async Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				return await (obj.L());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) DisplaySchemaInfoGuard.Release();
			}
		}

		/// <summary>
		///   Ends the currently active element.
		/// </summary>
		public async Task EndElement() {
			await EndElement(System.Threading.CancellationToken.None);
		}

		public async Task EndElement(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await EndElementGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wC());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) EndElementGuard.Release();
			}
		}

		/// <summary>
		///   Ends the current segment.
		/// </summary>
		public async Task EndSegment() {
			await EndSegment(System.Threading.CancellationToken.None);
		}

		public async Task EndSegment(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await EndSegmentGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wO());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) EndSegmentGuard.Release();
			}
		}

		/// <summary>
		///   Flushes the data written with WriteTransaction to the output.
		/// </summary>
		public async Task Flush() {
			await Flush(System.Threading.CancellationToken.None);
		}

		public async Task Flush(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await FlushGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.ww());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) FlushGuard.Release();
			}
		}

		/// <summary>
		///   Loads a schema from a file.
		/// </summary>
		public async Task LoadSchema(string fileName) {
			await LoadSchema(fileName, System.Threading.CancellationToken.None);
		}

		public async Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await LoadSchemaGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.If(fileName));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) LoadSchemaGuard.Release();
			}
		}

		/// <summary>
		///   Loads a schema from a stream.
		/// </summary>
		public async Task LoadSchemaStream(System.IO.Stream schemaStream) {
			await LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
		}

		public async Task LoadSchemaStream(System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await LoadSchemaStreamGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.IJ((JaJ) schemaStream));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) LoadSchemaStreamGuard.Release();
			}
		}

		/// <summary>
		///   Repeats the current element.
		/// </summary>
		public async Task RepeatElement() {
			await RepeatElement(System.Threading.CancellationToken.None);
		}

		public async Task RepeatElement(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await RepeatElementGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wy());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) RepeatElementGuard.Release();
			}
		}

		/// <summary>
		///   Resets the state of the component.
		/// </summary>
		public async Task Reset() {
			await Reset(System.Threading.CancellationToken.None);
		}

		public async Task Reset(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await ResetGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.z());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) ResetGuard.Release();
			}
		}

		/// <summary>
		///   Specifies a stream for the output.
		/// </summary>
		public async Task SetOutputStream(System.IO.Stream outputStream) {
			await SetOutputStream(outputStream, System.Threading.CancellationToken.None);
		}

		public async Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await SetOutputStreamGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vf((JaJ) outputStream));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) SetOutputStreamGuard.Release();
			}
		}

		/// <summary>
		///   Skips the current component.
		/// </summary>
		public async Task SkipComponent() {
			await SkipComponent(System.Threading.CancellationToken.None);
		}

		public async Task SkipComponent(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await SkipComponentGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wQ());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) SkipComponentGuard.Release();
			}
		}

		/// <summary>
		///   Skips the current element.
		/// </summary>
		public async Task SkipElement() {
			await SkipElement(System.Threading.CancellationToken.None);
		}

		public async Task SkipElement(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await SkipElementGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wR());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) SkipElementGuard.Release();
			}
		}

		/// <summary>
		///   Starts an element.
		/// </summary>
		public async Task StartElement() {
			await StartElement(System.Threading.CancellationToken.None);
		}

		public async Task StartElement(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await StartElementGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wV());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartElementGuard.Release();
			}
		}

		/// <summary>
		///   Starts the functional group header.
		/// </summary>
		public async Task StartFunctionalGroupHeader() {
			await StartFunctionalGroupHeader(System.Threading.CancellationToken.None);
		}

		public async Task StartFunctionalGroupHeader(System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await StartFunctionalGroupHeaderGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.wg());
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartFunctionalGroupHeaderGuard.Release();
			}
		}

		/// <summary>
		///   Starts the interchange header.
		/// </summary>
		/// <param name="version">Interchange version.</param>
		public async Task StartInterchangeHeader(string version) {
			await StartInterchangeHeader(version, System.Threading.CancellationToken.None);
		}

		public async Task StartInterchangeHeader(string version, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await StartInterchangeHeaderGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vl(version));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartInterchangeHeaderGuard.Release();
			}
		}

		/// <summary>
		///   Starts the segment.
		/// </summary>
		/// <param name="segmentType">The type of the segment</param>
		public async Task StartSegment(string segmentType) {
			await StartSegment(segmentType, System.Threading.CancellationToken.None);
		}

		public async Task StartSegment(string segmentType, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await StartSegmentGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vn(segmentType));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartSegmentGuard.Release();
			}
		}

		/// <summary>
		///   Start the transaction header.
		/// </summary>
		/// <param name="code">The type of transaction.</param>
		public async Task StartTransactionHeader(string code) {
			await StartTransactionHeader(code, System.Threading.CancellationToken.None);
		}

		public async Task StartTransactionHeader(string code, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await StartTransactionHeaderGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vO(code));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) StartTransactionHeaderGuard.Release();
			}
		}

		/// <summary>
		///   Writes out a component of the current element.
		/// </summary>
		public async Task WriteComponentString(string value) {
			await WriteComponentString(value, System.Threading.CancellationToken.None);
		}

		public async Task WriteComponentString(string value, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await WriteComponentStringGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vW(value));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) WriteComponentStringGuard.Release();
			}
		}

		/// <summary>
		///   Writes out an element.
		/// </summary>
		public async Task WriteElementString(string value) {
			await WriteElementString(value, System.Threading.CancellationToken.None);
		}

		public async Task WriteElementString(string value, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await WriteElementStringGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vI(value));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) WriteElementStringGuard.Release();
			}
		}

		/// <summary>
		///   Writes out a transaction.
		/// </summary>
		public async Task WriteTransaction(string value) {
			await WriteTransaction(value, System.Threading.CancellationToken.None);
		}

		public async Task WriteTransaction(string value, System.Threading.CancellationToken cancellationToken) {
			RTKCheck();
			if (!disposed) {
				await WriteTransactionGuard.WaitAsync(cancellationToken);
			}
			try {
				obj.n(cancellationToken);
				await (obj.vU(value));
			} catch (Jqo ex) {
				CheckCancelException(ex);
	
				throw new IPWorksEDIVdawriterException(ex);
			} finally {
				obj.n(CancellationToken.None);
				if (!disposed) WriteTransactionGuard.Release();
			}
		}
	}
}
#endregion

#pragma warning restore 1591
#endif
