/*
 * Sends EDI data as a multipart/form-data HTTP POST with named GISB fields, then checks the
 * receipt the server returns. ga checks the inputs, loads the data if needed and calls
 * BuildRequest, which runs the payload through the PGP engine (PrepareMessage) and stores the
 * finished body in ieu. gu posts ieu, saves the response headers and body in ief and idz, and
 * calls gx to verify the receipt and read its status and transaction id. PostToFile and
 * LoadReceiptFile run the build half and the parse half against files instead of a live post. All
 * logging goes through iec and is filtered by logOptions.
 */
namespace alviVia
{
	/// <summary>
	/// The owner is taken as the event target only when it implements JgJ or JiL. Otherwise
	/// component or eventListener stays null, and each matching forwarder below does nothing.
	/// </summary>
	sealed class AsyncGisbSenderEngine : hi,Jeu,JiL
	{
		private JgJ component;
		private JiL eventListener;
		/// <summary>
		/// Holds the EDI bytes (t), their format (i, set to "X12" on reset), a file name (H), and
		/// an optional stream (V) or file path (B) to load the bytes from.
		/// </summary>
		public JBt b = new JBt();
		/// <summary>
		/// Originator, sent as the "from" field. ga throws 651 while it is empty.
		/// </summary>
		public string X = "";
		/// <summary>
		/// Recipient, sent as the "to" field. ga throws 651 while it is empty.
		/// </summary>
		public string P = "";
		/// <summary>
		/// Version. "1.4" drops the version and receipt fields, passes false as the first flag to
		/// the PGP calls, and forces a combined sign-and-encrypt call.
		/// </summary>
		public string idx = "1.6";
		/// <summary>
		/// Receipt address. A non-empty value requests a receipt, which adds the receipt fields to
		/// the form and makes gx demand a signed receipt.
		/// </summary>
		public string idy = "";
		public string r = "gisb-acknowledgement-receipt";
		/// <summary>
		/// Sent as receipt-security-selection, but only when a receipt is requested and the version
		/// is not "1.4".
		/// </summary>
		public string t = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		public string e = "";
		public string f = "";
		/// <summary>
		/// Receipt body. gu fills it from the response, and gx then replaces it with the receipt
		/// headers followed by the body.
		/// </summary>
		public byte[] idz = JY.bil;
		public bool v = false;
		public bool c = false;
		public string iea = "";
		public string ieb = "";
		/// <summary>
		/// Writes the log files. The constructor sets its name pattern, and each call picks the
		/// file by extension (.log, .dat, .req, .receipt or .err).
		/// </summary>
		protected internal JeC iec = null;
		/// <summary>
		/// Comma-separated option names. i() matches them as substrings, so "all" turns on every
		/// category.
		/// </summary>
		private string logOptions = "status,errors";
		/// <summary>
		/// Response headers of the receipt. gx may rewrite them from the payload or replace them
		/// with the headers PGP returns.
		/// </summary>
		public string ief = "";
		private bool dontQuoteBoundary = false;
		private bool allowBlankLineBeforeHeaders = false;
		private bool dontFoldHeaders = false;
		private bool extractResponse = false;
		/// <summary>
		/// JBx name/value pairs. BuildRequest adds each one as an extra form part after the data
		/// part.
		/// </summary>
		private Joi extraFields = new Joi();
		/// <summary>
		/// Parallel to headerValues, with the same index in both lists. cz searches this list.
		/// </summary>
		private Joi headerNames = new Joi();
		private Joi headerValues = new Joi();
		public string iek = "";
		/// <summary>
		/// Collects error text from gu and PostToFile; entries are appended and never cleared here.
		/// </summary>
		protected internal string iel = "";
		private AsyncGisbPgpEngine pgp = null;
		private string contentType = "";
		private bool contentTypeInReceiptPayload = false;
		private bool combineSignAndEncrypt = false;
		private bool includeHeaders = true;
		private string messageHeaders = "";
		private Jqz requestCapture = null;
		private Jqz responseCapture = null;
		/// <summary>
		/// Scratch lists that BuildRequest creates and then empties after each batch of fields
		/// becomes form parts.
		/// </summary>
		private Joi fieldNames = null;
		private Joi fieldValues = null;
		/// <summary>
		/// The finished multipart body. gu sends it and PostToFile writes it to disk.
		/// </summary>
		protected internal byte[] ieu = null;
		private static string LogAll = "all";
		private static string LogStatus = "status";
		private static string LogErrors = "errors";
		private static string LogRequest = "request";
		private static string LogPayload = "payload";
		private static string LogReceipt = "receipt";
		public AsyncGisbSenderEngine(object owner,object context) : base(owner,context)
		{
			if (owner is JgJ)
			{
				component = (JgJ)owner;
			}
			if (owner is JiL)
			{
				eventListener = (JiL)owner;
			}
			// The PGP engine gets this instance, and most PGP-related settings below are passed
			// straight to it.
			pgp = new AsyncGisbPgpEngine(this,context);
			pu("1.1");
			py("IPWorks EDI GISBSender Component - www.nsoftware.com");
			iec = new JeC(this);
			iec.M("%Timestamp%-sent");
		}

		/// <summary>
		/// Restores the message fields, log options and header lists to their defaults. The PGP
		/// engine state and the private flags set through U(setting), such as includeHeaders and
		/// extractResponse, are left unchanged.
		/// </summary>
		public override async System.Threading.Tasks.Task U()
		{
			await base.X();
			b = new JBt();
			b.w("X12");
			X = "";
			P = "";
			idx = "1.6";
			idy = "";
			t = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
			r = "gisb-acknowledgement-receipt";
			e = "";
			idz = new byte[0];
			f = "";
			ief = "";
			v = false;
			c = false;
			iea = "";
			iek = "";
			logOptions = "status,errors";
			extraFields.Clear();
			headerNames.Clear();
			headerValues.Clear();
		}
		/// <summary>
		/// Gets or sets one named setting. When mx() is true the current value is returned as a
		/// string; otherwise the value is applied and "" is returned. Any name not handled here
		/// goes to the base class. "MessageHeaders" is matched only when reading, so setting it
		/// also goes to the base class.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting)
		{
			if (setting.mQ("DontQuoteBoundary"))
			{
				if (setting.mx())
				{
					return "" + dontQuoteBoundary;
				}
				else
				{
					dontQuoteBoundary = setting.mh();
					// Passed on to the PGP engine as well, so the boundaries it builds follow the
					// same quoting rule as the outer form.
					pgp.n(dontQuoteBoundary);
				}
			}
			else if (setting.mQ("AllowBlankLineBeforeHeaders"))
			{
				if (setting.mx())
				{
					return "" + allowBlankLineBeforeHeaders;
				}
				else
				{
					allowBlankLineBeforeHeaders = setting.mh();
					pgp.H(allowBlankLineBeforeHeaders);
				}
			}
			else if (setting.mQ("DontFoldHeaders"))
			{
				if (setting.mx())
				{
					return "" + dontFoldHeaders;
				}
				else
				{
					dontFoldHeaders = setting.mh();
				}
			}
			else if (setting.mQ("ExtractResponse"))
			{
				if (setting.mx())
				{
					return "" + extractResponse;
				}
				else
				{
					extractResponse = setting.mh();
				}
			}
			else if (setting.mQ("ContentType"))
			{
				if (setting.mx())
				{
					return contentType;
				}
				else
				{
					contentType = setting.mp();
				}
			}
			else if (setting.mQ("EncryptHeaders"))
			{
				if (setting.mx())
				{
					return "" + pgp.Y();
				}
				else
				{
					pgp.q(setting.mh());
				}
			}
			else if (setting.mQ("AuthScheme"))
			{
				if (setting.mx())
				{
					return "" + sq();
				}
				else
				{
					pm(setting.mZ());
				}
			}
			else if (setting.mQ("Password"))
			{
				if (setting.mx())
				{
					return sm();
				}
				else
				{
					pq(setting.mJ());
				}
			}
			else if (setting.mQ("User"))
			{
				if (setting.mx())
				{
					return sb();
				}
				else
				{
					pJ(setting.mJ());
				}
			}
			else if (setting.mQ("LogFilename"))
			{
				if (setting.mx())
				{
					return gJ();
				}
				else
				{
					ca(setting.mJ());
				}
			}
			else if (setting.mQ("ContentTypeInReceiptPayload"))
			{
				if (setting.mx())
				{
					return "" + contentTypeInReceiptPayload;
				}
				else
				{
					contentTypeInReceiptPayload = setting.mh();
				}
			}
			else if (setting.mQ("SignHeaders"))
			{
				if (setting.mx())
				{
					return "" + pgp.u();
				}
				else
				{
					pgp.V(setting.mh());
				}
			}
			else if (setting.mQ("VerifyHeaders"))
			{
				if (setting.mx())
				{
					return "" + pgp.E();
				}
				else
				{
					pgp.R(setting.mh());
				}
			}
			else if (setting.mQ("PGPProvider"))
			{
				if (setting.mx())
				{
					return q();
				}
				else
				{
					j(setting.mp());
				}
			}
			else if (setting.mQ("PGPProviderType"))
			{
				if (setting.mx())
				{
					return "" + pgp.R();
				}
				else
				{
					pgp.w(setting.mZ());
				}
			}
			else if (setting.mQ("PGPCombineSignAndEncrypt"))
			{
				if (setting.mx())
				{
					return "" + combineSignAndEncrypt;
				}
				else
				{
					combineSignAndEncrypt = setting.mh();
				}
			}
			else if (setting.mQ("ValidatePGPParams"))
			{
				if (setting.mx())
				{
					return "" + pgp.k();
				}
				else
				{
					pgp.g(setting.mh());
				}
			}
			else if (setting.mQ("LogLevel"))
			{
				if (setting.mx())
				{
					return "" + cG();
				}
				else
				{
					cl(setting.mZ());
				}
			}
			else if (setting.mQ("AllowOldPacketType"))
			{
				if (setting.mx())
				{
					return "" + pgp.L();
				}
				else
				{
					pgp.z(setting.mh());
				}
			}
			else if (setting.mQ("ForceV3Signature"))
			{
				if (setting.mx())
				{
					return "" + pgp.i();
				}
				else
				{
					pgp.lS(setting.mh());
				}
			}
			else if (setting.mQ("PostToFile"))
			{
				if (setting.mx())
				{
					return "";
				}
				else
				{
					// An action, not a stored value: it builds the full request and writes it to
					// the given path. Reading it always returns "".
					await PostToFile(setting.mp());
				}
			}
			else if (setting.mQ("LogOptions"))
			{
				if (setting.mx())
				{
					return k();
				}
				else
				{
					// Lower-cased because i() compares with ordinal matching against the
					// lower-case Log* constants.
					n(setting.mp().ToLower(System.Globalization.CultureInfo.InvariantCulture));
				}
			}
			else if (setting.mQ("IncludeHeaders"))
			{
				if (setting.mx())
				{
					return includeHeaders ? "True" : "False";
				}
				else
				{
					includeHeaders = setting.mh();
				}
			}
			else if (setting.mQ("MessageHeaders") && setting.mx())
			{
				return messageHeaders;
			}
			else if (setting.mQ("ProcessReceiptFile"))
			{
				if (setting.mx())
				{
					return "";
				}
				else
				{
					// Parses a saved receipt file into ief and idz, then verifies it with gx just
					// as a live response is.
					await LoadReceiptFile(setting.mp());
					gx();
				}
			}
			else if (setting.mQ("IncludeMIMEHeadersForPayload"))
			{
				if (setting.mx())
				{
					return "" + pgp.B();
				}
				else
				{
					pgp.E(setting.mh());
				}
			}
			else
			{
				return await base.U(setting);
			}
			return "";
		}

		public string k()
		{
			return logOptions;
		}

		public void n(string value)
		{
			logOptions = value;
		}

		/// <summary>
		/// True when "all" appears anywhere in logOptions, or when the option appears anywhere in
		/// it as a substring. With the default "status,errors", "status" is true and "request" is
		/// false.
		/// </summary>
		protected internal bool i(string option)
		{
			return logOptions.IndexOf(LogAll,System.StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option,System.StringComparison.Ordinal) == -1);
		}

		public string g()
		{
			return X;
		}

		public void E(string value)
		{
			X = value;
		}

		public string R()
		{
			return P;
		}

		public void S(string value)
		{
			P = value;
		}

		public string q()
		{
			return pgp.C();
		}

		public void j(string value)
		{
			pgp.ll(value);
		}

		public string C()
		{
			return idx;
		}

		public void a(string value)
		{
			idx = value;
		}

		public JBt o()
		{
			return b;
		}

		public void F(JBt value)
		{
			b = value;
		}

		/// <summary>The stream the GISB data is read from when the post is built (SetUploadStream).</summary>
		public System.Threading.Tasks.Task a(JaJ stream)
		{
			b.i(stream);
			return System.Threading.Tasks.Task.CompletedTask;
		}

		public bool S()
		{
			return c;
		}

		public void M(bool value)
		{
			c = value;
		}

		public bool i()
		{
			return this.v;
		}

		public void z(bool value)
		{
			this.v = value;
		}

		public string a()
		{
			return iec.F();
		}

		public string u()
		{
			return iec.z();
		}

		public void cn(string value)
		{
			iec.j(value);
		}

		public string n()
		{
			return this.t;
		}

		public void ci(string value)
		{
			this.t = value;
		}

		public string F()
		{
			return idy;
		}

		public void cE(string value)
		{
			idy = value;
		}

		public string w()
		{
			return this.r;
		}

		public void cS(string value)
		{
			this.r = value;
		}

		public string L()
		{
			return iea;
		}

		public string gk()
		{
			return f;
		}

		public byte[] gg()
		{
			return idz;
		}

		public string gp()
		{
			return ief;
		}

		public string gb()
		{
			return ieb;
		}

		public string gd()
		{
			return iek;
		}

		public void cj(string value)
		{
			iek = value;
		}

		public Joi gR()
		{
			return extraFields;
		}

		public string gJ()
		{
			return iec.cn();
		}

		public void ca(string value)
		{
			iec.M(value);
		}

		/// <summary>
		/// The log level is stored by the PGP engine, not by this class.
		/// </summary>
		public override int cG()
		{
			return pgp.a();
		}

		public override void cl(int value)
		{
			pgp.S(value);
		}

		public byte[] gq()
		{
			return pgp.o();
		}

		public void cF(byte[] value)
		{
			pgp.i(value);
		}

		public byte[] gC()
		{
			return pgp.w();
		}

		public void cM(byte[] value)
		{
			pgp.j(value);
		}

		public async System.Threading.Tasks.Task S(string first, string second)
		{
			pgp.L(first, second);
		}

		public override async System.Threading.Tasks.Task A(int code, string description)
		{
			if (component != null)
			{
				component.FireConnected(code, description);
			}
		}

		public override async System.Threading.Tasks.Task W(int code, string description)
		{
			if (component != null)
			{
				component.FireDisconnected(code, description);
			}
		}

		public override void FireError(int code, string description)
		{
			if (component != null)
			{
				component.FireError(code, description);
			}
		}

		public override void FireHeader(string field, string value)
		{
			if (component != null)
			{
				component.FireHeader(field, value);
			}
		}

		public override void FireSSLStatus(string message)
		{
			if (component != null) component.FireSSLStatus(message);
		}

		public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (component != null) component.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>
		/// Direction 0 is the outgoing request. The begin marker and dub are logged and captured
		/// before any request bytes arrive in m(). Any logging failure is swallowed so it cannot
		/// stop the transfer.
		/// </summary>
		public override void FireStartTransfer(int direction)
		{
			base.FireStartTransfer(direction);
			if (direction == 0)
			{
				try
				{
					if (this.i(LogStatus))
					{
						iec.M(".log","---BEGIN REQUEST---" + "\r\n");
						iec.w(".log",dub);
					}
					if (requestCapture != null)
					{
						requestCapture.R(dub);
					}
				}
				catch (System.Exception)
				{
				}
			}
		}

		/// <summary>
		/// At the end of the request it writes the marker that separates request from response. At
		/// the end of the response, with extractResponse set, it writes the status line, headers
		/// and body as one block, because N() skips per-chunk logging in that mode.
		/// </summary>
		public override void FireEndTransfer(int direction)
		{
			if (!this.i(LogStatus)) return;
			try
			{
				if (direction == 0)
				{
					iec.M(".log","\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
				}
				else
				{
					if (extractResponse)
					{
						iec.M(".log",sF());
						iec.M(".log","\r\n");
						iec.M(".log",co());
						iec.M(".log","\r\n");
						iec.w(".log",cn());
					}
				}
			}
			catch (System.Exception)
			{
			}
		}

		public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (component != null)
			{
				component.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}

		/// <summary>
		/// Receives response body chunks. On the last chunk, tq() is also written after the data to
		/// the capture and the log.
		/// </summary>
		public override async System.Threading.Tasks.Task N(byte[] data, bool last)
		{
			if (responseCapture != null)
			{
				responseCapture.R(data);
				if (last)
				{
					responseCapture.R(tq());
				}
			}
			if (!this.extractResponse && this.i(LogStatus))
			{
				try
				{
					iec.w(".log",data);
					if (last)
					{
						iec.w(".log",tq());
					}
				}
				catch (System.Exception)
				{
				}
			}
			await base.N(data,last);
		}

		/// <summary>
		/// Receives outgoing request bytes, logs them under the status option, then passes them on
		/// to the base class.
		/// </summary>
		public override async System.Threading.Tasks.Task m(int direction, byte[] data)
		{
			if (requestCapture != null)
			{
				requestCapture.R(data);
			}
			if (this.i(LogStatus))
			{
				try
				{
					iec.w(".log",data);
				}
				catch (System.Exception)
				{
				}
			}
			await base.m(direction,data);
		}

		public void bc(string level, byte[] message)
		{
			if (component != null) component.FireLog(level, message);
		}

		/// <summary>
		/// Forwards the message to the listener, then also writes it with JY.l appended to the log.
		/// </summary>
		public void yO(string message)
		{
			if (eventListener != null) eventListener.yO(message);
			if (this.i(LogStatus))
			{
				iec.M(".log",message + JY.l);
			}
		}

		public void cJ(string first, string second, string[] values)
		{
			if (eventListener != null) eventListener.cJ(first, second, values);
		}

		public void bI(string first, string second)
		{
			if (eventListener != null) eventListener.bI(first, second);
		}

		public void cp(string first, string second, string third)
		{
			if (eventListener != null) eventListener.cp(first, second, third);
		}

		public void by(string text, int value)
		{
			if (eventListener != null) eventListener.by(text, value);
		}

		public void cG(long total, int first, int second, bool[] flags)
		{
			if (eventListener != null) eventListener.cG(total, first, second, flags);
		}

		/// <summary>
		/// Linear search using JqY.KQ for the name comparison. Returns the first matching index, or
		/// -1 when no name matches.
		/// </summary>
		public int cz(string name)
		{
			for (int index = 0; index < headerNames.Count; index++)
			{
				if (JqY.KQ(name,(string)headerNames[index]))
				{
					return index;
				}
			}
			return -1;
		}

		private void ApplyHeaders()
		{
			int index;
			if (!((index = cz("Accept")) == -1))
			{
				pe((string)headerValues[index]);
			}
			if (!((index = cz("From")) == -1))
			{
				Ks((string)headerValues[index]);
			}
			if (!((index = cz("Referer")) == -1))
			{
				pv((string)headerValues[index]);
			}
			if (!((index = cz("Pragma")) == -1))
			{
				pS((string)headerValues[index]);
			}
		}

		/// <summary>
		/// Answers only "TransactionId", by writing iea into result. It returns false for every
		/// other name so the caller can fall back.
		/// </summary>
		public bool bs(JaP result, string name)
		{
			if (JqY.KQ(name,"TransactionId"))
			{
				result.mQ(iea);
			}
			else
			{
				return false;
			}
			return true;
		}

		private void LogTransmissionInfo()
		{
			if (!sh().Equals(""))
			{
				iec.M(".log","OUTGOING TRANSMISSION TO " + sh() + "\r\n");
			}
			iec.M(".log","Originator: " + g() + "\r\n");
			iec.M(".log","Recipient: " + R() + "\r\n");
			iec.M(".log","Signature: " + (this.v ? "on" : "off") + "\r\n");
			iec.M(".log","Encryption: " + (c ? "on" : "off") + "\r\n");
			if (!idy.Equals(""))
			{
				iec.M(".log","Receipt Requested to " + idy);
			}
		}

		/// <summary>
		/// Data longer than 1,000,000 bytes is cut down in the log. For example, 2,000,000 bytes
		/// logs only the first 10,000, followed by a note giving both lengths.
		/// </summary>
		private void LogEdiData()
		{
			iec.M(".log","\r\n---BEGIN EDI DATA---\r\n");
			byte[] data = b.t();
			if (data.Length > 1000000)
			{
				byte[] head = new byte[10000];
				System.Array.Copy(data,0,head,0,head.Length);
				iec.w(".log",head);
				iec.M(".log","\r\n\r\nEDI data truncated at " + head.Length + " bytes. Full length was " + data.Length + " bytes.");
			}
			else
			{
				iec.w(".log",data);
			}
			iec.M(".log","\r\n---END EDI DATA---\r\n\r\n");
		}

		private void LogSuccess()
		{
			if (this.i(LogStatus))
			{
				iec.M(".log","\r\nTransmission was successful.\r\n");
			}
		}

		/// <summary>
		/// Reads the source in 4096-byte chunks until WG returns 0, then stores the bytes in b.
		/// When b has no stream, the file at b.B() is opened and later closed here. A caller's
		/// stream is closed only when cdk is set. IOException becomes Jqo 751.
		/// </summary>
		public async System.Threading.Tasks.Task gv()
		{
			try {
			Jqz buffer = new Jqz();
			byte[] chunk = new byte[4096];
			int count = 0;
			JaJ input = b.V();
			if (input == null)
			{
				input = new Jaw(b.B());
			}
			while ((count = await input.WG(chunk)) > 0)
			{
				buffer.k(chunk,0,count);
			}
			b.M(buffer.H());
			if (b.V() == null || cdk) input.QN();
			buffer = null;
			chunk = null;
			input = null;
			}
			catch (System.IO.IOException ex)
			{
				throw new Jqo(751,Jqo.B(ex));
			}
		}

		private void AddField(string name, string value)
		{
			fieldNames.Add(name);
			fieldValues.Add(value);
		}

		/// <summary>
		/// Content type precedence: the ContentType setting wins, then "application/edi-x12" for
		/// X12, then octet-stream. Signing with encryption uses one combined call when
		/// combineSignAndEncrypt is set or the version is "1.4"; otherwise signing runs before
		/// encryption. BuildRequest later reads the result from pgp.n() and pgp.S().
		/// </summary>
		private async System.Threading.Tasks.Task PrepareMessage()
		{
			string type = "application/octet-stream";
			if (contentType.Length > 0)
			{
				type = contentType;
			}
			else
			{
				if (b.i().Equals("X12"))
				{
					type = "application/edi-x12";
				}
			}
			pgp.Y(b.t());
			pgp.B("Content-Type: " + type + "\r\n");
			if (v && c && (combineSignAndEncrypt || idx.Equals("1.4")))
			{
				pgp.M(!idx.Equals("1.4"),true);
			}
			else
			{
				if (v)
				{
					await pgp.lY(!idx.Equals("1.4"));
				}
				if (c)
				{
					pgp.M(!idx.Equals("1.4"),false);
				}
			}
		}

		/// <summary>
		/// Part order for version "1.6" with a receipt requested: from, to, version,
		/// receipt-disposition-to, receipt-report-type, input-format, input-data,
		/// receipt-security-selection, then extraFields. The field lists are emptied before
		/// PrepareMessage and reused afterwards. This keeps the fields added later after the data
		/// part.
		/// </summary>
		private async System.Threading.Tasks.Task BuildRequest()
		{
			Cr form = new Cr(null,new object());
			form.nI(false);
			form.ng(dontQuoteBoundary);
			form.n(dontFoldHeaders);
			fieldNames = new Joi();
			fieldValues = new Joi();
			AddField("from",X);
			AddField("to",P);
			if (!idx.Equals("1.4"))
			{
				AddField("version",idx);
			}
			if (!idx.Equals("1.4"))
			{
				if (!idy.Equals(""))
				{
					AddField("receipt-disposition-to",idy);
					AddField("receipt-report-type",r);
				}
			}
			AddField("input-format",b.i());
			int count = fieldNames.Count;
			for (int index = 0; index < count; index++)
			{
				string partHeaders = "Content-Disposition: form-data; name=\"" + (string)fieldNames[index] + "\"" + "\r\n";
				byte[] partData = JqY.Ux((string)fieldValues[index]);
				ue part = new ue(partHeaders,0,partData);
				form.nV().Add(part);
			}
			fieldNames.Clear();
			fieldValues.Clear();
			await PrepareMessage();
			string fileName = b.H();
			// The part headers returned by the PGP engine are appended, so the data part shows
			// whether it was signed or encrypted. With no file name set, "edi.dat" is used.
			string dataHeaders = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + (fileName.Length > 0 ? fileName : "edi.dat") + "\"" + "\r\n" + pgp.S();
			byte[] data = pgp.n();
			ue dataPart = new ue(dataHeaders,0,data);
			form.nV().Add(dataPart);
			if (!idx.Equals("1.4") && !idy.Equals("") && t.Length > 0)
			{
				AddField("receipt-security-selection",t);
			}
			for (int index = 0; index < extraFields.Count; index++)
			{
				JBx field = (JBx)extraFields[index];
				AddField(field.g(),field.V());
			}
			count = fieldNames.Count;
			for (int index = 0; index < count; index++)
			{
				string partHeaders = "Content-Disposition: form-data; name=\"" + (string)fieldNames[index] + "\"" + "\r\n";
				byte[] partData = JqY.Ux((string)fieldValues[index]);
				ue part = new ue(partHeaders,0,partData);
				form.nV().Add(part);
			}
			// Encodes all the parts. Only after this are the body (nO) and the boundary (np) ready
			// to read.
			await form.nn();
			ieu = form.nO();
			if (dontQuoteBoundary)
			{
				pi("Content-Type: multipart/form-data; boundary=" + form.np());
			}
			else
			{
				pi("Content-Type: multipart/form-data; boundary=\"" + form.np() + "\"");
			}
		}

		/// <summary>
		/// Prepares a post without sending it. In order, it checks the originator and recipient,
		/// loads the data from a stream or file when b has no bytes yet, and requires non-empty
		/// data. It logs the plain payload to .dat before PGP processing, applies the headers, and
		/// builds the body into ieu.
		/// </summary>
		public async System.Threading.Tasks.Task ga()
		{
			if (!u().Equals(""))
			{
				iec.cE();
			}
			else
			{
				iec.E();
			}
			if (X.Equals(""))
			{
				throw new Jqo(651,"You must set DataFrom before posting.");
			}
			if (P.Equals(""))
			{
				throw new Jqo(651,"You must set DataTo before posting.");
			}
			if (b.t().Length == 0 && (b.V() != null || !b.B().Equals("")))
			{
				await gv();
			}
			if (b.t().Length == 0)
			{
				throw new Jqo(651,"You must set GISBData before posting.");
			}
			if (i(LogPayload))
			{
				if (b.t().Length != 0)
				{
					iec.w(".dat",b.t());
				}
			}
			gL(null);
			pn(0);
			ApplyHeaders();
			if (i(LogStatus))
			{
				LogTransmissionInfo();
				iec.M(".log","\r\n---BEGIN PROCESS OPENPGP---\r\n");
			}
			await BuildRequest();
			if (i(LogStatus))
			{
				iec.M(".log","\r\n---END PROCESS OPENPGP---\r\n\r\n");
				LogEdiData();
			}
		}

		/// <summary>
		/// Case-insensitive search for "key=". The value runs from just past the "=" up to the next
		/// "*", read from the original text so its case is kept. For key "trans-id" (8 characters)
		/// found at index 20, the value starts at 29. A missing key or a missing "*" gives "".
		/// </summary>
		private string GetReceiptValue(string text, string key)
		{
			string lowerText = text.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			int start = lowerText.IndexOf(key.ToLower(System.Globalization.CultureInfo.InvariantCulture) + "=",System.StringComparison.Ordinal);
			if (start == -1)
			{
				return "";
			}
			else
			{
				int end = lowerText.IndexOf("*",start,System.StringComparison.Ordinal);
				if (end == -1)
				{
					return "";
				}
				else
				{
					return JqY.UO(text,start + 1 + key.ToLower(System.Globalization.CultureInfo.InvariantCulture).Length,end);
				}
			}
		}

		/// <summary>
		/// With contentTypeInReceiptPayload, it scans the body's leading lines, separated by JY.g,
		/// for a content-type line. That value is merged into ief and the body is cut to what
		/// follows the line; the loop stops at the first separator at index 0 or none. A
		/// multipart/signed receipt must name pgp-signature (else 733) and verify (else 732). Its
		/// unwrapped body and headers then replace the received ones. An unsigned receipt throws
		/// when a signed one was requested.
		/// </summary>
		public void gx()
		{
			string headers;
			string lowerHeaders;
			int signedIndex;
			string receiptText;
			byte[] receipt;
			if (contentTypeInReceiptPayload)
			{
				Jqz buffer = new Jqz(idz);
				for (int separator = buffer.z(JY.g); separator > 0; buffer = new Jqz(buffer.nP(separator + JY.g.Length)),separator = buffer.z(JY.g))
				{
					string headerLine = buffer.Y(0,separator);
					string headerName = Ya.V(headerLine);
					headerName = headerName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
					if (headerName.Equals("content-type"))
					{
						string headerValue = Ya.i(Ya.S(headerLine));
						Joi headerList = new Joi();
						Ya.S(headerList,ief);
						hw header = Ya.Y(headerList,"content-type");
						if (header != null)
						{
							header.C(headerValue);
						}
						else
						{
							headerList.Add(new hw(headerName,headerValue));
						}
						ief = Ya.j(headerList);
						idz = buffer.nP(separator + JY.g.Length);
						break;
					}
				}
			}
			headers = ief;
			lowerHeaders = ief.ToLower(System.Globalization.CultureInfo.InvariantCulture);
			signedIndex = lowerHeaders.IndexOf("multipart/signed",System.StringComparison.Ordinal);
			if (!(signedIndex == -1))
			{
				if (lowerHeaders.IndexOf("pgp-signature",System.StringComparison.Ordinal) == -1)
				{
					string message = "The receipt was signed with a protocol other than PGP.";
					throw new Jqo(733,message);
				}
				f = "application/pgp-signature";
				pgp.Y(idz);
				pgp.B(ief);
				try
				{
					if (this.i(LogStatus))
					{
						iec.M(".log","\r\n---BEGIN PROCESS OPENPGP---\r\n");
					}
					if (!pgp.oa())
					{
						throw new Jqo(732,"The signature could not be validated.");
					}
				}
				finally
				{
					if (this.i(LogStatus))
					{
						iec.M(".log","\r\n---END PROCESS OPENPGP---\r\n");
					}
				}
				idz = pgp.n();
				lowerHeaders = pgp.S().ToLower(System.Globalization.CultureInfo.InvariantCulture);
				headers = pgp.S();
			}
			else
			{
				if (!idy.Equals("") && !t.Equals(""))
				{
					throw new Jqo(0,"A signed receipt was requested, but not provided.");
				}
			}
			// The text is decoded before the headers are put in front, so request-status and
			// trans-id are read from the receipt body only.
			receiptText = JqY.UQ(idz);
			receipt = new Jqz().R(JqY.Ux(headers)).R(idz).H();
			idz = receipt;
			ieb = GetReceiptValue(receiptText,"request-status");
			// Set before the status check, so the transaction id can still be read when error 662
			// is thrown.
			iea = GetReceiptValue(receiptText,"trans-id");
			if (!ieb.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("ok"))
			{
				throw new Jqo(662,"Bad request status reported by server: " + ieb);
			}
		}

		/// <summary>
		/// Builds the request with ga, then posts it to sh(). The finally block saves the response
		/// headers and body even when the post throws, so failed exchanges can still go to the
		/// .receipt log. Jqo errors are added to iel and the logs, then rethrown. Other exception
		/// types pass through without being logged here.
		/// </summary>
		public async System.Threading.Tasks.Task gu()
		{
			await ga();
			try
			{
				gL(ieu);
				if (this.i(LogRequest))
				{
					JeC log = this.iec;
					byte[] requestHeaders = await gJ("POST");
					log.w(".req",requestHeaders);
					iec.w(".req",ieu);
				}
				try
				{
					await o(sh());
				}
				finally
				{
					ief = co();
					idz = cn();
					if ((!JqY.bL(ief) || (idz != null && idz.Length != 0)) && i(LogReceipt))
					{
						iec.M(".receipt",sF());
						iec.M(".receipt","\r\n\r\n");
						iec.M(".receipt",ief);
						iec.M(".receipt","\r\n");
						iec.w(".receipt",idz);
					}
				}
				if (i(LogStatus))
				{
					iec.M(".log","\r\n---END RESPONSE---\r\n");
				}
				gx();
				LogSuccess();
			}
			catch (Jqo ex)
			{
				iel = iel + "[GISBSender] ERROR: " + ex.S() + "\r\n";
				if (i(LogStatus))
				{
					iec.M(".log","\r\n\r\nFAILURE: " + ex.S() + "\r\n");
				}
				if (i(LogErrors))
				{
					iec.M(".err","FAILURE: " + ex.S() + "\r\n");
				}
				throw ex;
			}
		}

		/// <summary>
		/// Writes the same request a live post would send. The headers from gJ come first when
		/// includeHeaders is set; otherwise the headers from gd are kept in messageHeaders for the
		/// MessageHeaders query. Any failure becomes Jqo 1224, and an error while closing the file
		/// is ignored.
		/// </summary>
		private async System.Threading.Tasks.Task PostToFile(string path)
		{
			await ga();
			Jad output = null;
			try
			{
				try
				{
					output = new Jad(new Jox(path));
					if (includeHeaders)
					{
						Jad target = output;
						byte[] requestHeaders = await gJ("POST");
						target.Wr(requestHeaders);
					}
					else
					{
						string headers = await gd("POST");
						messageHeaders = headers;
					}
					await output.Al(ieu,0,ieu.Length);
				}
				catch (System.Exception ex)
				{
					iel = iel + "[GISBSender] ERROR: " + Jqo.B(ex) + "\r\n";
					if (i(LogStatus))
					{
						iec.M(".log","\r\n\r\nFAILURE: " + Jqo.B(ex) + "\r\n");
					}
					if (i(LogErrors))
					{
						iec.M(".err","FAILURE: " + Jqo.B(ex) + "\r\n");
					}
					throw new Jqo(1224,Jqo.B(ex));
				}
			}
			finally
			{
				try
				{
					if (output != null) output.QN();
				}
				catch (System.IO.IOException)
				{
				}
			}
		}

		/// <summary>
		/// Reads the whole file, then splits it at the first JY.g separator: headers go to ief and
		/// the rest to idz. A file with no separator gets error 305. Jqo errors from reading pass
		/// through unchanged, and other exceptions are wrapped as 305.
		/// </summary>
		private async System.Threading.Tasks.Task LoadReceiptFile(string path)
		{
			JaJ input = null;
			Jqz buffer = new Jqz();
			try
			{
				try
				{
					input = new Jaw(path);
					byte[] chunk = new byte[4096];
					int count;
					while ((count = await input.WG(chunk)) > 0)
					{
						buffer.k(chunk,0,count);
					}
					chunk = null;
				}
				catch (Jqo ex)
				{
					throw ex;
				}
				catch (System.Exception ex)
				{
					throw new Jqo(305,"Failed to process Receipt file (" + Jqo.B(ex) + ").");
				}
			}
			finally
			{
				if (input != null)
				{
					try
					{
						input.QN();
						input = null;
					}
					catch (System.Exception)
					{
					}
				}
			}
			int separator = buffer.z(JY.g);
			if (!(separator < 0))
			{
				ief = JqY.Uj(buffer.C(0,separator));
				idz = buffer.nP(separator + JY.g.Length);
			}
			else
			{
				throw new Jqo(305,"Cannot find headers separator(CRLFCRLF) of Receipt file.");
			}
		}
	}
}
