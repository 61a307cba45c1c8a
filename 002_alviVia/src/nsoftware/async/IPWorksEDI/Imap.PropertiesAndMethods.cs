/*
 * Exposes the IMAP component's public properties and task-returning operations, each of which
 * forwards to the shared `obj` field. Every accessor and operation catches alviVia.Jqo and
 * rethrows it wrapped in IPWorksEDIImapException, so callers see one exception type from this
 * layer, while any other exception passes through unchanged. Certificate properties convert
 * between Certificate and alviVia.No and map null to null in both directions. Enum properties
 * cross the boundary as plain ints. The async methods do their work synchronously on the calling
 * thread and then complete a TaskCompletionSource, which a cancellation token can cancel first.
 */
namespace nsoftware.@async.IPWorksEDI{
	using alviVia;
    using System.ComponentModel;
    using System;

	public partial class Imap : System.ComponentModel.Component, alviVia.ae, alviVia.oC{
#region Properties
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Browsable(false)]
    [Description("This property includes the collection of messages retrieved by FetchMessageInfo .")]
		public MessageInfoList MessageInfo {
		  get {
		  try{
		    // A new MessageInfoList wrapper is constructed on every read, so two reads return
		    // distinct objects; keep the reference while iterating instead of re-reading the
		    // property inside a loop.
		    return new MessageInfoList(this.obj.YA(), true);
		  }catch(alviVia.Jqo err){
		    // Only alviVia.Jqo is translated, and the original is handed to the
		    // IPWorksEDIImapException constructor; every other exception type escapes unchanged.
		    // All accessors below repeat this pattern.
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the unique message identifier of the message being replied to.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string MessageInReplyTo {
		  get {
		  try{
		    return this.obj.ot();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the globally unique identifier of the message.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string MessageNetId {
		  get {
		  try{
		    return this.obj.oR();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes a collection of message parts collected by FetchMessageInfo .")]
    [Browsable(false)]
		public MessagePartList MessageParts {
		  get {
		  try{
		    // As with MessageInfo, each read builds a fresh MessagePartList wrapper around
		    // whatever `obj` returns at that moment.
		    return new MessagePartList(this.obj.Yb(), true);
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes a collection of recipients for the current message.")]
    [Browsable(false)]
		public MessageRecipientList MessageRecipients {
		  get {
		  try{
		    // Each read builds a fresh MessageRecipientList wrapper, so a reference taken earlier
		    // is a separate object from one taken after later operations.
		    return new MessageRecipientList(this.obj.YQ(), true);
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the email addresses to which replies to the message should be sent.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string MessageReplyTo {
		  get {
		  try{
		    return this.obj.oL();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the address of the sender of the message.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string MessageSender {
		  get {
		  try{
		    return this.obj.oj();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [Category("IMAP")]
    [Description("This property includes the set of messages to operate on.")]
    [Browsable(true)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [DefaultValue("")]
		public string MessageSet {
		  get {
		  try{
		    return this.obj.ok();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          // The value goes straight to `obj` with no null or format check in this layer; any
          // rejection surfaces as the wrapped exception.
          this.obj.Bm(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the size of the selected message.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue(0L)]
		public long MessageSize {
		  get {
		  try{
		    return this.obj.oE();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the subject of the message.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string MessageSubject {
		  get {
		  try{
		    return this.obj.ow();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the body of the retrieved message.")]
    [Browsable(false)]
    [DefaultValue("")]
		public string MessageText {
		  get {
		  try{
		    return this.obj.oQ();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.Bd(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property indicates whether or not the component should overwrite files during transfer.")]
    [Browsable(true)]
    [DefaultValue(false)]
		public bool Overwrite {
		  get {
		  try{
		    return this.obj.ob();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.Bt(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the password to be used to authenticate to the MailServer .")]
    [Browsable(true)]
    [DefaultValue("")]
		public string Password {
		  get {
		  try{
		    return this.obj.od();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.Bs(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("When set to True, the message Seen flag is not changed during reading.")]
    [Browsable(false)]
    [DefaultValue(false)]
		public bool PeekMode {
		  get {
		  try{
		    return this.obj.YL();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.BA(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the number of new messages in the Mailbox .")]
    [Browsable(true)]
    [ReadOnly(true)]
    [DefaultValue(0)]
		public int RecentMessageCount {
		  get {
		  try{
		    return this.obj.og();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property sorts criteria to use for message retrieval operations.")]
    [Browsable(true)]
    [DefaultValue("")]
		public string SortCriteria {
		  get {
		  try{
		    return this.obj.on();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.Be(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("Instructs the component to unconditionally accept the server certificate that matches the supplied certificate.")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Browsable(true)]
		public Certificate SSLAcceptServerCert {
		  get {
		    try{
          alviVia.No cert = this.obj.bZ();
          // A null alviVia.No becomes a null Certificate rather than a wrapper around null, so
          // callers can test the property against null.
          return  cert != null ? new Certificate(cert) : null;
		    }catch(alviVia.Jqo err){
		      throw new IPWorksEDIImapException(err);
		    }
      }
      set{
        try{
          // Unwrap hands the underlying alviVia.No to `obj`; assigning null passes null through.
          this.obj.bb(value != null ? value.Unwrap() : null);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLAcceptServerCert() {
      // Calls the getter, which goes through `obj` and the exception wrapping, so this check can
      // throw IPWorksEDIImapException during serialization.
      return this.SSLAcceptServerCert != null;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("The certificate to be used during SSL negotiation.")]
    [Editor("nsoftware.async.IPWorksEDI.CertificateUITypeEditor, nsoftware.IPWorksEDI.Design, Version=22.0.0.0, Culture=neutral, PublicKeyToken=cdc168f89cffe9cf", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    [Browsable(true)]
		public Certificate SSLCert {
		  get {
		    try{
          alviVia.No cert = this.obj.As();
          // Same null mapping as SSLAcceptServerCert, applied to the certificate read from
          // `obj.As`.
          return  cert != null ? new Certificate(cert) : null;
		    }catch(alviVia.Jqo err){
		      throw new IPWorksEDIImapException(err);
		    }
      }
      set{
        try{
          this.obj.bA(value != null ? value.Unwrap() : null);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLCert() {
      // Persists SSLCert only when a certificate is present; a null certificate is omitted from
      // generated code.
      return this.SSLCert != null;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("Whether TLS/SSL is enabled.")]
    [Browsable(false)]
    [DefaultValue(false)]
		public bool SSLEnabled {
		  get {
		  try{
		    return this.obj.Fs();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.DD(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This specifies the SSL/TLS implementation to use.")]
    [Browsable(true)]
    [DefaultValue(ImapSSLProviders.sslpAutomatic)]
    
		public ImapSSLProviders SSLProvider {
		  get {
		  try{
		    // Casting an int to an enum never validates in C#, so an int with no matching member
		    // comes back as an unnamed ImapSSLProviders value instead of throwing.
		    return (ImapSSLProviders) this.obj.Fz();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          // The enum is sent as its underlying int; the same unchecked cast applies in this
          // direction.
          this.obj.Da((int)value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
    [Category("IMAP")]
    [Description("The server certificate for the last established connection.")]
    [ReadOnly(true)]
    [Browsable(true)]
		public Certificate SSLServerCert {
		  get {
		    try{
          alviVia.No cert = this.obj.Ab();
          return  cert != null ? new Certificate(cert) : null;
		    }catch(alviVia.Jqo err){
		      throw new IPWorksEDIImapException(err);
		    }
      }
		}
    [EditorBrowsable(EditorBrowsableState.Never)]
    private bool ShouldSerializeSSLServerCert() {
      // Always false, so the server certificate is never written into generated code, whether or
      // not one is present, and `obj` is not queried during serialization.
      return false;
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("Determines how the component starts the SSL negotiation.")]
    [Browsable(true)]
    [DefaultValue(ImapSSLStartModes.sslNone)]
		public ImapSSLStartModes SSLStartMode {
		  get {
		  try{
		    // Same unchecked int-to-enum cast as SSLProvider; DefaultValue(sslNone) means only a
		    // different start mode is persisted.
		    return (ImapSSLStartModes) this.obj.bp();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.bc((int)value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the byte index of the position where the transfer should start.")]
    [Browsable(false)]
    [DefaultValue(0L)]
		public long StartByte {
		  get {
		  try{
		    return this.obj.Yj();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.BB(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("A timeout for the component.")]
    [Browsable(true)]
    [DefaultValue(60)]
		public int Timeout {
		  get {
		  try{
		    // The getter casts `obj` to alviVia.Md before reading, while the setter calls `cv`
		    // directly on `obj`; both go through the same exception translation.
		    return ((alviVia.Md)this.obj).k();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.cv(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("If True, this property indicates whether permanent message identifiers are used instead of the default temporary identifiers.")]
    [Browsable(false)]
    [DefaultValue(false)]
		public bool UIDMode {
		  get {
		  try{
		    return this.obj.oM();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.BW(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("IMAP")]
    [Description("This property includes the UIDValidity parameter sent from the server in response to SelectMailbox command.")]
    [Browsable(false)]
    [ReadOnly(true)]
    [DefaultValue("")]
		public string UIDValidity {
		  get {
		  try{
		    return this.obj.oZ();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
		}
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
    [Category("IMAP")]
    [Description("This property includes the username used to authenticate to the MailServer .")]
    [Browsable(true)]
    [DefaultValue("")]
		public string User {
		  get {
		  try{
		    return this.obj.Uh();
		  }catch(alviVia.Jqo err){
		    throw new IPWorksEDIImapException(err);
		  }
      }
      set{
        try{
          this.obj.Br(value);
        }catch(alviVia.Jqo err){
          throw new IPWorksEDIImapException(err);
        }
      }
		}
#endregion

        /// <summary>
        ///  Connects to the mail server.
        ///  <para> Use Connect to connect to the server specified in MailServer .</para>
        /// </summary>
        public System.Threading.Tasks.Task Connect() {
          // Passes CancellationToken.None, whose Register returns an empty registration whose
          // callback never runs, so the returned task can only succeed or fault.
          return this.Connect(System.Threading.CancellationToken.None);
        }
        /// <summary>
        /// No await precedes the work, so the whole method body runs synchronously on the caller's
        /// thread; by the time this method returns, its Task is already finished.
        /// </summary>
        public async System.Threading.Tasks.Task Connect(System.Threading.CancellationToken cancellationToken) {
          // The int result type carries no data; only the completion state matters, and the 0 set
          // later is never read.
          System.Threading.Tasks.TaskCompletionSource<int> task = new System.Threading.Tasks.TaskCompletionSource<int>();
          // useSynchronizationContext: false runs the callback on whichever thread calls Cancel.
          // If the token is already canceled, Register runs the callback at once, so the task is
          // canceled even though the call below still executes.
          using (cancellationToken.Register(() => { task.TrySetCanceled(); }, useSynchronizationContext: false)) {
            try{
            // This blocking call is not interrupted by the token; cancellation can only change how
            // the awaited task ends.
            this.obj.eE();
            } catch(alviVia.Jqo err){
              // Thrown straight out of the async method, so the returned Task faults with
              // IPWorksEDIImapException and the local TaskCompletionSource is left unset and never
              // awaited.
              throw new IPWorksEDIImapException(err);
            } catch(Exception e){
              // The exception is recorded on the TaskCompletionSource first; the `throw;` that
              // follows keeps the original stack, and that rethrow is what faults the returned
              // Task.
              task.TrySetException(e);
              throw;
            }
            // TrySetResult returns false if cancellation already won. For example, if the token is
            // canceled while the call runs, the call still finishes, but this has no effect and
            // the await below throws TaskCanceledException.
            task.TrySetResult(0);
          }
          // The registration is disposed before this await, so a cancellation after the call
          // returns is ignored; the awaited task is already completed or canceled, so execution
          // continues without yielding.
          await task.Task;
        }

        /// <summary>
        ///  Copies a named message set from the currently selected mailbox to a specified mailbox.
        ///  <para> Use CopyToMailbox to copy the message set specified in the MessageSet property to the mailbox specified in the Mailbox property.</para>
        /// </summary>
        public System.Threading.Tasks.Task CopyToMailbox() {
          // Forwards with CancellationToken.None, so this overload cannot end as canceled.
          return this.CopyToMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Creates the specified mailbox.
        ///  <para> Use CreateMailbox to create a new mailbox specified in Mailbox .</para>
        /// </summary>
        public System.Threading.Tasks.Task CreateMailbox() {
          return this.CreateMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Deletes and purges messages from the currently selected mailbox.
        ///  <para> Use DeleteFromMailbox to delete messages specified in the MessageSet property from the selected mailbox.</para>
        /// </summary>
        public System.Threading.Tasks.Task DeleteFromMailbox() {
          return this.DeleteFromMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Deletes a mailbox from the current mail server.
        ///  <para> Use DeleteMailbox to delete the mailbox specified in the Mailbox property.</para>
        /// </summary>
        public System.Threading.Tasks.Task DeleteMailbox() {
          return this.DeleteMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Deletes an access control list from a mailbox.
        ///  <para> Use DeleteMailboxACL to delete an ACL from the mailbox specified in Mailbox .</para>
        /// </summary>
        /// <param name="user">Username that privileges are granted to. </param>
        public System.Threading.Tasks.Task DeleteMailboxACL(string user) {
          // The user argument goes through unchanged, without null or empty checks at this level.
          return this.DeleteMailboxACL(user, System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Disconnects from the mailbox and mail server.
        ///  <para> Use Disconnect to disconnect from the server if the component is connected. </para>
        /// </summary>
        public System.Threading.Tasks.Task Disconnect() {
          return this.Disconnect(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Processes events from the internal message queue.
        /// </summary>
        public System.Threading.Tasks.Task DoEvents() {
          // Same forwarding to the token-taking overload with CancellationToken.None.
          return this.DoEvents(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Select the specified mailbox as readonly.
        ///  <para> Use ExamineMailbox to select the specified Mailbox as readonly.</para>
        /// </summary>
        public System.Threading.Tasks.Task ExamineMailbox() {
          return this.ExamineMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Expunge messages marked as Deleted .
        ///  <para> Use ExpungeMailbox to remove from the mail server all messages currently marked as Deleted .</para>
        /// </summary>
        public System.Threading.Tasks.Task ExpungeMailbox() {
          return this.ExpungeMailbox(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Fetches one or more messages headers.
        ///  <para> Use FetchMessageHeaders to fetch one or more messages header.</para>
        /// </summary>
        public System.Threading.Tasks.Task FetchMessageHeaders() {
          return this.FetchMessageHeaders(System.Threading.CancellationToken.None);
        }
        /// <summary>
        ///  Fetches information about for one or more messages.
        ///  <para> Use FetchMessageInfo to retrieve information about messages on the server.</para>
        /// </summary>
        public System.Threading.Tasks.Task FetchMessageInfo() {
          return this.FetchMessageInfo(System.Threading.CancellationToken.None);
        }
        /// <summary>
        /// Same synchronous-then-complete pattern as Connect, wrapping `obj.eQ`.
        /// </summary>
        public async System.Threading.Tasks.Task FetchMessageInfo(System.Threading.CancellationToken cancellationToken) {
          System.Threading.Tasks.TaskCompletionSource<int> task = new System.Threading.Tasks.TaskCompletionSource<int>();
          using (cancellationToken.Register(() => { task.TrySetCanceled(); }, useSynchronizationContext: false)) {
            try{
            // Runs to completion on the calling thread, and only afterwards is the cancellation
            // state checked by the await.
            this.obj.eQ();
            } catch(alviVia.Jqo err){
              throw new IPWorksEDIImapException(err);
            } catch(Exception e){
              task.TrySetException(e);
              throw;
            }
            task.TrySetResult(0);
          }
          await task.Task;
        }

        /// <summary>
        ///  Fetches a specified or unspecified message part from the server.
        ///  <para> Use FetchMessagePart to fetch the message part specified in PartId .</para>
        /// </summary>
        /// <param name="partId">Part to retrieve from the server. </param>
        public System.Threading.Tasks.Task FetchMessagePart(string partId) {
          return this.FetchMessagePart(partId, System.Threading.CancellationToken.None);
        }
        /// <summary>
        /// partId is passed to `obj.eR` as is; a null or empty value is not rejected here, so any
        /// rejection comes from `obj` as the wrapped exception.
        /// </summary>
        public async System.Threading.Tasks.Task FetchMessagePart(string partId, System.Threading.CancellationToken cancellationToken) {
          System.Threading.Tasks.TaskCompletionSource<int> task = new System.Threading.Tasks.TaskCompletionSource<int>();
          using (cancellationToken.Register(() => { task.TrySetCanceled(); }, useSynchronizationContext: false)) {
            try{
            this.obj.eR(partId);
            } catch(alviVia.Jqo err){
              throw new IPWorksEDIImapException(err);
            } catch(Exception e){
              task.TrySetException(e);
              throw;
            }
            // As in Connect, this has no effect when the token was canceled first, and the await
            // then throws even though the part was fetched.
            task.TrySetResult(0);
          }
          // Awaits a task already finished by this point, so the caller resumes without yielding.
          await task.Task;
        }
    }
}
