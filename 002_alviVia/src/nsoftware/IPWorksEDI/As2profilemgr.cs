using System;
using System.ComponentModel;
using nsoftware.IPWorksEDI;
using System.Threading;
namespace nsoftware.IPWorksEDI {

/// <summary>
///   Event arguments for <c>OnError</c> events.
/// </summary>
///
/// <remarks>
///   This event fires when the component encounters an error. It returns 
///   the error code and a description of the error.
/// </remarks>
public class As2profilemgrErrorEventArgs : EventArgs {
  public string Charset { get; internal set; }

  /// <summary>
  ///   The error code.
  /// </summary>
  ///
  /// <remarks>
  ///   An integer value indicating the error code associated with the event.
  /// </remarks>
  public int ErrorCode { get { return _ErrorCode; } }
  internal int _ErrorCode;

  /// <summary>
  ///   An explanation of the error event.
  /// </summary>
  ///
  /// <remarks>
  ///   Returns a string explaining the event.
  /// </remarks>
  public string Description { get { return _Description; } }
  internal string _Description;

}  // AS2ProfileMgrErrorEventArgs

/// <summary>
///   Event arguments for <c>OnPartner</c> events.
/// </summary>
///
/// <remarks>
///   The OnPartner event is fired for each partner when ListPartners is invoked.
/// </remarks>
public class As2profilemgrPartnerEventArgs : EventArgs {
  public string Charset { get; internal set; }

  /// <summary>
  ///   Point of EDI contact for the organization.
  /// </summary>
  public string PartnerIdentifier { get { return _partnerIdentifier; } }
  internal string _partnerIdentifier;

  /// <summary>
  ///   URL where data is to be posted.
  /// </summary>
  public string PartnerURL { get { return _partnerURL; } }
  internal string _partnerURL;

}  // AS2ProfileMgrPartnerEventArgs

/// <summary>
///   Event arguments for <c>OnPartnerDirectory</c> events.
/// </summary>
///
/// <remarks>
///   The OnPartnerDirectory event is fired before accessing partner.cfg of a trading partner.
/// </remarks>
public class As2profilemgrPartnerDirectoryEventArgs : EventArgs {
  public string Charset { get; internal set; }

  /// <summary>
  ///   Partner identifier.
  /// </summary>
  public string Name { get { return _Name; } }
  internal string _Name;

  /// <summary>
  ///   Directory of the trading partner.
  /// </summary>
  public string Directory { get { return _Directory; } }
  internal string _Directory;

}  // AS2ProfileMgrPartnerDirectoryEventArgs

/// <summary>
///   Event arguments for <c>OnProperty</c> events.
/// </summary>
///
/// <remarks>
///   The component fires the Property event when ListProperties is invoked.
/// </remarks>
public class As2profilemgrPropertyEventArgs : EventArgs {
  public string Charset { get; internal set; }

  /// <summary>
  ///   This property contains the name of the Property in the received
  ///   Property line.
  /// </summary>
  ///
  /// <remarks>
  ///   Contains the name of the Property in the Property line.
  /// </remarks>
  public string propName { get { return _propName; } }
  internal string _propName;

  /// <summary>
  ///   This property contains the value of the Property in the received Property
  ///   line.
  /// </summary>
  ///
  /// <remarks>
  ///   Contains the value of the Property in the Property line.
  /// </remarks>
  public string propValue { get { return _propValue; } }
  internal string _propValue;

}  // AS2ProfileMgrPropertyEventArgs

/// <summary>
///   The AS2ProfileMgr component can be used to manage AS2 trading partner profiles.
/// </summary>
///
/// <remarks>
///   The AS2ProfileMgr component can be used to manage AS2 trading partner profiles.
///   Developers often find it useful to have a dedicated interface for
///   listing, loading, saving, deleting and resetting trading partner
///   profiles that is completely decoupled from the actual EDI
///   transaction component.
/// </remarks>
[System.ComponentModel.DefaultEvent("OnProperty")]
[LicenseProvider(typeof(As2profilemgrExtraValues))]
public class As2profilemgr : System.ComponentModel.Component, alviVia.BLi {
  /// <summary>
  /// Every property and method is forwarded to this inner object, and its ewr exceptions are
  /// rethrown as IPWorksEDIAs2profilemgrException.
  /// </summary>
  private alviVia.BwP obj;
  /// <summary>
  /// This lock is shared with the inner object and is held while marshalled events run.
  /// </summary>
  private object syncObj;
  
  static private readonly object licenseManagerLock = new object();
  private string rtk;
  private License lob = null;
  static private object httpCtx = null;
  /// <summary>
  /// Any failure while looking up the context counts as no context, and the null goes back to the
  /// constructor.
  /// </summary>
  static private object GetHttpContext() {
    try {
      return (httpCtx != null) ? httpCtx : GetHttpContextBase();
    }
    catch {
      return null;
    }
  }
  private static object GetHttpContextBase() {
    return null;
  }
  public As2profilemgr() : this(null, null) {}

  public As2profilemgr(string rtk) : this(null, rtk) {}

  public As2profilemgr(System.ComponentModel.IContainer container) : this(container, null) {}

  private bool rtk_pass = false;
  public As2profilemgr(System.ComponentModel.IContainer container, string rtk) {
      // The component joins the container first, so disposing the container disposes it even if
      // setup below fails.
      if (container != null) container.Add(this);

      // These setters give the inner object its starting values, and they match the DefaultValue
      // attributes on the properties: CreateDirStruct, RequestMDNSigned and RequestMDNSynchronous
      // true, the other flags false, the strings empty.
      try {
        syncObj = new object();
        obj = new alviVia.BwP(this, syncObj);
        obj.u("IPWorksEDI");
				obj.E("8797");
        obj.cE("");
        obj.cn(true);
        obj.z("");
        obj.ci("");
        obj.hc(false);
        obj.hv(false);
        obj.cz(false);
        obj.cj("");
        obj.hn(false);
        obj.hi(true);
        obj.hE(true);
        obj.hb(false);
        obj.hh(false);
        obj.cS("");
      }
      catch (alviVia.ewr) {
        // if we can't initialize the inner object, then something is really messed up.
      }

    // A key passed in takes the place of LicenseManager validation and is checked once, by
    // RTKCheck.
    if(rtk != null) {
      this.rtk = rtk;
      this.RTKCheck();
    }
    else if((GetHttpContext() != null) && (System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)) {
      // Locks on the LicenseManager type so that swapping CurrentContext cannot race with other
      // threads doing the same swap.
      lock(typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext prev_lc = System.ComponentModel.LicenseManager.CurrentContext;
        try {
          System.ComponentModel.LicenseManager.CurrentContext = new alviVia.Jat();
          System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.Validate(typeof(As2profilemgr), this);
        } catch (Exception) {
        } finally {
          // Unlock and restore happen in finally, so the global license context is always put back
          // even when Validate throws.
          System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
          System.ComponentModel.LicenseManager.CurrentContext = prev_lc;
        }
      }
    }
    else lob = System.ComponentModel.LicenseManager.Validate(typeof(As2profilemgr), this);
  }

  [
  DefaultValue("IPWorks EDI 2022 - www.nsoftware.com"),
  Description("Information about the component. Click to visit the product web page."),
  ParenthesizePropertyName(true),
  Editor("nsoftware.IPWorksEDI.AboutAs2profilemgrTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
  ]
  public string About {
    get {return "IPWorks EDI 2022 [Build 8797]";}
    set {}
  }

  /// <summary>
  ///   Runtime license key (derived automatically from the development license).
  /// </summary>
  ///
  /// <remarks>
  ///   Runtime license key (derived automatically from the development license).
  /// </remarks>
  [ Category("AS2ProfileMgr"),
  Description("Runtime license key (derived automatically from the development license)."),
  Browsable(false),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content)
  ] 
  public string RuntimeLicense {
    get {
      // A key already held is returned as is; only when none is held is one derived and cached in
      // rtk.
      if(rtk != null && rtk.Length > 0) return rtk;
      try {
        int j = 0;
          rtk = alviVia.Jai.o(99, typeof(As2profilemgr), ref j);
      }catch(Exception) {}
      // Returns an empty string, never null, when the key cannot be derived.
      return rtk ?? "";
    }
    set {
      // Null or empty input is ignored, so setting "" does not clear the key.
      if(value != null && value.Length > 0)
      {
        rtk = value;
      }
      // "-" is the only value that clears the key, so the getter derives one again on its next
      // call.
      if(value == "-") rtk = null;
    }
  }
  /// <summary>
  /// The check runs at most once per instance. rtk_pass is set only after Jai.u returns, so a
  /// failed check is tried again on the next method call.
  /// </summary>
  private void RTKCheck() {
    if (!rtk_pass) {
      alviVia.Jai.u(99, typeof(As2profilemgr), rtk);
      rtk_pass = true;
    }
  }

  /// <summary>
  /// The license is released and nulled first, then the inner object is disposed. obj is not
  /// nulled, so calling this twice disposes it twice.
  /// </summary>
  private void MyDispose() {
    if (this.lob != null) {
      this.lob.Dispose();
      this.lob = null;
    }
    if (obj != null)
      obj.Dispose();
  }

  /// <summary>
  /// MyDispose runs in try and base.Dispose in finally, so the base class is always disposed even
  /// when releasing the inner objects throws.
  /// </summary>
  protected override void Dispose(bool disposing) {
    try {
      this.MyDispose();      
    }
    finally {
      base.Dispose(disposing);
    }
  }

  public delegate void OnErrorHandler(object sender, As2profilemgrErrorEventArgs e);
  /// <summary>
  ///   Information about errors during data delivery.
  /// </summary>
  ///
  /// <remarks>
  ///   The OnError event is fired in case of exceptional conditions
  ///   during processing.
  ///   
  ///   The ErrorCode parameter contains the error code, and description contains
  ///   a textual description of the error.
  /// </remarks>
  [Description("Information about errors during data delivery.")]
  public event OnErrorHandler OnError;
  /// <summary>
  ///   This method raises the OnError event.
  /// </summary>
  /// <remarks>
  ///   Developers may call this method from inside event handlers to artificially raise events.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireError(int errorCode, string description) {
    if ((OnError != null)){
      As2profilemgrErrorEventArgs e = new As2profilemgrErrorEventArgs();
      e.Charset = obj.H();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        // The handler is marshalled only when a context is set and it differs from the current
        // one; on that same context it is called directly, because posting to the caller's own
        // context and then waiting would never let the post run.
        if (invoker != null & !(invoker == SynchronizationContext.Current)) {
          InvokeEvent(this.OnError, e);
        }
        else this.OnError(this, e);
      }
      catch(Exception ex) {
        // An exception from the OnError handler itself is not reported through ReportEventError,
        // which would call OnError again; it goes straight to obj.TT.
        alviVia.ewr ewEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        obj.TT(ewEx);
      }
    }
  }

  public delegate void OnPartnerHandler(object sender, As2profilemgrPartnerEventArgs e);
  /// <summary>
  ///   Fired when ListPartners is invoked.
  /// </summary>
  [Description("Fired when ListPartners is invoked.")]
  public event OnPartnerHandler OnPartner;
  /// <summary>
  ///   This method raises the OnPartner event.
  /// </summary>
  /// <remarks>
  ///   Developers may call this method from inside event handlers to artificially raise events.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePartner(string partnerIdentifier, string partnerURL) {
    if ((OnPartner != null)){
      As2profilemgrPartnerEventArgs e = new As2profilemgrPartnerEventArgs();
      e.Charset = obj.H();
      e._partnerIdentifier = partnerIdentifier;
      e._partnerURL = partnerURL;
      try {
        // Same rule as in FireError: marshal only when a different synchronization context is set.
        if (invoker != null & !(invoker == SynchronizationContext.Current)) {
          InvokeEvent(this.OnPartner, e);
        }
        else this.OnPartner(this, e);
      }
      catch(Exception ex) {
        // A handler exception is first raised as OnError, then passed to obj.TT, so the OnError
        // handler sees it before the inner object does.
        alviVia.ewr ewEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Partner event handler: " + ex.Message);
        ReportEventError(ewEx);
        obj.TT(ewEx);
      }
    }
  }

  public delegate void OnPartnerDirectoryHandler(object sender, As2profilemgrPartnerDirectoryEventArgs e);
  /// <summary>
  ///   Fired before accessing partner.cfg of a trading partner.
  /// </summary>
  ///
  /// <remarks>
  ///   The OnPartnerDirectory event is fired before accessing partner.cfg of a trading partner.
  ///   The directory set by the handler is passed back to the component.
  /// </remarks>
  [Description("Fired before accessing partner.cfg of a trading partner.")]
  public event OnPartnerDirectoryHandler OnPartnerDirectory;
  /// <summary>
  ///   This method raises the OnPartnerDirectory event.
  /// </summary>
  /// <remarks>
  ///   Developers may call this method from inside event handlers to artificially raise events.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FirePartnerDirectory(string name, string[] directory) {
    if ((OnPartnerDirectory != null)){
      As2profilemgrPartnerDirectoryEventArgs e = new As2profilemgrPartnerDirectoryEventArgs();
      e.Charset = obj.H();
      e._Name = name;
      // Only the first element is used; the caller passes a one-slot array so the chosen directory
      // can be returned, and an empty array throws here before any handler runs.
      e._Directory = directory[0];
      try {
        // Same rule as in FireError: marshal only when a different synchronization context is set.
        if (invoker != null & !(invoker == SynchronizationContext.Current)) {
          InvokeEvent(this.OnPartnerDirectory, e);
        }
        else this.OnPartnerDirectory(this, e);
      }
      catch(Exception ex) {
        alviVia.ewr ewEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the PartnerDirectory event handler: " + ex.Message);
        ReportEventError(ewEx);
        obj.TT(ewEx);
      }
      // Handlers can change e._Directory; the array slot is written back from it even when the
      // handler threw, so the caller always reads the directory the handler left in place.
      directory[0] = e._Directory;
    }
  }

  public delegate void OnPropertyHandler(object sender, As2profilemgrPropertyEventArgs e);
  /// <summary>
  ///   Fired when ListProperties is invoked.
  /// </summary>
  ///
  /// <remarks>
  ///   The component fires the Property event for each property when ListProperties is invoked.
  /// </remarks>
  [Description("Fired when ListProperties is invoked.")]
  public event OnPropertyHandler OnProperty;
  /// <summary>
  ///   This method raises the OnProperty event.
  /// </summary>
  /// <remarks>
  ///   Developers may call this method from inside event handlers to artificially raise events.
  /// </remarks>
  [EditorBrowsable(EditorBrowsableState.Never)]
  public void FireProperty(string propName, string propValue) {
    if ((OnProperty != null)){
      As2profilemgrPropertyEventArgs e = new As2profilemgrPropertyEventArgs();
      e.Charset = obj.H();
      e._propName = propName;
      e._propValue = propValue;
      try {
        // Same rule as in FireError: marshal only when a different synchronization context is set.
        if (invoker != null & !(invoker == SynchronizationContext.Current)) {
          InvokeEvent(this.OnProperty, e);
        }
        else this.OnProperty(this, e);
      }
      catch(Exception ex) {
        alviVia.ewr ewEx = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Property event handler: " + ex.Message);
        ReportEventError(ewEx);
        obj.TT(ewEx);
      }
    }
  }

  /// <summary>
  /// Calls OnError directly on the current thread, even when InvokeThrough is set, and leaves
  /// Charset unset on these arguments.
  /// </summary>
  private void ReportEventError(alviVia.ewr ce) {
    if (OnError != null) {
      As2profilemgrErrorEventArgs errorArgs = new As2profilemgrErrorEventArgs();
      errorArgs._ErrorCode = ce.E();
      errorArgs._Description = ce.P();
      // An exception thrown here is not caught, so it leaves the catch block of the Fire method
      // that called this.
      this.OnError(this, errorArgs);
    }
  }


  System.Threading.SynchronizationContext invoker = null;
  [ Description("If set to a valid Control, all event calls are synchronized through it."),
    Browsable(true),
    DefaultValue(null) ]
  public System.Threading.SynchronizationContext InvokeThrough {
    get { return invoker; }
    set { invoker = value; }
  }
  private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
    // The lock is held for the whole wait, so only one marshalled event is in flight at a time for
    // this component.
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;

      // Post queues the handler on the target context and returns at once; the loop below then
      // waits on finished, so the event still blocks the caller just as a direct call would.
      invoker.Post(
        new System.Threading.SendOrPostCallback(
          delegate (object obj) {
            try {
              onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
            }
            catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
            finally {
              // Set in finally so the waiting loop ends even when the handler throws; otherwise
              // the caller would wait forever while holding syncObj.
              finished = true;
            }
          }),
        null);

      while (!finished) alviVia.ewz.F(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }



  /// <summary>
  ///   Gets or sets an object that can be used to synchronize access to this component.
  /// </summary>
  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // SyncRoot is kept by the inner object, so reads and writes go to it rather than to syncObj.
    get { return obj.M(); }
    set { obj.Tl(value); }
  }
  /// <summary>
  ///   The URL for posting Async MDNs.
  /// </summary>
  ///
  /// <remarks>
  ///   The URL where remote AS2 trading partner will post asynchronous MDNs.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The URL for posting Async MDNs."),
  Browsable(true),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string AsyncMDNURL {
    get {
      try {
        return obj.BN();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cE(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Option to create file management directories.
  /// </summary>
  ///
  /// <remarks>
  ///   Determines if directory structure will be created when message processing.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Option to create file management directories."),
  Browsable(true),
  DefaultValue(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool CreateDirStruct {
    get {
      try {
        return obj.t();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cn(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory that the AS2ProfileMgr uses to store self and trading partner profiles.
  /// </summary>
  ///
  /// <remarks>
  ///   The AS2ProfileMgr component uses this directory to store self and trading partner information.
  ///   
  ///   Other directories related to reliable file management (for example: DirOutgoing, DirIncoming, etc.)
  ///   will be created in the directory specified by this property if and only if CreateDirStruct
  ///   property is true;
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory that the AS2ProfileMgr uses to store self and trading partner profiles."),
  Browsable(true),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string DataDir {
    get {
      try {
        return obj.P();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.z(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }


  /// <summary>
  ///   The directory used to store deleted files.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store deleted files, this folder is to be created inside the folder specified in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store deleted files."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirDeleted {
    get {
      try {
        return obj.q();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store incoming files.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store incoming files, this folder is to be created inside the folder specified in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store incoming files."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirIncoming {
    get {
      try {
        return obj.g();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store log files.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store log files, this folder is to be created inside the folder specified in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store log files."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirLogs {
    get {
      try {
        return obj.BA();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store outgoing files.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store outgoing files, this folder is to be created inside the folder specified in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store outgoing files."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirOutgoing {
    get {
      try {
        return obj.BB();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store files waiting for Async MDN.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store files waiting for Async MDN, this folder is to be created in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store files waiting for Async MDN."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirPending {
    get {
      try {
        return obj.Bl();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store files containing data to verify Async MDN.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store files containing partner information required to verify Async MDN, this folder is to be created in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store files containing data to verify Async MDN."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirPendingInfo {
    get {
      try {
        return obj.Bo();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The directory used to store sent files.
  /// </summary>
  ///
  /// <remarks>
  ///   Name of the directory used to store sent files, this folder is to be created inside the folder specified in DataDir.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The directory used to store sent files."),
  Browsable(true),
  DefaultValue(""),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public string DirSent {
    get {
      try {
        return obj.BV();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Your email address.
  /// </summary>
  ///
  /// <remarks>
  ///   An email address, in the format of user@mail.domain.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Your email address."),
  Browsable(true),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string Email {
    get {
      try {
        return obj.Bj();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.ci(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Certificate used for encryption or decryption.
  /// </summary>
  ///
  /// <remarks>
  ///   This property accepts a valid Certificate for encryption or decryption operations.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Certificate used for encryption or decryption."),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
  ]
  public Certificate EncryptionCert {
    get {
      try {
        alviVia.etP cert = obj.Bd();
        // Each get wraps the inner certificate in a new Certificate, so two reads give two
        // different objects.
        return (cert != null) ? new Certificate(cert) : null;
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        // A null value is passed on as null to the inner object, which clears the certificate.
        obj.ca(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
	}
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeEncryptionCert() { return EncryptionCert != null; }

  /// <summary>
  ///   Preference to compress outgoing data.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the caller wants to compress the data.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to compress outgoing data."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool OptionCompress {
    get {
      try {
        return obj.Bs();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hc(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to encrypt outgoing data.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the caller wants to encrypt the data.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to encrypt outgoing data."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool OptionEncrypt {
    get {
      try {
        return obj.BI();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hv(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to sign outgoing data.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the caller wants to sign the data.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to sign outgoing data."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool OptionSign {
    get {
      try {
        return obj.Bt();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cz(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   The name of your, or your trading partner's organization.
  /// </summary>
  ///
  /// <remarks>
  ///   The name of your, or your trading partner's organization
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The name of your, or your trading partner's organization."),
  Browsable(true),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string Organization {
    get {
      try {
        return obj.Bm();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cj(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }


  /// <summary>
  ///   The number of partners found in DataDir .
  /// </summary>
  [
  Category("AS2ProfileMgr"),
  Description("The number of partners found in DataDir ."),
  Browsable(false),
  DefaultValue(0),
  ReadOnly(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
  ]
  public int PartnerCount {
    get {
      try {
        return obj.F();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to receive MDNs from trading partner.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the caller wants to receive transport acknowledgements. These acknowledgements are MDNs AS2 level messages.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to receive MDNs from trading partner."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool RequestMDN {
    get {
      try {
        return obj.BW();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hn(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to request for signed MDNs.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the sender wants to receive signed transport acknowledgements. These acknowledgements are MDNs AS2 level messages.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to request for signed MDNs."),
  Browsable(true),
  DefaultValue(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool RequestMDNSigned {
    get {
      try {
        return obj.Bq();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hi(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to request for synchronous MDNs.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the sender wants to receive transport acknowledgements synchronously. These acknowledgements are MDNs AS2 level messages.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to request for synchronous MDNs."),
  Browsable(true),
  DefaultValue(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool RequestMDNSynchronous {
    get {
      try {
        return obj.Bg();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hE(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to receive encrypted messages.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that the message is required to be encrypted.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to receive encrypted messages."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool RequireEncrypt {
    get {
      try {
        return obj.Br();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hb(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Preference to receive signed messages.
  /// </summary>
  ///
  /// <remarks>
  ///   Indicates that incoming messages are required to be signed.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Preference to receive signed messages."),
  Browsable(true),
  DefaultValue(false),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public bool RequireSign {
    get {
      try {
        return obj.Be();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.hh(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

  /// <summary>
  ///   Certificate used for signing or signature validation.
  /// </summary>
  ///
  /// <remarks>
  ///   This property accepts a valid Certificate for signing or signature validation operations.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Certificate used for signing or signature validation."),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
  ]
  public Certificate SigningCert {
    get {
      try {
        alviVia.etP cert = obj.BP();
        return (cert != null) ? new Certificate(cert) : null;
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cF(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
	}
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSigningCert() { return SigningCert != null; }

  /// <summary>
  ///   Certificate used for secure communication over SSL.
  /// </summary>
  ///
  /// <remarks>
  ///   This property accepts a valid Certificate for SSL client authentication if requested by the server.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("Certificate used for secure communication over SSL."),
  Browsable(true),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
  Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")
  ]
  public Certificate SSLCert {
    get {
      try {
        alviVia.etP cert = obj.BK();
        return (cert != null) ? new Certificate(cert) : null;
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cM(value != null ? value.Unwrap() : null);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
	}
  [EditorBrowsable(EditorBrowsableState.Never)]
  private bool ShouldSerializeSSLCert() { return SSLCert != null; }

  /// <summary>
  ///   The URL for posting EDI data.
  /// </summary>
  ///
  /// <remarks>
  ///   The URL for the trading partner's server.
  /// </remarks>
  [
  Category("AS2ProfileMgr"),
  Description("The URL for posting EDI data."),
  Browsable(true),
  DefaultValue(""),
  DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)
  ]
  public string URL {
    get {
      try {
        return obj.Bc();
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
    set {
      try {
        obj.cS(value);
      }
      catch (alviVia.ewr ee){ 
	      throw new IPWorksEDIAs2profilemgrException(ee); 
      }
    }
  }

// Methods

  public string Config(string configurationString) {
    // These four keys are answered here without going to the inner object or running the license
    // check, so they work even before the key is validated.
    if (configurationString == "NodeID") return alviVia.BhC.F();
	else if (configurationString == "BuildInfo") return "22.0.8797";
	else if (configurationString == "MajorVersion") return "22";
	else if (configurationString == "LicenseInfo") return alviVia.Jai.E(99, typeof(As2profilemgr), rtk, "");
	// A UseFIPSCompliantAPI assignment, meaning the name followed later by '=', is also passed to
	// Jai.E before going on to the inner object. The name match ignores case and leading spaces.
	if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", System.StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) { alviVia.Jai.E(rtk); }
    // Every public method below runs RTKCheck before any work, so a bad key stops the call before
    // any profile data is touched.
    RTKCheck();
    try {
      return obj.TO(configurationString);
    }
    catch (alviVia.ewr ee){ 
	    throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Deletes the profile of a trading partner.
  /// </summary>
  /// <param name="partnerOrganization">The trading partner organization id.</param>
  public void DeleteProfile(string partnerOrganization) {
    RTKCheck();
    try {
      // Names a profile by organization id. Like every method here, any ewr failure comes back to
      // the caller as IPWorksEDIAs2profilemgrException.
      obj.hG(partnerOrganization);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Returns the value of property.
  /// </summary>
  /// <param name="propName">Property name.</param>
  /// <returns>The property value.</returns>
  public string GetProperty(string propName) {
    RTKCheck();
    try {
      return obj.hd(propName);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Gets the properties of a trading partner.
  /// </summary>
  /// <param name="partnerOrganization">The trading partner organization id.</param>
  /// <returns>The trading partner information.</returns>
  /// <remarks>
  /// Call this method to retrieve information about a trading partner from the profile database.
  /// Call ListPartners to see the list of partners in the profile database.
  /// </remarks>
  public string GetTPInfo(string partnerOrganization) {
    RTKCheck();
    try {
      return obj.hT(partnerOrganization);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Lists the profiles of all known partners.
  /// </summary>
  public void ListPartners() {
    RTKCheck();
    try {
      // Raises OnPartner once for each partner; the handler runs before this call returns.
      obj.BU();
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Lists the settings of all component properties.
  /// </summary>
  public void ListProperties() {
    RTKCheck();
    try {
      // Raises OnProperty once for each property; the handler runs before this call returns.
      obj.By();
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Loads a trading partner's profile.
  /// </summary>
  /// <param name="partnerOrganization">The trading partner organization id.</param>
  public void LoadProfile(string partnerOrganization) {
    RTKCheck();
    try {
      obj.hp(partnerOrganization);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Resets the trading partner profile properties to their default values.
  /// </summary>
  public void Reset() {
    RTKCheck();
    try {
      obj.Bh();
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Saves a trading partner's profile.
  /// </summary>
  /// <param name="partnerOrganization">The trading partner organization id.</param>
  /// <remarks>
  /// Use this method to save the current profile as a specific partner profile.  Call ListPartners afterwards to see your profile
  /// listed in the database.
  /// </remarks>
  public void SaveProfile(string partnerOrganization) {
    RTKCheck();
    try {
      // Stores the current property values under the given organization id; ListPartners will show
      // it afterwards.
      obj.hW(partnerOrganization);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }

  /// <summary>
  /// Sets the value of property.
  /// </summary>
  /// <param name="propName">Property name.</param>
  /// <param name="propValue">Property value.</param>
  public void SetProperty(string propName, string propValue) {
    RTKCheck();
    try {
      obj.R(propName, propValue);
    }
    catch (alviVia.ewr ee){ 
      throw new IPWorksEDIAs2profilemgrException(ee); 
    }
  }
}

}
