using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The engine's own TLS session over a stream (the base of AsyncTlsSession, which handles the hellos and
	/// dispatches the handshake messages): TLS 1.2 and 1.3, client or server. This part is the
	/// record layer and the session's face (aB): Wv runs the handshake (log lines to the oz sink),
	/// N reads and m / e write application data, QK closes; the setters take the peer's host name
	/// (WN), a key log file (Wl), handshake message dumps (WQ), this side's certificate (WW), a
	/// session to resume (WK; QW gives the session for next time), the enabled versions (Wy,
	/// the SSLEnabledProtocols bits 0x0C00 TLS 1.2 and 0x3000 TLS 1.3), the peer certificate check
	/// (WI; without one a certificate must chain to a trusted root and name the host), asking for
	/// the client's certificate (Wm), the server's suite order (WT), the enabled suites (We, names
	/// as qB, comma separated), a server's session cache shared between sessions (WU; QQ gives it)
	/// and renegotiation allowed (WO). QI tells whether the session is established, QA gives the
	/// peer's certificate (No).
	/// </summary>
	internal abstract partial class TlsEngine : aB {
		protected bool cnl;
		protected bool coe;
		protected No W;
		protected int[] D;
		protected bool cnq;
		protected bool cob;
		protected Joi col = new Joi { 772, 771 };
		protected string coh = "";
		protected qN a;

		protected TlsState cno;
		protected TlsState h;
		protected Kf I = new Kf();
		protected int b;
		protected bool s;
		protected bool cok;
		protected int[] com = new int[0];
		protected Joi coq = new Joi();

		private readonly Stream raw;
		private readonly BufferedStream output;
		private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
		private readonly MemoryStream handshakeBytes = new MemoryStream();
		private readonly Queue<byte[]> incoming = new Queue<byte[]>();
		private TlsCipherState reading;
		private TlsCipherState writing;
		private byte[] current;
		private int currentOffset;
		private bool first = true;
		private bool peerClosed;
		private bool closed;
		private string host = "";
		private bool renegotiation;
		private qK check;
		private oz sink;
		private Hashtable cache = new Hashtable();
		private qN resumable;
		private bool established;

		protected TlsEngine(Stream stream, bool client) {
			raw = stream;
			output = new BufferedStream(stream, 18437);
			cnl = client;
		}

		/// <summary>Handles one handshake message: a Kf holding a record header and the message, read from after the header.</summary>
		protected abstract Task Handshake(Kf message);
		/// <summary>Handles an SSL 2.0 ClientHello (read from after its message type).</summary>
		protected abstract Task CM(Kf message);
		/// <summary>Sends a TLS 1.3 server's EncryptedExtensions.</summary>
		protected abstract Task Mv(qw parameters);
		/// <summary>Sends the server's answer to a ClientHello (a session to resume, or null).</summary>
		protected abstract Task ll(qN session);
		/// <summary>Handles a ServerHello of length bytes.</summary>
		protected abstract Task dh(Kf message, int length);

		// ----- aB -----

		public bool QI() {
			return b == 10;
		}

		public int N(byte[] buffer, int offset, int count) {
			return Read(buffer, offset, count).GetAwaiter().GetResult();
		}

		public Task m(byte[] buffer, int offset, int count) {
			return e(buffer, offset, count, 0);
		}

		/// <summary>Sends application data; flags 1 closes the session after it (close_notify).</summary>
		public async Task e(byte[] buffer, int offset, int count, int flags) {
			if (!established || closed) throw new Jqo(270, "The TLS session is not established.");
			await writeLock.WaitAsync().ConfigureAwait(false);
			try {
				for (int done = 0; done < count; done += 16384) {
					await Record(23, buffer, offset + done, Math.Min(16384, count - done)).ConfigureAwait(false);
				}
				await output.FlushAsync().ConfigureAwait(false);
			} finally {
				writeLock.Release();
			}
			if ((flags & 1) != 0) await QK().ConfigureAwait(false);
		}

		public object QA() {
			return cno == null ? null : cno.Peer;
		}

		public object QW() {
			return resumable;
		}

		public Hashtable QQ() {
			return cache;
		}

		/// <summary>Runs the handshake (a client starts it with its ClientHello); log lines go to sink.</summary>
		public async Task Wv(oz item) {
			sink = item;
			if (b == 10) return;
			if (cnl) {
				await fj().ConfigureAwait(false);
				await Flush().ConfigureAwait(false);
			}
			while (b != 10) {
				if (!await Pump().ConfigureAwait(false)) throw new Jqo(270, "The connection closed during the TLS handshake.");
			}
		}

		public void WN(string value) {
			host = value ?? "";
		}

		public void Wl(string value) {
			coh = value ?? "";
		}

		public void WQ(bool value) {
			coe = value;
		}

		public void WW(No value) {
			W = value;
		}

		public void WK(object value) {
			a = value as qN;
		}

		public void Wy(int value) {
			col = new Joi();
			if ((value & 0x3000) != 0) col.Add(772);
			if ((value & 0x0C00) != 0) col.Add(771);
		}

		public void WI(qK value) {
			check = value;
		}

		public void Wm(bool value) {
			cnq = value;
		}

		public void WT(bool value) {
			cob = value;
		}

		/// <summary>Enables the suites named (qB names, comma separated); empty enables all.</summary>
		public void We(string value) {
			List<int> ids = new List<int>();
			foreach (string name in JqY.k(value ?? "", ",", false, true)) {
				qB suite = qB.Find(name);
				if (suite == null) throw new Jqo(270, "Unknown cipher suite: " + name);
				ids.Add(suite.Id);
			}
			D = ids.Count == 0 ? null : ids.ToArray();
		}

		public void WU(object value) {
			cache = value as Hashtable ?? new Hashtable();
		}

		/// <summary>Closes the session: sends close_notify.</summary>
		public async Task QK() {
			if (closed) return;
			closed = true;
			await nJ(1, 0).ConfigureAwait(false);
		}

		public void WO(bool value) {
			renegotiation = value;
		}

		// ----- records -----

		/// <summary>Reads application data (0 once the peer has closed).</summary>
		internal async Task<int> Read(byte[] buffer, int offset, int count) {
			if (!established) throw new Jqo(270, "The TLS session is not established.");
			while (current == null || currentOffset >= current.Length) {
				if (incoming.Count > 0) {
					current = incoming.Dequeue();
					currentOffset = 0;
					continue;
				}
				if (peerClosed || !await Pump().ConfigureAwait(false)) return 0;
			}
			int n = Math.Min(count, current.Length - currentOffset);
			Buffer.BlockCopy(current, currentOffset, buffer, offset, n);
			currentOffset += n;
			return n;
		}

		/// <summary>Reads and handles one record; false when the peer has closed.</summary>
		private async Task<bool> Pump() {
			byte[] header = await ReadExactly(5, true).ConfigureAwait(false);
			if (header == null) {
				peerClosed = true;
				return false;
			}
			if (first && !cnl && (header[0] & 0x80) != 0) {
				first = false;
				await Ssl2Hello(header).ConfigureAwait(false);
				await Flush().ConfigureAwait(false);
				return true;
			}
			first = false;
			int type = header[0];
			int length = header[3] << 8 | header[4];
			if (length > 18432) await U(22, "Record too long.").ConfigureAwait(false);
			byte[] body = await ReadExactly(length, false).ConfigureAwait(false);
			if (reading != null && !(type == 20 && reading.t.Tls13)) body = reading.Open(ref type, body);
			switch (type) {
			case 20:
				if (cok) break;
				if (body.Length != 1 || body[0] != 1 || cno == null || cno.J == null) await U(10, "Unexpected ChangeCipherSpec.").ConfigureAwait(false);
				reading = cno.gal;
				break;
			case 21:
				if (body.Length < 2) await U(50, "Invalid alert.").ConfigureAwait(false);
				if (body[1] == 0) {
					dA("close_notify received.");
					peerClosed = true;
					return false;
				}
				if (body[0] == 2 || cok) throw new Jqo(270, "Fatal alert received: " + Alert(body[1]) + ".");
				dA("Warning alert received: " + Alert(body[1]) + ".");
				break;
			case 22:
				handshakeBytes.Write(body, 0, body.Length);
				await Messages().ConfigureAwait(false);
				await Flush().ConfigureAwait(false);
				break;
			case 23:
				if (!established) await U(10, "Application data before the handshake completed.").ConfigureAwait(false);
				if (body.Length > 0) incoming.Enqueue(body);
				break;
			default:
				await U(10, "Unexpected record type " + type + ".").ConfigureAwait(false);
				break;
			}
			return true;
		}

		/// <summary>Hands each complete handshake message on, framed with a record header.</summary>
		private async Task Messages() {
			while (true) {
				byte[] held = handshakeBytes.ToArray();
				if (held.Length < 4) return;
				int length = held[1] << 16 | held[2] << 8 | held[3];
				if (length > 1 << 20) await U(50, "Handshake message too long.").ConfigureAwait(false);
				if (held.Length < 4 + length) return;
				handshakeBytes.SetLength(0);
				handshakeBytes.Write(held, 4 + length, held.Length - 4 - length);
				Kf message = new Kf();
				message.UC(22);
				message.UY(0x0303);
				message.UY(4 + length);
				message.C(held, 0, 4 + length);
				message.L(5);
				await Handshake(message).ConfigureAwait(false);
			}
		}

		/// <summary>An SSL 2.0-format ClientHello (RFC 5246 E.2): its message, from the type on, starts the transcript.</summary>
		private async Task Ssl2Hello(byte[] header) {
			int length = (header[0] & 0x7F) << 8 | header[1];
			if (header[2] != 1 || length < 9) throw new Jqo(270, "Not a TLS ClientHello.");
			byte[] rest = await ReadExactly(length - 3, false).ConfigureAwait(false);
			byte[] hello = new byte[length];
			Buffer.BlockCopy(header, 2, hello, 0, 3);
			Buffer.BlockCopy(rest, 0, hello, 3, rest.Length);
			I = new Kf();
			I.UU(hello);
			Kf message = new Kf(hello);
			message.L(1);
			await CM(message).ConfigureAwait(false);
		}

		private async Task<byte[]> ReadExactly(int count, bool endAllowed) {
			byte[] data = new byte[count];
			int done = 0;
			while (done < count) {
				int n = await raw.ReadAsync(data, done, count - done).ConfigureAwait(false);
				if (n <= 0) {
					if (endAllowed && done == 0) return null;
					throw new Jqo(270, "The connection closed in the middle of a TLS record.");
				}
				done += n;
			}
			return data;
		}

		/// <summary>Writes one record (protected once a writing key is on).</summary>
		private async Task Record(int type, byte[] data, int offset, int count) {
			byte[] body;
			int outer = type;
			if (writing != null) {
				body = writing.Seal(type, data, offset, count);
				if (writing.t.Tls13) outer = 23;
			} else {
				body = new byte[count];
				Buffer.BlockCopy(data, offset, body, 0, count);
			}
			byte[] header = { (byte)outer, 3, (byte)(cnl && !established && b == 0 && type == 22 ? 1 : 3), (byte)(body.Length >> 8), (byte)body.Length };
			await output.WriteAsync(header, 0, 5).ConfigureAwait(false);
			await output.WriteAsync(body, 0, body.Length).ConfigureAwait(false);
		}

		private async Task Flush() {
			await output.FlushAsync().ConfigureAwait(false);
		}

		/// <summary>A new handshake message of the type: its header, the length filled in by de.</summary>
		protected Kf dO(int type) {
			Kf message = new Kf();
			message.UC(type);
			message.UC(0);
			message.UY(0);
			return message;
		}

		/// <summary>Sends a handshake message (and adds it to the transcript, but for HelloRequest and TLS 1.3 NewSessionTicket).</summary>
		protected async Task de(Kf message) {
			byte[] bytes = message.k();
			int length = bytes.Length - 4;
			bytes[1] = (byte)(length >> 16);
			bytes[2] = (byte)(length >> 8);
			bytes[3] = (byte)length;
			if (bytes[0] != 0 && !(bytes[0] == 4 && cok)) I.UU(bytes);
			if (coe) dA("Sending handshake message " + bytes[0] + " (" + bytes.Length + " bytes).");
			await writeLock.WaitAsync().ConfigureAwait(false);
			try {
				for (int done = 0; done < bytes.Length; done += 16384) {
					await Record(22, bytes, done, Math.Min(16384, bytes.Length - done)).ConfigureAwait(false);
				}
			} finally {
				writeLock.Release();
			}
		}

		/// <summary>Sends ChangeCipherSpec and turns the pending writing key on (TLS 1.2).</summary>
		protected async Task fg() {
			await writeLock.WaitAsync().ConfigureAwait(false);
			try {
				await Record(20, new byte[] { 1 }, 0, 1).ConfigureAwait(false);
				writing = cno.gao;
			} finally {
				writeLock.Release();
			}
		}

		/// <summary>Flushes what was sent.</summary>
		protected async Task fd() {
			await Flush().ConfigureAwait(false);
		}

		/// <summary>Sends an alert (level 1 warning, 2 fatal).</summary>
		protected async Task nJ(int level, int description) {
			await writeLock.WaitAsync().ConfigureAwait(false);
			try {
				await Record(21, new byte[] { (byte)level, (byte)description }, 0, 2).ConfigureAwait(false);
				await output.FlushAsync().ConfigureAwait(false);
			} finally {
				writeLock.Release();
			}
		}

		/// <summary>Sends a fatal alert and fails with the message.</summary>
		protected async Task U(int description, string message) {
			dA(message);
			try {
				await nJ(2, description).ConfigureAwait(false);
			} catch (Exception) {
			}
			throw new Jqo(270, message);
		}

		/// <summary>Fails on a message that does not belong here.</summary>
		protected Task Yt(string name) {
			return U(10, "Unexpected " + name + " message.");
		}

		private static string Alert(int description) {
			switch (description) {
			case 10: return "unexpected_message";
			case 20: return "bad_record_mac";
			case 40: return "handshake_failure";
			case 42: return "bad_certificate";
			case 43: return "unsupported_certificate";
			case 46: return "certificate_unknown";
			case 47: return "illegal_parameter";
			case 48: return "unknown_ca";
			case 50: return "decode_error";
			case 51: return "decrypt_error";
			case 70: return "protocol_version";
			case 80: return "internal_error";
			case 100: return "no_renegotiation";
			case 110: return "unsupported_extension";
			default: return description.ToString();
			}
		}

		// ----- log -----

		/// <summary>A log line to the sink.</summary>
		protected void dA(string line) {
			if (sink != null) sink.Log(line);
		}

		/// <summary>Logs named bytes when handshake messages are dumped.</summary>
		protected void nb(string label, byte[] data) {
			if (coe) dA(label + ": " + (data == null ? "(none)" : JqY.UI(data)));
		}

		/// <summary>Adds a received handshake message (total bytes from start) to the transcript.</summary>
		protected void w(int type, Kf message, int start, int total) {
			I.UU(message.h(start, total));
			if (coe) dA("Received handshake message " + type + " (" + total + " bytes).");
		}

		/// <summary>Writes a line to the key log file (NSS format): label, client random, secret.</summary>
		protected void w(string label, byte[] clientRandom, byte[] secret) {
			if (string.IsNullOrEmpty(coh) || secret == null) return;
			File.AppendAllText(coh, label + " " + JqY.Uh(clientRandom) + " " + JqY.Uh(secret) + "\n");
		}

		// ----- small parts the hellos use -----

		protected TlsState eQ() {
			TlsState state = new TlsState();
			state.fzt = cnl;
			return state;
		}

		/// <summary>A new session id.</summary>
		protected byte[] ed() {
			return dL.rx(32);
		}

		/// <summary>Whether renegotiation is allowed.</summary>
		protected bool L() {
			return renegotiation;
		}

		/// <summary>Whether TLS 1.3 is enabled (a TLS 1.3 client checks the downgrade sentinel).</summary>
		protected bool t() {
			return col.Contains(772);
		}

		/// <summary>Whether a ServerHello's version can be spoken (0x0303 also stands for TLS 1.3).</summary>
		protected bool YH(short version) {
			return col.Contains((int)version) || version == 771 && col.Contains(772);
		}

		/// <summary>The version a server answers a client offering up to version with (TLS 1.2 and lower).</summary>
		protected async Task<short> YP(short version) {
			foreach (int enabled in col) {
				if (enabled != 772 && enabled <= version) return (short)enabled;
			}
			await U(70, "The client's version (" + YZ(version) + ") is not enabled.").ConfigureAwait(false);
			return 0;
		}

		/// <summary>The suites of cipher specs, for the log.</summary>
		protected string Ym(int[] specs) {
			StringBuilder text = new StringBuilder("Cipher suites offered:");
			foreach (int spec in specs) text.Append(' ').Append((spec & 0xFF0000) != 0 ? "0x" + spec.ToString("X6") : qB.Y(spec));
			return text.ToString();
		}

		/// <summary>The version's name, for the log.</summary>
		protected string YZ(short version) {
			switch (version) {
			case 0x0304: return "Protocol: TLS 1.3";
			case 0x0303: return "Protocol: TLS 1.2";
			case 0x0302: return "Protocol: TLS 1.1";
			case 0x0301: return "Protocol: TLS 1.0";
			case 0x0300: return "Protocol: SSL 3.0";
			default: return "Protocol: 0x" + (version & 0xFFFF).ToString("X4");
			}
		}

		/// <summary>
		/// Reads an extension block into types and data: a total length of lengthSize bytes, then
		/// entries of a typeSize-byte type and a sizeSize-byte length. Returns the bytes read.
		/// </summary>
		protected int J(Kf message, int lengthSize, int typeSize, int sizeSize, Joi types, Joi data) {
			int total = (int)message.UL(lengthSize);
			int end = message.Y() + total;
			while (message.Y() < end) {
				types.Add((int)message.UL(typeSize));
				data.Add(message.UT((int)message.UL(sizeSize)));
			}
			return lengthSize + total;
		}
	}
}
