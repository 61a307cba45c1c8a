using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.ComponentModel;

using nsoftware.IPWorksEDI;

namespace nsoftware.@async.IPWorksEDI {


  /// <summary>
  ///   The X12reader component is used to process EDI documents conforming to X12 EDI standards.
  /// </summary>
  /// <remarks>
  ///   <para>
  ///   After setting up the environment for an EDI document reader (and providing a schema file)
  ///   a user of an X12reader component can extract desired information from source EDI documents
  ///   by referring to event parameters provided by the component. Each time the component
  ///   encounters a new tag in the source EDI document, it notifies the client application by
  ///   firing corresponding events.
  ///   </para>
  /// </remarks>
  [DefaultEvent("OnWarning")]
  [LicenseProvider(typeof(X12readerExtraValues))]
  public class X12reader : System.ComponentModel.Component, alviVia.Jgr, alviVia.Jda
  {
    /// <summary>
    /// Static, so it is shared by every instance. It stays null unless assigned.
    /// </summary>
    private static object httpCtx=null;

    /// <summary>
    /// Any exception while reading the context is treated as having no context. As written,
    /// GetHttpContextBase always returns null, so the HTTP branch in the constructor is taken only
    /// when httpCtx is set.
    /// </summary>
    private static object GetHttpContext()
    {
      try
      {
        return (httpCtx==null)?GetHttpContextBase():httpCtx;
      }
      catch
      {
        return null;
      }
    }

    private static object GetHttpContextBase()
    {
      return null;
    }

    private alviVia.JwK obj;	
    private System.Object syncObj;
    private string rtk;
    private System.ComponentModel.License lob;

    /// <summary>
    /// Walks the whole InnerException chain, so a cancellation wrapped at any depth reaches the
    /// caller as TaskCanceledException instead of the library's own exception type. Any other chain
    /// returns normally and the caller wraps the exception.
    /// </summary>
    private void CheckCancelException(Exception e)
    {
      while (e != null)
      {
        if (e is System.Threading.Tasks.TaskCanceledException) 
        {
          throw (System.Threading.Tasks.TaskCanceledException)e;
        }
        e = e.InnerException;
      }
    }

    public X12reader()
      : this(null, null)
    {
    }

    public X12reader(string rtk)
      : this(null, rtk)
    {
    }

    public X12reader(System.ComponentModel.IContainer container)
      : this(container, null)
    {
    }

    private bool disposed = false;
    private bool rtk_pass = false;

    /// <summary>
    /// A single static token is shared by all instances for LockContext and UnlockContext. Both
    /// calls must use this same object.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// There is one guard per public method, with capacity 1. Concurrent calls to the same method
    /// wait in turn, while calls to different methods do not block each other.
    /// </summary>
    SemaphoreSlim CompileSchemaGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ConfigGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim DisplaySchemaInfoGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim DisplayXMLInfoGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim FlushGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim GenerateAckGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim HasXPathGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim LoadSchemaGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim LoadSchemaStreamGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ParseGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim ResetGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim SetInputStreamGuard = new SemaphoreSlim(1, 1);
    SemaphoreSlim TryXPathGuard = new SemaphoreSlim(1, 1);

    /// <summary>
    /// Initialisation happens in a fixed order: join the container, build the parser object with
    /// the shared syncObj, set its defaults, then validate the license. The defaults match the
    /// DefaultValue attributes of BuildDOM, InputData, SchemaFormat and XPath, that is 0 and "". A
    /// library exception raised during setup is swallowed, so the constructor still finishes the
    /// license step.
    /// </summary>
    public X12reader(System.ComponentModel.IContainer container, string rtk) 
    {
      
      if (container!=null) container.Add(this);
      try
      {
        // The same object is handed to the parser and locked by InvokeEvent. Both therefore
        // serialize on one monitor.
        syncObj = new System.Object();
        obj = new alviVia.JwK(this, syncObj);     
        ((alviVia.JY)obj).E("IPWorksEDI");
        obj.C("8797");
        obj.P(0);
        obj.j("");
        obj.Y(0);
        obj.S("");
      }
      catch (alviVia.Jqo e)
      {
        
      }      

      // License resolution has three paths: an already-passing global check, then an explicit
      // runtime key, then a designer-style validation. With a null key and no HTTP context,
      // LicenseManager.Validate throws if no license is found.
      if (alviVia.JY.F())
      {
        rtk_pass = true;
      }
      else if (rtk != null)
      {
        this.rtk = rtk;
        RTKCheck();
      }
      else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime)
      {
        // The context is swapped for the library's own LicenseContext under a global lock and
        // restored in finally. This keeps other threads from seeing the temporary context. Any
        // validation failure on this path is ignored.
        lock (typeof(System.ComponentModel.LicenseManager))
        {
          System.ComponentModel.LicenseContext oldContext = System.ComponentModel.LicenseManager.CurrentContext;
          try
          {
            System.ComponentModel.LicenseManager.CurrentContext = new alviVia.e();
            System.ComponentModel.LicenseManager.LockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.Validate(typeof(X12reader), this);
          }
          catch (Exception ex)
          {
          }
          finally
          {
            System.ComponentModel.LicenseManager.UnlockContext(licenseManagerLock);
            System.ComponentModel.LicenseManager.CurrentContext = oldContext;
          }
        }
      }
      else
      {
        lob = System.ComponentModel.LicenseManager.Validate(typeof(X12reader),this);
      }
      
    }
  
    #region Properties

    /// <summary>
    /// Information about the component. Click to visit the product web page.
    /// </summary>
    [Description("Information about the component. Click to visit the product web page."),DefaultValue("IPWorks EDI 2022 - www.edi-vendor.example"),ParenthesizePropertyName(true),Editor("nsoftware.async.IPWorksEDI.AboutX12readerTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public string About
    {
      // A fixed string. The setter ignores any value, so designer serialization cannot change it.
      get{ return "IPWorks EDI 2022 [Build 8797]";}
      set{}
    }

    /// <summary>
    /// Runtime license key (derived automatically from the development license).
    /// </summary>
    [Browsable(false),DefaultValue(""),Category("X12Reader"),Description("Runtime license key (derived automatically from the development license)."),DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense
    {
      // An empty key is looked up on every read until one is found. A lookup failure leaves rtk
      // unchanged, and the getter returns "" rather than null.
      get
      {
        if (rtk != null && rtk.Length > 0) return rtk;
        else
        {
          try
          {
            Int32 clen = 0;
            rtk = alviVia.M.G(60, typeof(X12reader), ref clen);
          }
          catch (Exception e) {}
        }

        return rtk ?? "";
      }
      // Null and "" are ignored, so the key cannot be cleared with them. Only "-" resets it to
      // null.
      set { if (value != null && value.Length > 0) rtk = value; if (value == "-") rtk = null; }
    }  

    /// <summary>
    /// Runs the key check only once per instance. Later calls are no-ops after rtk_pass is set, so
    /// changing RuntimeLicense afterwards is not rechecked.
    /// </summary>
    private void RTKCheck()
    {
      if (!rtk_pass)
      {
        alviVia.M.k(60, typeof(X12reader), rtk);
        rtk_pass = true;
      }
    } 

    /// <summary>
    /// Releases the license and the parser object on every Dispose call. The rest of Dispose is
    /// guarded by the disposed flag.
    /// </summary>
    void MyDispose()
    {
      if (lob!=null)
      {
        lob.Dispose();
        lob = null;
      }

      if (obj != null) obj.Dispose();
    }
    #endregion

    /// <summary>
    /// The guards are disposed only once, and base.Dispose always runs, even if releasing the
    /// parser throws.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      try
      {
         MyDispose();
        if (!disposed)
        {
          disposed = true;
          CompileSchemaGuard.Dispose();
          ConfigGuard.Dispose();
          DisplaySchemaInfoGuard.Dispose();
          DisplayXMLInfoGuard.Dispose();
          FlushGuard.Dispose();
          GenerateAckGuard.Dispose();
          HasXPathGuard.Dispose();
          LoadSchemaGuard.Dispose();
          LoadSchemaStreamGuard.Dispose();
          ParseGuard.Dispose();
          ResetGuard.Dispose();
          SetInputStreamGuard.Dispose();
          TryXPathGuard.Dispose();
        }
      } // try
      finally
      {
        base.Dispose(disposing);
      }
    }

    #region Event Declarations

    /// <summary>
    ///   Fires whenever a control segment is read that marks the end of a functional group.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event System.EventHandler<X12readerEndFunctionalGroupEventArgs> OnEndFunctionalGroup;
	
    /// <summary>
    /// Called by the parser object, and hidden from IntelliSense for that reason. It is not meant
    /// for application code.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment)
    {
      if (OnEndFunctionalGroup != null)
      {
        // Event args are created only when a handler is attached, so firing costs nothing
        // otherwise. Each args object carries the parser's current charset.
        X12readerEndFunctionalGroupEventArgs e = new X12readerEndFunctionalGroupEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try
        {
		// A handler is marshalled only when a context is set and the caller is not already on it.
		// Posting to the context the caller is already running on could leave the wait loop
		// waiting on a callback that has no chance to run.
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnEndFunctionalGroup, e);
        }
        else
        {
          OnEndFunctionalGroup(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a control segment is read that marks the end of an interchange.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of an interchange.")]
    public event System.EventHandler<X12readerEndInterchangeEventArgs> OnEndInterchange;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndInterchange(string tag, string controlNumber, string fullSegment)
    {
      if (OnEndInterchange != null)
      {
        X12readerEndInterchangeEventArgs e = new X12readerEndInterchangeEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnEndInterchange, e);
        }
        else
        {
          OnEndInterchange(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the EndInterchange event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires when the end of a loop is detected in a transaction set.
    /// </summary>
    /// <remarks>
    ///   This event is fired out when the end of a loop element is detected in a transaction set.
    /// </remarks>
    [Description("Fires when the end of a loop is detected in a transaction set.")]
    public event System.EventHandler<X12readerEndLoopEventArgs> OnEndLoop;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndLoop()
    {
      if (OnEndLoop != null)
      {
        X12readerEndLoopEventArgs e = new X12readerEndLoopEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnEndLoop, e);
        }
        else
        {
          OnEndLoop(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the EndLoop event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a control segment is read that marks the end of a transaction.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the end of a transaction.")]
    public event System.EventHandler<X12readerEndTransactionEventArgs> OnEndTransaction;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment)
    {
      if (OnEndTransaction != null)
      {
        X12readerEndTransactionEventArgs e = new X12readerEndTransactionEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Count = count;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnEndTransaction, e);
        }
        else
        {
          OnEndTransaction(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the EndTransaction event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Information about errors during data delivery.
    /// </summary>
    [Description("Information about errors during data delivery.")]
    public event System.EventHandler<X12readerErrorEventArgs> OnError;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description)
    {
      if (OnError != null)
      {
        X12readerErrorEventArgs e = new X12readerErrorEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnError, e);
        }
        else
        {
          OnError(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the Error event handler: " + exc.Message);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a new transaction set is encountered and no schema is found for it.
    /// </summary>
    /// <remarks>
    ///   This event allows users to supply the X12reader with missing schema information.
    ///   The user means to accomplish this in the event handler by using the LoadSchema
    ///   (LoadSchemaStream) method.
    /// </remarks>
    [Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
    public event System.EventHandler<X12readerResolveSchemaEventArgs> OnResolveSchema;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireResolveSchema(string transactionCode, string standardVersion)
    {
      if (OnResolveSchema != null)
      {
        X12readerResolveSchemaEventArgs e = new X12readerResolveSchemaEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._TransactionCode = transactionCode;
        e._StandardVersion = standardVersion;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnResolveSchema, e);
        }
        else
        {
          OnResolveSchema(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the ResolveSchema event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a data segment in a transaction set is read.
    /// </summary>
    /// <remarks>
    ///   Examine the Tag parameter in this event to determine what segments the there are in the transaction set
    ///   and to constantly monitor for the receiving of a segment containing relevant data.
    /// </remarks>
    [Description("Fires whenever a data segment in a transaction set is read.")]
    public event System.EventHandler<X12readerSegmentEventArgs> OnSegment;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSegment(string tag, string name, string loopName, string fullSegment)
    {
      if (OnSegment != null)
      {
        X12readerSegmentEventArgs e = new X12readerSegmentEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._Name = name;
        e._LoopName = loopName;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnSegment, e);
        }
        else
        {
          OnSegment(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the Segment event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a control segment is read that marks the start of a functional group.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of a functional group.")]
    public event System.EventHandler<X12readerStartFunctionalGroupEventArgs> OnStartFunctionalGroup;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment)
    {
      if (OnStartFunctionalGroup != null)
      {
        X12readerStartFunctionalGroupEventArgs e = new X12readerStartFunctionalGroupEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnStartFunctionalGroup, e);
        }
        else
        {
          OnStartFunctionalGroup(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a control segment is read that marks the start of an interchange.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of an interchange.")]
    public event System.EventHandler<X12readerStartInterchangeEventArgs> OnStartInterchange;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartInterchange(string tag, string controlNumber, string fullSegment)
    {
      if (OnStartInterchange != null)
      {
        X12readerStartInterchangeEventArgs e = new X12readerStartInterchangeEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnStartInterchange, e);
        }
        else
        {
          OnStartInterchange(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the StartInterchange event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires when the starting of a loop is detected in a transaction set.
    /// </summary>
    /// <remarks>
    ///   This event is fired out when the starting of a loop element is detected in a transaction set.
    ///   The name of the loop starting can be found by examining the Name parameter.
    /// </remarks>
    [Description("Fires when the starting of a loop is detected in a transaction set.")]
    public event System.EventHandler<X12readerStartLoopEventArgs> OnStartLoop;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartLoop(string name)
    {
      if (OnStartLoop != null)
      {
        X12readerStartLoopEventArgs e = new X12readerStartLoopEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Name = name;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnStartLoop, e);
        }
        else
        {
          OnStartLoop(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the StartLoop event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a control segment is read that marks the start of a transaction.
    /// </summary>
    [Description("Fires whenever a control segment is read that marks the start of a transaction.")]
    public event System.EventHandler<X12readerStartTransactionEventArgs> OnStartTransaction;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment)
    {
      if (OnStartTransaction != null)
      {
        X12readerStartTransactionEventArgs e = new X12readerStartTransactionEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Tag = tag;
        e._ControlNumber = controlNumber;
        e._Code = code;
        e._FullSegment = fullSegment;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnStartTransaction, e);
        }
        else
        {
          OnStartTransaction(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the StartTransaction event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }
      
    
    /// <summary>
    ///   Fires whenever a validation warning is encountered.
    /// </summary>
    /// <remarks>
    ///   WarnCode is the code of the warning. Message is a short description of the warning.
    ///   SegmentNumber is the number of the segment that was being processed when the warning
    ///   occurred.
    /// </remarks>
    [Description("Fires whenever a validation warning is encountered.")]
    public event System.EventHandler<X12readerWarningEventArgs> OnWarning;
	
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition)
    {
      if (OnWarning != null)
      {
        X12readerWarningEventArgs e = new X12readerWarningEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._WarnCode = warnCode;
        e._Message = message;
        e._SegmentNumber = segmentNumber;
        e._SegmentTag = segmentTag;
        e._TechnicalErrorCode = technicalErrorCode;
        e._SegmentErrorCode = segmentErrorCode;
        e._ElementErrorCode = elementErrorCode;
        e._ElementPosition = elementPosition;
        try
        {
		if (invoker != null && invoker != SynchronizationContext.Current)
        {
          InvokeEvent(OnWarning, e);
        }
        else
        {
          OnWarning(this,e);
        }
		}
		catch (Exception exc)
		{
		  alviVia.Jqo ce = new alviVia.Jqo(exc, -1, "An unhandled error occurred in the Warning event handler: " + exc.Message);
		  ReportEventError(ce);
		  obj.N(ce);	 
		}
      }
    }

    /// <summary>
    /// Raises OnError directly on the current thread, bypassing InvokeThrough. If the OnError
    /// handler throws here, that exception propagates to the Fire* catch block that called this
    /// method.
    /// </summary>
    private void ReportEventError(alviVia.Jqo ce)
    {
      if (OnError != null)
      {
        X12readerErrorEventArgs errorargs = new X12readerErrorEventArgs();
        errorargs._ErrorCode = ce.n();
        errorargs._Description = ce.S();
        OnError(this,errorargs);
      }
    }		

    /// <summary>
    ///   If set to a valid Control, all event calls are synchronized through it.
    /// </summary>
    [Browsable(true),DefaultValue(null),Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough
    {
      // Null means handlers run on the parser's own thread.
      get {
        return this.invoker;}
      set {
        this.invoker = value;}
    } 
    private System.Threading.SynchronizationContext invoker;

    /// <summary>
    /// Runs the handler on the InvokeThrough context and blocks the calling parser thread until it
    /// finishes, so event arguments stay valid and handlers run one at a time. The wait is polled
    /// every 10 units on syncObj while the lock is held, so a handler that needs this same lock
    /// from its own thread would wait until the poll releases it.
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
    {
        lock(syncObj)
        {
            bool finished = false;
            Exception handlerError = null;
 			System.Threading.SendOrPostCallback invokee = delegate(object obj) {                
                try
                { 
                    onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
                }
                catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                finally
                {                    
                    // Set in finally so the waiting loop ends even when the handler throws. The
                    // exception itself is rethrown on the waiting thread.
                    finished = true;
                }
			};
            // Post is asynchronous, so the loop below is what makes the event synchronous for the
            // parser.
            invoker.Post(invokee, null);
            while (!finished) alviVia.Jq.I(syncObj, 10);
            if (handlerError != null) throw handlerError;
        }
    } 

    #endregion
#region Public Properties

    /// <summary>
    ///   Gets or sets an object that can be used to synchronize access to this component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false), Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot
    {
      // The getter and setter go through different members of the parser object. Do not assume a
      // value that is set will come back from the getter unless that holds.
      get{return ((alviVia.JY)obj).k();}
      set{obj.T(value);}
    }

    /// <summary>
    ///   When True, an internal object model of the EDI document is created.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true),DefaultValue(X12readerBuildDOMs.bdEntireDocument),Category("X12Reader"),Description("When True, an internal object model of the EDI document is created.")]
    public X12readerBuildDOMs BuildDOM
    {
      // Every property wraps the library exception in IPWorksEDIX12readerException. Other
      // exception types pass through unchanged.
      get
      { try {return (X12readerBuildDOMs)obj.j();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
      set
      { try { obj.P((int)value); }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The version of the EDI specification.
    /// </summary>
    /// <remarks>
    ///   This property returns the EDI Version (also known as EDI Specification) of the
    ///   XML Schema used for parsing.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("The version of the EDI specification."),ReadOnly(true)]
    public string EDIStandardVersion
    {
      get
      { try {return obj.E();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   Extra data that has not been parsed by the component.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("Extra data that has not been parsed by the component."),ReadOnly(true)]
    public string ExtraData
    {
      get
      { try {return obj.g();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The data to parse.
    /// </summary>
    /// <remarks>
    ///   Set this property to a string that contains the EDI document to be parsed.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true),DefaultValue(""),Category("X12Reader"),Description("The data to parse.")]
    public string InputData
    {
      get
      { try {return obj.P();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
      set
      { try { obj.j(value); }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The file to parse.
    /// </summary>
    /// <remarks>
    ///   Set this property to the name of a file containing the EDI document to be parsed.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("The file to parse.")]
    public string InputFile
    {
      get
      { try {return obj.t();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
      set
      { try { obj.D(value); }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   Current offset of the document being parsed.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(0L),Category("X12Reader"),Description("Current offset of the document being parsed."),ReadOnly(true)]
    public long Offset
    {
      get
      { try {return obj.F();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The format of the schema file.
    /// </summary>
    /// <remarks>
    ///   This property sets or returns the format of the schema file being used to parse a
    ///   EDI document.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true),DefaultValue(X12readerSchemaFormats.schemaAutomatic),Category("X12Reader"),Description("The format of the schema file.")]
    public X12readerSchemaFormats SchemaFormat
    {
      // Read through a different interface cast than the setter uses. Keep that pairing when
      // touching this property.
      get
      { try {return (X12readerSchemaFormats)((alviVia.Jed)obj).j();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
      set
      { try { obj.Y((int)value); }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   Number of child elements of the current segment.
    /// </summary>
    /// <remarks>
    ///   When XChildren is greater than zero, you can use XChildren to get access to each child
    ///   element within the current segment.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(0),Category("X12Reader"),Description("Number of child elements of the current segment."),ReadOnly(true)]
    public int XChildren
    {
      get
      { try {return obj.BV();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   Collection of elements in the current EDI segment.
    /// </summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(false),Category("X12Reader"),Description("Collection of elements in the current EDI segment.")]
    public EDIElementList XElements
    {
      get {
        try {
          // A new list wrapper is built on every read. Cache it locally when iterating rather than
          // reading the property in a loop.
          return new EDIElementList(obj.BF(), true);
        }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); }
      }
    }

    /// <summary>
    ///   Provides a way to point to a specific segment in the document.
    /// </summary>
    /// <remarks>
    ///    If XPath is non-empty, it points to a specific segment in the document.
    ///    When an XPath is declared all api functions defined at the X12reader
    ///    level will return new values associated with the new segment pointed
    ///    at by the XPath.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible), Browsable(true),DefaultValue(""),Category("X12Reader"),Description("Provides a way to point to a specific segment in the document.")]
    public string XPath
    {
      get
      { try {return obj.BN();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
      set
      { try { obj.S(value); }
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The name of the current segment.
    /// </summary>
    /// <remarks>
    ///   For the current segment, this property describes the segment name
    ///   as is defined in the transaction standards.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("The name of the current segment."),ReadOnly(true)]
    public string XSegment
    {
      get
      { try {return obj.BB();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The number of the current segment.
    /// </summary>
    /// <remarks>
    ///   This property returns the number of the current segment, counting from the beginning of the document.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(0),Category("X12Reader"),Description("The number of the current segment."),ReadOnly(true)]
    public int XSegmentNumber
    {
      get
      { try {return obj.Bl();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   Indicates the current segment type.
    /// </summary>
    /// <remarks>
    ///   This property returns the type of the current segment.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(X12readerXSegmentTypes.stNone),Category("X12Reader"),Description("Indicates the current segment type."),ReadOnly(true)]
    public X12readerXSegmentTypes XSegmentType
    {
      get
      { try {return (X12readerXSegmentTypes)obj.Bj();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The tag of the current segment.
    /// </summary>
    /// <remarks>
    ///   This property returns the tag of the current segment.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("The tag of the current segment."),ReadOnly(true)]
    public string XTag
    {
      get
      { try {return obj.Bo();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

    /// <summary>
    ///   The transaction code of the current segment.
    /// </summary>
    /// <remarks>
    ///   This property returns a string describing the X12 transaction
    ///   code being used to define the EDI document format.
    /// </remarks>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false),DefaultValue(""),Category("X12Reader"),Description("The transaction code of the current segment."),ReadOnly(true)]
    public string XTransactionCode
    {
      get
      { try {return obj.BA();}
        catch(alviVia.Jqo _ex){ throw new IPWorksEDIX12readerException(_ex); } 
      }
    }

#endregion

#region Public Methods

    /// <summary>
    /// Overloads without a token pass CancellationToken.None. Those calls can only be cancelled at
    /// the parser's own discretion.
    /// </summary>
    public Task CompileSchema(string xsdSchema, string binSchema)
    {
      return CompileSchema(xsdSchema, binSchema, CancellationToken.None);
    }

    public async Task CompileSchema(string xsdSchema, string binSchema, CancellationToken cancellationToken)
    {
      RTKCheck();
      // After Dispose the guards are disposed, so they are neither awaited nor released. Calls
      // made at that point run unguarded against the parser object.
      if (!this.disposed)
        await this.CompileSchemaGuard.WaitAsync(cancellationToken);
      // Each public operation follows the same sequence: take its own guard, hand the token to the
      // parser object, run, then restore CancellationToken.None and release. Restoring None in
      // finally keeps an old token from cancelling a later call. Each guard covers only its own
      // method, so two different methods can still run at the same time on one instance.
      try
      {
        this.obj.n(cancellationToken);
        await this.obj.P(xsdSchema, binSchema);
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.CompileSchemaGuard.Release();
      }
    }

    public Task<string> Config(string configurationString)
    {
      return Config(configurationString, CancellationToken.None);
    }

    /// <summary>
    /// Unlike the other methods, RTKCheck runs after the local keys are handled. Those keys
    /// therefore work before any license check.
    /// </summary>
    public async Task<string> Config(string configurationString, CancellationToken cancellationToken)
    {
      // These keys are answered locally without the license check or the guard. Any other string,
      // including null, falls through to the parser object.
      switch (configurationString)
      {
        case "NodeID":
          return alviVia.wB.a();
        case "BuildInfo":
          return "22.0.8797";
        case "MajorVersion":
          return "22";
        case "LicenseInfo":
          return alviVia.M.W(60, typeof(X12reader), this.rtk, "");
      }
      // Only a "UseFIPSCompliantAPI" key that has an '=' after at least one character triggers the
      // extra call with the runtime key. The prefix match ignores case and leading whitespace.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0)
      {
        alviVia.M.N(this.rtk);
      }
      this.RTKCheck();
      if (!this.disposed)
        await this.ConfigGuard.WaitAsync(cancellationToken);
      try
      {
        ((alviVia.JY)this.obj).n(cancellationToken);
        string result = await this.obj.U(configurationString);
        return result;
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        ((alviVia.JY)this.obj).n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.ConfigGuard.Release();
      }
    }

    public Task<string> DisplaySchemaInfo()
    {
      return DisplaySchemaInfo(CancellationToken.None);
    }

    public async Task<string> DisplaySchemaInfo(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.DisplaySchemaInfoGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        return await this.obj.L();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.DisplaySchemaInfoGuard.Release();
      }
    }

    public Task<string> DisplayXMLInfo()
    {
      return DisplayXMLInfo(CancellationToken.None);
    }

    public async Task<string> DisplayXMLInfo(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.DisplayXMLInfoGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        return await this.obj.BP();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.DisplayXMLInfoGuard.Release();
      }
    }

    public Task Flush()
    {
      return Flush(CancellationToken.None);
    }

    public async Task Flush(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.FlushGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        await this.obj.Bc();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.FlushGuard.Release();
      }
    }

    public Task<string> GenerateAck()
    {
      return GenerateAck(CancellationToken.None);
    }

    public async Task<string> GenerateAck(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.GenerateAckGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        return await this.obj.BK();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.GenerateAckGuard.Release();
      }
    }

    public Task<bool> HasXPath(string XPath)
    {
      return HasXPath(XPath, CancellationToken.None);
    }

    public async Task<bool> HasXPath(string XPath, CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.HasXPathGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        // Returns the parser's answer as a bool. Exceptions other than the library type are not
        // wrapped.
        bool result = await this.obj.H(XPath);
        return result;
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.HasXPathGuard.Release();
      }
    }

    public Task LoadSchema(string fileName)
    {
      return LoadSchema(fileName, CancellationToken.None);
    }

    public async Task LoadSchema(string fileName, CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.LoadSchemaGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        await this.obj.If(fileName);
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.LoadSchemaGuard.Release();
      }
    }

    public Task LoadSchemaStream(Stream schemaStream)
    {
      return LoadSchemaStream(schemaStream, CancellationToken.None);
    }

    public async Task LoadSchemaStream(Stream schemaStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.LoadSchemaStreamGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        // The stream is cast directly to the library's stream type. A Stream that is not of that
        // type throws InvalidCastException here; that exception is not wrapped as a component
        // exception.
        await this.obj.IJ((alviVia.JaJ)schemaStream);
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.LoadSchemaStreamGuard.Release();
      }
    }

    public Task Parse()
    {
      return Parse(CancellationToken.None);
    }

    public async Task Parse(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.ParseGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        // Events fire during this await. Handlers that call another public method of this
        // component use a different guard and are not blocked by ParseGuard.
        await this.obj.Bm();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.ParseGuard.Release();
      }
    }

    public Task Reset()
    {
      return Reset(CancellationToken.None);
    }

    public async Task Reset(CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.ResetGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        await this.obj.Bd();
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.ResetGuard.Release();
      }
    }

    public Task SetInputStream(Stream inputStream)
    {
      return SetInputStream(inputStream, CancellationToken.None);
    }

    public async Task SetInputStream(Stream inputStream, CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.SetInputStreamGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        // Same direct cast as LoadSchemaStream. Only streams of the library's own stream type are
        // accepted.
        await this.obj.M((alviVia.JaJ)inputStream);
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.SetInputStreamGuard.Release();
      }
    }

    public Task<bool> TryXPath(string xpath)
    {
      return TryXPath(xpath, CancellationToken.None);
    }

    public async Task<bool> TryXPath(string xpath, CancellationToken cancellationToken)
    {
      RTKCheck();
      if (!this.disposed)
        await this.TryXPathGuard.WaitAsync(cancellationToken);
      try
      {
        this.obj.n(cancellationToken);
        return await this.obj.V(xpath);
      }
      catch (alviVia.Jqo _ex)
      {
        this.CheckCancelException(_ex);
        throw new IPWorksEDIX12readerException(_ex);
      }
      finally
      {
        this.obj.n(System.Threading.CancellationToken.None);
        if (!this.disposed) this.TryXPathGuard.Release();
      }
    }

#endregion
  }
}
