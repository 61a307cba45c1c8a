using System;
using System.ComponentModel;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;
using nsoftware.async.IPWorksEDI;
using alviVia;
using ComponentModel = System.ComponentModel;
namespace nsoftware.async.IPWorksEDI {
  using Jdo = alviVia.Jdo;
  using Jdz = alviVia.Jdz;
  using JeS = alviVia.JeS;

  using Jqo = alviVia.Jqo;
  using Joz = alviVia.Joz;
  using Jq = alviVia.Jq;
  using JY = alviVia.JY;
  using Jed = alviVia.Jed;
  using JaJ = alviVia.JaJ;
  using e = alviVia.e;
  using M = alviVia.M;
  using wB = alviVia.wB;
	/// <summary>
	///   The Edifactwriter component is used to generate EDIFACT files.
	/// </summary>
	/// <remarks>
  ///   <para>This component allows applications to create EDIFACT files, whether from scratch or based on an existing .xsd and/or .bin file (a schema file).</para>
  ///   <para>To generate EDIFACT files from scratch, your code specifies characters to delimit segments, elements, components as well as the EDIFACT version. You can output the EDIFACT file exclusively with <see cref="Edifactwriter.StartSegment">StartSegment</see>, <see cref="Edifactwriter.WriteElementString">WriteElementString</see>, and <see cref="Edifactwriter.EndSegment">EndSegment</see>, or make use of <see cref="Edifactwriter.WriteComponentString">WriteComponentString</see> and <see cref="Edifactwriter.StartElement">StartElement</see> and <see cref="Edifactwriter.EndElement">EndElement</see> to mock elements made up of multiple components.</para> 
  ///   <para> The component also supports <see cref="Edifactwriter.StartInterchangeHeader">StartInterchangeHeader</see>, <see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see>, <see cref="Edifactwriter.CreateInterchangeFooter">CreateInterchangeFooter</see>, <see cref="Edifactwriter.StartFunctionalGroupHeader">StartFunctionalGroupHeader</see>, <see cref="Edifactwriter.StartTransactionHeader">StartTransactionHeader</see>, <see cref="Edifactwriter.CreateTransactionFooter">CreateTransactionFooter</see> and <see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see> to create segments that belong in interchanges, functional groups or transactions.</para> 
	/// </remarks>
  [ComponentModel.DefaultEvent("OnWarning")]
  [ComponentModel.LicenseProvider(typeof(EdifactwriterExtraValues))]
	public class Edifactwriter : Component, Jdo, Jdz {
    private JeS obj = null;
    private object syncObj = null;
    private License lob = null;

    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Any exception while looking up the context is treated as "no context", which sends the
    /// constructor to the plain Validate path.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static object httpCtx = null;

    private static object GetHttpContextBase() {
      return null;
    }
    private string rtk = null;

    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException found, so a
    /// cancelled call reaches the caller as a cancellation rather than wrapped in
    /// IPWorksEDIEdifactwriterException. If no link in the chain is a cancellation, it returns
    /// normally and the caller wraps the exception.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null)
      {
        if (e is System.Threading.Tasks.TaskCanceledException)
        {
          throw e;
        }

        e = e.InnerException;
      }
    }

    // Constructors
    public Edifactwriter()
      : this(null, null) {
    }
      
    public Edifactwriter(string rtk)
      : this(null, rtk) {
    }
      
    public Edifactwriter(IContainer container)
      : this(container, null) {
    }
      
    /// <summary>
    /// Every other constructor ends here. The container is registered before the inner object is
    /// built, so the component joins the container even if that build fails.
    /// </summary>
    public Edifactwriter(IContainer container, string rtk)
		{  
      if (container != null)
        container.Add(this);
      
      // Jqo thrown while configuring the inner object is swallowed, so construction completes.
      // Later calls then use obj as far as it was set up.
      try {
        syncObj = new object();
        obj = new JeS(this, syncObj);
        obj.E("IPWorksEDI");
        obj.C("8797");
        obj.g(0);
        obj.H("");
        obj.Y(0);
      } catch (Jqo) {
      }

      // Four license paths, first match wins: JY.F() marks the runtime check as passed, an
      // explicit rtk is checked now, a web-hosted runtime validates under a private context, and
      // anything else uses the ambient LicenseManager context.
      if (JY.F()) {
        rtk_pass = true;
      }
      else if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Swaps the process-wide LicenseManager.CurrentContext under a lock on the LicenseManager
        // type, so other code that locks the same object cannot see the temporary context.
        lock (typeof(LicenseManager)) {
          LicenseContext __ctxSave = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new e();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Edifactwriter), this);
          }
          catch (Exception) {
          }
          finally {
            // Unlocks and restores the saved context in finally, so the temporary context never
            // outlives this call, even when Validate throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = __ctxSave;
          }
        }
      }
      else {
        // Only this path keeps the License object, which MyDispose later releases.
        lob = LicenseManager.Validate(typeof(Edifactwriter), this);
      }
    }

    // Properties
    ///<summary>Information about the component. Click to visit the product web page.</summary>
    [ComponentModel.DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
    [ComponentModel.Editor("nsoftware.async.IPWorksEDI.AboutEdifactwriterTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [ComponentModel.ParenthesizePropertyName(true)]
    public String About {
      get {
        return "IPWorks EDI 2022 [Build 8797]";
      }
      // The setter ignores the value, and the getter always returns the fixed build string.
      set {}
    }

    private bool rtk_pass = false;

    ///<summary>Runtime license key (derived automatically from the development license).</summary>
    [ComponentModel.Browsable(false)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.DefaultValue("")]
    [ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // Returns a key that was set or already computed. Otherwise it derives one from M.G; a
        // failure there leaves rtk null and the getter returns "".
        if (rtk != null && rtk.Length > 0) {
          return rtk;
        } else {
          try {
            int i = 0;
            rtk = M.G(64, typeof(Edifactwriter), ref i);
          }
          catch (Exception) {}
          return rtk ?? "";
        }
      }
      // A null or empty value leaves the current key unchanged. The value "-" clears it, so the
      // next get derives a key again.
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }
    /// <summary>
    /// Runs the key check at most once per instance. Every public method calls this first, so after
    /// the first success each call costs only the flag test.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass)
      {
        M.k(64, typeof(Edifactwriter), rtk);
        rtk_pass = true;
      }
    }


    /// <summary>
    /// Runs on every Dispose call, not only the first. lob is set to null so it is released only
    /// once.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj!=null) obj.Dispose();
    }
    
    /// <summary>
    /// The guard semaphores are disposed only once, protected by the disposed flag. base.Dispose
    /// runs in finally, so it runs even if releasing the inner object throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try {
        MyDispose();
        if (!disposed) {
          // After this flag is set, each async method skips both WaitAsync and Release on its
          // guard, because the semaphores are already disposed and would throw
          // ObjectDisposedException.
          disposed = true;
          CompileSchemaGuard.Dispose();
          ConfigGuard.Dispose();
          CreateFunctionalGroupFooterGuard.Dispose();
          CreateInterchangeFooterGuard.Dispose();
          CreateTransactionFooterGuard.Dispose();
          DisplaySchemaInfoGuard.Dispose();
          EndElementGuard.Dispose();
          EndSegmentGuard.Dispose();
          FlushGuard.Dispose();
          LoadSchemaGuard.Dispose();
          LoadSchemaStreamGuard.Dispose();
          RepeatElementGuard.Dispose();
          ResetGuard.Dispose();
          SetOutputStreamGuard.Dispose();
          SkipComponentGuard.Dispose();
          SkipElementGuard.Dispose();
          StartElementGuard.Dispose();
          StartFunctionalGroupHeaderGuard.Dispose();
          StartInterchangeHeaderGuard.Dispose();
          StartSegmentGuard.Dispose();
          StartTransactionHeaderGuard.Dispose();
          WriteComponentStringGuard.Dispose();
          WriteElementStringGuard.Dispose();
          WriteTransactionGuard.Dispose();
        }
      }
      finally {
        base.Dispose(disposing);
      }
    }

    private bool disposed = false;
    
    // Events
    /// <summary>Information about errors during data delivery.</summary>
    [ComponentModel.Description("Information about errors during data delivery.")]
    public event System.EventHandler<EdifactwriterErrorEventArgs> OnError {
      add { onErrorHandler = (System.EventHandler<EdifactwriterErrorEventArgs>)System.Delegate.Combine(onErrorHandler, value); }
      remove { onErrorHandler = (System.EventHandler<EdifactwriterErrorEventArgs>)System.Delegate.Remove(onErrorHandler, value); }
    }
    
    System.EventHandler<EdifactwriterErrorEventArgs> onErrorHandler;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (onErrorHandler != null) {
        EdifactwriterErrorEventArgs e = new EdifactwriterErrorEventArgs();
        // Charset is read from the inner object when the event fires, so handlers decode with the
        // current setting.
        e.Charset = ((JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
          // Marshals only when a context is set and differs from the current one. When already on
          // that context, a Post-and-wait would have to run on the very thread that is waiting, so
          // the handler is called directly.
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(onErrorHandler, e);
          }
          else
          {
            onErrorHandler(this, e);
          }
        }
        catch (Exception ex)
        {
          // A throwing Error handler is not passed to ReportEventError, since that would raise
          // Error again with the same handler. The failure goes only to obj.N.
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(ce);
        }
      }
    }
    /// <summary>Fires whenever a segment is complete.</summary>
    [ComponentModel.Description("Fires whenever a segment is complete.")]
    public event System.EventHandler<EdifactwriterOutputEventArgs> OnOutput {
      add { onOutputHandler = (System.EventHandler<EdifactwriterOutputEventArgs>)System.Delegate.Combine(onOutputHandler, value); }
      remove { onOutputHandler = (System.EventHandler<EdifactwriterOutputEventArgs>)System.Delegate.Remove(onOutputHandler, value); }
    }
    
    System.EventHandler<EdifactwriterOutputEventArgs> onOutputHandler;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOutput(byte[] outputData)
    {
      if (onOutputHandler != null) {
        EdifactwriterOutputEventArgs e = new EdifactwriterOutputEventArgs();
        e.Charset = ((JY)obj).j();
        // The byte array is handed over without a copy. A handler that keeps it should copy it
        // before the writer reuses it.
        e._OutputDataB = outputData;
        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(onOutputHandler, e);
          }
          else
          {
            onOutputHandler(this, e);
          }
        }
        catch (Exception ex)
        {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
          // Reports the handler failure through the Error event first and then hands it to obj.N.
          // Both steps run only when an Output handler exists and it threw.
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    /// <summary>Fires whenever a validation warning is encountered.</summary>
    [ComponentModel.Description("Fires whenever a validation warning is encountered.")]
    public event System.EventHandler<EdifactwriterWarningEventArgs> OnWarning {
      add { onWarningHandler = (System.EventHandler<EdifactwriterWarningEventArgs>)System.Delegate.Combine(onWarningHandler, value); }
      remove { onWarningHandler = (System.EventHandler<EdifactwriterWarningEventArgs>)System.Delegate.Remove(onWarningHandler, value); }
    }

    System.EventHandler<EdifactwriterWarningEventArgs> onWarningHandler;

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition)
    {
      if (onWarningHandler != null) {
        EdifactwriterWarningEventArgs e = new EdifactwriterWarningEventArgs();
        e.Charset = ((JY)obj).j();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try
        {
          if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          {
            InvokeEvent(onWarningHandler, e);
          }
          else
          {
            onWarningHandler(this, e);
          }
        }
        catch (Exception ex)
        {
          Jqo ce = new Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
          // Same two-step report as in FireOutput: the Error event first, then obj.N.
          ReportEventError(ce);
          obj.N(ce);
        }
      }
    }
    /// <summary>
    /// Raises Error directly, without InvokeThrough marshalling and without setting Charset. It is
    /// called only from the Output and Warning catch blocks.
    /// </summary>
    private void ReportEventError(Jqo ce) {
      if (onErrorHandler != null) {
        EdifactwriterErrorEventArgs e = new EdifactwriterErrorEventArgs();
        
        e._ErrorCode = ce.n();
        e._Description = ce.S();
        onErrorHandler(this, e);
      }
    }

    SynchronizationContext invoker = null;

    ///<summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [ComponentModel.Browsable(true)]
    [ComponentModel.DefaultValue(null)]
    [ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    /// <summary>
    /// Posts the handler to the InvokeThrough context and polls until it has run, so from the
    /// firing thread every event still behaves synchronously. Handler changes to the event args are
    /// visible once this returns. syncObj stays locked for the whole wait.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        // The flag is set in finally, so the wait below ends even when the handler throws. The
        // exception is then rethrown here after the wait.
        invoker.Post(delegate(object obj) {
          try {
            onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            finished = true;
          }
        }, null
        );
        // Polls in 10-unit steps through Jq.I instead of blocking on a wait handle. If the context
        // never runs the posted delegate, this loop does not end.
        while (!finished) {
          Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }
    

    ///<summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [ComponentModel.Browsable(false)]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
    [ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The getter reads through the JY view of the inner object, and the setter hands the value
      // to obj.T.
      get { return ((JY)obj).k(); }
      set { obj.T(value); }
    }
    ///<summary>Controls how the output file is opened.</summary>
    [ComponentModel.Browsable(true)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.DefaultValue(EdifactwriterFileWriteModes.fwmCreate)]
    [ComponentModel.Description("Controls how the output file is opened.")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
    public EdifactwriterFileWriteModes FileWriteMode {
      get {
        try {
          // The inner integer is cast straight to the enum. A value outside the defined members
          // comes back as an unnamed enum value, not as an error.
          return (EdifactwriterFileWriteModes) obj.P();
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
      set {
        try {
          // The enum is passed on as its integer value. The constructor sets 0 the same way before
          // any user code runs.
          obj.g((int) value);
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }
  
    ///<summary>
    ///Contains the output data.
    ///</summary>
    ///<remarks>
    /// The entire EDIFACT file will be added to this string after it is generated.
		///<para>See Also:
    ///<list type=""><item><see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateInterchangeFooter">CreateInterchangeFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateTransactionFooter">CreateTransactionFooter</see></item>
    ///<item><see cref="Edifactwriter.EndSegment">EndSegment</see></item>
    ///<item><see cref="Edifactwriter.Flush">Flush</see></item>
    ///<item><see cref="Edifactwriter.Reset">Reset</see></item>
    ///<item><see cref="Edifactwriter.StartFunctionalGroupHeader">StartFunctionalGroupHeader</see></item>
    ///<item><see cref="Edifactwriter.StartInterchangeHeader">StartInterchangeHeader</see></item>
    ///<item><see cref="Edifactwriter.StartSegment">StartSegment</see></item>
    ///<item><see cref="Edifactwriter.StartTransactionHeader">StartTransactionHeader</see></item></list></para>
    /// </remarks>
    [ComponentModel.Browsable(false)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.Description("Contains the output data.")]
    [ComponentModel.ReadOnly(true)]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
    public byte[] OutputDataB {
      get {
        try {
          // Returns the buffered bytes as raw bytes. OutputData decodes these same bytes with the
          // current charset.
          return obj.k();
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }

    ///<summary>Contains the output data.</summary>
    ///<remarks>
    /// The entire EDIFACT file will be added to this string after it is generated.
		///<para>See Also:
    ///<list type=""><item><see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateInterchangeFooter">CreateInterchangeFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateTransactionFooter">CreateTransactionFooter</see></item>
    ///<item><see cref="Edifactwriter.EndSegment">EndSegment</see></item>
    ///<item><see cref="Edifactwriter.Flush">Flush</see></item>
    ///<item><see cref="Edifactwriter.Reset">Reset</see></item>
    ///<item><see cref="Edifactwriter.StartFunctionalGroupHeader">StartFunctionalGroupHeader</see></item>
    ///<item><see cref="Edifactwriter.StartInterchangeHeader">StartInterchangeHeader</see></item>
    ///<item><see cref="Edifactwriter.StartSegment">StartSegment</see></item>
    ///<item><see cref="Edifactwriter.StartTransactionHeader">StartTransactionHeader</see></item></list></para>
    /// </remarks>
    [ComponentModel.Browsable(true)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.Description("Contains the output data.")]
    [ComponentModel.DefaultValue("")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
    public String OutputData {
      get {
        try {
          // Decodes with the charset that applies at the moment of reading. Bytes written under
          // one charset and read after a change are decoded with the new one.
          return Joz.Y(obj.k(), ((JY)obj).j());
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }
    
    ///<summary>Specifies the name of the EDI file to write to.</summary>
    ///<remarks>
    /// This property contains the path and name of a file that will be opened and written to. 
		///<para>See Also:
    ///<list type=""><item><see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateInterchangeFooter">CreateInterchangeFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateTransactionFooter">CreateTransactionFooter</see></item>
    ///<item><see cref="Edifactwriter.EndSegment">EndSegment</see></item>
    ///<item><see cref="Edifactwriter.Flush">Flush</see></item>
    ///<item><see cref="Edifactwriter.Reset">Reset</see></item>
    ///<item><see cref="Edifactwriter.StartFunctionalGroupHeader">StartFunctionalGroupHeader</see></item>
    ///<item><see cref="Edifactwriter.StartInterchangeHeader">StartInterchangeHeader</see></item>
    ///<item><see cref="Edifactwriter.StartSegment">StartSegment</see></item>
    ///<item><see cref="Edifactwriter.StartTransactionHeader">StartTransactionHeader</see></item></list></para>
    /// </remarks>
    [ComponentModel.Browsable(true)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.Description("Specifies the name of the EDI file to write to.")]
    [ComponentModel.DefaultValue("")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
    public String OutputFile {
      get {
        try {
          return obj.C();
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
      set {
        try {
          // The constructor sets this to "" at creation time, matching the DefaultValue attribute.
          obj.H(value);
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }
    ///<summary>The format of the schema file.</summary>
    ///<remarks>
    ///    <para>Setting this property to <b>schemaAutomatic</b> will parse the schema file to decide which format to use.</para>
    ///<para>See Also:
    ///<list type=""><item><see cref="Edifactwriter.CreateFunctionalGroupFooter">CreateFunctionalGroupFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateInterchangeFooter">CreateInterchangeFooter</see></item>
    ///<item><see cref="Edifactwriter.CreateTransactionFooter">CreateTransactionFooter</see></item>
    ///<item><see cref="Edifactwriter.EndSegment">EndSegment</see></item>
    ///<item><see cref="Edifactwriter.Flush">Flush</see></item>
    ///<item><see cref="Edifactwriter.Reset">Reset</see></item>
    ///<item><see cref="Edifactwriter.StartFunctionalGroupHeader">StartFunctionalGroupHeader</see></item>
    ///<item><see cref="Edifactwriter.StartInterchangeHeader">StartInterchangeHeader</see></item>
    ///<item><see cref="Edifactwriter.StartSegment">StartSegment</see></item>
    ///<item><see cref="Edifactwriter.StartTransactionHeader">StartTransactionHeader</see></item></list></para>
    /// </remarks>
    [ComponentModel.Browsable(true)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.DefaultValue(EdifactwriterSchemaFormats.schemaAutomatic)]
    [ComponentModel.Description("The format of the schema file.")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Visible)]
    public EdifactwriterSchemaFormats SchemaFormat {
      get {
        try {
          // The getter reads through the Jed view of obj, while the setter calls obj.Y directly.
          // The constructor sets 0 through Y.
          return (EdifactwriterSchemaFormats) ((Jed)obj).j();
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
      set {
        try {
          obj.Y((int) value);
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }
    ///<summary>What to append after each segment delimiter.</summary>
    [ComponentModel.Browsable(false)]
    [ComponentModel.Category("EDIFACTWriter")]
    [ComponentModel.DefaultValue(EdifactwriterSuffixes.suffixNone)]
    [ComponentModel.Description("What to append after each segment delimiter.")]
    [ComponentModel.DesignerSerializationVisibility(ComponentModel.DesignerSerializationVisibility.Hidden)]
    public EdifactwriterSuffixes Suffix {
      get {
        try {
          // Returned as the raw integer cast to EdifactwriterSuffixes, with no range check.
          return (EdifactwriterSuffixes) obj.a();
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
      set {
        try {
          obj.D((int) value);
        }
        catch (Jqo oe) {
          throw new IPWorksEDIEdifactwriterException(oe);
        }
      }
    }

    // Methods
    /// <summary>
    /// Reads, parses, and compiles a schema.
    /// </summary>
    /// <remarks>
    ///   This method parses xsdSchema and saves its information into binSchema. 
    /// </remarks>
    /// <exception cref="IPWorksEDIEdifactwriterException"></exception>
    public Task CompileSchema(String xsdSchema, String binSchema) {
      return this.CompileSchema(xsdSchema, binSchema, CancellationToken.None);
    }

    /// <summary>
    /// Every async method follows the same shape: license check, wait on its own guard, hand the
    /// token to the inner object, run the operation, then clear the token and release the guard in
    /// finally.
    /// </summary>
    public async Task CompileSchema(String xsdSchema, String binSchema, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool compileSchemaHeld = false;
      try
      {
        if (!this.disposed)
        {
          // The guard is awaited only while the component is not disposed. After disposal the
          // operation runs without serialization.
          await this.CompileSchemaGuard.WaitAsync(cancellationToken);
          compileSchemaHeld = true;
        }
        this.obj.n(cancellationToken);
        // The token was handed to the inner object just before this line, so the operation itself
        // can observe cancellation and not only the guard wait.
        await this.obj.P(xsdSchema, binSchema);
      }
      catch (Jqo e)
      {
        // Only Jqo is converted here. A cancellation buried inside it is rethrown as it is, and
        // any other Jqo becomes IPWorksEDIEdifactwriterException.
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        // The token is reset to None in finally, before the release, so a later call never sees
        // this call's token.
        if (!this.disposed && compileSchemaHeld)
        {
          this.CompileSchemaGuard.Release();
        }
      }
    }

    // Guards serializing calls to each asynchronous method
    SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateFunctionalGroupFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateInterchangeFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim CreateTransactionFooterGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim EndElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim EndSegmentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim FlushGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim RepeatElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim SetOutputStreamGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SkipComponentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim SkipElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartElementGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartFunctionalGroupHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartInterchangeHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartSegmentGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim StartTransactionHeaderGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim WriteComponentStringGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim WriteElementStringGuard = new SemaphoreSlim(1,1);
    SemaphoreSlim WriteTransactionGuard = new SemaphoreSlim(1,1);
    /// <summary>
    /// Sets internal properties based on the provided configuration string.
    /// </summary>
    /// <remarks>
    ///   The configuration string is an alternative means of accessing the component's properties using the following syntax:
    /// 
    ///   Config("PropertyName=PropertyValue")
    /// </remarks>
    /// <exception cref="IPWorksEDIEdifactwriterException"></exception>
    public Task<string> Config(String configurationString) {
      return this.Config(configurationString, CancellationToken.None);
    }

    public async Task<string> Config(String configurationString, CancellationToken cancellationToken)
    {
      // These four keys are answered before the license check and without taking the guard. Only
      // an exact, case-sensitive match counts; "nodeid", for example, goes on to the inner object.
      if (configurationString=="NodeID") return wB.a();
      if (configurationString=="BuildInfo") return "22.0.8797";
      if (configurationString=="MajorVersion") return "22";
      if (configurationString=="LicenseInfo") return M.W(64, typeof(Edifactwriter), this.rtk, "");
      // The UseFIPSCompliantAPI test ignores case and leading whitespace, and it needs an '='
      // after at least one character. Before that setting is applied, M.N is called with the
      // current key.
      if (configurationString!=null && configurationString.TrimStart(new char[]{}).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=')>0) M.N(rtk);
      this.RTKCheck();
      bool configHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.ConfigGuard.WaitAsync(cancellationToken);
          configHeld = true;
        }
        ((JY)this.obj).n(cancellationToken);
        // All other strings, including null, go to the inner object after the license check, under
        // ConfigGuard.
        return await this.obj.U(configurationString);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        ((JY)this.obj).n(CancellationToken.None);
        if (!this.disposed && configHeld)
        {
          this.ConfigGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes the functional group footer based on information parsed from the schema.
    /// </summary>
    /// <remarks>
    ///   This method writes a functional group footer to the output.
    /// </remarks>
    public Task CreateFunctionalGroupFooter() {
      return this.CreateFunctionalGroupFooter(CancellationToken.None);
    }

    public async Task CreateFunctionalGroupFooter(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool createFunctionalGroupFooterHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.CreateFunctionalGroupFooterGuard.WaitAsync(cancellationToken);
          createFunctionalGroupFooterHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wU();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && createFunctionalGroupFooterHeld)
        {
          this.CreateFunctionalGroupFooterGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes the interchange footer based on information parsed from the schema.
    /// </summary>
    /// <remarks>
    ///   This method writes an interchange footer to the output.
    /// </remarks>
    public Task CreateInterchangeFooter() {
      return this.CreateInterchangeFooter(CancellationToken.None);
    }

    public async Task CreateInterchangeFooter(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool createInterchangeFooterHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.CreateInterchangeFooterGuard.WaitAsync(cancellationToken);
          createInterchangeFooterHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wx();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && createInterchangeFooterHeld)
        {
          this.CreateInterchangeFooterGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes a transaction footer based on information parsed from the schema.
    /// </summary>
    /// <remarks>
    ///   This method writes a transaction footer to the output.
    /// </remarks>
    public Task CreateTransactionFooter() {
      return this.CreateTransactionFooter(CancellationToken.None);
    }

    public async Task CreateTransactionFooter(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool createTransactionFooterHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.CreateTransactionFooterGuard.WaitAsync(cancellationToken);
          createTransactionFooterHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wj();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && createTransactionFooterHeld)
        {
          this.CreateTransactionFooterGuard.Release();
        }
      }
    }
    /// <summary>
    /// This method is accessible by the user to view what the schema expects of a document.
    /// </summary>
    /// <remarks>
    ///   This is a debugging method.
    /// </remarks>
    /// <exception cref="IPWorksEDIEdifactwriterException"></exception>
    public Task<string> DisplaySchemaInfo() {
      return this.DisplaySchemaInfo(CancellationToken.None);
    }

    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool displaySchemaInfoHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
          displaySchemaInfoHeld = true;
        }
        this.obj.n(cancellationToken);
        return await this.obj.L();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && displaySchemaInfoHeld)
        {
          this.DisplaySchemaInfoGuard.Release();
        }
      }
    }
    /// <summary>
    /// Closes the last element that was opened.
    /// </summary>
    /// <remarks>
    /// This method ends the element started by <see cref="Edifactwriter.StartElement">StartElement</see>.
    /// </remarks>
    public Task EndElement() {
      return this.EndElement(CancellationToken.None);
    }

    public async Task EndElement(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool endElementHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.EndElementGuard.WaitAsync(cancellationToken);
          endElementHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wC();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && endElementHeld)
        {
          this.EndElementGuard.Release();
        }
      }
    }
    /// <summary>
    ///   Ends the output of a segment.
    /// </summary>
    /// <remarks>This method ends the output of a segment, subsequently calling the <see cref=" Edifactwriter.OnOutput">OnOutput</see> event.
    /// </remarks>
    public Task EndSegment() {
      return this.EndSegment(CancellationToken.None);
    }

    public async Task EndSegment(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool endSegmentHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.EndSegmentGuard.WaitAsync(cancellationToken);
          endSegmentHeld = true;
        }
        this.obj.n(cancellationToken);
        // Completing the segment is the point at which the Output event fires, through FireOutput
        // on the awaiting path.
        await this.obj.wO();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && endSegmentHeld)
        {
          this.EndSegmentGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes buffered output to OutputData.
    /// </summary>
    public Task Flush() {
      return this.Flush(CancellationToken.None);
    }

    public async Task Flush(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool flushHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.FlushGuard.WaitAsync(cancellationToken);
          flushHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.ww();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && flushHeld)
        {
          this.FlushGuard.Release();
        }
      }
    }
    /// <summary>
    /// Loads a schema from a file.
    /// </summary>
    /// <remarks>
    ///   This is an alternative to using CompileSchema to load a schema.
    /// </remarks>
    public Task LoadSchema(String fileName) {
      return this.LoadSchema(fileName, CancellationToken.None);
    }

    public async Task LoadSchema(String fileName, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool loadSchemaHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.LoadSchemaGuard.WaitAsync(cancellationToken);
          loadSchemaHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.If(fileName);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && loadSchemaHeld)
        {
          this.LoadSchemaGuard.Release();
        }
      }
    }
    /// <summary>
    /// Loads a schema from a stream.
    /// </summary>
    public Task LoadSchemaStream(Stream schemaStream) {
      return this.LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool loadSchemaStreamHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.LoadSchemaStreamGuard.WaitAsync(cancellationToken);
          loadSchemaStreamHeld = true;
        }
        this.obj.n(cancellationToken);
        // The Stream is cast to JaJ. A Stream that is not a JaJ throws InvalidCastException, and
        // the Jqo handler does not catch it.
        await this.obj.IJ((JaJ) schemaStream);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && loadSchemaStreamHeld)
        {
          this.LoadSchemaStreamGuard.Release();
        }
      }
    }
    /// <summary>
    /// Repeats the current element.
    /// </summary>
    public Task RepeatElement() {
      return this.RepeatElement(CancellationToken.None);
    }

    public async Task RepeatElement(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool repeatElementHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.RepeatElementGuard.WaitAsync(cancellationToken);
          repeatElementHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wy();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && repeatElementHeld)
        {
          this.RepeatElementGuard.Release();
        }
      }
    }
    /// <summary>
    /// Resets the component's OutputData.
    /// </summary>
    public Task Reset() {
      return this.Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool resetHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.ResetGuard.WaitAsync(cancellationToken);
          resetHeld = true;
        }
        this.obj.n(cancellationToken);
        // Reset takes only ResetGuard, so a write that is already running under its own guard is
        // not held back by it.
        await this.obj.z();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && resetHeld)
        {
          this.ResetGuard.Release();
        }
      }
    }
    /// <summary>
    /// Set a stream as the output stream.
    /// </summary>
    /// <remarks>
    ///   Setting a stream as the output stream tells the component to write its output data to the stream rather
    /// than the OutputData buffer.
    /// </remarks>
    /// <exception cref="IPWorksEDIEdifactwriterException"></exception>
    public Task SetOutputStream(Stream outputStream) {
      return this.SetOutputStream(outputStream, CancellationToken.None);
    }

    public async Task SetOutputStream(Stream outputStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool setOutputStreamHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.SetOutputStreamGuard.WaitAsync(cancellationToken);
          setOutputStreamHeld = true;
        }
        this.obj.n(cancellationToken);
        // Same cast as LoadSchemaStream: a Stream that is not a JaJ fails with
        // InvalidCastException before the inner call starts.
        await this.obj.vf((JaJ) outputStream);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && setOutputStreamHeld)
        {
          this.SetOutputStreamGuard.Release();
        }
      }
    }
    /// <summary>
    /// Skips the current component.
    /// </summary>
    /// <remarks>
    ///   This method is used to skip an optional component.
    /// <code>
    ///   Edifactwriter.SkipComponent
    ///   Edifactwriter.WriteComponentString("TOPCODE")
    /// </code>
    /// </remarks>
    public Task SkipComponent() {
      return this.SkipComponent(CancellationToken.None);
    }

    public async Task SkipComponent(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool skipComponentHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.SkipComponentGuard.WaitAsync(cancellationToken);
          skipComponentHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wQ();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && skipComponentHeld)
        {
          this.SkipComponentGuard.Release();
        }
      }
    }
    /// <summary>
    /// Skips the current element.
    /// </summary>
    /// <remarks>
    /// <code>
    ///   Edifactwriter.SkipElement
    ///   Edifactwriter.WriteElementString("TOPCODE")
    /// </code>
    /// </remarks>
    public Task SkipElement() {
      return this.SkipElement(CancellationToken.None);
    }

    public async Task SkipElement(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool skipElementHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.SkipElementGuard.WaitAsync(cancellationToken);
          skipElementHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wR();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && skipElementHeld)
        {
          this.SkipElementGuard.Release();
        }
      }
    }
    /// <summary>
    /// Starts an element. The component writes out code to separate this element from the last one.
    /// </summary>
    /// <remarks>
    ///   This method starts an element. If elements already were written in the current segment, this method outputs the element 
    /// separator to denote the beginning of a new element. If this is the first element to be written for a segment, no element separator is output.
    /// </remarks>
    public Task StartElement() {
      return this.StartElement(CancellationToken.None);
    }

    public async Task StartElement(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool startElementHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.StartElementGuard.WaitAsync(cancellationToken);
          startElementHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wV();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && startElementHeld)
        {
          this.StartElementGuard.Release();
        }
      }
    }
    /// <summary>
    ///    Generates a EDIFACT functional group header.
    /// </summary>
    /// <remarks>This method generates the appropriate characters to begin a functional group in an EDIFACT stream.
    /// </remarks>
    public Task StartFunctionalGroupHeader() {
      return this.StartFunctionalGroupHeader(CancellationToken.None);
    }

    public async Task StartFunctionalGroupHeader(CancellationToken cancellationToken)
    {
      RTKCheck();
      bool startFunctionalGroupHeaderHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.StartFunctionalGroupHeaderGuard.WaitAsync(cancellationToken);
          startFunctionalGroupHeaderHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.wg();
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && startFunctionalGroupHeaderHeld)
        {
          this.StartFunctionalGroupHeaderGuard.Release();
        }
      }
    }
    /// <summary>
    /// Generates an EDIFACT interchange header.
    /// </summary>
    /// <remarks>
    /// This method generates the appropriate characters to
    ///   begin an interchange section in an EDIFACT stream.
    /// </remarks>
    public Task StartInterchangeHeader(String version) {
      return this.StartInterchangeHeader(version, CancellationToken.None);
    }

    public async Task StartInterchangeHeader(String version, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool startInterchangeHeaderHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.StartInterchangeHeaderGuard.WaitAsync(cancellationToken);
          startInterchangeHeaderHeld = true;
        }
        this.obj.n(cancellationToken);
        // The version string is passed through unchanged. Checking it is left to the inner writer
        // and reported as Jqo.
        await this.obj.vl(version);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && startInterchangeHeaderHeld)
        {
          this.StartInterchangeHeaderGuard.Release();
        }
      }
    }
    /// <summary>
    /// Generates an EDIFACT segment header.
    /// </summary>
    /// <remarks>
    /// This method generates the appropriate characters to begin a EDIFACT segment of the specified type.
    /// </remarks>
    public Task StartSegment(String segmentType) {
      return this.StartSegment(segmentType, CancellationToken.None);
    }

    public async Task StartSegment(String segmentType, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool startSegmentHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.StartSegmentGuard.WaitAsync(cancellationToken);
          startSegmentHeld = true;
        }
        this.obj.n(cancellationToken);
        // Each segment call takes only its own guard, so callers must keep Start, Write and End
        // calls in order themselves. Nothing here enforces segment structure.
        await this.obj.vn(segmentType);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && startSegmentHeld)
        {
          this.StartSegmentGuard.Release();
        }
      }
    }
    /// <summary>
    /// Generates the appropriate characters to begin a transaction set of the given type in an EDIFACT stream. 
    /// </summary>
    public Task StartTransactionHeader(String code) {
      return this.StartTransactionHeader(code, CancellationToken.None);
    }

    public async Task StartTransactionHeader(String code, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool startTransactionHeaderHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.StartTransactionHeaderGuard.WaitAsync(cancellationToken);
          startTransactionHeaderHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.vO(code);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && startTransactionHeaderHeld)
        {
          this.StartTransactionHeaderGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes a string of characters as a component.
    /// </summary>
    /// <remarks>
    ///   This method writes a component in the element. Before this method is called StartElement method needs to be called to mark 
    ///   the beginning of the element. Once the component has been written the element needs to be <see cref="Edifactwriter.EndElement">closed</see>.
    /// <code>
    ///   Component.StartElement
    ///   Component.WriteComponentString("SA")
    ///   Component.WriteComponentString("123456789")
    ///   Component.WriteComponentString("ZZ")
    ///   Component.SkipComponent
    ///   Component.WriteComponentString("4")
    ///   Component.EndElement
    /// </code>
    /// </remarks>
    public Task WriteComponentString(String value) {
      return this.WriteComponentString(value, CancellationToken.None);
    }

    public async Task WriteComponentString(String value, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool writeComponentStringHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.WriteComponentStringGuard.WaitAsync(cancellationToken);
          writeComponentStringHeld = true;
        }
        this.obj.n(cancellationToken);
        // WriteComponentString and WriteElementString use separate guards. An element and a
        // component written at the same time are not serialized against each other.
        await this.obj.vW(value);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && writeComponentStringHeld)
        {
          this.WriteComponentStringGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes a string as an element.
    /// </summary>
    /// <remarks>
    /// This method outputs to
    ///   the file or the OutputData property the EDIFACT characters corresponding to the value of the parameter value.
    /// </remarks>
    /// <exception cref="IPWorksEDIEdifactwriterException"></exception>
    public Task WriteElementString(String value) {
      return this.WriteElementString(value, CancellationToken.None);
    }

    public async Task WriteElementString(String value, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool writeElementStringHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.WriteElementStringGuard.WaitAsync(cancellationToken);
          writeElementStringHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.vI(value);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && writeElementStringHeld)
        {
          this.WriteElementStringGuard.Release();
        }
      }
    }
    /// <summary>
    /// Writes a line of data to the EDIFACT file.
    /// </summary>
    /// <remarks>
    /// This is primarily a convenience 
    ///   method for writing the complete contents of a segment (the complete string between segment delimiters).
    /// </remarks>
    public Task WriteTransaction(String value) {
      return this.WriteTransaction(value, CancellationToken.None);
    }
    
    public async Task WriteTransaction(String value, CancellationToken cancellationToken)
    {
      RTKCheck();
      bool writeTransactionHeld = false;
      try
      {
        if (!this.disposed)
        {
          await this.WriteTransactionGuard.WaitAsync(cancellationToken);
          writeTransactionHeld = true;
        }
        this.obj.n(cancellationToken);
        await this.obj.vU(value);
      }
      catch (Jqo e)
      {
        CheckCancelException(e);
        throw new IPWorksEDIEdifactwriterException(e);
      }
      finally
      {
        this.obj.n(CancellationToken.None);
        if (!this.disposed && writeTransactionHeld)
        {
          this.WriteTransactionGuard.Release();
        }
      }
    }
  }
}
