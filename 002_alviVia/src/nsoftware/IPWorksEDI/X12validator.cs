/*
 * Wraps an X12 validation engine, held in obj, as a component that can sit on a designer surface
 * and forward its work to that engine. The constructor builds the engine, handing it this instance
 * and a shared lock object, sets its defaults and then runs one of three licence paths. Each
 * property and public method forwards to obj and rethrows alviVia.ewr as
 * IPWorksEDIX12validatorException, and the public methods call RTKCheck before reaching the
 * engine. The Fire methods, public but hidden from editors, pack their arguments into event args
 * and call the handlers either directly or through InvokeEvent on the InvokeThrough context.
 * Handler exceptions are wrapped in an ewr and passed to obj.TT.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Threading;
using nsoftware.IPWorksEDI;
using alviVia;
namespace nsoftware.IPWorksEDI {
  /// <summary>X12validator component. </summary>
  [DefaultEvent("OnValidationError")]
  [LicenseProvider(typeof(X12validatorExtraValues))]
  public class X12validator : System.ComponentModel.Component, alviVia.BNM, alviVia.Bie {
    /// <summary>
    /// Key handed to both LockContext and UnlockContext, which must receive the same object. Being
    /// static, it is shared by every instance.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// GetHttpContext yields httpCtx when that is non-null and otherwise whatever
    /// GetHttpContextBase returns, and any exception becomes null. With httpCtx null and
    /// GetHttpContextBase returning null, the result is null, so a constructor given no key takes
    /// the final plain Validate branch.
    /// </summary>
    private static object httpCtx = null;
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
    /// Engine that holds the parse and validation state. Properties, events and public methods all
    /// reach it through plain calls or through casts to its interfaces.
    /// </summary>
    private alviVia.BxY obj;
    /// <summary>
    /// Set by the first RTKCheck, so the key reaches alviVia.Jai.u at most once per instance. It is
    /// never cleared, so a key assigned later through RuntimeLicense is not handed on by RTKCheck.
    /// </summary>
    private bool rtk_pass = false;
    /// <summary>
    /// Same object the engine receives in its constructor. InvokeEvent locks it and passes it to
    /// alviVia.ewz.F while waiting for a posted handler.
    /// </summary>
    private Object syncObj;
    /// <summary>
    /// Runtime key. It is set by the constructor, by the RuntimeLicense setter or by the getter's
    /// derivation, and null means none is known.
    /// </summary>
    private String rtk;

    /// <summary>
    /// Internal is licensed flag.
    /// </summary>
    private System.ComponentModel.License lob;

    /// <summary>
    /// The three short constructors all forward to the two-argument one, with null standing for "no
    /// container" and "no key".
    /// </summary>
    public X12validator() : this(null, null) { }
    public X12validator(String rtk) : this(null, rtk) { }
    public X12validator(System.ComponentModel.IContainer container) : this(container, null) { }

    public X12validator(System.ComponentModel.IContainer container, String rtk) {
      // Registering with a container makes that container's disposal dispose this component as
      // well, which runs MyDispose.
      if (container != null)
        container.Add(this);
      // Sets up the engine with product name, build and default input. Schema format 0 matches the
      // schemaAutomatic default. An alviVia.ewr thrown here is swallowed, which can leave obj
      // partly configured, or null if the constructor threw.
      try {
        // The lock object is created first because the engine constructor receives it.
        this.syncObj = new Object();
        this.obj = new alviVia.BxY(this, this.syncObj);
        obj.u("IPWorksEDI");
        obj.E("8797");
        obj.H("");
        obj.S(0);
      } catch(alviVia.ewr) {
      }

      // A non-null key, even "", takes this branch. It is stored and checked at once, and
      // LicenseManager is not consulted.
      if (rtk != null) {
        this.rtk = rtk;
        this.RTKCheck();
      }
      else if (GetHttpContext() != null &&
        LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // Runs while a process-wide lock on the LicenseManager type is held. For the duration, the
        // licence context is replaced with alviVia.Jat and locked with licenseManagerLock. The
        // finally block unlocks and restores the old context in the reverse order, so other
        // components' licence checks see the original context again. Validation failures on this
        // path are swallowed, so lob stays null.
        lock (typeof(LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new alviVia.Jat();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(X12validator), this);
          }
          catch (Exception) {
          }
          finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
      }
      else {
        // LicenseManager.Validate throws LicenseException when no valid licence is found. It is
        // not caught here, so construction fails. On success the licence object is kept in lob
        // until MyDispose.
        this.lob = LicenseManager.Validate(typeof(X12validator), this);
      }
    }

    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [Editor("nsoftware.IPWorksEDI.AboutX12validatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    public String About {
      // Returns a fixed text, and the setter discards whatever value it is given.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set { }
    }


    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
    [Category("X12Validator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
         public String RuntimeLicense {
      // Returns the cached key when it is non-empty. Otherwise it derives the key through
      // alviVia.Jai.o and caches it in rtk, and any failure yields "".
      get {
        // An empty cached key counts as absent, so the getter tries to derive a new one.
        if (rtk != null && rtk.Length > 0)
          return this.rtk;

        try {
          // c is only a ref argument for the call, and its value afterwards is not read.
          int c = 0;
          rtk = alviVia.Jai.o(35, typeof(X12validator), ref c);
        }
        catch (Exception) {
        }

        // When derivation failed and rtk stayed null, callers get "" rather than null.
        return (rtk != null) ? rtk : "";
      }
      // Null and "" leave the stored key unchanged. "-" is first stored, being non-empty, and then
      // cleared to null by the next test, so the following get derives a key again.
      set {
        if (value != null && value.Length > 0) {
          this.rtk = value;
        }
        if (value == "-")
          this.rtk = null;
      }
    }

    /// <summary>
    /// Every public method except the four locally answered Config names passes through here before
    /// the engine is called.
    /// </summary>
    private void RTKCheck() {
      if (!rtk_pass) {
        alviVia.Jai.u(35, typeof(X12validator), this.rtk);
        rtk_pass = true;
      }
    }

    /// <summary>
    /// lob is disposed and nulled, so a second call skips it. obj is disposed but not nulled, so a
    /// repeated Dispose calls obj.Dispose again.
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
    /// The finally block makes sure the base Component disposal, which removes the component from
    /// its site, runs even if MyDispose throws.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #region Public Properties
    #region SyncRoot Property (X12validator Class)
    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {
        // Read through the ewY interface and written through Tl. Unlike the other properties, ewr
        // is not converted to IPWorksEDIX12validatorException here.
        return ((alviVia.ewY)this.obj).M();
      }
      set {
        this.obj.Tl(value);
      }
    }

    #endregion
    #region EDIStandardVersion Property (X12validator Class)
    /// <summary>The version of the EDI specification.</summary>
    /// <remarks>
    /// The version of the EDI Standard specification.
    /// </remarks>
    [Category("X12Validator")]
    [DefaultValue("")]
    [Description("The version of the EDI specification.")]
    [ReadOnly(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public string EDIStandardVersion {
      get {
        // Read-only. The value comes from the engine through the BdL interface.
        try { return ((alviVia.BdL)obj).L(); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
    }

    #endregion

    #region InputData Property (X12validator Class)
    /// <summary>The data to parse.</summary>
    /// <remarks>
    /// A string (or the collection of bytes of an object) that represents the data to parse.  This data will not have corresponding XML element tags.
    /// </remarks>
    [Browsable(true)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("X12Validator")]
    [Description("The data to parse.")]
    public string InputData {
      get {
        // This calls the engine class's own M. SyncRoot calls M through the ewY interface, which
        // under explicit interface implementation can be a different member despite the shared
        // name.
        try { return this.obj.M(); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
      set {
        // The constructor sets this same value to "" at start-up, so a new component begins with
        // empty input text.
        try { this.obj.H(value);}
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
    }

    #endregion
    #region InputFile Property (X12validator Class)
    /// <summary>The file to parse.</summary>
    /// <remarks>
    /// The name of the file from which to read.  This file will not have corresponding XML element tags.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("The file to parse.")]
    [DefaultValue("")]
    [Browsable(false)]
    [Category("X12Validator")]
    public string InputFile {
      get {
        // Read through the Bgw interface and written through o. Which input source the engine uses
        // when both InputData and InputFile are set depends on the engine.
        try { return ((alviVia.Bgw)obj).V(); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
      set {
        try { obj.o(value); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
    }

    #endregion
    #region SchemaFormat Property (X12validator Class)
    /// <summary>The format of the schema file.</summary>
    /// <remarks>
    /// Indicates the format of the schema that is being loaded into the component from a file, single line of text, multi-line text, or byte array.
    /// 
    /// The specified format is applicable to the content of the <em>schemaSource</em> parameter supplied to <see cref="LoadSchema">LoadSchema</see>.  An appropriate value should be set prior to invoking the methods.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("The format of the schema file.")]
    [DefaultValue(X12validatorSchemaFormats.schemaAutomatic)]
    [Category("X12Validator")]
    public X12validatorSchemaFormats SchemaFormat {
      get {
        // The engine's int is cast straight to the enum. A value outside the defined members still
        // casts without error and comes back as an undefined enum value.
        try { return (X12validatorSchemaFormats) obj.H(); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
      set {
        // The enum's underlying int is passed on. The constructor's S(0) sets the same slot.
        try { obj.S((int)value); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
    }

    #endregion

    #region ValidationErrors Property (X12validator Class)
    /// <summary>Collection of validation errors for the current document.</summary>
    /// <remarks>
    /// Collection of validation errors for the current document.
    /// 
    /// Contains the collection of <see cref="ValidationErrorDetail" /> that occurred since the last call to <see cref="Validate" /> or <see cref="Reset" />.
    /// </remarks>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("X12Validator")]
    [Description("Collection of validation errors for the current document.")]
    public ValidationErrorDetailList ValidationErrors {
      get {
        // A new list wrapper is built around obj.L() on every read, so two reads return different
        // list objects.
        try { return new ValidationErrorDetailList(obj.L(), true); }
        catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
      }
    }

    #endregion
    #region OnEndFunctionalGroup Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
    public delegate void OnEndFunctionalGroupHandler(object sender, X12validatorEndFunctionalGroupEventArgs e);


    /// <summary>
    /// Returns at once when no handler is attached, so no event args are built. Charset is taken
    /// from the engine at the moment of firing, and the underscored fields are filled directly.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
      if (OnEndFunctionalGroup != null) {
        X12validatorEndFunctionalGroupEventArgs e = new X12validatorEndFunctionalGroupEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;

        try {
          // With InvokeThrough null, or equal to the calling thread's current context, the handler
          // runs on this thread. Any other context goes through InvokeEvent, which blocks until
          // the handler has run there.
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnEndFunctionalGroup, e);
          else
            OnEndFunctionalGroup(this, e);
        }
        catch (Exception ex) {
          // The handler's exception is wrapped with code -1 and its message prefixed.
          // ReportEventError then raises OnError synchronously, and TT hands the error to the
          // engine. If an OnError handler throws inside ReportEventError, TT is not reached and
          // that exception leaves this method.
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnEndInterchange Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event OnEndInterchangeHandler OnEndInterchange;
    public delegate void OnEndInterchangeHandler(object sender, X12validatorEndInterchangeEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
      // Follows the same null check, args building and dispatch as FireEndFunctionalGroup, but the
      // args carry no count.
      if (OnEndInterchange != null) {
        X12validatorEndInterchangeEventArgs e = new X12validatorEndInterchangeEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnEndInterchange, e);
          else
            OnEndInterchange(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnEndLoop Event (X12validator Class)
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event OnEndLoopHandler OnEndLoop;
    public delegate void OnEndLoopHandler(object sender, X12validatorEndLoopEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop() {
      // The event args carry only Charset, because the method takes no arguments.
      if (OnEndLoop != null) {
        X12validatorEndLoopEventArgs e = new X12validatorEndLoopEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnEndLoop, e);
          else
            OnEndLoop(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnEndTransaction Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event OnEndTransactionHandler OnEndTransaction;
    public delegate void OnEndTransactionHandler(object sender, X12validatorEndTransactionEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
      // Count and full segment are copied as given. The pattern matches the other Fire methods.
      if (OnEndTransaction != null) {
        X12validatorEndTransactionEventArgs e = new X12validatorEndTransactionEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnEndTransaction, e);
          else
            OnEndTransaction(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnError Event (X12validator Class)
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    public delegate void OnErrorHandler(object sender, X12validatorErrorEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // Unlike the other Fire methods, its catch does not call ReportEventError. A throwing
      // OnError handler therefore does not raise OnError again, and its error goes only to TT.
      if (OnError != null) {
        X12validatorErrorEventArgs e = new X12validatorErrorEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnError, e);
          else
            OnError(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnResolveSchema Event (X12validator Class)
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event OnResolveSchemaHandler OnResolveSchema;
    public delegate void OnResolveSchemaHandler(object sender, X12validatorResolveSchemaEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion) {
      // Args carry the transaction code and standard version, and the same dispatch and error path
      // as the other Fire methods apply.
      if (OnResolveSchema != null) {
        X12validatorResolveSchemaEventArgs e = new X12validatorResolveSchemaEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._TransactionCode = transactionCode;
        e._StandardVersion = standardVersion;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnResolveSchema, e);
          else
            OnResolveSchema(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnSegment Event (X12validator Class)
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event OnSegmentHandler OnSegment;
    public delegate void OnSegmentHandler(object sender, X12validatorSegmentEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment) {
      // Copies tag, name, loop name and raw segment text into the args, then dispatches like the
      // other Fire methods.
      if (OnSegment != null) {
        X12validatorSegmentEventArgs e = new X12validatorSegmentEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._Name = name;
        e._LoopName = loopName;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnSegment, e);
          else
            OnSegment(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnStartFunctionalGroup Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
    public delegate void OnStartFunctionalGroupHandler(object sender, X12validatorStartFunctionalGroupEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
      // Same build and dispatch pattern as FireStartInterchange, with tag, control number and full
      // segment.
      if (OnStartFunctionalGroup != null) {
        X12validatorStartFunctionalGroupEventArgs e = new X12validatorStartFunctionalGroupEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnStartFunctionalGroup, e);
          else
            OnStartFunctionalGroup(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnStartInterchange Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event OnStartInterchangeHandler OnStartInterchange;
    public delegate void OnStartInterchangeHandler(object sender, X12validatorStartInterchangeEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
      // Same build and dispatch pattern as FireStartFunctionalGroup.
      if (OnStartInterchange != null) {
        X12validatorStartInterchangeEventArgs e = new X12validatorStartInterchangeEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnStartInterchange, e);
          else
            OnStartInterchange(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnStartLoop Event (X12validator Class)
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event OnStartLoopHandler OnStartLoop;
    public delegate void OnStartLoopHandler(object sender, X12validatorStartLoopEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name) {
      // The args carry only the loop name besides Charset.
      if (OnStartLoop != null) {
        X12validatorStartLoopEventArgs e = new X12validatorStartLoopEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Name = name;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnStartLoop, e);
          else
            OnStartLoop(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnStartTransaction Event (X12validator Class)
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event OnStartTransactionHandler OnStartTransaction;
    public delegate void OnStartTransactionHandler(object sender, X12validatorStartTransactionEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
      // Adds the transaction code to the tag, control number and full segment.
      if (OnStartTransaction != null) {
        X12validatorStartTransactionEventArgs e = new X12validatorStartTransactionEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Code = code;
        e._FullSegment = fullSegment;

        try {
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnStartTransaction, e);
          else
            OnStartTransaction(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion
    #region OnValidationError Event (X12validator Class)
    [Description("Fires whenever a validation error is encountered.")]
    public event OnValidationErrorHandler OnValidationError;
    public delegate void OnValidationErrorHandler(object sender, X12validatorValidationErrorEventArgs e);


    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) {
      // Copies all ten error details into the args without checking them. For example, line and
      // column pass through exactly as the caller supplies them.
      if (OnValidationError != null) {
        X12validatorValidationErrorEventArgs e = new X12validatorValidationErrorEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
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
          if (this.invoker != null && this.invoker != SynchronizationContext.Current)
            InvokeEvent(OnValidationError, e);
          else
            OnValidationError(this, e);
        }
        catch (Exception ex) {
          alviVia.ewr err = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ValidationError event handler: " + ex.Message);
          ReportEventError(err);
          obj.TT(err);
        }
      }
    }

    #endregion

    #region Reporting
    #region ReportEventError

    /// <summary>
    /// OnError is called directly on the current thread, even when InvokeThrough is set, and
    /// Charset is left unset on these args. Code and description come from the ewr's E and P.
    /// </summary>
    private void ReportEventError(alviVia.ewr ce) {
      if (OnError != null) {
        X12validatorErrorEventArgs e = new X12validatorErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();

        OnError(this, e);
      }
    }

    #endregion
    #endregion
    #region SynchronizationContext
    /// <summary>
    /// Null by default, which makes every Fire method call its handlers directly.
    /// </summary>
    private SynchronizationContext invoker;

    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    [Browsable(true)]
    [DefaultValue(null)]
    public System.Threading.SynchronizationContext InvokeThrough {
      // Stored as given, without checks. It is read anew on each firing, so a change takes effect
      // for the next event.
      get { return this.invoker; }
      set { this.invoker = value; }
    }

    /// <summary>
    /// The whole post-and-wait runs under syncObj, so only one marshalled handler is in flight per
    /// component at a time.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (this.syncObj) {
        // Both locals are captured by the posted delegate and written on the invoker's thread,
        // then read here after the wait.
        bool finished = false;
        Exception handlerError = null;
        // Queues the handler on the chosen context and blocks until it has run. The flag is set in
        // a finally block, so the wait still ends when the handler throws. Any exception from the
        // handler is rethrown here after the wait, so this component's catch blocks see it.
        this.invoker.Post(delegate(object obj) {
          try {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException, and the
            // catch unwraps it. Other exception types are not captured, though the finally block
            // still ends the wait.
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            finished = true;
          }
        }, null);

        // Polls every 10 units through alviVia.ewz.F while holding syncObj. If the invoker's
        // context is the thread that is already waiting here, the posted delegate can never run
        // and this loop never exits. That is why callers only take this path when the invoker
        // differs from SynchronizationContext.Current.
        while (!finished)
          alviVia.ewz.F(syncObj, 10);
        // The unwrapped inner exception is thrown, so the Fire method's catch sees the handler's
        // own exception type rather than TargetInvocationException.
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion


    #endregion


    #region Public Methods
    #region CompileSchema Method (X12validator Class)
    /// <summary>Compile the schema information for defining an Schema Data Document.</summary>
    public void CompileSchema(string xsdSchema, string binSchema) {
          
      // Same order as the other public methods: the key check first, then the engine call, with
      // ewr converted to IPWorksEDIX12validatorException.
      this.RTKCheck();

      try { obj.n(xsdSchema, binSchema); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region Config Method (X12validator Class)
    /// <summary>
    /// Four exact names, NodeID, BuildInfo, MajorVersion and LicenseInfo, are answered locally
    /// without RTKCheck or the engine. Any other string, null included, goes to obj.TO after
    /// RTKCheck.
    /// </summary>
    public string Config(string configurationString) {
      // The matches use == and are therefore exact and case-sensitive, so "nodeid" goes on to the
      // engine.
      if (configurationString == "NodeID")
        return alviVia.BhC.F();
      else if (configurationString == "BuildInfo")
        return "22.0.8797";
      else if (configurationString == "MajorVersion")
        return "22";
      else if (configurationString == "LicenseInfo")
        return alviVia.Jai.E(35, typeof(X12validator), this.rtk, "");
      else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
        alviVia.Jai.E(this.rtk);

      // A UseFIPSCompliantAPI setting also ends up here. It is first passed through alviVia.Jai.E
      // with the key, and the same string then reaches the engine. For example, "
      // usefipscompliantapi=true" matches, since leading spaces are trimmed and case is ignored,
      // while the bare name without '=' skips the Jai.E call.
      this.RTKCheck();
      try { return obj.TO(configurationString); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region DisplaySchemaInfo Method (X12validator Class)
    /// <summary>Display status information about the schema.</summary>
    public string DisplaySchemaInfo() {
          
      // Returns the engine's text about the loaded schema.
      this.RTKCheck();

      try { return obj.JM(); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region DisplayXMLInfo Method (X12validator Class)
    /// <summary>Display status information about the message.</summary>
    public string DisplayXMLInfo() {
          
      // Returns the engine's text about the current message.
      this.RTKCheck();

      try { return obj.uI(); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region Flush Method (X12validator Class)
    /// <summary>Clean the component.</summary>
    public void Flush() {
          
      // The engine's uD does the work. Exceptions are wrapped as in the other methods.
      this.RTKCheck();

      try { obj.uD(); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region LoadSchema Method (X12validator Class)
    /// <summary>Load the schema information from a file.</summary>
    public void LoadSchema(string fileName) {
          
      // The file name goes to the engine unchanged, and the engine reports any loading error as
      // ewr.
      this.RTKCheck();

      try { obj.xe(fileName); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region LoadSchemaStream Method (X12validator Class)
    /// <summary>Load the schema information.</summary>
    public void LoadSchemaStream(Stream schemaStream) {
          
      this.RTKCheck();

      // The caller's Stream is cast to alviVia.BSi. A Stream that is not a BSi fails with
      // InvalidCastException, which the ewr catch here does not wrap.
      try { obj.xl((alviVia.BSi)schemaStream); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region Reset Method (X12validator Class)
    /// <summary>Reset the component.</summary>
    public void Reset() {
          
      // ValidationErrors documents that a reset clears the collected errors. Here that is left to
      // the engine's uo.
      this.RTKCheck();

      try { obj.uo(); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region SetInputStream Method (X12validator Class)
    /// <summary>Load the data from a stream.</summary>
    public void SetInputStream(Stream inputStream) {
          
      // The input stream is cast to alviVia.BSi the same way the schema stream is, so other Stream
      // types fail before the engine is called.
      this.RTKCheck();

      try { obj.B((alviVia.BSi)inputStream); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion
    #region Validate Method (X12validator Class)
    /// <summary>Validate the input.</summary>
    public void Validate() {
          
      // The key check runs before validation, as in every public method.
      this.RTKCheck();

      // Errors found during validation are reported through OnValidationError and collected in
      // ValidationErrors. An alviVia.ewr from the engine is rethrown as
      // IPWorksEDIX12validatorException.
      try { obj.V(); }
      catch (alviVia.ewr caught) { throw new IPWorksEDIX12validatorException(caught); }
    }

    #endregion

    #endregion




  }
}
