using System;
using System.IO;
using System.Globalization;
using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDIZen220r;

namespace nsoftware.IPWorksEDIZen220r {
  internal sealed class Receiver : ReceiverControl, IReceiver, IPGP {
    #region Private Static Fields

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
    private Headers requestHeaders = new Headers();
    private byte[] inboundPayload = GlobalMembers.EMPTYBYTEARRAY;

    //
    // Response data
    //
    public byte[] outboundPayload = GlobalMembers.EMPTYBYTEARRAY;
    public string outboundHeaders = "";
    private bool forceHeaders = true;
    private bool parseMessage = true;
    public string status = "";
    protected internal LogStreamWriter LogStream = null;
    private byte[] rawPayload = GlobalMembers.EMPTYBYTEARRAY;
    private string payloadContentType = "";
    private string payloadHeaders = "";
    private string receiptSecuritySelection = "";
    private EDIData ediData = new EDIData();
    private string contentType = "";

    //
    // Original request
    //
    protected internal string inboundHeaders = "";
    protected internal byte[] inboundMessage = GlobalMembers.EMPTYBYTEARRAY;
    private EventSink sink = null;
    private IPGP pgpEvents = null;
    private Pgp pgp = null;
    private string timeCFormat = "yyyyMMddHHmmss";
    private string timeCQualifier = "";
    private HttpEnvironment httpContext = HttpEnvironment.Current();
    private bool adjustContentTypePayload = false;
    private bool requireEncryption = false;
    private bool requireSignature = false;
    private bool encrypted = false;
    private bool signed = false;
    private string logOptions = "status,errors";

    #endregion

    #region Private Instance Constructor

    public Receiver(object callSink, object controlSink) : base(controlSink) {
      if (callSink is EventSink) {
        sink = (EventSink)callSink;
      }
      if (callSink is IPGP) {
        pgpEvents = (IPGP)callSink;
      }
      LogStream = new LogStreamWriter(this);
      pgp = new Pgp(this, controlSink);
    }
    #endregion

    #region Public Instance Methods

    public string GetLogOptions() {
      return logOptions;
    }

    public void SetLogOptions(string value) {
      logOptions = value;
    }

    protected internal bool IsOn(string s) {
      return logOptions.IndexOf(LOGALL, StringComparison.Ordinal) != -1 || logOptions.IndexOf(s, StringComparison.Ordinal) != -1;
    }

    public string GetFromID() {
      return fromID;
    }

    public string GetToID() {
      return toID;
    }

    public string GetVersion() {
      return versionX;
    }

    public string GetErrorData() {
      return errorData;
    }

    public EDIData GetEDIData() {
      return ediData;
    }

    public string GetLogFile() {
      return LogStream.LogFile;
    }

    public string GetLogDirectory() {
      return LogStream.LogDirectory;
    }

    public void SetLogDirectory(string value) {
      LogStream.LogDirectory = value;
    }

    public byte[] GetOutboundPayload() {
      return outboundPayload;
    }

    public string GetOutboundHeaders() {
      return outboundHeaders;
    }

    public string GetReceiptSecurity() {
      return receiptSecurity;
    }

    public void SetReceiptSecurity(string value) {
      receiptSecurity = value;
    }

    public string GetServerId() {
      return serverId;
    }

    public void SetServerId(string value) {
      serverId = value;
    }

    public string GetPGPProvider() {
      return pgp.PGPProvider;
    }

    public void SetPGPProvider(string value) {
      pgp.PGPProvider = value;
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

    public byte[] GetInboundMessage() {
      return inboundMessage == null ? GlobalMembers.EMPTYBYTEARRAY : inboundMessage;
    }

    public byte[] GetKeys() {
      return pgp.Keys;
    }

    public void SetKeys(byte[] value) {
      pgp.Keys = value;
    }

    public byte[] GetSignerKeys() {
      return pgp.SignerKeys;
    }

    public void SetSignerKeys(byte[] value) {
      pgp.SignerKeys = value;
    }

    public void SetInboundMessage(byte[] value) {
      forceHeaders = true;
      this.inboundMessage = value;
    }

    public string GetInboundHeaders() {
      return inboundHeaders;
    }

    public void SetInboundHeaders(string value) {
      forceHeaders = true;
      inboundHeaders = value;
    }

    public string GetReceiptReportType() {
      return receiptReportType;
    }

    public string GetRequestStatus() {
      return errString;
    }

    public void SetRequestStatus(string value) {
      errString = value;
    }

    public string GetTransactionId() {
      return transactionId;
    }

    public void SetTransactionId(string value) {
      transactionId = value;
    }

    public Headers GetRequestHeaders() {
      return requestHeaders;
    }

    public string GetLogFilename() {
      return this.LogStream.Filename;
    }

    public void SetLogFilename(string value) {
      this.LogStream.Filename = value;
    }

    public override int GetLogLevel() {
      return pgp.LogLevel;
    }

    public override void SetLogLevel(int value) {
      pgp.LogLevel = value;
    }

    public void SetHttpContext(object context) {
      if (context != null) {
        httpContext = new HttpEnvironment(context);
      }
    }

    public void SetCredentials(string user, string password) {
      pgp.SetCredentials(user, password);
    }

    public bool ItemNeeded(Serializable s, string name) {
      if (String.Equals(name, "TransactionId")) {
        s.Store(transactionId);
      } else {
        return false;
      }
      return true;
    }
    #endregion

    #region Private Instance Methods

    private void WriteLogRequest() {
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", "\r\n---BEGIN REQUEST---\r\n");
        LogStream.Write(".log", inboundHeaders + "\r\n");
        LogStream.Write(".log", inboundMessage);
        LogStream.Write(".log", "\r\n---END REQUEST---\r\n");
      }
      if (IsOn(LOGREQUEST)) {
        LogStream.Write(".req", inboundHeaders + "\r\n");
        LogStream.Write(".req", inboundMessage);
      }
      HttpEnvironment context = httpContext;
      if (context != null) {
        HttpRequestInfo request = context.GetRequest();
        if (request != null) LogStream.Write(".log", "IP: " + request.GetRemoteAddress() + "\r\n");
      }
    }

    private void WriteEDILog() {
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", "\r\n---BEGIN EDI DATA---\r\n");
      }
      byte[] data = ediData.Data;
      if (data.Length <= 1000000) {
        if (IsOn(LOGSTATUS)) {
          LogStream.Write(".log", data);
        }
        if (IsOn(LOGPAYLOAD)) {
          LogStream.Write(".dat", data);
        }
      } else {
        byte[] truncated = new byte[10000];
        ArrayUtil.Copy(data, 0, truncated, 0, truncated.Length);
        if (IsOn(LOGSTATUS)) {
          LogStream.Write(".log", truncated);
          LogStream.Write(".log", "\r\n\r\nEDI data truncated at " + truncated.Length.ToString() + " bytes. Full length was " + data.Length.ToString() + " bytes. Please see the .dat file for the full data.");
          LogStream.Write(".dat", data);
        }
      }
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", "\r\n---END EDI DATA---\r\n");
      }
    }

    private void LogError(string message) {
      if (IsOn(LOGERRORS)) {
        LogStream.Write(".err", "\r\nERROR: " + message + "\r\n");
      }
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", "\r\nERROR: " + message + "\r\n");
      }
    }

    private void WriteLogResponse() {
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", "\r\n---BEGIN RESPONSE---\r\n");
        LogStream.Write(".log", outboundHeaders + "\r\n");
        LogStream.Write(".log", outboundPayload);
        LogStream.Write(".log", "\r\n---END RESPONSE---\r\n");
      }
      if (IsOn(LOGRECEIPT)) {
        LogStream.Write(".receipt", outboundHeaders + "\r\n");
        LogStream.Write(".receipt", outboundPayload);
      }
    }

    public void ReadRequest() {
      RequestReader reader = new RequestReader(httpContext);
      traceLog += "[GISBReceiver] Reading request.\r\n";
      forceHeaders = false;
      inboundMessage = reader.GetBody();
      inboundHeaders = reader.GetHeaders();
      traceLog += "[GISBReceiver] Finished reading request.\r\n";
    }

    private string GetHeaderValue(string name, bool required) {
      Headers headers = new Headers();
      HeaderParser.Parse(headers, inboundHeaders);
      return HeaderUtil.GetValue(headers, name);
    }

    private void CheckContentType(bool required) {
      contentType = GetHeaderValue("Content-Type", required);
      if (contentType.ToLower(CultureInfo.InvariantCulture).Equals("multipart/form-data")) {
        throw new EDIException(703, "Post does not appear to be a valid GISB post.");
      }
    }

    public void SendResponse() {
      try {
        HttpEnvironment context = httpContext;
        if (context == null) {
          throw new EDIException(721, "There is no HTTP environment in which to send a response.");
        }
        HttpResponseInfo httpResponse = context.GetResponse();
        WriteLogResponse();
        if (outboundPayload == null) {
          throw new EDIException(705, "There is no response to send.");
        }
        HeaderParser parser = new HeaderParser();
        parser.SetText(outboundHeaders);
        parser.Split();
        for (int i = 0; i < parser.Count(); i++) httpResponse.AddHeader(parser.GetName(i), parser.GetValue(i));
        httpResponse.AddHeader("Content-Length", outboundPayload.Length.ToString());
        httpResponse.Write(outboundPayload);
        httpResponse.Flush();
        httpResponse.End();
      } catch (Exception ex) {
        LogError(EDIException.GetMessage(ex));
        if (ex is EDIException) {
          throw (EDIException)ex;
        }
        string message = "Exception: " + EDIException.GetMessage(ex);
        throw new EDIException(771, message);
      }
    }

    private void SplitRequest() {
      if (inboundHeaders.Equals("")) {
        if (inboundMessage == null) {
          throw new EDIException(704, "No message to process.");
        }
        try {
          MimeMessageSplitter splitter = new MimeMessageSplitter(inboundMessage);
          inboundHeaders = splitter.Headers;
          inboundMessage = splitter.Body;
        } catch (Exception) {
          throw new EDIException(702, "Request does not contain headers, or the headers could not be parsed.");
        }
      }
    }

    public void ParseHeaders() {
      EnsureRequest();
      if (forceHeaders) {
        SplitRequest();
        CheckContentType(false);
        forceHeaders = false;
      }
      traceLog += "[GISBReceiver] Finished parsing headers.\r\n";
    }

    private void EnsureRequest() {
      if (inboundMessage == null || inboundMessage.Length == 0) {
        ReadRequest();
      }
      if (inboundMessage == null || inboundMessage.Length == 0) {
        throw new EDIException(704, "No request specified.");
      }
    }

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
      return StringUtil.Substring(text, start, end);
    }

    public void Initialize() {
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
      requestHeaders = new Headers();
      inboundPayload = GlobalMembers.EMPTYBYTEARRAY;
      outboundPayload = GlobalMembers.EMPTYBYTEARRAY;
      outboundHeaders = "";
      forceHeaders = true;
      parseMessage = true;
      status = "";
      LogStream.Reset();
      LogStream.LogDirectory = "";
      LogStream.LogFile = "";
      rawPayload = GlobalMembers.EMPTYBYTEARRAY;
      payloadContentType = "";
      payloadHeaders = "";
      receiptSecuritySelection = "";
      ediData = new EDIData();
      contentType = "";
      inboundHeaders = "";
      inboundMessage = GlobalMembers.EMPTYBYTEARRAY;
      timeCFormat = "yyyyMMddHHmmss";
      timeCQualifier = "";
      signed = false;
      encrypted = false;
      logOptions = "status,errors";
      pgp = new Pgp(this, controlData);
    }

    void ClearData() {
      this.outboundPayload = null;
      this.outboundHeaders = "";
      this.errorData = "";
      this.fromID = "";
      this.toID = "";
      this.inboundPayload = null;
      this.receiptSecurity = "";
      this.requestHeaders.Clear();
      this.versionX = "1.4";
      this.transactionId = GenerateTransactionId();
      this.signed = false;
      this.encrypted = false;
    }

    void PrepareStatus() {
      if (!receiptSecuritySelection.Equals("")) {

        string value = receiptSecuritySelection.ToLower(CultureInfo.InvariantCulture);
        if (value.IndexOf("pgp-signature", StringComparison.Ordinal) == -1) {
          errString = "EEDM113: Invalid \"receipt-security-selection\"";
          string sErrorMsg = "Did not understand receipt-security-selection in request: " + receiptSecuritySelection;
          throw new EDIException(663, sErrorMsg);
        }
        receiptSecurity = "pgp-signature";
      }
    }

    void DoValidate() {
      if (fromID.Equals("")) {
        errString = "EEDM100: Missing \"from\" Common Code Identifier code";
        throw new EDIException(651, "From field not specified in message.");
      }

      if (toID.Equals("")) {
        errString = "EEDM101: Missing \"to\" Common Code Identifier";
        throw new EDIException(651, "To field not specified in message.");
      }

      if (ediData.Format.Equals("")) {
        errString = "EEDM102: Missing input format";
        throw new EDIException(651, "Input format field not specified in message.");
      }

      if (inboundPayload.Length == 0) {
        errString = "EEDM103: Missing data file";
        throw new EDIException(651, "Input data field not specified in message.");
      }
    }

    public void ParseRequest() {
      ParseHeaders();
      ClearData();
      SMIMEEntity entity = new SMIMEEntity(null, new object());
      entity.Headers = inboundHeaders;
      entity.Body = inboundMessage;
      entity.Parse();
      for (int i = 0; i < entity.Entities.Count; i++) {
        SMIMEPart part = entity.GetEntity(i);
        string name = GetParameterValue("name", part.ContentDisposition);
        name = name.ToLower(CultureInfo.InvariantCulture);
        byte[] value = part.Data;
        if (!name.Equals("input-data")) {
          requestHeaders.Add(new FormField(name, StringUtil.Decode(value)));
        }
        if (name.Equals("from")) {
          fromID = StringUtil.Decode(value);
        }
        if (name.Equals("to")) {
          toID = StringUtil.Decode(value);
        }
        if (name.Equals("input-format")) {
          ediData.Format = StringUtil.Decode(value);
        }
        if (name.Equals("input-data")) {
          inboundPayload = value;
          payloadContentType = part.ContentType;
          payloadHeaders = part.Headers;
          ediData.FileName = part.FileName;
        }
        if (name.Equals("version")) {
          versionX = StringUtil.Decode(value);
        }
        if (name.Equals("receipt-disposition-to")) {
          if (versionX.Length == 0 || versionX.Equals("1.4")) {
            versionX = "1.6";
          }
          receiptDispositionTo = StringUtil.Decode(value);
        }
        if (name.Equals("receipt-report-type")) {
          if (versionX.Length == 0 || versionX.Equals("1.4")) {
            versionX = "1.6";
          }
          receiptReportType = StringUtil.Decode(value);
        }
        if (name.Equals("receipt-security-selection")) {
          receiptSecuritySelection = StringUtil.Decode(value);
        }
        PrepareStatus();
        if (name.Equals("receipt-delivery-option")) {
          string message = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
          throw new EDIException(771, message);
        }
      }
      DoValidate();
    }

    void DoSecurity() {
      EDIException e2 = null;
      pgp.Reset();
      pgp.Headers = payloadHeaders;
      pgp.Data = inboundPayload;
      bool flag = false;

      while (true) {
        string text = pgp.Headers.ToLower(CultureInfo.InvariantCulture);
        if (text.IndexOf("multipart/signed", StringComparison.Ordinal) != -1) {
          flag = true;
          bool flag2 = true;
          try {
            flag2 = pgp.VerifySignature();
          } catch (EDIException) {
            flag2 = false;
          }

          if (!flag2) {
            errString = "EEDM604: The signature could not be verified.";
            e2 = new EDIException(732, "The signature could not be validated.");
            break;
          }
        } else if (text.IndexOf("multipart/encrypted", StringComparison.Ordinal) != -1) {
          flag = true;
          try {
            pgp.Decrypt();
          } catch (EDIException ex2) {
            errString = "EEDM699: Decryption Error";
            e2 = ex2;
            break;
          }
        } else {
          if (!flag) {
            try {
              string text2 = StringUtil.DecodeRaw(pgp.Data);
              if (text2.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", StringComparison.Ordinal) && text2.EndsWith("\r\n-----END PGP MESSAGE-----\r\n", StringComparison.Ordinal)) {
                pgp.Decrypt();
              } else if (text2.Contains("\r\n\r\n") && (text2.ToLower(CultureInfo.InvariantCulture).Contains("multipart/signed") || text2.ToLower(CultureInfo.InvariantCulture).Contains("multipart/encrypted"))) {
                int num = text2.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                pgp.Headers = text2.Substring(0, num);
                pgp.Data = StringUtil.EncodeRaw(text2.Substring(num + 4));
                continue;
              }
            } catch (EDIException ex3) {
              errString = "EEDM699: Decryption Error";
              e2 = ex3;
            }
          }
          break;
        }
      }

      if (e2 == null && pgp.PGPProviderType == 1) {
        if (GetRequireEncryption() && !encrypted) {
          errString = "EEDM602: File Not Encrypted.";
          e2 = new EDIException(666, "The transmission was not encrypted.");
        }
        if (GetRequireSignature() && !signed) {
          errString = "EEDM604: The transmission was not signed.";
          e2 = new EDIException(667, "The transmission was not signed.");
        }
      }
      inboundPayload = pgp.Data;
      if (ediData.Format.ToLower(CultureInfo.InvariantCulture).Equals("error")) {
        errorData = StringUtil.Decode(inboundPayload);
        if (!encrypted && !signed) errorData = payloadHeaders + (payloadHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n") + errorData;
      } else {
        ediData.Data = inboundPayload;
      }
      if (e2 == null) {
        errString = "ok";
      } else {
        throw e2;
      }
    }

    public void Process() {
      if (!LogStream.Loaded) {
        LogStream.Load();
      } else {
        LogStream.Reset();
      }
      EDIException e2 = null;
      try {
        EnsureRequest();
        if (forceHeaders) {
          ParseHeaders();
        }
        if (parseMessage) {
          ParseRequest();
        }
        WriteLogRequest();
        if (IsOn(LOGSTATUS)) {
          LogStream.Write(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
        }

        DoSecurity();

        if (IsOn(LOGSTATUS)) {
          LogStream.Write(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
        }

        WriteEDILog();

        if ((ediData.TextProcessor != null) || (ediData.Options.Length > 0)) {
          TextProcessor textProcessor = ediData.TextProcessor;
          try {
            try {
              if (textProcessor == null) {
                textProcessor = new PlainTextProcessor(ediData.Options);
              }
              textProcessor.Transform(ediData.Data);
            } catch (IOException e3) {
              throw new EDIException(751, EDIException.GetMessage(e3));
            }
          } finally {
            if (textProcessor != null) {
              try {
                textProcessor.Close();
              } catch (IOException) { }
            }
            ediData.Data = null;
          }
        }
      } catch (EDIException e3) {
        LogError(EDIException.GetMessage(e3));
        e2 = e3;
      }
      if (e2 != null) {
        throw e2;
      }
    }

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

    string GetStatusData() {
      if (serverId.Equals("")) {
        SetDefaultServerId();
      }
      string sAS2 = "";
      sAS2 += "time-c=" + LogStreamWriter.FormatDateTime(timeCFormat) + "*\r\n";
      if (timeCQualifier != null && timeCQualifier.Length > 0) {
        sAS2 += "time-c-qualifier=" + timeCQualifier + "*\r\n";
      }
      sAS2 += "request-status=" + errString + "*\r\n";
      sAS2 += "server-id=" + this.GetServerId() + "*\r\n";
      sAS2 += "trans-id=" + this.GetTransactionId() + "*\r\n";
      return sAS2;
    }

    public void DoStatusNotification() {
      string s = "<html>\r\n";
      s += GetStatusData();
      s += "</html>\r\n";
      outboundPayload = StringUtil.Encode(s);
    }

    public void DoReceiptNotification() {
      SMIMEEntity dataEntity = new SMIMEEntity(null, this);

      SMIMEPart receiptEntity = new SMIMEPart();
      receiptEntity.SetContentTypeKeepFormatting("text/html");
      
      string s = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
      switch (errString[0]) {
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
      receiptEntity.Data = StringUtil.Encode(s);

      dataEntity.Entities.Clear();
      dataEntity.Entities.Add(receiptEntity);

      SMIMEPart statusEntity = new SMIMEPart();
      statusEntity.SetContentTypeKeepFormatting("text/plain");
      statusEntity.Data = StringUtil.Encode(GetStatusData());
      dataEntity.Entities.Add(statusEntity);
      
      dataEntity.SetContentType("multipart/report");
      dataEntity.SetContentTypeParam("report-type=gisb-acknowledgement-receipt");
      dataEntity.Packetize();
      if (receiptSecurity.Equals("pgp-signature")) {
        pgp.Reset();
        pgp.Data = dataEntity.Message;
        pgp.Headers = dataEntity.Headers;
        try {
          if (IsOn(LOGSTATUS)) { LogStream.Write(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n"); }

          pgp.Sign(true);
        } finally {
          if (IsOn(LOGSTATUS)) { LogStream.Write(".log", "\r\n---END PROCESS OPENPGP---\r\n"); }
        }
        outboundPayload = pgp.Data;
        outboundHeaders = pgp.Headers;
      } else {
        outboundPayload = dataEntity.Message;
        outboundHeaders = dataEntity.Headers;
      }
    }

    public void Respond() {
      if (versionX.Equals("1.4")) {
        DoStatusNotification();
      } else if (receiptDispositionTo.Equals("")) {
        DoStatusNotification();
      } else if (!receiptReportType.Equals("gisb-acknowledgement-receipt")) {
        DoStatusNotification();
      } else {
        DoReceiptNotification();
      }
      if (adjustContentTypePayload) {

        Headers headers = new Headers();
        HeaderParser.Parse(headers, outboundHeaders);
        Header header = HeaderParser.Find(headers, "content-type");
        if (header != null) {
          MIMEFormatter formatter = new MIMEFormatter(header.Name + ": " + header.Value);
          formatter.Append(GlobalMembers.CRLF).Append(GlobalMembers.CRLF);
          formatter.Append(outboundPayload);
          outboundPayload = formatter.ToArray();
          header.Value = "text/plain";
          outboundHeaders = HeaderParser.Serialize(headers);
        }
      }
    }

    public void DoSynchronized() {
      EDIException results = null;
      try {
        Process();
      } catch (EDIException e) {
        results = e;
      } finally {
        try {
          Respond();
        } catch (Exception e) {
          if (results == null) {
            if (e is EDIException) {
              results = (EDIException)e;
            } else {
              results = new EDIException(801, EDIException.GetMessage(e));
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

    protected internal override string ConfigurationString(ConfigSetting setting) {
      if (setting.Is("TimeCFormat")) {
        if (setting.IsQuery()) {
          return timeCFormat;
        } else {
          timeCFormat = setting.GetStringValue();
          return "";
        }
      } else if (setting.Is("TimeCQualifier")) {
        if (setting.IsQuery()) {
          return timeCQualifier;
        } else {
          timeCQualifier = setting.GetStringValue();
          return "";
        }
      } else if (setting.Is("LogFilename")) {
        if (setting.IsQuery()) {
          return this.GetLogFilename();
        } else {
          SetLogFilename(setting.GetStringValue());
          return "";
        }
      } else if (setting.Is("ContentTypeInPayload")) {
        if (setting.IsQuery()) {
          return adjustContentTypePayload.ToString();
        } else {
          adjustContentTypePayload = setting.GetBoolValue();
          return "";
        }
      } else if (setting.Is("VerifyHeaders")) {
        if (setting.IsQuery()) {
          return pgp.VerifyHeaders.ToString();
        } else {
          pgp.VerifyHeaders = setting.GetBoolValue();
          return "";
        }
      } else if (setting.Is("PGPProvider")) {
        if (setting.IsQuery()) {
          return this.GetPGPProvider();
        } else {
          this.SetPGPProvider(setting.GetValue());
          return "";
        }
      } else if (setting.Is("PGPProviderType")) {
        if (setting.IsQuery()) {
          return pgp.PGPProviderType.ToString();
        } else {
          pgp.PGPProviderType = setting.GetIntValue();
          return "";
        }
      } else if (setting.Is("ValidatePGPParams")) {
        if (setting.IsQuery()) {
          return pgp.ValidatePGPParams.ToString();
        } else {
          pgp.ValidatePGPParams = setting.GetBoolValue();
          return "";
        }
      } else if (setting.Is("LogLevel")) {
        if (setting.IsQuery()) {
          return this.GetLogLevel().ToString();
        } else {
          SetLogLevel(setting.GetIntValue());
          return "";
        }
      } else if (setting.Is("RequireEncryption")) {
        if (setting.IsQuery()) {
          return this.GetRequireEncryption().ToString();
        } else {
          SetRequireEncryption(setting.GetBoolValue());
          return "";
        }
      } else if (setting.Is("LogOptions")) {
        if (setting.IsQuery()) {
          return this.GetLogOptions();
        } else {
          this.SetLogOptions(setting.GetValue().ToLower(CultureInfo.InvariantCulture));
          return "";
        }
      } else if (setting.Is("RequireSignature")) {
        if (setting.IsQuery()) {
          return this.GetRequireSignature().ToString();
        } else {
          SetRequireSignature(setting.GetBoolValue());
          return "";
        }
      } else {
        return base.ConfigurationString(setting);
      }
    }

    public void SendLogNotification(string message) {
      if (pgpEvents != null) {
        pgpEvents.SendLogNotification(message);
      }
      if (IsOn(LOGSTATUS)) {
        LogStream.Write(".log", message + GlobalMembers.EOL);
      }
    }

    public void SendPGPResults(string keyPGPAlgorithm, string keyPGPKeyID, string[] keyIDs) {
      if (pgpEvents != null) {
        pgpEvents.SendPGPResults(keyPGPAlgorithm, keyPGPKeyID, keyIDs);
      }
    }

    public void SendRecipientInfo(string keyID, string publicKeyAlgorithm) {
      if (pgpEvents != null) {
        pgpEvents.SendRecipientInfo(keyID, publicKeyAlgorithm);
      }
      encrypted = true;
    }

    public void SendPGPSignatureVerification(string signerKeyID, string signerHashAlgorithm, string signerValidity) {
      if (pgpEvents != null) {
        pgpEvents.SendPGPSignatureVerification(signerKeyID, signerHashAlgorithm, signerValidity);
      }
      signed = true;
    }

    public void SendPGPStatus(string message, int level) {
      if (pgpEvents != null) {
        pgpEvents.SendPGPStatus(message, level);
      }
    }

    public void SendSendingProgress(long bytesSent, int percentDone, int fileIndex, bool[] done) {
      if (pgpEvents != null) {
        pgpEvents.SendSendingProgress(bytesSent, percentDone, fileIndex, done);
      }
    }

    public override void FireError(int errorCode, string description) {
      if (sink != null) {
        sink.FireError(errorCode, description);
      }
    }

    public void FireLog(string logType, byte[] text) {
      if (sink != null) {
        sink.FireLog(logType, text);
      }
    }
    #endregion
  }
}
