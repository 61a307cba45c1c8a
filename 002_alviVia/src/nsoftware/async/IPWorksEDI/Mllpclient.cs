using nsoftware.async;
#if !NETCF && !NETCF_2
using System.Collections.Generic;
using System.Linq;
#endif
using System;
using System.Text;
using System.ComponentModel;
using nsoftware.IPWorksEDI;

namespace nsoftware.async.IPWorksEDI {
  /// <summary>HL7 MLLP communications for clients.</summary>
  [LicenseProvider(typeof(MllpclientExtraValues))]
  [DefaultEvent("OnTransfer")]
  public class Mllpclient : Component, alviVia.Jgd {
    private enum ExtraValuesE {
      RuntimeLicense = 83
    }

    private alviVia.AsyncMllpClientEngine obj;
    private object syncObj;
    private string rtk;
    private static readonly object licenseManagerLock = new object();
    private License lob;
	
    // event handler(s)
    private EventHandler<MllpclientAckInEventArgs> rbu;
    private EventHandler<MllpclientAckOutEventArgs> rbv;
    private EventHandler<MllpclientConnectedEventArgs> rbw;
    private EventHandler<MllpclientConnectionStatusEventArgs> rbx;
    private EventHandler<MllpclientDisconnectedEventArgs> rby;
    private EventHandler<MllpclientEndTransferEventArgs> rbz;
    private EventHandler<MllpclientErrorEventArgs> rca;
    private EventHandler<MllpclientLogEventArgs> rcb;
    private EventHandler<MllpclientSSLServerAuthenticationEventArgs> rcc;
    private EventHandler<MllpclientSSLStatusEventArgs> rcd;
    private EventHandler<MllpclientStartTransferEventArgs> rce;
    private EventHandler<MllpclientTransferEventArgs> rcf;
  

    private System.Threading.SynchronizationContext invoker = null;

    private static object httpCtx = null;
    
    private static object GetHttpContext() {
      try { return httpCtx ?? GetHttpContextBase(); } catch (Exception) { return null; }
    }


    private static object GetHttpContextBase() {
      return null;
    }

    private void CheckCancelException(Exception e) {
      Exception ie = e;
      while (ie != null) {
        if (ie is System.Threading.Tasks.TaskCanceledException) {
          throw e;
        }
        ie = ie.InnerException;
      }
    }

    private bool disposed = false;
    private bool rtk_pass = false;
    private System.Threading.SemaphoreSlim ConfigGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ConnectGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim DisconnectGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim DoEventsGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim InterruptGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim ResetGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SendGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SetInputStreamGuard = new System.Threading.SemaphoreSlim(1, 1);
    private System.Threading.SemaphoreSlim SetOutputStreamGuard = new System.Threading.SemaphoreSlim(1, 1);

    /// <summary>
    /// Creates an instance of Mllpclient.
    /// </summary>
    public Mllpclient() : this (null, null) {
    }

    /// <summary>
    ///   Creates an instance of Mllpclient with the given license key.
    /// </summary>
    /// <param name="rtk"> a valid runtime license key.</param>
    public Mllpclient(string rtk) : this(null, rtk) {
    }

    /// <summary>
    ///   Creates an instance of Mllpclient.
    /// </summary>
    public Mllpclient(System.ComponentModel.IContainer container) : this(container, null) {
    }

    /// <summary>
    ///   Creates an instance of Mllpclient with the given license key.
    /// </summary>
    /// <param name="container">An IContainer to contain this component</param>
    /// <param name="rtk"> a valid runtime license key.</param>
    public Mllpclient(System.ComponentModel.IContainer container, string rtk) {
      if (container != null)
        container.Add(this);

      try {
        syncObj = new Object();
        obj = new alviVia.AsyncMllpClientEngine(this, syncObj);
        obj.E("IPWorksEDI");
        ((alviVia.JY)obj).C("8797");
        obj.JO(false);
        obj.bI(0);
        obj.by("");
        obj.Dz(0);
        obj.cv(60);
      }
      catch (alviVia.Jqo) {
      }

      if (alviVia.JY.F())
        rtk_pass = true;
      else if (rtk != null) {
        // runtime license case
        this.rtk = rtk;
        RTKCheck();
      } else if (GetHttpContext() != null && System.ComponentModel.LicenseManager.CurrentContext.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime) {
        lock (typeof(LicenseManager)) {
          LicenseContext tempCtx = LicenseManager.CurrentContext;
          try {
            LicenseManager.CurrentContext = new alviVia.e();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Mllpclient), this);
          } catch (System.Exception) {
          } finally {
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = tempCtx;
          }
        }
      } else
        lob = LicenseManager.Validate(typeof(Mllpclient), this);
    }

	
	#region Properties
  
    /// <summary>Information about the component. Click to visit the product web page.</summary>
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    [Editor("nsoftware.async.IPWorksEDI.AboutMllpclientTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [ParenthesizePropertyName(true)]
    public string About {
      get {return "IPWorks EDI 2022 [Build 8797]"; }
      set {}
	  }

    /// <summary>Runtime license key (derived automatically from the development license).</summary>
    [Browsable(false)]
    [Category("MLLPClient")]
    [DefaultValue("")]
    [Description("Runtime license key (derived automatically from the development license).")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    public string RuntimeLicense {
      get { 
        if (rtk != null && rtk.Length > 0)
          return rtk;
        try {
          int secretIndex = 0;
          rtk = alviVia.M.G((int) ExtraValuesE.RuntimeLicense, typeof(Mllpclient), ref secretIndex);
        } catch (Exception) {
        }
        return rtk == null ? "" : rtk;
      }
      set {
        if (value != null && value.Length > 0)
          rtk = value;
        if (value == "-")
          rtk = null;
      }
    }

    private void RTKCheck()
    {
      if (!rtk_pass)
      {
        alviVia.M.k((int) ExtraValuesE.RuntimeLicense, typeof(Mllpclient), rtk);
        rtk_pass = true;
      }
    }
    #endregion


	  private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (obj != null)
        obj.Dispose();
    }

    protected override void Dispose(bool disposing)
    {
      try
      {
        MyDispose();
        if (!disposed)
        {
          disposed = true;
          ConfigGuard.Dispose();
          ConnectGuard.Dispose();
          DisconnectGuard.Dispose();
          DoEventsGuard.Dispose();
          InterruptGuard.Dispose();
          ResetGuard.Dispose();
          SendGuard.Dispose();
          SetInputStreamGuard.Dispose();
          SetOutputStreamGuard.Dispose();
        }
      }
      finally
      {
        base.Dispose(disposing);
      }
    }

    #region Events

    /// <summary>Fires immediately after receiving an acknowledgement from the server.</summary>
    [Description("Fires immediately after receiving an acknowledgement from the server.")]
      public event EventHandler<MllpclientAckInEventArgs> OnAckIn {
      add { EventHandler<MllpclientAckInEventArgs> handler = rbu;
        EventHandler<MllpclientAckInEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientAckInEventArgs> newHandler = (EventHandler<MllpclientAckInEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbu, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientAckInEventArgs> handler = rbu;
        EventHandler<MllpclientAckInEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientAckInEventArgs> newHandler = (EventHandler<MllpclientAckInEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbu, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireAckIn(bool accepted) {
      if (rbu != null) {
        MllpclientAckInEventArgs e = new MllpclientAckInEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Accepted = accepted;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rbu, e);
          } else {
            rbu(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the AckIn event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Fires immediately before sending an acknowledgement to the server.</summary>
    [Description("Fires immediately before sending an acknowledgement to the server.")]
      public event EventHandler<MllpclientAckOutEventArgs> OnAckOut {
      add { EventHandler<MllpclientAckOutEventArgs> handler = rbv;
        EventHandler<MllpclientAckOutEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientAckOutEventArgs> newHandler = (EventHandler<MllpclientAckOutEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbv, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientAckOutEventArgs> handler = rbv;
        EventHandler<MllpclientAckOutEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientAckOutEventArgs> newHandler = (EventHandler<MllpclientAckOutEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbv, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireAckOut(bool[] accept) {
      if (rbv != null) {
        MllpclientAckOutEventArgs e = new MllpclientAckOutEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Accept = accept[0];
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rbv, e);
          } else {
            rbv(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the AckOut event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>This event is fired immediately after a connection completes (or fails).</summary>
    [Description("This event is fired immediately after a connection completes (or fails).")]
      public event EventHandler<MllpclientConnectedEventArgs> OnConnected {
      add { EventHandler<MllpclientConnectedEventArgs> handler = rbw;
        EventHandler<MllpclientConnectedEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientConnectedEventArgs> newHandler = (EventHandler<MllpclientConnectedEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbw, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientConnectedEventArgs> handler = rbw;
        EventHandler<MllpclientConnectedEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientConnectedEventArgs> newHandler = (EventHandler<MllpclientConnectedEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbw, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireConnected(int statusCode, string description) {
      if (rbw != null) {
        MllpclientConnectedEventArgs e = new MllpclientConnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rbw, e);
          } else {
            rbw(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Connected event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>This event is fired to indicate changes in the connection state.</summary>
    [Description("This event is fired to indicate changes in the connection state.")]
      public event EventHandler<MllpclientConnectionStatusEventArgs> OnConnectionStatus {
      add { EventHandler<MllpclientConnectionStatusEventArgs> handler = rbx;
        EventHandler<MllpclientConnectionStatusEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientConnectionStatusEventArgs> newHandler = (EventHandler<MllpclientConnectionStatusEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbx, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientConnectionStatusEventArgs> handler = rbx;
        EventHandler<MllpclientConnectionStatusEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientConnectionStatusEventArgs> newHandler = (EventHandler<MllpclientConnectionStatusEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbx, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (rbx != null) {
        MllpclientConnectionStatusEventArgs e = new MllpclientConnectionStatusEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ConnectionEvent = connectionEvent;
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rbx, e);
          } else {
            rbx(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>This event is fired when a connection is closed.</summary>
    [Description("This event is fired when a connection is closed.")]
      public event EventHandler<MllpclientDisconnectedEventArgs> OnDisconnected {
      add { EventHandler<MllpclientDisconnectedEventArgs> handler = rby;
        EventHandler<MllpclientDisconnectedEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientDisconnectedEventArgs> newHandler = (EventHandler<MllpclientDisconnectedEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rby, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientDisconnectedEventArgs> handler = rby;
        EventHandler<MllpclientDisconnectedEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientDisconnectedEventArgs> newHandler = (EventHandler<MllpclientDisconnectedEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rby, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireDisconnected(int statusCode, string description) {
      if (rby != null) {
        MllpclientDisconnectedEventArgs e = new MllpclientDisconnectedEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._StatusCode = statusCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rby, e);
          } else {
            rby(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Disconnected event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Fires after incoming HL7 data finishes transferring.</summary>
    [Description("Fires after incoming HL7 data finishes transferring.")]
      public event EventHandler<MllpclientEndTransferEventArgs> OnEndTransfer {
      add { EventHandler<MllpclientEndTransferEventArgs> handler = rbz;
        EventHandler<MllpclientEndTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientEndTransferEventArgs> newHandler = (EventHandler<MllpclientEndTransferEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbz, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientEndTransferEventArgs> handler = rbz;
        EventHandler<MllpclientEndTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientEndTransferEventArgs> newHandler = (EventHandler<MllpclientEndTransferEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rbz, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireEndTransfer() {
      if (rbz != null) {
        MllpclientEndTransferEventArgs e = new MllpclientEndTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rbz, e);
          } else {
            rbz(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Information about errors during data delivery.</summary>
    [Description("Information about errors during data delivery.")]
      public event EventHandler<MllpclientErrorEventArgs> OnError {
      add { EventHandler<MllpclientErrorEventArgs> handler = rca;
        EventHandler<MllpclientErrorEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientErrorEventArgs> newHandler = (EventHandler<MllpclientErrorEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rca, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientErrorEventArgs> handler = rca;
        EventHandler<MllpclientErrorEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientErrorEventArgs> newHandler = (EventHandler<MllpclientErrorEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rca, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      if (rca != null) {
        MllpclientErrorEventArgs e = new MllpclientErrorEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._ErrorCode = errorCode;
        e._Description = description;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rca, e);
          } else {
            rca(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
          obj.N(cex);
        }
      }
    }
    /// <summary>Provides logging information.</summary>
    [Description("Provides logging information.")]
      public event EventHandler<MllpclientLogEventArgs> OnLog {
      add { EventHandler<MllpclientLogEventArgs> handler = rcb;
        EventHandler<MllpclientLogEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientLogEventArgs> newHandler = (EventHandler<MllpclientLogEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcb, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientLogEventArgs> handler = rcb;
        EventHandler<MllpclientLogEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientLogEventArgs> newHandler = (EventHandler<MllpclientLogEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcb, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireLog(int logLevel, string message, string logType) {
      if (rcb != null) {
        MllpclientLogEventArgs e = new MllpclientLogEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._LogLevel = logLevel;
        e._Message = message;
        e._LogType = logType;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rcb, e);
          } else {
            rcb(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Log event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Fired after the server presents its certificate to the client.</summary>
    [Description("Fired after the server presents its certificate to the client.")]
      public event EventHandler<MllpclientSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
      add { EventHandler<MllpclientSSLServerAuthenticationEventArgs> handler = rcc;
        EventHandler<MllpclientSSLServerAuthenticationEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientSSLServerAuthenticationEventArgs> newHandler = (EventHandler<MllpclientSSLServerAuthenticationEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcc, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientSSLServerAuthenticationEventArgs> handler = rcc;
        EventHandler<MllpclientSSLServerAuthenticationEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientSSLServerAuthenticationEventArgs> newHandler = (EventHandler<MllpclientSSLServerAuthenticationEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcc, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (rcc != null) {
        MllpclientSSLServerAuthenticationEventArgs e = new MllpclientSSLServerAuthenticationEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._CertEncodedB = certEncoded;
        e._CertSubject = certSubject;
        e._CertIssuer = certIssuer;
        e._Status = status;
        e._Accept = accept[0];
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rcc, e);
          } else {
            rcc(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
        accept[0] = e._Accept;
      }
    }
    /// <summary>Shows the progress of the secure connection.</summary>
    [Description("Shows the progress of the secure connection.")]
      public event EventHandler<MllpclientSSLStatusEventArgs> OnSSLStatus {
      add { EventHandler<MllpclientSSLStatusEventArgs> handler = rcd;
        EventHandler<MllpclientSSLStatusEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientSSLStatusEventArgs> newHandler = (EventHandler<MllpclientSSLStatusEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcd, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientSSLStatusEventArgs> handler = rcd;
        EventHandler<MllpclientSSLStatusEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientSSLStatusEventArgs> newHandler = (EventHandler<MllpclientSSLStatusEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcd, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
      if (rcd != null) {
        MllpclientSSLStatusEventArgs e = new MllpclientSSLStatusEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._Message = message;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rcd, e);
          } else {
            rcd(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the SSLStatus event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Fires before incoming HL7 data begins transferring.</summary>
    [Description("Fires before incoming HL7 data begins transferring.")]
      public event EventHandler<MllpclientStartTransferEventArgs> OnStartTransfer {
      add { EventHandler<MllpclientStartTransferEventArgs> handler = rce;
        EventHandler<MllpclientStartTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientStartTransferEventArgs> newHandler = (EventHandler<MllpclientStartTransferEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rce, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientStartTransferEventArgs> handler = rce;
        EventHandler<MllpclientStartTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientStartTransferEventArgs> newHandler = (EventHandler<MllpclientStartTransferEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rce, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireStartTransfer() {
      if (rce != null) {
        MllpclientStartTransferEventArgs e = new MllpclientStartTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rce, e);
          } else {
            rce(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the StartTransfer event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }
    /// <summary>Fires during incoming data transfer.</summary>
    [Description("Fires during incoming data transfer.")]
      public event EventHandler<MllpclientTransferEventArgs> OnTransfer {
      add { EventHandler<MllpclientTransferEventArgs> handler = rcf;
        EventHandler<MllpclientTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientTransferEventArgs> newHandler = (EventHandler<MllpclientTransferEventArgs>) Delegate.Combine(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcf, newHandler, prev);
        } while (handler != prev);
      }
      remove { EventHandler<MllpclientTransferEventArgs> handler = rcf;
        EventHandler<MllpclientTransferEventArgs> prev;
        do {
          prev = handler;
          EventHandler<MllpclientTransferEventArgs> newHandler = (EventHandler<MllpclientTransferEventArgs>) Delegate.Remove(prev, value);
          handler = System.Threading.Interlocked.CompareExchange(ref rcf, newHandler, prev);
        } while (handler != prev);
      }
    }

    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    public void FireTransfer(long bytesTransferred, byte[] data) {
      if (rcf != null) {
        MllpclientTransferEventArgs e = new MllpclientTransferEventArgs();
        e.Charset = ((alviVia.JY)obj).j();
        e._BytesTransferred = bytesTransferred;
        e._DataB = data;
        try {
          if ((invoker != null) && (invoker != System.Threading.SynchronizationContext.Current)) {
            InvokeEvent(rcf, e);
          } else {
            rcf(this, e);
          }
        } catch (Exception ex) {
          alviVia.Jqo cex = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Transfer event handler: " + ex.Message);
          ReportEventError(cex);
          obj.N(cex);
        }
      }
    }

    private void ReportEventError(alviVia.Jqo ce)
    {
      if (rca != null)
      {
        MllpclientErrorEventArgs e = new MllpclientErrorEventArgs();
        e._ErrorCode = ce.n();
        e._Description = ce.Message;
        rca(this, e);
      }
    }

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>
    [DefaultValue(null)]
    [Browsable(true)]
    [Description("If set to a valid Control, all event calls are synchronized through it.")]
    public System.Threading.SynchronizationContext InvokeThrough {
      get { return invoker; }
      set { invoker = value; }
    }

    void InvokeEvent(Delegate onEventDelegate, object onEventArgs) {
      lock (syncObj) {
        bool finished = false;
        Exception handlerError = null;
        invoker.Post
        (
          delegate(object obj) {
            try {
              onEventDelegate.DynamicInvoke(new object[] { this, onEventArgs });
            } catch (System.Reflection.TargetInvocationException ex) {
              handlerError = ex.InnerException;
            } finally {
              finished = true;
            }
          }, null
        );
        while (!finished) { alviVia.Jq.I(syncObj, 10); }
        if (handlerError != null) throw handlerError;
      }
    }
    #endregion



    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      get {return ((alviVia.JY)obj).k();}
      set {obj.T(value);}
    }
    #region Mllpclient Properties
  
    /// <summary>This property triggers a connection or disconnection.</summary>
    [DefaultValue(false)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("This property triggers a connection or disconnection.")]
    public bool Connected {
      get {
        try {
          return obj.Ay();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>A set of properties related to firewall access.</summary>
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          alviVia.hP val = obj.tE();
          return (val == null)?null:new Firewall(val);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.DK((value==null)?null:value.Unwrap());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() { return Firewall != null; }

    /// <summary>The raw HL7 data to send.</summary>
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The raw HL7 data to send.")]
    public byte[] InputDataB {
      get {
        try {
          return obj.R();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.k((value==null)?null:(byte[])value.Clone());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>The raw HL7 data to send.</summary>
    [Browsable(false)]
    [DefaultValue("")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("MLLPClient")]
    [Description("The raw HL7 data to send.")]
    public string InputData {
      get {
        try {
          return alviVia.Joz.Y(obj.R(), ((alviVia.JY)obj).j());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.k(alviVia.Joz.j(value, ((alviVia.JY)obj).j()));
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    public void SetInputData(byte[] value, int offset, int length) {
      try {
        obj.k(alviVia.JqY.S(value, offset, length));
      } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
    }

    /// <summary>The path of a file containing HL7 data to send.</summary>
    [DefaultValue("")]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The path of a file containing HL7 data to send.")]
    public string InputFilename {
      get {
        try {
          return obj.F();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.B(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>When True, KEEPALIVE packets are enabled (for long connections).</summary>
    [DefaultValue(false)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("When True, KEEPALIVE packets are enabled (for long connections).")]
    public bool KeepAlive {
      get {
        try {
          return obj.Al();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.JO(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>The name of the local host or user-assigned IP interface through which connections are initiated or accepted.</summary>
    [DefaultValue("")]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(true)]
    [Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    public string LocalHost {
      get {
        try {
          return obj.AQ();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.bK(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>The TCP port in the local host where the component binds.</summary>
    [DefaultValue(0)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("The TCP port in the local host where the component binds.")]
    public int LocalPort {
      get {
        try {
          return obj.AK();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.bI(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>The raw HL7 data received.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [ReadOnly(true)]
    [Category("MLLPClient")]
    [Description("The raw HL7 data received.")]
    public byte[] OutputDataB {
      get {
        try {
          return obj.V();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>The raw HL7 data received.</summary>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [DefaultValue("")]
    [Category("MLLPClient")]
    [Description("The raw HL7 data received.")]
    public string OutputData {
      get {
        try {
          return alviVia.Joz.Y(obj.V(), ((alviVia.JY)obj).j());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>The path of a file in which to store received HL7 data.</summary>
    [DefaultValue("")]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The path of a file in which to store received HL7 data.")]
    public string OutputFilename {
      get {
        try {
          return obj.Y();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.M(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>This property includes the address of the remote host. Domain names are resolved to IP addresses.</summary>
    [DefaultValue("")]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the address of the remote host. Domain names are resolved to IP addresses.")]
    public string RemoteHost {
      get {
        try {
          return obj.AI();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.by(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>This property includes the Transmission Control Protocol (TCP) port in the remote host.</summary>
    [DefaultValue(0)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Browsable(true)]
    [Description("This property includes the Transmission Control Protocol (TCP) port in the remote host.")]
    public int RemotePort {
      get {
        try {
          return obj.tV();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.Dz(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }


    /// <summary>Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.</summary>
    [Category("MLLPClient")]
    [Browsable(true)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    public Certificate SSLAcceptServerCert {
      get {
        try {
          alviVia.No val = obj.bZ();
          return (val == null)?null:new Certificate(val);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.bb((value==null)?null:value.Unwrap());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() { return SSLAcceptServerCert != null; }


    /// <summary>The certificate to be used during SSL negotiation.</summary>
    [Category("MLLPClient")]
    [Browsable(true)]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Description("The certificate to be used during SSL negotiation.")]
    public Certificate SSLCert {
      get {
        try {
          alviVia.No val = obj.As();
          return (val == null)?null:new Certificate(val);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.bA((value==null)?null:value.Unwrap());
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() { return SSLCert != null; }


    /// <summary>Whether TLS/SSL is enabled.</summary>
    [DefaultValue(false)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("Whether TLS/SSL is enabled.")]
    public bool SSLEnabled {
      get {
        try {
          return obj.Fs();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.DD(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>The server certificate for the last established connection.</summary>
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Browsable(true)]
    [ReadOnly(true)]
    [Description("The server certificate for the last established connection.")]
    public Certificate SSLServerCert {
      get {
        try {
          alviVia.No val = obj.Ab();
          return (val == null)?null:new Certificate(val);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }
    [EditorBrowsableAttribute(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() { return false; }

    /// <summary>A timeout for the component.</summary>
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("MLLPClient")]
    [Description("A timeout for the component.")]
    [DefaultValue(60)]
    public int Timeout {
      get {
        try {
          return ((alviVia.Md)obj).k();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.cv(value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    /// <summary>The MLLP version to use.</summary>
    [DefaultValue(MllpclientVersions.mvVersion2)]
    [Category("MLLPClient")]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Description("The MLLP version to use.")]
    public MllpclientVersions Version {
      get {
        try {
          return (MllpclientVersions) obj.L();
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
      set {
        try {
          obj.i((int) value);
        } catch(alviVia.Jqo e) { throw new IPWorksEDIMllpclientException(e); }
      }
    }

    #endregion



    /// <summary>
    ///   Sets or retrieves a single configuration setting for the component.
    /// </summary>
    /// <param name="configurationString">A string containing the configuration command or query.</param>
    public async System.Threading.Tasks.Task<string> Config(string configurationString) {
      return await Config(configurationString, System.Threading.CancellationToken.None);
    }

    /// <summary>
    ///   Sets or retrieves a single configuration setting for the component.
    /// </summary>
    /// <param name="configurationString">A string containing the configuration command or query.</param>
    /// <param name="cancellationToken">A token to cancel the operation.</param>
    public async System.Threading.Tasks.Task<string> Config(string configurationString, System.Threading.CancellationToken cancellationToken) {
      string _retval = default(string);
      switch (configurationString) {
        case "NodeID":
          _retval = alviVia.wB.a();
          return _retval;
        case "BuildInfo":
          _retval = "22.0.8797";
          return _retval;
        case "MajorVersion":
          _retval = "22";
          return _retval;
        case "LicenseInfo":
          _retval = alviVia.M.W((int)ExtraValuesE.RuntimeLicense, typeof(Mllpclient), rtk, "");
          return _retval;
      }
      if ((configurationString?.TrimStart()?.StartsWith("UseFIPSCompliantAPI", StringComparison.CurrentCultureIgnoreCase) == true
         && configurationString.IndexOf('=') > 0))
        alviVia.M.N(rtk);
      RTKCheck();
      bool configHeld = false;
      try {
        if (!disposed) {
          await ConfigGuard.WaitAsync(cancellationToken);
          configHeld = true;
        }
        ((alviVia.JY)obj).n(cancellationToken);
        _retval = await obj.U(configurationString);
        return _retval;
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        ((alviVia.JY)obj).n(System.Threading.CancellationToken.None);
        if (!disposed && configHeld) ConfigGuard.Release();
      }
    }


    /// <summary>Connects to the RemoteHost.</summary>
    public async System.Threading.Tasks.Task Connect() {
      await Connect(System.Threading.CancellationToken.None);
    }

    /// <summary>Connects to the RemoteHost.</summary>
    public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool connectHeld = false;
      try {
        if (!disposed) {
          await ConnectGuard.WaitAsync(cancellationToken);
          connectHeld = true;
        }
        obj.n(cancellationToken);
        await obj.d(true, false);
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && connectHeld) ConnectGuard.Release();
      }
    }

    /// <summary>Disconnects from the remote host.</summary>
    public async System.Threading.Tasks.Task Disconnect() {
      await Disconnect(System.Threading.CancellationToken.None);
    }

    /// <summary>Disconnects from the remote host.</summary>
    public async System.Threading.Tasks.Task Disconnect(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool disconnectHeld = false;
      try {
        if (!disposed) {
          await DisconnectGuard.WaitAsync(cancellationToken);
          disconnectHeld = true;
        }
        obj.n(cancellationToken);
        await obj.d(false, false);
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && disconnectHeld) DisconnectGuard.Release();
      }
    }

    /// <summary>Processes events from the queue.</summary>
    public async System.Threading.Tasks.Task DoEvents() {
      await DoEvents(System.Threading.CancellationToken.None);
    }

    /// <summary>Processes events from the queue.</summary>
    public async System.Threading.Tasks.Task DoEvents(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool doEventsHeld = false;
      try {
        if (!disposed) {
          await DoEventsGuard.WaitAsync(cancellationToken);
          doEventsHeld = true;
        }
        obj.n(cancellationToken);
        await obj.bT();
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && doEventsHeld) DoEventsGuard.Release();
      }
    }

    /// <summary>Interrupts the current method.</summary>
    public async System.Threading.Tasks.Task Interrupt() {
      await Interrupt(System.Threading.CancellationToken.None);
    }

    /// <summary>Interrupts the current method.</summary>
    public async System.Threading.Tasks.Task Interrupt(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool interruptHeld = false;
      try {
        if (!disposed) {
          await InterruptGuard.WaitAsync(cancellationToken);
          interruptHeld = true;
        }
        obj.n(cancellationToken);
        await obj.cd();
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && interruptHeld) InterruptGuard.Release();
      }
    }

    /// <summary>
    ///   Resets the component.
    /// </summary>
    public async System.Threading.Tasks.Task Reset() {
      await Reset(System.Threading.CancellationToken.None);
    }

    /// <summary>
    ///   Resets the component.
    /// </summary>
    public async System.Threading.Tasks.Task Reset(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool resetHeld = false;
      try {
        if (!disposed) {
          await ResetGuard.WaitAsync(cancellationToken);
          resetHeld = true;
        }
        obj.n(cancellationToken);
        await obj.U();
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && resetHeld) ResetGuard.Release();
      }
    }


    /// <summary>Sends the message to the remote HL7 entity.</summary>
    public async System.Threading.Tasks.Task Send() {
      await Send(System.Threading.CancellationToken.None);
    }

    /// <summary>Sends the message to the remote HL7 entity.</summary>
    public async System.Threading.Tasks.Task Send(System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool sendHeld = false;
      try {
        if (!disposed) {
          await SendGuard.WaitAsync(cancellationToken);
          sendHeld = true;
        }
        obj.n(cancellationToken);
        await obj.k();
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && sendHeld) SendGuard.Release();
      }
    }


    /// <summary>
    ///   Store data from a stream in the InputData property.
    /// </summary>
    public async System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream) {
      await SetInputStream(inputStream, System.Threading.CancellationToken.None);
    }

    /// <summary>
    ///   Store data from a stream in the InputData property.
    /// </summary>
    public async System.Threading.Tasks.Task SetInputStream(System.IO.Stream inputStream, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool setInputStreamHeld = false;
      try {
        if (!disposed) {
          await SetInputStreamGuard.WaitAsync(cancellationToken);
          setInputStreamHeld = true;
        }
        obj.n(cancellationToken);
        await obj.R((alviVia.JaJ) inputStream);
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && setInputStreamHeld) SetInputStreamGuard.Release();
      }
    }

    /// <summary>
    ///   Store OutputData in a stream.
    /// </summary>
    public async System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream) {
      await SetOutputStream(outputStream, System.Threading.CancellationToken.None);
    }

    /// <summary>
    ///   Store OutputData in a stream.
    /// </summary>
    public async System.Threading.Tasks.Task SetOutputStream(System.IO.Stream outputStream, System.Threading.CancellationToken cancellationToken) {
      RTKCheck();
      bool setOutputStreamHeld = false;
      try {
        if (!disposed) {
          await SetOutputStreamGuard.WaitAsync(cancellationToken);
          setOutputStreamHeld = true;
        }
        obj.n(cancellationToken);
        await obj.V((alviVia.JaJ) outputStream);
      } catch(alviVia.Jqo e) {
        CheckCancelException(e);
        throw new IPWorksEDIMllpclientException(e);
      } finally {
        obj.n(System.Threading.CancellationToken.None);
        if (!disposed && setOutputStreamHeld) SetOutputStreamGuard.Release();
      }
    }

  }
}
