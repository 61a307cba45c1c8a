namespace nsoftware.IPWorksEDI {
  using System;
  using System.ComponentModel;
  using System.Security;
  using System.Net.Sockets;
  using System.IO;
  using System.Threading;
  using nsoftware.async;

  /// <summary>
  ///   The Tradacomswriter component is used for composing a TRADACOMS interchange.
  /// </summary>
  /// <remarks>
  ///   <para>The Tradacomswriter component provides an efficient way to compose any TRADACOMS interchange (consisting
  /// of one or more messages). Components of a message are output to the message as they are encountered. 
  /// This process continues until all components of the message have been output. Several different options exist for
  /// modifying the behaviour of the component, allowing you to tailor the message according to your specific business
  /// rules.</para>
  /// </remarks>
  [LicenseProvider(typeof(nsoftware.IPWorksEDI.TradacomswriterExtraValues))]
  [DefaultEvent("OnWarning")]
  public class Tradacomswriter : System.ComponentModel.Component, alviVia.BNw, alviVia.BiB {
    /// <summary>
    /// Inner engine that does the actual writing. Every public member forwards to it and rethrows
    /// its exceptions as IPWorksEDITradacomswriterException.
    /// </summary>
    private alviVia.BxL obj;
    /// <summary>
    /// Passed to the engine and locked by InvokeEvent while an event is marshalled.
    /// </summary>
    private object syncObj;
    private string rtk;
    private SynchronizationContext invoker;

    private static object httpCtx;
    /// <summary>
    /// Any failure while getting the context is treated as "no context". Since httpCtx is never
    /// assigned and the base method returns null, the late-bound license branch in the constructor
    /// is never taken.
    /// </summary>
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch { return null; }
    }
    private static object GetHttpContextBase() {
      return null;
    }

    static object licenseManagerLock = new object();


    /// <summary>
    /// All constructors funnel into the two-argument form.
    /// </summary>
    public Tradacomswriter() : this(null, null) { }

    public Tradacomswriter(String rtk) : this(null, rtk) { }

    public Tradacomswriter(System.ComponentModel.IContainer container) : this(container, null) { }

    bool rtk_pass;

    public Tradacomswriter (System.ComponentModel.IContainer container, string rtk) {
      // Engine setup failures are swallowed, so obj may be left null or only partly configured.
      if (container != null) container.Add(this);
      try {
        this.syncObj = new object();
        this.obj = new alviVia.BxL(this, this.syncObj);
        // Default settings: file write mode 0, empty output file, and automatic schema format.
        this.obj.u("IPWorksEDI");
        ((alviVia.ewY)this.obj).E("8797");
        this.obj.P(0);
        this.obj.C("");
        ((alviVia.BdL)this.obj).S((int) TradacomswriterSchemaFormats.schemaAutomatic);
      }
      catch (alviVia.ewr) { }

      // An explicit runtime key skips LicenseManager and is registered in RTKCheck.
      if (rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        // Swaps the global license context under a lock and always restores the previous one,
        // including on failure.
        lock (typeof(LicenseManager))
        {
          System.ComponentModel.LicenseContext prev = LicenseManager.CurrentContext;
          try
          {
            LicenseManager.CurrentContext = new alviVia.Jat();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Tradacomswriter), this);
          }
          catch(System.Exception)
          {
          }
          finally
          {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = prev;
          }
        }
      }
      else
      {
        // The license object is kept so Dispose can release it.
        lob = LicenseManager.Validate(typeof(Tradacomswriter), this);
      }
    }

    [Category("TRADACOMSWriter")]
    [Browsable(false)]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      // Falls back to looking up a stored key when none was supplied, and caches the result in
      // rtk.
      get {
        if (rtk != null && rtk.Length > 0)
          return rtk;
        else
        {
          try
          {
            int flags = 0;
            rtk = alviVia.Jai.o(67, typeof(Tradacomswriter), ref flags);
          }
          catch (Exception) {
          }

          // Never returns null.
          return rtk != null ? rtk : "";
        }
      }
      set {
        // Null or empty values are ignored. The special value "-" clears the key.
        if (value != null && value.Length > 0)
        {
          rtk = value;
        } 
        if (value == "-")
          rtk = null;
      }
    }

    private void RTKCheck() {

      // Registers the key at most once per instance. Later changes to rtk are not re-registered.
      if (!rtk_pass)
      {
        alviVia.Jai.u(67, typeof(Tradacomswriter), rtk);

        rtk_pass = true;
      }
    }

    private System.ComponentModel.License lob;
    /// <summary>
    /// Releases the license and the engine first, then the base class in finally so it runs even if
    /// those throw.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        if (lob != null) {
          lob.Dispose();
          lob = null;
        }
        if (obj != null) obj.Dispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    /// <summary>
    ///   Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.IPWorksEDI.AboutTradacomswriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    public string About {
      // Fixed text; the setter ignores assignments so designers can serialize the property.
      get { return "IPWorks EDI 2022" + " [Build " + "8797" + "]"; }
      set { }
    }

    /// <summary>
    ///   Fires information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, TradacomswriterErrorEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // The args are built only when a handler is attached.
      if (OnError != null) {
        TradacomswriterErrorEventArgs e = new TradacomswriterErrorEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          // When InvokeThrough is set and the call is on another context, the handler runs there
          // and this method blocks until it finishes.
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
          this.InvokeEvent(this.OnError, e);
            return;
          }
          OnError(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: "+ex.Message);
          this.obj.TT(exception);
        }
      }
    }

    /// <summary>
    /// Calls handlers directly on the current thread and does not guard against exceptions thrown
    /// by the handlers.
    /// </summary>
    void ReportEventError(alviVia.ewr ce) {
      if (OnError != null) {
        TradacomswriterErrorEventArgs e = new TradacomswriterErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        OnError(this, e);
      }
    }
    /// <summary>
    ///   Fires whenever a segment is complete.
    /// </summary>
    /// <remarks>
    ///   This event fires every time a TRADACOMS segment has been completed and is ready for output.
    /// </remarks>
    [Description("Fires whenever a segment is complete.")]
    public event OnOutputHandler OnOutput;
    public delegate void OnOutputHandler(object sender, TradacomswriterOutputEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOutput(byte[] outputData) {
      if (OnOutput != null) {
        TradacomswriterOutputEventArgs e = new TradacomswriterOutputEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._OutputDataB = outputData;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
          this.InvokeEvent(this.OnOutput, e);
            return;
          }
          OnOutput(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Output event handler: "+ex.Message);
          this.ReportEventError(exception);
          this.obj.TT(exception);
        }
      }
    }
    /// <summary>
    ///   Fires whenever a validation warning is encountered.
    /// </summary>
    /// <remarks>
    ///   This event may fire when an inconsistency is encountered while parsing a message.
    /// </remarks>
    [Description("Fires whenever a validation warning is encountered.")]
    public event OnWarningHandler OnWarning;
    public delegate void OnWarningHandler(object sender, TradacomswriterWarningEventArgs e);
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) {
      if (OnWarning != null) {
        TradacomswriterWarningEventArgs e = new TradacomswriterWarningEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current) {
          this.InvokeEvent(this.OnWarning, e);
            return;
          }
          OnWarning(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr exception = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: "+ex.Message);
          this.ReportEventError(exception);
          this.obj.TT(exception);
        }
      }
    }

    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// Posts the handler and waits for it, pumping every 10 ms. If the target context never runs
    /// the posted callback, this blocks forever while holding syncObj.
    /// </summary>
    void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
      lock(this.syncObj) {
        var finished = false;
        Exception handlerError = null;
        this.invoker.Post((obj) => {
          try {
            onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            // Set in finally so the wait ends even if the handler throws. The exception itself is
            // rethrown to the caller after the wait.
            finished = true;
          }
        }, null);

        while (!finished) {
          alviVia.ewz.F(this.syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }
    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public Object SyncRoot 
    {
      get
      {
        // Delegates to the engine, so the value may differ from syncObj.
        return ((alviVia.ewY)obj).M();
      }
      set
      {
        obj.Tl(value);
      }
    }

    /// <summary>
    ///   Controls how the output file is opened.
    /// </summary>
    /// <remarks>
    ///   If this property is set to fwmCreate or fwmOverwrite, a new file will be created.  If this property
    /// is set to fwmAppend, the output will be appended to the end of the existing file (if any).
    /// </remarks>
    [Category("TRADACOMSWriter")]
    [Description("Controls how the output file is opened.")]
    [DefaultValue(TradacomswriterFileWriteModes.fwmCreate)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TradacomswriterFileWriteModes FileWriteMode {
      get {
        try {
          return (TradacomswriterFileWriteModes) obj.B();
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
      set {
        try {
          obj.P((int)value);
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }
    /// <summary>
    ///   Contains the output data.
    /// </summary>
    /// <remarks>
    ///   This property contains the data that is sent to the OutputStream during output.  It is available for possible
    /// manipulation in the Output event.
    /// </remarks>
    [Category("TRADACOMSWriter")]
    [Description("Contains the output data.")]
    [ReadOnly(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] OutputDataB {
      get {
        try {
          // Returns the engine's buffer; this is meaningful while handling the Output event.
          return obj.w();
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }

    /// <summary>
    ///   Contains the output data.
    /// </summary>
    /// <remarks>
    ///   This property contains the data that is sent to the OutputStream during output.  It is available for possible
    /// manipulation in the Output event.
    /// </remarks>
    [Category("TRADACOMSWriter")]
    [Description("Contains the output data.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string OutputData {
      get {
        try {
          // Decoded with the engine's current charset.
          return alviVia.BSx.V(obj.w(), ((alviVia.ewY)obj).H());
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }

    /// <summary>
    ///   Specifies the name of the EDI file to write to.
    /// </summary>
    /// <remarks>
    ///   This property should be set to the name of the file that the EDI data is to be output to. If the file does not exist,
    /// it will be created. 
    /// <para />If the <see cref="nsoftware.IPWorksEDI.Tradacomswriter.FileWriteMode"/> property is set to fwmAppend, the output will be appended to the file. If it is fwmOverwrite or fwmCreate, the file will be created 
    /// (overwriting any existing file).
    /// <para />If this property is left empty, the component will assume that the EDI data is to be output to an OutputStream.  It is then
    /// the developer's responsibility to respond to the Output event and to write the output to a valid OutputStream.
    /// </remarks>
    [Category("TRADACOMSWriter")]
    [Description("Specifies the name of the EDI file to write to.")]
    [DefaultValue("")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string OutputFile {
      get {
        try {
          return obj.S();
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
      set {
        try {
          obj.C(value);
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }

    /// <summary>
    ///   The format of the schema file.
    /// </summary>
    /// <remarks>
    ///   This property governs the format of the schema file that is loaded by LoadSchema or LoadSchemaStream.  Supported formats are TLS (the native format), XML,
    /// and X12 (as 997 acknowlegement files contain a message schema specification).  If this property is set to schemaAutomatic (the default), the format will be
    /// automatically determined from the file.
    /// <para />Legal values for this are as follows:
    /// <ul>
    ///    <li>schemaAutomatic</li>
    ///    <li>schemaTLS</li>
    ///    <li>schemaXML</li>
    ///    <li>schemaX12</li>
    /// </ul>
    /// </remarks>
    [Category("TRADACOMSWriter")]
    [Description("The format of the schema file.")]
    [DefaultValue(TradacomswriterSchemaFormats.schemaAutomatic)]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public TradacomswriterSchemaFormats SchemaFormat {
      get {
        try {
          return (TradacomswriterSchemaFormats) ((alviVia.BdL)obj).H();
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
      set {
        try {
          obj.S((int)value);
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }
    /// <summary>
    ///   What to append after each segment delimiter.
    /// </summary>
    /// <remarks>
    ///   This property is used to configure what the component appends at the end of each segment. If the
    /// underlying EDI messaging flavour does not specify regular segment lengths, this can be used to provide aesthetic formatting
    /// for human readable output. Legal values for this are as follows:
    /// <ul>
    /// <li>suffixNone</li>
    /// <li>suffixNewline</li>
    /// <li>suffixCarriageReturn</li>
    /// </ul>
    ///</remarks>
    [Category("TRADACOMSWriter")]
    [Description("What to append after each segment delimiter.")]
    [DefaultValue(TradacomswriterSuffixes.suffixNone)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public TradacomswriterSuffixes Suffix {
      get {
        try {
          return (TradacomswriterSuffixes) obj.a();
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
      set {
        try {
          obj.a((int)value);
        }
        catch(alviVia.ewr ex) {
          throw new IPWorksEDITradacomswriterException(ex);
        }
      }
    }

    /// <summary />
    public void CompileSchema(string xsdSchema, string binSchema){
      // Every operation first makes sure the runtime key has been registered.
      RTKCheck();
      try {
        obj.n(xsdSchema, binSchema);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary />
    public string Config(string configurationString) {
      // These keys are answered locally without calling the engine. The comparison is exact and
      // case-sensitive.
      if (configurationString == "NodeID") return alviVia.BhC.F();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo")
        return alviVia.Jai.E(67, typeof(Tradacomswriter), rtk, "");
      // Matched case-insensitively with leading whitespace ignored, and only for the assignment
      // form, for example "UseFIPSCompliantAPI=true". The key is re-registered before the engine
      // sees the setting.
      if (configurationString != null && configurationString.TrimStart(null).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      {
        alviVia.Jai.E(rtk);
      }
      RTKCheck();
      try {
        // Any other string, including null, is forwarded to the engine.
        return obj.TO(configurationString);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Stops a group header segment.
    /// </summary>
    public void CreateFunctionalGroupFooter(){
      
      RTKCheck();
      try {
        obj.ic();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Stops an interchange header segment.
    /// </summary>
    public void CreateInterchangeFooter(){
      
      RTKCheck();
      try {
        obj.iV();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Stops a transaction header segment.
    /// </summary>
    public void CreateTransactionFooter(){
      
      RTKCheck();
      try {
        obj.iB();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary />
    public string DisplaySchemaInfo(){
      RTKCheck();
      try {
        return obj.JM();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Terminates an element or component.
    /// </summary>
    public void EndElement(){
      
      RTKCheck();
      try {
        obj.iM();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Terminates a segment.
    /// </summary>
    public void EndSegment(){
      
      RTKCheck();
      try {
        obj.ii();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Flushes the output stream.
    /// </summary>
    public void Flush(){
      
      RTKCheck();
      try {
        obj.z();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Loads the specified schema
    /// </summary>
    public void LoadSchema(string fileName) {
      RTKCheck();
      try {
        obj.xe(fileName);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Loads the specified schema from a stream.
    /// </summary>
    public void LoadSchemaStream(System.IO.Stream schemaStream) {
      RTKCheck();
      try {
        obj.xl((alviVia.BSi)schemaStream);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Terminates an element and then starts a new one with the same tag and qualities as the previous.
    /// </summary>
    public void RepeatElement(){
      
      RTKCheck();
      try {
        obj.ie();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Resets the component.
    /// </summary>
    public void Reset(){
      
      RTKCheck();
      try {
        obj.u();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Sets the OutputStream.
    /// </summary>
    /// <remarks>
    ///   This method sets the stream that the EDI file will be written to. If an OutputFile is set, this method is unecessary, as the component will
    /// file the stream internally.
    /// </remarks>
    public void SetOutputStream(System.IO.Stream outputStream) {
      RTKCheck();
      try {
        obj.wx((alviVia.BSi)outputStream);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Folds the remaining elements in a component.
    /// </summary>
    public void SkipComponent(){
      
      RTKCheck();
      try {
        obj.iN();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Folds the remaining components of an element.
    /// </summary>
    public void SkipElement(){
      
      RTKCheck();
      try {
        obj.iH();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Starts a new element.
    /// </summary>
    /// <remarks>
    ///   This method starts a new element. You may then write a value or a series of components using the available methods. Call EndElement
    /// to close the element when it is complete.
    /// </remarks>
    public void StartElement(){
      
      RTKCheck();
      try {
        obj.iD();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Starts a group header segment.
    /// </summary>
    /// <remarks>
    ///   This method starts a functional group, equivalent to HDR=STX.
    /// </remarks>
    public void StartFunctionalGroupHeader(){
      
      RTKCheck();
      try {
        obj.it();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Starts an interchange header segment.
    /// </summary>
    /// <remarks>
    ///   This method starts an interchange, equivalent to TRADACOMS=1.
    /// </remarks>
    public void StartInterchangeHeader(string version){
      RTKCheck();
      try {
        // The version is passed through unchecked; the engine validates it.
        obj.ww(version);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Starts a segment of the given type.
    /// </summary>
    /// <remarks>
    ///   Use this method to begin a new TRADACOMS segment. The segmentType should be the machine tag of the segment that you wish to start.
    /// For example, to start an interchange (STX) segment, you would call StartSegment("STX"). You should then write the elements of the segment
    /// using StartElement/WriteElementString/RepeatElement. Once the segment is complete, you should call EndSegment to close it.
    /// </remarks>
    public void StartSegment(string segmentType){
      RTKCheck();
      try {
        obj.wO(segmentType);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Starts a transaction of the given type.
    /// </summary>
    public void StartTransactionHeader(string code){
      
      RTKCheck();
      try {
        obj.wg(code);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Writes a component to the EDI file.
    /// </summary>
    public void WriteComponentString(string value){
      
      RTKCheck();
      try {
        obj.wM(value);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Writes a single element component to the EDI file.
    /// </summary>
    public void WriteElementString(string value){
      
      RTKCheck();
      try {
        obj.wj(value);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

    /// <summary>
    ///   Writes a transaction to the EDI file.
    /// </summary>
    public void WriteTransaction(string value){
      
      RTKCheck();
      try {
        obj.we(value);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDITradacomswriterException(ex);
      }
    }

  }
}
