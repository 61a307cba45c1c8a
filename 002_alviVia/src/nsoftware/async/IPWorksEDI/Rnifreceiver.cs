using System;
using System.ComponentModel;

using System.IO;
using System.Threading.Tasks;
using System.Threading;
namespace nsoftware.@async.IPWorksEDI {
using alviVia;
/// <summary>
///   The class that provides the RNIF functionality for receiving a message.
/// </summary>
/// <remarks>
///   The RNIFReceiver class provides the functionality to accept RNIF messages.
///   
///   Messages will be processed upon passing the message to the component via the <see cref="RequestB" />
///   or <see cref="Request" /> property or the <see cref="SetRequestStream"/> method,
///   and calling <see cref="ReadRequest"/>. They are deconstructed and all the component's properties are set to the correct value.
///   Refer to the descriptions of each property for information on which message they correspond to.
///   
///   If the message is an action and it has attachments, the attachments can be extracted using the <see cref="Attachments"/> collection.
///   
///   Once a message has been read, a response can be crafted by setting the component properties to the desired values and using
///   the <see cref="ServiceContent"/> property to pass the service content to the component.
///   Once the service content has been set, the response can be sent using the <see cref="SendResponse"/> method.
///   
///   To parse a message that has already been built and to have access to the value of all the properties, use the <see cref="ParseRequest"/> method.
/// </remarks>
class RnifreceiverExtraValues : LicenseProvider {
public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions) {
if(context.UsageMode == LicenseUsageMode.Runtime)
	return null;
try{
string gl;
int ret = 0;
gl = alviVia.M.G(90, type, ref ret);
if(ret == 0){
	return Keep((Rnifreceiver)instance, gl);
}
} catch(Exception) {
	return Keep((Rnifreceiver)instance, "");
}
return Keep((Rnifreceiver)instance, "");
}

/// <summary>
/// The component keeps the key as its RuntimeLicense, and the licence holds it as bytes with a
/// trailing NUL in the system default encoding (as the other async providers build alviVia.w).
/// </summary>
private static License Keep(Rnifreceiver instance, string key) {
	instance.RuntimeLicense = key;
	return new alviVia.w(System.Text.Encoding.Default.GetBytes(key + "\0"));
}
}

[DefaultEvent("OnError")]
[LicenseProvider(typeof(RnifreceiverExtraValues))]
public class Rnifreceiver : Component, alviVia.Jgi {
	private alviVia.AsyncRnifReceiverEngine obj;
	private object syncObj;
	private string rtk;
	private License lob;
	
	static readonly object licenseManagerLock = new object ();

	
	/// <summary>
	///   Called when an error occurs during data delivery.
	/// </summary>
	[Description("Information about errors during data delivery.")]
	public event EventHandler<RnifreceiverErrorEventArgs> OnError;
	
	

	static object httpCtx = null;
	
	static object GetHttpContext() {
		try {
			return httpCtx ?? GetHttpContextBase();
		} catch {
			return null;
		}
	}
	
	static object GetHttpContextBase() {
		return null;
	}
	
	private void CheckCancelException(Exception e) {
		for(; e != null; e = e.InnerException) {
			if (e is TaskCanceledException) {
				throw e;
			}
		}
	}
	
	
	public Rnifreceiver(object uiContext) : this() {
		if (uiContext != null) {
			obj.OP(uiContext);
		}
	}
	
	public Rnifreceiver() : this(null as IContainer) {}
	
	public Rnifreceiver(string rtk) : this((IContainer)null, rtk) {}
    public Rnifreceiver(IContainer container) : this(container, null) { }
	private bool disposed = false; 
	private bool rtk_pass = false; 
	private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ParseHeadersGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ParseRequestGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ReadRequestGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim RequestHeaderGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim SendResponseGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim SetAttachmentOutputStreamGuard = new SemaphoreSlim(1,1);
	private SemaphoreSlim SetRequestStreamGuard = new SemaphoreSlim(1,1);
public Rnifreceiver(IContainer container, string rtk) {
		if (container != null) container.Add(this);
		
		try
		{
			
			syncObj = new object();
			obj = new alviVia.AsyncRnifReceiverEngine(this, syncObj);
			((JY)obj).E("IPWorksEDI");
			obj.C("8797");
			obj.Ey("");
			obj.EO(false);
			obj.EP("");
			obj.Ej("");
			obj.EE("");
			obj.k("");
			obj.j("3DES");
			obj.ES("");
			obj.EM("");
			obj.EX(0);
			obj.i("");
			obj.g("");
			obj.B("");
			obj.X("");
			obj.L("");
			obj.n("");
			obj.EH("");
			obj.EU("");
			obj.Ek("");
			obj.Ei("");
			obj.Eq("");
			obj.Er(false);
			obj.EZ("");
			obj.Ef("");
			obj.OW("");
			obj.EL("");
			obj.EA("");
			obj.En("");
			obj.M("");
			obj.EV(false);
			obj.OE(new byte[0]);
			obj.Oy("");
			obj.q(false);
			obj.E("");
			obj.EW("");
			obj.ED("");
			obj.Ec(false);
			obj.Et("");
			obj.V("");
			obj.H("");
			obj.Eg("");
			obj.EB("");

		}
		catch (alviVia.Jqo) {
			
		}
		if (JY.F())
		{
			rtk_pass = true;
		}
		else if (rtk != null) {
			this.rtk = rtk;
			RTKCheck();
		}
		else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
			lock (typeof(LicenseManager)) {
				LicenseContext currentContext = LicenseManager.CurrentContext;
				try {
					LicenseManager.CurrentContext = new alviVia.e();
					LicenseManager.LockContext(licenseManagerLock);
					LicenseManager.Validate(typeof(Rnifreceiver), this);
				}
				catch (Exception) {} finally {
					LicenseManager.UnlockContext(licenseManagerLock);
					LicenseManager.CurrentContext = currentContext;
				}
			}
		}
		else {
			lob = LicenseManager.Validate(typeof(Rnifreceiver), this);
		}
	}
	
	

	[Description("Information about the component. Click to visit the product web page.")]
	[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
	[ParenthesizePropertyName(true)]
	[Editor("nsoftware.async.IPWorksEDI.AboutRnifreceiverTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	public string About { 
		get { return "IPWorks EDI 2022 [Build 8797]"; }
		set { }
	}
	
	[Browsable(false)]
	[DefaultValue("")]
	[Description("Runtime license key (derived automatically from the development license).")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("RNIFReceiver")]
	public string RuntimeLicense {
		get { 
			if (rtk != null && rtk.Length > 0) return rtk;
			try { int r = 0; rtk = alviVia.M.G(90, typeof(Rnifreceiver), ref r); } catch (Exception) { }
			return (rtk == null ? "" : rtk); 
		}
		set { if (value != null && value.Length > 0) rtk = value;
		if (value == "-") rtk = null; }
	}
	
	private void RTKCheck() {
		if (!rtk_pass) {
			alviVia.M.k(90, typeof(Rnifreceiver), rtk); rtk_pass = true;
		}
	}
	
	
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (obj != null) obj.Dispose();
	}
	
	protected override void Dispose(Boolean disposing) {
		try {
			MyDispose();
			if (!disposed) {
				disposed = true;
				ConfigGuard.Dispose();
				ParseHeadersGuard.Dispose();
				ParseRequestGuard.Dispose();
				ReadRequestGuard.Dispose();
				RequestHeaderGuard.Dispose();
				ResetGuard.Dispose();
				SendResponseGuard.Dispose();
				SetAttachmentOutputStreamGuard.Dispose();
				SetRequestStreamGuard.Dispose();
				}
		}
		finally {
			base.Dispose(disposing);
		}
	}
	
	/// <summary>
	/// Fires when a communication or messaging error occurs.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			RnifreceiverErrorEventArgs e = new RnifreceiverErrorEventArgs();
			e.Charset = obj.j();
			
			e._ErrorCode = errorCode;
			e._Description = description;
                try {
                    if (invoker != null && invoker != System.Threading.SynchronizationContext.Current) {
                        InvokeEvent(OnError, e);
                    }
                    else {
                        OnError(this, e);
                    }
                } 
                catch (Exception ex) {
                    alviVia.Jqo jqueException = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.N(jqueException);
                    
                }
		}
	}
	private void ReportEventError(alviVia.Jqo ce) {
		if (OnError != null) {
			RnifreceiverErrorEventArgs e = new RnifreceiverErrorEventArgs();
			e._ErrorCode = ce.n();
			e._Description = ce.S();
			OnError(this, e);
		}
	}
	

	[Browsable(true)]
	[DefaultValue(null)]
	[Description("If set to a valid Control, all event calls are synchronized through it.")]
	public System.Threading.SynchronizationContext InvokeThrough {
        get { return invoker; }
        set { invoker = value; }
	}
    SynchronizationContext invoker = null;
	private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
        lock (syncObj) {
            bool finished = false;
            Exception handlerError = null;
            invoker.Post(delegate(object obj) {
                try {
                    onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
                }
                catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                finally {
                    finished = true;
                }
            }, null);
            while (!finished) Jq.I(syncObj, 10);
            if (handlerError != null) throw handlerError;
        }
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Description("Gets or sets an object that can be used to synchronize access to this component.")]
	public Object SyncRoot {
		get{ return ((JY)obj).k(); }
		set{ obj.T(value); }
	}
	
	[Category("RNIFReceiver")]
	[Description("The code for this action.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	[DefaultValue("")]
	public string ActionCode {
		get {
			try {
				return obj.lc();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ey(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(false)]
	[Category("RNIFReceiver")]
	[Description("Whether or not this message is an action message.")]
	public bool ActionMessage {
		get {
			try {
				return obj.ls();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EO(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Description("The name of the standard used to create this action.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	public string ActionMessageStandardName {
		get {
			try {
				return obj.lb();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EP(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

	[DefaultValue("")]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[Description("The version of the standard used to create this action.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string ActionMessageStandardVersion {
		get {
			try {
				return obj.lA();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ej(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Category("RNIFReceiver")]
	[Browsable(false)]
	[Description("A collection of files attached to the current RNIF message.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public RNIFAttachmentList Attachments {
		get {
		try {
      return new RNIFAttachmentList(obj.eA(),false);
    }
    catch (alviVia.Jqo e) {
      throw new IPWorksEDIRnifreceiverException(e);
    }
		}
	}

	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[Description("This property denotes the type of business activity.")]
	[DefaultValue("")]
	public string BusinessActivity {
		get {
			try {
				return obj.eh();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EE(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	

	[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("The encryption certificate.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	public Certificate Certificate {
		get {
			try {
        alviVia.No retVal = this.obj.eN();
				return ( retVal != null) ? new Certificate(retVal) : null;
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.t((value == null)? null: value.Unwrap());
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeCertificate() {
	return this.Certificate != null;
	}

	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The complete XML data from the Delivery Header.")]
	[DefaultValue("")]
	public string DeliveryHeaderXML {
		get {
			try {
				return obj.eU();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.k(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("The algorithm used to encrypt the EDI data.")]
	[DefaultValue("3DES")]
	public string EncryptionAlgorithm {
		get {
			try {
				return obj.ey();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.j(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue(RnifreceiverEncryptionTypes.etNoEncryption)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Category("RNIFReceiver")]
	[Description("The encryption type for RNIF 2.0.")]
	public RnifreceiverEncryptionTypes EncryptionType {
		get {
			try {
				return (RnifreceiverEncryptionTypes) obj.eQ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.P((int) value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("The business role of the entity that originated this message.")]
	[DefaultValue("")]
	public string FromRole {
		get {
			try {
				return obj.lI();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.ES(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The service that originated this message.")]
	[DefaultValue("")]
	public string FromService {
		get {
			try {
				return obj.ly();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EM(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("A universal code describing basic usage for this message.")]
	[DefaultValue(RnifreceiverGlobalUsageCodes.gucTest)]
	public RnifreceiverGlobalUsageCodes GlobalUsageCode {
		get {
			try {
				return (RnifreceiverGlobalUsageCodes) obj.lU();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EX((int) value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The time at which this message was sent.")]
	[DefaultValue("")]
	public string MessageDateTime {
		get {
			try {
				return obj.ed();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.i(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Identity of the entity receiving this message.")]
	[DefaultValue("")]
	public string MessageReceiverId {
		get {
			try {
				return obj.eG();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.g(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Location of the entity receiving this message.")]
	[DefaultValue("")]
	public string MessageReceiverLocation {
		get {
			try {
				return obj.er();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.B(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Identity of the entity that sent this message.")]
	[DefaultValue("")]
	public string MessageSenderId {
		get {
			try {
				return obj.ex();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.X(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Location of the entity that sent this message.")]
	[DefaultValue("")]
	public string MessageSenderLocation {
		get {
			try {
				return obj.ef();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.L(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Unique value that identifies this message.")]
	[DefaultValue("")]
	public string MessageTrackingId {
		get {
			try {
				return obj.eJ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.n(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The action code of the original message.")]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[DefaultValue("")]
	public string OriginalActionCode {
		get {
			try {
				return obj.ll();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EH(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The name of the standard used to create the original message.")]
	[DefaultValue("")]
	public string OriginalMessageStandardName {
		get {
			try {
				return obj.lN();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EU(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The version of the standard used to create the original message.")]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[DefaultValue("")]
	public string OriginalMessageStandardVersion {
		get {
			try {
				return obj.lm();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ek(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Tracking identifier for the original message.")]
	[DefaultValue("")]
	public string OriginalMessageTrackingId {
		get {
			try {
				return obj.lT();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ei(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("Identity of the partner.")]
	[DefaultValue("")]
	public string PartnerId {
		get {
			try {
				return obj.lp();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Eq(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue(false)]
	[Category("RNIFReceiver")]
	[Description("Whether or not the partner is known.")]
	public bool PartnerKnown {
		get {
			try {
				return obj.lJ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Er(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Location of the partner.")]
	[DefaultValue("")]
	public string PartnerLocation {
		get {
			try {
				return obj.lh();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EZ(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	[Description("The partner-defined PIP payload binding ID.")]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	public string PartnerPIPBindingId {
		get {
			try {
				return obj.ld();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ef(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Description("A URL to which replies must be sent if the partner is unknown.")]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[DefaultValue("")]
	public string PartnerURL {
		get {
			try {
				return obj.lZ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.OW(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[Description("RosettaNet PIP code of this message.")]
	[DefaultValue("")]
	public string PIPCode {
		get {
			try {
				return obj.lG();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EL(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Category("RNIFReceiver")]
	[Browsable(true)]
	[Description("The Id of this PIP instance.")]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	public string PIPInstanceId {
		get {
			try {
				return obj.lr();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EA(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Browsable(true)]
	[DefaultValue("")]
	[Category("RNIFReceiver")]
	[Description("RosettaNet PIP version of this message.")]
	public string PIPVersion {
		get {
			try {
				return obj.lx();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.En(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("The complete XML data from the Preamble Header.")]
	[DefaultValue("")]
	[Category("RNIFReceiver")]
	[Browsable(true)]
	public string PreambleHeaderXML {
		get {
			try {
				return obj.eT();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.M(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(false)]
	[Category("RNIFReceiver")]
	[Description("Specifies quality of service constraints for this message.")]
	public QOSSpecificationList QOSSpecifications {
			get {
			try {
        return new QOSSpecificationList(obj.lf(),false);
      }
      catch (alviVia.Jqo e) {
        throw new IPWorksEDIRnifreceiverException(e);
      }
			}
	}

	[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Description("The encryption certificate of the recipient.")]
	[Category("RNIFReceiver")]
	public Certificate RecipientCert {
		get {
			try {
        alviVia.No retVal = this.obj.em();
				return ( retVal != null) ? new Certificate(retVal) : null;
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.S((value == null)? null: value.Unwrap());
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeRecipientCert() {
	return RecipientCert != null;
	}

	[Category("RNIFReceiver")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Description("Whether or not this message is a reply to another message.")]
	[Browsable(true)]
	[DefaultValue(false)]
	public bool ReplyMessage {
		get {
			try {
				return obj.le();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EV(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(false)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("RNIFReceiver")]
	[Description("The HTTP request to be processed.")]
	public byte[] RequestB {
		get {
			try {
				return obj.Ns();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.OE((value == null) ? null : (byte[])(((ICloneable)value).Clone()));
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[Description("The HTTP request to be processed.")]
	[Category("RNIFReceiver")]
	public string Request {
		get {
			try {
				return alviVia.Joz.Y(obj.Ns(), obj.j());
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.OE(alviVia.Joz.j(value, obj.j()));
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	public void SetRequest(byte[] value, int offset, int length) {
		try {
			obj.OE(alviVia.JqY.S(value, offset, length));
		}
		catch(alviVia.Jqo e) {
			throw new IPWorksEDIRnifreceiverException(e);
		}
	}

	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Browsable(true)]
	[Category("RNIFReceiver")]
	[Description("The HTTP headers in the RNIF request.")]
	public HeaderList RequestHeaders {
		get {
			try {
        return new HeaderList(obj.Nc(),false);
      }
      catch (alviVia.Jqo e) {
        throw new IPWorksEDIRnifreceiverException(e);
      }
		}
	}

	[Description("The HTTP headers in the RNIF request.")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[DefaultValue("")]
	[Browsable(true)]
	public string RequestHeadersString {
		get {
			try {
				return obj.Nb();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Oy(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("RNIFReceiver")]
	[Description("Requested response type. Available only in RNIF 2.0.")]
	[DefaultValue(RnifreceiverResponseTypes.rtSync)]
	public RnifreceiverResponseTypes ResponseType {
		get {
			try {
				return (RnifreceiverResponseTypes) obj.eK();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[Browsable(false)]
	[ReadOnly(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Category("RNIFReceiver")]
	[Description("The RNIF Standard Version used to generate this message.")]
	[DefaultValue(RnifreceiverRNIFVersions.v1)]
	public RnifreceiverRNIFVersions RNIFVersion {
		get {
			try {
				return (RnifreceiverRNIFVersions) obj.eI();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Indicates that security is required when forwarding this message.")]
	public bool SecureTransportRequired {
		get {
			try {
				return obj.ep();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.q(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The PIP message data.")]
	public string ServiceContent {
		get {
			try {
				return obj.eW();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.E(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The complete XML data from the Service Header.")]
	public string ServiceHeaderXML {
		get {
			try {
				return obj.eZ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EW(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The code for this signal.")]
	public string SignalCode {
		get {
			try {
				return obj.lQ();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.ED(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue(false)]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("Whether or not this message is a signal.")]
	public bool SignalMessage {
		get {
			try {
				return obj.lW();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Ec(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The version of this signal.")]
	public string SignalVersion {
		get {
			try {
				return obj.lK();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Et(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	[Browsable(false)]
	[Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Category("RNIFReceiver")]
	[Description("Your trading partner's signing certificate.")]
	public Certificate SignerCert {
		get {
			try {
        alviVia.No retVal = this.obj.ee();
				return ( retVal != null) ? new Certificate(retVal) : null;
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.D((value == null)? null: value.Unwrap());
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	private bool ShouldSerializeSignerCert() {
	return SignerCert != null;
	}

	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The name of the standard used to create this message.")]
	public string StandardName {
		get {
			try {
				return obj.eO();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.V(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The version of the standard used to create this message.")]
	public string StandardVersion {
		get {
			try {
				return obj.ev();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.H(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The role of the entity receiving this message.")]
	public string ToRole {
		get {
			try {
				return obj.lO();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.Eg(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}
	
	[DefaultValue("")]
	[Browsable(true)]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
	[Category("RNIFReceiver")]
	[Description("The service for which this message is bound.")]
	public string ToService {
		get {
			try {
				return obj.lv();
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
		set {
			try {
				obj.EB(value);
				
			}
			catch(alviVia.Jqo e) {
				throw new IPWorksEDIRnifreceiverException(e);
			}
		}
	}

public Task<string> Config(string configurationString) { 
		return Config(configurationString, CancellationToken.None); 
	}

public async Task<string> Config(string configurationString, CancellationToken cancellationToken) {
		if (configurationString == "NodeID") {
			return alviVia.wB.a();
		}
		else if (configurationString == "BuildInfo") {
      return "22.0.8797";
		}
		else if (configurationString == "MajorVersion") {
      return "22";
		}
		else if (configurationString == "LicenseInfo") {
			return alviVia.M.W(90, typeof(Rnifreceiver), rtk, "");
		}
		else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
			M.N(rtk);
		}
		RTKCheck();
		Jqo jqee = null;
	bool configAcquired = false;
	try {
		if (!disposed) { await ConfigGuard.WaitAsync(cancellationToken); configAcquired = true; }
		((JY)obj).n(cancellationToken);
      return await obj.U(configurationString);
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	((JY)obj).n(System.Threading.CancellationToken.None);
		if (!disposed && configAcquired) ConfigGuard.Release();
	}
}

public Task ParseHeaders() {
		return ParseHeaders(CancellationToken.None);
	}

public async Task ParseHeaders(CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool parseHeadersAcquired = false;
	try {
		if (!disposed) { await ParseHeadersGuard.WaitAsync(cancellationToken); parseHeadersAcquired = true; }
		obj.n(cancellationToken);
		 await obj.NA();
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && parseHeadersAcquired) ParseHeadersGuard.Release();
	}
}

public Task ParseRequest() {
		return ParseRequest(CancellationToken.None);
	}

public async Task ParseRequest(CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool parseRequestAcquired = false;
	try {
		if (!disposed) { await ParseRequestGuard.WaitAsync(cancellationToken); parseRequestAcquired = true; }
		obj.n(cancellationToken);
		 await obj.NW();
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && parseRequestAcquired) ParseRequestGuard.Release();
	}
}

public Task ReadRequest() {
		return ReadRequest(CancellationToken.None);
	}

public async Task ReadRequest(CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool readRequestAcquired = false;
	try {
		if (!disposed) { await ReadRequestGuard.WaitAsync(cancellationToken); readRequestAcquired = true; }
		obj.n(cancellationToken);
		 await obj.NQ();
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && readRequestAcquired) ReadRequestGuard.Release();
	}
}

public Task<string> RequestHeader(string header) { 
		return RequestHeader(header, CancellationToken.None); 
	}

public async Task<string> RequestHeader(string header, CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool requestHeaderAcquired = false;
	try {
		if (!disposed) { await RequestHeaderGuard.WaitAsync(cancellationToken); requestHeaderAcquired = true; }
		obj.n(cancellationToken);
      return await obj.Oc(header);
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && requestHeaderAcquired) RequestHeaderGuard.Release();
	}
}

public Task Reset() {
		return Reset(CancellationToken.None);
	}

public async Task Reset(CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool resetAcquired = false;
	try {
		if (!disposed) { await ResetGuard.WaitAsync(cancellationToken); resetAcquired = true; }
		obj.n(cancellationToken);
		 await obj.NK();
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && resetAcquired) ResetGuard.Release();
	}
}

public Task SendResponse() {
		return SendResponse(CancellationToken.None);
	}

public async Task SendResponse(CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool sendResponseAcquired = false;
	try {
		if (!disposed) { await SendResponseGuard.WaitAsync(cancellationToken); sendResponseAcquired = true; }
		obj.n(cancellationToken);
		 await obj.NI();
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && sendResponseAcquired) SendResponseGuard.Release();
	}
}

public Task SetAttachmentOutputStream(int index, System.IO.Stream stream) {
		return SetAttachmentOutputStream(index, stream, CancellationToken.None);
	}

public async Task SetAttachmentOutputStream(int index, System.IO.Stream stream, CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool setAttachmentOutputStreamAcquired = false;
	try {
		if (!disposed) { await SetAttachmentOutputStreamGuard.WaitAsync(cancellationToken); setAttachmentOutputStreamAcquired = true; }
		obj.n(cancellationToken);
		 await obj.g(index, (JaJ)stream);
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && setAttachmentOutputStreamAcquired) SetAttachmentOutputStreamGuard.Release();
	}
}

public Task SetRequestStream(System.IO.Stream inputStream) {
		return SetRequestStream(inputStream, CancellationToken.None);
	}

public async Task SetRequestStream(System.IO.Stream inputStream, CancellationToken cancellationToken) {
		RTKCheck();
		Jqo jqee = null;
	bool setRequestStreamAcquired = false;
	try {
		if (!disposed) { await SetRequestStreamGuard.WaitAsync(cancellationToken); setRequestStreamAcquired = true; }
		obj.n(cancellationToken);
		 await obj.Oj((JaJ)inputStream);
	} 
	catch (Jqo e) {
		jqee = e;
		CheckCancelException(jqee);
		throw new IPWorksEDIRnifreceiverException(jqee);
	}
	finally {
	obj.n(System.Threading.CancellationToken.None);
		if (!disposed && setRequestStreamAcquired) SetRequestStreamGuard.Release();
	}
}

    }
}
