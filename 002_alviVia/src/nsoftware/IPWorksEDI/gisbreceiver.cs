using System;
using System.ComponentModel;
using System.Threading;
using System.Text;

using alviVia;

namespace nsoftware.IPWorksEDI {
  /// <summary>
  ///   The Gisbreceiver component implements a GISB/NAESB receiver, used to accept GISB/NAESB client requests.
  /// </summary>
  [LicenseProvider(typeof(GisbreceiverExtraValues))]
  [DefaultEvent("OnLog")]
  public class Gisbreceiver : System.ComponentModel.Component, BiM {

    /// <summary>
    /// Shared by every instance as the token passed to LicenseManager.LockContext and
    /// UnlockContext, so the lock and the unlock always name the same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when it is set and falls back to GetHttpContextBase otherwise. Any exception
    /// becomes null, so the constructor then takes the ordinary license path rather than failing.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return httpCtx ?? GetHttpContextBase();
      }
      catch
      {
        return null;
      }
    }

    /// <summary>
    /// Always null here, so GetHttpContext yields a non-null value only when httpCtx has been
    /// assigned.
    /// </summary>
    private static object GetHttpContextBase()
    {
      return null;
    }

    /// <summary>
    /// Runs the parameterless constructor first, so obj already exists before the UI context is
    /// handed to it. A null context is ignored.
    /// </summary>
    public Gisbreceiver(object uiContext) : 
        this()
    {
      if (uiContext != null) obj.Gk (uiContext);
    }

    private bool rtk_pass = false;
      
    /// <summary>
    /// All public constructors funnel into the (container, rtk) overload, so setup and the license
    /// check happen in one place.
    /// </summary>
    public Gisbreceiver() : this(null, null) { }
    public Gisbreceiver(string rtk) : this(null, rtk) { }
    public Gisbreceiver(System.ComponentModel.IContainer container) : this(container, (string)null) { }
    public Gisbreceiver(System.ComponentModel.IContainer container, string rtk)
    {
      // Registering with a container lets the container dispose this component along with its
      // other members.
      if (container != null) container.Add(this);
      try {
        // syncObj must exist before obj is built, because obj receives it, and InvokeEvent locks
        // and waits on the same object.
        syncObj = new object();
        obj = new SyncGisbReceiverEngine(this, syncObj);

        ((ewY)obj).u("IPWorksEDI");

        // Seeds the starting values. RequestStatus starts as "ok", which matches its DefaultValue
        // attribute, and the two keyring byte properties start as empty arrays rather than null.
        obj.E("8797");
        obj.B("");
        obj.u(new byte[0]);
        obj.D("");
        obj.GM("");
        obj.Gw("ok");
        obj.V(new byte[0]);
        obj.k("");
        obj.GB("");
      } catch (ewr) {}

      // An explicit runtime key takes precedence over LicenseManager validation and is checked at
      // once through RTKCheck.
      if (rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
          // LicenseManager.CurrentContext is process-wide, so the swap is done under a lock on the
          // LicenseManager type to keep concurrent constructors from seeing each other's context.
          lock (typeof(System.ComponentModel.LicenseManager))
          {
              System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
              try
              {
                  System.ComponentModel.LicenseManager.CurrentContext = new Jat();
                  // LockContext stops other code from replacing CurrentContext while Validate
                  // runs. UnlockContext must receive the same licenseManagerLock object.
                  System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
                  System.ComponentModel.LicenseManager.Validate(typeof(Gisbreceiver), this);
              }
              catch (System.Exception) { }
              finally
              {
                  // The finally block always unlocks and restores the previous context, even when
                  // Validate throws.
                  System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
                  System.ComponentModel.LicenseManager.CurrentContext = oldContext;
              }
          }
      }
      else lob = System.ComponentModel.LicenseManager.Validate(typeof(Gisbreceiver), this);
    }

    [DefaultValue(typeof(string), "IPWorks EDI 2022 - www.nsoftware.com")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
#pragma warning disable 169
  [Editor("nsoftware.IPWorksEDI.AboutGisbreceiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
  public string About { get { return "IPWorks EDI 2022 [Build 8797]"; } set {} }
#pragma warning restore 169

    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [Browsable(false)]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get { 
        // A key that is already known is returned as is. Only a null or empty rtk triggers the
        // lookup below.
        if(rtk != null && rtk.Length > 0) return rtk;
        try {
          int rVal = 0;
          // A failed lookup leaves rtk unchanged, and the getter then returns "" rather than null.
          rtk = Jai.o(98, typeof(Gisbreceiver), ref rVal);
        } catch (Exception) { }
        return (rtk != null) ? rtk : "";
      }
      set {
        // If a value has been explicitly passed, we need to save it.
        // A license key can be a runtime key of any length or just "-".
        if(value != null && value.Length > 0) {
          rtk = value;
        }
        // "-" is first stored by the branch above and then replaced with null, so the next getter
        // call repeats the lookup.
        if(value == "-") rtk = null;
      }
    }

    /// <summary>
    /// The key check runs at most once per instance. rtk_pass is set only after Jai.u returns, so a
    /// check that throws is attempted again on the next call.
    /// </summary>
    private void RTKCheck() {
      if(!rtk_pass) {
        Jai.u(98, typeof(Gisbreceiver), rtk);
        rtk_pass = true;
      }
    }

    [Browsable(true)]
    [DefaultValue(null)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return this.invoker; }
      set { this.invoker = value; }
    }

    /// <summary>
    /// Posts the handler to the SynchronizationContext and blocks until it has run, so event firing
    /// stays synchronous for the caller. The flag is set in finally, so a throwing handler still
    /// ends the wait.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, System.Object onEventArgs) {
      // The wait below is done on syncObj while it is held, in 10 ms steps, checking the flag
      // after each step.
      lock(this.syncObj) {
        bool finished = false;
        Exception handlerError = null;
        this.invoker.Post(delegate (System.Object obj) {
          try {
      	    onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
      	    handlerError = ex.InnerException;
          } finally {
            finished = true;
          }
        }, null);
        while(!finished) {
          ewz.F(this.syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
        return;
      }
    }

    private SyncGisbReceiverEngine obj;

    private object syncObj;

    private System.Threading.SynchronizationContext invoker;

    private string rtk;

    private System.ComponentModel.License lob;

    /// <summary>
    /// Releases the license before the inner object. Setting lob to null makes a second call
    /// harmless for the license.
    /// </summary>
    private void MyDispose() {
      if (lob != null) { lob.Dispose(); lob = null; }
      if (obj != null) obj.Dispose();
    }

    /// <summary>Releases resources (other than memory) held by this component.</summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
    }

    #region Events

    public delegate void OnErrorHandler(object sender, GisbreceiverErrorEventArgs e);
    [Description("Information about errors during data delivery.")]
    public event OnErrorHandler OnError;
    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (OnError != null) {
        GisbreceiverErrorEventArgs e = new GisbreceiverErrorEventArgs();
        e.Charset = obj.H();
      e._ErrorCode = errorCode;
      e._Description = description;
        try {
          // The handler is marshalled only when a context is set and differs from the current one.
          // Otherwise it runs inline, which avoids blocking on the caller's own context.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else this.OnError(this, e);
        } catch (Exception ex) {
          ewr cex = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.TT(cex);
        }
      }
    }

    public delegate void OnLogHandler(object sender, GisbreceiverLogEventArgs e);
    [Description("Fired with log information while processing a message.")]
    public event OnLogHandler OnLog;
    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public void FireLog(string logType, byte[] logMessage) {
      if (OnLog != null) {
        GisbreceiverLogEventArgs e = new GisbreceiverLogEventArgs();
        e.Charset = obj.H();
      e._LogType = logType;
      e._LogMessageB = logMessage;
        try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else this.OnLog(this, e);
        } catch (Exception ex) {
          ewr cex = new ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(cex);
          obj.TT(cex);
        }
      }
    }
          
    /// <summary>
    /// Calls OnError directly on the current thread, without InvokeThrough marshalling, and leaves
    /// Charset unset on the arguments.
    /// </summary>
    private void ReportEventError(ewr ce) {
      if (OnError != null) {
        GisbreceiverErrorEventArgs err = new GisbreceiverErrorEventArgs();
        err._ErrorCode = ce.E();
        err._Description = ce.P();
        OnError(this, err);
      }
    }

    #endregion
    #region Properties

    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public object SyncRoot { get { return obj.M(); } set { obj.Tl(value); } }

    /// <summary>
    ///     Collection of data elements for the client's request.
    /// </summary>
    /// <remarks>
    ///     This property contains a collection of data elements that is sent by the client and is processed by the component. Use the methods and properties of this collection to determine the data elements sent by the client.
    /// </remarks>
    [Browsable(false)]
    [Category("GISBReceiver")]
    [Description("Collection of data elements for the client's request.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    public GISBElementList DataElements {
      get {
        try {
          // A new list wrapper is built on every get, so keep one reference while iterating rather
          // than re-reading the property.
          return new GISBElementList(obj.ov(), false);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The identity of the sending system.
    /// </summary>
    /// <remarks>
    ///   This value of this property contains the identity of the system sending the request. This is to be supplied by the requesting system.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The identity of the sending system.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string DataFrom {
      get {
        try {
          return obj.o();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The identity of the receiving system.
    /// </summary>
    /// <remarks>
    ///   This value of this property contains the identity of the system receiving the request. This is to be supplied by the client. This property need only be used in cases where the host accepting the GISB request serves requests for multiple EDI partners (and multiple ServerId's).
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The identity of the receiving system.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string DataTo {
      get {
        try {
          return obj.w();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   If the client sent an error notification, the error message.
    /// </summary>
    /// <remarks>
    ///   This value of this property contains the error or warning message that was sent from the client system. This property is only set if the client system has sent an error message.
    /// </remarks>
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("If the client sent an error notification, the error message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Browsable(true)]
    public string ErrorMessage {
      get {
        try {
          return obj.S();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The EDI Payload of the message.
    /// </summary>
    /// <remarks>
    ///   Payload data is the actual data that is sent by a client.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [Description("The EDI Payload of the message.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [ReadOnly(true)]
    public GISBData GISBData {
      get {
        try {
          // Returns null when the inner object has no payload. Otherwise a new wrapper is created
          // on each read.
          BgN value = obj.B();
          return (value == null) ? null : new GISBData(value );
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    [EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    private bool ShouldSerializeGISBData() {
      return false;
    }

    /// <summary>
    ///   The version of the GISB/NAESB protocol used.
    /// </summary>
    /// <remarks>
    ///   This value of this property contains the GISB version of the package being processed. This property is only set by the component.
    /// </remarks>
    [DefaultValue("1.4")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    [Description("The version of the GISB/NAESB protocol used.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string GISBVersion {
      get {
        try {
          return obj.n();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The path to a directory for logging.
    /// </summary>
    /// <remarks>
    ///   Specifies the directory in which the log file will be created.
    /// </remarks>
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The path to a directory for logging.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    public string LogDirectory {
      get {
        try {
          return obj.R();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.B(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The log file written.
    /// </summary>
    /// <remarks>
    ///   This property is set by the component to the name of the log file that was created.
    /// </remarks>
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The log file written.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [ReadOnly(true)]
    public string LogFile {
      get {
        try {
          return obj.Y();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Public keyring data.
    /// </summary>
    /// <remarks>
    ///   This property contains the public keyring data. This property is required if the message has been signed.
    /// </remarks>
    [Category("GISBReceiver")]
    [Description("Public keyring data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public byte[] PublicKeyringDataB {
      get {
        try {
          return obj.oa();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // Stores a clone of the array, so later changes to the caller's array do not affect the
          // keyring. Null is passed through unchanged.
          obj.u(value == null ? null : (byte[])value.Clone());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Public keyring data.
    /// </summary>
    /// <remarks>
    ///   This property contains the public keyring data. This property is required if the message has been signed.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("Public keyring data.")]
    public string PublicKeyringData {
      get {
        try {
          // The text form is the raw bytes decoded with the component's current charset. Changing
          // the charset changes how the same bytes read back.
          return BSx.V(obj.oa(), obj.H());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // The string is encoded with the current charset before it is stored, so it shares
          // storage with PublicKeyringDataB and the last write wins.
          obj.u(BSx.L(value, obj.H()));
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Public keyring data.
    /// </summary>
    public void SetPublicKeyringData(byte[] value, int offset, int length) {
      try {
        // Stores only the slice from offset for length bytes, given to ewa.B as is.
        obj.u(ewa.B(value, offset, length));
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   The protocol used to sign the receipt, if any.
    /// </summary>
    /// <remarks>
    ///   This property is used to specify to the component which protocol or message digest algorithm to sign with.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The protocol used to sign the receipt, if any.")]
    [DesignerSerializationVisibility(System.ComponentModel.DesignerSerializationVisibility.Visible)]
    public string ReceiptSigningProtocol {
      get {
        try {
          return obj.E();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.D(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The type of receipt to be returned, if any.
    /// </summary>
    /// <remarks>
    ///   This property contains the type of receipt being returned to the client. This property is only set by the component.
    /// </remarks>
    [DefaultValue("")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    [Description("The type of receipt to be returned, if any.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string ReceiptType {
      get {
        try {
          return obj.om();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The HTTP request to be processed.
    /// </summary>
    /// <remarks>
    ///   This property is used to set the request data that will be processed.
    /// </remarks>
    [Category("GISBReceiver")]
    [Description("The HTTP request to be processed.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public byte[] RequestB {
      get {
        try {
          return obj.j();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // Cloned for the same reason as the keyring setter, so the request cannot change after
          // it is handed over.
          obj.z(value == null ? null : (byte[])value.Clone());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The HTTP request to be processed.
    /// </summary>
    /// <remarks>
    ///   This property is used to set the request data that will be processed.
    /// </remarks>
    [Browsable(false)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The HTTP request to be processed.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Request {
      get {
        try {
          // Request and RequestB share one buffer. This view decodes that buffer with the current
          // charset.
          return BSx.V(obj.j(), obj.H());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.z(BSx.L(value, obj.H()));
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The HTTP request to be processed.
    /// </summary>
    public void SetRequest(byte[] value, int offset, int length) {
      try {
        // Replaces the whole request with the slice from offset for length bytes.
        obj.z(ewa.B(value, offset, length));
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   The HTTP headers in the request.
    /// </summary>
    /// <remarks>
    ///   Use this property to set (override) HTTP headers in the request.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The HTTP headers in the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RequestHeaders {
      get {
        try {
          return obj.oo();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.GM(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The status of the request.
    /// </summary>
    /// <remarks>
    ///   This property contains the status of the request being processed. It should be set by the server application to communicate current status (not errors) to the client. To clarify status during lengthy processes, this property can be set as needed.
    /// </remarks>
    [DefaultValue("ok")]
    [Browsable(true)]
    [Category("GISBReceiver")]
    [Description("The status of the request.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string RequestStatus {
      get {
        try {
          return obj.ow();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // The value can be changed at any point before the response is built, so status updates
          // can be sent during long processing.
          obj.Gw(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The response generated by the component.
    /// </summary>
    /// <remarks>
    ///   The value of this property will contain the response which will be returned to the client in binary format.
    /// </remarks>
    [Browsable(false)]
    [Category("GISBReceiver")]
    [Description("The response generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public byte[] ResponseB {
      get {
        try {
          return obj.k();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The response generated by the component.
    /// </summary>
    /// <remarks>
    ///   The value of this property will contain the response which will be returned to the client in text format.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [DefaultValue("")]
    [Description("The response generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public string Response {
      get {
        try {
          // A text view of ResponseB using the current charset. It stays empty until a response
          // has been created.
          return BSx.V(obj.k(), obj.H());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The response headers generated by the component.
    /// </summary>
    /// <remarks>
    ///   This property contains the HTTP Headers that are sent as the response to the client.
    /// </remarks>
    [Browsable(true)]
    [DefaultValue("")]
    [Category("GISBReceiver")]
    [Description("The response headers generated by the component.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    public string ResponseHeaders {
      get {
        try {
          return obj.u();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Secret keyring data.
    /// </summary>
    /// <remarks>
    ///   This property contains the secret keyring data.
    /// </remarks>
    [Browsable(false)]
    [Category("GISBReceiver")]
    [Description("Secret keyring data.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public byte[] SecretKeyringDataB {
      get {
        try {
          return obj.P();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // Cloned on the way in, like the other byte setters.
          obj.V(value == null ? null : (byte[])value.Clone());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Secret keyring data.
    /// </summary>
    /// <remarks>
    ///   This property contains the secret keyring data.
    /// </remarks>
    [Category("GISBReceiver")]
    [Browsable(true)]
    [Description("Secret keyring data.")]
    [DefaultValue("")]
    public string SecretKeyringData {
      get {
        try {
          return BSx.V(obj.P(), obj.H());
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          // Shares storage with SecretKeyringDataB. The string is encoded with the current
          // charset.
          obj.V(BSx.L(value, obj.H()));
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Secret keyring data.
    /// </summary>
    public void SetSecretKeyringData(byte[] value, int offset, int length) {
      try {
        obj.V(ewa.B(value, offset, length));
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   The ID of your server.
    /// </summary>
    /// <remarks>
    ///   This value of this property contains the identity of the GISB server processing the request. This property is required.
    /// </remarks>
    [Browsable(true)]
    [Category("GISBReceiver")]
    [Description("The ID of your server.")]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    public string ServerId {
      get {
        try {
          return obj.L();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.k(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   The transaction ID of the message.
    /// </summary>
    /// <remarks>
    ///   If set by the client, this property contains a transaction ID. The transaction ID is returned in the acknowledgment. Use this identifier, if necessary, to match acknowledgments to transactions.
    /// </remarks>
    [Category("GISBReceiver")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Description("The transaction ID of the message.")]
    [DefaultValue("")]
    public string TransactionId {
      get {
        try {
          return obj.ox();
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
      set {
        try {
          obj.GB(value);
        }
        catch(ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    #endregion

  #region Methods

    /// <summary>
    ///   Processes a configuration setting.
    /// </summary>
    /// <remarks>
    ///   When the configuration string is sent to the component, it is parsed and interpreted as a configuration setting. See the Config Settings overview for more information.
    /// </remarks>
    public string Config(string configurationString) {
      // These four names are answered locally and never reach the inner object or the key check.
      // "LicenseInfo" reports on the stored key without running RTKCheck.
      if (configurationString == "NodeID") return BhC.F();
      else if (configurationString == "BuildInfo") return "22.0.8797";
      else if (configurationString == "MajorVersion") return "22";
      else if (configurationString == "LicenseInfo") return Jai.E(98, typeof(Gisbreceiver), rtk, "");
      else {
        // A "UseFIPSCompliantAPI" setting that contains '=' after its name first passes the key to
        // Jai.E, before the general key check and before the setting is applied.
        if(configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
          Jai.E(rtk);
        // Every other setting passes the once-per-instance key check before it is forwarded.
        RTKCheck();
        try {
          return obj.TO(configurationString);
        } catch (ewr ex) {
          throw new IPWorksEDIGisbreceiverException(ex);
        }
      }
    }

    /// <summary>
    ///   Composes and formats the response to be sent.
    /// </summary>
    /// <remarks>
    ///   This method will construct and format the response to be sent to the client. This method is to be called after the data has been processed and the response is configured.
    /// </remarks>
    public void CreateResponse() {
      // Each public operation runs the key check first. The inner object's exceptions are
      // rewrapped as the component's own exception type.
      RTKCheck();
      try {
        obj.mo();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Retrieves the HTTP form data submitted in a POST request.
    /// </summary>
    /// <remarks>
    ///   This method is to be called after the client has submitted a request. It will retrieve parseable form data from the request.
    /// </remarks>
    public void ParseFormData() {
      RTKCheck();
      try {
        obj.oi();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Parses the request received from the client.
    /// </summary>
    public void ParseRequest() {
      RTKCheck();
      try {
        obj.oD();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Processes the prepared request.
    /// </summary>
    /// <remarks>
    ///   This method is to be called after the component has been configured and a request has been received. This method will parse and process the request, adding specified headers and files from the GISB request to their respective properties.
    /// </remarks>
    public void ProcessRequest() {
      RTKCheck();
      try {
        obj.mw();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Receives the request from the client.
    /// </summary>
    /// <remarks>
    ///   This method is to be called to receive the request from the client.
    /// </remarks>
    public void ReadRequest() {
      RTKCheck();
      try {
        obj.oQ();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Resets the component.
    /// </summary>
    /// <remarks>
    ///   This method resets the component to its initial state.
    /// </remarks>
    public void Reset() {
      RTKCheck();
      try {
        obj.ou();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

    /// <summary>
    ///   Sends the response back to the client.
    /// </summary>
    /// <remarks>
    ///   This method is to be called after the response has been processed to send the response back to the client.
    /// </remarks>
    public void SendResponse() {
      RTKCheck();
      try {
        obj.oG();
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }


    /// <summary>
    ///   Sets PGP parameters.
    /// </summary>
    public void SetPGPParam(string name, string value) {
      RTKCheck();
      try {
        // Both strings are passed through unchanged. Any validation happens in the inner object.
        obj.E(name, value);
      }
      catch(ewr ex) {
        throw new IPWorksEDIGisbreceiverException(ex);
      }
    }

  #endregion
  }

  public class GisbreceiverErrorEventArgs : EventArgs {
    public int ErrorCode {
      get { return _ErrorCode; }
    }

    public string Description {
      get { return _Description; }
    }

    /// <summary>
    /// Set by FireError from the component charset. The error arguments built by ReportEventError
    /// leave it null.
    /// </summary>
    internal string Charset = null;
    internal int _ErrorCode = 0;
    internal string _Description = null;

    public GisbreceiverErrorEventArgs() {
    }
  }

  public class GisbreceiverLogEventArgs : EventArgs {
    public string LogType {
      get { return _LogType; }
    }

    public string LogMessage {
      // A null message gives null when Charset is unset and "" otherwise. A non-null message needs
      // a Charset name that Encoding.GetEncoding accepts.
      get { if (LogMessageB == null) return Charset == null ? null : "";  return System.Text.Encoding.GetEncoding(Charset).GetString(LogMessageB); }
    }
    public byte[] LogMessageB {
      // Returns a copy on each read, so one handler cannot change the bytes that another handler
      // sees.
      get { if (_LogMessageB == null) return null; return (byte[])_LogMessageB.Clone(); }
    }
    internal byte[] _LogMessageB = null;

    internal string Charset = null;
    internal string _LogType = null;

    public GisbreceiverLogEventArgs() {
    }
  }

  /// <summary>
  /// Referenced by the LicenseProvider attribute on Gisbreceiver and called from
  /// LicenseManager.Validate.
  /// </summary>
  internal sealed class GisbreceiverExtraValues : LicenseProvider {
    
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
      JaN lic = null;
      // A null context yields a null license, which the license manager treats as no license.
      if (context == null) return null;
      
      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string cachedKey = null;

        try {
          // Environments that deny access to the saved key raise SecurityException. That case is
          // treated as having no saved key.
          cachedKey = context.GetSavedLicenseKey(type, null);
        } catch (System.Security.SecurityException) { }

        if (cachedKey != null) {
          // License validation must be case sensitive. Make sure that is preserved.
          lic = new JaN(System.Text.Encoding.Default.GetBytes(cachedKey + '\0'));

          // And store the RTK that we came up with.
          Gisbreceiver c = (Gisbreceiver)instance;
          // The saved key is copied onto the instance so that later RuntimeLicense reads return it
          // without a new lookup. This cast requires the instance to be a Gisbreceiver.
          c.RuntimeLicense = cachedKey;

        }
        // The runtime path returns as soon as a saved key is found.
        if (lic != null) return lic;
      }

      if (lic == null) {
        string key = null;
        int index = 0;
        try {
          key = Jai.o(98, type, ref index);
        } catch (Exception) { }
        // Without a saved key, one is looked up and saved into the context so that later runtime
        // validations can find it.
        if (key != null) context.SetSavedLicenseKey(type, key);
      }
      // This path always returns a non-null license object, whether or not a key was found.
      return new JaN(null);
    }
  }
}
