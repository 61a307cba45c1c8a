/*
 * Runs a client message exchange on top of the JJw base. Each of the three public async operations
 * builds a request with a(...), sends it through PostRequest and releases it with Et() in a
 * finally block. Unless a PostToFile path is set, each then wraps the bytes from cn() in a JaB as
 * hji, passes co() to lS, awaits Bw and possibly BD, and hands a result to lJ. U reads and writes
 * named settings; setting ResponseFile replays a stored response through the same processing path.
 * The overrides at the end forward base callbacks to the owner when it is a JdN.
 */
namespace alviVia {
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

internal sealed class AsyncAs4ClientEngine : JJw {
	/// <summary>
	/// Set only when the constructor's owner is a JdN; while null, the event overrides below do
	/// nothing beyond any base call they make.
	/// </summary>
	private JdN component = null;
	/// <summary>
	/// When non-empty, PostRequest writes the response to this path through Jwq.n instead of
	/// calling Ga and o, and the operations return right after posting.
	/// </summary>
	private string postToFile = null;
	/// <summary>
	/// Passed to Jwq.n when posting to a file; U returns it as "True" or "False".
	/// </summary>
	private bool includeHeaders = true;
	/// <summary>
	/// Refreshed from gd("POST") on every post; U can only read it, so a write to MessageHeaders
	/// falls through to base.U.
	/// </summary>
	private string messageHeaders = null;
	private string responseFile = null;
	/// <summary>
	/// When this is empty at the time ResponseFile is set, it is rebuilt from the file's leading
	/// lines.
	/// </summary>
	private string responseHeaders = null;

	public AsyncAs4ClientEngine(object owner, object state) : base("AS4Client", owner, state) {
		if (owner is JdN) {
			component = (JdN) owner;
		}
	}

	/// <summary>
	/// Keeps the base result in hiz, which n, i and S later read.
	/// </summary>
	protected internal override JeM cW(oB input, oJ settings, int index, int count) {
		hiz = base.cW(input, settings, index, count);
		return hiz;
	}

	/// <summary>
	/// Throws 1211 before any request is built when the check on sh() succeeds, then resets tH, hiz
	/// (via g()) and NFd. A failure in vr after a successful post is reported as 1206, and the
	/// finally still releases the request. BD runs only when NFd is 1 after Bw.
	/// </summary>
	public async System.Threading.Tasks.Task n() {
		JwP request = null;
		Bk();
		if (JqY.bL(sh())) {
			j(0, "URL is required.");
			throw new Jqo(1211, "URL is required.");
		}
		tH = "";
		hiz.g();
		NFd = 0;
		request = await a(him, "", "", false, true);
		try {
			await PostRequest(request);
			try {
				vr(request.ES());
			} catch (Exception) {
				j(0, "Could not build user message.");
				throw new Jqo(1206, "Could not build user message.");
			}
		} finally {
			if (request != null) {
				request.Et();
			}
		}
		// With PostToFile set, the response has already gone to that file inside PostRequest, so
		// there is nothing to parse.
		if (IsPostingToFile()) {
			return;
		}
		hji = new JaB(cn());
		lS(co());
		await Bw();
		if (NFd == 1) {
			await BD();
		}
		lJ(Gh());
		await lq(hja);
	}

	/// <summary>
	/// Calls g() on hiz only when it is the same object as hja. Unlike n and S, it always runs BD,
	/// via ProcessResponse.
	/// </summary>
	public async System.Threading.Tasks.Task i() {
		JwP request = null;
		Bk();
		if (ReferenceEquals(hiz, hja)) {
			hiz.g();
		}
		request = await a("", hiz.S(), hiz.n(), true, false);
		try {
			await PostRequest(request);
		} finally {
			if (request != null) {
				request.Et();
			}
		}
		NFd = 0;
		if (IsPostingToFile()) {
			return;
		}
		hji = new JaB(cn());
		lS(co());
		await ProcessResponse();
	}

	/// <summary>
	/// Shared by i and by the ResponseFile setting: Bw, then BD regardless of NFd, then lJ with
	/// BR().
	/// </summary>
	private async System.Threading.Tasks.Task ProcessResponse() {
		await Bw();
		await BD();
		lJ(BR());
	}

	/// <summary>
	/// Throws 705 when hiz is null, before anything is sent. It differs from i in the third
	/// argument to a and in ending with lJ(tt) after a conditional BD.
	/// </summary>
	public async System.Threading.Tasks.Task S() {
		JwP request = null;
		Bk();
		if (hiz == null) {
			throw new Jqo(705, "There is no receipt to send.");
		}
		request = await a("", hiz.S(), hiz.n(), false, false);
		try {
			await PostRequest(request);
		} finally {
			if (request != null) {
				request.Et();
			}
		}
		NFd = 0;
		if (IsPostingToFile()) {
			return;
		}
		hji = new JaB(cn());
		lS(co());
		await Bw();
		if (NFd == 1) {
			await BD();
		}
		lJ(tt);
	}

	private bool IsPostingToFile() {
		return !JqY.bL(postToFile);
	}

	/// <summary>
	/// Hands the request's headers to pi and returns the gd("POST") result to the request before
	/// sending. When sy() is false, the request writes into a JMv buffer; M() is called before V()
	/// reads it, and B() releases it in the finally. Every exception is logged three times
	/// (message, co(), and the raw cn() bytes via Uv) and rethrown as 1212.
	/// </summary>
	private async System.Threading.Tasks.Task PostRequest(JwP request) {
		JoP headers = new JoP();
		JMv responseBuffer = null;
		try {
			request.po(headers);
			pi(headers.F());
			messageHeaders = await gd("POST");
			request.gT(messageHeaders);
			JaJ response = null;
			if (sy()) {
				response = await request.OP();
			} else {
				responseBuffer = new JMv(tf, "");
				request.gS(responseBuffer.R());
				await request.Oy();
				responseBuffer.M();
				response = responseBuffer.V();
			}
			if (!IsPostingToFile()) {
				await Ga(response);
			} else {
				byte[] data = await gJ("POST");
				await Jwq.n(data, includeHeaders, response, sn(), postToFile);
			}
			if (hik == 1) {
				await lD(request.ES());
			}
			if (!IsPostingToFile()) {
				await o(sh());
			}
		} catch (Exception ex) {
			string message = "Unable to post request: " + Jqo.B(ex);
			j(0, message);
			j(0, co());
			byte[] raw = cn();
			j(0, JqY.Uv(raw));
			throw new Jqo(1212, message);
		} finally {
			if (responseBuffer != null) responseBuffer.B();
		}
	}

	/// <summary>
	/// A recognised name is read when mx() is true and written otherwise. Writes end at the final
	/// empty return, except ResponseFile, which returns its own empty string. Unrecognised names go
	/// to base.U.
	/// </summary>
	protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting) {
		if (setting.mQ("AuthScheme")) {
			if (setting.mx()) {
				return sq().ToString() ?? "";
			} else {
				pm(setting.mZ());
			}
		} else if (setting.mQ("User")) {
			if (setting.mx()) {
				return sb() ?? "";
			} else {
				pJ(setting.mp());
			}
		} else if (setting.mQ("Password")) {
			if (setting.mx()) {
				return sm() ?? "";
			} else {
				pq(setting.mp());
			}
		} else if (setting.mQ("PostToFile")) {
			if (setting.mx()) {
				return postToFile;
			} else {
				postToFile = setting.mp();
			}
		} else if (setting.mQ("IncludeHeaders")) {
			if (setting.mx()) {
				return includeHeaders ? "True" : "False";
			} else {
				includeHeaders = setting.mh();
			}
		} else if (setting.mQ("MessageHeaders") && setting.mx()) {
			return messageHeaders;
		} else if (setting.mQ("ResponseHeaders")) {
			if (setting.mx()) {
				return responseHeaders;
			} else {
				responseHeaders = setting.mp();
			}
		} else if (setting.mQ("ResponseFile")) {
			if (setting.mx()) {
				return responseFile;
			} else {
				// When ResponseHeaders is empty, lines read by JJw.Ob are joined with CRLF until
				// an empty line or until Qe() is not positive; lines "A: 1", "B: 2", "" give "A:
				// 1\r\nB: 2\r\n". The same reader then becomes hji.
				JaJ reader = null;
				responseFile = setting.mp();
				try {
					reader = new Jaw(responseFile);
					if (JqY.bL(responseHeaders)) {
						responseHeaders = "";
						while (true) {
							string line = JJw.Ob(reader);
							if (line.Length > 0) {
								responseHeaders += line;
								responseHeaders += "\r\n";
							} else {
								break;
							}
							if (reader.Qe() <= 0) {
								break;
							}
						}
					}
					lS(responseHeaders);
					hji = reader;
					await ProcessResponse();
				} catch (Exception ex) {
					// Any failure, including one from ProcessResponse, is wrapped in a Jqo;
					// IOException from QN() in the finally is ignored.
					throw new Jqo(ex);
				} finally {
					if (reader != null) {
						try {
							reader.QN();
						} catch (IOException) {
						}
					}
				}
				return "";
			}
		} else {
			return await base.U(setting);
		}
		return "";
	}

	protected internal override void yW() {
		base.yW();
	}

	protected internal override void Km() {
		base.Km();
	}

	/// <summary>
	/// Base logging runs first, then the owner gets FireLog.
	/// </summary>
	public override void bc(string message, string logType) {
		base.bc(message, logType);
		if (component != null) {
			component.FireLog(message, logType);
		}
	}

	/// <summary>
	/// The owner is notified before the base call, the reverse of bc's order.
	/// </summary>
	public override void cQ(string issuer, string serialNumber, string keyIdentifier, string algorithm) {
		if (component != null) {
			component.FireRecipientInfo(issuer, serialNumber, keyIdentifier, algorithm);
		}
		base.cQ(issuer, serialNumber, keyIdentifier, algorithm);
	}

	public override void cK(string issuer, string serialNumber, string keyIdentifier, byte[] certificate) {
		if (component != null) {
			component.FireSignerCertInfo(issuer, serialNumber, keyIdentifier, certificate);
		}
		base.cK(issuer, serialNumber, keyIdentifier, certificate);
	}

	/// <summary>
	/// Marked async with no await, so the task completes synchronously after notifying the owner.
	/// </summary>
	public override async System.Threading.Tasks.Task A(int statusCode, string description) {
		if (component != null) {
			component.FireConnected(statusCode, description);
		}
	}

	public override async System.Threading.Tasks.Task W(int statusCode, string description) {
		if (component != null) {
			component.FireDisconnected(statusCode, description);
		}
	}

	/// <summary>
	/// This and the remaining overrides only forward to the owner and make no base call.
	/// </summary>
	public override void FireEndTransfer(int direction) {
		if (component != null) {
			component.FireEndTransfer(direction);
		}
	}

	public override void FireError(int errorCode, string description) {
		if (component != null) {
			component.FireError(errorCode, description);
		}
	}

	public override void FireHeader(string field, string value) {
		if (component != null) {
			component.FireHeader(field, value);
		}
	}

	public override void b(string name, string value, string expires, string domain, string path, bool secure) {
		if (component != null) {
			component.FireSetCookie(name, value, expires, domain, path, secure);
		}
	}

	public override void FireStartTransfer(int direction) {
		if (component != null) {
			component.FireStartTransfer(direction);
		}
	}

	public override void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] data) {
		if (component != null) {
			component.FireTransfer(direction, bytesTransferred, percentDone, data);
		}
	}

	public override void cI(string name, string[] values, string data, bool[] results) {
		if (component != null) {
			component.FireTokenAuthentication(name, values, data, results);
		}
	}
}

}
