/*
 * Wraps an inner alviVia.Bwo engine as a designer-visible component. Each property and public
 * method forwards to that engine and rethrows its ewr errors as
 * IPWorksEDICargotranslatorException. FireError and FireResolveSchema build event-args objects and
 * raise OnError or OnResolveSchema, either directly or marshalled through the InvokeThrough
 * SynchronizationContext. Licensing is settled in the constructor, either from a runtime key
 * checked by RTKCheck or through LicenseManager and the CargotranslatorExtraValues provider.
 * LoadSchema, Reset, the stream setters, Translate and most Config calls run RTKCheck before
 * touching the engine.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  ///   A data translator for Cargo-Imp messages.
  /// </summary>
  [DefaultEvent("OnResolveSchema")]
  [LicenseProvider(typeof(nsoftware.IPWorksEDI.CargotranslatorExtraValues))]
  public class Cargotranslator: System.ComponentModel.Component, alviVia.BLY, alviVia.BLf {

    /// <summary>
    /// Static key passed to LicenseManager.LockContext and UnlockContext, so the swapped license
    /// context cannot be changed by other code while Validate runs.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    #region Inner Types

    #region Event Definitions

    /// <summary>
    /// Checked first by GetHttpContext, before it falls back to GetHttpContextBase.
    /// </summary>
    static private object httpCtx = null;

    ///<summary>This event fires when a parsing error is encountered in a Cargo-IMP message.</summary>
    public delegate void OnErrorHandler(object sender, CargotranslatorErrorEventArgs e);
    ///<summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
    public delegate void OnResolveSchemaHandler(object sender, CargotranslatorResolveSchemaEventArgs e);


    #endregion

    #endregion

    #region Static region

    private static object GetHttpContext()
    {
      try {
        // Any exception here yields null. The constructor takes its context-swapping license
        // branch only when this result is non-null.
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    private static object GetHttpContextBase() {
      return null;

    }

    #endregion

    #region Fields

    /// <summary>
    /// The engine every property and method forwards to. It is created in the constructor with this
    /// instance and syncObj, and disposed in MyDispose.
    /// </summary>
    private alviVia.Bwo obj;

    /// <summary>
    /// License returned by LicenseManager.Validate in the constructor's last branch, held until
    /// MyDispose disposes it.
    /// </summary>
    private System.ComponentModel.License lob = null;
    /// <summary>
    /// Runtime key. It is set from the constructor argument or RuntimeLicense, filled lazily by the
    /// RuntimeLicense getter, and passed to Jai in RTKCheck and Config.
    /// </summary>
    private string rtk = null;
    /// <summary>
    /// Private lock shared with the engine. InvokeEvent holds it while it waits for a posted
    /// handler to finish.
    /// </summary>
    private object syncObj;

    #endregion

    #region Constructors

    public Cargotranslator() : this(null, null)
    {}

    public Cargotranslator(string rtk) : this(null, rtk)
    {}

    public Cargotranslator(System.ComponentModel.IContainer container) : this(container, null)
    {}
    /// <summary>
    /// Set once RTKCheck has handed the key to Jai.u, so later calls skip that step.
    /// </summary>
    bool rtk_pass = false;
    public Cargotranslator(System.ComponentModel.IContainer container, string rtk)
    {
      // The component joins the container before the engine exists. Any ewr thrown by the engine
      // setup calls below is swallowed, so construction always goes on to licensing.
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        obj = new alviVia.Bwo(this, syncObj);
        ((alviVia.ewY)obj).u("IPWorksEDI");
        obj.E("8797");
        // This is the same call the InputData setter makes, so the engine starts with empty input
        // data. The next line likewise matches the Overwrite setter, so Overwrite starts false.
        obj.u("");
        obj.a(false);
      } catch (alviVia.ewr) { }
      
      // A supplied key bypasses LicenseManager entirely and is checked at once through RTKCheck.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // Locking on the LicenseManager type serializes constructors that swap the global
        // CurrentContext, so one instance cannot restore another's context midway.
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            // Validation runs under a Jat context, and any exception is swallowed. The finally
            // block unlocks and restores the previous context even when Validate throws.
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();

            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(Cargotranslator), this);
          } catch (System.Exception) {} finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      } else {
        // LicenseManager asks CargotranslatorExtraValues, named by the class attribute, for a
        // license. Validate throws LicenseException if none comes back; otherwise the result is
        // kept for disposal.
        lob = System.ComponentModel.LicenseManager.Validate(typeof(Cargotranslator), this);
      }
    }

    #endregion

    #region Properties

    ///<summary>Information about the component. Click to visit the product web page.</summary>
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Editor("nsoftware.IPWorksEDI.AboutCargotranslatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Information about the component. Click to visit the product web page.")]
    [ParenthesizePropertyName(true)]
    public string About {
      // Constant string; the empty setter ignores any assigned value.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set {}
    }

    ///<summary>Runtime license key (derived automatically from the development license).</summary>
    [DefaultValue("")]
    [Category("CargoTranslator")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get {
        // A cached non-empty key is returned as is. Otherwise Jai.o is asked for one, the result
        // is cached in rtk, errors are swallowed, and a null result is returned as an empty
        // string.
        if (rtk != null && rtk.Length > 0) return rtk;
        else {
          try {
            int code = 0;
            rtk = alviVia.Jai.o(62, typeof(Cargotranslator), ref code);
          } catch (System.Exception) { }
          return rtk ?? "";
        }
      }
      set {
        // Null or empty values leave the current key unchanged. For example, assigning "-" first
        // stores "-" (length 1) and then clears rtk to null, so the next get asks Jai.o again.
        if (value != null && value.Length > 0)
        {
          rtk = value;
        }
        if (value == "-") rtk = null;
      }
    }

    #endregion

    #region Methods
    /// <summary>
    /// Hands rtk to Jai.u at most once per instance. rtk_pass is set only after Jai.u returns, so a
    /// call that throws is retried next time. Later RuntimeLicense changes are not passed to Jai.u
    /// again.
    /// </summary>
    private void RTKCheck() {
        if (!rtk_pass) {
            Jai.u(62, typeof(Cargotranslator), rtk);
            rtk_pass = true;
        }
    }
    private void MyDispose() {
      // Disposes and clears lob first, then disposes the engine.
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      // MyDispose runs for both values of disposing. base.Dispose sits in finally, so Component
      // cleanup still happens if MyDispose throws.
      try {
        MyDispose();
      }
      finally {
        base.Dispose(disposing);
      }
    }

    #endregion
 
    #region Events

    ///<summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
    public event Cargotranslator.OnErrorHandler OnError;

    /// <summary>Raises the OnError event.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      // No args are built when nobody subscribes. Handlers run inline when no InvokeThrough
      // context is set or the caller is already on it; otherwise InvokeEvent posts them and waits.
      if (OnError != null) {
        CargotranslatorErrorEventArgs e = new CargotranslatorErrorEventArgs();
        e.Charset = obj.H();
        e._ErrorCode = errorCode;
        e._Description = description;

        try {
          if (invoker == null || invoker == SynchronizationContext.Current)
          {
            OnError(this, e);
          }
          else
          {
            InvokeEvent(OnError, e);
          }
        }
        catch (Exception ee)
        {
          // A throwing handler does not propagate to the caller. Its exception is wrapped in an
          // ewr with code -1 and the handler's message, then handed to obj.TT.
          ewr cee = new ewr(ee, -1, "An unhandled error occurred in the Error event handler: " + ee.Message);
          this.obj.TT(cee);
        }
      }
    }
    ///<summary>Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.</summary>
    [Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
    public event Cargotranslator.OnResolveSchemaHandler OnResolveSchema;

    /// <summary>Raises the OnResolveSchema event.</summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string messageIdentifier, string version)
    {
      // Same dispatch rules as FireError: inline when invoker is null or current, posted through
      // InvokeEvent otherwise.
      if (OnResolveSchema != null) {
        CargotranslatorResolveSchemaEventArgs e = new CargotranslatorResolveSchemaEventArgs();
        e.Charset = obj.H();
        e._MessageIdentifier = messageIdentifier;
        e._Version = version;

        try {
          if (invoker == null || invoker == SynchronizationContext.Current)
          {
            OnResolveSchema(this, e);
          }
          else
          {
            InvokeEvent(OnResolveSchema, e);
          }
        }
        catch (Exception ee)
        {
          ewr cee = new ewr(ee, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ee.Message);
          // Unlike FireError, a failing ResolveSchema handler is also reported through
          // ReportEventError, which raises OnError with the wrapped error before obj.TT receives
          // it.
          this.ReportEventError(cee);
          this.obj.TT(cee);
        }
      }
    }

    #endregion

    #region Delegate Management Code
    //this code can be used to report any error that occurred in an event called method
    private void ReportEventError(ewr ce){
      // Raises OnError directly on the current thread, bypassing InvokeThrough. ErrorCode comes
      // from ce.E() and Description from ce.P(), and Charset stays null. An exception from this
      // OnError call is not caught here, so it leaves FireResolveSchema's catch block.
      if (OnError != null) {
        CargotranslatorErrorEventArgs e = new CargotranslatorErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        
        OnError(this, e);
      }
    }

    /// <summary>
    /// Null by default, which means events run on whichever thread fires them.
    /// </summary>
    private System.Threading.SynchronizationContext invoker = null;
    /// <summary>
    ///   If set to a valid SynchronizationContext, all event calls are synchronized through it.
    /// </summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }
    /// <summary>
    /// Posts the handler to invoker and blocks the firing thread, holding syncObj, until the posted
    /// callback sets finished. Between checks the loop calls ewz.F(syncObj, 10).
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post( (Object o) => {
          try {
            // DynamicInvoke wraps a handler's exception in TargetInvocationException. Only the
            // inner exception is kept, so the caller sees the handler's own error.
            onEventDelegate.DynamicInvoke(new object[]{this, onEventArgs});
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            finished = true;
          }
        }, null);
        while (!finished) {
          alviVia.ewz.F(syncObj, 10);
        }
        // Rethrown on the firing thread, where the catch block in FireError or FireResolveSchema
        // reports it.
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion

    #region Runtime Properties

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot {
      // Reads and writes go to the engine, not to the syncObj field.
      get { return obj.M(); }
      set {
        obj.Tl(value);
      }
    }

    ///<summary>A collection of errors that occurred when parsing the Cargo-IMP messages.</summary>
    [Category("CargoTranslator")]
    [Description("A collection of errors that occurred when parsing the Cargo-IMP messages.")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public CargoErrorList Errors
    {
      get {
        // Each read builds a new CargoErrorList over obj.g().
        try { return new nsoftware.IPWorksEDI.CargoErrorList(obj.g(), true); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }


    ///<summary>The data to translate.</summary>
    [Description("The data to translate.")]
    [DefaultValue("")]
    [Browsable(true)]
    [Category("CargoTranslator")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string InputData
    {
      get {
        // Like every property below, reads and writes go straight to the engine, and any ewr is
        // rethrown as IPWorksEDICargotranslatorException built from the original.
        try { return obj.n(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.u(value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>The file to translate.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("CargoTranslator")]
    [Description("The file to translate.")]
    public string InputFile
    {
      get {
        try { return obj.S(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.Y(value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>The format of the input data.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(CargotranslatorInputFormats.eifCargo)]
    [Category("CargoTranslator")]
    [Description("The format of the input data.")]
    public CargotranslatorInputFormats InputFormat
    {
      get {
        // The engine's int is cast straight to the enum, so an int with no matching member comes
        // back as that number rather than failing.
        try { return (CargotranslatorInputFormats)obj.Y(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        // The enum is sent as its underlying int and is not range-checked here.
        try { obj.E((int)value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>The translated data.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("CargoTranslator")]
    [Description("The translated data.")]
    public string OutputData
    {
      get {
        try { return obj.Js(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.o(value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>The file to which the translated data will be written.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue("")]
    [Category("CargoTranslator")]
    [Description("The file to which the translated data will be written.")]
    public string OutputFile
    {
      get {
        try { return obj.Jc(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.w(value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>The format of the output data.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(CargotranslatorOutputFormats.eofXML)]
    [Category("CargoTranslator")]
    [Description("The format of the output data.")]
    public CargotranslatorOutputFormats OutputFormat
    {
      get {
        try { return (CargotranslatorOutputFormats)obj.R(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.H((int)value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>Whether to overwrite the file.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue(false)]
    [Category("CargoTranslator")]
    [Description("Whether to overwrite the file.")]
    public bool Overwrite
    {
      get {
        try { return obj.fZ(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.a(value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    ///<summary>What to append after each segment delimiter.</summary>
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [DefaultValue(CargotranslatorSuffixes.suffixCRLF)]
    [Category("CargoTranslator")]
    [Description("What to append after each segment delimiter.")]
    public CargotranslatorSuffixes Suffix
    {
      get {
        try { return (CargotranslatorSuffixes)obj.X(); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
      set {
        try { obj.t((int)value); }
        catch(alviVia.ewr ex) { throw new IPWorksEDICargotranslatorException(ex); }
      }
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// NodeID, BuildInfo, MajorVersion and LicenseInfo are matched exactly and case-sensitively,
    /// and are answered without RTKCheck or the engine. Every other string, including null, goes
    /// through RTKCheck to obj.TO.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString == "NodeID") return BhC.F();
      if (configurationString == "BuildInfo") return "22.0.8797";
      if (configurationString == "MajorVersion") return "22";
      if (configurationString == "LicenseInfo") return Jai.E(62, typeof(Cargotranslator), rtk, "");
      // UseFIPSCompliantAPI is matched after leading whitespace, ignoring case, and needs an '='
      // past index 0. For example, " usefipscompliantapi=true" calls Jai.E(rtk) and is then still
      // forwarded to the engine.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { Jai.E(rtk); }
      RTKCheck();
      try {
        return obj.TO(configurationString);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    ///<summary>Loads an XML schema file.</summary>
    public void LoadSchema(string fileName){
      RTKCheck();
      try {
        obj.D(fileName);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    ///<summary>Resets the state of the control.</summary>
    public void Reset(){
      RTKCheck();
      try {
        obj.fh();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    ///<summary>Sets the stream to be used for input.</summary>
    public void SetInputStream(System.IO.Stream inputStream){
      RTKCheck();
      try {
        // The Stream is cast to BSi before the engine receives it.
        obj.o((BSi)inputStream);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    ///<summary>Sets the stream to be used for output.</summary>
    public void SetOutputStream(System.IO.Stream outputStream){
      RTKCheck();
      try {
        obj.n((BSi)outputStream);
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    ///<summary>Translates the Cargo-IMP input into XML.</summary>
    public void Translate(){
      RTKCheck();
      try {
        obj.B();
      }
      catch(alviVia.ewr ex) {
        throw new IPWorksEDICargotranslatorException(ex);
      }
    }

    #endregion

  }

  /// <summary>
  /// License provider named by the attribute on Cargotranslator, so LicenseManager.Validate in the
  /// constructor ends up calling GetLicense.
  /// </summary>
  internal sealed class CargotranslatorExtraValues : LicenseProvider {
    public override System.ComponentModel.License GetLicense(LicenseContext context, 
      Type type, object instance, bool allowExceptions) {
      alviVia.JaN l = null;
      // Returning null makes Validate throw LicenseException.
      if (context == null) return null;

      if (context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        // check the context for a key..
        string license = null;
        try {
          // A SecurityException while reading the saved key is treated as no key.
          license = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) {}
        if (license != null) {
          // The key is passed as Encoding.Default bytes with a trailing zero; a 10-character ASCII
          // key gives 11 bytes. It is also copied into RuntimeLicense, where RTKCheck and Config
          // read it.
          l = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(license + "\0"));
          Cargotranslator c = (Cargotranslator)instance;
          c.RuntimeLicense = license;
        }
        if (l != null) return l;
        // else fallthrough..
      }

      // Design time, or runtime without a saved key. A key from Jai.o, if any, is saved into the
      // context. The new JaN returned below is never null, so Validate does not throw on this
      // path.
      if (l == null) {
        string key = null;
      int code = 0;
      try {
          key = alviVia.Jai.o(62, type, ref code);
        } catch (System.Exception) {}
        if (key != null) context.SetSavedLicenseKey(type, key);
      }
      return new alviVia.JaN(null);
    }
  }
}
