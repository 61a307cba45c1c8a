/*
 * Wraps a single engine object in a designer-friendly component for sending AS1 messages and
 * working with the mailbox that holds their receipts. Nearly every property getter and setter
 * forwards to the engine held in obj and rethrows the engine's ewr exception as
 * IPWorksEDIAs1senderException. The constructor seeds the engine's initial settings and then runs
 * license validation by one of three paths, depending on whether a runtime key was passed. The
 * engine reports progress through the public Fire methods. Each builds event arguments and runs
 * the handler either inline or marshalled through InvokeThrough, and it routes handler failures to
 * OnError and back to the engine through TT. Every public operation calls RTKCheck before
 * delegating, so a supplied runtime key is checked before the first operation runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Threading;
using alviVia;

namespace nsoftware.IPWorksEDI {
	/// <summary>
	/// LicenseManager.Validate reads this attribute to pick the license provider,
	/// As1senderExtraValues, for this type.
	/// </summary>
	[LicenseProviderAttribute(typeof(As1senderExtraValues))]
	[DefaultEvent("OnTransfer")]
  public class As1sender : Component, alviVia.BLL, alviVia.eNw {
		/// <summary>
		/// Engine created once in the constructor. Every property and method goes through it. Some
		/// calls cast it to ewY or SyncAs2SenderEngine, and a cast can select a different member
		/// with the same name, so keep each cast where it is.
		/// </summary>
		private alviVia.SyncAs1SenderEngine obj;
    /// <summary>
    /// Lock object handed to the engine at construction and also locked by InvokeEvent while it
    /// waits for a posted handler to finish.
    /// </summary>
    private readonly object syncObj;
    /// <summary>
    /// Static key passed to LockContext and UnlockContext, so only code holding this key can
    /// release the context lock taken in the constructor.
    /// </summary>
    private static readonly object licenseManagerLock = new object();

    /// <summary>
    /// Starts null, and nothing in this class assigns it, so GetHttpContext falls through to
    /// GetHttpContextBase.
    /// </summary>
    private static object httpCtx = null;

    /// <summary>
    /// Returns httpCtx when it is set, otherwise GetHttpContextBase. Any exception yields null.
    /// While both sources return null, the constructor's middle licensing branch is never taken.
    /// </summary>
    private static object GetHttpContext() {
      try {
        return httpCtx ?? GetHttpContextBase();
      } catch {
        return null;
      }
    }

    /// <summary>
    /// Returns null unconditionally, which makes GetHttpContext null as long as httpCtx is unset.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// The parameterless form and the next two constructors all chain to the two-argument
    /// constructor, passing null for whatever they lack.
    /// </summary>
    public As1sender() : this((IContainer) null, (string) null) {}
    public As1sender(string rtk) : this((IContainer)null, rtk) { }
    public As1sender(IContainer container) : this(container, (string)null) { }

    /// <summary>
    /// Runtime license key. It is set by the constructor or the RuntimeLicense setter, or derived
    /// on demand by the RuntimeLicense getter.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Once true, RTKCheck returns immediately, so the key is validated at most once per instance.
    /// </summary>
    private Boolean rtk_pass = false;
    /// <summary>
    /// The component is added to the container before anything else, so the container tracks it
    /// even if a later step throws.
    /// </summary>
    public As1sender(IContainer container, string rtk) {
      if (container != null) container.Add(this);
      // An ewr from any seeding call ends the seeding at that point without being reported, and
      // construction still continues to licensing.
      try {
        // Must exist before the engine is built, because the engine receives it in its
        // constructor.
        syncObj = new object();
				// The engine receives this component as well, which is how its callbacks reach the
				// Fire methods.
				obj = new alviVia.SyncAs1SenderEngine(this, syncObj);
        ((alviVia.ewY)obj).u("IPWorksEDI");
        ((alviVia.ewY)obj).E("8797");
        // Each seeding call uses the same setter a property uses, so the value here is that
        // property's starting value: w sets CompressionFormat, L with a string sets
        // EncryptionAlgorithm, and OU sets From.
        obj.w(0);
        obj.L("3DES");
        obj.OU("");
        ((alviVia.SyncAs2SenderEngine)obj).j("");
        obj.j("");
        // Uw, UM, Uj, R, V, bC, nY, Of, bF and t seed, in order, MDNOptions, MDNTo,
        // OriginalContentMIC, Password, SendTo, SignatureAlgorithm, SSLProvider, SSLStartMode,
        // Subject and User.
        obj.Uw("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256");
        obj.UM("");
        obj.Uj("");
        obj.R("");
        obj.V("");
        obj.bC("sha-256");
        obj.nY(0);
        obj.Of(3);
        obj.bF("AS1 Message");
        obj.t("");
      } catch (ewr e) {
      }
      // With an explicit key, RTKCheck validates it at once and the constructor returns without
      // calling LicenseManager, so lob stays null.
      if (rtk != null) {
        this.rtk = rtk;
        RTKCheck();
        return;
      } else if (GetHttpContext() != null && LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime) {
        // The global LicenseManager context is swapped under a lock on its type, so concurrent
        // constructors cannot interleave the swap and the restore. Validation failures on this
        // path are swallowed, and the returned license is not kept.
        lock (typeof(LicenseManager)) {
          LicenseContext oldContext = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new Jat();
            // Locking the context stops other code from replacing it while Validate runs against
            // the Jat context.
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(As1sender), this);
          } catch (Exception) {
          } finally {
            // Unlocking must come first, because LicenseManager refuses to change CurrentContext
            // while the context is locked, and the restore on the next line would then throw.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = oldContext;
          }
        }
        return;
      }
      // Default path: Validate throws LicenseException when no valid license is found, which fails
      // the constructor. The license it returns is kept in lob so Dispose can release it.
      lob = LicenseManager.Validate(typeof(As1sender), this);
		}
		/// <summary>
		/// Set only by the default licensing path, and released and cleared in MyDispose.
		/// </summary>
		private License lob;
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Editor("nsoftware.IPWorksEDI.AboutAs1senderTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    [Description("Information about the component. Click to visit the product web page.")]
		public string About {
      // The getter always returns a fixed build string. The empty setter discards any value, so
      // designer serialization can round-trip the property with no effect.
      get {
        return "IPWorks EDI 2022 [Build 8797]";
      }
      set{}
		}

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("AS1Sender")]
		[Browsable(false)]
		[DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
		public string RuntimeLicense {
      // A non-empty cached key is returned as is. Otherwise Jai.o is asked for one, and the result
      // is cached in rtk. Any exception is swallowed and an empty string is returned, never null.
      // countryChecker is passed by reference and then ignored.
      get { if (rtk != null && rtk.Length > 0) return rtk; else {
        try {
          int countryChecker = 0;
          rtk = Jai.o(95, typeof(As1sender), ref countryChecker);
        } catch(Exception ex) {}

        return (rtk == null) ? "" : rtk ;
      } }
      // Null or empty values are ignored and leave the current key unchanged. Setting a key after
      // RTKCheck has passed triggers no new check, because rtk_pass stays true.
      set { if (value != null && value.Length > 0) {
        rtk = value;
      } 
      // "-" is non-empty, so it is first stored and then cleared here. The next getter call then
      // derives a key again, for example: set "-", then rtk is "-" and then null, and a later read
      // calls Jai.o.
      if (value == "-") rtk = null; 
      }
		}

    /// <summary>
    /// The first call passes rtk, possibly null, to Jai.u. If Jai.u throws, rtk_pass stays false
    /// and the exception reaches the caller unwrapped, so the next operation tries again.
    /// </summary>
    private void RTKCheck() {
      if (rtk_pass) return;

      Jai.u(95, typeof(As1sender), rtk);
      rtk_pass = true;
		}

    /// <summary>
    /// The license is released before the engine. lob is cleared so a second Dispose does not
    /// release it twice. obj is not cleared, so a repeated Dispose calls obj.Dispose again.
    /// </summary>
    private void MyDispose() {
		  if (lob != null) {
		    lob.Dispose();
		    lob = null;
		  }
      if (obj != null) obj.Dispose();
		}

    /// <summary>
    /// The finally block makes base.Dispose run even if releasing the license or the engine throws,
    /// so the component still leaves its container.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
      } finally {
        base.Dispose(disposing);
      }
		}

		[Description("This event is fired to indicate changes in the connection state.")]
		public event OnConnectionStatusHandler OnConnectionStatus;
		public delegate void OnConnectionStatusHandler(object sender, As1senderConnectionStatusEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (this.OnConnectionStatus != null) {
        As1senderConnectionStatusEventArgs e = new As1senderConnectionStatusEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
				try {
          // The two contexts are compared by reference. When InvokeThrough is the current thread's
          // context, the handler runs inline, because posting to the waiting thread would leave
          // InvokeEvent polling for a delegate that thread cannot run.
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnConnectionStatus, e);
          } else OnConnectionStatus(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Fired when the message text completes transferring.")]
		public event OnEndTransferHandler OnEndTransfer;
		public delegate void OnEndTransferHandler(object sender, As1senderEndTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer() {
			if (this.OnEndTransfer != null) {
        As1senderEndTransferEventArgs e = new As1senderEndTransferEventArgs();
        e.Charset = ((alviVia.ewY)obj).H();
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnEndTransfer, e);
          } else OnEndTransfer(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Information about errors during data delivery.")]
		public event OnErrorHandler OnError;
		public delegate void OnErrorHandler(object sender, As1senderErrorEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
			if (this.OnError != null) {
				As1senderErrorEventArgs e = new As1senderErrorEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._ErrorCode = errorCode;
				e._Description = description;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnError, e);
          } else OnError(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.TT(exc);
        }
      }
		}

		[Description("This event is fired for every message header being retrieved.")]
		public event OnHeaderHandler OnHeader;
		public delegate void OnHeaderHandler(object sender, As1senderHeaderEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
			if (this.OnHeader != null) {
				As1senderHeaderEventArgs e = new As1senderHeaderEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Field = field;
				e._Value = value;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnHeader, e);
          } else OnHeader(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Fired with log information while processing a message.")]
		public event OnLogHandler OnLog;
		public delegate void OnLogHandler(object sender, As1senderLogEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireLog(string logType, byte[] logMessage) {
			if (this.OnLog != null) {
				As1senderLogEventArgs e = new As1senderLogEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._LogType = logType;
				e._LogMessageB = logMessage;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnLog, e);
          } else OnLog(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Traces the commands sent to the mail server, and the respective replies.")]
		public event OnPITrailHandler OnPITrail;
		public delegate void OnPITrailHandler(object sender, As1senderPITrailEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
			if (this.OnPITrail != null) {
				As1senderPITrailEventArgs e = new As1senderPITrailEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Direction = direction;
				e._Message = message;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnPITrail, e);
          } else OnPITrail(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the PITrail event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Fired after the server presents its certificate to the client.")]
		public event OnSSLServerAuthenticationHandler OnSSLServerAuthentication;
		public delegate void OnSSLServerAuthenticationHandler(object sender, As1senderSSLServerAuthenticationEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (this.OnSSLServerAuthentication != null) {
				As1senderSSLServerAuthenticationEventArgs e = new As1senderSSLServerAuthenticationEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._CertEncodedB = certEncoded;
				e._CertSubject = certSubject;
				e._CertIssuer = certIssuer;
				e._Status = status;
				e._Accept = accept[0];
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLServerAuthentication, e);
          } else OnSSLServerAuthentication(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
				// Runs after the handler even when it threw, so the engine receives whatever
				// Accept value the handler left. For example, a handler that sets Accept to true
				// and then throws still accepts the certificate.
				accept[0] = e._Accept;
			}
		}

		[Description("Shows the progress of the secure connection.")]
		public event OnSSLStatusHandler OnSSLStatus;
		public delegate void OnSSLStatusHandler(object sender, As1senderSSLStatusEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
			// Same dispatch and failure path as FireConnectionStatus, carrying one status text.
			if (this.OnSSLStatus != null) {
				As1senderSSLStatusEventArgs e = new As1senderSSLStatusEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._Message = message;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnSSLStatus, e);
          } else OnSSLStatus(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Fired when the message text starts transferring (on either a send or receive).")]
		public event OnStartTransferHandler OnStartTransfer;
		public delegate void OnStartTransferHandler(object sender, As1senderStartTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer() {
			if (this.OnStartTransfer != null) {
				As1senderStartTransferEventArgs e = new As1senderStartTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnStartTransfer, e);
          } else OnStartTransfer(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

		[Description("Fired while the message text gets transferred to or from MailServer .")]
		public event OnTransferHandler OnTransfer;
		public delegate void OnTransferHandler(object sender, As1senderTransferEventArgs e);

    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(long bytesTransferred) {
			if (this.OnTransfer != null) {
				As1senderTransferEventArgs e = new As1senderTransferEventArgs();
				e.Charset = ((alviVia.ewY)obj).H();
				e._BytesTransferred = bytesTransferred;
				try {
          if (invoker != null && invoker != SynchronizationContext.Current) {
            InvokeEvent(OnTransfer, e);
          } else OnTransfer(this, e);
        } catch (Exception ex) {
          ewr exc = new ewr(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(exc);
          obj.TT(exc);
        }
      }
		}

    /// <summary>
    /// Converts an ewr into OnError arguments, with code from E and text from P. It calls OnError
    /// directly on the current thread, not through InvokeThrough, and leaves Charset unset.
    /// </summary>
    private void ReportEventError(ewr ce) {
      if (this.OnError != null) {
        As1senderErrorEventArgs e = new As1senderErrorEventArgs();
        e._ErrorCode = ce.E();
        e._Description = ce.P();
        OnError(this, e);
      }
    }

    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    private SynchronizationContext invoker;
    /// <summary>
    /// Holds syncObj while it posts the handler, then calls ewz.F(syncObj, 10) repeatedly until the
    /// posted delegate sets finished. A handler exception is unwrapped from
    /// TargetInvocationException and rethrown on the calling thread, so the Fire method's catch
    /// handles it. The target context must be free to run posted work, or the loop never ends.
    /// </summary>
    private void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post(delegate(object unused) {
          try {
            onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
          } catch (System.Reflection.TargetInvocationException ex) {
            handlerError = ex.InnerException;
          } finally {
            // Set in finally, so the wait ends even when the handler throws. An exception other
            // than TargetInvocationException leaves handlerError null and escapes on the posting
            // target instead.
            finished = true;
          }
        }, null);

        while (!finished) {
          ewz.F(syncObj, 10);
        }
        if (handlerError != null) throw handlerError;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    [Browsable(false)]
    public object SyncRoot {
      // Both directions go to the engine: reads through ewY.M and writes through Tl.
      get { return ((alviVia.ewY)obj).M(); }

      set { obj.Tl(value); }
    }

    [Browsable(false)]
		[Category("AS1Sender")]
		[Description("Collection of files attached to the current message.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public EDIAttachmentList Attachments {
      // Each read wraps the engine's list in a new EDIAttachmentList, so two reads compare unequal
      // by reference while sharing the same engine list.
      get {
        try {
          return new EDIAttachmentList(obj.ay(), false);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The compression format (if any) to use.")]
		[Browsable(true)]
		[Category("AS1Sender")]
		[DefaultValue(As1senderCompressionFormats.cfNone)]
		public As1senderCompressionFormats CompressionFormat {
      // The enum is cast to and from int with no range check here; the engine's w decides what is
      // accepted.
      get {
        try {
          return (As1senderCompressionFormats) obj.k();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.w((int) value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue(false)]
		[Browsable(false)]
		[Description("This shows whether the component is connected.")]
		[Category("AS1Sender")]
		public Boolean Connected {
      // Its setter uses the bool overload of L, while EncryptionAlgorithm uses the string overload
      // of the same name.
      get {
        try {
          return obj.vP();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.L(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[Description("The EDI or other data to be sent.")]
		[Category("AS1Sender")]
		public EDIData EDIData {
      // Null passes through in both directions. A non-null engine value is wrapped in a new
      // EDIData on each read, and the setter hands the engine the object that Unwrap returns.
      get {
        try {
          alviVia.BdK ret = obj.g();
          return ret == null ? null : new EDIData(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.M(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeEDIData() {
      return EDIData != null;
    }

    [DefaultValue("3DES")]
		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Description("The algorithm used to encrypt the EDI data.")]
		[Category("AS1Sender")]
		public string EncryptionAlgorithm {
      get {
        try {
          // The getter needs the SyncAs2SenderEngine cast. The uncast q is the method Send calls,
          // so dropping the cast would change what runs.
          return ((alviVia.SyncAs2SenderEngine)obj).q();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.L(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS1Sender")]
		[Description("A set of properties related to firewall access.")]
		public Firewall Firewall {
      // Same null-passing wrap and unwrap pattern as EDIData, over the engine's etK.
      get {
        try {
          alviVia.etK ret = obj.lq();
          return ret == null ? null : new Firewall(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.k(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeFirewall() {
      return Firewall != null;
    }

    [DefaultValue("")]
		[Description("The sender of the original message.")]
		[Category("AS1Sender")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		public string From {
      // Forwards to vh and OU, and starts empty from the constructor's seed.
      get {
        try {
          return obj.vh();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.OU(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[DefaultValue("")]
		[Browsable(true)]
		[Category("AS1Sender")]
		[Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
		public string LocalHost {
      // Hidden from designer serialization even though it is browsable, so a value set at design
      // time is not written into generated code.
      get {
        try {
          return obj.UI();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.Oh(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The path to a directory for logging.")]
    [DefaultValue("")]
    public string LogDirectory {
      // Reads through the uncast B but writes through the cast j. The uncast j is MailServer's
      // setter, so both casts must stay as they are.
      get {
        try {
          return obj.B();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          ((alviVia.SyncAs2SenderEngine)obj).j(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The log file written.")]
    [DefaultValue("")]
    public string LogFile {
      // Read-only through the cast E. The uncast E() is SendTo's getter, and E with a certificate
      // is SSLAcceptServerCert's setter.
      get {
        try {
          return ((alviVia.SyncAs2SenderEngine)obj).E();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }

    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The value of the Cc header of the mail message.")]
    [DefaultValue("")]
    public string MailMessageCc {
      // This and the following MailMessage getters are read-only forwards to the engine, with no
      // caching here.
      get {
        try {
          return obj.X();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The number of messages waiting in the mailbox.")]
    [DefaultValue(0)]
    public int MailMessageCount {
      get {
        try {
          return obj.t();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The message date for the currently selected message.")]
    [DefaultValue("")]
    public string MailMessageDate {
      get {
        try {
          // This H is the engine's own member. The Fire methods read Charset through ewY.H
          // instead, so the two must not be swapped.
          return obj.H();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The sender of the mail message.")]
    [DefaultValue("")]
    public string MailMessageFrom {
      get {
        try {
          return obj.D();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The message headers for the currently selected message.")]
    [DefaultValue("")]
    public string MailMessageHeaders {
      get {
        try {
          return obj.M();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("AS1Sender")]
    [Description("The message number on the incoming mail server.")]
    [DefaultValue(0)]
    public int MailMessageNumber {
      // Read-write with no range check here. SelectMailMessage and DeleteMessage take no argument
      // of their own.
      get {
        try {
          return obj.z();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.F(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The value of the ReplyTo header of the mail message.")]
    [DefaultValue("")]
    public string MailMessageReplyTo {
      get {
        try {
          return obj.vn();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The size of the mail message.")]
    [DefaultValue(0)]
    public int MailMessageSize {
      get {
        try {
          return obj.vS();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The subject of the mail message.")]
    [DefaultValue("")]
    public string MailMessageSubject {
      get {
        try {
          return obj.vq();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The text of the mail message.")]
    [DefaultValue("")]
    public string MailMessageText {
      get {
        try {
          return obj.va();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The recipient of the mail message.")]
    [DefaultValue("")]
    public string MailMessageTo {
      get {
        try {
          return obj.vE();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [ReadOnly(true)]
    [Category("AS1Sender")]
    [Description("The unique id of the mail message.")]
    [DefaultValue("")]
    public string MailMessageUID {
      get {
        try {
          return obj.vX();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The address of your mail server.")]
    [DefaultValue("")]
    public string MailServer {
      get {
        try {
          return obj.ln();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.j(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("Used to indicate the options requested for the MDN receipt.")]
    [DefaultValue("signed-receipt-protocol=optional, pkcs7-signature; signed-receipt-micalg=optional, sha-256")]
    public string MDNOptions {
      // Its default attribute string matches the value the constructor seeds through Uw.
      get {
        try {
          return obj.aW();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.Uw(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

		[Browsable(true)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Category("AS1Sender")]
		[Description("The MDN receipt returned from the server.")]
		public MDNReceipt MDNReceipt {
      // The setter accepts null, which is passed to the engine's bS as null.
      get {
        try {
          alviVia.Bgo ret = obj.ap();
          return ret == null ? null : new MDNReceipt(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.bS(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}

    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeMDNReceipt() {
      return MDNReceipt != null;
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The system to which an MDN should be directed.")]
    [DefaultValue("")]
    public string MDNTo {
      get {
        try {
          return obj.aT();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.UM(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("AS1Sender")]
    [Description("The Id of the message.")]
    [DefaultValue("")]
    public string MessageId {
      // Not seeded by the constructor, so its first value is whatever the engine's fr returns.
      get {
        try {
          return obj.fr();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.UL(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The Message Integrity Check(s) (one-way hash) of the outgoing message.")]
    [DefaultValue("")]
    public string OriginalContentMIC {
      // Forwards to ax and Uj, seeded empty in the constructor.
      get {
        try {
          return obj.ax();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.Uj(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The password for your incoming mail server.")]
    [DefaultValue("")]
    public string Password {
      // Forwards to vD and R, seeded empty in the constructor.
      get {
        try {
          return obj.vD();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.R(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("AS1Sender")]
    [Description("The public key certificate for the MDN receipt signature.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate ReceiptSignerCert {
      // A new Certificate wraps the engine's etP on each read, and null passes through as null.
      get {
        try {
          alviVia.etP ret = obj.aS();
          return ret == null ? null : new Certificate(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.UF(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeReceiptSignerCert() {
      return ReceiptSignerCert != null;
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("AS1Sender")]
    [Description("The public key certificates of the recipients for this message.")]
    public CertificateList RecipientCerts {
      // No setter exists. Changes go through the returned list, which wraps the engine's
      // collection anew on each read.
      get {
        try {
          return new CertificateList(obj.ak(), false);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("The recipient of the message.")]
    [DefaultValue("")]
    public string SendTo {
      // Reads through the uncast E, the same name the cast call in LogFile uses for a different
      // value.
      get {
        try {
          return obj.E();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.V(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Description("Signature algorithm to be used in outgoing messages.")]
    [DefaultValue("sha-256")]
    public string SignatureAlgorithm {
      // Forwards to ar and bC, seeded "sha-256" in the constructor to match its default attribute.
      get {
        try {
          return obj.ar();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.bC(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [Browsable(true)]
    [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("AS1Sender")]
    [Description("Contains the certificate to use when signing messages.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate SigningCert {
      // Same wrap and unwrap pattern as ReceiptSignerCert, through aJ and bY.
      get {
        try {
          alviVia.etP ret = obj.aJ();
          return ret == null ? null : new Certificate(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.bY(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeSigningCert() {
      return SigningCert != null;
    }

    [Category("AS1Sender")]
    [Browsable(true)]
    [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate SSLAcceptServerCert {
      // Its setter is the overload of E that takes a certificate; other overloads of E serve other
      // properties.
      get {
        try {
          alviVia.etP ret = obj.la();
          return ret == null ? null : new Certificate(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.E(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeSSLAcceptServerCert() {
      return SSLAcceptServerCert != null;
    }

    [Browsable(true)]
    [Editor("nsoftware.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Category("AS1Sender")]
    [Description("The certificate to be used during SSL negotiation.")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public Certificate SSLCert {
      // Same pattern, through UQ and Op.
      get {
        try {
          alviVia.etP ret = obj.UQ();
          return ret == null ? null : new Certificate(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
			set {
        try {
				  obj.Op(value == null ? null : value.Unwrap());
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
			}
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeSSLCert() {
      return SSLCert != null;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Browsable(true)]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [DefaultValue(As1senderSSLProviders.sslpAutomatic)]
    public As1senderSSLProviders SSLProvider {
      // The enum is cast to and from int, and the constructor seeds 0 through nY.
      get {
        try {
          return (As1senderSSLProviders) obj.Er();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.nY((int) value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[Browsable(true)]
		[Category("AS1Sender")]
		[Description("The server certificate for the last established connection.")]
		[ReadOnly(true)]
    public Certificate SSLServerCert {
      // Read-only wrap of the engine's UK value, and null passes through as null.
      get {
        try {
          alviVia.etP ret = obj.UK();
          return  ret == null ? null : new Certificate(ret);
        } catch(ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private Boolean ShouldSerializeSSLServerCert() {
      return false;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("AS1Sender")]
    [Browsable(true)]
    [Description("Determines how the component starts the SSL negotiation. By default, SSL will not be used.")]
    [DefaultValue(As1senderSSLStartModes.sslNone)]
    public As1senderSSLStartModes SSLStartMode {
      // The enum is cast to and from int with no range check here, and the constructor seeds it
      // through Of.
      get {
        try {
          return (As1senderSSLStartModes) obj.UA();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.Of((int) value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [DefaultValue("AS1 Message")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("AS1Sender")]
		[Description("The subject of the message.")]
		public string Subject {
      // Forwards to af and bF, seeded "AS1 Message" in the constructor to match its default
      // attribute.
      get {
        try {
          return obj.af();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.bF(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[Browsable(true)]
		[Category("AS1Sender")]
		[Description("The username for your incoming mail server.")]
		public string User {
      // Forwards to vH and t, seeded empty in the constructor.
      get {
        try {
          return obj.vH();
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
      set {
        try {
          obj.t(value);
        } catch (ewr e) {
          throw new IPWorksEDIAs1senderException(e);
        }
      }
    }

    /// <summary>
    /// Four exact, case-sensitive keys are answered here without RTKCheck and without reaching the
    /// engine. Everything else, null included, goes through RTKCheck to the engine's TO.
    /// </summary>
    public string Config(string configurationString) {
      if (configurationString != null && configurationString == "NodeID") return BhC.F();
      

      if (configurationString != null && configurationString == "BuildInfo") return "22.0.8797";

      if (configurationString != null && configurationString == "MajorVersion") return "22";

      if (configurationString != null && configurationString == "LicenseInfo") return Jai.E(95, typeof(As1sender), rtk, "");
      

      // The match is case-insensitive after trimming leading whitespace and needs '=' after
      // position 0. For example, " usefipscompliantapi=true" matches and calls Jai.E, while
      // "UseFIPSCompliantAPI" alone does not. A matching string is still forwarded to the engine
      // afterward.
      if (configurationString != null && configurationString.TrimStart().StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) && configurationString.IndexOf('=') > 0) {
        Jai.E(rtk);
      }

      RTKCheck();
      try {
        return obj.TO(configurationString);
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void Connect() {
      // RTKCheck sits outside the try, so a licensing failure reaches the caller unwrapped. Every
      // operation below follows the same order.
      RTKCheck();
      try {
        obj.vT();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    /// <summary>
    /// Forwards to the engine's vz for the message chosen by the engine's state.
    /// </summary>
    public void DeleteMessage() {
      RTKCheck();
      try {
        obj.vz();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void Disconnect() {
      RTKCheck();
      try {
        obj.vM();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void ProcessQueue(string directory) {
      RTKCheck();
      try {
        // The directory string is passed through unchanged, with no null or existence check here.
        obj.o(directory);
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public int QueryMessageSize() {
      RTKCheck();
      try {
        // Returns the engine's int result directly.
        return obj.vg();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public string QueryMessageUID() {
      RTKCheck();
      try {
        // Returns the engine's string result directly.
        return obj.vt();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void Queue(string directory) {
      RTKCheck();
      try {
        // Same pass-through of the directory as ProcessQueue, to the engine's Y.
        obj.Y(directory);
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void ReadReceipt() {
      RTKCheck();
      try {
        // Forwards to the engine's n.
        obj.n();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void Reset() {
      RTKCheck();
      try {
        // Forwards to the engine's vm.
        obj.vm();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void SelectMailMessage() {
      RTKCheck();
      try {
        // Forwards to the engine's P.
        obj.P();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void Send() {
      RTKCheck();
      try {
        // This is the uncast q, not the cast q that EncryptionAlgorithm reads.
        obj.q();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void SetRequestHeader(string headerName, string headerValue) {
      RTKCheck();
      try {
        // The name and value are passed as a pair, with no validation here.
        obj.D(headerName, headerValue);
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
    public void VerifyReceipt() {
      RTKCheck();
      try {
        // Forwards to the engine's NB.
        obj.NB();
      } catch (ewr e) {
        throw new IPWorksEDIAs1senderException(e);
      }
    }
	}
}
