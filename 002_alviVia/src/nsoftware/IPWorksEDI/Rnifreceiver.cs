#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Security.Cryptography;
using System.Threading;
using System.IO;
using alviVia;

namespace nsoftware.IPWorksEDI {
// <summary>
//   The RnifReceiver component is used to accept and read RNIF messages from trading parties.
// <remarks>
//   RNIF (RosettaNet Implementation Framework) is a software specification for exchanging business documents using the RosettaNet standard of formatting those documents (generically called "PIPs").
// </remarks>
// </summary>
[System.ComponentModel.LicenseProviderAttribute(typeof(RnifreceiverExtraValues))]
[System.ComponentModel.DefaultEvent("OnError")]
public class Rnifreceiver : System.ComponentModel.Component, BiS {
  public delegate void OnErrorHandler(object sender,  RnifreceiverErrorEventArgs e);

  private SyncRnifReceiverEngine obj;
  private object syncObj;
  private string rtk;
  private License lob;

  static object httpCtx = null;

  /// <summary>
  /// Any failure while resolving the context is treated as having no HttpContext, which routes
  /// licensing to the classic path.
  /// </summary>
  static object GetHttpContext() {
    try {
          return httpCtx ?? GetHttpContextBase();
    } catch (Exception) {
        return null;
    }
  }

  static object GetHttpContextBase() {
    return null;
  }

  ///<summary> Constructs an instance &rarr; specify HttpContext for ASP.NET
   /// or null for classic (non-ASP.NET) applications. </summary>
  /// <param name="uiContext">A System.Web.HttpContext </param>
  public Rnifreceiver(Object uiContext) : this() {
    // Runs after this() completes, so defaults and licensing are already in place when the context
    // is attached. A null argument keeps classic, non-ASP.NET behaviour.
    if (uiContext != null) obj.YY(uiContext);
  }


  /// <summary> Creates an instance. </summary>
  public Rnifreceiver() : this(null, null) {
  }

  /// <summary> Creates an instance. </summary>
  public Rnifreceiver(String rtk) : this(null, rtk) {
  }

  /// <summary> Creates an instance. </summary>
  public Rnifreceiver(IContainer container) : this(container, null) {
  }

  private static readonly Object licenseManagerLock = new Object();
  private Boolean rtk_pass = false;

  /// <summary> Creates an instance. </summary>
  public Rnifreceiver(IContainer container, String rtk) {
    if (container != null) container.Add(this);

    // ewr from the core during setup is ignored, so construction continues on to
    // licensing with whatever defaults were applied.
    try {
      
      syncObj = new Object();
      obj = new SyncRnifReceiverEngine(this, syncObj);
      ((ewY)obj).u("IPWorksEDI");
      ((ewY)obj).E("8797");
      
      // These initial values match the DefaultValue attributes on the properties, so the designer
      // treats a new instance as unmodified. EncryptionAlgorithm is the one non-empty default,
      // "3DES".
      obj.jj("");
      obj.jS(false);
      obj.jY("");
      obj.jF("");
      obj.z("");
      obj.D("");
      obj.Y("3DES");
      obj.jh("");
      obj.jT("");
      obj.jP(0);
      obj.P("");
      obj.k("");
      obj.C("");
      obj.V("");
      obj.a("");
      obj.q("");
      obj.jg("");
      obj.jN("");
      obj.jE("");
      obj.jL("");
      obj.jq("");
      obj.ja(false);
      obj.jw("");
      obj.jr("");
      obj.jX("");
      obj.jk("");
      obj.jC("");
      obj.jV("");
      obj.g("");
      obj.ji(false);
      // An empty array rather than null, so reading Request before any input decodes to an empty
      // string.
      obj.jz(new byte[0]);
      obj.Yj("");
      obj.w(false);
      obj.S("");
      obj.X("");
      obj.jb("");
      obj.jo(false);
      obj.jm("");
      obj.E("");
      obj.L("");
      obj.jU("");
      obj.jD("");
    } catch (ewr) {
    }

    // An explicit key bypasses LicenseManager entirely and is checked at once. A rejected key
    // therefore fails the constructor.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    } else {
      // With no explicit key in an ASP.NET host at run time, validation runs under a fresh
      // RuntimeLicenseContext so that it does not depend on the current context. The global
      // context is swapped, so the swap is serialized by locking on the LicenseManager type.
      if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          LicenseContext ctx = LicenseManager.CurrentContext;
          // Any validation failure is swallowed on this path, so construction always succeeds here
          // and lob stays null.
          try {
            LicenseManager.CurrentContext = new Jat();
            LicenseManager.LockContext (licenseManagerLock);
            LicenseManager.Validate(typeof(Rnifreceiver), this);
          }
          catch (System.Exception) { }
          finally {
            LicenseManager.UnlockContext (licenseManagerLock);
            LicenseManager.CurrentContext = ctx;
          }
        }
      } else {
        // Outside that host, validation failures propagate out of the constructor. The returned
        // License is kept so that MyDispose can release it.
        lob = LicenseManager.Validate(typeof(Rnifreceiver), this);
      }
    }
  }
  #region Properties
  /// <summary>
  ///   Information about the component. Click to visit the product web page.
  /// </summary>
  [Description("Information about the component. Click to visit the product web page.")]
  [DefaultValue("IPWorks EDI " + "2022" + " - www.nsoftware.com")]
  [ParenthesizePropertyName(true)]
  [Editor("nsoftware.IPWorksEDI.AboutRnifreceiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About {
    get { return "IPWorks EDI " + "2022" + " [Build " + "8797" + "]"; }
    set { }
  }


  /// <summary>
  ///   Runtime license key (derived automatically from the development license). 
  /// </summary>
  [Browsable(false)]
  [DefaultValue("")]
  [Category("RNIFReceiver")]
  [Description("Runtime license key (derived automatically from the development license).")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  public string RuntimeLicense {
    get {
      // A non-empty key, whether set explicitly or derived earlier, is cached and returned without
      // recomputing.
      if (rtk != null && rtk.Length > 0) {
        return rtk;
      }
      // Derivation failures are ignored, so the getter returns "" instead of throwing when no key
      // can be derived.
      try {
        int keylen = 0;
        rtk = Jai.o(90, typeof(Rnifreceiver), ref keylen);
      } catch (Exception){
      }
      return string.IsNullOrEmpty(rtk) ? "" : rtk;
      }
    set {
      // Null or empty assignments leave the current key in place. This means assigning "" cannot
      // clear it.
      if (value != null && value.Length > 0) {
        rtk = value;
      }

      // "-" is the only way to clear the key. The branch above first stores "-" and this line then
      // nulls it, so the next get derives the key again.
      if (value == "-") rtk = null;
    }
  } //RuntimeLicense

  /// <summary>
  /// The key is checked at most once per instance. If CheckRuntimeLicense throws, rtk_pass stays
  /// false, so the next public call checks again.
  /// </summary>
  private void RTKCheck() {
    if(!rtk_pass) {
      Jai.u(90, typeof(Rnifreceiver), rtk);
      rtk_pass = true;
    }
  }

  #endregion


  #region Dispose
  /// <summary>
  /// lob is nulled after disposal, so a second Dispose does not release it twice. obj is not
  /// nulled, so its Dispose may be called again.
  /// </summary>
  private void MyDispose() {
    if (lob != null) { lob.Dispose(); lob = null; }
    if (obj != null) obj.Dispose();
  }

  /// <summary>
  /// The finally guarantees base.Dispose runs, which removes the component from its container, even
  /// if releasing the license or the core throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      MyDispose();
    } finally {
      base.Dispose(disposing);
    }
  }

  #endregion

  #region Events
  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;

  ///<summary> Raises the OnError event with the given error code and description. </summary>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if (OnError != null){
      RnifreceiverErrorEventArgs e = new RnifreceiverErrorEventArgs();
      // Charset is copied so that handlers decode byte data the same way the Request property
      // does.
      e.Charset = obj.H();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // `&!` is a non-short-circuit AND of a negation, so both sides are always evaluated. The
        // result matches `&&` here. Events are marshalled only when a context is set and it is not
        // the calling thread's own context. Otherwise they run inline, which avoids posting to the
        // current thread and waiting on it.
        if (invoker != null &! object.ReferenceEquals(invoker, SynchronizationContext.Current)) {
          InvokeEvent(OnError, e);
        }
        else OnError(this, e);
      } catch (System.Exception ex){
        ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.TT(exc);
      }
    }
  }

  /// <summary>
  /// Unlike FireError, this sets no Charset, never marshals through InvokeThrough, and lets handler
  /// exceptions propagate to the caller.
  /// </summary>
  void ReportEventError(ewr ce) {
    if (OnError != null) {
      RnifreceiverErrorEventArgs e = new RnifreceiverErrorEventArgs();
      e._ErrorCode = ce.E();
      e._Description = ce.P();
      OnError(this, e);
    }
  }

  private SynchronizationContext invoker = null;
  /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
  [Browsable(true)]
  [DefaultValue(null)]
  [Description("If set to a valid Control, all event calls are synchronized through it.")]
  public SynchronizationContext InvokeThrough {
    get {return invoker;}
    set {invoker = value;}
  }

  /// <summary>
  /// Posts the handler to the InvokeThrough context and blocks the caller, polling every 10 ms,
  /// until the handler finishes. syncObj is held for the whole wait, so the target context must be
  /// able to run the handler without needing syncObj. `finished` is set in a finally, and a handler
  /// exception is rethrown after the wait, so FireError's try block catches it.
  /// </summary>
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post(delegate(object state) {
        try {
          onEventDelegate.DynamicInvoke(this, onEventArgs);
        } catch (System.Reflection.TargetInvocationException ex) {
          handlerError = ex.InnerException;
        } finally {finished = true;}
      }, null);
      while (!finished) ewz.F(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }
  #endregion

  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    get {
      return ((ewY)obj).M();
    }
    set {
      obj.Tl(value);
    }
  }

  /// <summary>
  ///   The code for this action.
  /// </summary>
  ///<remarks>
  ///   For an inbound message, this is the action code which was sent with the request.  For an outbound message,
  ///   this is the action code which will be used for the request.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The code for this action.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ActionCode {
    get {
      try {
        return obj.wT();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jj(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Whether or not this message is an action message.
  /// </summary>
  ///<remarks>
  ///   If true, <see cref="ActionCode">ActionCode</see> and <see cref="ActionMessageStandardVersion">ActionMessageStandardVersion</see>
  ///    must also be set.&nbsp;
  ///   <see cref="ActionMessageStandardName">ActionMessageStandardName</see> can be set as well.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Whether or not this message is an action message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool ActionMessage {
    get {
      try {
        return obj.wx();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jS(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The name of the standard used to create this action.
  /// </summary>
  ///<remarks>
  ///   This specifies the format of the action message.
  ///   Common action message formats include RosettaNet, EDIINT, and X12; but this property accepts arbitrary values.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The name of the standard used to create this action.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ActionMessageStandardName {
    get {
      try {
        return obj.wf();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jY(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The version of the standard used to create this action.
  /// </summary>
  ///<remarks>
  ///   This specifies the major version of the standard being used to create this message (for example "2.0").
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The version of the standard used to create this action.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ActionMessageStandardVersion {
    get {
      try {
        return obj.wR();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jF(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   A collection of files attached to the current RNIF message.
  /// </summary>
  [Browsable(false)]
  [Description("A collection of files attached to the current RNIF message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("RNIFReceiver")]
  public RNIFAttachmentList Attachments {
    get {
      try {
        // Each get builds a new wrapper over the core's collection. The false argument is passed
        // on to the wrapper.
        return new RNIFAttachmentList(obj.w(), false);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   This property denotes the type of business activity.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("This property denotes the type of business activity.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string BusinessActivity {
    get {
      try {
        return obj.wU();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.z(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The encryption certificate.
  /// </summary>
  [Browsable(true)]
  [Description("The encryption certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("RNIFReceiver")]
  public Certificate Certificate {
    get {
      try {
        etP ret = obj.n();
        // Null from the core maps to null, so an unset certificate reads as null rather than as an
        // empty wrapper.
        return (ret == null) ? null : new Certificate(ret);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        // Null clears the certificate in the core. Otherwise the underlying handle is passed, not
        // the wrapper.
        obj.o( value != null ? value.Unwrap() : null );
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeCertificate() {
    // Designer serialization pattern: the certificate is written only when one is set.
    return this.Certificate == null ? false : true;
  }

  /// <summary>
  ///   The complete XML data from the Delivery Header.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The complete XML data from the Delivery Header.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string DeliveryHeaderXML {
    get {
      try {
        return obj.z();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.D(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The algorithm used to encrypt the EDI data.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The algorithm used to encrypt the EDI data.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("3DES")]
  public string EncryptionAlgorithm {
    get {
      try {
        return obj.R();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.Y(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The encryption type for RNIF 2.0.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The encryption type for RNIF 2.0.")]
  [Category("RNIFReceiver")]
  [Browsable(false)]
  [DefaultValue(RnifreceiverEncryptionTypes.etNoEncryption)]
  public RnifreceiverEncryptionTypes EncryptionType {
    get {
      try {
        // The integer from the core is cast to the enum without a range check, so a value outside
        // the enum's defined members is returned as is.
        return (RnifreceiverEncryptionTypes)obj.P();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.j((int)value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The business role of the entity that originated this message.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The business role of the entity that originated this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string FromRole {
    get {
      try {
        return obj.wI();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jh(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The service that originated this message.
  /// </summary>
  ///<remarks>
  ///   For example, Finance or Delivery.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The service that originated this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string FromService {
    get {
      try {
        return obj.wC();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jT(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   A universal code describing basic usage for this message.
  /// </summary>
  ///<remarks>
  ///    For example, gucTest.  For applicable values, see RnifreceiverGlobalUsageCodes.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("A universal code describing basic usage for this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(RnifreceiverGlobalUsageCodes.gucTest)]
  public RnifreceiverGlobalUsageCodes GlobalUsageCode {
    get {
      try {
        return (RnifreceiverGlobalUsageCodes)obj.wz();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jP((int)value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The time at which this message was sent.
  /// </summary>
  ///<remarks>
  ///   RosettaNet format.  For example, 2000-12-21T11:29:34.247Z.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The time at which this message was sent.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageDateTime {
    get {
      try {
        return obj.wd();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.P(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Identity of the entity receiving this message.
  /// </summary>
  ///<remarks>
  ///   This is the identity of the entity to which this message is addressed. Examples include a DUNS or EAN number. 
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Identity of the entity receiving this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageReceiverId {
    get {
      try {
        return obj.ww();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.k(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Location of the entity receiving this message.
  /// </summary>
  ///<remarks>
  ///   An example value is 'Sales' or 'Corporate Headquarters'.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Location of the entity receiving this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageReceiverLocation {
    get {
      try {
        return obj.wg();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.C(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Identity of the entity that sent this message.
  /// </summary>
  ///<remarks>
  ///   An example is a partner identification number such as a DUNS number or EAN.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Identity of the entity that sent this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageSenderId {
    get {
      try {
        return obj.wO();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.V(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Location of the entity that sent this message.
  /// </summary>
  ///<remarks>
  ///    An example value is 'Sales' or 'Corporate Headquarters'.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Location of the entity that sent this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageSenderLocation {
    get {
      try {
        return obj.wP();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.a(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Unique value that identifies this message.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Unique value that identifies this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string MessageTrackingId {
    get {
      try {
        return obj.wj();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.q(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The action code of the original message.
  /// </summary>
  ///<remarks>
  ///    The action code of the message being replied to, in case this is a reply message.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The action code of the original message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string OriginalActionCode {
    get {
      try {
        return obj.wy();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jg(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The name of the standard used to create the original message.
  /// </summary>
  ///<remarks>
  ///   This specifies the format of the original message; that is, the message to which this message is a reply.
  ///   Common message formats include RosettaNet, EDIINT, and X12; but this property accepts arbitrary values.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The name of the standard used to create the original message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string OriginalMessageStandardName {
    get {
      try {
        return obj.wB();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jN(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The version of the standard used to create the original message.
  /// </summary>
  ///<remarks>
  ///    Examples of this property's value are "2.0" for RNIF 2.0, "4.3" for EDIINT AS3, and "004010" for X12 v4010 messages.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The version of the standard used to create the original message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string OriginalMessageStandardVersion {
    get {
      try {
        return obj.wh();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jE(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Tracking identifier for the original message.
  /// </summary>
  ///<remarks>
  ///    This is the message tracking id of the message being replied to, in case this is a reply message.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Tracking identifier for the original message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string OriginalMessageTrackingId {
    get {
      try {
        return obj.wk();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jL(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Identity of the partner.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Identity of the partner.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PartnerId {
    get {
      try {
        return obj.gM();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jq(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Whether or not the partner is known.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Whether or not the partner is known.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool PartnerKnown {
    get {
      try {
        return obj.gj();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.ja(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Location of the partner.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Location of the partner.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PartnerLocation {
    get {
      try {
        return obj.gU();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jw(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The partner-defined PIP payload binding ID.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The partner-defined PIP payload binding ID.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PartnerPIPBindingId {
    get {
      try {
        return obj.gd();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jr(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   A URL to which replies must be sent if the partner is unknown.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("A URL to which replies must be sent if the partner is unknown.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PartnerURL {
    get {
      try {
        return obj.ge();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jX(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   RosettaNet PIP code of this message.
  /// </summary>
  ///<remarks>
  ///    For example, 5B4 is the 'Request Purchase Order' PIP.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("RosettaNet PIP code of this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PIPCode {
    get {
      try {
        return obj.gw();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jk(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The Id of this PIP instance.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The Id of this PIP instance.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PIPInstanceId {
    get {
      try {
        return obj.gg();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jC(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   RosettaNet PIP version of this message.
  /// </summary>
  ///<remarks>
  ///   This property has a value of the form 'x.y', such as '1.3' and '2.0'.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("RosettaNet PIP version of this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PIPVersion {
    get {
      try {
        return obj.gO();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jV(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The complete XML data from the Preamble Header.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The complete XML data from the Preamble Header.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string PreambleHeaderXML {
    get {
      try {
        return obj.B();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.g(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Specifies quality of service constraints for this message.
  /// </summary>
  [Browsable(false)]
  [Description("Specifies quality of service constraints for this message.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("RNIFReceiver")]
  public QOSSpecificationList QOSSpecifications {
    get {
      try {
        // Like Attachments, a new wrapper is built on every access.
        return new QOSSpecificationList(obj.gP(), false);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The encryption certificate of the recipient.
  /// </summary>
  [Browsable(true)]
  [Description("The encryption certificate of the recipient.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("RNIFReceiver")]
  public Certificate RecipientCert {
    get {
      try {
        etP ret = obj.a();
        return (ret == null) ? null : new Certificate(ret);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.i( value != null ? value.Unwrap() : null );
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeRecipientCert() {
    return RecipientCert == null ? false : true;
  }

  /// <summary>
  ///   Whether or not this message is a reply to another message.
  /// </summary>
  ///<remarks>
  ///   This property determines whether the message is an initiation message, which starts a new transaction, or a reply to an existing transaction.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Whether or not this message is a reply to another message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool ReplyMessage {
    get {
      try {
        return obj.wa();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.ji(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The HTTP request to be processed.
  /// </summary>
  [Browsable(false)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("The HTTP request to be processed.")]
  [Category("RNIFReceiver")]
  public byte[] RequestB {
    get {
      try {
        return obj.gx();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        // The array is cloned, so later changes to the caller's buffer do not alter the stored
        // request. Null is passed through unchanged.
        obj.jz( (value != null) ? ((byte[])(value.Clone())) : null );
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The HTTP request to be processed.
  /// </summary>
  [Description("The HTTP request to be processed.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string Request {
    get {
      try {
        // Request and RequestB share one byte buffer. The string view is decoded and encoded with
        // the component's current Charset, so changing Charset changes how the same bytes read.
        return BSx.V(obj.gx(), obj.H());
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jz(BSx.L(value, obj.H()));
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  /// Stores a copy of only value[offset .. offset+length). For example, offset 4 and length 10
  /// store bytes 4 through 13.
  /// </summary>
  public void SetRequest(byte[] value, int offset, int length) {
    try {
      obj.jz(ewa.B(value, offset, length));
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   The HTTP headers in the RNIF request.
  /// </summary>
  [Browsable(true)]
  [Description("The HTTP headers in the RNIF request.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
  [Category("RNIFReceiver")]
  public HeaderList RequestHeaders {
    get {
      try {
        // Like Attachments, a new wrapper is built on every access. The parsed list and
        // RequestHeadersString are separate views of the headers.
        return new HeaderList(obj.gT(), false);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The HTTP headers in the RNIF request.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The HTTP headers in the RNIF request.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string RequestHeadersString {
    get {
      try {
        return obj.gf();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.Yj(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Requested response type. Available only in RNIF 2.0.
  /// </summary>
  ///<remarks>
  ///    See RnifreceiverResponseTypes for more details.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Description("Requested response type. Available only in RNIF 2.0.")]
  [Category("RNIFReceiver")]
  [Browsable(false)]
  [DefaultValue(RnifreceiverResponseTypes.rtSync)]
  [ReadOnly(true)]
  public RnifreceiverResponseTypes ResponseType {
    get {
      try {
        return (RnifreceiverResponseTypes)obj.j();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The RNIF Standard Version used to generate this message.
  /// </summary>
  [Browsable(false)]
  [Description("The RNIF Standard Version used to generate this message.")]
  [Category("RNIFReceiver")]
  [DefaultValue(RnifreceiverRNIFVersions.v1)]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public RnifreceiverRNIFVersions RNIFVersion {
    get {
      try {
        return (RnifreceiverRNIFVersions)obj.M();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Indicates that security is required when forwarding this message.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Indicates that security is required when forwarding this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool SecureTransportRequired {
    get {
      try {
        return obj.wM();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.w(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The PIP message data.
  /// </summary>
  ///<remarks>
  ///   The PIP (Partner Interface Process) message data contained in the Service Content XML element.
  ///</remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The PIP message data.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ServiceContent {
    get {
      try {
        return obj.g();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.S(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The complete XML data from the Service Header.
  /// </summary>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The complete XML data from the Service Header.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ServiceHeaderXML {
    get {
      try {
        return obj.we();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.X(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The code for this signal.
  /// </summary>
  ///<remarks>
  ///    Receipt Acknowledgement is a good example of a possible value.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The code for this signal.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string SignalCode {
    get {
      try {
        return obj.wn();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jb(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Whether or not this message is a signal.
  /// </summary>
  ///<remarks>
  ///   Default value is false.
  ///   If true, <see cref="SignalCode">SignalCode</see> and
  ///    <see cref="SignalVersion">SignalVersion</see> properties are also required. 
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("Whether or not this message is a signal.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue(false)]
  public bool SignalMessage {
    get {
      try {
        return obj.wQ();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jo(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The version of this signal.
  /// </summary>
  ///<remarks>
  ///    This property is used along with the <see cref="SignalCode">SignalCode</see> property.
  ///    An example value is '1.0'.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The version of this signal.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string SignalVersion {
    get {
      try {
        return obj.wV();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jm(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   Your trading partner's signing certificate.
  /// </summary>
  [Browsable(false)]
  [Description("Your trading partner's signing certificate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  [Category("RNIFReceiver")]
  public Certificate SignerCert {
    get {
      try {
        etP ret = obj.C();
        return (ret == null) ? null : new Certificate(ret);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.F( value != null ? value.Unwrap() : null );
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSignerCert() {
    return SignerCert == null ? false : true;
  }

  /// <summary>
  ///   The name of the standard used to create this message.
  /// </summary>
  ///<remarks>
  ///   This specifies the format of the message.
  ///   Common message formats include RosettaNet, EDIINT, and X12; but this property accepts arbitrary values.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The name of the standard used to create this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string StandardName {
    get {
      try {
        return obj.k();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.E(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The version of the standard used to create this message.
  /// </summary>
  ///<remarks>
  ///   Examples of this property's value are "2.0" for RNIF 2.0, "4.3" for EDIINT AS3, and "004010" for X12 v4010 messages.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The version of the standard used to create this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string StandardVersion {
    get {
      try {
        return obj.S();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.L(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The role of the entity receiving this message.
  /// </summary>
  ///<remarks>
  ///   This is the business role of the party to which the message is addressed. 
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The role of the entity receiving this message.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ToRole {
    get {
      try {
        return obj.wl();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jU(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  /// <summary>
  ///   The service for which this message is bound.
  /// </summary>
  ///<remarks>
  ///  For example, Finance or Delivery.
  /// </remarks>
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  [Description("The service for which this message is bound.")]
  [Category("RNIFReceiver")]
  [Browsable(true)]
  [DefaultValue("")]
  public string ToService {
    get {
      try {
        return obj.wS();
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
    set {
      try {
        obj.jD(value);
      }
      catch (ewr ex) {
        throw new IPWorksEDIRnifreceiverException(ex);
      }
    }
  }

  #region Config
  public string Config(string configurationString) {
    // These keys are answered before RTKCheck, so they work even without a valid runtime key.
    if (configurationString == "NodeID") return BhC.F();
    // Example: the build string is "22.0" + "." + "8797", giving "22.0.8797".
    if (configurationString == "BuildInfo") return "" + "22.0" + "." + "8797";
    if (configurationString == "MajorVersion") return "" + "22";
    if (configurationString == "LicenseInfo") return Jai.E(90, typeof(Rnifreceiver), rtk, "");
    // Only a setting form ("UseFIPSCompliantAPI=...", where '=' is past position 0) triggers the
    // FIPS application, and it happens before the core sees the string. The prefix match ignores
    // case and leading whitespace.
    if (configurationString != null && configurationString.TrimStart(new char[0]).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      Jai.E(rtk);
    RTKCheck();
    try {
      return obj.TO(configurationString);
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }
  #endregion

  #region Public Methods
  /// <summary>
  ///   Parses the HTTP headers of an RNIF transmission.
  /// </summary>
  ///<remarks>
  ///   This method can be called to populate <see cref="RequestHeaders">RequestHeaders</see>.  See also <see cref="ReadRequest">ReadRequest</see>, and <see cref="Request">Request</see>.
  /// </remarks>
  public void ParseHeaders() {
    // Every public method runs the runtime key check before touching the core, so a key failure
    // surfaces before any parsing or I/O.
    RTKCheck();
    try {
      obj.gR();
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Parses the RNIF request using the provided, or built up, string.
  /// </summary>
  ///<remarks>
  ///   This method parses <see cref="Request">Request</see> as well as <see cref="RequestHeaders">RequestHeaders</see>.
  /// </remarks>
  public void ParseRequest() {
    RTKCheck();
    try {
      obj.gQ();
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Reads and parses the RNIF request from the server application.
  /// </summary>
  ///<remarks>
  ///   This method reads the HTTP headers and message contents sent by the RNIF partner.  
  ///   The resulting HTTP headers can be accessed via the <see cref="RequestHeaders">RequestHeaders</see> property; the raw HTTP headers and request can be accessed via the <see cref="RequestHeadersString">RequestHeadersString</see> and <see cref="Request">Request</see> properties respectively.
  /// </remarks>
  public void ReadRequest() {
    RTKCheck();
    try {
      obj.gn();
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  public string RequestHeader(string header) {
    RTKCheck();
    try {
      return obj.Yo(header);
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Resets the component to its initial state.
  /// </summary>
  public void Reset() {
    RTKCheck();
    try {
      obj.gV();
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Outputs the RNIF response to the sender.
  /// </summary>
  public void SendResponse() {
    RTKCheck();
    try {
      // Failures from the core surface as IPWorksEDIRnifreceiverException, the same as every other
      // member of this class.
      obj.gI();
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Sets the stream to which the specified attachment will be written.
  /// </summary>
  public void SetAttachmentOutputStream(int index, Stream stream) {
    RTKCheck();
    try {
      // The Stream is converted to the core's adapter type. If the conversion throws, the error is
      // not an ewr, so it reaches the caller unwrapped.
      obj.n(index, (BSi)stream);
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  /// <summary>
  ///   Sets the stream from which the request will be read.
  /// </summary>
  public void SetRequestStream(Stream inputStream) {
    RTKCheck();
    try {
      // Same conversion as SetAttachmentOutputStream, with the same unwrapped-failure behaviour.
      obj.YF((BSi)inputStream);
    }
    catch (ewr ex) {
      throw new IPWorksEDIRnifreceiverException(ex);
    }
  }

  #endregion

}

}
