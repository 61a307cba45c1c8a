/*
 * Builds a multipart/form-data request carrying EDI data and sends it. The payload can be signed
 * or encrypted by a SyncGisbPgpEngine, and the returned receipt is verified. hj drives the
 * exchange. It first calls hd, which checks the sender, recipient and data, loads the data if
 * needed and builds the body into ylq. It then sends the body, captures the response headers into
 * l and the body into s, and calls hS to check the receipt. PostToFile writes the prepared request
 * to a file instead of sending it, and ProcessReceiptFile feeds a saved receipt through the same
 * hS path. TO maps named settings onto fields, and many of them live only inside the pgp engine.
 * ylc writes the .log, .dat, .req, .receipt and .err outputs, filtered by logOptions through i().
 */
namespace alviVia;
using System.IO;
using System;
using nsoftware.IPWorksEDI;
internal sealed class SyncGisbSenderEngine : etf, Bdo, BPN
{
	/// <summary>
	/// Each forwarder below checks the captured interface for null, so an owner that does not
	/// implement it simply gets no events.
	/// </summary>
	private Biw componentEvents;
	private BPN logEvents;
	public BgN A = new BgN();
	/// <summary>
	/// v and c are the DataFrom and DataTo values named in hd's errors; both must be non-empty
	/// before a request is built.
	/// </summary>
	public string v = "";
	public string c = "";
	/// <summary>
	/// A value of "1.4" drops the version and receipt form fields and changes how PreparePayload
	/// asks pgp to sign and encrypt.
	/// </summary>
	public string h = "1.6";
	/// <summary>
	/// Receipt destination. When it is non-empty and the version is not 1.4, receipt form fields
	/// are sent, and hS requires a signed receipt if yla is also non-empty.
	/// </summary>
	public string ykz = "";
	public string b = "gisb-acknowledgement-receipt";
	public string yla = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
	public string ylb = "";
	public string p = "";
	/// <summary>
	/// Receipt body. After hS it holds the receipt header text followed by the verified body, not
	/// the raw response body.
	/// </summary>
	public byte[] s = ewY.h;
	/// <summary>
	/// k asks for the payload to be signed, and f asks for it to be encrypted.
	/// </summary>
	public bool k = false;
	public bool f = false;
	/// <summary>
	/// W and G are filled by hS from the receipt's trans-id and request-status values.
	/// </summary>
	public string W = "";
	public string G = "";
	protected internal Bdq ylc = null;
	private static string LogAll = "all";
	private static string LogStatus = "status";
	private static string LogErrors = "errors";
	/// <summary>
	/// Comma-separated log categories that i() matches by substring; "all" enables every category.
	/// </summary>
	private string logOptions = "status,errors";
	/// <summary>
	/// Receipt header text, taken from the response in hj or from the file in ReadReceiptFile.
	/// </summary>
	public string l = "";
	private bool dontQuoteBoundary = false;
	private bool allowBlankLineBeforeHeaders = false;
	private bool dontFoldHeaders = false;
	private static string LogRequest = "request";
	private static string LogPayload = "payload";
	private static string LogReceipt = "receipt";
	private bool extractResponse = false;
	private Bha extraFields = new Bha();
	private Bha headerNames = new Bha();
	private Bha headerValues = new Bha();
	public string r = "";
	/// <summary>
	/// Appended to on each failure in hj and WriteRequestToFile; nothing here clears it.
	/// </summary>
	protected internal string Q = "";
	private SyncGisbPgpEngine pgp = null;
	private string contentType = "";
	private bool contentTypeInReceiptPayload = false;
	private bool combineSignAndEncrypt = false;
	private bool includeHeaders = true;
	private string messageHeaders = "";
	private edB requestCopy = null;
	private edB responseCopy = null;
	/// <summary>
	/// Parallel name/value lists of pending form fields. They stay null until BuildMultipartBody
	/// creates them, so AddFormField only works after that.
	/// </summary>
	private Bha formNames = null;
	private Bha formValues = null;
	/// <summary>
	/// Request body built by BuildMultipartBody, then sent by hj or written to disk by
	/// WriteRequestToFile.
	/// </summary>
	protected internal byte[] ylq = null;
	public SyncGisbSenderEngine(object owner, object context) : base(owner, context)
	{
		if (owner is Biw)
		{
			componentEvents = (Biw)owner;
		}

		if (owner is BPN)
		{
			logEvents = (BPN)owner;
		}

		pgp = new SyncGisbPgpEngine(this, context);
		GI("1.1");
		GB("IPWorks EDI GISBSender Component - www.components.example");
		ylc = new Bdq(this);
		// The log file name template defaults to "%Timestamp%-sent".
		ylc.X("%Timestamp%-sent");
	}

	/// <summary>
	/// Settings held only through TO keep their values across this reset, as do G and the pgp
	/// options. These include boundary quoting, header folding, ContentType and IncludeHeaders.
	/// </summary>
	public override void vm()
	{
		base.S();
		A = new BgN();
		A.g("X12");
		this.v = "";
		c = "";
		this.h = "1.6";
		ykz = "";
		yla = "signed-receipt-protocol=optional, pgp-signature; signed-receipt-micalg=optional, sha1, md5";
		b = "gisb-acknowledgement-receipt";
		ylb = "";
		s = new byte[0];
		p = "";
		l = "";
		k = false;
		f = false;
		W = "";
		this.r = "";
		logOptions = "status,errors";
		extraFields.Clear();
		headerNames.Clear();
		this.headerValues.Clear();
	}

	/// <summary>
	/// If setting.Or() is true, the current value is returned as text. Otherwise the supplied value
	/// is stored and "" is returned. Names not listed fall through to base.TO. Booleans are read
	/// back with bool.ToString, giving "True" or "False".
	/// </summary>
	protected internal override string TO(ewq setting)
	{
		if (setting.S("DontQuoteBoundary"))
		{
			if (setting.Or())
			{
				return dontQuoteBoundary.ToString() ?? "";
			}
			else
			{
				dontQuoteBoundary = setting.Op();
				// The flag is stored both here and in pgp, so the MIME built here and the MIME
				// built by pgp use the same boundary quoting.
				pgp.j(dontQuoteBoundary);
			}
		}
		else if (setting.S("AllowBlankLineBeforeHeaders"))
		{
			if (setting.Or())
			{
				return allowBlankLineBeforeHeaders.ToString() ?? "";
			}
			else
			{
				allowBlankLineBeforeHeaders = setting.Op();
				pgp.F(allowBlankLineBeforeHeaders);
			}
		}
		else if (setting.S("DontFoldHeaders"))
		{
			if (setting.Or())
			{
				return dontFoldHeaders.ToString() ?? "";
			}
			else
			{
				dontFoldHeaders = setting.Op();
			}
		}
		else if (setting.S("ExtractResponse"))
		{
			if (setting.Or())
			{
				return extractResponse.ToString() ?? "";
			}
			else
			{
				extractResponse = setting.Op();
			}
		}
		else if (setting.S("ContentType"))
		{
			if (setting.Or())
			{
				return contentType;
			}
			else
			{
				contentType = setting.OJ();
			}
		}
		else if (setting.S("EncryptHeaders"))
		{
			if (setting.Or())
			{
				return pgp.F().ToString() ?? "";
			}
			else
			{
				pgp.C(setting.Op());
			}
		}
		else if (setting.S("AuthScheme"))
		{
			if (setting.Or())
			{
				return base.hU().ToString() ?? "";
			}
			else
			{
				GG(setting.Oh());
			}
		}
		else if (setting.S("Password"))
		{
			if (setting.Or())
			{
				return this.hT();
			}
			else
			{
				GY(setting.Of());
			}
		}
		else if (setting.S("User"))
		{
			if (setting.Or())
			{
				return ((etf)this).hG();
			}
			else
			{
				Rz(setting.Of());
			}
		}
		else if (setting.S("LogFilename"))
		{
			if (setting.Or())
			{
				return this.hh();
			}
			else
			{
				ca(setting.Of());
			}
		}
		else if (setting.S("ContentTypeInReceiptPayload"))
		{
			if (setting.Or())
			{
				return contentTypeInReceiptPayload.ToString() ?? "";
			}
			else
			{
				contentTypeInReceiptPayload = setting.Op();
			}
		}
		else if (setting.S("SignHeaders"))
		{
			if (setting.Or())
			{
				return pgp.cn().ToString() ?? "";
			}
			else
			{
				pgp.z(setting.Op());
			}
		}
		else if (setting.S("VerifyHeaders"))
		{
			if (setting.Or())
			{
				return pgp.ci().ToString() ?? "";
			}
			else
			{
				pgp.DR(setting.Op());
			}
		}
		else if (setting.S("PGPProvider"))
		{
			if (setting.Or())
			{
				return S();
			}
			else
			{
				this.j(setting.OJ());
			}
		}
		else if (setting.S("PGPProviderType"))
		{
			if (setting.Or())
			{
				return pgp.M().ToString() ?? "";
			}
			else
			{
				pgp.k(setting.Oh());
			}
		}
		else if (setting.S("PGPCombineSignAndEncrypt"))
		{
			if (setting.Or())
			{
				return combineSignAndEncrypt.ToString() ?? "";
			}
			else
			{
				combineSignAndEncrypt = setting.Op();
			}
		}
		else if (setting.S("ValidatePGPParams"))
		{
			if (setting.Or())
			{
				return pgp.z().ToString() ?? "";
			}
			else
			{
				pgp.a(setting.Op());
			}
		}
		else if (setting.S("LogLevel"))
		{
			if (setting.Or())
			{
				return OJ().ToString() ?? "";
			}
			else
			{
				TG(setting.Oh());
			}
		}
		else if (setting.S("AllowOldPacketType"))
		{
			if (setting.Or())
			{
				return pgp.cE().ToString() ?? "";
			}
			else
			{
				pgp.DD(setting.Op());
			}
		}
		else if (setting.S("ForceV3Signature"))
		{
			if (setting.Or())
			{
				return pgp.cS().ToString() ?? "";
			}
			else
			{
				pgp.DH(setting.Op());
			}
		}
		else if (setting.S("PostToFile"))
		{
			if (setting.Or())
			{
				return "";
			}
			else
			{
				// Runs the full hd preparation and writes the request to the named file instead of
				// sending it; reading this setting returns "".
				this.WriteRequestToFile(setting.OJ());
			}
		}
		else if (setting.S("LogOptions"))
		{
			if (setting.Or())
			{
				return n();
			}
			else
			{
				// Lower-cased so the case-sensitive substring checks in i() can match.
				n(setting.OJ().ToLower(System.Globalization.CultureInfo.InvariantCulture));
			}
		}
		else if (setting.S("IncludeHeaders"))
		{
			if (setting.Or())
			{
				return includeHeaders ? "True" : "False";
			}
			else
			{
				includeHeaders = setting.Op();
			}
		}
		else if (setting.S("MessageHeaders") && setting.Or())
		{
			return messageHeaders;
		}
		else if (setting.S("ProcessReceiptFile"))
		{
			if (setting.Or())
			{
				return "";
			}
			else
			{
				// Loads the saved receipt into l and s, then applies the same checks as after a
				// live send.
				ReadReceiptFile(setting.OJ());
				this.hS();
			}
		}
		else if (setting.S("IncludeMIMEHeadersForPayload"))
		{
			if (setting.Or())
			{
				return pgp.a().ToString() ?? "";
			}
			else
			{
				pgp.E(setting.Op());
			}
		}
		else
		{
			return base.TO(setting);
		}

		return "";
	}

	public string n()
	{
		return logOptions;
	}

	public void n(string value)
	{
		logOptions = value;
	}

	/// <summary>
	/// For example, with "status,errors" a check for "status" is true and a check for "request" is
	/// false. Because matching is by substring, an option is also found inside any longer word that
	/// contains it.
	/// </summary>
	protected internal bool i(string option)
	{
		return logOptions.IndexOf(LogAll, System.StringComparison.Ordinal) != -1 || !(logOptions.IndexOf(option, System.StringComparison.Ordinal) == -1);
	}

	public string i()
	{
		return this.v;
	}

	public void E(string value)
	{
		this.v = value;
	}

	public string E()
	{
		return c;
	}

	public void S(string value)
	{
		c = value;
	}

	public string S()
	{
		return pgp.cj();
	}

	public void j(string value)
	{
		pgp.Di(value);
	}

	public string j()
	{
		return this.h;
	}

	public void a(string value)
	{
		this.h = value;
	}

	public BgN a()
	{
		return A;
	}

	public void F(BgN value)
	{
		A = value;
	}

	public bool F()
	{
		return f;
	}

	public void M(bool value)
	{
		f = value;
	}

	public bool M()
	{
		return k;
	}

	public void z(bool value)
	{
		k = value;
	}

	public string z()
	{
		return ylc.Y();
	}

	public string cn()
	{
		return ylc.k();
	}

	public void cn(string value)
	{
		ylc.o(value);
	}

	public string ci()
	{
		return yla;
	}

	public void ci(string value)
	{
		yla = value;
	}

	public string cE()
	{
		return ykz;
	}

	public void cE(string value)
	{
		ykz = value;
	}

	public string cS()
	{
		return b;
	}

	public void cS(string value)
	{
		b = value;
	}

	public string cj()
	{
		return W;
	}

	public string ca()
	{
		return p;
	}

	public byte[] cF()
	{
		return s;
	}

	public string cM()
	{
		return l;
	}

	public string cz()
	{
		return G;
	}

	public string hv()
	{
		return this.r;
	}

	public void cj(string value)
	{
		this.r = value;
	}

	public Bha hc()
	{
		return extraFields;
	}

	public string hh()
	{
		return ylc.u();
	}

	public void ca(string value)
	{
		ylc.X(value);
	}

	/// <summary>
	/// The log level is stored in the pgp engine, not in this class.
	/// </summary>
	public override int OJ()
	{
		return pgp.n();
	}

	public override void TG(int value)
	{
		pgp.R(value);
	}

	public byte[] hn()
	{
		return pgp.i();
	}

	public void cF(byte[] value)
	{
		pgp.D(value);
	}

	public byte[] hb()
	{
		return pgp.E();
	}

	public void cM(byte[] value)
	{
		pgp.H(value);
	}

	public void n(string name, string value)
	{
		pgp.t(name, value);
	}

	public override void QO(int code, string description)
	{
		if (componentEvents != null)
		{
			componentEvents.FireConnected(code, description);
		}
	}

	public override void QU(int code, string description)
	{
		if (componentEvents != null)
		{
			componentEvents.FireDisconnected(code, description);
		}
	}

	public override void FireError(int code, string description)
	{
		if (componentEvents != null)
		{
			componentEvents.FireError(code, description);
		}
	}

	public override void FireHeader(string field, string value)
	{
		if (componentEvents != null)
		{
			componentEvents.FireHeader(field, value);
		}
	}

	public override void FireSSLStatus(string message)
	{
		if (componentEvents != null)
			componentEvents.FireSSLStatus(message);
	}

	public override void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
	{
		if (componentEvents != null)
			componentEvents.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
	}

	/// <summary>
	/// Direction 0 is the outgoing side, where vky goes to the log and to any request copy. Logging
	/// exceptions are swallowed so they cannot abort the transfer.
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
					ylc.n(".log", "---BEGIN REQUEST---\r\n");
					ylc.i(".log", vky);
				}

				if (requestCopy != null)
				{
					requestCopy.Tp(vky);
				}
			}
			catch (Exception)
			{
			}
		}
	}

	/// <summary>
	/// With extractResponse on, the response parts from ha(), hy() and hF() are written once at the
	/// end instead of being streamed by Qv.
	/// </summary>
	public override void FireEndTransfer(int direction)
	{
		if (!this.i(LogStatus))
			return;
		try
		{
			if (direction == 0)
			{
				ylc.n(".log", "\r\n---END REQUEST---\r\n---BEGIN RESPONSE---\r\n");
			}
			else
			{
				if (extractResponse)
				{
					ylc.n(".log", this.ha());
					ylc.n(".log", "\r\n");
					ylc.n(".log", hy());
					ylc.n(".log", "\r\n");
					ylc.i(".log", hF());
				}
			}
		}
		catch (Exception)
		{
		}
	}

	public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
	{
		if (componentEvents != null)
		{
			componentEvents.FireTransfer(direction, bytesTransferred, percentDone, text);
		}
	}

	/// <summary>
	/// Response chunks reach the log here only while extractResponse is off, which keeps the body
	/// from being logged twice. The final chunk also appends yE().
	/// </summary>
	public override void Qv(byte[] data, bool final)
	{
		if (responseCopy != null)
		{
			responseCopy.Tp(data);
			if (final)
			{
				responseCopy.Tp(yE());
			}
		}

		if (!extractResponse && this.i(LogStatus))
		{
			try
			{
				ylc.i(".log", data);
				if (final)
				{
					ylc.i(".log", yE());
				}
			}
			catch (Exception)
			{
			}
		}

		base.Qv(data, final);
	}

	public override void Qf(int direction, byte[] data)
	{
		if (requestCopy != null)
		{
			requestCopy.Tp(data);
		}

		if (this.i(LogStatus))
		{
			try
			{
				ylc.i(".log", data);
			}
			catch (Exception)
			{
			}
		}

		base.Qf(direction, data);
	}

	public void Iy(string logType, byte[] message)
	{
		if (componentEvents != null)
			componentEvents.FireLog(logType, message);
	}

	/// <summary>
	/// Messages are forwarded to the owner and, when status logging is on, also written to the log
	/// followed by ewY.s.
	/// </summary>
	public void rh(string message)
	{
		if (logEvents != null)
			logEvents.rh(message);
		if (this.i(LogStatus))
		{
			ylc.n(".log", message + ewY.s);
		}
	}

	public void Qb(string first, string second, string[] values)
	{
		if (logEvents != null)
			logEvents.Qb(first, second, values);
	}

	public void IA(string first, string second)
	{
		if (logEvents != null)
			logEvents.IA(first, second);
	}

	public void QA(string first, string second, string third)
	{
		if (logEvents != null)
			logEvents.QA(first, second, third);
	}

	public void IW(string name, int value)
	{
		if (logEvents != null)
			logEvents.IW(name, value);
	}

	public void WT(long position, int first, int second, bool[] flags)
	{
		if (logEvents != null)
			logEvents.WT(position, first, second, flags);
	}

	/// <summary>
	/// Returns the index of the first custom header name matching name under ewa.UT, or -1. The
	/// index also addresses headerValues.
	/// </summary>
	public int cz(string name)
	{
		for (int index = 0; index < headerNames.Count; index++)
		{
			if (ewa.UT(name, (string)headerNames[index]))
			{
				return index;
			}
		}

		return -1;
	}

	private void ApplyCustomHeaders()
	{
		int index;
		if (!((index = cz("Accept")) == -1))
		{
			GX((string)this.headerValues[index]);
		}

		if (!((index = cz("From")) == -1))
		{
			OU((string)this.headerValues[index]);
		}

		if (!((index = cz("Referer")) == -1))
		{
			Gm((string)this.headerValues[index]);
		}

		if (!((index = cz("Pragma")) == -1))
		{
			Gw((string)this.headerValues[index]);
		}
	}

	/// <summary>
	/// Only TransactionId is resolved, by passing W to target; any other name returns false.
	/// </summary>
	public bool II(BSL target, string name)
	{
		if (ewa.UT(name, "TransactionId"))
		{
			target.fx(W);
		}
		else
		{
			return false;
		}

		return true;
	}

	private void LogTransmissionInfo()
	{
		if (!((etf)this).cj().Equals(""))
		{
			ylc.n(".log", "OUTGOING TRANSMISSION TO " + ((etf)this).cj() + "\r\n");
		}

		ylc.n(".log", "Originator: " + this.i() + "\r\n");
		ylc.n(".log", "Recipient: " + this.E() + "\r\n");
		ylc.n(".log", "Signature: " + (k ? "on" : "off") + "\r\n");
		ylc.n(".log", "Encryption: " + (f ? "on" : "off") + "\r\n");
		if (!ykz.Equals(""))
		{
			ylc.n(".log", "Receipt Requested to " + ykz);
		}
	}

	/// <summary>
	/// Data longer than 1,000,000 bytes is logged as just its first 10,000 bytes plus a note of
	/// both lengths. For example, 2,500,000 bytes logs 10,000 bytes. Exactly 1,000,000 bytes is
	/// logged whole.
	/// </summary>
	private void LogEdiData()
	{
		ylc.n(".log", "\r\n---BEGIN EDI DATA---\r\n");
		byte[] data = A.L();
		if (!(data.Length > 1000000))
		{
			ylc.i(".log", data);
		}
		else
		{
			byte[] truncated = new byte[10000];
			Bhu.k(data, 0, truncated, 0, truncated.Length);
			ylc.i(".log", truncated);
			ylc.n(".log", "\r\n\r\nEDI data truncated at " + truncated.Length + " bytes. Full length was " + data.Length + " bytes.");
		}

		ylc.n(".log", "\r\n---END EDI DATA---\r\n\r\n");
	}

	private void LogSuccess()
	{
		if (this.i(LogStatus))
		{
			ylc.n(".log", "\r\nTransmission was successful.\r\n");
		}
	}

	/// <summary>
	/// Reads the whole input in 4096-byte chunks and stores it in A. The source is A.R() when
	/// present, otherwise a BSS opened on A.H(). A stream opened here is always closed; a caller's
	/// stream is closed only when ((exd)this).l is set. IOException becomes error 751.
	/// </summary>
	public void hG()
	{
		try
		{
			edB buffer = new edB();
			byte[] chunk = new byte[4096];
			int read = 0;
			BSi input = A.R();
			if (input == null)
			{
				input = new BSS(A.H());
			}

			while ((read = input.TJ(chunk)) > 0)
			{
				buffer.Ap(chunk, 0, read);
			}

			A.w(buffer.V());
			if (A.R() == null || ((exd)this).l)
			{
				input.vQ();
			}
		}
		catch (IOException ex)
		{
			throw new ewr(751, ewr.n(ex));
		}
	}

	private void AddFormField(string name, string value)
	{
		formNames.Add(name);
		formValues.Add(value);
	}

	/// <summary>
	/// The payload type comes from the ContentType setting first, else application/edi-x12 for X12
	/// data, else application/octet-stream. Signing and encrypting share one pgp call when both are
	/// on and either combineSignAndEncrypt is set or the version is 1.4. Otherwise they are
	/// separate steps. For example, with k and f set, version "1.6" and combine off, Dj(true) runs
	/// and then i(true, false).
	/// </summary>
	private void PreparePayload()
	{
		string payloadType = "application/octet-stream";
		if (contentType.Length > 0)
		{
			payloadType = contentType;
		}
		else if (A.M().Equals("X12"))
		{
			payloadType = "application/edi-x12";
		}

		pgp.i(A.L());
		pgp.g("Content-Type: " + payloadType + "\r\n");
		if (k && f && (combineSignAndEncrypt || this.h.Equals("1.4")))
		{
			pgp.i(!this.h.Equals("1.4"), true);
		}
		else
		{
			if (k)
			{
				pgp.Dj(!this.h.Equals("1.4"));
			}

			if (f)
			{
				pgp.i(!this.h.Equals("1.4"), false);
			}
		}
	}

	/// <summary>
	/// The form parts go in this order: from, to and version, then the receipt fields and
	/// input-format, then input-data, then receipt-security-selection and the extra fields. The
	/// name lists are cleared after the first batch, so the second loop adds only fields gathered
	/// after input-data.
	/// </summary>
	private void BuildMultipartBody()
	{
		exY mime = new exY(null, new object());
		mime.Jd(false);
		mime.a(dontQuoteBoundary);
		mime.P(dontFoldHeaders);
		formNames = new Bha();
		formValues = new Bha();
		AddFormField("from", this.v);
		AddFormField("to", c);
		if (!this.h.Equals("1.4"))
		{
			AddFormField("version", this.h);
		}

		if (!this.h.Equals("1.4"))
		{
			if (!ykz.Equals(""))
			{
				AddFormField("receipt-disposition-to", ykz);
				AddFormField("receipt-report-type", b);
			}
		}

		AddFormField("input-format", A.M());
		int count = formNames.Count;
		string fileName, dataHeaders;
		byte[] dataBody;
		exv dataPart;
		for (int index = 0; index < count; index++)
		{
			// Field names are inserted into the quoted name parameter unescaped, and values are
			// converted to bytes by ewa.BU.
			string partHeaders = "Content-Disposition: form-data; name=\"" + (string)formNames[index] + "\"\r\n";
			byte[] partBody = ewa.BU((string)formValues[index]);
			exv part = new exv(partHeaders, 0, partBody);
			mime.fd().Add(part);
		}

		formNames.Clear();
		formValues.Clear();
		PreparePayload();
		fileName = A.D();
		// The filename falls back to "edi.dat" when A.D() is empty. The header text from pgp.j()
		// follows the disposition line.
		dataHeaders = "Content-Disposition: form-data; name=\"input-data\"; filename=\"" + (fileName.Length > 0 ? fileName : "edi.dat") + "\"\r\n" + pgp.j();
		dataBody = pgp.S();
		dataPart = new exv(dataHeaders, 0, dataBody);
		mime.fd().Add(dataPart);
		if (!this.h.Equals("1.4") && !ykz.Equals("") && yla.Length > 0)
		{
			AddFormField("receipt-security-selection", yla);
		}

		for (int index = 0; index < extraFields.Count; index++)
		{
			BgK field = (BgK)extraFields[index];
			AddFormField(field.t(), field.w());
		}

		count = formNames.Count;
		for (int index = 0; index < count; index++)
		{
			string partHeaders = "Content-Disposition: form-data; name=\"" + (string)formNames[index] + "\"\r\n";
			byte[] partBody = ewa.BU((string)formValues[index]);
			exv part = new exv(partHeaders, 0, partBody);
			mime.fd().Add(part);
		}

		// The Content-Type header is set only after mime.g(), using the boundary from mime.ff();
		// the boundary is quoted unless dontQuoteBoundary is set.
		mime.g();
		ylq = mime.fO();
		if (dontQuoteBoundary)
		{
			Gu("Content-Type: multipart/form-data; boundary=" + mime.ff());
		}
		else
		{
			Gu("Content-Type: multipart/form-data; boundary=\"" + mime.ff() + "\"");
		}
	}

	/// <summary>
	/// Prepares a request without sending it, and is shared by hj and WriteRequestToFile. It
	/// validates the inputs, loads the data, logs the payload to .dat and applies the custom
	/// headers. It then calls Ro(null) and Gl(0L) before the body is built into ylq.
	/// </summary>
	public void hd()
	{
		if (!cn().Equals(""))
		{
			ylc.L();
		}
		else
		{
			ylc.w();
		}

		if (this.v.Equals(""))
		{
			throw new ewr(651, "You must set DataFrom before posting.");
		}

		if (c.Equals(""))
		{
			throw new ewr(651, "You must set DataTo before posting.");
		}

		// Data is loaded only when A holds no bytes but has a stream or file name. If A is still
		// empty afterwards, error 651 is raised.
		if (A.L().Length == 0 && (A.R() != null || !A.H().Equals("")))
		{
			hG();
		}

		if (A.L().Length == 0)
		{
			throw new ewr(651, "You must set GISBData before posting.");
		}

		if (this.i(LogPayload))
		{
			if (A.L().Length != 0)
			{
				ylc.i(".dat", A.L());
			}
		}

		Ro(null);
		Gl(0L);
		this.ApplyCustomHeaders();
		if (this.i(LogStatus))
		{
			LogTransmissionInfo();
			ylc.n(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
		}

		BuildMultipartBody();
		if (this.i(LogStatus))
		{
			ylc.n(".log", "\r\n---END PROCESS OPENPGP---\r\n\r\n");
			LogEdiData();
		}
	}

	/// <summary>
	/// Finds key followed by '=' case-insensitively and returns the text up to the next '*'. For
	/// example, in "request-status=ok*trans-id=42*" the key "trans-id" starts at 18, the value
	/// starts at 27, the '*' is at 29, and "42" is returned. A missing key or a missing '*' gives
	/// "".
	/// </summary>
	private string GetReceiptValue(string text, string key)
	{
		string lowerText = text.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		int start = lowerText.IndexOf(key.ToLower(System.Globalization.CultureInfo.InvariantCulture) + "=", System.StringComparison.Ordinal);
		if (start == -1)
		{
			return "";
		}
		else
		{
			int end = lowerText.IndexOf("*", start, System.StringComparison.Ordinal);
			if (end == -1)
			{
				return "";
			}
			else
				return ewa.Bl(text, start + 1 + key.ToLower(System.Globalization.CultureInfo.InvariantCulture).Length, end);
		}
	}

	public void hS()
	{
		string headers, lowerHeaders;
		int signedIndex;
		string bodyText;
		byte[] combined;
		if (contentTypeInReceiptPayload)
		{
			// Walks blocks of s split by the ewY.c separator. The first block whose header name is
			// content-type is merged into l, and s is cut to the bytes after that block. A
			// separator at offset 0 ends the walk.
			edB payload = new edB(s);
			for (int lineEnd = payload.OW(ewY.c); lineEnd > 0; payload = new edB(payload.OI(lineEnd + ewY.c.Length)), lineEnd = payload.OW(ewY.c))
			{
				string line = payload.P(0, lineEnd);
				string headerName = eLh.w(line);
				headerName = headerName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
				if (headerName.Equals("content-type"))
				{
					string headerValue = eLh.t(eLh.E(line));
					Bha headerList = new Bha();
					eLh.n(headerList, l);
					etz existing = eLh.E(headerList, "content-type");
					if (existing != null)
					{
						existing.P(headerValue);
					}
					else
					{
						headerList.Add(new etz(headerName, headerValue));
					}

					l = eLh.C(headerList);
					s = payload.OI(lineEnd + ewY.c.Length);
					break;
				}
			}
		}

		headers = l;
		lowerHeaders = l.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		signedIndex = lowerHeaders.IndexOf("multipart/signed", System.StringComparison.Ordinal);
		// A signed receipt must use pgp-signature, otherwise error 733 is raised. A failed pgp
		// check raises 732. After that, s and the header text are replaced by pgp's unwrapped
		// output.
		if (!(signedIndex == -1))
		{
			if (lowerHeaders.IndexOf("pgp-signature", System.StringComparison.Ordinal) == -1)
			{
				string message = "The receipt was signed with a protocol other than PGP.";
				throw new ewr(733, message);
			}

			p = "application/pgp-signature";
			pgp.i(s);
			pgp.g(l);
			try
			{
				if (this.i(LogStatus))
				{
					ylc.n(".log", "\r\n---BEGIN PROCESS OPENPGP---\r\n");
				}

				if (!pgp.cz())
				{
					throw new ewr(732, "The signature could not be validated.");
				}
			}
			finally
			{
				if (this.i(LogStatus))
				{
					ylc.n(".log", "\r\n---END PROCESS OPENPGP---\r\n");
				}
			}

			s = pgp.S();
			headers = pgp.j();
		}
		else
		{
			// When a receipt address and a security selection were both set, an unsigned receipt
			// fails with error code 0.
			if (!ykz.Equals("") && !yla.Equals(""))
			{
				throw new ewr(0, "A signed receipt was requested, but not provided.");
			}
		}

		// bodyText is taken before the headers are prepended, so request-status and trans-id are
		// searched in the body only. Any status other than "ok", compared case-insensitively,
		// raises 662.
		bodyText = ewa.Br(s);
		combined = new edB().Tp(ewa.BU(headers)).Tp(s).V();
		s = combined;
		G = GetReceiptValue(bodyText, "request-status");
		W = GetReceiptValue(bodyText, "trans-id");
		if (!G.ToLower(System.Globalization.CultureInfo.InvariantCulture).Equals("ok"))
		{
			throw new ewr(662, "Bad request status reported by server: " + G);
		}
	}

	/// <summary>
	/// Only ewr failures are recorded in Q, the log and .err before being rethrown; other exception
	/// types pass through unrecorded.
	/// </summary>
	public void hj()
	{
		this.hd();
		try
		{
			Ro(ylq);
			if (this.i(LogRequest))
			{
				ylc.i(".req", z("POST"));
				ylc.i(".req", ylq);
			}

			try
			{
				this.w(((etf)this).cj());
			}
			finally
			{
				// Runs in finally so a failed send still captures whatever response arrived and
				// writes it to .receipt when receipt logging is on.
				l = hy();
				s = hF();
				if ((!ewa.lP(l) || s != null && s.Length != 0) && this.i(LogReceipt))
				{
					ylc.n(".receipt", this.ha());
					ylc.n(".receipt", "\r\n\r\n");
					ylc.n(".receipt", l);
					ylc.n(".receipt", "\r\n");
					ylc.i(".receipt", s);
				}
			}

			if (this.i(LogStatus))
			{
				ylc.n(".log", "\r\n---END RESPONSE---\r\n");
			}

			this.hS();
			LogSuccess();
		}
		catch (ewr ex)
		{
			Q = Q + "[GISBSender] ERROR: " + ex.P() + "\r\n";
			if (this.i(LogStatus))
			{
				ylc.n(".log", "\r\n\r\nFAILURE: " + ex.P() + "\r\n");
			}

			if (this.i(LogErrors))
			{
				ylc.n(".err", "FAILURE: " + ex.P() + "\r\n");
			}

			throw ex;
		}
	}

	/// <summary>
	/// hd runs outside the try, so its errors propagate unwrapped, while errors inside the try are
	/// logged and raised as 1224. With includeHeaders, z("POST") precedes the body in the file.
	/// Otherwise only the body is written, and the header text is kept in messageHeaders for the
	/// MessageHeaders setting.
	/// </summary>
	private void WriteRequestToFile(string fileName)
	{
		this.hd();
		BSC output = null;
		try
		{
			output = new BSC(new Bhq(fileName));
			if (includeHeaders)
			{
				output.vK(z("POST"));
			}
			else
			{
				messageHeaders = ((etf)this).E("POST");
			}

			output.WQ(ylq, 0, ylq.Length);
		}
		catch (Exception ex)
		{
			Q = Q + "[GISBSender] ERROR: " + ewr.n(ex) + "\r\n";
			if (this.i(LogStatus))
			{
				ylc.n(".log", "\r\n\r\nFAILURE: " + ewr.n(ex) + "\r\n");
			}

			if (this.i(LogErrors))
			{
				ylc.n(".err", "FAILURE: " + ewr.n(ex) + "\r\n");
			}

			throw new ewr(1224, ewr.n(ex));
		}
		finally
		{
			try
			{
				if (output != null)
					output.vQ();
			}
			catch (IOException)
			{
			}
		}
	}

	/// <summary>
	/// Reads the whole file in 4096-byte chunks; ewr errors pass unchanged and any other failure
	/// becomes 305. The bytes before the first ewY.c separator become l and the rest become s. A
	/// file without that separator is rejected with 305.
	/// </summary>
	private void ReadReceiptFile(string fileName)
	{
		BSi input = null;
		edB buffer = new edB();
		int separator;
		try
		{
			input = new BSS(fileName);
			byte[] chunk = new byte[4096];
			int read = input.TJ(chunk);
			while (read > 0)
			{
				buffer.Ap(chunk, 0, read);
				read = input.TJ(chunk);
			}
		}
		catch (ewr ex)
		{
			throw ex;
		}
		catch (Exception ex)
		{
			throw new ewr(305, "Failed to process Receipt file (" + ewr.n(ex) + ").");
		}
		finally
		{
			if (input != null)
			{
				try
				{
					input.vQ();
					input = null;
				}
				catch (Exception)
				{
				}
			}
		}

		separator = buffer.OW(ewY.c);
		if (!(separator < 0))
		{
			l = ewa.Bq(buffer.D(0, separator));
			s = buffer.OI(separator + ewY.c.Length);
		}
		else
		{
			throw new ewr(305, "Cannot find headers separator(CRLFCRLF) of Receipt file.");
		}
	}
}
