/*
 * Defines the HL7 writer component with its three event-argument types, its license provider and
 * its exception type. Hl7writer wraps one BgY engine that the constructor creates. Each public
 * property and method forwards to that engine and turns any ewr into the writer's exception type.
 * Public methods call RTKCheck first, so a runtime key is checked once before the first operation.
 * The engine reports back through the Fire methods. These fill an args object and run handlers
 * either inline or, when InvokeThrough is set and differs from the current context, by posting to
 * that context and waiting.
 */
using System;
using System.Text;
#pragma warning disable 0067
namespace nsoftware.IPWorksEDI {
 using System.ComponentModel;
 using System.IO;
 using alviVia;
 using System.Security.Cryptography.X509Certificates;

/// <summary>
/// Carries the code and text of an error. The fields are filled by FireError, or by
/// ReportEventError for a failing handler, before any handler runs.
/// </summary>
public class Hl7writerErrorEventArgs : System.EventArgs {
  
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  
  public string Description {
    get { return _Description; }
  }


/// <summary>
/// FireError sets Charset, but ReportEventError leaves it null; no getter in this type reads it.
/// </summary>
internal string Charset = null;
internal int _ErrorCode = 0;
internal string _Description = null;

public Hl7writerErrorEventArgs()
 {
 }
}
/// <summary>
/// Carries one completed segment's bytes to OnOutput handlers. OutputData is recomputed on every
/// read from the bytes and Charset through BSx.V, so both getters reflect the same array.
/// </summary>
public class Hl7writerOutputEventArgs : System.EventArgs {
  
  public byte[] OutputDataB {
    get { return _OutputDataB; }
  }

  public string OutputData {
    get { return BSx.V(OutputDataB, Charset); }
  }


internal string Charset = null;
internal byte[] _OutputDataB = null;

public Hl7writerOutputEventArgs()
 {
 }
}
/// <summary>
/// All seven values are copied as passed into FireWarning, and no getter transforms them.
/// </summary>
public class Hl7writerWarningEventArgs : System.EventArgs {
  
  public int WarnCode {
    get { return _WarnCode; }
  }

  
  public string Message {
    get { return _Message; }
  }

  
  public int SegmentNumber {
    get { return _SegmentNumber; }
  }

  
  public string SegmentTag {
    get { return _SegmentTag; }
  }

  
  public string SegmentErrorCode {
    get { return _SegmentErrorCode; }
  }

  
  public string ElementErrorCode {
    get { return _ElementErrorCode; }
  }

  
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

public Hl7writerWarningEventArgs()
 {
 }
}
/// <summary>
/// The LicenseProvider attribute makes LicenseManager.Validate use Hl7writerExtraValues for this
/// type.
/// </summary>
[LicenseProvider(typeof(Hl7writerExtraValues))]
[DefaultEvent("OnWarning")]
public class Hl7writer : System.ComponentModel.Component, alviVia.Bix, alviVia.BiB {

  public delegate void OnErrorHandler(object sender, Hl7writerErrorEventArgs e);
  public delegate void OnOutputHandler(object sender, Hl7writerOutputEventArgs e);
  public delegate void OnWarningHandler(object sender, Hl7writerWarningEventArgs e);

  /// <summary>
  /// A static key handed to LicenseManager.LockContext and UnlockContext, so the temporary context
  /// swap in the constructor is locked and unlocked with the same object.
  /// </summary>
  private static readonly object licenseManagerLock = new object();
  private static object httpCtx = null;

  /// <summary>
  /// The engine that every member forwards to. It is built with this component and syncObj, so the
  /// engine and InvokeEvent share one lock object.
  /// </summary>
  private alviVia.BgY obj;
  private object syncObj;
  /// <summary>
  /// rtk holds the runtime license key. rtk_pass records that RTKCheck has already handed it to
  /// Jai.u, so later calls skip that step.
  /// </summary>
  private string rtk;
  /// <summary>
  /// Holds the License returned by the plain Validate path; MyDispose releases it and sets it to
  /// null.
  /// </summary>
  private License lob;
  /// <summary>
  /// When set and different from the calling thread's context, InvokeEvent posts events through
  /// this context.
  /// </summary>
  private System.Threading.SynchronizationContext invoker;
  private bool rtk_pass = false;

  /// <summary>
  /// Returns httpCtx if it is set, else GetHttpContextBase's result, and turns any exception into
  /// null. A null result sends the constructor to the plain Validate branch.
  /// </summary>
  private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    } catch {
      return null;
    }
  }

  /// <summary>
  /// Always returns null, so GetHttpContext yields null unless httpCtx is set.
  /// </summary>
  private static object GetHttpContextBase() {
    return null;
  }

  public Hl7writer() : this(null, null) { }

  public Hl7writer(string rtk) : this(null, rtk) { }

  public Hl7writer(IContainer container) : this(container, null) { }

  /// <summary>
  /// Registers with the container first, then builds the engine and applies its initial settings.
  /// An ewr during setup is swallowed, which can leave obj null or partly configured. Licensing
  /// then takes one of three paths. An explicit key is stored and checked at once. In a web context
  /// at runtime, the current context is swapped for a Jat and validated with every error ignored.
  /// Otherwise Validate runs normally, its License is kept in lob, and any exception it throws
  /// reaches the caller.
  /// </summary>
  public Hl7writer(IContainer container, string rtk) {
    if (container != null)
      container.Add(this);
    try {
      syncObj = new object();
      obj = new alviVia.BgY(this, syncObj);
      obj.u("IPWorksEDI");
      obj.E("8797");
      obj.P(0);
      obj.C("");
      ((alviVia.BdL)obj).S(0);
    }
    catch (alviVia.ewr) { }

    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Locking the LicenseManager type together with LockContext keeps other threads from
      // changing CurrentContext while the Jat context is in place.
      lock (typeof(LicenseManager)) {
        LicenseContext savedContext = LicenseManager.CurrentContext;
        try {
          try {
            LicenseManager.CurrentContext = new alviVia.Jat();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Hl7writer), this);
          }
          catch (Exception) { }
        }
        finally {
          // The finally block always unlocks and restores the saved context, even when Validate
          // throws, so other validations see the original context.
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = savedContext;
        }
      }
    } else {
      lob = LicenseManager.Validate(typeof(Hl7writer), this);
    }
  }

  [ParenthesizePropertyName(true)]
  [DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
  [Description("Information about the component. Click to visit the product web page.")]
  [Editor("nsoftware.IPWorksEDI.AboutHl7writerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    // Returns a fixed string; the setter discards whatever is assigned.
    get { return "IPWorks EDI 2022 [Build 8797]"; }
    set { }
  }

  [DefaultValue("")]
  [Browsable(false)]
  [Description("Runtime license key (derived automatically from the development license).")]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    // Returns a non-empty stored key as it is. Otherwise it asks Jai.o with code 73 and caches the
    // result in rtk. It returns an empty string when that call yields null or throws.
    get {
      if (rtk != null && rtk.Length > 0)
        return rtk;
      try {
        int flag = 0;
        rtk = alviVia.Jai.o(73, typeof(Hl7writer), ref flag);
      }
      catch (Exception) { }
      return rtk ?? "";
    }
    // A null or empty value leaves rtk unchanged. The value "-" is first stored and then cleared
    // to null, so the next get derives a key again.
    set {
      if (value != null && value.Length > 0) {
        rtk = value;
      }
      if (value == "-")
        rtk = null;
    }
  }

  /// <summary>
  /// Calls Jai.u with the key at most once per successful check. The flag is set only after the
  /// call, so if Jai.u throws, the check repeats on the next method call.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      alviVia.Jai.u(73, typeof(Hl7writer), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// Sets lob to null after disposing it, so a second Dispose skips it. obj is disposed but not set
  /// to null.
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
  /// The finally block makes sure base Component disposal, which removes the component from its
  /// container and raises Disposed, runs even if MyDispose throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    }
    finally {
      base.Dispose(disposing);
    }
  }

  /**
   * Information about errors during data delivery.
   */
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  /**
   * Fires whenever a segment is complete.
   */
  [Description("Fires whenever a segment is complete.")]
  public event OnOutputHandler OnOutput;

  /**
   * Fires whenever a validation warning is encountered.
   */
  [Description("Fires whenever a validation warning is encountered.")]
  public event OnWarningHandler OnWarning;
  

  
  /**
   * Information about errors during data delivery.
   * 
   */
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description){
    // Builds the args only when a handler is attached. A handler exception is wrapped in an ewr
    // with code -1 and passed only to obj.TT. It is not routed through ReportEventError, which
    // would raise OnError again.
    if (OnError != null) {
      Hl7writerErrorEventArgs e = new Hl7writerErrorEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // Posts only when an invoker is set and differs from the current context. On a
        // single-threaded target context, posting and then waiting would block the very thread
        // that must run the callback.
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          InvokeEvent(OnError, e);
        else
          OnError(this, e);

      } catch (Exception ex) {
        alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.TT(ce);
      }
    }
  }

  /**
   * Fires whenever a segment is complete.
   * 
   */
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireOutput(byte[] outputData){
    // Passes the engine's array reference to the handler without copying it in this method.
    if (OnOutput != null) {
      Hl7writerOutputEventArgs e = new Hl7writerOutputEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._OutputDataB = outputData;
      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          InvokeEvent(OnOutput, e);
        else
          OnOutput(this, e);

      } catch (Exception ex) {
        // A failing Output handler is reported twice: first to OnError handlers through
        // ReportEventError, then to the engine through obj.TT.
        alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
        ReportEventError(ce);
        obj.TT(ce);
      }
    }
  }

  /**
   * Fires whenever a validation warning is encountered.
   * 
   */
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition){
    if (OnWarning != null) {
      Hl7writerWarningEventArgs e = new Hl7writerWarningEventArgs();
      e.Charset = ((alviVia.ewY)obj).H();
      e._WarnCode = warnCode;
      e._Message = message;
      e._SegmentNumber = segmentNumber;
      e._SegmentTag = segmentTag;
      e._SegmentErrorCode = segmentErrorCode;
      e._ElementErrorCode = elementErrorCode;
      e._ElementPosition = elementPosition;
      try {
        if (invoker != null && invoker != System.Threading.SynchronizationContext.Current)
          InvokeEvent(OnWarning, e);
        else
          OnWarning(this, e);

      } catch (Exception ex) {
        // Reported in the same two steps as an Output handler failure: first through
        // ReportEventError, then to obj.TT.
        alviVia.ewr ce = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
        ReportEventError(ce);
        obj.TT(ce);
      }
    }
  }
  /* *** end event firing methods *** */

  private void ReportEventError(alviVia.ewr ce) {
    // Fills ErrorCode and Description from the ewr and calls OnError directly on the current
    // thread, bypassing InvokeThrough. Charset stays null.
    if (OnError != null) {
      Hl7writerErrorEventArgs e = new Hl7writerErrorEventArgs();
      e._ErrorCode = ce.E();
      e._Description = ce.P();
      OnError(this, e);
    }
  }

  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  [Browsable(true)]
  [DefaultValue(null)]
  public System.Threading.SynchronizationContext InvokeThrough {
    get { return invoker; }
    // Assigning null makes handlers run on whichever thread fires the event.
    set { invoker = value; }
  }

  /// <summary>
  /// Holds syncObj, posts the handler call to the invoker, and loops calling ewz.F with syncObj and
  /// 10 until the posted callback sets finished. DynamicInvoke wraps a handler exception in
  /// TargetInvocationException. Its inner exception is captured and rethrown on the firing thread,
  /// where the Fire method's catch reports it.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post(new System.Threading.SendOrPostCallback(state => {
        try {
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
        }
        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
        finally {
          // Set in finally so the wait loop ends even when the handler throws.
          finished = true;
        }
      }), null);
      while (!finished) {
        alviVia.ewz.F(syncObj, 10);
      }
      // Throwing the captured exception object again resets its stack trace to this line.
      if (handlerError != null) throw handlerError;
    }
  }

  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [Browsable(false)]
  public object SyncRoot {
    // Both accessors call the engine directly and do not convert an ewr.
    get { return ((alviVia.ewY)obj).M(); }
    set { obj.Tl(value); }
  }


  /**
   * Controls how the output file is opened.
   */

  // *** Property: FileWriteMode ***

  [DefaultValue(Hl7writerFileWriteModes.fwmCreate)]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Description("Controls how the output file is opened.")]
  public Hl7writerFileWriteModes FileWriteMode {
    get {
      // Property accessors skip RTKCheck and only turn engine ewr errors into the writer's
      // exception type. Every property below follows this pattern.
      try { return (Hl7writerFileWriteModes)obj.B(); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
    set {
      // Forwards the enum as its int value with no range check here, so any int cast to the enum
      // reaches the engine.
      try { obj.P((int)value); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
  
  /**
   * Contains the output data.
   */

  // *** Property: OutputDataB ***

  [Category("HL7Writer")]
  [Browsable(false)]
  [ReadOnly(true)]
  [Description("Contains the output data.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public byte[] OutputDataB {
    get {
      try { return obj.w(); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
    

  [DefaultValue("")]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(true)]
  [Description("Contains the output data.")]
  public string OutputData {
    get { 
      // Recomputed on every read from the engine's current bytes and ((ewY)obj).H(), the same pair
      // that FireOutput stores in its args.
      try { return BSx.V(obj.w(), ((alviVia.ewY)obj).H()); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
  
  /**
   * Specifies the name of the EDI file to write to.
   */

  // *** Property: OutputFile ***

  [DefaultValue("")]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Description("Specifies the name of the EDI file to write to.")]
  public string OutputFile {
    get {
      try { return obj.S(); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
    set {
      try { obj.C(value); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
  
  /**
   * The format of the schema file.
   */

  // *** Property: SchemaFormat ***

  [DefaultValue(Hl7writerSchemaFormats.schemaAutomatic)]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Browsable(true)]
  [Description("The format of the schema file.")]
  public Hl7writerSchemaFormats SchemaFormat {
    get {
      // Reads through the BdL view of the engine, while the setter calls S(int) on obj directly.
      // The constructor sets the initial value with ((BdL)obj).S(0).
      try { return (Hl7writerSchemaFormats)((alviVia.BdL)obj).H(); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
    set {
      try { obj.S((int)value); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
  
  /**
   * What to append after each segment delimiter.
   */

  // *** Property: Suffix ***

  [DefaultValue(Hl7writerSuffixes.suffixNone)]
  [Category("HL7Writer")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Browsable(false)]
  [Description("What to append after each segment delimiter.")]
  public Hl7writerSuffixes Suffix {
    get {
      try { return (Hl7writerSuffixes)obj.a(); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
    set {
      try { obj.a((int)value); }
      catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
    }
  }
  
  /**
   * Compiles an HL7 doc to initialize the parser.
   */

  public void CompileSchema(string xsdSchema, string binSchema) {
// Every public method from here on has this shape: RTKCheck first, then one forwarded engine call,
// with any ewr turned into the writer's exception type.
RTKCheck();
    try {
obj.n(xsdSchema, binSchema);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Sets or retrieves Hl7 Writer configuration settings.
   */

  public string Config(string configurationString) {
    // Four keys are answered locally, matched case-sensitively and before RTKCheck: NodeID,
    // BuildInfo, MajorVersion and LicenseInfo. Any other string, null included, goes to the engine
    // after RTKCheck.
    if ("NodeID".Equals(configurationString))
      return alviVia.BhC.F();

    if ("BuildInfo".Equals(configurationString))
      return "22.0.8797";

    if ("MajorVersion".Equals(configurationString))
      return "22";

    if ("LicenseInfo".Equals(configurationString))
      return alviVia.Jai.E(73, typeof(Hl7writer), rtk, "");

    // Matches a string such as "  usefipscompliantapi=true". Leading whitespace is trimmed before
    // the name is compared ignoring case, and '=' must sit at an index above 0 in the untrimmed
    // string. After Jai.E runs, the string is still forwarded to the engine.
    if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      alviVia.Jai.E(rtk);
    }

    RTKCheck();
    try {
      return obj.TO(configurationString);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a functional group footer.
   */

  public void CreateFunctionalGroupFooter() {
RTKCheck();
    try {
obj.ic();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes an interchange footer.
   */

  public void CreateInterchangeFooter() {
RTKCheck();
    try {
obj.iV();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a transaction footer.
   */

  public void CreateTransactionFooter() {
RTKCheck();
    try {
obj.iB();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Outputs information about an HL7 schema.
   */

  public string DisplaySchemaInfo() {
RTKCheck();
    try {
      return obj.JM();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes an end element tag to the stream.
   */

  public void EndElement() {
RTKCheck();
    try {
obj.iM();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a segment delimiter to the output.
   */

  public void EndSegment() {
RTKCheck();
    try {
obj.ii();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes data to the OutputStream.
   */

  public void Flush() {
RTKCheck();
    try {
obj.z();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Loads an HL7 schema or sample file containing an HL7 schema.
   */

  public void LoadSchema(string fileName) {
RTKCheck();
    try {
obj.xe(fileName);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Loads an HL7 schema or sample file containing an HL7 schema.
   */

  public void LoadSchemaStream(Stream schemaStream) {
RTKCheck();
    try {
obj.xl((BSi)schemaStream);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a repeat element to the output.
   */

  public void RepeatElement() {
RTKCheck();
    try {
obj.ie();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Resets the object to its initial state.
   */

  public void Reset() {
RTKCheck();
    try {
obj.u();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Specifies the alternative stream that content will be written to.
   */

  public void SetOutputStream(Stream outputStream) {
RTKCheck();
    try {
obj.wx((BSi)outputStream);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Skips a sub-element of an element.
   */

  public void SkipComponent() {
RTKCheck();
    try {
obj.iN();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Skips an element within a segment.
   */

  public void SkipElement() {
RTKCheck();
    try {
obj.iH();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a start element tag to the stream.
   */

  public void StartElement() {
RTKCheck();
    try {
obj.iD();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a functional group header .
   */

  public void StartFunctionalGroupHeader() {
RTKCheck();
    try {
obj.it();
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes an interchange header.
   */

  public void StartInterchangeHeader(string version) {
RTKCheck();
    try {
// Passes the version string through unchanged; this method does no format check of its own.
obj.ww(version);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a start segment tag to the stream.
   */

  public void StartSegment(string segmentType) {
RTKCheck();
    try {
obj.wO(segmentType);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a transaction header.
   */

  public void StartTransactionHeader(string code) {
RTKCheck();
    try {
obj.wg(code);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes a component to the output.
   */

  public void WriteComponentString(string value) {
RTKCheck();
    try {
obj.wM(value);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes an element to the output.
   */

  public void WriteElementString(string value) {
RTKCheck();
    try {
obj.wj(value);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


  /**
   * Writes an HL7 transaction in one call.
   */

  public void WriteTransaction(string value) {
RTKCheck();
    try {
obj.we(value);
    }
    catch (alviVia.ewr e) { throw new IPWorksEDIHl7writerException(e); }
  }


}

/// <summary>
/// Follows the same flow as Hl7validatorExtraValues, but uses code 73, the same code that
/// RuntimeLicense and RTKCheck use, and casts the instance to Hl7writer.
/// </summary>
internal sealed class Hl7writerExtraValues : System.ComponentModel.LicenseProvider {
   public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {


    alviVia.JaN _val  = null;
    if (context == null) {
      return null;
    }
    if (context.UsageMode == LicenseUsageMode.Runtime) {
      string text = null;
      try {
        text = context.GetSavedLicenseKey(type, null);
      }
      catch (System.Security.SecurityException) {
      }
      if (text != null) {
        // Appends a NUL and encodes with Encoding.Default before wrapping. RuntimeLicense receives
        // the text without the NUL.
        _val = new alviVia.JaN(Encoding.Default.GetBytes(text + "\0"));
        Hl7writer c = (Hl7writer)instance;
        c.RuntimeLicense = text;
      }
      if (_val != null)
        return _val;
    }
    if (_val == null) {
      string key = null;
      int flag = 0;
      try {
        key = Jai.o(73, type, ref flag);
      }
      catch (Exception) {
      }
      // The saved key lets a later runtime GetSavedLicenseKey in this context return it. A null
      // key or a failed lookup saves nothing.
      if (key != null)
        context.SetSavedLicenseKey (type, key);
    }

    return new alviVia.JaN (null);
  }
}
/// <summary>
/// The internal constructor wraps an ewr. The serialization constructor and GetObjectData defer
/// entirely to the base type.
/// </summary>
[Serializable]
public class IPWorksEDIHl7writerException : IPWorksEDIException {

  public IPWorksEDIHl7writerException() { }
  public IPWorksEDIHl7writerException(string message) : base(message) { }
  public IPWorksEDIHl7writerException(string message, Exception inner) : base(message, inner) { }
  protected IPWorksEDIHl7writerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) {}
  [System.Security.SecurityCritical]
  public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info,  System.Runtime.Serialization.StreamingContext context)
  {
    base.GetObjectData(info, context);
  }
  internal IPWorksEDIHl7writerException(alviVia.ewr e) : base(e) { }
}
}
