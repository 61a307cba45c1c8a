/*
 * Event dispatch and the property surface of the Imap component. Each Fire method takes the values
 * for one event and copies them into the matching event-args object, adds the charset read from
 * obj, and passes it to the subscribed handlers. Handlers run directly on the calling thread or,
 * when InvokeThrough holds a SynchronizationContext other than the current one, through
 * InvokeEvent, which posts the call and blocks until it has run. Each event's add and remove
 * accessors update its handler field with a lock-free compare-and-swap loop. A handler exception
 * is wrapped as an error with code -1, raised through the error event by ReportEventError, and
 * then passed to obj.
 */
#pragma warning disable 1591
#pragma warning disable 0219
#pragma warning disable 0168
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using Microsoft.Win32;

namespace nsoftware.@async.IPWorksEDI {

using alviVia;
using ErrorException = alviVia.Jqo;

    public partial class Imap : System.ComponentModel.Component, alviVia.oC, alviVia.ae {
 #region Event Handling

 #region MessagePart Event handling
    /// <summary>
    /// Raises MessagePart with the nine values copied into ImapMessagePartEventArgs exactly as
    /// given. Nothing is validated or converted, so a null string argument reaches handlers as
    /// null. The EditorBrowsable attribute hides this public method from IntelliSense but does not
    /// stop it being called.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition) {
    // With no subscriber the method returns before it builds the args or reads the charset, so
    // firing an event nobody watches costs only this check.
    if (qtp == null) return;
    ImapMessagePartEventArgs e = new ImapMessagePartEventArgs();
    // The charset comes from the same ((alviVia.JY)obj).j() call that the Message property passes
    // to its string conversions, so event args and Message use one charset value.
    e.Charset = ((alviVia.JY)this.obj).j();
    e._PartId = partId;
    e._Size = size;
    e._ContentType = contentType;
    e._Filename = filename;
    e._ContentEncoding = contentEncoding;
    e._Parameters = parameters;
    e._MultipartMode = multipartMode;
    e._ContentId = contentId;
    e._ContentDisposition = contentDisposition;
    try {
      // Handlers are marshalled only when InvokeThrough is set and is not the firing thread's
      // current context. A thread already running under that context calls the handlers directly
      // instead of posting to its own context and then waiting on it.
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        InvokeEvent(qtp, e);
      } else {
          // A direct call runs every handler in the multicast list synchronously, in subscription
          // order. The first handler that throws stops the remaining ones and lands in the catch
          // below.
          this.qtp(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the MessagePart event handler: " + err.Message);
        // ReportEventError calls the error handler directly on this thread, not through
        // InvokeThrough. For a handler that threw with message "boom", the error handler receives
        // code -1 and the text "An unhandled error occurred in the MessagePart event handler:
        // boom".
        ReportEventError(ce);
        // After the error event has been raised, the same wrapped exception is handed to obj.
        this.obj.N(ce);
    }
    }
 #endregion

 #region PITrail Event handling
    /// <summary>
    /// Subscription needs no lock. The accessor reads qtq, builds a new combined delegate, and
    /// publishes it with CompareExchange only if qtq still holds the delegate it read.
    /// </summary>
    [System.ComponentModel.Description("This event traces the commands sent to the mail server, and the respective replies.")]
    public event EventHandler<ImapPITrailEventArgs> OnPITrail {
      add{
        EventHandler<ImapPITrailEventArgs> handler = this.qtq;
        EventHandler<ImapPITrailEventArgs> wrappedHandler;
        // If another thread changed qtq between the read and the swap, CompareExchange returns
        // that newer value, which differs from wrappedHandler, so the loop retries on top of it.
        // Example: threads A and B both read null; A swaps in its handler first; B's swap fails,
        // returns A's handler, and B retries by combining its handler with A's, so neither
        // subscription is lost.
        do {
          wrappedHandler = handler;
          // Delegates are immutable, so Combine produces a new instance and a Fire call already
          // holding the old list is unaffected. Combining a null value returns the existing list
          // unchanged.
          EventHandler<ImapPITrailEventArgs> newHandler = (EventHandler<ImapPITrailEventArgs>) Delegate.Combine(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtq, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
      remove{
        EventHandler<ImapPITrailEventArgs> handler = this.qtq;
        EventHandler<ImapPITrailEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          // Remove takes off the last occurrence of value. Removing a handler that was never added
          // returns the same list, so the swap succeeds with no change. Removing the only handler
          // leaves qtq null, which makes FirePITrail return early.
          EventHandler<ImapPITrailEventArgs> newHandler = (EventHandler<ImapPITrailEventArgs>) Delegate.Remove(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtq, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
    }
    /// <summary>
    /// Raises PITrail with the direction code and message text passed through unchanged. It uses
    /// the same early return, dispatch choice and error path as FireMessagePart.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FirePITrail(int direction, string message) {
    if (qtq == null) return;
    ImapPITrailEventArgs e = new ImapPITrailEventArgs();
    e.Charset = ((alviVia.JY)this.obj).j();
    e._Direction = direction;
    e._Message = message;
    try {
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        InvokeEvent(qtq, e);
      } else {
          this.qtq(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the PITrail event handler: " + err.Message);
        ReportEventError(ce);
        this.obj.N(ce);
    }
    }
 #endregion

 #region SSLServerAuthentication Event handling
    /// <summary>
    /// Uses the same compare-and-swap subscription as OnPITrail, here on the qtr field.
    /// </summary>
    [System.ComponentModel.Description("Fired after the server presents its certificate to the client.")]
    public event EventHandler<ImapSSLServerAuthenticationEventArgs> OnSSLServerAuthentication {
      add{
        EventHandler<ImapSSLServerAuthenticationEventArgs> handler = this.qtr;
        EventHandler<ImapSSLServerAuthenticationEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapSSLServerAuthenticationEventArgs> newHandler = (EventHandler<ImapSSLServerAuthenticationEventArgs>) Delegate.Combine(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtr, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
      remove{
        EventHandler<ImapSSLServerAuthenticationEventArgs> handler = this.qtr;
        EventHandler<ImapSSLServerAuthenticationEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapSSLServerAuthenticationEventArgs> newHandler = (EventHandler<ImapSSLServerAuthenticationEventArgs>) Delegate.Remove(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtr, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
    }
    /// <summary>
    /// accept works as a one-element in-out slot. Its first element seeds e._Accept, and after the
    /// handlers run it receives whatever value they left there. With no subscriber, the early
    /// return leaves accept untouched. Otherwise accept must be non-null with at least one element,
    /// or the read below throws before the try block is entered.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
    if (qtr == null) return;
    ImapSSLServerAuthenticationEventArgs e = new ImapSSLServerAuthenticationEventArgs();
    e.Charset = ((alviVia.JY)this.obj).j();
    // The certificate bytes are stored by reference, so a handler sees the caller's own array.
    e._CertEncodedB = certEncoded;
    e._CertSubject = certSubject;
    e._CertIssuer = certIssuer;
    e._Status = status;
    e._Accept = accept[0];
    try {
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        // InvokeEvent returns only after the posted handlers have finished, so the accept value
        // copied back below is final even on the marshalled path.
        InvokeEvent(qtr, e);
      } else {
          this.qtr(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the SSLServerAuthentication event handler: " + err.Message);
        ReportEventError(ce);
        this.obj.N(ce);
    }
 // This runs after the catch as well, so a handler's choice is kept even if it then throws.
 // Example: accept[0] arrives false; a handler sets the args' accept value to true and then
 // throws; the error is reported and accept[0] is still true on return.
 accept[0] = e._Accept;
    }
 #endregion

 #region SSLStatus Event handling
    /// <summary>
    /// Same lock-free add and remove loops as OnPITrail, on qts.
    /// </summary>
    [System.ComponentModel.Description("Shows the progress of the secure connection.")]
    public event EventHandler<ImapSSLStatusEventArgs> OnSSLStatus {
      add{
        EventHandler<ImapSSLStatusEventArgs> handler = this.qts;
        EventHandler<ImapSSLStatusEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapSSLStatusEventArgs> newHandler = (EventHandler<ImapSSLStatusEventArgs>) Delegate.Combine(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qts, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
      remove{
        EventHandler<ImapSSLStatusEventArgs> handler = this.qts;
        EventHandler<ImapSSLStatusEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapSSLStatusEventArgs> newHandler = (EventHandler<ImapSSLStatusEventArgs>) Delegate.Remove(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qts, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
    }
    /// <summary>
    /// Raises SSLStatus with a single text message, using the shared dispatch and error path.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireSSLStatus(string message) {
    if (qts == null) return;
    ImapSSLStatusEventArgs e = new ImapSSLStatusEventArgs();
    e.Charset = ((alviVia.JY)this.obj).j();
    e._Message = message;
    try {
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        InvokeEvent(qts, e);
      } else {
          this.qts(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the SSLStatus event handler: " + err.Message);
        ReportEventError(ce);
        this.obj.N(ce);
    }
    }
 #endregion

 #region StartTransfer Event handling
    /// <summary>
    /// Same compare-and-swap subscription pattern, on qtt.
    /// </summary>
    [System.ComponentModel.Description("This event is fired when the message body or the part data start transferring.")]
    public event EventHandler<ImapStartTransferEventArgs> OnStartTransfer {
      add{
        EventHandler<ImapStartTransferEventArgs> handler = this.qtt;
        EventHandler<ImapStartTransferEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapStartTransferEventArgs> newHandler = (EventHandler<ImapStartTransferEventArgs>) Delegate.Combine(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtt, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
      remove{
        EventHandler<ImapStartTransferEventArgs> handler = this.qtt;
        EventHandler<ImapStartTransferEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapStartTransferEventArgs> newHandler = (EventHandler<ImapStartTransferEventArgs>) Delegate.Remove(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtt, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
    }
    /// <summary>
    /// Raises StartTransfer with only a direction code, which is passed through without a range
    /// check.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireStartTransfer(int direction) {
    if (qtt == null) return;
    ImapStartTransferEventArgs e = new ImapStartTransferEventArgs();
    e.Charset = ((alviVia.JY)this.obj).j();
    e._Direction = direction;
    try {
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        InvokeEvent(qtt, e);
      } else {
          this.qtt(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the StartTransfer event handler: " + err.Message);
        ReportEventError(ce);
        this.obj.N(ce);
    }
    }
 #endregion

 #region Transfer Event handling
    /// <summary>
    /// Same compare-and-swap subscription pattern, on qtu.
    /// </summary>
    [System.ComponentModel.Description("This event is fired while the message is transferred from the MailServer .")]
    public event EventHandler<ImapTransferEventArgs> OnTransfer {
      add{
        EventHandler<ImapTransferEventArgs> handler = this.qtu;
        EventHandler<ImapTransferEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapTransferEventArgs> newHandler = (EventHandler<ImapTransferEventArgs>) Delegate.Combine(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtu, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
      remove{
        EventHandler<ImapTransferEventArgs> handler = this.qtu;
        EventHandler<ImapTransferEventArgs> wrappedHandler;
        do {
          wrappedHandler = handler;
          EventHandler<ImapTransferEventArgs> newHandler = (EventHandler<ImapTransferEventArgs>) Delegate.Remove(wrappedHandler, value);
          handler = System.Threading.Interlocked.CompareExchange(ref this.qtu, newHandler, wrappedHandler);
        } while (handler != wrappedHandler);
      }
    }
    /// <summary>
    /// Raises Transfer with the byte count, percentage and text as given. This method neither
    /// computes nor clamps percentDone, so handlers see exactly what the caller supplied.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    public void FireTransfer(int direction, long bytesTransferred, int percentDone, string text) {
    if (qtu == null) return;
    ImapTransferEventArgs e = new ImapTransferEventArgs();
    e.Charset = ((alviVia.JY)this.obj).j();
    e._Direction = direction;
    e._BytesTransferred = bytesTransferred;
    e._PercentDone = percentDone;
    e._Text = text;
    try {
      if(invoker != null && !invoker.Equals(SynchronizationContext.Current)) { //do we have a delegate? Is it safe?
        InvokeEvent(qtu, e);
      } else {
          this.qtu(this, e);
      }
    }
    catch (Exception err) {
        // user code shouldn't throw an exception in this event.. Report it, and move on
        ErrorException ce = new ErrorException(err, -1, "An unhandled error occurred in the Transfer event handler: " + err.Message);
        ReportEventError(ce);
        this.obj.N(ce);
    }
    }

    /// <summary>
    /// Forwards only the code and message of ce to the error event through qtj, in a fresh
    /// ImapErrorEventArgs. It does nothing when no error handler is subscribed. The handler is
    /// called directly, on whichever thread fired the failing event.
    /// </summary>
    void ReportEventError(ErrorException ce) {
      if (qtj != null) {
        ImapErrorEventArgs e = new ImapErrorEventArgs();
        e._ErrorCode = ce.Code;
        e._Description = ce.Message;
        qtj(this, e);
      }
    }

    /// <summary>If set to a valid Control, all event calls are synchronized through it.</summary>		
    [System.ComponentModel.Description("If set to a valid Control, all event calls are synchronized through it.")]
    [System.ComponentModel.DefaultValue(null)]
    [System.ComponentModel.Browsable(true)]
    public SynchronizationContext InvokeThrough {
      get { return invoker; }
      // Setting null switches every event back to direct calls on the firing thread. Each Fire
      // method checks this value at the moment it fires.
      set { invoker = value; }
    }

    /// <summary>
    /// Turns the asynchronous Post into a synchronous call by blocking the firing thread until the
    /// posted handlers have run. That wait is what lets Fire methods read values back from the args
    /// afterwards, such as the accept flag. The whole exchange runs inside lock(syncObj).
    /// </summary>
    private void InvokeEvent(System.Delegate onEventDelegate, object onEventArgs)
    {
        lock(syncObj)
        {
            // Both locals are captured by the posted delegate, which writes them on the context's
            // thread. The loop below reads finished and the rethrow reads handlerError.
            bool finished = false;
            Exception handlerError = null;
            // The delegate passed to Post runs on the thread of the given context. finally sets
            // finished even when the handler throws, so the waiting loop always ends. An exception
            // thrown there is rethrown after the wait and reaches the catch in the fire method.
            invoker.Post(delegate(object x) {
                try
                {
                    // DynamicInvoke calls the handler list through reflection and wraps a
                    // handler's exception in TargetInvocationException. The catch unwraps it, so
                    // the exception rethrown later is the handler's own.
                    onEventDelegate.DynamicInvoke(new object[] {this, onEventArgs});
                }
                catch (System.Reflection.TargetInvocationException ex) { handlerError = ex.InnerException; }
                finally
                {
                    finished = true;
                }
            }, null);

            // The loop keeps calling alviVia.Jq.I with syncObj and 10 until the posted delegate
            // sets finished. The loop has no other exit, so if the context never runs posted work
            // the firing thread keeps waiting.
            while(!finished)
            {
              alviVia.Jq.I(syncObj, 10);
            }
            // Rethrowing on the firing thread is what lets the Fire method's catch build the error
            // report. For example, a handler throwing with message "x" becomes "An unhandled error
            // occurred in the ... event handler: x".
            if (handlerError != null) throw handlerError;
        }
    }
 #endregion
 #endregion

    /// <summary>
    /// Hidden from the property grid and from designer serialization, so it can only be set in
    /// code.
    /// </summary>
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("Gets or sets an object that can be used to synchronize access to this component.")]
    public object SyncRoot {
      // The getter reads through an alviVia.JY cast and the setter calls obj.T, so both sides of
      // the property go through obj.
      get { return ((alviVia.JY)obj).k(); }
      // The object passed in goes to obj unchanged; nothing is checked or stored on this side.
      set { obj.T(value); }
    }

    /// <summary>
    /// From this property on, each accessor wraps its call into obj so that an ErrorException
    /// surfaces as an IPWorksEDIImapException built from it. Other exception types pass through
    /// unchanged.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("This property includes the authentication mechanism to be used when connecting to the mail server.")]
    [System.ComponentModel.DefaultValue(ImapAuthMechanisms.amUserPassword)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public ImapAuthMechanisms AuthMechanism {
      get {
        try {
          // The int from the alviVia.Sz view of obj is cast to the enum without a range check. An
          // unrecognised number therefore comes back as an unnamed enum value rather than an
          // error.
          return (ImapAuthMechanisms) ((alviVia.Sz)obj).n();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          // Only the numeric value is passed on, so an int cast to ImapAuthMechanisms that matches
          // no member still reaches obj unchecked here.
          obj.KQ((int)value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("This property determines whether or not to automatically decode message parts.")]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public bool AutoDecodeParts {
      get {
        try {
          // The value is fetched from obj on each read; this class keeps no copy.
          return obj.oA();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.BP(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue(false)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    [System.ComponentModel.Description("This shows whether the component is connected.")]
    public bool Connected {
      get {
        try {
          // Read-only. With no setter, the connection state can only change through obj.
          return obj.Ay();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    /// <summary>
    /// DefaultValue attributes such as 0L here only tell the designer which value needs no
    /// serialization. They initialise nothing; the starting value is whatever obj reports.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue(0L)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    [System.ComponentModel.Description("This property includes the byte index of the position where the transfer should end.")]
    public long EndByte {
      get {
        try {
          return obj.Yk();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.Bl(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    [System.ComponentModel.Description("A set of properties related to firewall access.")]
    public Firewall Firewall {
      get {
        try {
          alviVia.hP ret = obj.tE();
          // A fresh Firewall wrapper is created around ret on every read, so two reads give
          // different objects and reference comparisons between them are false. A null from obj
          // yields null.
          return ret != null ? new Firewall(ret) : null;
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          // Unwrap hands obj the underlying object held by the wrapper, and null is passed through
          // as null.
          obj.DK(value != null ? value.Unwrap() : null);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    }
    /// <summary>
    /// Follows the designer convention of ShouldSerialize plus the property name, which the
    /// serializer finds by name through reflection. Firewall is written only when the getter
    /// returns non-null, so an error from that getter surfaces here as IPWorksEDIImapException.
    /// </summary>
    [System.ComponentModel.EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeFirewall() {
      return this.Firewall != null;
    }

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue(true)]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The current status of the component.")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public bool Idle {
      // Read-only. The DefaultValue of true only marks the state the designer treats as unchanged.
      get {
        try {
          return obj.UE();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The last reply from the server.")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public string LastReply {
      get {
        try {
          // The text is read from obj each time, so it reflects the newest reply rather than the
          // one current when a command began.
          return obj.S();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("This property includes the path to a local file for downloading the message body.")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public string LocalFile {
      get {
        try {
          return obj.g();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.QO(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("The name of the local host or user-assigned IP interface through which connections are initiated or accepted.")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public string LocalHost {
      get {
        try {
          return obj.AQ();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.bK(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    /// <summary>
    /// The designer default is "Inbox". The attribute assigns nothing; obj supplies the real
    /// initial value.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("This property includes the name of the mailbox selected on the server.")]
    [System.ComponentModel.DefaultValue("Inbox")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public string Mailbox {
      get {
        try {
          return obj.YE();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.BV(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("This property defines flags in the selected mailbox.")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MailboxFlags {
      get {
        try {
          return obj.Yw();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("The property includes the collection of mailboxes listed by the server.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public MailboxList MailboxList {
      get {
        try {
          // Each read builds a new MailboxList around obj.Yg(), passing true as the second
          // argument, whereas MessageHeaders passes false.
          return new MailboxList(obj.Yg(), true);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    /// <summary>
    /// 143 is the standard IMAP port. Like the other DefaultValue attributes, it affects only
    /// designer serialization.
    /// </summary>
    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue(143)]
    [System.ComponentModel.Description("This property includes the port of the IMAP server (default is 143).")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public int MailPort {
      get {
        try {
          return obj.YM();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.Bj(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [System.ComponentModel.Description("This property includes the name or address of the mail server (IMAP server).")]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public string MailServer {
      get {
        try {
          return obj.YZ();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.BN(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.Description("This property provides the raw message content.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public byte[] MessageB {
      get {
        try {
          // Returns the array obj hands back; no copy is made in this class.
          return obj.UQ();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          // The caller's array is cloned before it is stored, so later edits to that array do not
          // change the stored message. Null is passed through as null.
          obj.lU(value != null ? (byte[])value.Clone() : null);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("This property provides the raw message content.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string Message {
      get {
        try {
          // Message and MessageB share one store, since both read through UQ and write through lU,
          // so setting either replaces what the other returns. The string form is produced with
          // the same charset value the Fire methods put on event args.
          return alviVia.Joz.Y(obj.UQ(), ((alviVia.JY)obj).j());
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          // The text is turned into bytes with that same charset before storing, so reading
          // Message back yields this text under that charset.
          obj.lU(alviVia.Joz.j(value, ((alviVia.JY)obj).j()));
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    /// <summary>
    /// Passes value with the range given by offset and length to alviVia.JqY.S and stores the
    /// result through lU. That is the same setter MessageB and Message use, so the whole stored
    /// message is replaced, not just a region of it.
    /// </summary>
    public void SetMessage(byte[] value, int offset, int length) {
      try {
        obj.lU(alviVia.JqY.S(value, offset, length));
      } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
      }
    }


    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("This property includes the ContentEncoding of the selected message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageContentEncoding {
      get {
        try {
          return obj.oh();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("This property includes the ContentType of the message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageContentType {
      get {
        try {
          return obj.oY();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue(0)]
    [System.ComponentModel.Description("This property includes the total number of messages on the Mailbox .")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Browsable(true)]
    [System.ComponentModel.Category("IMAP")]
    public int MessageCount {
      get {
        try {
          // The count is read from obj on each access; this class caches nothing, so it changes
          // only as obj's state changes.
          return obj.oo();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("The property includes the time the message was created.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageDate {
      get {
        try {
          return obj.oU();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("This property includes the time the message was delivered to the mail server.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageDeliveryTime {
      get {
        try {
          return obj.oc();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("This property contains the flags of the current message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageFlags {
      // Unlike the neighbouring message fields, the flags can also be written, and the string goes
      // to obj as given.
      get {
        try {
          return obj.ox();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.BF(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("This property includes the address of the author of the message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageFrom {
      get {
        try {
          return obj.oV();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [System.ComponentModel.Description("This property includes the collection of RFC 822-encoded headers of the message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public HeaderList MessageHeaders {
      get {
        try {
          // Each read builds a new HeaderList around obj.os(), so a reference kept from an earlier
          // read is a different wrapper object from a later one.
          return new HeaderList(obj.os(), false);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.Description("This property includes the string version of the RFC 822-encoded headers in the message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageHeadersString {
      // This is the string view of the message headers; the setter passes the whole string to obj
      // in one call.
      get {
        try {
          return obj.oF();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
      set {
        try {
          obj.Bc(value);
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    } 

    [System.ComponentModel.DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [System.ComponentModel.DefaultValue("")]
    [System.ComponentModel.ReadOnly(true)]
    [System.ComponentModel.Description("This property includes the message identifier of the current message.")]
    [System.ComponentModel.Browsable(false)]
    [System.ComponentModel.Category("IMAP")]
    public string MessageId {
      // Read-only like the other message fields, and fetched from obj on every access.
      get {
        try {
          return obj.op();
        } catch(ErrorException e) {
          throw new IPWorksEDIImapException(e);
        }
      }
    }
  }

}
#pragma warning restore 1591
