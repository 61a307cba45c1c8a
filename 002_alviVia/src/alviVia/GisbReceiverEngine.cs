/*
 * Handles an incoming GISB-style HTTP post from reading the request through to the acknowledgement
 * receipt. ReadRequest or SetRequestBody/SetRequestHeaders load the raw request. ParseHeaders
 * splits and checks it, then ParseFormFields pulls the from, to, format, data and receipt fields
 * out of the multipart body. ProcessRequest then unwraps signed or encrypted layers through the
 * PGP engine and writes the EDI payload out. BuildReceipt turns requestStatus and the parsed
 * fields into responseBody/responseHeaders, and SendResponse writes them to the HTTP context.
 * State is shared through instance fields, and wasSigned/wasEncrypted are set only by the bI and
 * cp callbacks during PGP processing.
 */
using System;
using System.IO;
using System.Globalization;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Keeps all state for one request in instance fields, so a single instance serves one request
	/// at a time; Reset restores defaults between requests.
	/// </summary>
	internal sealed class GisbReceiverEngine : Md, Jeu, JiL 
{
		public string fromCode = "";
		public string toCode = "";
		public string version = "";
		public string serverId = "";
		public string errorText = "";
		public string receiptDispositionTo = "";
		public string receiptSecurity = "";
		public string receiptReportType = "";
		public string requestStatus = "";
		/// <summary>
		/// Grows with a trace line on each ReadRequest and ParseHeaders call; only Reset clears it.
		/// </summary>
		string traceLog = "";
		public string transactionId = "";
		Joi formFields = new Joi();
		byte[] inputData = new byte[] {};
		public byte[] responseBody = new byte[] {};
		public string responseHeaders = "";
		/// <summary>
		/// True while the request headers or body were set but not yet split and checked;
		/// ParseHeaders reruns SplitRequest and CheckContentType only while it is true.
		/// </summary>
		bool headersChanged = true;
		/// <summary>
		/// ProcessRequest parses form fields only while this is set.
		/// </summary>
		bool parseFields = true;
		public string note = "";
		protected internal JeC logger = null;
		byte[] auxData = new byte[] {};
		string inputDataHeader = "";
		string inputDataHeaders = "";
		/// <summary>
		/// Raw receipt-security-selection value from the post; CheckReceiptSecurity derives
		/// receiptSecurity from it.
		/// </summary>
		string requestedReceiptSecurity = "";
		/// <summary>
		/// Carries the input format, the (possibly unwrapped) payload bytes and the output target
		/// that ProcessRequest writes to.
		/// </summary>
		JBt ediData = new JBt();
		string contentType = "";
		protected internal string requestHeaders = "";
		protected internal byte[] requestBody = new byte[] {};
		
		JgP owner = null;
		JiL listener = null;
		
		AsyncGisbPgpEngine pgp = null;
		/// <summary>
		/// Format passed to JeC.w for the time-c receipt line; the default yields a 14-digit
		/// timestamp, and the TimeCFormat option can change it.
		/// </summary>
		string timeCFormat = "yyyyMMddHHmmss";
		string timeCQualifier = "";

		/// <summary>
		/// Starts from eS.j(); SetHttpContext replaces it only with a non-null value.
		/// </summary>
		eS httpContext = eS.j();

		/// <summary>
		/// When true, BuildReceipt moves the receipt's Content-Type header into the body and sends
		/// the header as text/plain.
		/// </summary>
		bool contentTypeInPayload = false;
		bool requireEncryption = false;
		bool requireSignature = false;
		/// <summary>
		/// Set by the bI and cp callbacks while the PGP engine works, and cleared per request;
		/// ProcessPgp checks them against RequireEncryption/RequireSignature.
		/// </summary>
		bool wasEncrypted = false;
		bool wasSigned = false;
		/// <summary>
		/// Log categories, matched as substrings of logOptions by IsLogEnabled.
		/// </summary>
		static string LogAll = "all";
		static string LogStatus = "status";
		static string LogErrors = "errors";
		static string LogRequestData = "request";
		static string LogPayload = "payload";
		static string LogReceipt = "receipt";

		string logOptions = "status,errors";

		/// <summary>
		/// The parent may implement both JgP and JiL; owner then receives log and error events and
		/// listener receives the forwarded PGP events.
		/// </summary>
		public GisbReceiverEngine(object _parent, object _biz) : base (_biz) 
{
			if (_parent is JgP) {
				owner = (JgP)_parent;
			}

			if (_parent is JiL) {
				listener = (JiL)_parent;
			}
			
			logger = new JeC(this);
			pgp = new AsyncGisbPgpEngine(this, _biz);
		}

		public string GetLogOptions() { return this.logOptions; }
		public void SetLogOptions(string _value) { this.logOptions = _value; }
		/// <summary>
		/// Uses an ordinal substring test, so "all" anywhere enables every category; with the
		/// default "status,errors", "errors" is enabled and "payload" is not.
		/// </summary>
		protected internal bool IsLogEnabled(string str) {

			return (this.logOptions.IndexOf(LogAll, System.StringComparison.Ordinal) != -1) || (this.logOptions.IndexOf(str, System.StringComparison.Ordinal) != -1);
		}

		public string GetFrom() { return this.fromCode; }
		public string GetTo() { return this.toCode; }
		public string GetVersion() { return this.version; }
		public string GetErrorText() { return this.errorText; }
		public JBt GetEdiData() { return this.ediData; }
		public string GetLogFile() { return this.logger.F(); }
		public string GetLogDirectory() { return this.logger.z(); }
		public void SetLogDirectory(string _value) { this.logger.j(_value); }
		public byte[] GetResponseBody() { return this.responseBody; }
		public string GetResponseHeaders() { return this.responseHeaders; }
		public string GetReceiptSecurity() { return this.receiptSecurity; }
		public void SetReceiptSecurity(string _value) { this.receiptSecurity = _value; }
		public string GetServerId() { return this.serverId; }
		public void SetServerId(string _value) { this.serverId = _value; }
		public string GetPgpProvider() { return this.pgp.C(); }
		public void SetPgpProvider(string _value) { this.pgp.ll(_value); }
		public bool GetRequireEncryption() { return this.requireEncryption; }
		public void SetRequireEncryption(bool _value) { this.requireEncryption = _value; }
		public bool GetRequireSignature() { return this.requireSignature; }
		public void SetRequireSignature(bool _value) { this.requireSignature = _value; }
		/// <summary>
		/// Never returns null; a null body reads as an empty array.
		/// </summary>
		public byte[] GetRequestBody() { return (requestBody == null ? new byte[] {} : requestBody); }
		public byte[] GetPgpKeyData() { return this.pgp.o(); }
		public void SetPgpKeyData(byte[] _value) { this.pgp.i(_value); }
		public byte[] GetPgpSignerKeyData() { return this.pgp.w(); }
		public void SetPgpSignerKeyData(byte[] _value) { this.pgp.j(_value); }
		/// <summary>
		/// Marking headersChanged makes the next ParseHeaders split and check the new body.
		/// </summary>
		public void SetRequestBody(byte[] _value) {
			this.headersChanged = true;
			requestBody = _value;
		}

		public string GetRequestHeaders() { return this.requestHeaders; }
		public void SetRequestHeaders(string _value) {
			this.headersChanged = true;
			this.requestHeaders = _value;
		}
		public string GetReceiptReportType() { return this.receiptReportType; }
		public string GetRequestStatus() { return this.requestStatus; }
		public void SetRequestStatus(string _value) { this.requestStatus = _value; }
		public string GetTransactionId() { return this.transactionId; }
		public void SetTransactionId(string _value) { this.transactionId = _value; }
		public Joi GetFormFields() { return this.formFields; }
		public string GetLogFilename() { return logger.cn(); }
		public void SetLogFilename(string _value) { logger.M(_value); }
		/// <summary>
		/// The log level is held by the PGP engine; this pair and the LogLevel option read and
		/// write it there.
		/// </summary>
		public override int cG() { return pgp.a(); }
		public override void cl(int _value) { pgp.S(_value); }

		public void SetHttpContext(object value) { if (value != null) { httpContext = new eS(value); } }


		/// <summary>
		/// Contains no await, so it runs synchronously and returns an already completed task.
		/// </summary>
		public async Task LoadPgpKey(string key, string certpass) {
			pgp.L(key, certpass);
		}

		/// <summary>
		/// Answers only the TransactionId parameter by writing transactionId into the element; any
		/// other name returns false and leaves the element untouched.
		/// </summary>
		public bool bs(JaP _xmlelement, string _parametername) {
			if (JqY.KQ(_parametername, "TransactionId"))
				_xmlelement.mQ(this.transactionId);
			else
				return false;
			return true;
		}

		/// <summary>
		/// Status logging wraps headers and body in markers in the .log file, while request logging
		/// writes them raw to .req. The client IP line is written whenever the context reports a
		/// remote endpoint, whatever the options.
		/// </summary>
		void LogRequest() {
			if (this.IsLogEnabled(LogStatus)) {
				logger.M(".log", "\r\n---BEGIN REQUEST---\r\n");
				logger.M(".log", this.requestHeaders + "\r\n");
				logger.w(".log", this.requestBody);
				logger.M(".log", "\r\n---END REQUEST---\r\n");
			}
			if (this.IsLogEnabled(LogRequestData)) {
				logger.M(".req", this.requestHeaders + "\r\n");
				logger.w(".req", this.requestBody);
			}
			eS os = httpContext;
			if (os != null) {
				eN remote = os.ce();
				if (remote != null) logger.M(".log", "IP: " + remote.cs() + "\r\n");
			}
		}

		/// <summary>
		/// Payloads of up to 1,000,000 bytes are logged whole. Larger ones put only the first
		/// 10,000 bytes in .log, with a note giving both lengths, and the full data in .dat; a
		/// 2,500,000-byte payload logs 10,000 bytes plus that note.
		/// </summary>
		void LogEdiData() {
			if (IsLogEnabled(LogStatus)) {
				logger.M(".log", "\r\n---BEGIN EDI DATA---\r\n");
			}
			byte[] data = ediData.t();
			if (data.Length <= 1000000) {
				if (IsLogEnabled(LogStatus)) {
					logger.w(".log", data);
				}
				if (IsLogEnabled(LogPayload)) {
					logger.w(".dat", data);
				}
			} else {
				byte[] data2 = new byte[10000];
				Array.Copy(data, 0, data2, 0, data2.Length);

				if (IsLogEnabled(LogStatus)) {
					logger.w(".log", data2);
					logger.M(".log", "\r\n\r\nEDI data truncated at " + data2.Length + " bytes. Full length was " + data.Length + " bytes. Please see the .dat file for the full data.");
					logger.w(".dat", data);
					logger.M(".log", "\r\n---END EDI DATA---\r\n");
				}
			}
		}

		/// <summary>
		/// Errors go to .err under the errors option and are repeated in .log under status.
		/// </summary>
		void LogError(string s) {
			if (IsLogEnabled(LogErrors)) {
				logger.M(".err", "\r\nERROR: " + s + "\r\n");
			}
			if (IsLogEnabled(LogStatus)) {
				logger.M(".log", "\r\nERROR: " + s + "\r\n");
			}
		}

		void LogResponse() {
			if (IsLogEnabled(LogStatus)) {
				logger.M(".log", "\r\n---BEGIN RESPONSE---\r\n");
				logger.M(".log", this.responseHeaders + "\r\n");
				logger.w(".log", this.responseBody);
				logger.M(".log", "\r\n---END RESPONSE---\r\n");
			}
			if (IsLogEnabled(LogReceipt)) {
				logger.M(".receipt", this.responseHeaders + "\r\n");
				logger.w(".receipt", this.responseBody);
			}
		}

		#region Data Collection from HTTP Request
		/// <summary>
		/// Takes the body and headers separately from the HTTP context, so there is nothing to
		/// split and headersChanged is cleared.
		/// </summary>
		public async Task ReadRequest() {
			JPz reader = new JPz(httpContext);
			traceLog += "[GISBReceiver] Reading request.\r\n";
			headersChanged = false;
			requestBody = reader.V();
			requestHeaders = reader.g();
			traceLog += "[GISBReceiver] Finished reading request.\r\n";
		}

		/// <summary>
		/// Parses the stored header block anew on each call; the bool argument is not used.
		/// </summary>
		string GetRequestHeader(string name, bool unused) {
			Joi headers = new Joi();
			Ya.S(headers, this.requestHeaders);
			return AsyncSmimeEngine.B(headers, name);
		}

		/// <summary>
		/// Throws 703 when the whole Content-Type value, lowercased, equals multipart/form-data.
		/// </summary>
		void CheckContentType(bool unused) {
			contentType = GetRequestHeader("Content-Type", unused);
			if (contentType.ToLower(CultureInfo.InvariantCulture).Equals("multipart/form-data"))
				throw new Jqo(703, "Post does not appear to be a valid GISB post.");
		}

		/// <summary>
		/// Runs only when no headers are stored, treating the body as a full message whose headers
		/// JJP separates from the body. A null body gives 704, and any parse failure becomes 702.
		/// </summary>
		void SplitRequest() {
			if (!requestHeaders.Equals(""))
				return;
			if (requestBody == null)
				throw new Jqo(704, "No message to process.");
			try {
				JJP parsed = new JJP(requestBody);
				requestHeaders = parsed.d;
				requestBody = parsed.v;
			} catch (Exception) {
				throw new Jqo(702, "Request does not contain headers, or the headers could not be parsed.");
			}
		}

		/// <summary>
		/// Falls back to reading the HTTP context only when no body was supplied, and throws 704 if
		/// it is still empty afterwards.
		/// </summary>
		async Task EnsureRequest() {
			if (requestBody == null || requestBody.Length == 0)
				await ReadRequest();

			if (requestBody == null || requestBody.Length == 0)
				throw new Jqo(704, "No request specified.");
		}


		/// <summary>
		/// Checks from, to, input format and input data in that order. Only the first missing field
		/// is reported, with its EEDM code set in requestStatus so the receipt can carry it.
		/// </summary>
		void ValidateRequiredFields() {
			if (fromCode.Equals("")) {
				requestStatus = "EEDM100: Missing \"from\" Common Code Identifier code";
				throw new Jqo(651, "From field not specified in message.");
			}
			if (toCode.Equals("")) {
				requestStatus = "EEDM101: Missing \"to\" Common Code Identifier";
				throw new Jqo(651, "To field not specified in message.");
			}
			if (ediData.i().Equals("")) {
				requestStatus = "EEDM102: Missing input format";
				throw new Jqo(651, "Input format field not specified in message.");
			}
			if (inputData.Length == 0) {
				requestStatus = "EEDM103: Missing data file";
				throw new Jqo(651, "Input data field not specified in message.");
			}
		}

		/// <summary>
		/// Finds st="…" in s and returns the text between the quotes. For st "name", start_pos
		/// skips the 4 name characters plus =", which is 6 past the match. A missing parameter or
		/// unclosed quote gives "".
		/// </summary>
		string GetQuotedParameter(string st, string s) {
			int st_pos = s.IndexOf(st + "=\"", System.StringComparison.Ordinal);
			if (st_pos == -1)
				return "";

			int start_pos = st_pos + st.Length + 2;
			int end_pos = s.IndexOf("\"", start_pos, System.StringComparison.Ordinal);
			if (end_pos == -1) {
				return "";
			}
			return JqY.UO(s, start_pos, end_pos);
		}

		/// <summary>
		/// Splitting and the content-type check are skipped when the request was read with separate
		/// headers and not changed since.
		/// </summary>
		public async Task ParseHeaders () {
			await EnsureRequest();

			if (headersChanged) {
				SplitRequest();
				CheckContentType(false);
				headersChanged = false;
			}

			traceLog += "[GISBReceiver] Finished parsing headers.\r\n";
		}

		/// <summary>
		/// Clears the previous request's fields, then parses the body as MIME and looks at each
		/// part's name parameter, lowercased. Every part except input-data is also kept as text in
		/// formFields. After the loop the required fields are checked.
		/// </summary>
		public async Task ParseFormFields () {
			await ParseHeaders();
			ClearRequestFields();

			Cr MimeEntity = new Cr(null, new object());
			MimeEntity.np(this.requestHeaders);
			MimeEntity.nA(this.requestBody);
			await MimeEntity.Y();

			for (int i = 0; i < MimeEntity.nV().Count; i++) {
				String headername = MimeEntity.nO(i).F();
				String headervalue = MimeEntity.nO(i).B();
				String param = GetQuotedParameter("name", headername);
				param = param.ToLower(CultureInfo.InvariantCulture);

				byte[] bytes = MimeEntity.nO(i).E();
				if (!param.Equals("input-data")) {
					formFields.Add(new JBx(param, JqY.UQ(bytes)));
				}
				if (param.Equals("from")) {
					fromCode = JqY.UQ(bytes);
				}
				if (param.Equals("to")) {
					toCode = JqY.UQ(bytes);
				}
				if (param.Equals("input-format")) {
					ediData.w(JqY.UQ(bytes));
				}

				// The data part keeps its raw bytes and its headers, which ProcessPgp later hands
				// to the PGP engine.
				if (param.Equals("input-data")) {
					inputData = bytes;
					inputDataHeader = MimeEntity.nO(i).B();
					inputDataHeaders = MimeEntity.nO(i).a();
					ediData.R(MimeEntity.nO(i).KJ());
				}
				if (param.Equals("version")) {
					version = JqY.UQ(bytes);
				}
				// The 1.6 bump depends on part order: a version part that comes after this field
				// overwrites it with whatever the sender gave.
				if (param.Equals("receipt-disposition-to")) {
					// a receipt request implies version 1.6
					if (version.Length == 0 || version.Equals("1.4"))
						version = "1.6";
					receiptDispositionTo = JqY.UQ(bytes);
				}
				if (param.Equals("receipt-report-type")) {
					// a receipt request implies version 1.6
					if (version.Length == 0 || version.Equals("1.4"))
						version = "1.6";
					receiptReportType = JqY.UQ(bytes);
				}
				if (param.Equals("receipt-security-selection"))
					requestedReceiptSecurity = JqY.UQ(bytes);
				// Runs for every part, so an invalid receipt-security-selection throws as soon as
				// it has been read, before later parts are seen.
				CheckReceiptSecurity();
				// Any receipt-delivery-option part aborts parsing with 771, whatever its value.
				if (param.Equals("receipt-delivery-option")) {
					string s = "An asynchronous receipt was requested. This software only supports the sending of synchronous receipts";
					throw new Jqo(771, s);
				}
			}
			ValidateRequiredFields();
		}

		/// <summary>
		/// Version defaults to 1.4 unless a later field changes it. Each parse gets a fresh
		/// transaction id. responseBody is nulled, so SendResponse throws 705 until a receipt is
		/// built.
		/// </summary>
		void ClearRequestFields() {
			responseBody = null;
			responseHeaders = "";

			errorText = "";
			fromCode = "";
			toCode = "";
			errorText = "";
			inputData = new byte[] {};
			receiptSecurity = "";
			requestedReceiptSecurity = "";
			receiptDispositionTo = "";
			receiptReportType = "";
			ediData.w("");
			formFields.Clear();
			version = "1.4";
			transactionId = GenerateTransactionId();
			wasSigned = false;
			wasEncrypted = false;
		}

		/// <summary>
		/// Accepts any selection that contains pgp-signature once lowercased, such as
		/// "Signed-Receipt, PGP-Signature"; anything else sets EEDM113 and throws 663.
		/// </summary>
		void CheckReceiptSecurity() {
			if (requestedReceiptSecurity.Equals(""))
				return;

			String lowerset = requestedReceiptSecurity.ToLower(CultureInfo.InvariantCulture);
			if (lowerset.IndexOf("pgp-signature", System.StringComparison.Ordinal) == -1) {
				requestStatus = "EEDM113: Invalid \"receipt-security-selection\"";
				String msg = "Did not understand receipt-security-selection in request: " + requestedReceiptSecurity;
				throw new Jqo(663, msg);
			}
			receiptSecurity = "pgp-signature";
		}



		#endregion Data Collection from HTTP Request

		#region Process the EDI from HTTP Request

		/// <summary>
		/// Peels layers off the input data. Each pass reads the engine's current content type:
		/// multipart/signed is verified, multipart/encrypted is decrypted, and the loop then looks
		/// again. Failures are stored rather than thrown, so inputData and ediData are still
		/// updated before the error is raised.
		/// </summary>
		void ProcessPgp () {
			Jqo exception = null;
			pgp.j();
			pgp.B(inputDataHeaders);
			pgp.Y(inputData);
			bool dotransaction = false;

			while (true) {
				String contype = pgp.S().ToLower(CultureInfo.InvariantCulture);

				// A verification exception counts the same as a false result and yields 732 with
				// EEDM604.
				if (contype.IndexOf("multipart/signed", System.StringComparison.Ordinal) != -1) {
					dotransaction = true;
					bool b = true;
					try {
						b = pgp.oa();
					} catch (Jqo) {
						b = false;
					}
					if (b == false) {
						requestStatus = "EEDM604: The signature could not be verified.";
						exception = new Jqo(732, "The signature could not be validated.");
						break;
					}
				} else if (contype.IndexOf("multipart/encrypted", System.StringComparison.Ordinal) != -1) {
					dotransaction = true;
					try {
						pgp.P();
					} catch (Jqo jex) {
						requestStatus = "EEDM699: Decryption Error";
						exception = jex;
						break;
					}
				} else {
					// These fallbacks apply only before any layer was handled. An armored PGP
					// message is decrypted once. Text holding a header block with a signed or
					// encrypted type is split at the first blank line, fed back as headers and
					// body, and rechecked.
					if (dotransaction == false) {
						try {
							String s = JqY.Uj(pgp.n());
							if (s.StartsWith("-----BEGIN PGP MESSAGE-----\r\n", System.StringComparison.Ordinal) && s.EndsWith("\r\n-----END PGP MESSAGE-----\r\n", System.StringComparison.Ordinal)) {
								pgp.P();
							} else if (s.Contains("\r\n\r\n") && ((s.ToLower(CultureInfo.InvariantCulture).Contains("multipart/signed")) || (s.ToLower(CultureInfo.InvariantCulture).Contains("multipart/encrypted")))) {
								int i = s.IndexOf("\r\n\r\n", System.StringComparison.Ordinal);
								pgp.B(JqY.UO(s, 0, i));
								pgp.Y(JqY.UF(JqY.KW(s, i + 4)));
								continue;
							}
						} catch (Jqo jex) {
							requestStatus = "EEDM699: Decryption Error";
							exception = jex;
						}
					}
					break;
				}
			}

			// Applied only when pgp.R() is 1. If both requirements fail, the signature check runs
			// second, so its status and exception replace the encryption ones.
			if (exception == null && pgp.R() == 1) {
				if (GetRequireEncryption() && !wasEncrypted) {
					requestStatus = "EEDM602: File Not Encrypted.";
					exception = new Jqo(666, "The transmission was not encrypted.");
				}
				if (GetRequireSignature() && !wasSigned) {
					requestStatus = "EEDM604: The transmission was not signed.";
					exception = new Jqo(667, "The transmission was not signed.");
				}
			}

			inputData = pgp.n();
			// When input-format is "error", the payload is treated as error text rather than EDI.
			// If it was neither encrypted nor signed, the part headers are prepended with one
			// blank line between them, adding "\r\n" once when the headers already end in it.
			if (ediData.i().ToLower(CultureInfo.InvariantCulture).Equals("error")) {
				errorText = JqY.UQ(inputData);
				if (wasEncrypted == false && wasSigned == false)
					errorText = inputDataHeaders + (inputDataHeaders.EndsWith("\r\n", System.StringComparison.Ordinal) ? "\r\n" : "\r\n\r\n") + errorText;
			} else
				ediData.M(inputData);

			// "ok" is set only when no error was recorded; otherwise the EEDM status set above
			// stays for the receipt.
			if (exception == null) {
				requestStatus = "ok";
				return;
			}

			throw exception;
		}

		/// <summary>
		/// Runs the pipeline: load, parse headers and fields, log, unwrap PGP, log the payload,
		/// then write it out. Any Jqo is logged and rethrown after the state has been updated, so a
		/// receipt can still be built from it.
		/// </summary>
		public async Task ProcessRequest() {
			if (!logger.j())
				logger.cE();
			else
				logger.E();
			Jqo error = null;

			try {
				await EnsureRequest();
				if (headersChanged)
					await ParseHeaders();
				if (parseFields)
					await ParseFormFields();

				LogRequest();
				if (IsLogEnabled(LogStatus)) {
					logger.M(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
				}
				ProcessPgp();
				if (IsLogEnabled(LogStatus)) {
					logger.M(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
				}
				LogEdiData();

				// Writes to the supplied output if there is one, otherwise to a new Jad built from
				// ediData.B(). Errors from closing are ignored, and the payload is cleared
				// afterwards in every case.
				if (ediData.F() != null || ediData.B().Length > 0) {
					JaJ output = ediData.F();
					try {
						if (output == null)
							output = new Jad(ediData.B());
						output.Wr(ediData.t());
					} catch (IOException ioex) {
						throw new Jqo(751, Jqo.B(ioex));
					} finally {
						if (output != null) {
							try {
								output.QN();
							} catch (IOException) {
							}
						}
						ediData.M(null);
					}
				}
			} catch (Jqo jex) {
				LogError(Jqo.B(jex));
				error = jex;
			}

			if (error != null)
				throw error;
		}
		#endregion Process the EDI from HTTP Request

		#region Prepare and Send Acknowledge to HTTP Client
		/// <summary>
		/// Copies each parsed response header to the HTTP response and sets Content-Length from the
		/// body length. Jqo errors are logged and rethrown, and any other exception is wrapped as
		/// 771.
		/// </summary>
		public async Task SendResponse() {
			try {
				eS context = httpContext;
				if (context == null) throw new Jqo(721, "There is no HTTP environment in which to send a response.");
				eh response = context.cl();
				// Logging runs before the null check, so the log shows whatever response state
				// exists even when nothing can be sent.
				LogResponse();
				if (responseBody == null) throw new Jqo(705, "There is no response to send.");
				Ya headers = new Ya();
				headers.P(responseHeaders);
				headers.g();
				for (int i = 0; i < headers.k(); i++)
					response.K(headers.a(i), headers.D(i));

				response.K("Content-Length", responseBody.Length.ToString());
				response.cy(responseBody);
				response.cK();
				response.cI();
			} catch (Exception ex) {
				LogError(Jqo.B(ex));
				Jqo jex = ex as Jqo;
				if (jex != null)
					throw jex;
				throw new Jqo(771, "Exception: " + Jqo.B(ex));
			}
		}

		/// <summary>
		/// Also replaces the PGP engine, so keys, provider and other settings made on the old
		/// engine do not carry over, and log options return to "status,errors".
		/// </summary>
		public async Task Reset() {
			fromCode = "";
			toCode = "";
			version = "";
			serverId = "";
			errorText = "";
			receiptDispositionTo = "";
			receiptSecurity = "";
			receiptReportType = "";
			requestStatus = "";
			traceLog = "";
			transactionId = "";
			formFields = new Joi();
			inputData = new byte[] {};
			responseBody = new byte[] {};
			responseHeaders = "";
			headersChanged = true;
			parseFields = true;
			note = "";
			logger.E();
			logger.j("");
			logger.P("");
			auxData = new byte[] {};
			inputDataHeader = "";
			inputDataHeaders = "";
			requestedReceiptSecurity = "";
			ediData = new JBt();
			contentType = "";
			requestHeaders = "";
			requestBody = new byte[] {};
			pgp = null;
			timeCFormat = "yyyyMMddHHmmss";
			timeCQualifier = "";
			wasSigned = false;
			wasEncrypted = false;

			logOptions = "status,errors";
			pgp = new AsyncGisbPgpEngine(this, biz);
		}

		/// <summary>
		/// Produces 15 digits. Next's upper bound is exclusive, so the first digit is 1 to 8 and
		/// never 0, and each of the other 14 is 0 to 8.
		/// </summary>
		string GenerateTransactionId() {
			string randomnum = "";
			Random rndGen = new Random();

			randomnum += ("" + ((rndGen.Next(0,8) + 1)));
			for(int i = 1; i < 15; i++) {
				randomnum += ("" + (rndGen.Next(0,9)));
			}
			return randomnum;
		}

		
		void SetDefaultServerId() {
			serverId = "Default Server";
		}
		/// <summary>
		/// Each line is name=value followed by "*" and CRLF. The qualifier line appears only when
		/// it is set, and an empty serverId is first replaced with "Default Server".
		/// </summary>
		string BuildReceiptText() {
			if (serverId.Equals(""))
				SetDefaultServerId();

			string str = "";
			str += "time-c=" + JeC.w(timeCFormat) + "*\r\n";
			if (timeCQualifier != null && timeCQualifier.Length > 0)
				str += "time-c-qualifier=" + timeCQualifier + "*\r\n";
			str += "request-status=" + requestStatus + "*\r\n";
			str += "server-id=" + GetServerId() + "*\r\n";
			str += "trans-id=" + GetTransactionId() + "*\r\n";
			return str;
		}

		/// <summary>
		/// Sets only the body, leaving responseHeaders as they were.
		/// </summary>
		public void BuildPlainReceipt() {
			string receipt = "<html>\r\n";
			receipt += BuildReceiptText();
			receipt += "</html>\r\n";
			responseBody = JqY.Ux(receipt);
		}

		/// <summary>
		/// Builds a multipart/report with an HTML part and a plain-text part carrying the same
		/// receipt text. When pgp-signature was negotiated, the PGP engine signs the MIME output,
		/// and its headers and body become the response.
		/// </summary>
		public void BuildReportReceipt() {
			Cr t = new Cr(null, this);
			ue htmlPart = new ue();
			htmlPart.w("text/html");
			string str = "<HTML><HEAD><TITLE>Acknowledgement Receipt ";
			// Reads the first character of the status; an empty requestStatus counts as an error.
			switch (requestStatus.Length > 0 ? requestStatus[0] : 'E') {
			// With "ok" the title reads Success; with an EEDM code it reads Error.
			case 'E':
				str += "Error";
				break;
			case 'W':
				str += "Warning";
				break;
			default:
				str += "Success";
				break;
			}

			str += "</TITLE></HEAD> <BODY><P>\r\n\r\n";
			str += BuildReceiptText();
			str += "\r\n</P> </BODY></HTML>\r\n";
			htmlPart.z(JqY.Ux(str));
			t.nV().Clear();
			t.nV().Add(htmlPart);
			ue textPart = new ue();
			textPart.w("text/plain");
			textPart.z(JqY.Ux(BuildReceiptText()));
			t.nV().Add(textPart);
			t.nn("multipart/report");
			t.nU("report-type=gisb-acknowledgement-receipt");
			t.nU();
			
			if (receiptSecurity.Equals("pgp-signature")) {
				pgp.j();
				pgp.Y(t.nO());
				pgp.B(t.nJ());

				try {
					if (IsLogEnabled(LogStatus)) {
						logger.M(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					pgp.lU(true);
				} finally {
					if (IsLogEnabled(LogStatus)) {
						logger.M(".log", "\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				responseBody = pgp.n();
				responseHeaders = pgp.S();
			} else {
				responseBody = t.nO();
				responseHeaders = t.nJ();
			}
		}

		/// <summary>
		/// A report receipt needs all three: a version other than 1.4, a receipt-disposition-to,
		/// and the exact report type gisb-acknowledgement-receipt. For example, version 1.6 with a
		/// disposition but no report type still gets the plain receipt.
		/// </summary>
		public async Task BuildReceipt() {
			if (version.Equals("1.4"))
				BuildPlainReceipt();
			else if (receiptDispositionTo.Equals(""))
				BuildPlainReceipt();
			else if (!receiptReportType.Equals("gisb-acknowledgement-receipt"))
				BuildPlainReceipt();
			else
				BuildReportReceipt();

			if (contentTypeInPayload) {
				Joi headers = new Joi();
				Ya.S(headers, responseHeaders);
				hw contentTypeHeader = Ya.Y(headers, "content-type");
				if (contentTypeHeader != null) {
					// The body becomes the Content-Type header line, two JY.bin values, and then
					// the old body, and the header itself is changed to text/plain.
					Jqz body = new Jqz(contentTypeHeader.n() + ": " + contentTypeHeader.i());
					body.R(JY.bin).R(JY.bin);
					body.R(responseBody);
					responseBody = body.H();
					contentTypeHeader.C("text/plain");
					responseHeaders = Ya.j(headers);
				}
			}
		}

		/// <summary>
		/// The receipt is built even when processing fails, so the error status still reaches the
		/// client. The processing error takes precedence, and a non-Jqo receipt failure is wrapped
		/// as 801. Only Jqo errors from processing are caught.
		/// </summary>
		public async Task ProcessAndBuildReceipt() {
			Jqo error = null;
			try {
				try {
					await ProcessRequest();
				} catch (Jqo jex) {
					error = jex;
				}
			} finally {
				try {
					await BuildReceipt();
				} catch (Exception ex) {
					if (error == null)
						error = (ex as Jqo) ?? new Jqo(801, Jqo.B(ex));
				}
			}

			if (error != null)
				throw error;
		}

		#endregion Prepare and Send Acknowledge to HTTP Client

#region Events and Configuration

		/// <summary>
		/// Log events reach the owner only when the parent is a JgP.
		/// </summary>
		public void bc(string message, byte[] data) {
			if (owner != null) {
				owner.FireLog(message, data);
			}
		}

		/// <summary>
		/// mx() decides between reading and setting each named option; names not matched here go to
		/// the base class.
		/// </summary>
		protected internal override async Task<string> U(Jqu option) {
			string result = "";
			if (option.mQ("TimeCFormat")) {
				if (option.mx())
					result = timeCFormat;
				else
					timeCFormat = option.mJ();
			} else if (option.mQ("TimeCQualifier")) {
				if (option.mx())
					result = timeCQualifier;
				else
					timeCQualifier = option.mJ();
			} else if (option.mQ("LogFilename")) {
				if (option.mx())
					result = GetLogFilename();
				else
					SetLogFilename(option.mJ());
			} else if (option.mQ("ContentTypeInPayload")) {
				if (option.mx())
					result = contentTypeInPayload.ToString() ?? "";
				else
					contentTypeInPayload = option.mh();
			} else if (option.mQ("VerifyHeaders")) {
				if (option.mx())
					result = pgp.E().ToString() ?? "";
				else
					pgp.R(option.mh());
			} else if (option.mQ("PGPProvider")) {
				if (option.mx())
					result = GetPgpProvider();
				else
					SetPgpProvider(option.mp());
			} else if (option.mQ("PGPProviderType")) {
				if (option.mx())
					result = pgp.R().ToString() ?? "";
				else
					pgp.w(option.mZ());
			} else if (option.mQ("ValidatePGPParams")) {
				if (option.mx())
					result = pgp.k().ToString() ?? "";
				else
					pgp.g(option.mh());
			} else if (option.mQ("LogLevel")) {
				if (option.mx())
					result = cG().ToString() ?? "";
				else
					cl(option.mZ());
			} else if (option.mQ("RequireEncryption")) {
				if (option.mx())
					result = GetRequireEncryption().ToString() ?? "";
				else
					SetRequireEncryption(option.mh());
			} else if (option.mQ("LogOptions")) {
				// Stored lowercased because IsLogEnabled compares ordinally against lowercase
				// category names.
				if (option.mx())
					result = GetLogOptions();
				else
					SetLogOptions(option.mp().ToLower(CultureInfo.InvariantCulture));
			} else if (option.mQ("RequireSignature")) {
				if (option.mx())
					result = GetRequireSignature().ToString() ?? "";
				else
					SetRequireSignature(option.mh());
			} else
				result = await base.U(option);

			return result;
		}

		/// <summary>
		/// Forwards the message to the listener and also logs it to .log under status.
		/// </summary>
		public void yO(string message) {
			if (listener != null) listener.yO(message);
			if (IsLogEnabled(LogStatus)) {
				logger.M(".log", message + JY.l);
			}
		}

		public void cJ(string arg1, string arg2, string[] arg3) {
			if (listener != null) listener.cJ(arg1, arg2, arg3);
		}

		/// <summary>
		/// This callback is the only place wasEncrypted becomes true, and ProcessPgp relies on it
		/// for RequireEncryption.
		/// </summary>
		public void bI(string arg1, string arg2) {
			if (listener != null) listener.bI(arg1, arg2);
			wasEncrypted = true;
		}

		/// <summary>
		/// This callback is the only place wasSigned becomes true, and ProcessPgp relies on it for
		/// RequireSignature.
		/// </summary>
		public void cp(string arg1, string arg2, string arg3) {
			if (listener != null) listener.cp(arg1, arg2, arg3);
			wasSigned = true;
		}

		public void by(string arg1, int arg2) {
			if (listener != null) listener.by(arg1, arg2);
		}

		public void cG(long arg1, int arg2, int arg3, bool[] arg4) {
			if (listener != null) listener.cG(arg1, arg2, arg3, arg4);
		}

		/// <summary>
		/// Errors are forwarded only when the parent is a JgP; otherwise they are dropped.
		/// </summary>
		public override void FireError(int code, string description) {
			if (owner != null) owner.FireError(code, description);
		}
		#endregion Events and Configuration

	}
}
