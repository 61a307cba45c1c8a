/*
 * Receives a GISB HTTP post, turns it into EDI data and builds the synchronous reply. The request
 * comes from the HTTP context through oQ, or is set directly with z and GM; oD splits headers from
 * body, and oi reads the multipart form fields into the request fields and validates them. mw then
 * runs DoSecurity through the SyncGisbPgpEngine and writes the EDI data to a stream or file, and
 * mo builds either a plain status page or a multipart acknowledgement receipt, optionally
 * PGP-signed. The PGP engine calls back into IA and QA, which set the encrypted and signed flags
 * that DoSecurity checks. DoSynchronized runs mw and then mo, and oG sends the result.
 */
using System;
using System.IO;
using System.Globalization;

namespace alviVia {
  /// <summary>The sync GISB receiver engine that Gisbreceiver creates (the async twin is GisbReceiverEngine).</summary>
  internal sealed class SyncGisbReceiverEngine : egJ, Bdo, BPN {
    #region Private Static Fields

    /// <summary>
    /// Log category tokens that IsOn looks for inside logOptions.
    /// </summary>
    private static string LOGALL = "all";
    private static string LOGSTATUS = "status";
    private static string LOGERRORS = "errors";
    private static string LOGREQUEST = "request";
    private static string LOGPAYLOAD = "payload";
    private static string LOGRECEIPT = "receipt";

    #endregion

    #region Private Instance Variables

    //
    // Request fields
    //
    public string fromID = "";
    public string toID = "";
    public string versionX = "";
    public string serverId = "";
    public string errorData = "";
    public string receiptDispositionTo = "";
    public string receiptSecurity = "";
    public string receiptReportType = "";
    public string errString = "";
    private string traceLog = "";
    public string transactionId = "";
    /// <summary>
    /// Gets every form field except input-data, with lowercased names, in the order oi meets them.
    /// </summary>
    private Bha requestHeaders = new Bha();
    private byte[] inboundPayload = ewY.h;

    //
    // Response data
    //
    public byte[] outboundPayload = ewY.h;
    public string outboundHeaders = "";
    /// <summary>
    /// While true, oD splits and checks the headers again. z and GM set it so that a directly
    /// supplied message is parsed, and oQ clears it because it reads the headers separately from
    /// the body.
    /// </summary>
    private bool forceHeaders = true;
    private bool parseMessage = true;
    public string status = "";
    protected internal Bdq LogStream = null;
    private byte[] rawPayload = ewY.h;
    private string payloadContentType = "";
    private string payloadHeaders = "";
    private string receiptSecuritySelection = "";
    private BgN ediData = new BgN();
    private string contentType = "";

    //
    // Original request
    //
    protected internal string inboundHeaders = "";
    protected internal byte[] inboundMessage = ewY.h;
    private BiM sink = null;
    private BPN pgpEvents = null;
    private SyncGisbPgpEngine pgp = null;
    /// <summary>
    /// .NET date format that Bdq.P uses to build the time-c status line. It can be changed through
    /// the TimeCFormat setting in TO.
    /// </summary>
    private string timeCFormat = "yyyyMMddHHmmss";
    private string timeCQualifier = "";
    private Bhg httpContext = Bhg.S();
    /// <summary>
    /// Set through the ContentTypeInPayload setting; when true, mo moves the Content-Type header to
    /// the front of the payload.
    /// </summary>
    private bool adjustContentTypePayload = false;
    private bool requireEncryption = false;
    private bool requireSignature = false;
    /// <summary>
    /// encrypted and signed start false for each parse (ClearData and ou). They turn true only
    /// through the IA and QA callbacks during PGP processing, and DoSecurity reads them to enforce
    /// RequireEncryption and RequireSignature.
    /// </summary>
    private bool encrypted = false;
    private bool signed = false;
    /// <summary>
    /// Comma-separated categories checked by IsOn; by default only status and error logging are on.
    /// </summary>
    private string logOptions = "status,errors";

    #endregion

    #region Private Instance Constructor

    /// <summary>
    /// callSink is stored once for each interface it implements, as sink (BiM) and as pgpEvents
    /// (BPN). A sink that implements neither means errors, log and PGP events are not forwarded.
    /// The PGP engine gets this object as its event target, so its callbacks come back through rh,
    /// Qb, IA, QA, IW and WT.
    /// </summary>
    public SyncGisbReceiverEngine(object callSink, object controlSink) : base(controlSink) {
      if (callSink is BiM) {
        sink = (BiM)callSink;
      }
      if (callSink is BPN) {
        pgpEvents = (BPN)callSink;
      }
      LogStream = new Bdq(this);
      pgp = new SyncGisbPgpEngine(this, controlSink);
    }
    #endregion

    #region Public Instance Methods

    public string GetLogOptions() {
      return logOptions;
    }

    public void SetLogOptions(string value) {
      logOptions = value;
    }

    /// <summary>
    /// The match is an ordinal, case-sensitive substring test, and "all" turns on every category.
    /// For example, with "status,errors", IsOn("errors") is true and IsOn("payload") is false.
    /// </summary>
    protected internal bool IsOn(string s) {
      return logOptions.IndexOf(LOGALL, StringComparison.Ordinal) != -1 || logOptions.IndexOf(s, StringComparison.Ordinal) != -1;
    }

    public string o() {
      return fromID;
    }

    public string w() {
      return toID;
    }

    public string n() {
      return versionX;
    }

    public string S() {
      return errorData;
    }

    public BgN B() {
      return ediData;
    }

    public string Y() {
      return LogStream.Y();
    }

    public string R() {
      return LogStream.k();
    }

    public void B(string value) {
      LogStream.o(value);
    }

    public byte[] k() {
      return outboundPayload;
    }

    public string u() {
      return outboundHeaders;
    }

    public string E() {
      return receiptSecurity;
    }

    public void D(string value) {
      receiptSecurity = value;
    }

    public string L() {
      return serverId;
    }

    public void k(string value) {
      serverId = value;
    }

    public string GetPGPProvider() {
      return pgp.cj();
    }

    public void SetPGPProvider(string value) {
      pgp.Di(value);
    }

    public bool GetRequireEncryption() {
      return requireEncryption;
    }

    public void SetRequireEncryption(bool value) {
      requireEncryption = value;
    }

    public bool GetRequireSignature() {
      return requireSignature;
    }

    public void SetRequireSignature(bool value) {
      requireSignature = value;
    }

    /// <summary>
    /// Gives an empty array instead of null.
    /// </summary>
    public byte[] j() {
      return inboundMessage == null ? ewY.h : inboundMessage;
    }

    public byte[] P() {
      return pgp.i();
    }

    public void V(byte[] value) {
      pgp.D(value);
    }

    public byte[] oa() {
      return pgp.E();
    }

    public void u(byte[] value) {
      pgp.H(value);
    }

    /// <summary>
    /// Supplying the whole raw message sets forceHeaders, so the next oD splits the header block
    /// off its front.
    /// </summary>
    public void z(byte[] value) {
      forceHeaders = true;
      this.inboundMessage = value;
    }

    public string oo() {
      return inboundHeaders;
    }

    /// <summary>
    /// Supplying headers separately also sets forceHeaders, but SplitRequest leaves the message as
    /// it is because inboundHeaders is no longer empty.
    /// </summary>
    public void GM(string value) {
      forceHeaders = true;
      inboundHeaders = value;
    }

    public string om() {
      return receiptReportType;
    }

    public string ow() {
      return errString;
    }

    public void Gw(string value) {
      errString = value;
    }

    public string ox() {
      return transactionId;
    }

    public void GB(string value) {
      transactionId = value;
    }

    public Bha ov() {
      return requestHeaders;
    }

    public string GetLogFilename() {
      return this.LogStream.u();
    }

    public void SetLogFilename(string value) {
      this.LogStream.X(value);
    }

    public int GetLogLevel() {
      return pgp.n();
    }

    public void SetLogLevel(int value) {
      pgp.R(value);
    }

    /// <summary>
    /// A null context leaves the current one, which starts as Bhg.S().
    /// </summary>
    public void Gk(object context) {
      if (context != null) {
        httpContext = new Bhg(context);
      }
    }

    public void E(string name, string value) {
      pgp.t(name, value);
    }

    /// <summary>
    /// Only the name TransactionId is answered, by passing transactionId to s.fx. Any other name
    /// returns false without touching s.
    /// </summary>
    public bool II(BSL s, string name) {
      if (String.Equals(name, "TransactionId")) {
        s.fx(transactionId);
      } else {
        return false;
      }
      return true;
    }
    #endregion

    #region Private Instance Methods

    /// <summary>Writes text to the log file with this suffix (.log, .req, .dat, .err, .receipt).</summary>
    private void Log(string suffix, string text) {
      LogStream.n(suffix, text);
    }

    /// <summary>Writes bytes to the log file with this suffix.</summary>
    private void Log(string suffix, byte[] data) {
      LogStream.i(suffix, data ?? ewY.h);
    }

    /// <summary>
    /// With status on, the request is framed into the .log file; with request on, a raw copy goes
    /// to .req. The client IP line is written to .log whatever the options are, whenever the
    /// context has a request.
    /// </summary>
    private void WriteLogRequest() {
      if (IsOn(LOGSTATUS)) {
        Log(".log", "\r\n---BEGIN REQUEST---\r\n");
        Log(".log", inboundHeaders + "\r\n");
        Log(".log", inboundMessage);
        Log(".log", "\r\n---END REQUEST---\r\n");
      }
      if (IsOn(LOGREQUEST)) {
        Log(".req", inboundHeaders + "\r\n");
        Log(".req", inboundMessage);
      }
      Bhg context = httpContext;
      if (context != null) {
        BhM request = context.pU();
        if (request != null) Log(".log", "IP: " + request.pI() + "\r\n");
      }
    }

    /// <summary>
    /// Data of up to 1,000,000 bytes is logged whole. Anything larger puts only its first 10,000
    /// bytes in .log, followed by a note. For example, 2,500,000 bytes logs 10,000 bytes and then
    /// "Full length was 2500000 bytes". In that branch the full .dat copy is written under the
    /// status option.
    /// </summary>
    private void WriteEDILog() {
      if (IsOn(LOGSTATUS)) {
        Log(".log", "\r\n---BEGIN EDI DATA---\r\n");
      }
      byte[] data = ediData.L() ?? ewY.h;
      if (data.Length <= 1000000) {
        if (IsOn(LOGSTATUS)) {
          Log(".log", data);
        }
        if (IsOn(LOGPAYLOAD)) {
          Log(".dat", data);
        }
      } else {
        byte[] truncated = new byte[10000];
        Buffer.BlockCopy(data, 0, truncated, 0, truncated.Length);
        if (IsOn(LOGSTATUS)) {
          Log(".log", truncated);
          Log(".log", "\r\n\r\nEDI data truncated at " + truncated.Length.ToString() + " bytes. Full length was " + data.Length.ToString() + " bytes. Please see the .dat file for the full data.");
          Log(".dat", data);
        }
      }
      if (IsOn(LOGSTATUS)) {
        Log(".log", "\r\n---END EDI DATA---\r\n");
      }
    }

    /// <summary>
    /// The same message goes to .err under the errors option and to .log under the status option.
    /// </summary>
    private void LogError(string message) {
      if (IsOn(LOGERRORS)) {
        Log(".err", "\r\nERROR: " + message + "\r\n");
      }
      if (IsOn(LOGSTATUS)) {
        Log(".log", "\r\nERROR: " + message + "\r\n");
      }
    }

    /// <summary>
    /// With status on, the response is framed in .log; with receipt on, headers and body go to
    /// .receipt.
    /// </summary>
    private void WriteLogResponse() {
      if (IsOn(LOGSTATUS)) {
        Log(".log", "\r\n---BEGIN RESPONSE---\r\n");
        Log(".log", outboundHeaders + "\r\n");
        Log(".log", outboundPayload);
        Log(".log", "\r\n---END RESPONSE---\r\n");
      }
      if (IsOn(LOGRECEIPT)) {
        Log(".receipt", outboundHeaders + "\r\n");
        Log(".receipt", outboundPayload);
      }
    }

    /// <summary>
    /// The body is read in 4096-byte chunks until Af returns 0. The header collection is rebuilt as
    /// "Name: value\r\n" lines. An ewr passes through unchanged, and any other failure is wrapped
    /// as code 703.
    /// </summary>
    public void oQ() {
      // Reads the request's headers and body from the HTTP context (the async twin reads them
      // through JPz).
      traceLog += "[GISBReceiver] Reading request.\r\n";
      forceHeaders = false;
      Bhg context = httpContext;
      if (context == null) throw new ewr(704, "There is not a current HTTP Context.");
      try {
        BhM request = context.pU();
        edB body = new edB();
        BSi stream = (BSi)request.pl();
        byte[] chunk = new byte[4096];
        int count;
        while ((count = stream.Af(chunk, 0, chunk.Length)) > 0) body.Af(chunk, 0, count);
        inboundMessage = body.V();
        System.Collections.Specialized.NameValueCollection headers = request.pe();
        edM text = new edM();
        foreach (string key in headers.AllKeys) text.M(key + ": " + headers.Get(key) + "\r\n");
        inboundHeaders = text.j();
      } catch (ewr) {
        throw;
      } catch (Exception ex) {
        throw new ewr(ex, 703, ewr.n(ex));
      }
      traceLog += "[GISBReceiver] Finished reading request.\r\n";
    }

    /// <summary>
    /// Parses inboundHeaders into a new Bha on each call and returns eLh.S's lookup of the name.
    /// </summary>
    private string GetHeaderValue(string name, bool required) {
      Bha headers = new Bha();
      eLh.n(headers, inboundHeaders);
      return eLh.S(headers, name);
    }

    /// <summary>
    /// Case-insensitive, but only the exact value multipart/form-data is refused. For example,
    /// "multipart/form-data; boundary=x" passes this check.
    /// </summary>
    private void CheckContentType(bool required) {
      contentType = GetHeaderValue("Content-Type", required);
      if (contentType.ToLower(CultureInfo.InvariantCulture).Equals("multipart/form-data")) {
        throw new ewr(703, "Post does not appear to be a valid GISB post.");
      }
    }

    /// <summary>
    /// The response is logged before the null check. The headers parsed from outboundHeaders are
    /// copied one by one, and Content-Length is then set from the payload length before the body is
    /// written and the response finished with pT and pv. Every failure is logged; an ewr is thrown
    /// again as it is, and anything else becomes code 771.
    /// </summary>
    public void oG() {
      try {
        Bhg context = httpContext;
        if (context == null) {
          throw new ewr(721, "There is no HTTP environment in which to send a response.");
        }
        Bhd httpResponse = context.pd();
        WriteLogResponse();
        if (outboundPayload == null) {
          throw new ewr(705, "There is no response to send.");
        }
        eLh parser = new eLh();
        parser.L(outboundHeaders);
        parser.C();
        for (int i = 0; i < parser.S(); i++) httpResponse.IT(parser.H(i), parser.M(i));
        httpResponse.IT("Content-Length", outboundPayload.Length.ToString());
        httpResponse.fG(outboundPayload);
        httpResponse.pT();
        httpResponse.pv();
      } catch (Exception ex) {
        LogError(ewr.n(ex));
        if (ex is ewr) {
          throw (ewr)ex;
        }
        string message = "Exception: " + ewr.n(ex);
        throw new ewr(771, message);
      }
    }

    /// <summary>
    /// Runs only when no headers have been set. Any failure inside the try, including the
    /// missing-separator case, comes out as code 702 with the generic message.
    /// </summary>
    private void SplitRequest() {
      if (inboundHeaders.Equals("")) {
        if (inboundMessage == null) {
          throw new ewr(704, "No message to process.");
        }
        try {
          // The headers are split off the front of the message at its first blank line (the
          // async twin splits with JJP).
          edB message = new edB();
          message.Tp(inboundMessage);
          int end = message.OW(ewY.c);
          if (end < 0) throw new ewr(702, "No blank line separates the header from the body.");
          // Bytes before the separator become the header text, and the body starts 4 bytes past
          // the separator's offset.
          inboundHeaders = ewa.Bq(message.D(0, end));
          inboundMessage = message.OI(end + 4);
        } catch (Exception) {
          throw new ewr(702, "Request does not contain headers, or the headers could not be parsed.");
        }
      }
    }

    /// <summary>
    /// EnsureRequest comes first, so an empty message is read from the HTTP context before the
    /// headers are split.
    /// </summary>
    public void oD() {
      EnsureRequest();
      if (forceHeaders) {
        SplitRequest();
        CheckContentType(false);
        forceHeaders = false;
      }
      traceLog += "[GISBReceiver] Finished parsing headers.\r\n";
    }

    /// <summary>
    /// Reads from the HTTP context only when no message has been set. It throws 704 if even that
    /// leaves it empty.
    /// </summary>
    private void EnsureRequest() {
      if (inboundMessage == null || inboundMessage.Length == 0) {
        oQ();
      }
      if (inboundMessage == null || inboundMessage.Length == 0) {
        throw new ewr(704, "No request specified.");
      }
    }

    /// <summary>
    /// For example, text form-data; name="from" with name "name" finds name=", starts after the
    /// opening quote and stops at the next quote, giving from. Returns "" when the parameter or its
    /// closing quote is missing.
    /// </summary>
    private string GetParameterValue(string name, string text) {
      int index = text.IndexOf(name + "=\"", StringComparison.Ordinal);
      if (index == -1) {
        return "";
      }
      int start = index + name.Length + 2;
      int end = text.IndexOf("\"", start, StringComparison.Ordinal);
      if (end == -1) {
        return "";
      }
      return ewa.Bl(text, start, end);
    }

    /// <summary>
    /// Returns the engine to its initial state, including default log options and a new PGP engine.
    /// requireEncryption, requireSignature, httpContext, adjustContentTypePayload and the sinks
    /// keep their values.
    /// </summary>
    public void ou() {
      fromID = "";
      toID = "";
      versionX = "";
      serverId = "";
      errorData = "";
      receiptDispositionTo = "";
      receiptSecurity = "";
      receiptReportType = "";
      errString = "";
      traceLog = "";
      transactionId = "";
      requestHeaders = new Bha();
      inboundPayload = ewY.h;
      outboundPayload = ewY.h;
      outboundHeaders = "";
      forceHeaders = true;
      parseMessage = true;
      status = "";
      LogStream.w();
      LogStream.o("");
      rawPayload = ewY.h;
      payloadContentType = "";
      payloadHeaders = "";
      receiptSecuritySelection = "";
      ediData = new BgN();
      contentType = "";
      inboundHeaders = "";
      inboundMessage = ewY.h;
      timeCFormat = "yyyyMMddHHmmss";
      timeCQualifier = "";
      signed = false;
      encrypted = false;
      logOptions = "status,errors";
      pgp = new SyncGisbPgpEngine(this, vdz);
    }

    /// <summary>
    /// Resets the fields one parse fills. outboundPayload and inboundPayload become null rather
    /// than empty, versionX defaults to 1.4, and each parse gets a new transaction id. The inbound
    /// headers and message are kept.
    /// </summary>
    void ClearData() {
      this.outboundPayload = null;
      this.outboundHeaders = "";
      this.errorData = "";
      this.fromID = "";
      this.toID = "";
      this.inboundPayload = null;
      this.receiptSecurity = "";
      this.receiptSecuritySelection = "";
      this.receiptDispositionTo = "";
      this.receiptReportType = "";
      this.ediData.g("");
      this.requestHeaders.Clear();
      this.versionX = "1.4";
      this.transactionId = GenerateTransactionId();
      this.signed = false;
      this.encrypted = false;
    }

    /// <summary>
    /// Any non-empty selection must contain pgp-signature somewhere, ignoring case, or the request
    /// fails with 663 and EEDM113. On a match, receiptSecurity makes DoReceiptNotification sign the
    /// receipt.
    /// </summary>
    void PrepareStatus() {
      if (!receiptSecuritySelection.Equals("")) {

        string value = receiptSecuritySelection.ToLower(CultureInfo.InvariantCulture);
        if (value.IndexOf("pgp-signature", StringComparison.Ordinal) == -1) {
          errString = "EEDM113: Invalid \"receipt-security-selection\"";
          string sErrorMsg = "Did not understand receipt-security-selection in request: " + receiptSecuritySelection;
          throw new ewr(663, sErrorMsg);
        }
        receiptSecurity = "pgp-signature";
      }
    }

    /// <summary>
    /// Checks run in a fixed order and the first missing field wins. All of them use code 651, with
    /// a different EEDM code in errString.
    /// </summary>
    void DoValidate() {
      if (fromID.Equals("")) {
        errString = "EEDM100: Missing \"from\" Common Code Identifier code";
        throw new ewr(651, "From field not specified in message.");
      }

      if (toID.Equals("")) {
        errString = "EEDM101: Missing \"to\" Common Code Identifier";
        throw new ewr(651, "To field not specified in message.");
      }

      if (ediData.M().Equals("")) {
        errString = "EEDM102: Missing input format";
        throw new ewr(651, "Input format field not specified in message.");
      }

      if (inboundPayload == null || inboundPayload.Length == 0) {
        errString = "EEDM103: Missing data file";
        throw new ewr(651, "Input data field not specified in message.");
      }
    }

    /// <summary>
    /// Part order matters. receipt-disposition-to or receipt-report-type raise an empty or 1.4
    /// version to 1.6, but a later version part overwrites that. For example, version=1.4 arriving
    /// after receipt-disposition-to leaves 1.4, and mo then sends a plain status page.
    /// </summary>
    public void oi() {
      oD();
      ClearData();
      exY entity = new exY(null, new object());
      entity.o(inboundHeaders);
      entity.Y(inboundMessage);
      entity.u();
      for (int i = 0; i < entity.fd().Count; i++) {
        exv part = entity.JP(i);
        string name = GetParameterValue("name", part.S());
        name = name.ToLower(CultureInfo.InvariantCulture);
        byte[] value = part.ca();
        if (!name.Equals("input-data")) {
          requestHeaders.Add(new BgK(name, ewa.Br(value)));
        }
        if (name.Equals("from")) {
          fromID = ewa.Br(value);
        }
        if (name.Equals("to")) {
          toID = ewa.Br(value);
        }
        if (name.Equals("input-format")) {
          ediData.g(ewa.Br(value));
        }
        if (name.Equals("input-data")) {
          inboundPayload = value;
          payloadContentType = part.F();
          payloadHeaders = part.cS();
          ediData.j(part.UO());
        }
        if (name.Equals("version")) {
          versionX = ewa.Br(value);
        }
        if (name.Equals("receipt-disposition-to")) {
          if (versionX.Length == 0 || versionX.Equals("1.4")) {
            versionX = "1.6";
          }
          receiptDispositionTo = ewa.Br(value);
        }
        if (name.Equals("receipt-report-type")) {
          if (versionX.Length == 0 || versionX.Equals("1.4")) {
            versionX = "1.6";
          }
          receiptReportType = ewa.Br(value);
        }
        if (name.Equals("receipt-security-selection")) {
          receiptSecuritySelection = ewa.Br(value);
        }
        // Runs after every part, so a bad selection fails as soon as its part is read.
        PrepareStatus();
        // The presence of this part alone rejects the request with 771, after the earlier parts
        // have already been recorded.
        if (name.Equals("receipt-delivery-option")) {
          string message = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
          throw new ewr(771, message);
        }
      }
      DoValidate();
    }

    /// <summary>
    /// Loads the input-data part's headers and body into the PGP engine and loops on the content
    /// type pgp.j reports. A signed type goes to cz, and a false result or an ewr records 732. An
    /// encrypted type goes to cM and then loops again. Errors are held in e2 until the payload has
    /// been copied out.
    /// </summary>
    void DoSecurity() {
      ewr e2 = null;
      pgp.cF();
      pgp.g(payloadHeaders);
      pgp.i(inboundPayload);
      bool flag = false;

      while (true) {
        string text = pgp.j().ToLower(CultureInfo.InvariantCulture);
        if (text.IndexOf("multipart/signed", StringComparison.Ordinal) != -1) {
          flag = true;
          bool flag2 = true;
          try {
            flag2 = pgp.cz();
          } catch (ewr) {
            flag2 = false;
          }

          if (!flag2) {
            errString = "EEDM604: The signature could not be verified.";
            e2 = new ewr(732, "The signature could not be validated.");
            break;
          }
        } else if (text.IndexOf("multipart/encrypted", StringComparison.Ordinal) != -1) {
          flag = true;
          try {
            pgp.cM();
          } catch (ewr ex2) {
            errString = "EEDM699: Decryption Error";
            e2 = ex2;
            break;
          }
        } else {
          // Runs only if no multipart type has been seen yet. A body that is a whole armored PGP
          // message goes to cM. A body holding its own MIME header block with a multipart/signed
          // or encrypted type is split at the first blank line and fed back through the loop.
          if (!flag) {
            try {
              string text2 = ewa.Bg(pgp.S());
              if (text2.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", StringComparison.Ordinal) && text2.EndsWith("\r\n-----END PGP MESSAGE-----\r\n", StringComparison.Ordinal)) {
                pgp.cM();
              } else if (text2.Contains("\r\n\r\n") && (text2.ToLower(CultureInfo.InvariantCulture).Contains("multipart/signed") || text2.ToLower(CultureInfo.InvariantCulture).Contains("multipart/encrypted"))) {
                int num = text2.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                pgp.g(text2.Substring(0, num));
                pgp.i(ewa.Bh(text2.Substring(num + 4)));
                continue;
              }
            } catch (ewr ex3) {
              errString = "EEDM699: Decryption Error";
              e2 = ex3;
            }
          }
          break;
        }
      }

      // The requirement checks run only with no pending error and pgp.M() equal to 1. The
      // signature check runs second, so its error replaces an encryption error.
      if (e2 == null && pgp.M() == 1) {
        if (GetRequireEncryption() && !encrypted) {
          errString = "EEDM602: File Not Encrypted.";
          e2 = new ewr(666, "The transmission was not encrypted.");
        }
        if (GetRequireSignature() && !signed) {
          errString = "EEDM604: The transmission was not signed.";
          e2 = new ewr(667, "The transmission was not signed.");
        }
      }
      inboundPayload = pgp.S();
      // When input-format is "error" (any case), the payload becomes errorData text. If it was
      // neither encrypted nor signed, the part headers are put in front, separated by one extra
      // CRLF when they already end in one and by two otherwise.
      if (ediData.M().ToLower(CultureInfo.InvariantCulture).Equals("error")) {
        errorData = ewa.Br(inboundPayload);
        if (!encrypted && !signed) errorData = payloadHeaders + (payloadHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n") + errorData;
      } else {
        ediData.w(inboundPayload);
      }
      if (e2 == null) {
        errString = "ok";
      } else {
        throw e2;
      }
    }

    /// <summary>
    /// LogStream gets L() when n() is false, and w() otherwise. Only ewr failures are caught,
    /// logged and thrown again; other exceptions escape without being logged here.
    /// </summary>
    public void mw() {
      if (!LogStream.n()) {
        LogStream.L();
      } else {
        LogStream.w();
      }
      ewr e2 = null;
      try {
        EnsureRequest();
        if (forceHeaders) {
          oD();
        }
        if (parseMessage) {
          oi();
        }
        WriteLogRequest();
        if (IsOn(LOGSTATUS)) {
          Log(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
        }

        DoSecurity();

        if (IsOn(LOGSTATUS)) {
          Log(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
        }

        WriteEDILog();

        // The EDI data goes to the stream the GISBData names, or else to its file, which is then
        // closed; the data held in memory is dropped.
        if ((ediData.C() != null) || (ediData.H().Length > 0)) {
          BSi output = ediData.C();
          try {
            try {
              if (output == null) {
                output = new BSC(ediData.H());
              }
              byte[] data = ediData.L() ?? ewY.h;
              output.WQ(data, 0, data.Length);
            } catch (IOException e3) {
              throw new ewr(751, ewr.n(e3));
            }
          } finally {
            // Close errors are ignored, so they cannot replace a write failure already raised as
            // 751.
            if (output != null) {
              try {
                output.vQ();
              } catch (IOException) { }
            }
            ediData.w(null);
          }
        }
      } catch (ewr e3) {
        LogError(ewr.n(e3));
        e2 = e3;
      }
      if (e2 != null) {
        throw e2;
      }
    }

    /// <summary>
    /// Builds 15 digits from a new Random: the first digit is 1 to 8 and the other fourteen are 0
    /// to 8, so the id never starts with 0.
    /// </summary>
    string GenerateTransactionId() {
      string value = "";
      Random rand = new Random();
      value += (rand.Next(0, 8) + 1).ToString();
      for (int i = 1; i < 15; i++) {
        value += rand.Next(0, 9).ToString();
      }
      return value;
    }

    void SetDefaultServerId() {
      serverId = "Default Server";
    }

    /// <summary>
    /// Each line is key=value followed by "*\r\n"; for example, errString "ok" gives
    /// "request-status=ok*". An empty serverId is replaced with the default and keeps that value.
    /// </summary>
    string GetStatusData() {
      if (serverId.Equals("")) {
        SetDefaultServerId();
      }
      string sAS2 = "";
      sAS2 += "time-c=" + Bdq.P(timeCFormat) + "*\r\n";
      if (timeCQualifier != null && timeCQualifier.Length > 0) {
        sAS2 += "time-c-qualifier=" + timeCQualifier + "*\r\n";
      }
      sAS2 += "request-status=" + errString + "*\r\n";
      sAS2 += "server-id=" + this.L() + "*\r\n";
      sAS2 += "trans-id=" + this.ox() + "*\r\n";
      return sAS2;
    }

    /// <summary>
    /// Sets only the payload. outboundHeaders keeps its value, which is "" after ClearData.
    /// </summary>
    public void DoStatusNotification() {
      string s = "<html>\r\n";
      s += GetStatusData();
      s += "</html>\r\n";
      outboundPayload = ewa.BU(s);
    }

    /// <summary>
    /// The title comes from the first character of errString: 'E' or an empty string gives Error,
    /// 'W' gives Warning and anything else gives Success. For example, "ok" gives Success and
    /// "EEDM604…" gives Error. The report has an HTML part and a plain status part, and
    /// dataEntity.g() runs before its body and headers are read.
    /// </summary>
    public void DoReceiptNotification() {
      exY dataEntity = new exY(null, vdz);

      exv receiptEntity = new exv();
      receiptEntity.i("text/html");
      
      string s = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
      switch (errString.Length > 0 ? errString[0] : 'E') {
        case 'E':
          s += "Error";
          break;
        case 'W':
          s += "Warning";
          break;
        default:
          s += "Success";
          break;
      }
      s += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
      s += GetStatusData();
      s += "\r\n</P> </BODY></HTML>\r\n";
      receiptEntity.gg(ewa.BU(s));

      dataEntity.fd().Clear();
      dataEntity.fd().Add(receiptEntity);

      exv statusEntity = new exv();
      statusEntity.i("text/plain");
      statusEntity.gg(ewa.BU(GetStatusData()));
      dataEntity.fd().Add(statusEntity);
      
      dataEntity.C("multipart/report; report-type=gisb-acknowledgement-receipt");
      dataEntity.g();
      // With pgp-signature chosen, the assembled body and headers go through pgp.Dj(true), and the
      // engine's output replaces them as the response.
      if (receiptSecurity.Equals("pgp-signature")) {
        pgp.cF();
        pgp.i(dataEntity.fO());
        pgp.g(dataEntity.fh());
        try {
          if (IsOn(LOGSTATUS)) { Log(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n"); }

          pgp.Dj(true);
        } finally {
          if (IsOn(LOGSTATUS)) { Log(".log", "\r\n---END PROCESS OPENPGP---\r\n"); }
        }
        outboundPayload = pgp.S();
        outboundHeaders = pgp.j();
      } else {
        outboundPayload = dataEntity.fO();
        outboundHeaders = dataEntity.fh();
      }
    }

    /// <summary>
    /// A receipt is sent only when the version is not 1.4, receipt-disposition-to is set and the
    /// report type is exactly gisb-acknowledgement-receipt (case-sensitive); every other case gets
    /// the plain status page.
    /// </summary>
    public void mo() {
      if (versionX.Equals("1.4")) {
        DoStatusNotification();
      } else if (receiptDispositionTo.Equals("")) {
        DoStatusNotification();
      } else if (!receiptReportType.Equals("gisb-acknowledgement-receipt")) {
        DoStatusNotification();
      } else {
        DoReceiptNotification();
      }
      // Puts the Content-Type line and a blank line in front of the payload and relabels the
      // header as text/plain. For example, a multipart/report response becomes text/plain with its
      // original type as the payload's first line.
      if (adjustContentTypePayload) {

        Bha headers = new Bha();
        eLh.n(headers, outboundHeaders);
        etz header = eLh.E(headers, "content-type");
        if (header != null) {
          edB formatter = new edB(ewa.BU(header.j() + ": " + header.Y()));
          formatter.Tp(ewa.BU("\r\n")).Tp(ewa.BU("\r\n"));
          formatter.Tp(outboundPayload);
          outboundPayload = formatter.V();
          header.P("text/plain");
          outboundHeaders = eLh.C(headers);
        }
      }
    }

    /// <summary>
    /// A response is always built, even after mw fails, so the failure's errString reaches the
    /// status page. An error from mw wins over one from mo, and a non-ewr error from mo is wrapped
    /// as 801.
    /// </summary>
    public void DoSynchronized() {
      ewr results = null;
      try {
        mw();
      } catch (ewr e) {
        results = e;
      } finally {
        try {
          mo();
        } catch (Exception e) {
          if (results == null) {
            if (e is ewr) {
              results = (ewr)e;
            } else {
              results = new ewr(801, ewr.n(e));
            }
          }
        }
      }
      if (results != null) {
        throw results;
      }
    }
    #endregion

    #region Protected Instance Methods

    /// <summary>
    /// For each named setting, a true setting.Or() returns the current value as a string (booleans
    /// as True or False); otherwise the value is stored and "" is returned. Names not listed go to
    /// base.TO. LogOptions is lowercased on the way in.
    /// </summary>
    protected internal override string TO(ewq setting) {
      if (setting.S("TimeCFormat")) {
        if (setting.Or()) {
          return timeCFormat;
        } else {
          timeCFormat = setting.OJ();
          return "";
        }
      } else if (setting.S("TimeCQualifier")) {
        if (setting.Or()) {
          return timeCQualifier;
        } else {
          timeCQualifier = setting.OJ();
          return "";
        }
      } else if (setting.S("LogFilename")) {
        if (setting.Or()) {
          return this.GetLogFilename();
        } else {
          SetLogFilename(setting.OJ());
          return "";
        }
      } else if (setting.S("ContentTypeInPayload")) {
        if (setting.Or()) {
          return adjustContentTypePayload.ToString();
        } else {
          adjustContentTypePayload = setting.Op();
          return "";
        }
      } else if (setting.S("VerifyHeaders")) {
        if (setting.Or()) {
          return pgp.ci().ToString();
        } else {
          pgp.DR(setting.Op());
          return "";
        }
      } else if (setting.S("PGPProvider")) {
        if (setting.Or()) {
          return this.GetPGPProvider();
        } else {
          this.SetPGPProvider(setting.Of());
          return "";
        }
      } else if (setting.S("PGPProviderType")) {
        if (setting.Or()) {
          return pgp.M().ToString();
        } else {
          pgp.k(setting.Oh());
          return "";
        }
      } else if (setting.S("ValidatePGPParams")) {
        if (setting.Or()) {
          return pgp.z().ToString();
        } else {
          pgp.a(setting.Op());
          return "";
        }
      } else if (setting.S("LogLevel")) {
        if (setting.Or()) {
          return this.GetLogLevel().ToString();
        } else {
          SetLogLevel(setting.Oh());
          return "";
        }
      } else if (setting.S("RequireEncryption")) {
        if (setting.Or()) {
          return this.GetRequireEncryption().ToString();
        } else {
          SetRequireEncryption(setting.Op());
          return "";
        }
      } else if (setting.S("LogOptions")) {
        if (setting.Or()) {
          return this.GetLogOptions();
        } else {
          this.SetLogOptions(setting.Of().ToLower(CultureInfo.InvariantCulture));
          return "";
        }
      } else if (setting.S("RequireSignature")) {
        if (setting.Or()) {
          return this.GetRequireSignature().ToString();
        } else {
          SetRequireSignature(setting.Op());
          return "";
        }
      } else {
        return base.TO(setting);
      }
    }

    /// <summary>
    /// Forwards the message, and also writes it to .log when status logging is on.
    /// </summary>
    public void rh(string message) {
      if (pgpEvents != null) {
        pgpEvents.rh(message);
      }
      if (IsOn(LOGSTATUS)) {
        Log(".log", message + "\r\n");
      }
    }

    public void Qb(string keyPGPAlgorithm, string keyPGPKeyID, string[] keyIDs) {
      if (pgpEvents != null) {
        pgpEvents.Qb(keyPGPAlgorithm, keyPGPKeyID, keyIDs);
      }
    }

    /// <summary>
    /// Forwards the event and marks the transmission encrypted for DoSecurity's RequireEncryption
    /// check.
    /// </summary>
    public void IA(string keyID, string publicKeyAlgorithm) {
      if (pgpEvents != null) {
        pgpEvents.IA(keyID, publicKeyAlgorithm);
      }
      encrypted = true;
    }

    /// <summary>
    /// Forwards the event and marks the transmission signed for DoSecurity's RequireSignature
    /// check.
    /// </summary>
    public void QA(string signerKeyID, string signerHashAlgorithm, string signerValidity) {
      if (pgpEvents != null) {
        pgpEvents.QA(signerKeyID, signerHashAlgorithm, signerValidity);
      }
      signed = true;
    }

    public void IW(string message, int level) {
      if (pgpEvents != null) {
        pgpEvents.IW(message, level);
      }
    }

    public void WT(long bytesSent, int percentDone, int fileIndex, bool[] done) {
      if (pgpEvents != null) {
        pgpEvents.WT(bytesSent, percentDone, fileIndex, done);
      }
    }

    /// <summary>
    /// Dropped unless callSink implemented BiM.
    /// </summary>
    public override void FireError(int errorCode, string description) {
      if (sink != null) {
        sink.FireError(errorCode, description);
      }
    }

    /// <summary>
    /// Passed on as sink.FireLog, and dropped when there is no BiM sink.
    /// </summary>
    public void Iy(string logType, byte[] text) {
      if (sink != null) {
        sink.FireLog(logType, text);
      }
    }
    #endregion
  }
}
