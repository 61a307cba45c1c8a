/*
 * Hosts an IMAP client engine (alviVia.Sa) as a designer-aware component. The two-argument
 * constructor creates the engine with a shared lock object and pushes its starting settings into
 * it. It then settles licensing once, in one of four ways. The public Fire methods build an
 * EventArgs object, copy the engine's charset into it, and call the subscribed handlers, either
 * directly or through InvokeEvent when a SynchronizationContext is stored. Exceptions thrown by
 * handlers are wrapped and passed back to the engine. Dispose releases the license and the engine,
 * then disposes the per-operation semaphores.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Threading;
using System.Threading.Tasks;
using System.Net.Sockets;
using nsoftware.IPWorksEDI;
using alviVia;

namespace nsoftware.@async.IPWorksEDI {

  [DefaultEvent("OnTransfer")]
  [LicenseProvider(typeof(ImapExtraValues))]
  public partial class Imap : System.ComponentModel.Component, alviVia.oC, alviVia.ae {

    /// <summary>
    /// Returns the cached httpCtx if it is set, otherwise whatever GetHttpContextBase yields. Any
    /// exception becomes null. The constructor uses this result to pick the licensing branch, so a
    /// null answer sends it to the plain LicenseManager.Validate path.
    /// </summary>
    private static object GetHttpContext() {
      try {
        if (httpCtx != null) return httpCtx;
        else return GetHttpContextBase();
      } catch (Exception) {
        return null;
      }
    }

    /// <summary>
    /// Always returns null here, so GetHttpContext can only be non-null through httpCtx.
    /// </summary>
    private static object GetHttpContextBase() {
      return null;
    }

    /// <summary>
    /// Walks the InnerException chain and rethrows the first TaskCanceledException it finds. For
    /// example, an AggregateException wrapping an IOException that wraps a TaskCanceledException
    /// rethrows the innermost one. If the chain has none, the method returns without effect.
    /// Because it uses "throw e", the rethrown exception's stack trace restarts at this method.
    /// </summary>
    private void CheckCancelException(Exception e) {
      while (e != null) {
        if (e is TaskCanceledException) throw e;
        e = e.InnerException;
      }
    }

    /// <summary>
    /// The three short constructors all chain to the two-argument constructor, passing null for
    /// whatever they omit.
    /// </summary>
    public Imap() : this(null, null) {
    }

    public Imap(System.ComponentModel.IContainer container) : this(container, null) {
    }

    public Imap(string rtk) : this(null, rtk) {
    }

    public Imap(System.ComponentModel.IContainer container, string rtk) {
      // The component joins the container before the engine exists, so the container sees it even
      // if engine setup later fails.
      if (container != null) container.Add(this);
      try {
        // The same lock object is kept in syncObj and handed to the engine, so both lock on one
        // monitor.
        syncObj = new object();
        imapi = new alviVia.Sa(this, syncObj);
        // These calls seed the engine with its starting values in a fixed order. They sit inside a
        // single try block, so if one throws Jqo, the remaining calls are skipped and construction
        // continues anyway.
        imapi.E("IPWorksEDI");
        imapi.C("8797");
        imapi.KQ(0);
        imapi.BP(false);
        imapi.QO("");
        imapi.BV("Inbox");
        imapi.BN("");
        imapi.Bm("");
        imapi.Bt(false);
        imapi.Bs("");
        imapi.Be("");
        imapi.Da(0);
        imapi.bc(3);
        imapi.cv(60);
        imapi.Br("");
      } catch (alviVia.Jqo) { }
      // Only one of these four licensing branches runs. When JY.F() is true, the flag is set and
      // no key is checked at all.
      if (alviVia.JY.F()) rtk_pass = true;
      else if (rtk != null) {
        // An explicit runtime key is stored first so that RTKCheck validates that exact value.
        this.rtk = rtk;
        RTKCheck();
      }
      else if ((GetHttpContext() != null) && (LicenseManager.CurrentContext.UsageMode == LicenseUsageMode.Runtime)) {
        // Locking on typeof(LicenseManager) serializes this temporary swap of the process-wide
        // CurrentContext with any other code that takes the same lock.
        lock (typeof (LicenseManager)) {
          LicenseContext savedContext = LicenseManager.CurrentContext;
          try {
            // The custom context is installed and then locked with licenseManagerLock, so no other
            // code can replace it while Validate runs.
            LicenseManager.CurrentContext = new alviVia.e();
            LicenseManager.LockContext(licenseManagerLock);
            LicenseManager.Validate(typeof(Imap), this);
          } catch (Exception) { }
          finally {
            // The unlock must come before restoring savedContext, because LicenseManager refuses
            // to change CurrentContext while the context is locked. The finally block guarantees
            // both steps even if Validate throws.
            LicenseManager.UnlockContext(licenseManagerLock);
            LicenseManager.CurrentContext = savedContext;
          }
        }
      } else {
        // This is the default path. LicenseManager.Validate throws LicenseException when no valid
        // license is found, which aborts construction. On success the returned License is held in
        // lob until MyDispose.
        lob = LicenseManager.Validate(typeof(Imap), this);
      }
    }

  #region Public Properties

    [ParenthesizePropertyName(true)]
    [Editor("nsoftware.async.IPWorksEDI.AboutImapTypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [DefaultValue("IPWorks EDI 2022 - www.nsoftware.com")]
    [Description("Information about the component. Click to visit the product web page.")]
    public string About {
      // The getter returns a constant, and the setter discards any value assigned to it.
      get { return "IPWorks EDI 2022 [Build 8797]"; }
      set {}
    }

    /// <summary>
    /// rtk caches the runtime key. A null or empty value makes the RuntimeLicense getter derive a
    /// new one.
    /// </summary>
    private string rtk;
    /// <summary>
    /// Set once a key has been checked or the check was skipped, so RTKCheck runs M.k at most once
    /// per instance.
    /// </summary>
    private bool rtk_pass = false;

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)] [Browsable(false), Description("Runtime license key (derived automatically from the development license)."), DefaultValue(""), Category("IMAP")]
    public string RuntimeLicense {
      get {
        // A non-empty cached key is returned without calling M.G again.
        if (!string.IsNullOrEmpty(rtk)) return rtk;
        try {
          int rtc = 0;
          // The derived key is cached in rtk. If M.G throws, rtk is left as it was, and the getter
          // still returns a non-null string through the ?? fallback.
          rtk = alviVia.M.G(31, typeof(Imap), ref rtc);
        } catch (Exception) { }
        return rtk ?? "";
      }
      set {
        // Null or empty assignments are ignored, so the current key is kept. Assigning "-" clears
        // it in two steps: it passes the first test, so rtk becomes "-", and then the second test
        // sets rtk to null. The next get therefore derives a fresh key.
        if (!string.IsNullOrEmpty(value)) rtk = value;
        if (value == "-") rtk = null;
      }
    }

    private void RTKCheck() {
      // rtk_pass is set only after M.k returns. If M.k throws, the flag stays false and the
      // exception propagates out of the constructor.
      if (!rtk_pass) {
        alviVia.M.k(31, typeof(Imap), rtk);
        rtk_pass = true;
      }
    }

  #endregion

    /// <summary>
    /// Called on every Dispose call. lob is cleared after disposal so the license is released only
    /// once, but imapi is not cleared, so its Dispose runs again if the component is disposed
    /// again.
    /// </summary>
    private void MyDispose() {
      if (lob != null) {
        lob.Dispose();
        lob = null;
      }
      if (imapi != null) imapi.Dispose();
    }


    private bool disposed = false;
    /// <summary>
    /// MyDispose runs before the disposed check. The semaphores are disposed only on the first
    /// call, and base.Dispose always runs because it sits in the finally block.
    /// </summary>
    protected override void Dispose(bool disposing) {
      try {
        MyDispose();
        if (!disposed) {
          disposed = true;
          AddMessageFlagsGuard.Dispose();
          AppendToMailboxGuard.Dispose();
          CheckMailboxGuard.Dispose();
          CloseMailboxGuard.Dispose();
          ConfigGuard.Dispose();
          ConnectGuard.Dispose();
          CopyToMailboxGuard.Dispose();
          CreateMailboxGuard.Dispose();
          DeleteFromMailboxGuard.Dispose();
          DeleteMailboxGuard.Dispose();
          DeleteMailboxACLGuard.Dispose();
          DisconnectGuard.Dispose();
          DoEventsGuard.Dispose();
          ExamineMailboxGuard.Dispose();
          ExpungeMailboxGuard.Dispose();
          FetchMessageHeadersGuard.Dispose();
          FetchMessageInfoGuard.Dispose();
          FetchMessagePartGuard.Dispose();
          FetchMessagePartHeadersGuard.Dispose();
          FetchMessageTextGuard.Dispose();
          GetMailboxACLGuard.Dispose();
          InterruptGuard.Dispose();
          ListMailboxesGuard.Dispose();
          ListSubscribedMailboxesGuard.Dispose();
          LocalizeDateGuard.Dispose();
          MoveToMailboxGuard.Dispose();
          NoopGuard.Dispose();
          RenameMailboxGuard.Dispose();
          ResetGuard.Dispose();
          ResetMessageFlagsGuard.Dispose();
          SearchMailboxGuard.Dispose();
          SelectMailboxGuard.Dispose();
          SetMailboxACLGuard.Dispose();
          SetMessageStreamGuard.Dispose();
          StartIdleGuard.Dispose();
          StopIdleGuard.Dispose();
          SubscribeMailboxGuard.Dispose();
          UnsetMessageFlagsGuard.Dispose();
          UnsubscribeMailboxGuard.Dispose();
        }
      } finally {
        base.Dispose(disposing);
      }
      
    }

    /// <summary>
    /// Each SemaphoreSlim(1,1) admits one holder at a time for its named operation. Unlike lock, it
    /// can be awaited with WaitAsync and held across an await.
    /// </summary>
    private SemaphoreSlim AddMessageFlagsGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim AppendToMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim CheckMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim CloseMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ConfigGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ConnectGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim CopyToMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim CreateMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DeleteFromMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DeleteMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DeleteMailboxACLGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DisconnectGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim DoEventsGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ExamineMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ExpungeMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim FetchMessageHeadersGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim FetchMessageInfoGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim FetchMessagePartGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim FetchMessagePartHeadersGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim FetchMessageTextGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim GetMailboxACLGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim InterruptGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ListMailboxesGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ListSubscribedMailboxesGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim LocalizeDateGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim MoveToMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim NoopGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim RenameMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ResetGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim ResetMessageFlagsGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SearchMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SelectMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SendCommandGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SetMailboxACLGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SetMessageStreamGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim StartIdleGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim StopIdleGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim SubscribeMailboxGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim UnsetMessageFlagsGuard = new SemaphoreSlim(1,1);
    private SemaphoreSlim UnsubscribeMailboxGuard = new SemaphoreSlim(1,1);

    /// <summary>
    /// The engine does the actual work. It receives this component and syncObj at construction, and
    /// it is the target of N for errors raised by event handlers.
    /// </summary>
    private alviVia.Sa imapi; // instance of IPWorksEDI kit object
    private object syncObj; // object to lock on for thread-safety
    /// <summary>
    /// Holds the License from the default LicenseManager.Validate path. In the other licensing
    /// branches it stays null.
    /// </summary>
    private System.ComponentModel.License lob;

    // events

    #region ImapConnectionStatus Event

        /// <summary> This event is fired to indicate changes in the connection state. </summary>
    [Description("This event is fired to indicate changes in the connection state.")]
    public event System.EventHandler<ImapConnectionStatusEventArgs> OnConnectionStatus;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      // With no subscribers the method returns before building any EventArgs. The other Fire
      // methods in this file follow the same pattern.
      if (OnConnectionStatus == null) return;

      ImapConnectionStatusEventArgs e = new ImapConnectionStatusEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._ConnectionEvent = connectionEvent;
      e._StatusCode = statusCode;
      e._Description = description;
      try {
        // When a SynchronizationContext is stored and differs from the caller's context, the event
        // goes through InvokeEvent. Otherwise handlers run synchronously on the calling thread.
        // The same dispatch rule is used by every Fire method here.
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnConnectionStatus, e);
        else OnConnectionStatus(this, e);
      } catch (Exception ex) {
        // A handler exception is not rethrown. It is wrapped as a Jqo with code -1 and the
        // handler's message, reported through ReportEventError, and then handed to the engine
        // through N.
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the ConnectionStatus event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapEndTransfer Event

        /// <summary> This event is fired when the message or the part data finishes transferring. </summary>
    [Description("This event is fired when the message or the part data finishes transferring.")]
    public event System.EventHandler<ImapEndTransferEventArgs> OnEndTransfer;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireEndTransfer(int direction) {
      // direction is copied into the args unchanged; this method does not interpret its value.
      if (OnEndTransfer == null) return;

      ImapEndTransferEventArgs e = new ImapEndTransferEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._Direction = direction;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnEndTransfer, e);
        else OnEndTransfer(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the EndTransfer event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapError Event

        /// <summary> Information about errors during data delivery. </summary>
    [Description("Information about errors during data delivery.")]
    public event System.EventHandler<ImapErrorEventArgs> OnError;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireError(int errorCode, string description) {
      // Same flow as the other Fire methods, except that a handler exception is passed only to
      // imapi.N and not to ReportEventError.
      if (OnError == null) return;

      ImapErrorEventArgs e = new ImapErrorEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._ErrorCode = errorCode;
      e._Description = description;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnError, e);
        else OnError(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Error event handler: " + ex.Message);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapHeader Event

        /// <summary> This event is fired every time a header line comes in. </summary>
    [Description("This event is fired every time a header line comes in.")]
    public event System.EventHandler<ImapHeaderEventArgs> OnHeader;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireHeader(string field, string value) {
      // Runs once per header line. Field and value are copied into the args as given.
      if (OnHeader == null) return;

      ImapHeaderEventArgs e = new ImapHeaderEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._Field = field;
      e._Value = value;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnHeader, e);
        else OnHeader(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the Header event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapIdleInfo Event

        /// <summary> This event fires whenever responses from the server are received while idling. </summary>
    [Description("This event fires whenever responses from the server are received while idling.")]
    public event System.EventHandler<ImapIdleInfoEventArgs> OnIdleInfo;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireIdleInfo(string message, bool[] cancel) {
      if (OnIdleInfo == null) return;

      ImapIdleInfoEventArgs e = new ImapIdleInfoEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._Message = message;
      e._Cancel = cancel[0];
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnIdleInfo, e);
        else OnIdleInfo(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the IdleInfo event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
      cancel[0] = e._Cancel;
    }

    #endregion

    #region ImapMailboxACL Event

        /// <summary> This event fires for each set of access control rights returned by the server. </summary>
    [Description("This event fires for each set of access control rights returned by the server.")]
    public event System.EventHandler<ImapMailboxACLEventArgs> OnMailboxACL;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMailboxACL(string mailbox, string user, string rights) {
      // Runs once per rights entry. Mailbox, user and rights strings are copied into the args
      // unchanged.
      if (OnMailboxACL == null) return;

      ImapMailboxACLEventArgs e = new ImapMailboxACLEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._Mailbox = mailbox;
      e._User = user;
      e._Rights = rights;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnMailboxACL, e);
        else OnMailboxACL(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the MailboxACL event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapMailboxList Event

        /// <summary> This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods. </summary>
    [Description("This event fires for each mailbox received through the ListMailboxes and ListSubscribedMailboxes methods.")]
    public event System.EventHandler<ImapMailboxListEventArgs> OnMailboxList;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMailboxList(string mailbox, string separator, string flags) {
      // Mailbox, separator and flags strings are copied into the args unchanged, one event per
      // mailbox entry.
      if (OnMailboxList == null) return;

      ImapMailboxListEventArgs e = new ImapMailboxListEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._Mailbox = mailbox;
      e._Separator = separator;
      e._Flags = flags;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnMailboxList, e);
        else OnMailboxList(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the MailboxList event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapMessageInfo Event

        /// <summary> This event is fired with information for the messages retrieved by the server. </summary>
    [Description("This event is fired with information for the messages retrieved by the server.")]
    public event System.EventHandler<ImapMessageInfoEventArgs> OnMessageInfo;
    [EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size) {
      // size is carried as a long, so values above int.MaxValue pass through unchanged. The other
      // fields are copied as strings.
      if (OnMessageInfo == null) return;

      ImapMessageInfoEventArgs e = new ImapMessageInfoEventArgs();
      e.Charset = ((alviVia.JY)imapi).j();
      e._MessageId = messageId;
      e._Subject = subject;
      e._MessageDate = messageDate;
      e._From = from;
      e._Flags = flags;
      e._Size = size;
      try {
        if (invoker != null && invoker != SynchronizationContext.Current) InvokeEvent(OnMessageInfo, e);
        else OnMessageInfo(this, e);
      } catch (Exception ex) {
        alviVia.Jqo err = new alviVia.Jqo(ex, -1, "An unhandled error occurred in the MessageInfo event handler: " + ex.Message);
        ReportEventError(err);
        imapi.N(err);
      }
    }

    #endregion

    #region ImapMessagePart Event

        /// <summary> This event is fired for each message part when FetchMessageInfo is called. </summary>
    [Description("This event is fired for each message part when FetchMessageInfo is called.")]
    public event System.EventHandler<ImapMessagePartEventArgs> OnMessagePart;
    #endregion

    /// <summary>
    /// Stays null unless set elsewhere. While it is null, every Fire method calls handlers directly
    /// on the thread that raised the event.
    /// </summary>
    private SynchronizationContext invoker = null;
  }

}
