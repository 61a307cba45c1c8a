using System;
using System.IO;
using System.ComponentModel;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace nsoftware.async.IPWorksEDI{
/// <summary>Creates a valid X12 EDI file.</summary>
/// <remarks>
/// ## <a id="overview"></a>Overview
/// The X12Writer component enables you to create valid X12 data files. X12 data files follow the rules laid out by the ANSI X12 standard.
/// 
/// The content of the files is defined with schemas. A schema defines all the valid interchange headers, transaction headers, transaction bodies, and their elements. The X12Writer component can compile multiple schemas simultaneously. Once the schemas are loaded the component can be used to write EDI files. 
/// 
/// To create an EDI file, the X12writer has several methods. Each method takes advantage of the data the schema provides to write correct data to the file. No data is written to <see cref="OutputData"/> or the file specified by <see cref="OutputFile"/> until <see cref="Flush()"/> is called and no data will be validated until <see cref="EndElement()"/> or <see cref="EndSegment()"/> is called. Calling <see cref="Flush()"/> explicitly sends all data that has been validated up to that point to its destination, which is either <see cref="OutputData"/>, the file specified by <see cref="OutputFile"/>, or the stream set with <see cref="SetOutputStream(Stream)"/>. <see cref="Flush()"/> is called implicitly when the X12writer is destroyed. However, it is good practice to call <see cref="Flush()"/> after the file is completed to ensure that no data is lost.
/// </remarks>
[System.ComponentModel.DefaultEvent("OnWarning")]
[System.ComponentModel.LicenseProvider(typeof(X12writerExtraValues))]
public class X12writer :  System.ComponentModel.Component, alviVia.JtJ, alviVia.Jdz {

    private alviVia.JwC obj;
    private object syncObj;
    private string rtk;
    private System.ComponentModel.License lob;

    // Event declares
        #region Event declares

    private EventHandler<X12writerErrorEventArgs> OnErrorEvent;
    private EventHandler<X12writerOutputEventArgs> OnOutputEvent;
    private EventHandler<X12writerWarningEventArgs> OnWarningEvent;

        #endregion


    private SynchronizationContext invoker = null;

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

    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }

        e = e.InnerException;
      }
    }

    /// <summary>
    /// Creates a new instance of X12writer.
    /// </summary>
    public X12writer() : this(null, null) {
    }

    /// <summary>
    /// Creates a new instance of X12writer.
    /// </summary>
    /// <param name = "rtk">The license key.</param>
    public X12writer(string rtk) : this(null, rtk) {
    }

    /// <summary>
    /// Creates a new instance of X12writer.
    /// </summary>
    /// <param name = "container">An <see cref="IContainer"/> with which to register this X12writer.</param>
    public X12writer(IContainer container) : this(container, null) {
    }

    private bool disposed = false;
    private bool rtk_pass = false;

        #region Async

    private System.Threading.SemaphoreSlim CompileSchemaGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim CreateFunctionalGroupFooterGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim CreateInterchangeFooterGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim CreateTransactionFooterGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim DisplaySchemaInfoGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim EndElementGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim EndSegmentGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim FlushGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim LoadSchemaGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim LoadSchemaStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim RepeatElementGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SkipComponentGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SkipElementGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim StartElementGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim StartFunctionalGroupHeaderGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim StartInterchangeHeaderGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim StartSegmentGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim StartTransactionHeaderGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim WriteComponentStringGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim WriteElementStringGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim WriteTransactionGuard = new System.Threading.SemaphoreSlim(1, 1);
            #endregion

    /// <summary>
    /// Creates a new instance of X12writer.
    /// </summary>
    /// <param name = "container">An <see cref="IContainer"/> with which to register this X12writer.</param>
    /// <param name = "rtk">The license key.</param>
    public X12writer(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      try {
        syncObj = new object();
        obj = new alviVia.JwC(this, syncObj);
        obj.E("IPWorksEDI");
        obj.C("8797");
        obj.g(0);
        obj.H("");
        obj.Y(0);
      } catch (alviVia.Jqo e) {
      }

      if (alviVia.JY.F()) {
        rtk_pass = true;
        return;
      }

      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      }

      if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        lock (typeof(System.ComponentModel.LicenseManager)) {
          System.ComponentModel.LicenseContext old_context = System.ComponentModel.LicenseManager.CurrentContext;
          try {
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(X12writer), this);
          } catch (Exception e) {
          } finally {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = old_context;
          }
        }
      } else {
        lob = System.ComponentModel.LicenseManager.Validate(typeof(X12writer), this);
      }

    }

    private static readonly object licenseManagerLock = new object();
    private static object httpCtx = null;

    #region Public Properties

    /// <summary>Information about the component. Click to visit the product web page.</summary>
#if !NETCORE
    [System.ComponentModel.EditorAttribute("nsoftware.async.IPWorksEDI.AboutX12writerTypeEditor, nsoftware.IPWorksEDI.Design, " +
       "Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [System.ComponentModel.ParenthesizePropertyName(true)]
    [System.ComponentModel.Description("Information about the component. Click to visit the product web page.")]
    [System.ComponentModel.DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
#endif
    public string About {
      get {
        return "IPWorks EDI 2022 [Build 8797]";
      }
      set {
      }
    }

    /// <summary>Runtime license key (derived automatically from the development license).</summary>
#if !NETCORE
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibilityAttribute(System.ComponentModel.DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Category("X12Writer")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("Runtime license key (derived automatically from the development license).")]
#endif
    public string RuntimeLicense {
      get {
        if (rtk != null && rtk.Length > 0) return rtk;
        try {
          int ret_code = 0;
          rtk = alviVia.M.G(61, typeof(X12writer), ref ret_code);
        } catch (Exception e) { }
        return (rtk == null) ? "" : rtk;
      }
      set {
        if (value != null && value.Length > 0) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    #endregion

    void RTKCheck() {
      if (!rtk_pass) {
        alviVia.M.k(61, typeof(X12writer), rtk);
        rtk_pass = true;
      }
    }

    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null) obj.Dispose();
    }

    #region Public Methods
        #region Async
    /// <summary>
    /// Compiles the specified schema into a *.bsc file.
    /// </summary>
    /// <remarks>
    /// <para>CompileSchema compiles the schema file supplied by <i>xsdSchema</i> into the *.bsc file named <i>binSchema</i>. To reduce the startup delay for your application, you should compile your EDI schema into a *.bsc file and use LoadSchema to load the compiled schema. The schema compiler is smart enough to expand all includes and imports and produce one self contained compiled schema file. You can compile any number of schemas into a single schema bin file.  LoadSchema can be called once with the compiled schema  to have access to all the schemas contained within it. </para>
    /// <para><b>Note:</b> Once the entire schema set has been loaded, it is recommended that you call CompileSchema immediately with the desired file name to store the schemas. Future loads should be done with that file.</para>
    /// </remarks>
    public System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema) {
      return CompileSchema(xsdSchema, binSchema, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Compiles the specified schema into a *.bsc file.
    /// </summary>
    /// <remarks>
    /// <para>CompileSchema compiles the schema file supplied by <i>xsdSchema</i> into the *.bsc file named <i>binSchema</i>. To reduce the startup delay for your application, you should compile your EDI schema into a *.bsc file and use LoadSchema to load the compiled schema. The schema compiler is smart enough to expand all includes and imports and produce one self contained compiled schema file. You can compile any number of schemas into a single schema bin file.  LoadSchema can be called once with the compiled schema  to have access to all the schemas contained within it. </para>
    /// <para><b>Note:</b> Once the entire schema set has been loaded, it is recommended that you call CompileSchema immediately with the desired file name to store the schemas. Future loads should be done with that file.</para>
    /// </remarks>
    public async System.Threading.Tasks.Task CompileSchema(string xsdSchema, string binSchema, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool compileSchemaHeld = false;
      try {
        if(!this.disposed) {
          await this.CompileSchemaGuard.WaitAsync(cancellationToken);
          compileSchemaHeld = true;
        }
        obj.n(cancellationToken);
        await obj.P(xsdSchema, binSchema);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && compileSchemaHeld)
          CompileSchemaGuard.Release();
      }
    }
    /// <summary>
    /// Similar to Get; get/set type properties.
    /// </summary>
    /// <param name="configurationString">Any configuration string that is valid for the Get method.</param>
    /// <returns>
    /// The value.
    /// </returns>
    public System.Threading.Tasks.Task<string> Config(string configurationString) {
      return Config(configurationString, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Similar to Get; get/set type properties.
    /// </summary>
    /// <param name="configurationString">Any configuration string that is valid for the Get method.</param>
    /// <param name = "cancellationToken">A cancellation token to observe.</param>
    /// <returns>
    /// The value.
    /// </returns>
    public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      if (configurationString == "NodeID") {
        return alviVia.wB.a();
      }
      if (configurationString == "BuildInfo") {
        return "22.0.8797";
      }
      if (configurationString == "MajorVersion") {
        return "22";
      }
      if (configurationString == "LicenseInfo") {
        return alviVia.M.W(61, typeof(X12writer), this.rtk, "");
      }
      // pick off "UseFIPSCompliantAPI" and "UseFIPSCompliantAPI=value" here since RTKCheck() is where config was called
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        alviVia.M.N(this.rtk);
      }

      RTKCheck();
      string r;
      bool configHeld = false;
      try {
        if(!this.disposed) {
          await this.ConfigGuard.WaitAsync(cancellationToken);
          configHeld = true;
        }
        ((alviVia.JY)obj).n(cancellationToken);
        r = await obj.U(configurationString);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
        if (!this.disposed && configHeld)
          ConfigGuard.Release();
      }
      return r;
    }
    /// <summary>
    /// Writes a functional group footer.
    /// </summary>
    /// <remarks>
    /// CreateFunctionalGroupFooter closes the current functional group. Any subsequent writes, unless preceded with a call to <see cref="StartFunctionalGroupHeader()"/>, will be written directly to the interchange. Transaction sets, however, are still valid.
    /// </remarks>
    public System.Threading.Tasks.Task CreateFunctionalGroupFooter() {
      return CreateFunctionalGroupFooter(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes a functional group footer.
    /// </summary>
    /// <remarks>
    /// CreateFunctionalGroupFooter closes the current functional group. Any subsequent writes, unless preceded with a call to <see cref="StartFunctionalGroupHeader()"/>, will be written directly to the interchange. Transaction sets, however, are still valid.
    /// </remarks>
    public async System.Threading.Tasks.Task CreateFunctionalGroupFooter(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool createFunctionalGroupFooterHeld = false;
      try {
        if(!this.disposed) {
          await this.CreateFunctionalGroupFooterGuard.WaitAsync(cancellationToken);
          createFunctionalGroupFooterHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wU();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && createFunctionalGroupFooterHeld)
          CreateFunctionalGroupFooterGuard.Release();
      }
    }
    /// <summary>
    /// Writes an interchange footer.
    /// </summary>
    /// <remarks>
    /// CreateInterchangeFooter closes the current interchange, along with any open transactions or functional groups. If the header for the current interchange is not valid, the interchange header and valid contents will be written. The file will be valid and contain all the data that was validated, provided <see cref="Flush()"/> has been called as well.
    /// </remarks>
    public System.Threading.Tasks.Task CreateInterchangeFooter() {
      return CreateInterchangeFooter(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes an interchange footer.
    /// </summary>
    /// <remarks>
    /// CreateInterchangeFooter closes the current interchange, along with any open transactions or functional groups. If the header for the current interchange is not valid, the interchange header and valid contents will be written. The file will be valid and contain all the data that was validated, provided <see cref="Flush()"/> has been called as well.
    /// </remarks>
    public async System.Threading.Tasks.Task CreateInterchangeFooter(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool createInterchangeFooterHeld = false;
      try {
        if(!this.disposed) {
          await this.CreateInterchangeFooterGuard.WaitAsync(cancellationToken);
          createInterchangeFooterHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wx();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && createInterchangeFooterHeld)
          CreateInterchangeFooterGuard.Release();
      }
    }
    /// <summary>
    /// Writes a transaction footer
    /// </summary>
    /// <remarks>
    /// CreateTransactionFooter closes the current transaction set. Any subsequent writes, unless preceded with a call to <see cref="StartTransactionHeader(string)"/>, will be written directly to a functional group or interchange.
    /// </remarks>
    public System.Threading.Tasks.Task CreateTransactionFooter() {
      return CreateTransactionFooter(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes a transaction footer
    /// </summary>
    /// <remarks>
    /// CreateTransactionFooter closes the current transaction set. Any subsequent writes, unless preceded with a call to <see cref="StartTransactionHeader(string)"/>, will be written directly to a functional group or interchange.
    /// </remarks>
    public async System.Threading.Tasks.Task CreateTransactionFooter(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool createTransactionFooterHeld = false;
      try {
        if(!this.disposed) {
          await this.CreateTransactionFooterGuard.WaitAsync(cancellationToken);
          createTransactionFooterHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wj();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && createTransactionFooterHeld)
          CreateTransactionFooterGuard.Release();
      }
    }
    /// <summary>
    /// Returns schema information.
    /// </summary>
    /// <remarks>
    /// DisplaySchemaInfo returns an XML string containing the information about the loaded schemas. This function is provided to assist with tool development.
    /// </remarks>
    public System.Threading.Tasks.Task<string> DisplaySchemaInfo() {
      return DisplaySchemaInfo(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Returns schema information.
    /// </summary>
    /// <remarks>
    /// DisplaySchemaInfo returns an XML string containing the information about the loaded schemas. This function is provided to assist with tool development.
    /// </remarks>
    public async System.Threading.Tasks.Task<string> DisplaySchemaInfo(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      string r;
      bool displaySchemaInfoHeld = false;
      try {
        if(!this.disposed) {
          await this.DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
          displaySchemaInfoHeld = true;
        }
        obj.n(cancellationToken);
        r = await obj.L();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && displaySchemaInfoHeld)
          DisplaySchemaInfoGuard.Release();
      }
      return r;
    }
    /// <summary>
    /// Closes out the current element.
    /// </summary>
    /// <remarks>
    /// EndElement is valid only for a child element containing other child elements. It explicitly closes the element even if all the minimum child elements have been validated. If it contains no valid child elements and MinOccurs is zero, the EndElement has no effect. The entire element will be serialized after a successful call to EndElement on the element or EndElement or <see cref="EndSegment()"/> on one of its ancestors.
    /// </remarks>
    public System.Threading.Tasks.Task EndElement() {
      return EndElement(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Closes out the current element.
    /// </summary>
    /// <remarks>
    /// EndElement is valid only for a child element containing other child elements. It explicitly closes the element even if all the minimum child elements have been validated. If it contains no valid child elements and MinOccurs is zero, the EndElement has no effect. The entire element will be serialized after a successful call to EndElement on the element or EndElement or <see cref="EndSegment()"/> on one of its ancestors.
    /// </remarks>
    public async System.Threading.Tasks.Task EndElement(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool endElementHeld = false;
      try {
        if(!this.disposed) {
          await this.EndElementGuard.WaitAsync(cancellationToken);
          endElementHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wC();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && endElementHeld)
          EndElementGuard.Release();
      }
    }
    /// <summary>
    /// Closes out the current segment.
    /// </summary>
    /// <remarks>
    /// EndSegment explicityly closes the current segment even if all its minimum child elements have been validated. If MinOccurs is zero, no elements are present, and there are no child components, the EndSegment has no effect. The entire segment will be serialized after a successful call to EndSegment.
    /// </remarks>
    public System.Threading.Tasks.Task EndSegment() {
      return EndSegment(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Closes out the current segment.
    /// </summary>
    /// <remarks>
    /// EndSegment explicityly closes the current segment even if all its minimum child elements have been validated. If MinOccurs is zero, no elements are present, and there are no child components, the EndSegment has no effect. The entire segment will be serialized after a successful call to EndSegment.
    /// </remarks>
    public async System.Threading.Tasks.Task EndSegment(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool endSegmentHeld = false;
      try {
        if(!this.disposed) {
          await this.EndSegmentGuard.WaitAsync(cancellationToken);
          endSegmentHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wO();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && endSegmentHeld)
          EndSegmentGuard.Release();
      }
    }
    /// <summary>
    /// Causes currently validated data to output.
    /// </summary>
    /// <remarks>
    /// <para>Flush causes data that has been added through validation but which has not been output to output that data. It causes the <see cref="OnOutput"/> event to fire if an output file or stream has not been specified or the entire file specified by <see cref="OutputFile"/> or stream specified by <see cref="SetOutputStream(Stream)"/> to be written. If the output destination is the file <see cref="OutputFile"/> then all data validated was appended to the end of the file.</para>
    /// </remarks>
    public System.Threading.Tasks.Task Flush() {
      return Flush(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Causes currently validated data to output.
    /// </summary>
    /// <remarks>
    /// <para>Flush causes data that has been added through validation but which has not been output to output that data. It causes the <see cref="OnOutput"/> event to fire if an output file or stream has not been specified or the entire file specified by <see cref="OutputFile"/> or stream specified by <see cref="SetOutputStream(Stream)"/> to be written. If the output destination is the file <see cref="OutputFile"/> then all data validated was appended to the end of the file.</para>
    /// </remarks>
    public async System.Threading.Tasks.Task Flush(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool flushHeld = false;
      try {
        if(!this.disposed) {
          await this.FlushGuard.WaitAsync(cancellationToken);
          flushHeld = true;
        }
        obj.n(cancellationToken);
        await obj.ww();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && flushHeld)
          FlushGuard.Release();
      }
    }
    /// <summary>
    /// Loads the specified EDI schema file(s).
    /// </summary>
    /// <remarks>
    /// LoadSchema loads the specified schema file(s). Multiple schema files may be loaded in one call, as long as the specified schemas have no identifier conflicts, or conflicts have been resolved. It is possible to specify a whole schema set as long as it has been compiled with CompileSchema.
    /// </remarks>
    public System.Threading.Tasks.Task LoadSchema(string fileName) {
      return LoadSchema(fileName, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Loads the specified EDI schema file(s).
    /// </summary>
    /// <remarks>
    /// LoadSchema loads the specified schema file(s). Multiple schema files may be loaded in one call, as long as the specified schemas have no identifier conflicts, or conflicts have been resolved. It is possible to specify a whole schema set as long as it has been compiled with CompileSchema.
    /// </remarks>
    public async System.Threading.Tasks.Task LoadSchema(string fileName, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool loadSchemaHeld = false;
      try {
        if(!this.disposed) {
          await this.LoadSchemaGuard.WaitAsync(cancellationToken);
          loadSchemaHeld = true;
        }
        obj.n(cancellationToken);
        await obj.If(fileName);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && loadSchemaHeld)
          LoadSchemaGuard.Release();
      }
    }
    public System.Threading.Tasks.Task LoadSchemaStream(System.IO.Stream schemaStream) {
      return LoadSchemaStream(schemaStream, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task LoadSchemaStream(System.IO.Stream schemaStream, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool loadSchemaStreamHeld = false;
      try {
        if(!this.disposed) {
          await this.LoadSchemaStreamGuard.WaitAsync(cancellationToken);
          loadSchemaStreamHeld = true;
        }
        obj.n(cancellationToken);
        await obj.IJ((alviVia.JaJ)(schemaStream));
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && loadSchemaStreamHeld)
          LoadSchemaStreamGuard.Release();
      }
    }
    /// <summary>
    /// Writes a duplicate of the current element occurrence.
    /// </summary>
    /// <remarks>
    /// RepeatElement appends a duplicate element, of the name and type associated with the parent segment. MinOccurs, MaxOccurs, and "unbounded" values do not apply. If an element with the specified name does not exist associated with the parent segment, an error is returned.
    /// </remarks>
    public System.Threading.Tasks.Task RepeatElement() {
      return RepeatElement(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes a duplicate of the current element occurrence.
    /// </summary>
    /// <remarks>
    /// RepeatElement appends a duplicate element, of the name and type associated with the parent segment. MinOccurs, MaxOccurs, and "unbounded" values do not apply. If an element with the specified name does not exist associated with the parent segment, an error is returned.
    /// </remarks>
    public async System.Threading.Tasks.Task RepeatElement(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool repeatElementHeld = false;
      try {
        if(!this.disposed) {
          await this.RepeatElementGuard.WaitAsync(cancellationToken);
          repeatElementHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wy();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && repeatElementHeld)
          RepeatElementGuard.Release();
      }
    }
    /// <summary>
    /// Resets all properties to their default values.
    /// </summary>
    /// <remarks>
    /// Reset will return all the properties to their default state.
    /// </remarks>
    public System.Threading.Tasks.Task Reset() {
      return Reset(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Resets all properties to their default values.
    /// </summary>
    /// <remarks>
    /// Reset will return all the properties to their default state.
    /// </remarks>
    public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool resetHeld = false;
      try {
        if(!this.disposed) {
          await this.ResetGuard.WaitAsync(cancellationToken);
          resetHeld = true;
        }
        obj.n(cancellationToken);
        await obj.z();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && resetHeld)
          ResetGuard.Release();
      }
    }
    public System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream) {
      return SetOutputStream(outputStream, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool setOutputStreamHeld = false;
      try {
        if(!this.disposed) {
          await this.SetOutputStreamGuard.WaitAsync(cancellationToken);
          setOutputStreamHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vf((alviVia.JaJ)(outputStream));
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && setOutputStreamHeld)
          SetOutputStreamGuard.Release();
      }
    }
    /// <summary>
    /// Validates remaining child components.
    /// </summary>
    /// <remarks>
    /// SkipComponent closes the current child component against further changes, and defaults all the remaining child components if possible.
    /// </remarks>
    public System.Threading.Tasks.Task SkipComponent() {
      return SkipComponent(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Validates remaining child components.
    /// </summary>
    /// <remarks>
    /// SkipComponent closes the current child component against further changes, and defaults all the remaining child components if possible.
    /// </remarks>
    public async System.Threading.Tasks.Task SkipComponent(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool skipComponentHeld = false;
      try {
        if(!this.disposed) {
          await this.SkipComponentGuard.WaitAsync(cancellationToken);
          skipComponentHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wQ();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && skipComponentHeld)
          SkipComponentGuard.Release();
      }
    }
    /// <summary>
    /// Validates remaining child elements.
    /// </summary>
    /// <remarks>
    /// SkipElement closes the element against further changes, and defaults all the remaining child elements if possible.
    /// </remarks>
    public System.Threading.Tasks.Task SkipElement() {
      return SkipElement(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Validates remaining child elements.
    /// </summary>
    /// <remarks>
    /// SkipElement closes the element against further changes, and defaults all the remaining child elements if possible.
    /// </remarks>
    public async System.Threading.Tasks.Task SkipElement(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool skipElementHeld = false;
      try {
        if(!this.disposed) {
          await this.SkipElementGuard.WaitAsync(cancellationToken);
          skipElementHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wR();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && skipElementHeld)
          SkipElementGuard.Release();
      }
    }
    /// <summary>
    /// Creates a named element occurrence.
    /// </summary>
    /// <remarks>
    /// StartElement adds an element to the segment currently being written to. The element names supported are the ones associated with the currently open segment.
    /// </remarks>
    public System.Threading.Tasks.Task StartElement() {
      return StartElement(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Creates a named element occurrence.
    /// </summary>
    /// <remarks>
    /// StartElement adds an element to the segment currently being written to. The element names supported are the ones associated with the currently open segment.
    /// </remarks>
    public async System.Threading.Tasks.Task StartElement(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool startElementHeld = false;
      try {
        if(!this.disposed) {
          await this.StartElementGuard.WaitAsync(cancellationToken);
          startElementHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wV();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && startElementHeld)
          StartElementGuard.Release();
      }
    }
    /// <summary>
    /// Writes a functional group header.
    /// </summary>
    /// <remarks>
    /// StartFunctionalGroupHeader creates a functional group footer containing the status (accepted or not) of all the previous transactions within the current functional group. The footer is not officially written until the next call to <see cref="CreateFunctionalGroupFooter()"/>.
    /// </remarks>
    public System.Threading.Tasks.Task StartFunctionalGroupHeader() {
      return StartFunctionalGroupHeader(System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes a functional group header.
    /// </summary>
    /// <remarks>
    /// StartFunctionalGroupHeader creates a functional group footer containing the status (accepted or not) of all the previous transactions within the current functional group. The footer is not officially written until the next call to <see cref="CreateFunctionalGroupFooter()"/>.
    /// </remarks>
    public async System.Threading.Tasks.Task StartFunctionalGroupHeader(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool startFunctionalGroupHeaderHeld = false;
      try {
        if(!this.disposed) {
          await this.StartFunctionalGroupHeaderGuard.WaitAsync(cancellationToken);
          startFunctionalGroupHeaderHeld = true;
        }
        obj.n(cancellationToken);
        await obj.wg();
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && startFunctionalGroupHeaderHeld)
          StartFunctionalGroupHeaderGuard.Release();
      }
    }
    /// <summary>
    /// Creates a new Interchange header.
    /// </summary>
    /// <remarks>
    /// StartInterchange creates an interchange header of one of the specified versions. <i>Version</i> is the object string id associated with the interchange. The version string is written out as the last element of the interchange and is used to validate any incoming data on the Writer end of things. What the writer does with the element may be up to the integrator; this is defined in the specific standard.
    /// </remarks>
    public System.Threading.Tasks.Task StartInterchangeHeader(string version) {
      return StartInterchangeHeader(version, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Creates a new Interchange header.
    /// </summary>
    /// <remarks>
    /// StartInterchange creates an interchange header of one of the specified versions. <i>Version</i> is the object string id associated with the interchange. The version string is written out as the last element of the interchange and is used to validate any incoming data on the Writer end of things. What the writer does with the element may be up to the integrator; this is defined in the specific standard.
    /// </remarks>
    public async System.Threading.Tasks.Task StartInterchangeHeader(string version, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool startInterchangeHeaderHeld = false;
      try {
        if(!this.disposed) {
          await this.StartInterchangeHeaderGuard.WaitAsync(cancellationToken);
          startInterchangeHeaderHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vl(version);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && startInterchangeHeaderHeld)
          StartInterchangeHeaderGuard.Release();
      }
    }
    /// <summary>
    /// Creates a new segment object.
    /// </summary>
    /// <remarks>
    /// This method adds a new segment in the current parent with the object identifier specified by <i>SegmentType</i>.
    /// </remarks>
    public System.Threading.Tasks.Task StartSegment(string segmentType) {
      return StartSegment(segmentType, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Creates a new segment object.
    /// </summary>
    /// <remarks>
    /// This method adds a new segment in the current parent with the object identifier specified by <i>SegmentType</i>.
    /// </remarks>
    public async System.Threading.Tasks.Task StartSegment(string segmentType, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool startSegmentHeld = false;
      try {
        if(!this.disposed) {
          await this.StartSegmentGuard.WaitAsync(cancellationToken);
          startSegmentHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vn(segmentType);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && startSegmentHeld)
          StartSegmentGuard.Release();
      }
    }
    /// <summary>
    /// Writes a transaction set header.
    /// </summary>
    /// <remarks>
    /// StartTransactionHeader creates a transaction set header of one of the specified identifiers. <i>Code</i> is the object string id associated with the transaction set. This object is written out as the first element of the transaction set and the transaction set identifier is written to the functional group header, if any. Additionally, <i>Code</i> is used to validate any incoming data on the Writer end of things.
    /// </remarks>
    public System.Threading.Tasks.Task StartTransactionHeader(string code) {
      return StartTransactionHeader(code, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Writes a transaction set header.
    /// </summary>
    /// <remarks>
    /// StartTransactionHeader creates a transaction set header of one of the specified identifiers. <i>Code</i> is the object string id associated with the transaction set. This object is written out as the first element of the transaction set and the transaction set identifier is written to the functional group header, if any. Additionally, <i>Code</i> is used to validate any incoming data on the Writer end of things.
    /// </remarks>
    public async System.Threading.Tasks.Task StartTransactionHeader(string code, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool startTransactionHeaderHeld = false;
      try {
        if(!this.disposed) {
          await this.StartTransactionHeaderGuard.WaitAsync(cancellationToken);
          startTransactionHeaderHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vO(code);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && startTransactionHeaderHeld)
          StartTransactionHeaderGuard.Release();
      }
    }
    /// <summary>
    /// Outputs a component value.
    /// </summary>
    /// <remarks>
    /// WriteComponentString sets the value of the current child component to <i>Value</i>. If <i>Value</i> is the empty string and the component has a default value, the component will be set to the default value.
    /// </remarks>
    public System.Threading.Tasks.Task WriteComponentString(string value) {
      return WriteComponentString(value, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Outputs a component value.
    /// </summary>
    /// <remarks>
    /// WriteComponentString sets the value of the current child component to <i>Value</i>. If <i>Value</i> is the empty string and the component has a default value, the component will be set to the default value.
    /// </remarks>
    public async System.Threading.Tasks.Task WriteComponentString(string value, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool writeComponentStringHeld = false;
      try {
        if(!this.disposed) {
          await this.WriteComponentStringGuard.WaitAsync(cancellationToken);
          writeComponentStringHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vW(value);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && writeComponentStringHeld)
          WriteComponentStringGuard.Release();
      }
    }
    public System.Threading.Tasks.Task WriteElementString(string value) {
      return WriteElementString(value, System.Threading.CancellationToken.None);
    }

    public async System.Threading.Tasks.Task WriteElementString(string value, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool writeElementStringHeld = false;
      try {
        if(!this.disposed) {
          await this.WriteElementStringGuard.WaitAsync(cancellationToken);
          writeElementStringHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vI(value);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && writeElementStringHeld)
          WriteElementStringGuard.Release();
      }
    }
    /// <summary>
    /// Validates a whole transaction.
    /// </summary>
    /// <remarks>
    /// WriteTransaction validates the encoded string in <i>value</i>, containing a transaction set heading, a transaction body, and optionally, a transaction footer.
    /// </remarks>
    public System.Threading.Tasks.Task WriteTransaction(string value) {
      return WriteTransaction(value, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Validates a whole transaction.
    /// </summary>
    /// <remarks>
    /// WriteTransaction validates the encoded string in <i>value</i>, containing a transaction set heading, a transaction body, and optionally, a transaction footer.
    /// </remarks>
    public async System.Threading.Tasks.Task WriteTransaction(string value, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool writeTransactionHeld = false;
      try {
        if(!this.disposed) {
          await this.WriteTransactionGuard.WaitAsync(cancellationToken);
          writeTransactionHeld = true;
        }
        obj.n(cancellationToken);
        await obj.vU(value);
      } catch(alviVia.Jqo ex_jqo){
          CheckCancelException(ex_jqo);
          throw new IPWorksEDIX12writerException(ex_jqo);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed && writeTransactionHeld)
          WriteTransactionGuard.Release();
      }
    }
        #endregion
    #endregion


    /// <summary>
    /// Releases resources (including child objects) used by the component.
    /// </summary>
    /// <param name="disposing">Indicates whether to release managed resources in addition to unmanaged.</param>
#if !NETCORE
    [System.Security.Permissions.PermissionSetAttribute(System.Security.Permissions.SecurityAction.Demand, Name="FullTrust")]
#endif
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      if (!disposed){
         disposed = true;
         // Disposing Guards.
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
      } // !disposed
      } finally {
        base.Dispose(disposing);
      }
    }

        #region Event unwraps
    /// <summary>Information about errors during data delivery.</summary>
#if !NETCORE
    [Description("Information about errors during data delivery.")]
#endif
    public event EventHandler<X12writerErrorEventArgs> OnError {
      add {
        EventHandler<X12writerErrorEventArgs> prev = OnErrorEvent;
        EventHandler<X12writerErrorEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerErrorEventArgs> next = (EventHandler<X12writerErrorEventArgs>) Delegate.Combine(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerErrorEventArgs>>(
              ref OnErrorEvent, next, curr);
        } while (prev != curr);
      }
      remove { 
        EventHandler<X12writerErrorEventArgs> prev = OnErrorEvent;
        EventHandler<X12writerErrorEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerErrorEventArgs> next = (EventHandler<X12writerErrorEventArgs>) Delegate.Remove(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerErrorEventArgs>>(
              ref OnErrorEvent, next, curr);
        } while (prev != curr);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)      {
      if (OnErrorEvent != null) {
        X12writerErrorEventArgs e = new X12writerErrorEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnErrorEvent, e);
          } else {
            OnErrorEvent(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo je = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(je);
        }
      }
    }
    /// <summary>Fires whenever a segment is complete.</summary>
#if !NETCORE
    [Description("Fires whenever a segment is complete.")]
#endif
    public event EventHandler<X12writerOutputEventArgs> OnOutput {
      add {
        EventHandler<X12writerOutputEventArgs> prev = OnOutputEvent;
        EventHandler<X12writerOutputEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerOutputEventArgs> next = (EventHandler<X12writerOutputEventArgs>) Delegate.Combine(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerOutputEventArgs>>(
              ref OnOutputEvent, next, curr);
        } while (prev != curr);
      }
      remove { 
        EventHandler<X12writerOutputEventArgs> prev = OnOutputEvent;
        EventHandler<X12writerOutputEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerOutputEventArgs> next = (EventHandler<X12writerOutputEventArgs>) Delegate.Remove(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerOutputEventArgs>>(
              ref OnOutputEvent, next, curr);
        } while (prev != curr);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireOutput(byte[] outputData)      {
      if (OnOutputEvent != null) {
        X12writerOutputEventArgs e = new X12writerOutputEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._OutputDataB = outputData;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnOutputEvent, e);
          } else {
            OnOutputEvent(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo je = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Output event handler: " + ex.Message);
          ReportEventError(je);
          obj.N(je);
        }
      }
    }
    /// <summary>Fires whenever a validation warning is encountered.</summary>
#if !NETCORE
    [Description("Fires whenever a validation warning is encountered.")]
#endif
    public event EventHandler<X12writerWarningEventArgs> OnWarning {
      add {
        EventHandler<X12writerWarningEventArgs> prev = OnWarningEvent;
        EventHandler<X12writerWarningEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerWarningEventArgs> next = (EventHandler<X12writerWarningEventArgs>) Delegate.Combine(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerWarningEventArgs>>(
              ref OnWarningEvent, next, curr);
        } while (prev != curr);
      }
      remove { 
        EventHandler<X12writerWarningEventArgs> prev = OnWarningEvent;
        EventHandler<X12writerWarningEventArgs> curr;
        do {
          curr = prev;
          EventHandler<X12writerWarningEventArgs> next = (EventHandler<X12writerWarningEventArgs>) Delegate.Remove(curr, value);
          prev = System.Threading.Interlocked.CompareExchange<EventHandler<X12writerWarningEventArgs>>(
              ref OnWarningEvent, next, curr);
        } while (prev != curr);
      }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition)      {
      if (OnWarningEvent != null) {
        X12writerWarningEventArgs e = new X12writerWarningEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try {
          if (invoker != null & invoker != SynchronizationContext.Current) {
            InvokeEvent(OnWarningEvent, e);
          } else {
            OnWarningEvent(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo je = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
          ReportEventError(je);
          obj.N(je);
        }
      }
    }

        
    #endregion
    // Error event helpers
    private void ReportEventError(alviVia.Jqo ce){
      if (OnErrorEvent != null) {
        X12writerErrorEventArgs e = new X12writerErrorEventArgs();
        e._ErrorCode = ce.n();
        e._Description = ce.S();
        OnErrorEvent(this, e);
      }
    }

    // Invoke Property
    /// <summary>
    /// If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
#if !NETCORE
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
#endif
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    // helper methods
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock(syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(new SendOrPostCallback((object obj) => {
          try {
            onEventDelegate.DynamicInvoke(
              new object[] { this, onEventArgs }
            );
          }
          catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
          finally {
            finished = true;
          }
        }), null);
        while (!finished) {
          alviVia.Jq.I(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    #region Public Properties
        #region Properties (Int32)


    /// <summary>Gets or sets an object that can be used to synchronize access to this component.</summary>
#if !NETCORE
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
#endif
    public object SyncRoot {
      get {
        return ((alviVia.JY)obj).k();
      }
      set {
        obj.T(value);
      }
    }
      #endregion
      #region ControlStylejava
    /// <summary>Controls how the output file is opened.</summary>
#if !NETCORE
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Category("X12Writer")]
    [Description("Controls how the output file is opened.")]
    [DefaultValue(X12writerFileWriteModes.fwmCreate)]
#endif
    public X12writerFileWriteModes FileWriteMode {
      get {
        try {
          return (X12writerFileWriteModes) obj.P();
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
      set {
        try {
          obj.g((int) value);
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }

      #endregion
      #region ControlStyle1


    /// <summary>Contains the output data.</summary>
#if !NETCORE
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Category("X12Writer")]
    [Description("Contains the output data.")]
    [ReadOnly(true)]
#endif
    public byte[] OutputDataB {
      get {
        try {
          return obj.k();
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }

    /// <summary>Contains the output data.</summary>
#if !NETCORE
    [Browsable(true)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Category("X12Writer")]
    [Description("Contains the output data.")]
    [DefaultValue("")]
#endif
    public string OutputData {
      get {
        try {
          return alviVia.Joz.Y(obj.k(), ((alviVia.JY) obj).j());
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }
    /// <summary>Specifies the name of the EDI file to write to.</summary>
#if !NETCORE
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Category("X12Writer")]
    [Description("Specifies the name of the EDI file to write to.")]
    [DefaultValue("")]
#endif
    public string OutputFile {
      get {
        try {
          return obj.C();
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
      set {
        try {
          obj.H(value);
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }

      #endregion
      #region ControlStyle2
    /// <summary>The format of the schema file.</summary>
#if !NETCORE
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Category("X12Writer")]
    [Description("The format of the schema file.")]
    [DefaultValue(X12writerSchemaFormats.schemaAutomatic)]
#endif
    public X12writerSchemaFormats SchemaFormat {
      get {
        try {
          return (X12writerSchemaFormats) ((alviVia.Jed)obj).j();
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
      set {
        try {
          obj.Y((int) value);
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }

    /// <summary>What to append after each segment delimiter.</summary>
#if !NETCORE
    [Browsable(false)]
    [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
    [Category("X12Writer")]
    [Description("What to append after each segment delimiter.")]
    [DefaultValue(X12writerSuffixes.suffixNone)]
#endif
    public X12writerSuffixes Suffix {
      get {
        try {
          return (X12writerSuffixes) obj.a();
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
      set {
        try {
          obj.D((int) value);
        } catch(alviVia.Jqo ex_jqo){
          throw new IPWorksEDIX12writerException(ex_jqo);
        }
      }
    }

        #endregion
    #endregion
}
}
