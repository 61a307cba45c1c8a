/*
 * Wraps an internal validation engine as a component that can be placed in a designer. The
 * constructor builds the engine, sharing syncObj with it, and then checks a runtime license:
 * either a key passed in, or one found through LicenseManager, which calls the
 * CargovalidatorExtraValues provider below. Callers set InputData, InputFile or an input stream,
 * may load schemas, call Validate and read ValidationErrors; methods run RTKCheck before
 * forwarding and rethrow engine errors as IPWorksEDICargovalidatorException. The engine reports
 * back through FireError and FireResolveSchema, which run handlers directly or, when InvokeThrough
 * names another SynchronizationContext, through InvokeEvent.
 */
using System;
using System.IO;
using nsoftware.async;
using System.ComponentModel;
using System.Threading;
using nsoftware.IPWorksEDI;
using alviVia;


namespace nsoftware.IPWorksEDI {
    [DefaultEvent("OnResolveSchema")]
    [LicenseProvider(typeof(CargovalidatorExtraValues))]
    public class Cargovalidator : Component, alviVia.BLq, alviVia.BLf {
        /// <summary>
        /// Engine that every property and method forwards to; it is built with this component and
        /// syncObj, the same object InvokeEvent locks on.
        /// </summary>
        private alviVia.Bwa obj;
        private Object syncObj;
        /// <summary>
        /// Static key that LicenseManager.LockContext and UnlockContext must both receive; being
        /// static, it is shared by every instance.
        /// </summary>
        private static readonly Object licenseManagerLock = new Object();
        /// <summary>
        /// Runtime license key: null until it is passed to the constructor, assigned through
        /// RuntimeLicense, or fetched by the RuntimeLicense getter.
        /// </summary>
        private String rtk;
        /// <summary>
        /// License returned by LicenseManager.Validate; MyDispose disposes it and clears the field.
        /// </summary>
        private License lob;
        
        
        
        private static Object httpCtx = null;
        /// <summary>
        /// Returns httpCtx when it is set, otherwise GetHttpContextBase's result; the catch turns
        /// any exception into null, so choosing the license path in the constructor cannot throw
        /// here.
        /// </summary>
        private static Object GetHttpContext()
        {
            try
            {
                return httpCtx != null ? httpCtx : GetHttpContextBase();
            }
            catch
            {
                return null;
            }
        }
        
        private static Object GetHttpContextBase()
        {
            return null;
        }
        /// <summary>
        /// The shorter constructors chain to the two-argument one, passing null for the missing
        /// container or key.
        /// </summary>
        public Cargovalidator() : this(null, null) {
        }
        
        public Cargovalidator(String rtk) : this(null, rtk) {
        }
        
        public Cargovalidator(IContainer container) : this(container, null){}
        
        /// <summary>
        /// Becomes true once RTKCheck has passed rtk to the license check, so later calls skip that
        /// check.
        /// </summary>
        private bool rtk_pass = false;
        public Cargovalidator(IContainer container, String rtk)
            : base() {
            // Adding the component to the container lets the container dispose it along with the
            // container's other members.
            if (container != null)
                container.Add((System.ComponentModel.IComponent)this);
            // An ewr thrown while building or configuring the engine is swallowed, so the
            // constructor still goes on to the license check.
            try {
                syncObj = new object();
                obj = new alviVia.Bwa(this, syncObj);
                ((alviVia.ewY)obj).u("IPWorksEDI");
                obj.E("8797");
                obj.u("");
            } catch (alviVia.ewr) {
            }
            // A key passed in is stored and checked at once; otherwise the license comes from
            // LicenseManager.Validate, which stores its result in lob.
            if (rtk != null) {
                this.rtk = rtk;
                RTKCheck();
            }
            else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
                    // Locking on the LicenseManager type serializes the swap of the process-wide
                    // CurrentContext. The finally unlocks and restores the previous context even
                    // when Validate throws, and that failure is ignored.
                    lock (typeof(LicenseManager)) {
                        LicenseContext licenseContext = LicenseManager.CurrentContext;
                        try
                        {
                            LicenseManager.CurrentContext = new Jat();
                            LicenseManager.LockContext(licenseManagerLock);
                            LicenseManager.Validate(typeof(Cargovalidator), this);
                        }
                        catch(Exception ex) {
                        }
                        finally
                        {
                            LicenseManager.UnlockContext(licenseManagerLock);
                            LicenseManager.CurrentContext = licenseContext;
                        }
                    }
                }
                else
                    lob = LicenseManager.Validate(typeof(Cargovalidator), this);
        }
        
        
        
        [Description("Information about the component. Click to visit the product web page.")]
        [DefaultValue("IPWorks EDI 2022 - www.nsoftware.example")]
        [ParenthesizePropertyName(true)]
        [Editor("nsoftware.IPWorksEDI.AboutCargovalidatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", 
          "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        public String About {
            // Returns a fixed build string; the empty setter means assignments, such as a designer
            // restoring DefaultValue, have no effect.
            get {
                return "IPWorks EDI 2022 [Build 8797]";
            }
            set {}
        }
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [Description("Runtime license key (derived automatically from the development license).")]
        [DefaultValue("")]
        [Category("CargoValidator")]
        public String RuntimeLicense {
            get {
                // A non-empty stored key is returned as is. Otherwise the result of Jai.o is
                // cached in rtk, and the getter returns "" when that call throws or yields null.
                if (rtk != null && rtk.Length > 0)
                    return rtk;
                else {
                    try {
                        int checksum = 0;
                        rtk = alviVia.Jai.o(35, typeof(Cargovalidator), ref checksum);
                    }
                    catch(Exception ex) {
                    }
                    return rtk != null ? rtk : "";
                }
            }
            // Null or empty values leave rtk unchanged. "-" is first stored and then replaced by
            // null, so the next get fetches a key again.
            set {
                if (value != null && value.Length > 0)
                {
                    rtk = value;
                }
                if (value == "-") rtk = null;
            }
        }
        /// <summary>
        /// Calls Jai.u with rtk at most once per instance. rtk_pass is set only after that call
        /// returns, so if it throws, the next method call tries again.
        /// </summary>
        private void RTKCheck() {
            if (!rtk_pass) {
                alviVia.Jai.u(35, typeof(Cargovalidator), rtk);
                rtk_pass = true;
            }
        }
        
        /// <summary>
        /// Releases the license first and then the engine; lob is nulled so a second dispose skips
        /// it.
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
        /// The finally makes base.Dispose run even when releasing lob or obj throws.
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
        
        
        
        
        
        
        // This delegate type can be used to create event handlers for the Error event.
        public delegate void OnErrorHandler(Object sender, CargovalidatorErrorEventArgs e);
        
        // This event fires when information about errors during data delivery is available.
        [Description("Information about errors during data delivery.")]
        public event OnErrorHandler OnError;
        
        // Fires the OnError event explicitly.
        // This method is provided as a convenience for code that may need to fire the event.
        //
        // The OnErrorHandler delegate is invoked for each event sink that has been registered for the OnError event, according to the InvokeThrough property.
        // By default, all sinks are invoked synchronously, on this object's execution thread.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireError(int errorCode, string description)
        {
            // Event args are built only when at least one handler is attached.
            if (OnError != null)
            {
                CargovalidatorErrorEventArgs e = new CargovalidatorErrorEventArgs();
                e.Charset = obj.H();
                e._ErrorCode = errorCode;
                e._Description = description;
                try {
                    // The handler is marshalled through InvokeEvent only when InvokeThrough is set
                    // and differs from the calling thread's current context; otherwise it is
                    // invoked directly on the calling thread.
                    if (invoker != null & !(invoker == SynchronizationContext.Current))
                    {
                        InvokeEvent(OnError, e);
                    }
                    else OnError(this, e);
                }
                catch(Exception ex) {
                    // A handler's exception is wrapped with code -1 and a prefixed message and
                    // passed to obj.TT. Unlike in FireResolveSchema, it is not routed to OnError,
                    // which here is the handler that just failed.
                    alviVia.ewr iex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
                    obj.TT(iex);
                }
                
            }
        }
        
        
        
        // This delegate type can be used to create event handlers for the ResolveSchema event.
        public delegate void OnResolveSchemaHandler(Object sender, CargovalidatorResolveSchemaEventArgs e);
        
        // This event fires whenever a new Cargo-Imp message is encountered and no schema is found for it.
        [Description("Fires whenever a new Cargo-Imp message is encountered and no schema is found for it.")]
        public event OnResolveSchemaHandler OnResolveSchema;
        
        // Fires the OnResolveSchema event explicitly.
        // This method is provided as a convenience for code that may need to fire the event.
        //
        // The OnResolveSchemaHandler delegate is invoked for each event sink that has been registered for the OnResolveSchema event, according to the InvokeThrough property.
        // By default, all sinks are invoked synchronously, on this object's execution thread.
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void FireResolveSchema(string messageIdentifier, string version)
        {
            // Uses the same dispatch as FireError; the args carry the identifier and version of
            // the message for which no schema was found.
            if (OnResolveSchema != null)
            {
                CargovalidatorResolveSchemaEventArgs e = new CargovalidatorResolveSchemaEventArgs();
                e.Charset = obj.H();
                e._MessageIdentifier = messageIdentifier;
                e._Version = version;
                try {
                    if (invoker != null & !(invoker == SynchronizationContext.Current))
                    {
                        InvokeEvent(OnResolveSchema, e);
                    }
                    else OnResolveSchema(this, e);
                }
                catch(Exception ex) {
                    alviVia.ewr iex = new alviVia.ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
                    // The handler's failure is first raised as an OnError event, and only then
                    // passed to obj.TT.
                    ReportEventError(iex);
                    obj.TT(iex);
                }
                
            }
        }
        
        
        /*
         * This method uses the OnError event to report an error that occurred within an another event handler.
         * An event handler's error has been caught and stored and we need to fire the OnError so the error can be reported.
         */
        private void ReportEventError(ewr ce)
        {
            // Calls OnError directly on the current thread, bypassing InvokeThrough and outside
            // any try, so an exception from an OnError handler propagates out of
            // FireResolveSchema's catch block.
            if (OnError != null)
            {
                CargovalidatorErrorEventArgs e2 = new CargovalidatorErrorEventArgs();
                e2._ErrorCode = ce.E();
                e2._Description = ce.P();
                OnError(this, e2);
            }
        }
        #endregion Events
        
        #region Properties
        [Browsable(true)]
        [DefaultValue(null)]
        [Description("If set to a valid Control, all event calls are synchronized through it.")]
        public SynchronizationContext InvokeThrough {
            // When this is null, events fire synchronously on whichever thread raises them.
            get { return invoker; }
            set { invoker = value; }
        }

        /// <summary>
        /// Posts the handler to invoker, then holds syncObj and loops, calling ewz.F with syncObj
        /// and 10, until the posted delegate's finally sets finished. A TargetInvocationException
        /// from DynamicInvoke is unwrapped so the handler's own exception is rethrown on this
        /// thread, where the Fire method's catch wraps it. Other exception types still end the wait
        /// through the finally, but they are not rethrown.
        /// </summary>
        private void InvokeEvent(Delegate onEventDelegate, object onEventArgs)
        {
            lock (syncObj)
            {
                bool finished = false;
                Exception handlerError = null;
                invoker.Post(
                    delegate(object obj) {
                        try
                        {
                            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
                        }
                        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                        finally {
                            finished = true;
                        }
                     },
                    null);
                while (!finished)
                {
                    ewz.F(syncObj, 10);
                }
                if (handlerError != null) throw handlerError;
            }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [Browsable(false)]
        [Description("Gets or sets an object that can be used to synchronize access to this component.")]
        public Object SyncRoot {
            get {
                return obj.M();
            }
            set {
                obj.Tl(value);
            }
        }
        
        /// <summary>
        /// Backing field for InvokeThrough; every Fire method reads it, and InvokeEvent posts
        /// through it.
        /// </summary>
        private SynchronizationContext invoker;
        
        
        
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
       [DefaultValue("")]
        [Category("CargoValidator")]
        [Description("The data to validate.")]
        public string InputData {
            // Both accessors convert engine ewr exceptions into the public exception type; unlike
            // the methods, they do not call RTKCheck.
            get {
                try {
                    return obj.n();
                }                catch (alviVia.ewr ex) {
                    throw new IPWorksEDICargovalidatorException(ex);
                }
            }
            set {
                try {
                    obj.u(value);
                }
                catch(alviVia.ewr ex) {
                    throw new IPWorksEDICargovalidatorException(ex);
                }
            }
        }
        
        
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
       [DefaultValue("")]
        [Category("CargoValidator")]
        [Description("The file to validate.")]
        public string InputFile {
            // Forwards and wraps exceptions the same way as InputData, but is hidden from the
            // property grid.
            get {
                try {
                    return obj.S();
                }                catch (alviVia.ewr ex) {
                    throw new IPWorksEDICargovalidatorException(ex);
                }
            }
            set {
                try {
                    obj.Y(value);
                }
                catch(alviVia.ewr ex) {
                    throw new IPWorksEDICargovalidatorException(ex);
                }
            }
        }
        
        
        [Description("A collection of errors that occurred when parsing the Cargo-Imp messages.")]
        [Category("CargoValidator")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public CargoErrorList ValidationErrors {
            // A new CargoErrorList is built on each read, so two reads give two distinct objects.
            get {
                try {
                    return new CargoErrorList(obj.w(), true);
                }                catch (alviVia.ewr ex) {
                    throw new IPWorksEDICargovalidatorException(ex);
                }
            }
        }
        
        
        
        #endregion Properties
        #region Methods
        
        /// <summary>
        /// The keys NodeID, BuildInfo, MajorVersion and LicenseInfo are answered locally on an
        /// exact, case-sensitive match, skipping RTKCheck and the engine. Every other string goes
        /// through RTKCheck and is then forwarded to obj.TO.
        /// </summary>
        public String Config(String configurationString)
        {
            if(configurationString == "NodeID")
                    return alviVia.BhC.F();
            else if (configurationString == "BuildInfo")
                return "22.0.8797";
            else if (configurationString == "MajorVersion")
                return "22";
            else if (configurationString == "LicenseInfo")
                return alviVia.Jai.E(35, typeof(Cargovalidator), rtk, "");
            // A setting that starts with UseFIPSCompliantAPI in any case, after leading
            // whitespace, and has '=' past its first character also passes rtk to Jai.E before
            // being forwarded. For example, " usefipscompliantapi=true" matches, while
            // "UseFIPSCompliantAPI" alone does not.
            if(configurationString != null && configurationString.TrimStart(new char[] { }).StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0 )
            {
                alviVia.Jai.E(rtk);
            }
            RTKCheck();
            try {
                return obj.TO(configurationString);
            }
            catch(alviVia.ewr ex) {
                throw new IPWorksEDICargovalidatorException(ex);
            }
        }
        
        /// <summary>
        /// Like Reset, SetInputStream and Validate, this runs RTKCheck first and rethrows engine
        /// errors as IPWorksEDICargovalidatorException.
        /// </summary>
        public void LoadSchema(string fileName)
        {
            
            RTKCheck();
            try {
                obj.D(fileName);
            }
            catch(alviVia.ewr ex) {
                throw new IPWorksEDICargovalidatorException(ex);
            }
        }
        
        public void Reset()
        {
            
            RTKCheck();
            try {
                obj.fh();
            }
            catch(alviVia.ewr ex) {
                throw new IPWorksEDICargovalidatorException(ex);
            }
        }
        
        public void SetInputStream(System.IO.Stream inputStream)
        {
            
            RTKCheck();
            try {
                obj.o((alviVia.BSi)inputStream);
            }
            catch(alviVia.ewr ex) {
                throw new IPWorksEDICargovalidatorException(ex);
            }
        }
        
        public void Validate()
        {
            
            RTKCheck();
            try {
                obj.t();
            }
            catch(alviVia.ewr ex) {
                throw new IPWorksEDICargovalidatorException(ex);
            }
        }
        
        #endregion Methods
    }
    
    
    /// <summary>
    /// LicenseManager.Validate, called from the Cargovalidator constructor, reaches this provider
    /// through the LicenseProvider attribute on that class.
    /// </summary>
    internal sealed class CargovalidatorExtraValues : LicenseProvider {
        /// <summary>
        /// A null context yields null. At runtime, a saved key, if present, becomes the license and
        /// is also copied into the instance's RuntimeLicense.
        /// </summary>
        public override License GetLicense(LicenseContext context, Type type, Object instance, bool allowExceptions) {
            alviVia.JaN lic = null;
            if (context == null)
                return null;
            if (context.UsageMode == LicenseUsageMode.Runtime) {
                String key = null;
                try {
                    // A SecurityException while reading the saved key is swallowed, and the call
                    // is then treated as having no key.
                    key = context.GetSavedLicenseKey(type, null);
                }
                catch (System.Security.SecurityException secEx) {
                }
                if (key != null) {
                    // The license data is the key's bytes in the system default encoding, followed
                    // by a trailing NUL.
                    lic = new alviVia.JaN(System.Text.Encoding.Default.GetBytes(key + "\0"));
                    // The cast expects instance to be a Cargovalidator, as it is when the
                    // constructor passes this.
                    Cargovalidator c = (Cargovalidator)instance;
                    c.RuntimeLicense = key;
                }
                if (lic != null)
                    return lic;
            }
            // Reached at design time, or when no key was saved: a key from Jai.o, if any, is saved
            // into the context, and a license with null data is returned.
            if (lic == null) {
                String k2 = null;
                int checksum = 0;
                try {
                    k2 = alviVia.Jai.o(35, type, ref checksum);
                }
                catch(Exception ex) {
                }
                if (k2 != null)
                    context.SetSavedLicenseKey(type, k2);
            }
            return new alviVia.JaN(null);
        }
    }
}
