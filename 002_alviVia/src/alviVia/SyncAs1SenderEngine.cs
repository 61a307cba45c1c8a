/*
 * Builds an outgoing mail message from the payload stream and sends it through smtpClient, and
 * reads mail back through popClient. a() drains WS() into messageData, then gives smtpClient the
 * sender (u), recipient (v), subject, a message id, extra headers and the body. q() calls a(),
 * then applies server, port and credentials through SetupSmtp, and then calls vU. vT() connects
 * popClient and works on the newest message. TO() is a string-keyed get/set switch, and its
 * InSitu-* keys drive a scripted test send through lE(). Most other members forward to one or both
 * clients, or pass events to ownerComponent when one was given.
 */
using System;
using System.Globalization;
using alviVia;
using System.Text;
using System.IO;

namespace alviVia {
  internal sealed class SyncAs1SenderEngine : SyncAs2SenderEngine, eNd, eNw, eNM {
    /// <summary>
    /// Created in the constructor and created again in vm(), so any setting applied to the old
    /// instance is lost after a reset.
    /// </summary>
    private eLL popClient = null;
    private eLY smtpClient = null;
    /// <summary>
    /// Filled only when a() generates an id because ycb is "*". fr() reports it in place of the
    /// "*".
    /// </summary>
    private string generatedMessageId = "";
    private BLL ownerComponent = null;
    /// <summary>
    /// Holds the payload bytes gathered in a(). q() also copies them into ycu after the RB line.
    /// </summary>
    private byte[] messageData = ewY.h;
    /// <summary>
    /// The five InSitu fields are stored by TO() and copied into ycw only when the "InSitu-File"
    /// key is handled, so they must be set before that key.
    /// </summary>
    private string inSituEmail = "";
    private string inSituMailServer = "";
    private string inSituCert = "";
    private string inSituCertPassword = "";
    private string inSituCertSubject = "";

    /// <summary>
    /// Fallback server name. SetupSmtp uses it when f is empty, and vT uses it when A is empty.
    /// </summary>
    public string xyh = "";
    public string u = "";
    public string v = "";
    public string A = "";
    public string f = "";
    public string e = "";
    public string G = "";

    /// <summary>
    /// Port given to popClient in vT(). xyi is the port given to smtpClient in SetupSmtp. vm()
    /// restores both defaults, 110 and 25.
    /// </summary>
    public int h = 110;
    public int xyi = 25;

    /// <summary>
    /// Any exception from Of(3) is swallowed. If owner is not a BLL, ownerComponent stays null and
    /// every Fire* forwarder below does nothing.
    /// </summary>
    public SyncAs1SenderEngine(object owner, object id) : base(new Bwt(), id) {
      this.popClient = new eLL(this, id);
      this.smtpClient = new eLY(this, id);
      try {
        this.popClient.Of(3);
        this.smtpClient.Of(3);
      }
      catch (Exception) {
      }
      if (owner is BLL) {
        this.ownerComponent = (BLL) owner;
      }
    }

    protected internal override void fU() {
      base.zFd = "";
      RY = "";
      RR = "";
      base.fU();
    }

    /// <summary>
    /// Overwrites u and v with values read from popClient after E(), so it replaces any sender or
    /// recipient set earlier through OU or V.
    /// </summary>
    public void n() {
      this.popClient.E();
      bS(new Bgo(popClient.RE(), popClient.RM(), false));
      this.u = this.popClient.RN();
      this.v = this.popClient.Rd();
    }

    protected internal override string fd() {
      return this.u;
    }

    protected internal override string fG() {
      return this.v;
    }

    public void S() {
      bool useMDN = aJ() != null;
      bool useMF = ak().Count > 0 && !base.q().Equals("");
      bool doSync = k() == 1;
      bool isReliableProfile = !ybl.Equals("") && !(aW().ToLower(CultureInfo.InvariantCulture).IndexOf("signed-receipt-protocol", StringComparison.Ordinal) == -1);
    }

    /// <summary>
    /// f takes priority over xyh. For example, f="" and xyh="mx" gives UK("mx"). User and password
    /// are passed only when non-empty, so an empty value leaves whatever smtpClient already holds.
    /// </summary>
    private void SetupSmtp() {
      if (!this.f.Equals("")) {
        this.smtpClient.UK(this.f);
      }
      else {
        this.smtpClient.UK(this.xyh);
      }
      this.smtpClient.Ur(this.xyi);
      if (!this.e.Equals("")) {
        this.smtpClient.UA(this.e);
      }
      if (!this.G.Equals("")) {
        this.smtpClient.Ue(this.G);
      }
    }

    /// <summary>
    /// a() must run first, because it fills messageData and the smtpClient fields that SetupSmtp
    /// does not set.
    /// </summary>
    public void q() {
      this.a();

      this.SetupSmtp();
      // When ycv is set, ycu keeps a copy of what was sent: the RB header block, a CRLF, then the
      // body bytes.
      if (ycv != null) {
        ycu = new edB();
        ycu.Tp(Encoding.ASCII.GetBytes(RB + "\r\n"));
        ycu.Tp(this.messageData);
      }
      base.d = new edB();

      // An ewr from vU is held instead of passed straight up, so the finally block can record
      // ycv's values, and the error text through X, before throwing it again. Other exception
      // types skip the error-text X call but still pass through the first X calls.
      ewr ece = null;
      try {
        this.smtpClient.vU();
      }
      catch (ewr ex) {
        ece = ex;
      }
      finally {
        if (ycv != null) {
          X("", ycv.M.v, false);
          if (ycv.M.zcc != null) {
            X("", ycv.M.zcc, false);
          }
        }
        if (ece != null) {
          if (ycv != null) {
            string text = ece.P();
            X(text, ycv.P, false);
          }
          throw ece;
        }
      }
    }

    /// <summary>
    /// Builds the message with a() but does not call SetupSmtp, so server and port must already be
    /// on smtpClient.
    /// </summary>
    public void Y(string value) {
      this.a();
      this.smtpClient.Y(value);
    }

    /// <summary>
    /// Applies server settings only. Unlike q() and Y(), it does not build a message first.
    /// </summary>
    public void o(string value) {
      this.SetupSmtp();
      this.smtpClient.C(value);
    }

    /// <summary>
    /// Clears the send state and rebuilds both clients with vdz, then reapplies Of(3). The InSitu
    /// fields and ycw are not touched here.
    /// </summary>
    public override void vm() {
      base.vm();
      this.generatedMessageId = "";
      this.messageData = ewY.h;
      this.xyh = "";
      this.u = "";
      this.v = "";
      this.A = "";
      this.f = "";
      this.e = "";
      this.G = "";
      this.h = 110;
      this.xyi = 25;
      this.popClient = new eLL(this, vdz);
      this.smtpClient = new eLY(this, vdz);
      try {
        this.popClient.Of(3);
        this.smtpClient.Of(3);
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// Every ewr raised anywhere in this method is logged and appended to ycf before it is thrown
    /// again. IOException from reading is first wrapped as ewr with code -1.
    /// </summary>
    public void a() {
      try {
        this.S();
        K = true;
        BSN collector = new BSN();
        BSi input = WS();
        string messageId, headers;
        try {
          //get the data to be sent
          int read = 0;
          // Reads in 4096-byte chunks until Af returns 0 or less. For example, a 10000-byte
          // payload gives reads of 4096, 4096 and 1808.
          byte[] buffer = new byte[4096];
          while ((read = input.Af(buffer, 0, buffer.Length)) > 0) {
            collector.WQ(buffer, 0, read);
          }
        }
        catch (IOException ex) {
          throw new ewr(-1, "Error creating message: " + ewr.n(ex));
        }
        finally {
          // Runs even when reading failed: ybh is filled once from base.r.Y() if still null, and
          // the input is closed with close errors ignored.
          if (ybh == null) {
            ybh = base.r.Y();
          }
          try {
            input.vQ();
          }
          catch (IOException) {
          }
        }
        this.messageData = collector.B();
        this.smtpClient.Ud(this.u);
        this.smtpClient.Uh(this.v);
        this.smtpClient.Uv(this.af());
        messageId = "";
        // "*" requests a generated id built from egP.S(this) and the sender. Any other ycb value
        // is used as the id verbatim.
        if (ycb.Equals("*")) {
          messageId = egP.X(egP.S(this), this.u);
          this.generatedMessageId = messageId;
        }
        else {
          messageId = ycb;
        }
        this.smtpClient.OS(messageId);
        headers = "";
        // A Content-Type line is added only when base.u is empty and hc() has a value. RB is
        // appended after it in every case.
        if (base.u.Equals("") && !hc().Equals("")) {
          headers = "Content-Type: " + hc() + "\r\n";
        }
        headers += RB;
        this.smtpClient.Ux(headers);
        this.smtpClient.Up(this.messageData);
        // The logged Message-Id is read back from smtpClient, so it shows the id the client holds,
        // not necessarily the local messageId.
        if (US(SyncAs2SenderEngine.H)) {
          ybt.n(".log", "---BEGIN REQUEST---\r\n");
          ybt.n(".log", "From: " + this.u + "\r\n");
          ybt.n(".log", "To: " + this.v + "\r\n");
          ybt.n(".log", "Subject: " + this.af() + "\r\n");
          ybt.n(".log", "Message-Id: <" + this.smtpClient.hr() + ">\r\n");
          ybt.n(".log", "<Note: this is not the complete list of SMTP headers.>");
          ybt.n(".log", "\r\n\r\n");
          ybt.i(".log", this.messageData);
          ybt.n(".log", "\r\n---END REQUEST---\r\n");
        }
      }
      catch (ewr ex) {
        ycf = ycf + "[AS1Sender] ERROR: " + ex.P() + "\r\n";
        if (US(SyncAs2SenderEngine.H)) ybt.n(".log", "\r\n\r\nFAILURE: " + ex.P());
        if (US(SyncAs2SenderEngine.I)) ybt.n(".err", "FAILURE: " + ex.P());
        throw ex;
      }
    }

    /// <summary>
    /// This forwarder and the ones below pass events to ownerComponent only when the constructor
    /// received a BLL.
    /// </summary>
    public override void FireError(int errorCode, string description) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireError(errorCode, description);
      }
    }

    public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireConnectionStatus(connectionEvent, statusCode, description);
      }
    }

    public override void OU(string from) {
      this.u = from;
    }

    public override string vh() {
      return this.u;
    }

    public void V(string to) {
      this.v = to;
    }

    public string E() {
      return this.v;
    }

    /// <summary>
    /// For each recognised key, setting.Or() selects a read, which returns the current value as
    /// text, and otherwise the value is written and "" is returned. InSitu-* keys are write-only.
    /// Unrecognised keys go to the base class.
    /// </summary>
    protected internal override string TO(ewq setting) {
      if (setting.S("AcceptAnyServerCert") || setting.S("AcceptAnySSLServerCert")) {
        if (setting.Or()) {
          // The read comes from popClient only, but a write sets both clients.
          return popClient.OE().ToString() ?? "";
        }
        popClient.Un(setting.Op());
        smtpClient.Un(setting.Op());
      }
      else if (setting.S("SMTPPort")) {
        if (setting.Or()) {
          return this.xyi.ToString() ?? "";
        }
        xyi = setting.Oh();
      }
      else if (setting.S("POPPort")) {
        if (setting.Or()) {
          return this.h.ToString() ?? "";
        }
        this.h = setting.Oh();
      }
      else if (setting.S("SMTPServer")) {
        if (setting.Or()) {
          return this.f ?? "";
        }
        f = setting.OJ();
      }
      else if (setting.S("POPServer")) {
        if (setting.Or()) {
          return this.A ?? "";
        }
        A = setting.OJ();
      }
      else if (setting.S("SMTPUser")) {
        if (setting.Or()) {
          return this.e ?? "";
        }
        this.e = setting.OJ();
      }
      else if (setting.S("SMTPPassword")) {
        if (setting.Or()) {
          return G ?? "";
        }
        G = setting.OJ();
      }
      else if (setting.S("SMTPAuthMechanism")) {
        if (setting.Or()) {
          // Read through R() and written through Or(). The two calls are not the same member.
          return smtpClient.R().ToString() ?? "";
        }
        smtpClient.Or(setting.Oh());
      }
      else if (setting.S("AdvancedMode")) {
        if (setting.Or()) {
          return smtpClient.UA().ToString() ?? "";
        }
        smtpClient.Of(setting.Oh());
      }
      else if (setting.S("DetachedSignature")) {
        if (setting.Or()) {
          return base.s.ToString() ?? "";
        }
        base.s = setting.Op();
      }
      else if (setting.S("InSitu-Email")) {
        inSituEmail = setting.OJ();
      }
      else if (setting.S("InSitu-MailServer")) {
        inSituMailServer = setting.OJ();
      }
      else if (setting.S("InSitu-Cert")) {
        this.inSituCert = setting.OJ();
      }
      else if (setting.S("InSitu-CertSubject")) {
        inSituCertSubject = setting.OJ();
      }
      else if (setting.S("InSitu-CertPassword")) {
        inSituCertPassword = setting.OJ();
      }
      else if (setting.S("InSitu-File")) {
        // Takes a snapshot of the current values and of the stored InSitu fields at this moment.
        // Later changes to those fields do not reach ycw unless this key is set again.
        ycw = new Bhe();
        ycw.Y(Rl);
        ycw.H(RjFd);
        ycw.M(RS);
        ycw.D(Rk);
        ycw.F(RoFd);
        ycw.t(RNFd);
        ycw.B(RTFd);
        ycw.X(inSituEmail);
        ycw.L(inSituMailServer);
        ycw.n(this.inSituCert);
        ycw.j(inSituCertPassword);
        ycw.u(inSituCertSubject);
        ycw.HM(setting.OJ());
        ycf += "[AS2Sender, InSitu] -- InSitu log info from parsing test: \r\n" + ycw.zcn;
      }
      else if (setting.S("InSitu-Start")) {
        ycf += "[AS1Sender, InSitu] Starting InSitu test.";
        // Requires a prior "InSitu-File". Otherwise an ewr with code 0 is thrown. On success, the
        // text from lE() is returned as the setting value.
        if (ycw == null) {
          throw new ewr(0, "InSituInfo is null.");
        }
        return this.lE();
      }
      else {
        return base.TO(setting);
      }
      return "";
    }

    public string X() {
      return popClient.RV();
    }

    public int t() {
      return popClient.Ri();
    }

    public string H() {
      return popClient.Rc();
    }

    public string D() {
      return popClient.Rd();
    }

    public string M() {
      return popClient.RE();
    }

    public void F(int messageNumber) {
      popClient.P(messageNumber);
    }

    public void P() {
      popClient.M();
    }

    public int z() {
      return popClient.RQ();
    }

    public string vn() {
      return popClient.RJ();
    }

    public int vS() {
      return popClient.Rx();
    }

    public int vg() {
      return popClient.Rx();
    }

    public string vq() {
      return popClient.Rp();
    }

    public string va() {
      return popClient.RK();
    }

    public string vE() {
      return popClient.RN();
    }

    public string vX() {
      return popClient.RR();
    }

    public string vt() {
      return popClient.RR();
    }

    /// <summary>
    /// Reports the generated id only after a() has produced one. Before that, it returns the
    /// literal ycb, including "*".
    /// </summary>
    public override string fr() {
      if (ycb.Equals("*") && this.generatedMessageId.Length > 0) {
        return this.generatedMessageId;
      }
      else return ycb;
    }

    public void t(string value) {
      popClient.D(value);
    }

    public string vH() {
      return popClient.Rl();
    }

    public void R(string value) {
      popClient.M(value);
    }

    public string vD() {
      return popClient.RO();
    }

    /// <summary>
    /// A takes priority over xyh, and the port comes from h. After vT connects, a non-zero count
    /// selects the last message. For example, 3 messages gives P(3) and then M().
    /// </summary>
    public override void vT() {
      if (!this.A.Equals("")) {
        popClient.t(this.A);
      }
      else {
        popClient.t(this.xyh);
      }
      popClient.H(this.h);
      popClient.vT();
      int messageCount = popClient.Ri();
      if (messageCount > 0) {
        popClient.P(messageCount);
        popClient.M();
      }
    }

    public void vM() {
      popClient.vZ();
    }

    public bool vP() {
      return popClient.vJ();
    }

    public void L(bool value) {
      popClient.OW(value);
    }

    public void vz() {
      popClient.B();
    }

    public string ln() {
      return this.xyh;
    }

    public void j(string mailServer) {
      this.xyh = mailServer;
    }

    /// <summary>
    /// Passes the flag to the base class and to each client that exists.
    /// </summary>
    public override void TN(bool value) {
      base.TN(value);
      if (this.popClient != null) {
        this.popClient.TN(value);
      }
      if (this.smtpClient != null) {
        this.smtpClient.TN(value);
      }
    }

    public void FireHeader(string field, string value) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireHeader(field, value);
      }
    }

    public void t(int statusCode, string description) {
    }

    public void FireMessageList(int messageNumber, string messageId, int size) {
    }

    public void FireExpand(string address) {
    }

    public void FirePITrail(int direction, string message) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FirePITrail(direction, message);
      }
    }

    public void lS() {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireStartTransfer();
      }
    }

    /// <summary>
    /// Only the byte count reaches ownerComponent. Direction, percentage and data are dropped, and
    /// the five-argument overload below does the same.
    /// </summary>
    public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireTransfer(bytesTransferred);
      }
    }

    public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool eot) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireTransfer(bytesTransferred);
      }
    }

    public void lg() {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireEndTransfer();
      }
    }

    public override void FireSSLStatus(string message) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireSSLStatus(message);
      }
    }

    public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
      if (this.ownerComponent != null) {
        this.ownerComponent.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
      }
    }

    public void k(etK certificate) {
      if (this.popClient != null) {
        this.popClient.UV(certificate);
      }
      if (this.smtpClient != null) {
        this.smtpClient.UV(certificate);
      }
    }

    /// <summary>
    /// popClient's certificate wins whenever popClient exists. smtpClient is consulted only when
    /// popClient is null.
    /// </summary>
    public etK lq() {
      if (this.popClient != null) {
        return this.popClient.OM();
      }
      else if (this.smtpClient != null) {
        return this.smtpClient.OM();
      }
      else return null;
    }

    /// <summary>
    /// Sets the key on both clients, while la() reads it back from popClient alone.
    /// </summary>
    public void E(etP key) {
      this.popClient.OJ(key);
      this.smtpClient.OJ(key);
    }

    public etP la() {
      return this.popClient.UW();
    }

    public override void Op(etP key) {
      this.smtpClient.Op(key);
      this.popClient.Op(key);
    }

    public override etP UQ() {
      return this.popClient.UQ();
    }

    public override etP UK() {
      return this.popClient.UK();
    }

    public override int UA() {
      return this.popClient.UA();
    }

    public override void Of(int mode) {
      this.popClient.Of(mode);
      this.smtpClient.Of(mode);
    }

    /// <summary>
    /// D() and vE() read Rd and RN from popClient, so the result depends on the state popClient
    /// holds.
    /// </summary>
    protected internal override BhJ fx() {
      return this.t(D(), vE());
    }

    /// <summary>
    /// Runs in two phases. Configuration errors return " ERROR:" followed by ycf. Send errors from
    /// q() return an "[InSitu.cs] ERROR" text. Success returns "OK". Exceptions are never thrown to
    /// the caller.
    /// </summary>
    public string lE() {
      try {
        BhJ testCase = ycw.C();
        if (testCase == null) {
          throw new Exception("No test case!");
        }
        BdK message = base.g();
        // The first zch entry, prefixed with ycw.O, is the message body, and zci[0] goes with it.
        // Later zch entries become attachments. For example, with three entries, indexes 1 and 2
        // are added through ay().
        message.P(ycw.O + (string) testCase.zch[0]);
        message.g((string) testCase.zci[0]);
        if (testCase.zch.Count > 1) {
          for (int i = 1; i < testCase.zch.Count; i++) {
            Bdx attachment = new Bdx(ycw.O + (string) testCase.zch[i]);
            this.ay().Add(attachment);
          }
        }
        // Sender and server come from ycw, and the recipient comes from the test case, all set
        // through the same members a normal caller would use.
        this.OU(ycw.N);
        this.V(testCase.y);
        base.j(ycw.zcm);
        ycf += "[InSitu.cs] Performing test. AS1From: " + this.vh() + "; AS1To = " + this.E() + "\r\n";
        this.j(ycw.w);
        if (testCase.J) this.w(1);
        if (testCase.zcd) {
          // When zcd is set, a signing certificate is built from ycw's three values with type 2
          // and passed to bY.
          etP signingCert = new etP(2, ycw.A, ycw.K, ycw.e);
          bY(signingCert);
        }
        // Without zce, L("") is applied. With it, base.r.w() is cleared and replaced by a single
        // entry loaded from ycw.b combined with testCase.N.
        if (!testCase.zce) {
          this.L("");
        }
        else {
          base.r.w().Clear();
          base.r.w().Add(new etP(Path.Combine(ycw.b, testCase.N)));
        }
        // When g is set, UM receives the sender. L then picks between Uw("") and a certificate
        // loaded from ycw.b combined with testCase.b.
        if (testCase.g) {
          UM(this.vh());
          if (!testCase.L) {
            Uw("");
          }
          else {
            UF(new etP(Path.Combine(ycw.b, testCase.b)));
          }
        }
        ycf += "[InSitu.cs] Set all InSitu configuration.";
        this.SQ(testCase);
        this.Sj(ycw);
      }
      catch (Exception e) {
        return " ERROR: " + e.Message + "; \r\nDebug Info: " + ycf;
      }

      try {
        // q() runs only after every setting above succeeded, so a configuration failure never
        // sends anything.
        this.q();
        ycf += "[InSitu.cs] InSitu test was successful.";
        return "OK";
      }
      catch (Exception exception) {
        return "[InSitu.cs] ERROR in InSitu: " + TO("debuginfo") + " - " + exception.Message;
      }
    }
  }
}
