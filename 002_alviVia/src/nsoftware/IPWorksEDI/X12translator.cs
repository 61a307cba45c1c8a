/*
 * Wraps an inner engine object (MyBase) in a .NET Component. Callers configure input, output,
 * formats, schema and renaming rules through properties, then call methods such as Translate.
 * Public methods run RTKCheck and then forward to MyBase, turning the engine's ewr errors into
 * IPWorksEDIX12translatorException. The public Fire* methods build event arguments, stamp the
 * current charset and call subscribers. They call directly on the current thread or marshal
 * through InvokeThrough via InvokeEvent, and they wrap handler exceptions and pass them to
 * MyBase.TT. The constructor builds MyBase and performs licensing, and Dispose releases both the
 * license and MyBase.
 */
using System;
using System.ComponentModel;
using System.Threading;
using alviVia;
using System.IO;
namespace nsoftware.IPWorksEDI {
/// <summary>
///   The X12translator component translates X12 EDI documents to XML or JSON, and vice versa.
/// </summary>
[DefaultEvent("OnWarning")]
[LicenseProvider(typeof(X12translatorExtraValues))]
public class X12translator : System.ComponentModel.Component, BNB, BiJ {
	/// <summary>
	/// Static, so every instance shares it; it is the key passed to LicenseManager.LockContext and
	/// UnlockContext while the temporary license context is installed.
	/// </summary>
	private static readonly object licenseManagerLock = new object();
	private static object httpCtx = null;
	/// <summary>
	/// The engine every property, method and Config call forwards to; it is created in the
	/// constructor with syncObj, and its failures surface as ewr.
	/// </summary>
	private Bxf MyBase;
	/// <summary>
	/// One lock object per instance, shared between MyBase and InvokeEvent, which holds it for the
	/// whole wait on a marshalled handler.
	/// </summary>
	private object syncObj;
	/// <summary>
	/// Runtime license key: set by the constructor or the RuntimeLicense setter, filled lazily by
	/// the RuntimeLicense getter, and null when unset.
	/// </summary>
	private string rtk;
	/// <summary>
	/// Backs InvokeThrough; while it is null every event handler runs on whichever thread calls the
	/// Fire method.
	/// </summary>
	private SynchronizationContext invoker;

	/// <summary>
	/// Returns httpCtx when it is non-null, otherwise GetHttpContextBase; any exception from either
	/// is swallowed and reported as null, so the constructor's branch test never throws from here.
	/// </summary>
	private static object GetHttpContext() {
    try {
      return httpCtx ?? GetHttpContextBase();
    }
    catch {
      return null;
    }
  }

  private static object GetHttpContextBase() {
    return null;
  }

	#region Runtime License
	/// <summary>
	/// Holds the License returned by LicenseManager.Validate in the constructor's default branch;
	/// it stays null in the other two branches and is disposed in MyDispose.
	/// </summary>
	private License lob = null;

	/// <summary>
	/// The three convenience constructors all chain to the two-argument constructor, passing null
	/// for whatever they omit.
	/// </summary>
	public X12translator() : this(null, null) {}
	public X12translator(string rtk) : this(null, rtk) {}
	public X12translator(IContainer container) : this(container, null) {}

	/// <summary>
	/// Set once RTKCheck's Jai.u call has returned, so that call runs at most once per instance; if
	/// Jai.u throws, the flag stays false and the next RTKCheck tries again.
	/// </summary>
	private bool rtk_pass = false;
	/// <summary>
	/// Adds itself to the container before anything else, then builds MyBase, then licenses through
	/// exactly one of three branches: an explicit key, the runtime branch with a swapped license
	/// context, or plain LicenseManager.Validate.
	/// </summary>
	public X12translator(IContainer container, string rtk) {
		if (container != null) container.Add(this);
		// An ewr raised while building or initialising MyBase is swallowed, so construction goes
		// on to licensing even if this setup did not finish.
		try {
			syncObj = new object();
			MyBase = new Bxf(this, syncObj);
    	MyBase.u("IPWorksEDI");
    	MyBase.E("8797");
    	// The Overwrite setter uses the same call, so this starts Overwrite at false, matching its
    	// DefaultValue.
    	MyBase.fI(false);
      ((BdL)MyBase).S(0);
    	// The UseSchemaName setter uses ff too, so this starts it at false, matching its
    	// DefaultValue.
    	MyBase.ff(false);
		}
		catch (ewr) {
		}

    // With an explicit key, RTKCheck runs here in the constructor instead of waiting for the first
    // method call.
    if (rtk != null) {
      this.rtk = rtk;
      RTKCheck();
    }
		else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
      // Locks on the LicenseManager type, installs a Jat context and locks it, then validates. The
      // finally block unlocks and restores the previous context even when Validate throws, so the
      // process-wide context is left as found. Validation errors in this branch are swallowed and
      // lob stays null.
      lock (typeof(LicenseManager)) {
        LicenseContext currentContext = LicenseManager.CurrentContext;
        try {
          LicenseManager.CurrentContext = new Jat();
          LicenseManager.LockContext(licenseManagerLock);
          LicenseManager.Validate(typeof(X12translator), this);
        }
        catch (Exception) {}
        finally {
          LicenseManager.UnlockContext(licenseManagerLock);
          LicenseManager.CurrentContext = currentContext;
        }
      }
    }
		else {
	  	// Default branch: the License is kept in lob for disposal, and any validation exception
	  	// leaves the constructor uncaught.
	  	lob = LicenseManager.Validate(typeof(X12translator), this);
	  }
	}



	[Editor("nsoftware.IPWorksEDI.AboutX12translatorTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[ParenthesizePropertyName(true)]
	[DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
	[Description("Information about the component. Click to visit the product web page.")]
	public string About {
  	// Always returns the fixed text; the setter discards whatever is assigned.
  	get { return "IPWorks EDI 2022 [Build 8797]"; }
	  set { }
	}

	[Browsable(false)]
	[DefaultValue("")]
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
	[Category("X12Translator")]
	[Description("Runtime license key (derived automatically from the development license).")]
	public string RuntimeLicense {
  	// A non-empty stored key wins. Otherwise it asks Jai.o for one, caches the result in rtk and
  	// ignores any failure. It returns "" rather than null when no key was obtained.
  	get {
      if (rtk != null && rtk.Length > 0) return rtk;
    	try
      { int dummy = 0; rtk = Jai.o(62, typeof(X12translator), ref dummy); }
      catch (Exception) { }
      return rtk == null ? "" : rtk;
  	}
  	// Null or empty values are ignored. "-" is first stored, because its length is 1, and then
  	// cleared back to null, which makes the getter look the key up again.
  	set {
      if (value != null && value.Length > 0) {
    	  rtk = value; }
    	if (value == "-") rtk = null;
  	}
	}

	/// <summary>
	/// Called at the start of each public method and of Config, except the four keys Config answers
	/// itself; the property accessors do not call it.
	/// </summary>
	private void RTKCheck() {
    if (!rtk_pass) {
      Jai.u(62, typeof(X12translator), rtk);
      rtk_pass = true;
    }
	}


	/// <summary>
	/// Disposes the license and nulls it, so a second Dispose skips it. MyBase is disposed on every
	/// call because the field is never cleared.
	/// </summary>
	private void MyDispose() {
		if (lob != null) {
			lob.Dispose();
			lob = null;
		}
		if (MyBase != null) MyBase.Dispose();
	}



	/// <summary>
	/// The finally block makes base.Dispose run even when MyDispose throws, so the component still
	/// leaves its container.
	/// </summary>
	protected override void Dispose(bool disposing) {
		try {
			MyDispose();
		}
		finally {
			base.Dispose(disposing);
		}
	}

	#endregion

#region Methods

/// <summary>
/// The public methods below share one shape. RTKCheck sits outside the try, so its exceptions are
/// not wrapped. Only ewr from the engine call becomes IPWorksEDIX12translatorException, and any
/// other exception type reaches the caller unchanged.
/// </summary>
public string DisplaySchemaInfo() {
    RTKCheck();
  try {
    return MyBase.JM();
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void ExportXMLSchema(string schemaFile) {
    RTKCheck();
  try {
    MyBase.fO(schemaFile);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public string GenerateAck() {
    RTKCheck();
  try {
    return MyBase.oo();
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void LoadRenamingRules(string ruleFile) {
    RTKCheck();
  try {
    MyBase.fh(ruleFile);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void LoadSchema(string fileName) {
    RTKCheck();
  try {
    MyBase.xe(fileName);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void LoadSchemaStream(System.IO.Stream schemaStream) {
    RTKCheck();
  try {
    // The conversion to BSi happens inside the try, but only ewr is caught, so a conversion
    // failure of any other type reaches the caller unwrapped. SetInputStream and SetOutputStream
    // use the same cast.
    MyBase.xl((BSi)schemaStream);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void Reset() {
    RTKCheck();
  try {
    MyBase.JW();
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void SaveRenamingRules(string ruleFile) {
    RTKCheck();
  try {
    MyBase.fr(ruleFile);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void SetInputStream(System.IO.Stream inputStream) {
    RTKCheck();
  try {
    MyBase.fQ((BSi)inputStream);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void SetOutputStream(System.IO.Stream outputStream) {
    RTKCheck();
  try {
    MyBase.fd((BSi)outputStream);
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}

public void Translate() {
    RTKCheck();
  try {
    MyBase.oa();
  }
	catch (ewr err) {
		throw new IPWorksEDIX12translatorException(err);
	}
}


#endregion


#region Events

	/// <summary>
	/// Every Fire* method follows one pattern. It does nothing without subscribers, builds the args
	/// and sets Charset from MyBase, then dispatches. A handler exception is wrapped as ewr with
	/// code -1 and a message naming the event, sent to OnError and handed to MyBase.TT; it is not
	/// rethrown here.
	/// </summary>
	public delegate void OnEndFunctionalGroupHandler(object sender, X12translatorEndFunctionalGroupEventArgs e);
	[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
	public event OnEndFunctionalGroupHandler OnEndFunctionalGroup;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) {
		if (OnEndFunctionalGroup != null) {
			X12translatorEndFunctionalGroupEventArgs e = new X12translatorEndFunctionalGroupEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Count = count;
			e._FullSegment = fullSegment;
			try {
				// Worked cases: invoker null means the handler is called directly; invoker set and
				// equal to the current context also calls directly. Only invoker set and different
				// from the current context goes through InvokeEvent. An exception InvokeEvent
				// rethrows from the handler lands in the catch below like a direct one.
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnEndFunctionalGroup, e);
        } else OnEndFunctionalGroup(this, e);
			}
			catch (Exception ex) {
				// -1 is the error code ReportEventError passes to OnError as ErrorCode, and the
				// handler's message is appended to the fixed text.
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the EndFunctionalGroup event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnEndInterchangeHandler(object sender, X12translatorEndInterchangeEventArgs e);
	[Description("Fires whenever a control segment is read that marks the end of an interchange.")]
	public event OnEndInterchangeHandler OnEndInterchange;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndInterchange(string tag, string controlNumber, string fullSegment) {
		if (OnEndInterchange != null) {
			X12translatorEndInterchangeEventArgs e = new X12translatorEndInterchangeEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnEndInterchange, e);
        } else OnEndInterchange(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the EndInterchange event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnEndLoopHandler(object sender, X12translatorEndLoopEventArgs e);
	[Description("Fires when the end of a loop is detected in a transaction set.")]
	public event OnEndLoopHandler OnEndLoop;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndLoop() {
		if (OnEndLoop != null) {
			X12translatorEndLoopEventArgs e = new X12translatorEndLoopEventArgs();
			e.Charset = ((ewY)MyBase).H();
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnEndLoop, e);
        } else OnEndLoop(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the EndLoop event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnEndTransactionHandler(object sender, X12translatorEndTransactionEventArgs e);
	[Description("Fires whenever a control segment is read that marks the end of a transaction.")]
	public event OnEndTransactionHandler OnEndTransaction;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) {
		if (OnEndTransaction != null) {
			X12translatorEndTransactionEventArgs e = new X12translatorEndTransactionEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Count = count;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnEndTransaction, e);
        } else OnEndTransaction(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the EndTransaction event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnErrorHandler(object sender, X12translatorErrorEventArgs e);
	[Description("Information about errors during data delivery.")]
	public event OnErrorHandler OnError;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireError(int errorCode, string description) {
		if (OnError != null) {
			X12translatorErrorEventArgs e = new X12translatorErrorEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._ErrorCode = errorCode;
			e._Description = description;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnError, e);
        } else OnError(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnResolveSchemaHandler(object sender, X12translatorResolveSchemaEventArgs e);
	[Description("Fires whenever a new transaction set is encountered and no schema is found for it.")]
	public event OnResolveSchemaHandler OnResolveSchema;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireResolveSchema(string transactionCode, string standardVersion) {
		if (OnResolveSchema != null) {
			X12translatorResolveSchemaEventArgs e = new X12translatorResolveSchemaEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._TransactionCode = transactionCode;
			e._StandardVersion = standardVersion;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnResolveSchema, e);
        } else OnResolveSchema(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the ResolveSchema event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnSegmentHandler(object sender, X12translatorSegmentEventArgs e);
	[Description("Fires whenever a data segment in a transaction set is read.")]
	public event OnSegmentHandler OnSegment;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireSegment(string tag, string name, string loopName, string fullSegment) {
		if (OnSegment != null) {
			X12translatorSegmentEventArgs e = new X12translatorSegmentEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._Name = name;
			e._LoopName = loopName;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnSegment, e);
        } else OnSegment(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Segment event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnStartFunctionalGroupHandler(object sender, X12translatorStartFunctionalGroupEventArgs e);
	[Description("Fires whenever a control segment is read that marks the start of a functional group.")]
	public event OnStartFunctionalGroupHandler OnStartFunctionalGroup;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) {
		if (OnStartFunctionalGroup != null) {
			X12translatorStartFunctionalGroupEventArgs e = new X12translatorStartFunctionalGroupEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnStartFunctionalGroup, e);
        } else OnStartFunctionalGroup(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the StartFunctionalGroup event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnStartInterchangeHandler(object sender, X12translatorStartInterchangeEventArgs e);
	[Description("Fires whenever a control segment is read that marks the start of an interchange.")]
	public event OnStartInterchangeHandler OnStartInterchange;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartInterchange(string tag, string controlNumber, string fullSegment) {
		if (OnStartInterchange != null) {
			X12translatorStartInterchangeEventArgs e = new X12translatorStartInterchangeEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnStartInterchange, e);
        } else OnStartInterchange(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the StartInterchange event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnStartLoopHandler(object sender, X12translatorStartLoopEventArgs e);
	[Description("Fires when the starting of a loop is detected in a transaction set.")]
	public event OnStartLoopHandler OnStartLoop;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartLoop(string name) {
		if (OnStartLoop != null) {
			X12translatorStartLoopEventArgs e = new X12translatorStartLoopEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Name = name;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnStartLoop, e);
        } else OnStartLoop(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the StartLoop event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnStartTransactionHandler(object sender, X12translatorStartTransactionEventArgs e);
	[Description("Fires whenever a control segment is read that marks the start of a transaction.")]
	public event OnStartTransactionHandler OnStartTransaction;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) {
		if (OnStartTransaction != null) {
			X12translatorStartTransactionEventArgs e = new X12translatorStartTransactionEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._Tag = tag;
			e._ControlNumber = controlNumber;
			e._Code = code;
			e._FullSegment = fullSegment;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnStartTransaction, e);
        } else OnStartTransaction(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the StartTransaction event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	public delegate void OnWarningHandler(object sender, X12translatorWarningEventArgs e);
	[Description("Fires whenever a validation warning is encountered.")]
	public event OnWarningHandler OnWarning;
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) {
		if (OnWarning != null) {
			X12translatorWarningEventArgs e = new X12translatorWarningEventArgs();
			e.Charset = ((ewY)MyBase).H();
			e._WarnCode = warnCode;
			e._Message = message;
			e._SegmentNumber = segmentNumber;
			e._SegmentTag = segmentTag;
			e._TechnicalErrorCode = technicalErrorCode;
			e._SegmentErrorCode = segmentErrorCode;
			e._ElementErrorCode = elementErrorCode;
			e._ElementPosition = elementPosition;
			try {
				if (invoker != null && invoker != SynchronizationContext.Current) {
        	InvokeEvent(OnWarning, e);
        } else OnWarning(this, e);
			}
			catch (Exception ex) {
				ewr err = new ewr(ex, -1, "An unhandled error occurred in the Warning event handler: " + ex.Message);
				ReportEventError(err);
				MyBase.TT(err);
			}
		}
	}

	/// <summary>
	/// Raises OnError directly on the current thread, even when InvokeThrough is set, and leaves
	/// Charset unset on these args. If an OnError handler throws here, the exception leaves the
	/// calling Fire method's catch block before MyBase.TT runs.
	/// </summary>
	private void ReportEventError(ewr ce) {
		if (OnError != null) {
			X12translatorErrorEventArgs e = new X12translatorErrorEventArgs();
			e._ErrorCode = ce.E();
			e._Description = ce.P();
			OnError(this, e);
		}
	}


#endregion
  #region InvokeThrough Property and Helpers

	///<summary>Indicate that events should be delivered through a particular control.</summary>
	[DefaultValue(null), Browsable(true), Description("If set to a valid Control, all event calls are synchronized through it.")]
	public SynchronizationContext InvokeThrough { get { return invoker; } set { invoker = value; } }

	/// <summary>
	/// Posts the handler to the InvokeThrough context and blocks the calling thread until it has
	/// run, polling every 10 ms. The lock on syncObj is held for the whole wait, so only one
	/// marshalled event can be in flight per instance. finished is set in a finally block so the
	/// wait also ends when the handler throws. That exception is rethrown to this caller after
	/// the wait. Callers only come here when the current context differs from
	/// invoker, so a handler never waits on its own thread.
	/// </summary>
	private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs) {
    lock (syncObj) {
      bool finished = false;
      Exception handlerError = null;
      invoker.Post( delegate(object obj) {
        try {
          // DynamicInvoke wraps handler exceptions in TargetInvocationException, which is why the
          // catch unwraps InnerException. Exceptions of any other type are not stored, so they
          // escape inside the posted callback rather than reaching this caller, though finished is
          // still set.
          onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
        }
        catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
        finally {
          finished = true;
        }
      }, null);
      while(!finished) ewz.F(syncObj, 10);
      if (handlerError != null) throw handlerError;
    }
  }

  #endregion


  #region Config

  [Browsable(false)]
  [Description("Gets or sets an object that can be used to synchronize access to this component.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public object SyncRoot {
    // Both accessors go straight to MyBase, so the object exposed here is whatever the engine
    // holds.
    get { return ((ewY)MyBase).M(); }
    set { MyBase.Tl(value); }
  }

  /// <summary>
  /// Four keys are answered here without RTKCheck, by exact case-sensitive match: NodeID,
  /// BuildInfo, MajorVersion and LicenseInfo. The FIPS key is matched case-insensitively after
  /// trimming leading whitespace and needs an '=' after the first character. For example, "
  /// usefipscompliantapi=true" triggers Jai.E, while "UseFIPSCompliantAPI" alone does not. That key
  /// then falls through like any other string.
  /// </summary>
  public string Config(string configurationString) {
    if (configurationString == "NodeID") return BhC.F();
    else if (configurationString == "BuildInfo") return "22.0.8797";
    else if (configurationString == "MajorVersion") return "22";
    else if (configurationString == "LicenseInfo") return Jai.E(62, typeof(X12translator), rtk, "");
    else if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
      Jai.E(this.rtk);
    }

    // Every string not answered above, including null and the FIPS setting, reaches MyBase.TO
    // after RTKCheck.
    RTKCheck();
    try {
      return MyBase.TO(configurationString);
    }
    catch (ewr err) {
      throw new IPWorksEDIX12translatorException(err);
    }
  }

  #endregion

  #region Properties


  /// <summary>
  /// The property accessors below do not call RTKCheck; they only translate ewr from the engine
  /// into IPWorksEDIX12translatorException.
  /// </summary>
  [Browsable(false)]
  [Category("X12Translator")]
  [DefaultValue("")]
  [Description("The data to translate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string InputData {
	  get {
      try {
			  return MyBase.o();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.X(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
  [DefaultValue("")]
  [Description("The file to translate.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string InputFile {
	  get {
      try {
			  return MyBase.w();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.w(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
	[DefaultValue(X12translatorInputFormats.xifX12)]
	[Description("The format of the input data.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public X12translatorInputFormats InputFormat {
	  get {
      try {
			  // The engine's int is cast straight to the enum, so a value with no named member is
			  // returned as-is instead of raising an error; the setter passes the raw int the same
			  // way.
			  return (X12translatorInputFormats) MyBase.k();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.t((int) value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
  [DefaultValue("")]
  [Description("The translated data.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OutputData {
	  get {
      try {
			  return MyBase.n();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.n(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
  [DefaultValue("")]
	[Description("The file to which the translated data will be written.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string OutputFile {
	  get {
      try {
			  return MyBase.S();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.C(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
	[DefaultValue(X12translatorOutputFormats.xofXML)]
	[Description("The format of the output data.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public X12translatorOutputFormats OutputFormat {
	  get {
      try {
			  // Getter and setter both use overloads of u, told apart by their parameter lists.
			  return (X12translatorOutputFormats) MyBase.u();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.u((int) value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(true)]
  [Category("X12Translator")]
	[DefaultValue(false)]
	[Description("Whether to overwrite the file.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public bool Overwrite {
	  get {
      try {
			  return MyBase.C();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.fI(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
  [DefaultValue("")]
	[Description("The rule defining how EDI elements are renamed when translating to XML or JSON.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public string RenamingRule {
	  get {
      try {
			  return MyBase.i();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.L(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  /// <summary>
  /// Unlike the property setters, this method runs RTKCheck before passing the rule to the engine.
  /// </summary>
  public void AddRenamingRule(string rule) {
    RTKCheck();
	  try {
		  MyBase.fX(rule);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		}
	}

  [Browsable(false)]
  [Category("X12Translator")]
	[DefaultValue(0)]
	[Description("The number of renaming rules.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  [ReadOnly(true)]
  public int RenamingRuleCount {
	  // Read-only: there is no setter, and the count comes from the engine on each read.
	  get {
		  try {
			  return MyBase.E();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
		}
  }

  [Browsable(false)]
  [Category("X12Translator")]
	[DefaultValue(-1)]
	[Description("The index of the current renaming rule.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public int RenamingRuleIndex {
	  // The DefaultValue of -1 sits below the first valid position; the setter passes any int to
	  // the engine, which decides what is valid.
	  get {
      try {
			  return MyBase.L();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  MyBase.g(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(true)]
  [Category("X12Translator")]
	[DefaultValue(X12translatorSchemaFormats.schemaAutomatic)]
	[Description("The format of the schema file.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public X12translatorSchemaFormats SchemaFormat {
	  get {
      try {
			  return (X12translatorSchemaFormats) MyBase.H();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  // Goes through the BdL interface, the same call the constructor uses to start this property
	  // at 0.
	  set { try {
		  ((BdL)MyBase).S((int) value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(false)]
  [Category("X12Translator")]
	[DefaultValue(X12translatorSuffixes.suffixCRLF)]
	[Description("What to append after each segment delimiter.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
  public X12translatorSuffixes Suffix {
	  get {
      try {
			  return (X12translatorSuffixes) MyBase.j();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  // The enum is passed as its int value, and the getter casts the engine's int back the
		  // same way InputFormat does.
		  MyBase.fe((int) value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }

  [Browsable(true)]
  [Category("X12Translator")]
	[DefaultValue(false)]
	[Description("Whether the output XML uses element names based on name defined in the schema.")]
  [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
  public bool UseSchemaName {
	  get {
      try {
			  return MyBase.D();
      }
		  catch (ewr err) {
			  throw new IPWorksEDIX12translatorException(err);
		  }
    }
	  set { try {
		  // The same call the constructor makes with false, so this property starts false without
		  // this setter being used.
		  MyBase.ff(value);
    }
		catch (ewr err) {
			throw new IPWorksEDIX12translatorException(err);
		} }
  }
  #endregion

}
}
