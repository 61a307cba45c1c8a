/*
 * Vdawriter writes VDA EDI documents by passing every property and method on to an internal
 * alviVia.BxS object, which receives a reference to this component when it is created. Callers
 * build a document with the Start, Write, End, Skip and Create methods. Output goes to OutputFile,
 * to a stream given to SetOutputStream, or is read back through OutputData. Each method in the
 * Methods region calls RTKCheck first, then rethrows any alviVia.ewr from the inner object as
 * IPWorksEDIVdawriterException. The public Fire methods raise OnError, OnOutput and OnWarning,
 * directly or through the SynchronizationContext set in InvokeThrough. At the end of the file,
 * VdawriterExtraValues provides the license that the constructor validates.
 */
namespace nsoftware.IPWorksEDI {
  using System;
  using System.ComponentModel;
  using nsoftware.IPWorksEDI.ipworksedi;
  using EDIInternalException = alviVia.ewr;

  /// <summary>
  /// The VDAWriter class generates VDA documents from application data.
  /// </summary>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(VdawriterExtraValues))]
  public class Vdawriter : System.ComponentModel.Component, alviVia.BNw, alviVia.BiB {
    /// <summary>
    /// Does all the writing work; created in the constructor and disposed in MyDispose.
    /// </summary>
    private alviVia.BxS unmanagedImpl;
    /// <summary>
    /// Shared with the inner object at construction, and locked by InvokeEvent while it waits for a
    /// posted handler.
    /// </summary>
    private object syncObj;
    /// <summary>
    /// Assigned only on the constructor's last branch, so it stays null when a key is passed in or
    /// when the HTTP branch runs.
    /// </summary>
    private System.ComponentModel.License runtimeLicense;

		/// <summary>
		/// httpCtx starts as null and GetHttpContextBase returns null, so this returns null unless
		/// httpCtx is assigned; any exception also gives null.
		/// </summary>
		private static object GetHttpContext()
		{
			try
			{
				return httpCtx ?? GetHttpContextBase();
			}
			catch { return null; }
		}

    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// The overloads chain to the two-argument constructor; a null container and a null key mean no
    /// container registration and the LicenseManager path.
    /// </summary>
    public Vdawriter() : this((System.ComponentModel.IContainer)null, (string)null) { }
    public Vdawriter(string rtk) : this((System.ComponentModel.IContainer)null, rtk) { }
    public Vdawriter(System.ComponentModel.IContainer container) : this(container, null) { }

    /// <summary>
    /// Makes RTKCheck do its check at most once per instance.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// The order matters: the component joins the container, then the inner object is created and
    /// given its initial settings, and licensing runs last.
    /// </summary>
    public Vdawriter(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this);
      try {
        syncObj = new object();
        unmanagedImpl = new alviVia.BxS(this, syncObj);
        unmanagedImpl.u("IPWorksEDI");
        ((alviVia.ewY)unmanagedImpl).E("8797");
        // P and C are the same setters that FileWriteMode and OutputFile use, so these two start
        // at 0 and "".
        unmanagedImpl.P(0);
        unmanagedImpl.C("");
        ((alviVia.BdL)unmanagedImpl).S(0);
      }
      catch (EDIInternalException) { }
      // An explicit key is stored and checked at once, and LicenseManager is not consulted.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes the context swap across threads and
        // instances.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext ctx = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
            // Validation runs against the swapped-in alviVia.Jat context, and its result and any
            // exception are discarded.
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Vdawriter), this);
          } catch (Exception) {
          } finally {
            // The finally block always unlocks the context and restores the caller's context, even
            // if Validate throws.
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = ctx;
          }
        }
      } else
        runtimeLicense = System.ComponentModel.LicenseManager.Validate(typeof(Vdawriter), this);
    }
    #region Properties

    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Editor("nsoftware.IPWorksEDI.AboutVdawriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      // Fixed text; the setter ignores its value.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { return; }
    }

    private string rtk;
    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false)]
    [Category("VDAWriter")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [DefaultValue("")]
    public string RuntimeLicense {
      // A non-empty rtk is returned as it is. Otherwise a key is fetched from alviVia.Jai.o and
      // cached in rtk, and a failed fetch leaves rtk unchanged. The getter returns "" rather than
      // null.
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;

        try {
          int opm = 0;
          rtk = alviVia.Jai.o(70, typeof(Vdawriter), ref opm);
        }
        catch (Exception) { }
        return rtk ?? "";
      }
      // Null or "" leaves rtk unchanged. Setting "-" first stores "-" and then the check below
      // clears rtk to null, so the next get fetches a key again.
      set {
        if (value != null && value.Length > 0) {
          rtk = value;
        }

        if (value == "-")
          rtk = null;
      }
    }
    
    /// <summary>
    /// rtk_pass is set only after Jai.u returns, so if that call throws, the next public method
    /// call retries the check.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.Jai.u(70, typeof(Vdawriter), rtk);
        rtk_pass = true;
      }
    }
    #endregion
    /// <summary>
    /// The license is released before the inner object, and runtimeLicense is nulled so a later
    /// call does not dispose it twice.
    /// </summary>
    private void MyDispose() {
      if (runtimeLicense != null) {
        runtimeLicense.Dispose();
        runtimeLicense = null;
      }

      if (unmanagedImpl != null)
        unmanagedImpl.Dispose();
    }

    /// <summary>
    /// base.Dispose runs even when MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #region Events

    public delegate void OnErrorHandler(object sender, VdawriterErrorEventArgs e);
    /// <summary>
    ///  Information about errors during data delivery.
    ///
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        VdawriterErrorEventArgs e = new VdawriterErrorEventArgs();
        // Charset lets the event args decode text the same way the component does.
        e.Charset = ((alviVia.ewY)unmanagedImpl).H();
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
          // Comparing by reference skips posting when the caller already runs on the target
          // context, where InvokeEvent's wait would block that context.
          if (invoker != null && !System.Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
          {
            InvokeEvent(OnError, e);
          }
          else
            OnError(this, e);
        }
        catch (Exception ex) {
          EDIInternalException iex = new EDIInternalException(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          unmanagedImpl.TT(iex);
        }
      }
    }

    public delegate void OnOutputHandler(object sender, VdawriterOutputEventArgs e);
    /// <summary>
    ///  Fires whenever a segment is complete.
    ///
    /// </summary>
    [Description("Fires whenever a segment is complete.")]
    public event OnOutputHandler OnOutput;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOutput(byte[] outputData) {
      if (OnOutput != null) {
        VdawriterOutputEventArgs e = new VdawriterOutputEventArgs();
        e.Charset = ((alviVia.ewY)unmanagedImpl).H();
        e._OutputDataB = outputData;
        try
        {
          if (invoker != null && !System.Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
          {
            InvokeEvent(OnOutput, e);
          }
          else
            OnOutput(this, e);
        }
        catch (Exception ex) {
          EDIInternalException iex = new EDIInternalException(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
          // The handler failure goes to OnError first and then to the inner object; if
          // ReportEventError itself throws, TT is not reached.
          ReportEventError(iex);
          unmanagedImpl.TT(iex);
        }
      }
    }

    public delegate void OnWarningHandler(object sender, VdawriterWarningEventArgs e);
    /// <summary>
    ///  Fires whenever a validation warning is encountered.
    ///
    /// </summary>
    [Description("Fires whenever a validation warning is encountered.")]
    public event OnWarningHandler OnWarning;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      if (OnWarning != null) {
        VdawriterWarningEventArgs e = new VdawriterWarningEventArgs();
        e.Charset = ((alviVia.ewY)unmanagedImpl).H();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try
        {
          if (invoker != null && !System.Object.ReferenceEquals(invoker, System.Threading.SynchronizationContext.Current))
          {
            InvokeEvent(OnWarning, e);
          }
          else
            OnWarning(this, e);
        }
        catch (Exception ex) {
          EDIInternalException iex = new EDIInternalException(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
          ReportEventError(iex);
          unmanagedImpl.TT(iex);
        }
      }
    }
    /// <summary>
    /// Raises OnError directly on the current thread, not through InvokeThrough, and leaves Charset
    /// null. The code and description come from ce.E() and ce.P().
    /// </summary>
    private void ReportEventError(EDIInternalException ce) {
      if (OnError != null) {
        VdawriterErrorEventArgs e = new VdawriterErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        OnError(this, e);
      }
    }

    /// <summary>
    /// When null, every handler runs on the thread that fires the event.
    /// </summary>
    private System.Threading.SynchronizationContext invoker;
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    public System.Threading.SynchronizationContext InvokeThrough
    {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Post is asynchronous, so the loop polls through alviVia.ewz.F every 10 units until the
    /// posted delegate sets finished. This makes the call synchronous for the thread that fired the
    /// event.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
    {
      lock (syncObj)
      {
        bool finished = false;
        Exception handlerError = null;

        invoker.Post(delegate
        {
          try
          {
            // DynamicInvoke wraps handler exceptions in TargetInvocationException, so the catch
            // unwraps them.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs});
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally
          {
            finished = true;
          }
        }, null);

        while (!finished)
          alviVia.ewz.F(syncObj, 10);
        // The handler's own exception is rethrown here, so the calling Fire method's catch wraps
        // and reports it.
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion

    #region Properties
    /// <summary>
    ///  An object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Reads go through the ewY view's M and writes through Tl; the component keeps no copy.
      get { return ((alviVia.ewY)unmanagedImpl).M(); }
      set { unmanagedImpl.Tl(value); }
    }

    /// <summary>
    ///  Controls how the output file is opened.
    /// </summary>
    [Browsable(true)]
    [Category("VDAWriter")]
    [Description("Controls how the output file is opened.")]
    [DefaultValue(VdawriterFileWriteModes.fwmCreate)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public VdawriterFileWriteModes FileWriteMode {
      // The inner int is cast to the enum without a range check, so an unknown number comes back
      // as an undefined enum value.
      get {
        try {
          return (VdawriterFileWriteModes) unmanagedImpl.B();
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
      set {
        try {
          unmanagedImpl.P((int) value);
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }

    /// <summary>
    ///  Contains the output data as a byte array.
    /// </summary>
    [Browsable(false)]
    [Category("VDAWriter")]
    [ReadOnly(true)]
    [Description("Contains the output data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputDataB {
      get {
        try {
          // Returns whatever array the inner object holds, with no copy made here.
          return unmanagedImpl.w();
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }

    /// <summary>
    ///  Contains the output data.
    /// </summary>
    [Browsable(true)]
    [Category("VDAWriter")]
    [Description("Contains the output data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    public string OutputData {
      get {
        try {
          // The same bytes as OutputDataB, decoded with the inner object's charset each time the
          // property is read.
          return alviVia.BSx.V(unmanagedImpl.w(), ((alviVia.ewY)unmanagedImpl).H());
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }

    /// <summary>
    ///  Specifies the name of the EDI file to write to.
    /// </summary>
    [Browsable(true)]
    [Category("VDAWriter")]
    [Description("Specifies the name of the EDI file to write to.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OutputFile {
      get {
        try {
          return unmanagedImpl.S();
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
      set {
        try {
          unmanagedImpl.C(value);
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }

    /// <summary>
    ///  The format of the schema file.
    /// </summary>
    [Category("VDAWriter")]
    [Description("The format of the schema file.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(VdawriterSchemaFormats.schemaAutomatic)]
    [Browsable(true)]
    public VdawriterSchemaFormats SchemaFormat {
      get {
        try {
          // The value is read through the BdL view and written through S(int) on the inner object.
          return (VdawriterSchemaFormats) ((alviVia.BdL)unmanagedImpl).H();
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
      set {
        try {
          unmanagedImpl.S((int) value);
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }

    /// <summary>
    ///  What to append after each segment delimiter.
    /// </summary>
    [Browsable(false)]
    [Category("VDAWriter")]
    [Description("What to append after each segment delimiter.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(VdawriterSuffixes.suffixNone)]
    public VdawriterSuffixes Suffix {
      get {
        try {
          // Setting a value forwards its int form to a(int), and reading it back uses a().
          return (VdawriterSuffixes) unmanagedImpl.a();
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
      set {
        try {
          unmanagedImpl.a((int) value);
        }
        catch (EDIInternalException ex) {
          throw new IPWorksEDIVdawriterException(ex);
        }
      }
    }
    #endregion

    #region Methods
    
    /// <summary>
    /// Compiles an XSD schema file to a BIN schema file.
    ///
    /// </summary>
    public void CompileSchema(string xsdSchema, string binSchema) {
      // Every method below follows one pattern: run the one-time key check, call a single inner
      // method, and rethrow alviVia.ewr as IPWorksEDIVdawriterException. Other exception types
      // pass through without being wrapped.
      RTKCheck();
      try {
        unmanagedImpl.n(xsdSchema, binSchema);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Resolves and closes an open functional group in the transaction.
    ///
    /// </summary>
    public void CreateFunctionalGroupFooter() {
      RTKCheck();
      try {
        unmanagedImpl.ic();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Resolves and closes an open interchange in the transaction.
    ///
    /// </summary>
    public void CreateInterchangeFooter() {
      RTKCheck();
      try {
        unmanagedImpl.iV();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Resolves and closes a transaction.
    ///
    /// </summary>
    public void CreateTransactionFooter() {
      RTKCheck();
      try {
        unmanagedImpl.iB();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Displays information about the schema as currently generated/loaded.
    ///
    /// </summary>
    public string DisplaySchemaInfo() {
      RTKCheck();
      try {
        return unmanagedImpl.JM();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Ends an element (and composite element), writing a delimiter in its place.
    ///
    /// </summary>
    public void EndElement() {
      RTKCheck();
      try {
        unmanagedImpl.iM();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Ends a segment, writing a delimiter in its place.
    ///
    /// </summary>
    public void EndSegment() {
      RTKCheck();
      try {
        unmanagedImpl.ii();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Forces EDI data to the output file.
    ///
    /// </summary>
    public void Flush() {
      RTKCheck();
      try {
        unmanagedImpl.z();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Loads a schema file.
    ///
    /// </summary>
    /// <param name="fileName">The name of the schema file.</param>
    public void LoadSchema(string fileName) {
      RTKCheck();
      try {
        unmanagedImpl.xe(fileName);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Loads a schema from a stream.
    ///
    /// </summary>
    /// <param name="schemaStream">A stream containing a compiled XSD schema file.</param>
    public void LoadSchemaStream(System.IO.Stream schemaStream) {
      RTKCheck();
      try {
        // The stream is converted with an explicit cast to alviVia.BSi before it is passed on;
        // SetOutputStream does the same.
        unmanagedImpl.xl((alviVia.BSi)schemaStream);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Signals the end of the current element instance and the beginning of a repeat of the element.
    ///
    /// </summary>
    public void RepeatElement() {
      RTKCheck();
      try {
        unmanagedImpl.ie();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Removes all loaded schema data.
    ///
    /// </summary>
    public void Reset() {
      RTKCheck();
      try {
        unmanagedImpl.u();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Directs the output to a stream.
    ///
    /// </summary>
    /// <param name="outputStream">A writable stream.</param>
    public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try {
        unmanagedImpl.wx((alviVia.BSi)outputStream);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Ends a component, writing the sub-element delimiter in its place.
    ///
    /// </summary>
    public void SkipComponent() {
      RTKCheck();
      try {
        unmanagedImpl.iN();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Skips an element by writing the delimiter only.
    ///
    /// </summary>
    public void SkipElement() {
      RTKCheck();
      try {
        unmanagedImpl.iH();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Starts a new element (and, optionally, a composite element) in the current segment.
    ///
    /// </summary>
    public void StartElement() {
      RTKCheck();
      try {
        unmanagedImpl.iD();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Starts writing a functional group.
    ///
    /// </summary>
    public void StartFunctionalGroupHeader() {
      RTKCheck();
      try {
        unmanagedImpl.it();
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Starts writing an interchange.
    ///
    /// </summary>
    /// <param name="version">Used to select the appropriate interchange control structure based on the VDA standard version.</param>
    public void StartInterchangeHeader(string version) {
      RTKCheck();
      try {
        // version goes to the inner object unchanged; the per-version structures are chosen there.
        unmanagedImpl.ww(version);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Starts a new segment instance.
    ///
    /// </summary>
    /// <param name="segmentType">The segment tag.</param>
    public void StartSegment(string segmentType) {
      RTKCheck();
      try {
        unmanagedImpl.wO(segmentType);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Sets up a new transaction.
    ///
    /// </summary>
    /// <param name="code">The VDA reference code that identifies the transaction's standard schema.</param>
    public void StartTransactionHeader(string code) {
      RTKCheck();
      try {
        unmanagedImpl.wg(code);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Writes a component (composite sub-element) to the current element instance.
    ///
    /// </summary>
    public void WriteComponentString(string value) {
      RTKCheck();
      try {
        unmanagedImpl.wM(value);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }

    /// <summary>
    /// Writes a single element to the current segment instance.
    ///
    /// </summary>
    public void WriteElementString(string value) {
      RTKCheck();
      try {
        unmanagedImpl.wj(value);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    /// <summary>
    /// Writes an entire transaction.
    ///
    /// </summary>
    public void WriteTransaction(string value) {
      RTKCheck();
      try {
        // The whole transaction text goes to the inner object in a single call.
        unmanagedImpl.we(value);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }
    
    #endregion

    #region Configuration Control
    /// <summary>
    /// Sets or gets a configuration setting, or runs a custom method.
    /// </summary>
    public string Config(string configurationString) {
      // NodeID, BuildInfo, MajorVersion and LicenseInfo are answered here without RTKCheck or the
      // inner object, and the match is exact and case-sensitive. For " usefipscompliantapi=true",
      // TrimStart and the case-insensitive prefix match succeed, and IndexOf on the untrimmed
      // string finds '=' at position 20, which is above 0. Jai.E(rtk) then runs and control falls
      // through to the inner call. Every other string, null included, goes to RTKCheck and then to
      // TO.
      if (configurationString == "NodeID")
        return alviVia.BhC.F();
      else if (configurationString == "BuildInfo")
        return "22.0.8797";
      else if (configurationString == "MajorVersion")
        return "22";
      else if (configurationString == "LicenseInfo")
        return alviVia.Jai.E(70, typeof(Vdawriter), rtk, "");
      else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) &&
        configurationString.IndexOf('=') > 0)
        alviVia.Jai.E(rtk);

      RTKCheck();
      try {
        return unmanagedImpl.TO(configurationString);
      }
      catch (EDIInternalException ex) {
        throw new IPWorksEDIVdawriterException(ex);
      }
    }

    #endregion

    /// <summary>
    /// Must be the same object for LockContext and UnlockContext, so it is static and readonly.
    /// </summary>
    private readonly static object licenseManagerLock = new object();

    private static object httpCtx = null;
  }

  /// <summary>
  /// Works the same way as the Vdavalidator provider, except for the number passed to Jai.o and the
  /// type of control the key is copied onto.
  /// </summary>
  internal sealed class VdawriterExtraValues : LicenseProvider {

    public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
      alviVia.JaN licenseObj = null;
      if (context == null)
        return null;

      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        string savedKey = null;
        try {
          savedKey = context.GetSavedLicenseKey(type, null);
        } catch(System.Security.SecurityException ) { }
        if (savedKey != null) {
          // An empty saved key still gives a license object, but the RuntimeLicense setter ignores
          // "", so rtk is left as it was.
          licenseObj = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(savedKey + "\0"));
          Vdawriter control = (Vdawriter)instance;
          // A non-empty key goes through the setter into rtk, where RTKCheck and Config later use
          // it.
          control.RuntimeLicense = savedKey;
        }

        if (licenseObj != null)
          return licenseObj;
      }

      if (licenseObj == null) {
        string key = null;
        int vstate = 0;
        try {
          key = alviVia.Jai.o(70, type, ref vstate);
        }
        catch (Exception ) { }
        if (key != null)
          context.SetSavedLicenseKey(type, key);
      }

      return new alviVia.JaN(null);
    }
  }
}
