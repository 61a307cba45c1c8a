/*
 * Runs SMTP work for an owning object. Callers set message, envelope and login fields, then call a
 * public entry point that passes an action code to D. D marks the object busy, connects and logs
 * in through ConnectAndLogin when the action needs it, and dispatches the action. It then
 * disconnects unless the connection was already up or the action was the connect action, and
 * rethrows any error it captured. L builds the header block from the fields, and SendMessage
 * writes the envelope commands, headers and body either to the server through cO or to
 * outputStream. Messages queued by w can later be replayed by o, which renames each file as it is
 * processed.
 */
using System;

namespace alviVia {
  internal class qJ : alviVia.Sz {
    protected internal static byte[] fuv = alviVia.JqY.UF("220");
    protected internal static byte[] fuw = alviVia.JqY.UF("250");
    protected internal static byte[] qzg = alviVia.JqY.UF("");
    /// <summary>
    /// Current action code, zero when idle. D refuses a new action while this is nonzero. The codes
    /// are: 1 connect, 2 disconnect, 3 MAIL send, 4 message reset, 5 EXPN, 6 VRFY, 7 SAML, 8 SOML,
    /// 9 SEND and 10 raw command.
    /// </summary>
    private int action = 0;
    
    /// <summary>
    /// Width handed to the header formatter while foldHeaders is true; oE turns negative values
    /// into zero.
    /// </summary>
    private int maxHeaderLength = 72;
    
    /// <summary>
    /// When true, SendHello tries EHLO first and falls back to HELO if EHLO throws anything.
    /// </summary>
    private bool useEhlo = true;
    
    /// <summary>
    /// When a RCPT TO fails, these flags decide by recipient kind whether the failure is rethrown
    /// or handed to d while the loop goes on. By default To and Cc failures stop the send and Bcc
    /// failures do not.
    /// </summary>
    private bool stopOnToErrors = true;
    
    private bool stopOnCcErrors = true;
    
    private bool stopOnBccErrors = false;
    
    private string from = "";
    
    private string replyTo = "";
    
    private string subject = "";
    
    private string otherHeaders = "";
    
    private string messageText = "";
    
    private string hello = "";
    
    /// <summary>
    /// Text sent as-is by action 10, set through B or oL.
    /// </summary>
    private string command = "";
    
    private string user = "";
    
    private string password = "";
    
    private string returnPath = "";
    
    /// <summary>
    /// When non-null, SendMessage writes its commands and data here instead of to the server, and D
    /// skips ConnectAndLogin for the send actions.
    /// </summary>
    private alviVia.JaJ outputStream = null;
    
    private bool keepQueue = false;
    
    /// <summary>
    /// Set by w when the queue target starts with "*"; while set, cO writes no command lines to the
    /// output stream.
    /// </summary>
    private bool queueToMemory = false;
    
    /// <summary>
    /// Encoded body cache. Null means Dl must encode messageText again on its next call.
    /// </summary>
    private byte[] messageBytes = alviVia.JY.bil;
    
    private string returnReceiptTo = "";
    
    private string dispositionNotificationTo = "";
    
    private int priority = 0;
    
    private int importance = 0;
    
    private int sensitivity = 0;
    
    private alviVia.aJ owner = null;
    
    /// <summary>
    /// "*" asks L to generate a Date header. generatedDate keeps the value made by L(true) so later
    /// L(false) calls show the same date.
    /// </summary>
    private string date = "*";
    
    private string generatedDate = "";
    
    /// <summary>
    /// "*" asks L to generate a Message-Id the same way, caching it in generatedMessageId.
    /// </summary>
    private string messageId = "*";
    
    private string generatedMessageId = "";
    
    private bool allowEmptyTo = false;
    
    /// <summary>
    /// Recipient entries. Their V() value 0, 1 or 2 marks To, Cc or Bcc: Dy, Db and DF read those
    /// kinds for the To, Cc and Bcc headers, and ov, on and oS write them.
    /// </summary>
    private alviVia.Joi recipients = new alviVia.Joi();
    
    private alviVia.Joi messageHeaders = new alviVia.Joi();
    
    /// <summary>
    /// Header block last built by L; F and the MessageHeadersString property return it.
    /// </summary>
    private string messageHeadersString = "";
    
    /// <summary>
    /// When false, FormatHeader passes int.MaxValue as the width instead of maxHeaderLength.
    /// </summary>
    private bool foldHeaders = true;
    
    /// <summary>
    /// Controls the RSET sent before each direct send and before each queued file.
    /// </summary>
    private bool sendRset = true;
    
    private string authorizationIdentity = "";
    
    /// <summary>
    /// Chooses the code GenerateMessageId passes to Nu.P. "md5" and "sha256" are recognised; any
    /// other value keeps the default code.
    /// </summary>
    private string messageIdAlgorithm = "SHA1";
    
    /// <summary>
    /// When true, L adds a Bcc header built from the Bcc recipients; otherwise Bcc addresses appear
    /// only in RCPT TO commands.
    /// </summary>
    private bool addBccHeader = false;
    
    /// <summary>
    /// Last buffer passed to x, returned by the TransferText property.
    /// </summary>
    protected internal byte[] fvy = alviVia.JY.bil;
    
    /// <summary>
    /// ab is kept as owner only when it is an aJ. Every Fire* override forwards to owner, so
    /// without it all events are dropped. Reset then sets every default.
    /// </summary>
    public qJ(object ab, object ac) : 
            base(ab, ac) {
      if ((ab is alviVia.aJ)) {
        this.owner = ((alviVia.aJ)(ab));
      }
      this.Reset();
    }
    
    public override async System.Threading.Tasks.Task U() {
      this.Reset();
    }
    
    /// <summary>
    /// Puts every field back to its initial value, applies the base settings, and clears the
    /// message fields through Kl. The default of 25 given to Dz is also written to base.p.
    /// </summary>
    private void Reset() {
      this.action = 0;
      this.maxHeaderLength = 72;
      this.useEhlo = true;
      this.stopOnToErrors = true;
      this.stopOnCcErrors = true;
      this.stopOnBccErrors = false;
      this.from = "";
      this.replyTo = "";
      this.subject = "";
      this.otherHeaders = "";
      this.messageText = "";
      this.hello = "";
      this.command = "";
      this.user = "";
      this.password = "";
      this.returnPath = "";
      this.outputStream = null;
      this.keepQueue = false;
      this.messageBytes = alviVia.JY.bil;
      this.returnReceiptTo = "";
      this.dispositionNotificationTo = "";
      this.priority = 0;
      this.importance = 0;
      this.sensitivity = 0;
      this.date = "*";
      this.generatedDate = "";
      this.messageId = "*";
      this.generatedMessageId = "";
      this.allowEmptyTo = false;
      this.recipients = new alviVia.Joi();
      this.messageHeaders = new alviVia.Joi();
      this.messageHeadersString = "";
      this.foldHeaders = true;
      this.sendRset = true;
      this.addBccHeader = false;
      this.authorizationIdentity = "";
      this.messageIdAlgorithm = "SHA1";
      this.JD(alviVia.JY.bin);
      this.QK(true);
      // A Jqo from either setter is ignored so that Reset still reaches Kl and the final
      // assignment.
      try {
        this.bl(4096);
        this.Dz(25);
      }
      catch (alviVia.Jqo ) {
      }
      this.Kl();
      base.p = 25;
    }
    
    public override void KQ(int ab) {
      if ((ab == 6)) {
        base.epi = true;
      }
      base.KQ(ab);
    }
    
    /// <summary>
    /// Property dispatcher. Each branch matches a name with mQ. When mx() is true it returns the
    /// current value as text; otherwise it stores the value carried by the request and returns "".
    /// Names not matched here go to base.U.
    /// </summary>
    protected internal override async System.Threading.Tasks.Task<string> U(alviVia.Jqu ab) {
      if (ab.mQ("KeepQueue")) {
        if (ab.mx()) {
          return this.keepQueue.ToString() ?? "";
        }
        else {
          this.keepQueue = ab.mh();
        }
      }
      else if (ab.mQ("MaxHeaderLength")) {
        if (ab.mx()) {
          return this.DC().ToString() ?? "";
        }
        else {
          this.oE(ab.mZ());
        }
      }
      else if (ab.mQ("AllowEmptyTo")) {
        if (ab.mx()) {
          return this.DT().ToString() ?? "";
        }
        else {
          this.of(ab.mh());
        }
      }
      else if (ab.mQ("Hello")) {
        if (ab.mx()) {
          return this.DE() ?? "";
        }
        else {
          this.ou(ab.mJ());
        }
      }
      else if (ab.mQ("StopOnBccErrors")) {
        if (ab.mx()) {
          return this.stopOnBccErrors.ToString() ?? "";
        }
        else {
          this.stopOnBccErrors = ab.mh();
        }
      }
      else if (ab.mQ("StopOnToErrors")) {
        if (ab.mx()) {
          return this.stopOnToErrors.ToString() ?? "";
        }
        else {
          this.stopOnToErrors = ab.mh();
        }
      }
      else if (ab.mQ("StopOnCcErrors")) {
        if (ab.mx()) {
          return this.stopOnCcErrors.ToString() ?? "";
        }
        else {
          this.stopOnCcErrors = ab.mh();
        }
      }
      else if (ab.mQ("OtherHeaders")) {
        if (ab.mx()) {
          return this.Ke();
        }
        else {
          this.oY(ab.mp());
        }
      }
      else if (ab.mQ("ReturnPath")) {
        if (ab.mx()) {
          return this.Dm();
        }
        else {
          this.oT(ab.mp());
        }
      }
      else if (ab.mQ("FoldHeaders")) {
        if (ab.mx()) {
          return this.foldHeaders.ToString() ?? "";
        }
        else {
          this.foldHeaders = ab.mh();
        }
      }
      else if (ab.mQ("AuthorizationIdentity")) {
        if (ab.mx()) {
          return this.authorizationIdentity ?? "";
        }
        else {
          this.authorizationIdentity = ab.mJ();
        }
      }
      else if (ab.mQ("MessageIdAlgorithm")) {
        if (ab.mx()) {
          return this.messageIdAlgorithm;
        }
        else {
          this.messageIdAlgorithm = ab.mJ();
        }
      }
      else if (ab.mQ("SendRSET")) {
        if (ab.mx()) {
          return this.sendRset.ToString() ?? "";
        }
        else {
          this.sendRset = ab.mh();
        }
      }
      else if ((ab.mQ("MessageHeadersString") && ab.mx())) {
        return this.F();
      }
      else if ((ab.mQ("TransferText") && ab.mx())) {
        return alviVia.JqY.Uj(this.fvy);
      }
      else if (ab.mQ("AddBCcHeader")) {
        if (ab.mx()) {
          return this.addBccHeader.ToString() ?? "";
        }
        else {
          this.addBccHeader = ab.mh();
        }
      }
      else {
        return await base.U(ab);
      }
      return "";
    }
    
    public override async System.Threading.Tasks.Task AA() {
      await this.D(1);
    }
    
    public override async System.Threading.Tasks.Task AW() {
      await this.D(2);
    }
    
    /// <summary>
    /// Replaces all recipients with the single address ab and runs the EXPN action. Each reply line
    /// is forwarded through mo by cO.
    /// </summary>
    public async System.Threading.Tasks.Task a(string ab) {
      this.recipients.Clear();
      this.recipients.Add(new alviVia.Cv("", ab, "", 0));
      await this.D(5);
    }
    
    /// <summary>
    /// Replays every queued file chosen by the qe filter over one connection, and returns without
    /// connecting when none match. A missing directory raises Jqo 202.
    /// </summary>
    public async System.Threading.Tasks.Task o(string ab) {
      alviVia.Jox queueDir = new alviVia.Jox(ab);
      ab = queueDir.fX();
      if (!queueDir.j()) {
        string message = ("Could not find QueueDir \"" 
                    + (ab + "\"."));
        throw new alviVia.Jqo(202, message);
      }
      string[] files = queueDir.S(new alviVia.qe());
      if ((files.Length == 0)) {
        return;
      }
      // The first failing file ends the loop. The error is captured so that ForceDisconnect and
      // V() still run, then rethrown with its original stack trace.
      System.Exception error = null;
      try {
        await this.ConnectAndLogin();
        int i = 0;
        while ((i < files.Length)) {
          await this.SendQueuedFile(ab, files[i]);
          i = (i + 1);
        }
      }
      catch (System.Exception e) {
        error = e;
      }
      await this.ForceDisconnect();
      ((alviVia.JY)this).V();
      if ((error != null)) {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
      }
    }
    
    /// <summary>
    /// Renames the queued file to baseName.sending first, then reads it. Each line up to an empty
    /// line or "DATA" is sent as a command, the rest of the file is streamed as data, and R(null)
    /// runs cO's reply loop for the final answer. The finally block then renames or deletes the
    /// file according to the outcome.
    /// </summary>
    private async System.Threading.Tasks.Task SendQueuedFile(string ab, string ac) {
      this.bO();
      alviVia.Jox file = null;
      alviVia.Jag reader = null;
      // Adds Jox.ff() when the directory lacks it, so that directory plus file name form one path.
      if (!ab.EndsWith(alviVia.Jox.ff(), System.StringComparison.Ordinal)) {
        ab = (ab + alviVia.Jox.ff());
      }
      string path = (ab + ac);
      // baseName is the path up to its last '.', so "q/m1.queued" gives "q/m1", and the status
      // suffixes replace the extension.
      string baseName = alviVia.JqY.UO(path, 0, path.LastIndexOf(".", System.StringComparison.Ordinal));
      bool sent = false;
      try {
        try {
          file = new alviVia.Jox(path);
          if (!file.D(new alviVia.Jox((baseName + ".sending")))) {
            throw new alviVia.Jqo(306, ("Could not create file \"" 
                            + (baseName + ".sending\".")));
          }
          file = new alviVia.Jox((baseName + ".sending"));
          reader = new alviVia.Jag(file.fX(), "r");
          if (this.sendRset) {
            await this.R("RSET");
          }
          string line = "";
          while (((line = reader.C()).Length > 0)) {
            await this.R(line);
            if (line.Equals("DATA")) {
              break;
            }
          }
          // Hr() sets the read buffer size; zero means 65536 bytes.
          byte[] buffer = new byte[((this.Hr() == 0) 
                      ? 65536
                      : this.Hr())];
          int count = 0;
          this.FireStartTransfer(0);
          while (((count = await reader.D(buffer, 0, buffer.Length)) > 0)) {
            await this.P(buffer, 0, count, 2);
          }
          this.FireEndTransfer(0);
          await this.R(null);
          sent = true;
        }
        catch (System.IO.IOException) {
          throw new alviVia.Jqo(305, "Could not read file.");
        }
      }
      finally {
        try {
          if ((reader != null)) {
            reader.k();
          }
        }
        catch (System.IO.IOException) {
        }
        if (sent) {
          if (this.keepQueue) {
            if (!file.D(new alviVia.Jox((baseName + ".sent")))) {
              throw new alviVia.Jqo(306, ("Could not create file \"" 
                                + (baseName + ".sent\".")));
            }
          }
          else if (!file.M()) {
            throw new alviVia.Jqo(304, ("Could not delete file \"" 
                              + (baseName + ".sending\".")));
          }
        }
        else if (!file.D(new alviVia.Jox((baseName + ".failed")))) {
          throw new alviVia.Jqo(306, ("Could not create file \"" 
                            + (baseName + ".failed\".")));
        }
      }
    }
    
    /// <summary>
    /// Generates the message without a server through the send action (KI) and outputStream. With a
    /// target starting with "*", the output goes to memory and the method returns it as text
    /// decoded by JqY.Ke with bit.mf().
    /// </summary>
    public async System.Threading.Tasks.Task<string> w(string ab) {
      this.queueToMemory = ((ab != null) 
                  && ab.StartsWith("*", System.StringComparison.Ordinal));
      if (this.queueToMemory) {
        alviVia.Jae memory = new alviVia.Jae();
        byte[] data = null;
        try {
          this.CloseOutput();
          this.outputStream = memory;
          await this.KI();
          data = memory.i();
        }
        finally {
          this.CloseOutput();
        }
        return alviVia.JqY.Ke(data, this.bit.mf());
      }
      // File mode: the message is written to ab, then the file is renamed to baseName.queued. If
      // that rename fails, baseName_0.queued, baseName_1.queued and so on are tried, up to 10000
      // times. The returned name is the one from the last attempt.
      alviVia.Jox file = alviVia.Jox.H(ab);
      string path = file.fX();
      try {
        this.OpenOutputFile(path);
        await this.KI();
      }
      finally {
        this.CloseOutput();
      }
      string baseName = alviVia.JqY.UO(path, 0, path.LastIndexOf(".", System.StringComparison.Ordinal));
      int n = 0;
      while ((!(file.D(new alviVia.Jox((baseName + ".queued")))) 
                  && (n < 10000))) {
        baseName = (alviVia.JqY.UO(path, 0, path.LastIndexOf(".", System.StringComparison.Ordinal)) 
                    + ("_" 
                    + n.ToString()));
        n = (n + 1);
      }
      return (baseName + ".queued");
    }
    
    /// <summary>
    /// Runs action 4, which clears the message fields through Kl.
    /// </summary>
    public async System.Threading.Tasks.Task D() {
      await this.D(4);
    }
    
    /// <summary>
    /// Runs action 3, a MAIL FROM send; w also calls it to write queue files.
    /// </summary>
    public virtual async System.Threading.Tasks.Task KI() {
      await this.D(3);
    }
    
    /// <summary>
    /// H, i and g run actions 7, 9 and 8, which send with SAML, SEND and SOML in place of MAIL.
    /// </summary>
    public async System.Threading.Tasks.Task H() {
      await this.D(7);
    }
    
    public async System.Threading.Tasks.Task i() {
      await this.D(9);
    }
    
    public async System.Threading.Tasks.Task g() {
      await this.D(8);
    }
    
    /// <summary>
    /// Runs VRFY for ab. Afterwards Verify replaces the recipient list with the server reply.
    /// </summary>
    public async System.Threading.Tasks.Task n(string ab) {
      this.recipients.Clear();
      this.recipients.Add(new alviVia.Cv("", ab, "", 0));
      await this.D(6);
    }
    
    public async System.Threading.Tasks.Task S(alviVia.JaJ ab) {
      await this.w(ab);
      if ((base.v != null)) {
        this.epc = "";
      }
    }
    
    /// <summary>
    /// Runs action 10 with ab as the raw command; null is stored as "", and an empty command is
    /// then skipped in D.
    /// </summary>
    public async System.Threading.Tasks.Task B(string ab) {
      this.command = ((ab != null) 
                  ? ab
                  : "");
      await this.D(10);
    }
    
    /// <summary>
    /// Sends ab followed by CRLF and reports epb to the trail. Unlike cO, it never checks a reply
    /// code, which lets the XOAUTH2 branch send its empty line before throwing.
    /// </summary>
    private async System.Threading.Tasks.Task SendLine(string ab) {
      this.FirePITrail(0, ab);
      await this.Y(ab, "\r\n");
      this.FirePITrail(1, this.epb);
    }
    
    internal async System.Threading.Tasks.Task R(string ab) {
      await this.cO(ab, null);
    }
    
    /// <summary>
    /// With a stream ac, writes the command plus CRLF there and reads no reply, or writes nothing
    /// while queueToMemory is set. Otherwise it sends the command and classifies each reply line in
    /// epb. A first digit of 1, or a 2 whose fourth character is '-', reads another line through
    /// Kd. Any other 2xx, or a 3xx, returns. Anything else, or an empty reply, throws Jqo 161. So
    /// "250-SIZE" keeps reading and "250 OK" returns.
    /// </summary>
    internal async System.Threading.Tasks.Task cO(string ab, alviVia.JaJ ac) {
      if ((ab != null)) {
        this.FirePITrail(0, ab);
      }
      if ((ac != null)) {
        if (this.queueToMemory) {
          return;
        }
        try {
          ac.Wr(alviVia.JqY.Ux((ab + "\r\n")));
        }
        catch (System.IO.IOException e) {
          throw new alviVia.Jqo(304, e.Message);
        }
        return;
      }
      await this.Y(ab, "\r\n");
      bool failed = false;
      while (true) {
        this.FirePITrail(1, this.epb);
        int length = this.epb.Length;
        if ((length > 0)) {
          switch (this.epb[0]) {
            case '1':
              break;
            case '2':
              if ((length > 3)) {
                if ((this.action == 5)) {
                  this.mo(alviVia.JqY.KW(this.epb, 4));
                }
                if ((this.epb[3] == '-')) {
                  break;
                }
              }
              return;
            case '3':
              return;
            default:
              failed = true;
              break;
          }
        }
        else {
          failed = true;
        }
        if (failed) {
          throw new alviVia.Jqo(161, ("SMTP protocol error. " 
                          + (this.epb + ".")));
        }
        await this.Kd();
      }
    }
    
    /// <summary>
    /// Any exception from EHLO, not only a rejection, leads to a HELO attempt; an error from HELO
    /// propagates.
    /// </summary>
    private async System.Threading.Tasks.Task SendHello(string ab) {
      if (this.useEhlo) {
        bool ehloFailed = false;
        try {
          await this.R(("EHLO " + ab));
        }
        catch (System.Exception) {
          ehloFailed = true;
        }
        if (ehloFailed) {
          await this.R(("HELO " + ab));
        }
      }
      else {
        await this.R(("HELO " + ab));
      }
    }
    
    private string ExtractAddress(string ab) {
      int ac = (ab.IndexOf('<') + 1);
      int ak = ab.IndexOf('>');
      if ((ak == -1)) {
        ak = ab.Length;
      }
      if (((ak - ac) 
                  > 256)) {
        ak = (ac + 256);
      }
      return alviVia.JqY.UO(ab, ac, ak);
    }
    
    private alviVia.Joi ParseHeaders(string ab) {
      alviVia.Joi ac = new alviVia.Joi();
      alviVia.Ya.S(ac, ab);
      return ac;
    }
    
    /// <summary>
    /// L(false) rebuilds the headers from the current fields without generating a new Date or
    /// Message-Id.
    /// </summary>
    public alviVia.Joi j() {
      this.L(false);
      return this.messageHeaders;
    }
    
    public string F() {
      this.L(false);
      return this.messageHeadersString;
    }
    
    /// <summary>
    /// With ak true the name and value go to bit.k separately; otherwise they are joined and passed
    /// to bit.P. Address and subject headers use true, while Content-Type, Date and Message-Id use
    /// false.
    /// </summary>
    private string FormatHeader(string ab, string ac, bool ak) {
      int al = (this.foldHeaders 
                  ? this.maxHeaderLength
                  : int.MaxValue);
      if (ak) {
        return this.bit.k(ab, ac, al);
      }
      else {
        return this.bit.P((ab + ac), al);
      }
    }
    
    /// <summary>
    /// The code passed to Nu.P is 6 for md5, 15 for sha256 and 7 otherwise. The result of Nu.J with
    /// the sender is wrapped in angle brackets.
    /// </summary>
    private string GenerateMessageId() {
      int ab = 7;
      if (alviVia.JqY.KQ("md5", this.messageIdAlgorithm)) {
        ab = 6;
      }
      else if (alviVia.JqY.KQ("sha256", this.messageIdAlgorithm)) {
        ab = 15;
      }
      return ("<" 
                  + (alviVia.Nu.J(alviVia.Nu.P(this, ab), this.from) + ">"));
    }
    
    /// <summary>
    /// If otherHeaders starts with CRLF, the rest of it is used as the whole header block and
    /// nothing is generated. Otherwise the header lines are passed to ac.mQ in a fixed order: To,
    /// From, Content-Type, Subject, Reply-To, Date, Message-Id, Cc, optional Bcc, receipt headers,
    /// Priority, Importance, Sensitivity, then otherHeaders. ab true generates fresh Date and
    /// Message-Id values.
    /// </summary>
    public void L(bool ab) {
      if (this.Ke().StartsWith("\r\n", System.StringComparison.Ordinal)) {
        this.messageHeadersString = alviVia.JqY.KW(this.Ke(), 2);
        this.messageHeaders = this.ParseHeaders(this.messageHeadersString);
      }
      else {
        alviVia.JaP ac = new alviVia.JaP();
        string ak = this.Dy();
        if ((ak.Length > 0)) {
          ac.mQ((this.FormatHeader("To: ", ak, true) + "\r\n"));
        }
        if ((this.from.Length > 0)) {
          ac.mQ((this.FormatHeader("From: ", this.from, true) + "\r\n"));
        }
        if ((this.bit.mJ().Length > 0)) {
          // The default Content-Type is added unless otherHeaders has "content-type:" at its start
          // or right after a CRLF. "X-A: 1\r\nContent-Type: x" gives ap 8 and a CRLF at 6, and 6+2
          // equals 8, so no default is added. In "X-N: content-type: x", no CRLF comes before ap,
          // so the default is added.
          int ap = this.Ke().ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("content-type:", System.StringComparison.Ordinal);
          if (((ap == -1) 
                      || ((ap > 0) 
                      && !(((this.Ke().LastIndexOf("\r\n", ap, System.StringComparison.Ordinal) + 2) 
                      == ap))))) {
            ac.mQ((this.FormatHeader("Content-Type: ", ("text/plain; charset=" 
                              + (this.bit.mJ() + "")), false) + "\r\n"));
          }
        }
        if ((this.subject.Length > 0)) {
          ac.mQ((this.FormatHeader("Subject: ", this.subject, true) + "\r\n"));
        }
        if ((this.replyTo.Length > 0)) {
          ac.mQ((this.FormatHeader("Reply-To: ", this.replyTo, true) + "\r\n"));
        }
        string al = "";
        // With "*" and ab false, a Date appears only if an earlier L(true) cached one; an explicit
        // date is used verbatim.
        if (this.date.Equals("*")) {
          if (ab) {
            this.generatedDate = alviVia.NC.w();
          }
          if ((this.generatedDate.Length > 0)) {
            al = this.generatedDate;
          }
        }
        else {
          al = this.date;
        }
        if ((al.Length > 0)) {
          ac.mQ((this.FormatHeader("Date: ", al, false) + "\r\n"));
        }
        string am = "";
        if (this.messageId.Equals("*")) {
          if (ab) {
            this.generatedMessageId = this.GenerateMessageId();
          }
          if ((this.generatedMessageId.Length > 0)) {
            am = this.generatedMessageId;
          }
        }
        else {
          am = this.messageId;
        }
        if ((am.Length > 0)) {
          ac.mQ((this.FormatHeader("Message-Id: ", am, false) + "\r\n"));
        }
        string an = this.Db();
        if ((an.Length > 0)) {
          ac.mQ((this.FormatHeader("Cc: ", an, true) + "\r\n"));
        }
        if (this.addBccHeader) {
          string cb = this.DF();
          if ((cb.Length > 0)) {
            ac.mQ((this.FormatHeader("Bcc: ", cb, true) + "\r\n"));
          }
        }
        if ((this.returnReceiptTo.Length > 0)) {
          ac.mQ(("Return-Receipt-To: " 
                      + (this.returnReceiptTo + "\r\n")));
        }
        if ((this.dispositionNotificationTo.Length > 0)) {
          ac.mQ(("Disposition-Notification-To: " 
                      + (this.dispositionNotificationTo + "\r\n")));
        }
        // Priority codes 1, 2 and 3 add the headers below; zero or any other value adds no header.
        // Importance and Sensitivity follow the same pattern.
        switch (this.priority) {
          case 1:
            ac.mQ("Priority: Normal\r\n");
            break;
          case 2:
            ac.mQ("Priority: Urgent\r\n");
            break;
          case 3:
            ac.mQ("Priority: Non-Urgent\r\n");
            break;
        }
        switch (this.importance) {
          case 1:
            ac.mQ("Importance: High\r\n");
            break;
          case 2:
            ac.mQ("Importance: Normal\r\n");
            break;
          case 3:
            ac.mQ("Importance: Low\r\n");
            break;
        }
        switch (this.sensitivity) {
          case 1:
            ac.mQ("Sensitivity: Personal\r\n");
            break;
          case 2:
            ac.mQ("Sensitivity: Private\r\n");
            break;
          case 3:
            ac.mQ("Sensitivity: Company-Confidential\r\n");
            break;
        }
        // otherHeaders is passed through as given, after all generated headers.
        if ((this.Ke().Length > 0)) {
          ac.mQ(this.Ke());
        }
        this.messageHeadersString = ac.V();
        this.messageHeaders = this.ParseHeaders(this.messageHeadersString);
      }
    }
    
    /// <summary>
    /// ab is the verb: MAIL, SAML, SOML or SEND. A From value is required (Jqo 164), and at least
    /// one recipient of kind 0 is required unless allowEmptyTo is set (Jqo 165). RSET is sent only
    /// on a live connection, never into an output stream.
    /// </summary>
    private async System.Threading.Tasks.Task SendMessage(string ab) {
      if ((this.from.Length == 0)) {
        throw new alviVia.Jqo(164, "Please specify a sender (From).");
      }
      bool hasTo = false;
      int i = 0;
      while ((i < this.recipients.Count)) {
        if ((this.j(i).V() == 0)) {
          hasTo = true;
          break;
        }
        i = (i + 1);
      }
      if ((!(hasTo) 
                  && !(this.allowEmptyTo))) {
        throw new alviVia.Jqo(165, "Please specify a recepient (To).");
      }
      if ((this.outputStream == null)) {
        if (this.sendRset) {
          await this.R("RSET");
        }
      }
      await this.cO((ab + (" FROM:<" 
                  + (this.ExtractAddress(((this.returnPath.Length > 0) 
                            ? this.returnPath
                            : this.from)) + ">"))), this.outputStream);
      for (int k = 0; (k 
                  < this.recipients.Count); k = (k + 1)) {
        alviVia.Cv recipient = this.j(k);
        // Entries with an empty address are skipped without any RCPT TO.
        if ((recipient.i().Length == 0)) {
          continue;
        }
        try {
          // Any text from B() is added after one space behind the closing '>'.
          string parameters = ((recipient.B().Length > 0) 
                  ? (" " + recipient.B())
                  : "");
          await this.cO(("RCPT TO:<" 
                          + (recipient.i() + (">" + parameters))), this.outputStream);
        }
        catch (alviVia.Jqo b) {
          if ((((recipient.V() == 0) 
                      && !this.stopOnToErrors) 
                      || (((recipient.V() == 1) 
                      && !this.stopOnCcErrors) 
                      || ((recipient.V() == 2) 
                      && !this.stopOnBccErrors)))) {
            this.d(b);
          }
          else {
            throw b;
          }
        }
      }
      // The header block is followed by an extra CRLF, which yields the empty line that ends it.
      await this.cO("DATA", this.outputStream);
      await this.X((this.F() + "\r\n"), this.outputStream);
      byte[] body = this.Dl();
      long attachmentLength = this.C();
      long total = (attachmentLength + body.Length);
      // fromStream is true only when C() reports no length and base.v.a exists and can be read.
      bool fromStream = ((attachmentLength == 0) 
                  && ((base.v != null) 
                  && ((base.v.a != null) 
                  && base.v.a.CanRead)));
      // With no body, no C() length and no readable stream, no transfer events fire and only the
      // closing CRLF and "." are sent.
      if ((!((total == 0)) 
                  || fromStream)) {
        this.eph[0].x = total;
        this.epg = 0;
        this.FireStartTransfer(0);
        alviVia.Jqz encoder = new alviVia.Jqz().S(body);
        await this.R(alviVia.Jqq.n(encoder).H(), 2, this.outputStream);
        if ((attachmentLength != 0)) {
          await this.S(this.epc, 2, 1, false, this.outputStream);
        }
        if (fromStream) {
          try {
            await this.r(base.v, 2, 1, false, this.outputStream);
          }
          catch (System.IO.IOException e) {
            throw new alviVia.Jqo(e, 305, e.Message);
          }
        }
        this.FireEndTransfer(0);
      }
      await this.X("\r\n", this.outputStream);
      await this.cO(".", this.outputStream);
    }
    
    /// <summary>
    /// L(true) is called on every send, so a Date or Message-Id set to "*" gets a new value for
    /// each message.
    /// </summary>
    private async System.Threading.Tasks.Task SendMailAction(int ab) {
      this.L(true);
      switch (ab) {
        case 3:
          await this.SendMessage("MAIL");
          break;
        case 7:
          await this.SendMessage("SAML");
          break;
        case 8:
          await this.SendMessage("SOML");
          break;
        case 9:
          await this.SendMessage("SEND");
          break;
      }
    }
    
    private async System.Threading.Tasks.Task Expand() {
      // The To list is formatted with maxHeaderLength even when foldHeaders is false.
      await this.R(this.bit.k("EXPN ", this.Dy(), this.maxHeaderLength));
    }
    
    private async System.Threading.Tasks.Task Verify() {
      await this.R(this.bit.k("VRFY ", this.Dy(), this.maxHeaderLength));
      // After VRFY, the recipient list holds one entry whose text is the server reply epb, so Dy
      // returns that reply.
      this.recipients.Clear();
      this.recipients.Add(new alviVia.Cv("", this.epb, "", 0));
    }
    
    /// <summary>
    /// Clears only the message content: addresses, subject, headers, body, receipts and priorities.
    /// messageId and date go back to "*", and messageBytes becomes null so Dl encodes the now empty
    /// messageText. Login, hello and behaviour flags are kept.
    /// </summary>
    protected internal virtual void Kl() {
      string ab;
      this.generatedMessageId = (ab = "");
      this.generatedDate = (ab = ab);
      this.returnPath = (ab = ab);
      this.returnReceiptTo = (ab = ab);
      this.dispositionNotificationTo = (ab = ab);
      this.epc = (ab = ab);
      this.messageText = (ab = ab);
      this.messageBytes = null;
      this.otherHeaders = (ab = ab);
      this.subject = (ab = ab);
      this.replyTo = (ab = ab);
      this.from = ab;
      this.messageId = (ab = "*");
      this.date = ab;
      int ac;
      this.priority = (ac = 0);
      this.importance = (ac = ac);
      this.sensitivity = ac;
      this.recipients.Clear();
    }
    
    internal override void bh() {
      this.cex = 3;
    }
    
    /// <summary>
    /// Returns at once when Ay() is true. When hello is empty the name comes from Jq.R().
    /// </summary>
    private async System.Threading.Tasks.Task ConnectAndLogin() {
      if (this.Ay()) {
        return;
      }
      string helloName = this.hello;
      if ((this.hello.Length == 0)) {
        helloName = alviVia.Jq.R();
      }
      this.FirePITrail(2, "Connecting to mail server.");
      await this.M();
      bool greeted = false;
      alviVia.Jqo error = null;
      try {
        int sslMode = this.bp();
        // STARTTLS is used when bp() is 2, or when bp() is 0 and tV() is 25 or 587. In that case
        // the greeting is read, hello and STARTTLS are sent, Fc runs, and hello is sent again.
        // With bp() 0 and tV() 465, or bp() 1, Fc runs before the greeting; any other bp() calls
        // neither.
        bool useStartTls = ((sslMode == 2) 
                    || ((sslMode == 0) 
                    && ((this.tV() == 25) 
                    || (this.tV() == 587))));
        if (useStartTls) {
          await this.R(null);
          greeted = true;
          await this.SendHello(helloName);
          await this.R("STARTTLS");
          await this.Fc();
        }
        else if (((sslMode == 0) 
                    || (sslMode == 1))) {
          await this.Fc();
        }
        if (!greeted) {
          await this.R(null);
        }
        await this.SendHello(helloName);
        alviVia.uB encoder = new alviVia.uB(null, this.biz);
        encoder.L(1);
        encoder.rs(false);
        // Authentication depends on epf: 0 LOGIN (only when user and password are both non-empty),
        // 1 CRAM-MD5, 2 NTLM, 4 PLAIN, 6 GSSAPI and 7 XOAUTH2. Any other value sends no AUTH
        // command.
        switch (this.epf) {
          case 0:
            if (((this.user.Length > 0) 
                        && (this.password.Length > 0))) {
              await this.R("AUTH LOGIN");
              encoder.X(alviVia.JqY.Ux(this.user));
              await encoder.rN(2);
              await this.R(alviVia.JqY.Uj(encoder.Y()));
              encoder.X(alviVia.JqY.Ux(this.password));
              await encoder.rN(2);
              await this.R(alviVia.JqY.Uj(encoder.Y()));
            }
            break;
          case 1:
            await this.R("AUTH CRAM-MD5");
            // The challenge is the reply text after its first space.
            string challenge = alviVia.JqY.KW(this.epb, (this.epb.IndexOf(" ", System.StringComparison.Ordinal) + 1));
            string response = alviVia.JqY.Uj(this.X(alviVia.JqY.Ux(challenge), this.user, this.password));
            await this.R(response);
            break;
          case 2:
            await this.R(("AUTH NTLM " 
                            + this.w("NTLM", this.user, this.password, this.AI(), "")));
            await this.R(this.w("NTLM", this.user, this.password, this.AI(), alviVia.JqY.KW(this.epb, this.epb.IndexOf(" ", System.StringComparison.Ordinal))));
            break;
          case 6:
            string spn = this.FV();
            // Without an FV() value, the service name is "SMTP/" followed by AI().
            if (((spn == null) 
                        || (spn.Length == 0))) {
              spn = ("SMTP/" + this.AI());
            }
            await this.R(("AUTH GSSAPI " 
                            + this.w("Kerberos", this.user, this.password, spn, "")));
            await this.R(this.C(alviVia.JqY.KW(this.epb, (this.epb.IndexOf(" ", System.StringComparison.Ordinal) + 1)), this.user));
            break;
          case 7:
            alviVia.Yz xoauth = new alviVia.Yz();
            xoauth.j(1);
            await this.R(("AUTH XOAUTH2 " 
                            + xoauth.cQ(this.user, this.password, this.authorizationIdentity)));
            // A 334 reply here is treated as a refusal. Its detail is decoded, an empty line is
            // sent through SendLine, and Jqo 161 is thrown with the detail.
            if (this.epb.StartsWith("334 ", System.StringComparison.Ordinal)) {
              string detail = alviVia.JqY.KW(this.epb, 4);
              detail = detail.Trim();
              detail = alviVia.JqY.Uj(alviVia.JqY.j(detail));
              await this.SendLine("\r\n");
              throw new alviVia.Jqo(161, ("SMTP protocol error.  Invalid SASL XOAUTH2 credentials. " 
                              + (detail + ".")));
            }
            break;
          case 4:
            alviVia.Yr plain = new alviVia.Yr();
            plain.j(1);
            await this.R(("AUTH PLAIN " 
                            + plain.cQ(this.user, this.password, this.authorizationIdentity)));
            break;
        }
      }
      catch (alviVia.Jqo e) {
        error = e;
      }
      // Only Jqo errors trigger the disconnect here; other exception types leave ConnectAndLogin
      // without calling ForceDisconnect.
      if ((error != null)) {
        await this.ForceDisconnect();
        throw error;
      }
    }
    
    /// <summary>
    /// Runs only when Ay() is true. Failures of QUIT and of r(false) are both ignored, so the
    /// method itself does not throw.
    /// </summary>
    private async System.Threading.Tasks.Task ForceDisconnect() {
      if (!this.Ay()) {
        return;
      }
      try {
        this.FirePITrail(2, "Forcing disconnection from SMTP server.");
        await this.R("QUIT");
      }
      catch (System.Exception) {
      }
      try {
        await this.r(false);
      }
      catch (System.Exception) {
      }
    }
    
    internal override void bO() {
      base.bO();
    }
    
    public virtual bool DR() {
      return (this.action == 0);
    }
    
    /// <summary>
    /// Action 0 calls cd() directly and skips the busy check. Any other action throws Jqo 166 while
    /// another action is running. stayConnected is computed before the action runs, so a send
    /// started without a connection (Ay() false) disconnects afterwards, while action 1 keeps its
    /// new connection.
    /// </summary>
    protected internal async System.Threading.Tasks.Task D(int ab) {
      if ((ab == 0)) {
        await this.cd();
        return;
      }
      if ((this.action != 0)) {
        throw new alviVia.Jqo(166, "Busy performing current action.");
      }
      this.bO();
      this.action = ab;
      bool stayConnected = (this.Ay() 
                  || (ab == 1));
      System.Exception error = null;
      try {
        switch (ab) {
          case 1:
            await this.ConnectAndLogin();
            break;
          case 2:
            await this.ForceDisconnect();
            break;
          case 3:
          case 7:
          case 8:
          case 9:
            if ((this.outputStream == null)) {
              await this.ConnectAndLogin();
            }
            await this.SendMailAction(ab);
            break;
          case 4:
            this.Kl();
            break;
          case 5:
            await this.ConnectAndLogin();
            await this.Expand();
            break;
          case 6:
            await this.ConnectAndLogin();
            await this.Verify();
            break;
          case 10:
            await this.ConnectAndLogin();
            if ((this.command.Length > 0)) {
              await this.R(this.command);
            }
            break;
        }
      }
      catch (System.Exception e) {
        error = e;
      }
      // A biu error takes priority over the captured error. A code of 201 also calls r(false)
      // before the throw. action returns to zero in either case, but V() and the rethrow below are
      // then skipped.
      alviVia.Jqo pending = this.biu;
      if (!stayConnected) {
        await this.ForceDisconnect();
      }
      try {
        if ((pending != null)) {
          if ((pending.n() == 201)) {
            await this.r(false);
          }
          throw pending;
        }
      }
      finally {
        this.action = 0;
      }
      ((alviVia.JY)this).V();
      if ((error != null)) {
        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
      }
    }
    
    public virtual int Ky() {
      return this.action;
    }
    
    public alviVia.Cv j(int ab) {
      this.P(ab);
      return ((alviVia.Cv)(this.recipients[ab]));
    }
    
    /// <summary>
    /// Throws Jqo 202 for an index outside 0 to Count-1, and fills a null slot with a new Cv so
    /// that j never returns null.
    /// </summary>
    internal void P(int ab) {
      if (((ab < 0) 
                  || !((ab < this.recipients.Count)))) {
        throw new alviVia.Jqo(202, "Invalid MessageRecipientIndex");
      }
      if ((this.recipients[ab] == null)) {
        this.recipients.k(new alviVia.Cv(), ab);
      }
    }
    
    public alviVia.Joi DD() {
      return this.recipients;
    }
    
    /// <summary>
    /// Text setters in this file store "" for null, because L, SendMessage and ConnectAndLogin read
    /// .Length on these fields.
    /// </summary>
    public void oa(string ab) {
      this.user = ((ab != null) 
                  ? ab
                  : "");
    }
    
    public string DH() {
      return this.user;
    }
    
    public void oo(string ab) {
      this.password = ((ab != null) 
                  ? ab
                  : "");
    }
    
    public string Di() {
      return this.password;
    }
    
    public string Dg() {
      return this.AI();
    }
    
    public void om(string ab) {
      try {
        this.by(ab);
      }
      catch (alviVia.Jqo ac) {
        throw ac;
      }
    }
    
    public int DW() {
      return this.tV();
    }
    
    public void ow(int ab) {
      this.Dz(ab);
    }
    
    public string Dj() {
      return this.from;
    }
    
    public void ox(string ab) {
      this.from = ((ab != null) 
                  ? ab
                  : "");
    }
    
    /// <summary>
    /// ov, on and oS store the To, Cc and Bcc lists through qo.X with kinds 0, 1 and 2, the same
    /// codes SendMessage checks with V().
    /// </summary>
    public void ov(string ab) {
      alviVia.qo.X(this.recipients, ((ab != null) 
                  ? ab
                  : ""), 0);
    }
    
    public string Dy() {
      return alviVia.qo.E(this.recipients, 0);
    }
    
    public void on(string ab) {
      alviVia.qo.X(this.recipients, ((ab != null) 
                  ? ab
                  : ""), 1);
    }
    
    public string Db() {
      return alviVia.qo.E(this.recipients, 1);
    }
    
    public void oS(string ab) {
      alviVia.qo.X(this.recipients, ((ab != null) 
                  ? ab
                  : ""), 2);
    }
    
    public string DF() {
      return alviVia.qo.E(this.recipients, 2);
    }
    
    public string Dm() {
      return this.returnPath;
    }
    
    public void oT(string ab) {
      this.returnPath = alviVia.JqY.C(ab);
    }
    
    public string DU() {
      return this.replyTo;
    }
    
    public void oB(string ab) {
      this.replyTo = ((ab != null) 
                  ? ab
                  : "");
    }
    
    /// <summary>
    /// Before the first send a "*" date is returned as "*"; once L(true) has run, the generated
    /// value is returned. DQ does the same for the message id.
    /// </summary>
    public string Dx() {
      if ((this.date.Equals("*") 
                  && (this.generatedDate.Length > 0))) {
        return this.generatedDate;
      }
      else {
        return this.date;
      }
    }
    
    public void oQ(string ab) {
      this.date = alviVia.JqY.C(ab);
    }
    
    public string Ds() {
      return this.subject;
    }
    
    public void oG(string ab) {
      this.subject = ((ab != null) 
                  ? ab
                  : "");
    }
    
    public virtual string Ke() {
      return this.otherHeaders;
    }
    
    public void oY(string ab) {
      this.oR(ab);
    }
    
    protected internal void oR(string ab) {
      this.otherHeaders = alviVia.Sz.Y(ab);
    }
    
    /// <summary>
    /// Encodes messageText lazily with bit.k and keeps the result; if encoding throws Jqo, JY.bil
    /// is cached instead.
    /// </summary>
    public byte[] Dl() {
      if ((this.messageBytes == null)) {
        try {
          this.messageBytes = this.bit.k(this.messageText);
        }
        catch (alviVia.Jqo) {
          this.messageBytes = alviVia.JY.bil;
        }
      }
      return this.messageBytes;
    }
    
    /// <summary>
    /// Stores raw body bytes directly; KN then decodes them for display instead of using
    /// messageText.
    /// </summary>
    public void ok(byte[] ab) {
      this.messageBytes = ab;
    }
    
    public virtual string KN() {
      if ((this.messageBytes != null)) {
        try {
          return alviVia.JqY.Ke(this.messageBytes, this.bit.mf());
        }
        catch (alviVia.Jqo) {
          return alviVia.JqY.Uj(this.messageBytes);
        }
      }
      else {
        return this.messageText;
      }
    }
    
    /// <summary>
    /// Setting the text discards cached bytes, so the next Dl call encodes the new text.
    /// </summary>
    public virtual void Qr(string ab) {
      this.messageText = ((ab != null) 
                  ? ab
                  : "");
      this.messageBytes = null;
    }
    
    public string DE() {
      return this.hello;
    }
    
    public void ou(string ab) {
      this.hello = ((ab != null) 
                  ? ab
                  : "");
    }
    
    public bool DT() {
      return this.allowEmptyTo;
    }
    
    public void of(bool ab) {
      this.allowEmptyTo = ab;
    }
    
    public int DC() {
      return this.maxHeaderLength;
    }
    
    /// <summary>
    /// Values at or below zero are stored as 0, so -5 becomes 0.
    /// </summary>
    public void oE(int ab) {
      this.maxHeaderLength = ((ab > 0) 
                  ? ab
                  : 0);
    }
    
    public async System.Threading.Tasks.Task oL(string ab) {
      this.command = ((ab != null) 
                  ? ab
                  : "");
      await this.D(10);
    }
    
    public bool Dv() {
      return this.useEhlo;
    }
    
    public void oi(bool ab) {
      this.useEhlo = ab;
    }
    
    /// <summary>
    /// Any open output is closed first, and an IOException from opening the file becomes Jqo 303.
    /// </summary>
    private void OpenOutputFile(string ab) {
      try {
        this.CloseOutput();
        this.outputStream = ((alviVia.JaJ)((System.IO.Stream)(new alviVia.JoY(new alviVia.Jad(ab)))));
      }
      catch (System.IO.IOException ae) {
        throw new alviVia.Jqo(303, ae.Message);
      }
    }
    
    /// <summary>
    /// outputStream is set to null even when QN fails, so later actions go back to the server path.
    /// </summary>
    private void CloseOutput() {
      if ((this.outputStream != null)) {
        try {
          this.outputStream.QN();
        }
        catch (System.IO.IOException) {
        }
        finally {
          this.outputStream = null;
        }
      }
    }
    
    public void oD(int ab) {
      this.priority = ab;
    }
    
    public int Dk() {
      return this.priority;
    }
    
    public void oj(int ab) {
      this.sensitivity = ab;
    }
    
    public int Da() {
      return this.sensitivity;
    }
    
    public string DO() {
      return this.returnReceiptTo;
    }
    
    public void oP(string ab) {
      this.returnReceiptTo = alviVia.JqY.C(ab);
    }
    
    public int DN() {
      return this.importance;
    }
    
    public void oh(int ab) {
      this.importance = ab;
    }
    
    public string DQ() {
      if ((this.messageId.Equals("*") 
                  && this.generatedMessageId.Length > 0)) {
        return this.generatedMessageId;
      }
      else {
        return this.messageId;
      }
    }
    
    /// <summary>
    /// Values other than null, "" and "*" lose all leading '&lt;' and trailing '&gt;', so
    /// "&lt;&lt;id@x&gt;&gt;" becomes "id@x". The rest is then passed through Nu.J with the sender
    /// and wrapped in one pair of angle brackets.
    /// </summary>
    public void oZ(string ab) {
      if (((ab != null) 
                  && ((ab.Length > 0) 
                  && !(ab.Equals("*"))))) {
        int ak = 0;
        int al = ab.Length;
        while (((ak < ab.Length) 
                    && (ab[ak] == '<'))) {
          ak = (ak + 1);
        }
        while (((al > ak) 
                    && (ab[(al - 1)] == '>'))) {
          al = (al - 1);
        }
        ab = alviVia.JqY.UO(ab, ak, al);
        ab = ("<" + (alviVia.Nu.J(ab, this.from) + ">"));
      }
      this.messageId = alviVia.JqY.C(ab);
    }
    
    public string Dz() {
      return this.dispositionNotificationTo;
    }
    
    public void ma(string ab) {
      this.dispositionNotificationTo = alviVia.JqY.C(ab);
    }
    
    /// <summary>
    /// Forwards the status to the owner and drops al.
    /// </summary>
    public override void W(string ab, int ac, string ak, string al) {
      if ((this.owner != null)) {
        this.owner.FireConnectionStatus(ab, ac, ak);
      }
    }
    
    /// <summary>
    /// Code 0 is reported on the trail; any other code is passed to d as Jqo 162. W(int, string)
    /// below follows the same pattern for disconnects.
    /// </summary>
    public override async System.Threading.Tasks.Task A(int ab, string ac) {
      if ((ab == 0)) {
        this.FirePITrail(2, "Connected.");
      }
      else {
        this.d(new alviVia.Jqo(162, "Error communicating with server."));
      }
    }
    
    public override async System.Threading.Tasks.Task W(int ab, string ac) {
      if ((ab == 0)) {
        this.FirePITrail(2, "Disconnected.");
      }
      else {
        this.d(new alviVia.Jqo(162, "Error communicating with server."));
      }
    }
    
    /// <summary>
    /// Each event override forwards only when an owner was given to the constructor; otherwise the
    /// event is dropped.
    /// </summary>
    public override void FireStartTransfer(int ab) {
      if ((this.owner != null)) {
        this.owner.FireStartTransfer(ab);
      }
    }
    
    /// <summary>
    /// The buffer is stored before the owner check, so TransferText reflects the last transfer even
    /// without an owner.
    /// </summary>
    public override void x(int ab, long ac, byte[] ak) {
      this.fvy = ak;
      if ((this.owner != null)) {
        this.owner.FireTransfer(ab, ac, this.eph[ab].n(ac), ak);
      }
    }
    
    public override void FireEndTransfer(int ab) {
      if ((this.owner != null)) {
        this.owner.FireEndTransfer(ab);
      }
    }
    
    public override void FireError(int ab, string ac) {
      if ((this.owner != null)) {
        this.owner.FireError(ab, ac);
      }
    }
    
    public override void FirePITrail(int ab, string ac) {
      if ((this.owner != null)) {
        this.owner.FirePITrail(ab, ac);
      }
    }
    
    /// <summary>
    /// Receives the EXPN reply lines that cO extracts while action 5 runs.
    /// </summary>
    public virtual void mo(string ab) {
      if ((this.owner != null)) {
        this.owner.FireExpand(ab);
      }
    }
  }
}
