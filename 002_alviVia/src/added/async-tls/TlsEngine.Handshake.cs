/*
 * Carries out the handshake messages of a TLS 1.2 and 1.3 engine for both the client and the
 * server side, checking each incoming message against its stated length and against the side and
 * version, and building each outgoing one. On the client, fj builds the ClientHello, and the
 * incoming ServerHello, Certificate and key exchange lead to Yw's flight. On the server, r parses
 * a ClientHello and chooses the version, suite, group and any resumed session, then either hands
 * off to Yr or sends a HelloRetryRequest. Both sides share the per-handshake state in cno, the
 * transcript that CertificateVerify, Finished and the key schedules work over, and the fields
 * below, which carry the peer's key and the last Finished values into later checks. TLS 1.2 keys
 * come from Master and then Yx; TLS 1.3 keys come from fp, Yj and YA in that order, each
 * installing new TlsCipherState objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace alviVia {
	/// <summary>
	/// The handshake messages of the TLS session that AsyncTlsSession does not handle itself: the client's
	/// ClientHello (fj) and flight (Yw), the server's handling of a ClientHello (r, with
	/// HelloRetryRequest and TLS 1.3 tickets) and its messages (Yu ServerHello, fL Certificate,
	/// fZ ServerKeyExchange, ft / fu CertificateRequest, fy ServerHelloDone, er CertificateVerify,
	/// Yv Finished, di NewSessionTicket), the checks of what the peer sends (Y, ne, nU, nn, z, nf,
	/// ng, dQ, p, d) and the key schedules: TLS 1.2's PRF (Yx) and TLS 1.3's HKDF (fp, Yj, YA).
	/// Signatures and RSA are BouncyCastle's; certificate chains are checked by Na.I.
	/// </summary>
	internal abstract partial class TlsEngine {
		/// <summary>
		/// These are the groups listed in supported_groups, and the order in which fQ searches for
		/// a curve. When only TLS 1.2 is offered, fj keeps just the entries that qd.IsCurve
		/// accepts.
		/// </summary>
		private static readonly int[] Groups = { 29, 23, 24, 30, 25, 256, 257 };
		/// <summary>
		/// These signature schemes, in this preference order, form SchemeList's
		/// signature_algorithms for a ClientHello and for both kinds of CertificateRequest.
		/// </summary>
		private static readonly int[] Schemes = { 0x0804, 0x0805, 0x0806, 0x0403, 0x0503, 0x0603, 0x0807, 0x0401, 0x0501, 0x0601, 0x0201, 0x0203 };
		/// <summary>
		/// Public key of the peer's leaf certificate, set by Y. It must be non-null before a
		/// ServerKeyExchange, ServerHelloDone or CertificateVerify is accepted.
		/// </summary>
		private AsymmetricKeyParameter peerKey;
		/// <summary>
		/// Reset at each ClientHello on both sides and set only after a valid CertificateVerify. A
		/// TLS 1.3 client that is not resuming needs it before the server's Finished is accepted.
		/// </summary>
		private bool peerVerified;
		/// <summary>
		/// A client sets this when the server's renegotiation_info matches. A server sets it when
		/// the client signalled support, either by the extension or by suite value 0x00FF.
		/// </summary>
		private bool secureRenegotiation;
		/// <summary>
		/// Whether the ClientHello carried extension 11. Yu answers it only then, and only for
		/// suites with Exchange 2 or 3.
		/// </summary>
		private bool pointFormats;
		/// <summary>
		/// The Finished values of the last completed handshake, copied in fw and null before the
		/// first one. Both sides build renegotiation_info from them.
		/// </summary>
		private byte[] clientVerify;
		private byte[] serverVerify;

		/// <summary>
		/// The suite is read from the reading direction only, because r sets the same suite on both
		/// directions and Traffic builds new states with this same suite.
		/// </summary>
		private qB Suite {
			get { return cno.gal.t; }
		}

		// ----- client -----

		/// <summary>Starts a handshake with a ClientHello (again after a HelloRetryRequest, keeping the transcript).</summary>
		protected async Task fj() {
			// retry holds only when state already exists with c set and b is not 10, the value fw
			// stores on completion. Only then are the state, the transcript and the client random
			// kept from the first ClientHello.
			bool retry = cno != null && cno.c && b != 10;
			// 772 and 771 are the TLS 1.3 and TLS 1.2 version numbers (0x0304, 0x0303); at least
			// one of them must be enabled in col.
			bool offer13 = col.Contains(772), offer12 = col.Contains(771);
			if (!offer13 && !offer12) throw new Jqo(270, "No TLS version enabled (TLS 1.2 and TLS 1.3 are spoken).");
			if (!retry) {
				cno = eQ();
				I = new Kf();
				cno.x = dL.rx(32);
				cok = false;
			}
			s = false;
			b = 0;
			peerVerified = false;
			secureRenegotiation = false;
			cno.d = 0x0303;
			List<int> suites = new List<int>();
			// Suites are offered in qB.All's order, limited to D when D is set, and to suites of
			// the versions being offered.
			foreach (qB suite in qB.All) {
				if ((D == null || Array.IndexOf(D, suite.Id) >= 0) && (suite.Tls13 ? offer13 : offer12)) suites.Add(suite.Id);
			}
			com = suites.ToArray();
			// A cached session is offered only if its version is being offered and its suite is in
			// the list. A TLS 1.2 session goes back by its id, a TLS 1.3 session by its PSK.
			qN resume = a != null && (a.Version == 772 ? offer13 : a.Version == 771 && offer12) && suites.Contains(a.Suite.Id) ? a : null;
			if (resume != null && resume.Version == 771) {
				cno.b = resume.Id;
				cno.J = resume.o();
			} else if (!retry || cno.b == null) {
				// Without a TLS 1.2 resumption, a TLS 1.3 offer sends a random 32-byte legacy
				// session id and a 1.2-only offer sends an empty one. On a retry, the earlier id
				// is kept unless it is null.
				cno.b = offer13 ? dL.rx(32) : new byte[0];
			}
			cno.Psk = resume != null && resume.Version == 772 ? resume.o() : null;
			Kf hello = dO(1);
			hello.UY(0x0303);
			hello.UU(cno.x);
			hello.UC(cno.b.Length);
			hello.UU(cno.b);
			hello.UY(com.Length * 2);
			foreach (int id in com) hello.UY(id);
			// The compression methods list holds a single entry, null (0).
			hello.UC(1);
			hello.UC(0);
			Kf ext = new Kf();
			// server_name is sent only for a DNS name, so an IP literal or an empty host gets
			// none. The body is a 2-byte list length, name type 0, then the name with a 2-byte
			// length.
			if (host.Length > 0 && Uri.CheckHostName(host) == UriHostNameType.Dns) {
				byte[] name = Encoding.ASCII.GetBytes(host);
				Extension(ext, 0, Vector(2, JqY.KU(new byte[] { 0 }, Vector(2, name))));
			}
			Kf groups = new Kf();
			// With TLS 1.3 offered, every entry of Groups is listed; otherwise only the curves
			// are.
			foreach (int group in Groups) if (offer13 || qd.IsCurve(group)) groups.UY(group);
			Extension(ext, 10, Vector(2, groups.k()));
			// ec_point_formats with a single entry, the uncompressed format.
			if (offer12) Extension(ext, 11, new byte[] { 1, 0 });
			Extension(ext, 13, SchemeList());
			// renegotiation_info carries the previous client Finished value, and is empty on a
			// first handshake.
			if (offer12) Extension(ext, 0xFF01, Vector(1, clientVerify ?? new byte[0]));
			if (offer13) {
				Kf versions = new Kf();
				versions.UY(772);
				if (offer12) versions.UY(771);
				Extension(ext, 43, Vector(1, versions.k()));
				coq = new Joi();
				Kf shares = new Kf();
				// Key shares are made for the single group in cno.f when it is non-zero (Retry
				// stores the requested group there on the server side), or else for groups 29 and
				// 23. The qd objects are kept in coq.
				foreach (int group in cno.f != 0 ? new[] { cno.f } : new[] { 29, 23 }) {
					qd share = new qd(group);
					coq.Add(share);
					shares.UY(group);
					shares.UY(share.Share.Length);
					shares.UU(share.Share);
				}
				Extension(ext, 51, Vector(2, shares.k()));
				// The cookie extension (44) is echoed from cno.gax when that is set.
				if (cno.gax != null) Extension(ext, 44, Vector(2, cno.gax));
				// psk_key_exchange_modes with one mode, psk_dhe_ke.
				if (cno.Psk != null) Extension(ext, 45, new byte[] { 1, 1 });
			}
			int binderAt = -1;
			if (cno.Psk != null) {
				Kf identity = new Kf();
				identity.UY(resume.Id.Length);
				identity.UU(resume.Id);
				identity.UA((int)((uint)(DateTime.UtcNow - resume.Received).TotalMilliseconds + resume.AgeAdd));
				byte[] binders = Vector(2, Vector(1, new byte[resume.Suite.HashLength]));
				Extension(ext, 41, JqY.KU(Vector(2, identity.k()), binders));
				binderAt = binders.Length;
			}
			hello.UY(ext.B());
			hello.UU(ext.k());
			// The message length in the 4-byte handshake header is patched in now that the message
			// is complete. The transcript so far plus this message, minus the binders list, is
			// hashed into the binder, which then overwrites the zero bytes at the end. Example:
			// with a 32-byte hash binderAt is 35 (2 + 1 + 32), so the last 35 bytes are left out
			// of the hashed prefix and the last 32 bytes are replaced.
			if (binderAt > 0) {
				byte[] bytes = hello.k();
				int length = bytes.Length - 4;
				bytes[1] = (byte)(length >> 16);
				bytes[2] = (byte)(length >> 8);
				bytes[3] = (byte)length;
				byte[] prefix = JqY.KU(I.k(), bytes);
				byte[] truncated = new byte[prefix.Length - binderAt];
				Buffer.BlockCopy(prefix, 0, truncated, 0, truncated.Length);
				byte[] binder = Binder(resume.Suite, cno.Psk, truncated);
				Buffer.BlockCopy(binder, 0, bytes, bytes.Length - binder.Length, binder.Length);
				hello = new Kf(bytes);
			}
			await de(hello).ConfigureAwait(false);
			dA("ClientHello sent.");
		}

		/// <summary>Finds a supported_versions extension in the rest of a ServerHello without moving on.</summary>
		protected bool H(Kf message, int[] version) {
			// Parsing does not consume the message. After skipping the session id, the suite and
			// the compression method, it walks the extensions looking for supported_versions with
			// a 2-byte body. The read position is restored in finally, and a malformed message
			// gives false instead of an error.
			int saved = message.Y();
			try {
				message.UT(message.F());
				message.YB();
				message.F();
				// Fewer than two remaining bytes means the ServerHello has no extensions block.
				if (message.o() < 2) return false;
				int end = (message.YB() & 0xFFFF) + message.Y();
				while (message.Y() + 4 <= end) {
					int type = message.YB() & 0xFFFF;
					int length = message.YB() & 0xFFFF;
					if (type == 43 && length == 2) {
						version[0] = message.YB() & 0xFFFF;
						return true;
					}
					message.UT(length);
				}
				return false;
			} catch (Jqo) {
				return false;
			} finally {
				message.L(saved);
			}
		}

		/// <summary>The extensions of a TLS 1.2 ServerHello (length bytes).</summary>
		protected void d(Kf message, int length) {
			// Only renegotiation_info and types 0 and 11 may come back; any other type fails the
			// handshake. renegotiation_info must equal the previous client and server Finished
			// values joined in a 1-byte vector, which on a first handshake is the single byte 0.
			int end = message.Y() + (length & 0xFFFF);
			while (message.Y() < end) {
				int type = message.YB() & 0xFFFF;
				byte[] data = message.UT(message.YB() & 0xFFFF);
				if (type == 0xFF01) {
					byte[] expected = Vector(1, JqY.KU(clientVerify ?? new byte[0], serverVerify ?? new byte[0]));
					if (!JqY.Qr(data, expected)) throw new Jqo(270, "The server's renegotiation_info does not match.");
					secureRenegotiation = true;
				} else if (type != 0 && type != 11) {
					throw new Jqo(270, "The server answered an extension that was not offered: " + type + ".");
				}
			}
		}

		/// <summary>A ServerHello: AsyncTlsSession's dh, then what a TLS 1.2 answer must also hold.</summary>
		protected async Task L(Kf message, int length) {
			if (!cnl) await Yt("ServerHello").ConfigureAwait(false);
			await dh(message, length).ConfigureAwait(false);
			if (cok) return;
			// From here on the checks apply to TLS 1.2 only. The version must be enabled, the
			// suite must be one that was offered and compression must be null, and on a
			// renegotiation (clientVerify set) d must have confirmed renegotiation_info.
			if (!col.Contains((int)cno.fzv)) await U(70, YZ(cno.fzv) + " is not enabled.").ConfigureAwait(false);
			if (Array.IndexOf(com, Suite.Id) < 0 || cno.gal.Compression != 0) await U(47, "The server chose a suite or compression that was not offered.").ConfigureAwait(false);
			if (clientVerify != null && !secureRenegotiation) await U(40, "The server does not support secure renegotiation.").ConfigureAwait(false);
		}

		/// <summary>The peer's Certificate: kept and checked (TLS 1.3: with its request context and extensions).</summary>
		protected async Task Y(Kf message, int length) {
			// In TLS 1.3 the list is preceded by a request context, and each certificate is
			// followed by its extensions; both are skipped. The bytes read must total length.
			int start = message.Y();
			if (cok) message.UT(message.F());
			int end = message.Yp() + message.Y();
			List<byte[]> chain = new List<byte[]>();
			while (message.Y() < end) {
				chain.Add(message.UT(message.Yp()));
				if (cok) message.UT(message.YB() & 0xFFFF);
			}
			if (message.Y() - start != length) await U(50, "Invalid Certificate length.").ConfigureAwait(false);
			// An empty chain is an error only on a client; a server simply goes on without a
			// client certificate.
			if (chain.Count == 0) {
				if (cnl) await U(50, "The server sent no certificate.").ConfigureAwait(false);
				return;
			}
			X509Certificate leaf;
			try {
				leaf = new X509CertificateParser().ReadCertificate(chain[0]);
				peerKey = leaf.GetPublicKey();
			} catch (Exception e) {
				await U(42, "The peer's certificate cannot be read: " + e.Message).ConfigureAwait(false);
				return;
			}
			// The leaf's key is already in peerKey before the trust check. The decision goes to
			// check when one is set; otherwise only the status "OK" passes.
			cno.Peer = new No(chain[0]);
			string status = Status(chain, leaf);
			bool accept = check != null ? check.Accept(cno.Peer, status) : status == "OK";
			dA("Peer certificate: " + cno.Peer.YE() + " (" + status + ")" + (accept ? "" : ", refused"));
			if (!accept) await U(42, "The peer's certificate was refused: " + status + ".").ConfigureAwait(false);
		}

		/// <summary>"OK" when the chain reaches a trusted root and (a client's check) names the host; else what is wrong.</summary>
		private string Status(List<byte[]> chain, X509Certificate leaf) {
			// Every problem is collected rather than stopping at the first: Na.I's reported
			// trouble (or "untrusted" when it reports none), any exception message, and on a
			// client with a host, a name mismatch. An untrusted chain for the wrong host gives
			// "untrusted, the certificate does not name " followed by the host.
			List<string> problems = new List<string>();
			Joi extra = new Joi();
			for (int i = 1; i < chain.Count; i++) extra.Add(new No(chain[i]));
			string[] info = new string[1], trouble = new string[1];
			try {
				if (Na.I(cno.Peer, extra, null, null, 0, null, null, info, trouble) != 0) problems.Add(trouble[0].Length > 0 ? trouble[0] : "untrusted");
			} catch (Exception e) {
				problems.Add(e.Message);
			}
			if (cnl && host.Length > 0 && !Names(leaf, host)) problems.Add("the certificate does not name " + host);
			return problems.Count == 0 ? "OK" : string.Join(", ", problems.ToArray());
		}

		/// <summary>
		/// Subject alternative names of kinds 2 and 7 are compared, and the subject CN is used only
		/// when there are none. A "*." name matches exactly one leftmost label: "*.example.com"
		/// matches "a.example.com", because both tails are ".example.com". It does not match
		/// "example.com" (tail ".com") or "a.b.example.com".
		/// </summary>
		private static bool Names(X509Certificate certificate, string host) {
			List<string> names = new List<string>();
			var alternatives = certificate.GetSubjectAlternativeNames();
			if (alternatives != null) {
				foreach (var entry in alternatives) {
					int kind = Convert.ToInt32(entry[0]);
					if (kind == 2 || kind == 7) names.Add(entry[1].ToString());
				}
			}
			if (names.Count == 0) foreach (object cn in certificate.SubjectDN.GetValueList(X509Name.CN)) names.Add(cn.ToString());
			foreach (string name in names) {
				if (string.Equals(name, host, StringComparison.OrdinalIgnoreCase)) return true;
				if (name.StartsWith("*.") && host.IndexOf('.') > 0 && string.Equals(name.Substring(1), host.Substring(host.IndexOf('.')), StringComparison.OrdinalIgnoreCase)) return true;
			}
			return false;
		}

		/// <summary>A TLS 1.2 ServerKeyExchange (ECDHE): the server's share, signed with its certificate's key.</summary>
		protected async Task ne(Kf message, int length) {
			// Accepted only by a TLS 1.2 client with a suite whose Exchange is 2 or 3, after the
			// server's certificate key is known. Only curve type 3 (named_curve) is read. The
			// signed data is the client random, then the server random, then the raw parameter
			// bytes from the curve type through the point.
			int start = message.Y();
			if (!cnl || cok || (Suite.Exchange != 2 && Suite.Exchange != 3) || peerKey == null) await Yt("ServerKeyExchange").ConfigureAwait(false);
			if (message.F() != 3) await U(47, "Only named curves are spoken.").ConfigureAwait(false);
			int group = message.YB() & 0xFFFF;
			byte[] point = message.UT(message.F());
			byte[] parameters = message.h(start, message.Y() - start);
			int scheme = message.YB() & 0xFFFF;
			byte[] signature = message.UT(message.YB() & 0xFFFF);
			if (message.Y() - start != length) await U(50, "Invalid ServerKeyExchange length.").ConfigureAwait(false);
			if (!qd.IsCurve(group)) await U(47, "The server chose a curve that was not offered: " + qM.H(group) + ".").ConfigureAwait(false);
			if (!Verify(scheme, JqY.KU(JqY.KU(cno.x, cno.U), parameters), signature)) await U(51, "The ServerKeyExchange signature is invalid.").ConfigureAwait(false);
			cno.gak = new qd(group);
			cno.gak.Kh(point);
		}

		/// <summary>A TLS 1.2 CertificateRequest: the certificate is sent with the client's flight.</summary>
		protected async Task nU(Kf message, int length) {
			// Certificate types and authority names are skipped. Only the signature schemes are
			// kept; Scheme uses them to choose the scheme for this side's CertificateVerify.
			int start = message.Y();
			if (!cnl) await Yt("CertificateRequest").ConfigureAwait(false);
			message.UT(message.F());
			cno.PeerSchemes = Numbers(message.UT(message.YB() & 0xFFFF));
			message.UT(message.YB() & 0xFFFF);
			if (message.Y() - start != length) await U(50, "Invalid CertificateRequest length.").ConfigureAwait(false);
			cno.fzu = true;
		}

		/// <summary>A TLS 1.3 CertificateRequest: its context and signature algorithms are kept for the answer.</summary>
		protected async Task nn(Kf message, int length) {
			// Only extension 13 is read. The context is kept so fL can echo it in the Certificate
			// that answers this request.
			int start = message.Y();
			if (!cnl || s) await Yt("CertificateRequest").ConfigureAwait(false);
			cno.Context = message.UT(message.F());
			int end = (message.YB() & 0xFFFF) + message.Y();
			while (message.Y() < end) {
				int type = message.YB() & 0xFFFF;
				byte[] data = message.UT(message.YB() & 0xFFFF);
				if (type == 13) cno.PeerSchemes = Numbers(Inner(data, 2));
			}
			if (message.Y() - start != length) await U(50, "Invalid CertificateRequest length.").ConfigureAwait(false);
			cno.fzu = true;
		}

		/// <summary>ServerHelloDone: the client's flight (Certificate, ClientKeyExchange, CertificateVerify, ChangeCipherSpec, Finished).</summary>
		protected async Task Yw(int length) {
			// Order of the flight: Certificate if one was requested, ClientKeyExchange, master
			// secret and keys, CertificateVerify if one was requested, then fg and Finished.
			// CertificateVerify comes after ClientKeyExchange so that its signed transcript
			// includes it.
			if (!cnl || cok) await Yt("ServerHelloDone").ConfigureAwait(false);
			if (length != 0) await U(50, "Invalid ServerHelloDone length.").ConfigureAwait(false);
			if (peerKey == null || (Suite.Exchange != 1 && cno.gak == null)) await U(10, "The server skipped its Certificate or ServerKeyExchange.").ConfigureAwait(false);
			if (cno.fzu) await fL().ConfigureAwait(false);
			Kf exchange = dO(16);
			byte[] premaster;
			// With the RSA exchange, the 48-byte premaster starts with the ClientHello version
			// (0x0303). It is encrypted with PKCS#1 v1.5 under the server's key and sent with a
			// 2-byte length. With ECDHE, the client's point goes out with a 1-byte length and the
			// agreed secret becomes the premaster.
			if (Suite.Exchange == 1) {
				premaster = dL.rx(48);
				premaster[0] = (byte)(cno.d >> 8);
				premaster[1] = (byte)cno.d;
				Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaEngine());
				rsa.Init(true, new ParametersWithRandom(peerKey, new SecureRandom()));
				byte[] encrypted = rsa.ProcessBlock(premaster, 0, premaster.Length);
				exchange.UY(encrypted.Length);
				exchange.UU(encrypted);
			} else {
				exchange.UC(cno.gak.Share.Length);
				exchange.UU(cno.gak.Share);
				premaster = cno.gak.Secret;
			}
			await de(exchange).ConfigureAwait(false);
			Master(premaster);
			Yx(cno);
			if (cno.fzu) await er().ConfigureAwait(false);
			await fg().ConfigureAwait(false);
			await Yv(cno).ConfigureAwait(false);
			b = 8;
		}

		/// <summary>A TLS 1.3 EncryptedExtensions; returns the bytes read.</summary>
		protected async Task<int> dQ(Kf message) {
			int start = message.Y();
			// Only server_name and supported_groups may come back in EncryptedExtensions.
			if (!cnl || !cok) await Yt("EncryptedExtensions").ConfigureAwait(false);
			int end = (message.YB() & 0xFFFF) + message.Y();
			while (message.Y() < end) {
				int type = message.YB() & 0xFFFF;
				message.UT(message.YB() & 0xFFFF);
				if (type != 0 && type != 10) await U(110, "The server answered an extension that was not offered: " + type + ".").ConfigureAwait(false);
			}
			return message.Y() - start;
		}

		/// <summary>A NewSessionTicket; a TLS 1.3 client keeps it as the session to resume (QW). Returns the bytes read.</summary>
		protected int p(Kf message, bool tls13) {
			// The ticket lifetime is read and ignored. A TLS 1.3 client that has a resumption
			// secret stores the ticket in resumable, with a PSK expanded under the label
			// "resumption" and the ticket nonce. The ticket's extensions are skipped, and a TLS
			// 1.2 ticket is skipped whole.
			int start = message.Y();
			message.YD();
			if (tls13) {
				uint ageAdd = (uint)message.YD();
				byte[] nonce = message.UT(message.F());
				byte[] ticket = message.UT(message.YB() & 0xFFFF);
				message.UT(message.YB() & 0xFFFF);
				if (cnl && cno.ResumptionSecret != null) {
					resumable = new qN(ticket, ExpandLabel(Suite, cno.ResumptionSecret, "resumption", nonce, Suite.HashLength), Suite, 772, ageAdd);
				}
			} else {
				message.UT(message.YB() & 0xFFFF);
			}
			return message.Y() - start;
		}

		// ----- server -----

		/// <summary>A ClientHello: the version, suite, group and session are chosen, then Yr answers (or a HelloRetryRequest asks for another key share).</summary>
		protected async Task r(Kf message, int length) {
			if (cnl) await Yt("ClientHello").ConfigureAwait(false);
			// A ClientHello after completion is a renegotiation request. It goes ahead only on TLS
			// 1.2 when L() is true; otherwise it is logged and answered with nJ(1, 100), and
			// nothing more is read.
			bool again = b == 10;
			if (again && (cok || !L())) {
				if (cok) await Yt("ClientHello").ConfigureAwait(false);
				dA("Renegotiation refused.");
				await nJ(1, 100).ConfigureAwait(false);
				return;
			}
			// second is the ClientHello that answers this server's HelloRetryRequest. It keeps the
			// state and the transcript so far.
			bool second = cok && cno != null && cno.c;
			if (!second) {
				cno = eQ();
				cok = false;
			}
			s = false;
			peerVerified = false;
			int start = message.Y();
			short legacy = message.YB();
			byte[] random = message.UT(32);
			byte[] sessionId = message.UT(message.F());
			int[] suites = new int[(message.YB() & 0xFFFF) / 2];
			for (int i = 0; i < suites.Length; i++) suites[i] = message.YB() & 0xFFFF;
			byte[] compression = message.UT(message.F());
			Dictionary<int, byte[]> ext = new Dictionary<int, byte[]>();
			// lastType keeps the final extension's type, because a pre_shared_key offer is
			// honoured only when it comes last. A repeated extension type aborts the handshake.
			int lastType = -1;
			if (message.Y() - start < length) {
				int end = (message.YB() & 0xFFFF) + message.Y();
				while (message.Y() < end) {
					lastType = message.YB() & 0xFFFF;
					byte[] data = message.UT(message.YB() & 0xFFFF);
					if (ext.ContainsKey(lastType)) await U(47, "Repeated extension " + lastType + ".").ConfigureAwait(false);
					ext[lastType] = data;
				}
			}
			if (message.Y() - start != length) await U(50, "Invalid ClientHello length.").ConfigureAwait(false);
			if (Array.IndexOf(compression, (byte)0) < 0) await U(47, "The client offers no null compression.").ConfigureAwait(false);
			cno.d = legacy;
			cno.x = random;
			byte[] data0;
			// From server_name, only a first entry of type 0 is read, and every byte after the
			// 5-byte header is taken as the name.
			if (ext.TryGetValue(0, out data0) && data0.Length > 5 && data0[2] == 0) cno.ServerName = Encoding.ASCII.GetString(data0, 5, data0.Length - 5);
			if (ext.ContainsKey(10)) cno.PeerGroups = Numbers(Inner(ext[10], 2));
			if (ext.ContainsKey(13)) cno.PeerSchemes = Numbers(Inner(ext[13], 2));
			pointFormats = ext.ContainsKey(11);
			short version = 0;
			// With supported_versions, the server's own col order decides, taking the first
			// enabled version the client lists. Without it, YP maps the legacy version.
			if (ext.ContainsKey(43)) {
				List<int> offered = Numbers(Inner(ext[43], 1));
				foreach (int enabled in col) {
					if (offered.Contains(enabled)) {
						version = (short)enabled;
						break;
					}
				}
				if (version == 0) await U(70, "No common protocol version.").ConfigureAwait(false);
			} else {
				version = await YP(legacy).ConfigureAwait(false);
			}
			if (second && version != 772) await U(47, "The second ClientHello changed the version.").ConfigureAwait(false);
			cno.fzv = version;
			cok = qw.j(version);
			// For TLS 1.2, on a renegotiation renegotiation_info must equal the previous client
			// Finished value in a 1-byte vector. On a first handshake it may only be the 1-byte
			// empty vector. The 0x00FF suite also counts as signalling support.
			if (!cok) {
				byte[] info;
				bool signalled = ext.TryGetValue(0xFF01, out info) || Array.IndexOf(suites, 0x00FF) >= 0;
				if (again ? info == null || !JqY.Qr(info, Vector(1, clientVerify)) : info != null && info.Length != 1) await U(40, "Invalid renegotiation_info.").ConfigureAwait(false);
				secureRenegotiation = signalled;
			}
			qN session = null;
			// TLS 1.3 resumption needs pre_shared_key as the last extension and
			// psk_key_exchange_modes listing mode 1. TLS 1.2 resumption, never on a renegotiation,
			// looks the session id up in cache and drops the session if its version or suite no
			// longer fits.
			if (cok && ext.ContainsKey(41) && lastType == 41 && ext.ContainsKey(45) && Array.IndexOf(Inner(ext[45], 1), (byte)1) >= 0) {
				session = Ticket(ext[41], suites);
			} else if (!cok && sessionId.Length > 0 && !again) {
				session = cache[qN.Key(sessionId)] as qN;
				if (session != null && (session.Version != version || Array.IndexOf(suites, session.Suite.Id) < 0)) session = null;
			}
			// noCurve is true when the client listed groups but none of them is a curve; it is
			// passed to qB.a with the other inputs.
			bool noCurve = cno.PeerGroups.Count > 0 && !cno.PeerGroups.Exists(qd.IsCurve);
			qB suite = qB.a(suites, W, session, D, cnq, cob, noCurve, version);
			if (suite == null) await U(40, "Could not agree on a cipher suite.").ConfigureAwait(false);
			cno.gal.IA(suite);
			cno.gao.IA(suite);
			cno.gal.IW(0);
			cno.gao.IW(0);
			cno.n();
			dA(YZ(version) + ", selected cipher suite: " + suite);
			if (cok) {
				cno.b = sessionId;
				// The binder is recomputed with the cached session's PSK over the transcript minus
				// the binders list at its end, then compared in constant time. A match makes the
				// PSK available to fp.
				if (session != null) {
					byte[] all = I.k();
					byte[] truncated = new byte[all.Length - Binders(ext[41]).Length];
					Buffer.BlockCopy(all, 0, truncated, 0, truncated.Length);
					byte[] binder = Binder(suite, session.o(), truncated);
					if (!Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(binder, Inner(Inner(Binders(ext[41]), 2), 1))) await U(51, "The PSK binder is invalid.").ConfigureAwait(false);
					cno.Psk = session.o();
					s = true;
					dA("Resuming a TLS 1.3 session.");
				}
				int group = 0;
				byte[] share = null;
				// The first client share in a known group is taken, and after a HelloRetryRequest
				// it must be in the group asked for. With no usable share, Retry asks for the
				// first known group from supported_groups, and this ClientHello gets no
				// ServerHello.
				if (ext.ContainsKey(51)) {
					Kf shares = new Kf(Inner(ext[51], 2));
					while (shares.o() > 0 && group == 0) {
						int candidate = shares.YB() & 0xFFFF;
						byte[] key = shares.UT(shares.YB() & 0xFFFF);
						if (qd.Known(candidate) && (!second || candidate == cno.f)) {
							group = candidate;
							share = key;
						}
					}
				}
				if (group == 0) {
					if (second) await U(47, "The second ClientHello has no share of the group asked for.").ConfigureAwait(false);
					int pick = cno.PeerGroups.Find(qd.Known);
					if (pick == 0) await U(40, "No common group.").ConfigureAwait(false);
					await Retry(pick).ConfigureAwait(false);
					return;
				}
				cno.gak = new qd(group);
				cno.gak.Kh(share);
			} else {
				// For TLS 1.2, a resumed session keeps its id; otherwise the id comes from ed().
				cno.b = session != null ? session.Id : ed();
				if (session != null) dA("Resuming a TLS 1.2 session.");
			}
			await Yr(session).ConfigureAwait(false);
		}

		/// <summary>The ticket of a pre_shared_key offer that the session cache holds and that fits the suites; its binder is checked by r.</summary>
		private qN Ticket(byte[] offer, int[] suites) {
			// Only the first PSK identity is looked at. It must name a TLS 1.3 session in cache,
			// and some offered TLS 1.3 suite must share that session's hash.
			Kf identities = new Kf(Inner(offer, 2));
			if (identities.o() < 2) return null;
			byte[] id = identities.UT(identities.YB() & 0xFFFF);
			qN session = cache[qN.Key(id)] as qN;
			if (session == null || session.Version != 772) return null;
			foreach (int suite in suites) {
				qB candidate = qB.Find(suite);
				if (candidate != null && candidate.Tls13 && candidate.Hash == session.Suite.Hash) return session;
			}
			return null;
		}

		/// <summary>The binders list at the end of a pre_shared_key offer (with its length).</summary>
		private static byte[] Binders(byte[] offer) {
			// The offer starts with the 2-byte identities length. Everything after those bytes is
			// the binders list with its own 2-byte length; with an identities length of 40, for
			// example, 42 bytes are skipped.
			int identities = (offer[0] << 8 | offer[1]) + 2;
			byte[] binders = new byte[offer.Length - identities];
			Buffer.BlockCopy(offer, identities, binders, 0, binders.Length);
			return binders;
		}

		/// <summary>Sends a HelloRetryRequest for the group; the transcript restarts from the hash of the first ClientHello.</summary>
		private async Task Retry(int group) {
			// The transcript is replaced by a message_hash entry (type 254, 3-byte length) holding
			// the hash of the first ClientHello, and the HelloRetryRequest then goes in as usual.
			// The random is the fixed qM.gJ, and the extensions are supported_versions (TLS 1.3)
			// and key_share naming only the group.
			cno.c = true;
			cno.f = group;
			byte[] hash = cno.D(I.k());
			I = new Kf();
			I.US(254);
			I.UC(0);
			I.UC(0);
			I.US(hash.Length);
			I.UU(hash);
			Kf retry = dO(2);
			retry.UY(0x0303);
			retry.UU(qM.gJ);
			retry.UC(cno.b.Length);
			retry.UU(cno.b);
			retry.UY(Suite.Id);
			retry.UC(0);
			Kf ext = new Kf();
			Extension(ext, 43, new byte[] { 3, 4 });
			Extension(ext, 51, new byte[] { (byte)(group >> 8), (byte)group });
			retry.UY(ext.B());
			retry.UU(ext.k());
			await de(retry).ConfigureAwait(false);
			b = 0;
			dA("HelloRetryRequest sent for " + qM.H(group) + ".");
		}

		/// <summary>Answers the ClientHello: the server random (with the downgrade sentinel when TLS 1.3 is enabled but not agreed), then ll.</summary>
		protected Task Yr(qN session) {
			cno.U = dL.rx(32);
			// When TLS 1.3 is enabled but a lower version was agreed, the last 8 bytes of the
			// server random become qM.gV for TLS 1.2 or qM.gX otherwise, so a TLS 1.3 client can
			// detect the downgrade.
			if (!cok && col.Contains(772)) Buffer.BlockCopy(cno.fzv == 771 ? qM.gV : qM.gX, 0, cno.U, 24, 8);
			return ll(session);
		}

		/// <summary>Sends the ServerHello.</summary>
		protected async Task Yu(TlsState state) {
			Kf hello = dO(2);
			// TLS 1.3 sends the legacy version 0x0303 and puts the real version in
			// supported_versions, adds its key share, and adds pre_shared_key selecting identity 0
			// when resuming. TLS 1.2 adds only the extensions that were negotiated. An empty
			// extensions block is left out altogether.
			hello.UY(cok ? 0x0303 : state.fzv);
			hello.UU(state.U);
			hello.UC(state.b.Length);
			hello.UU(state.b);
			hello.UY(Suite.Id);
			hello.UC(0);
			Kf ext = new Kf();
			if (cok) {
				Extension(ext, 43, new byte[] { 3, 4 });
				Kf share = new Kf();
				share.UY(state.gak.n());
				share.UY(state.gak.Share.Length);
				share.UU(state.gak.Share);
				Extension(ext, 51, share.k());
				if (s) Extension(ext, 41, new byte[] { 0, 0 });
			} else {
				if (secureRenegotiation) Extension(ext, 0xFF01, Vector(1, JqY.KU(clientVerify ?? new byte[0], serverVerify ?? new byte[0])));
				if (pointFormats && (Suite.Exchange == 2 || Suite.Exchange == 3)) Extension(ext, 11, new byte[] { 1, 0 });
			}
			if (ext.B() > 0) {
				hello.UY(ext.B());
				hello.UU(ext.k());
			}
			await de(hello).ConfigureAwait(false);
		}

		/// <summary>Before a full TLS 1.2 server handshake: the ECDHE key in the first curve the client has.</summary>
		protected void fQ() {
			if (Suite.Exchange != 2 && Suite.Exchange != 3) return;
			// Group 23 is used when the client lists no curve from Groups.
			int group = 23;
			foreach (int candidate in Groups) {
				if (qd.IsCurve(candidate) && cno.PeerGroups.Contains(candidate)) {
					group = candidate;
					break;
				}
			}
			cno.gak = new qd(group);
		}

		/// <summary>Sends this side's Certificate (empty when it has none).</summary>
		protected async Task fL() {
			// The list holds only this side's certificate DER, with 3-byte lengths. TLS 1.3 puts
			// the request context first and an empty extensions block after the certificate.
			// Without a certificate the list is empty, which is how a client answers a request it
			// cannot meet.
			Kf certificate = dO(11);
			if (cok) {
				certificate.UC(cno.Context.Length);
				certificate.UU(cno.Context);
			}
			Kf list = new Kf();
			byte[] der = W == null ? new byte[0] : W.YU();
			if (der.Length > 0) {
				list.UC(der.Length >> 16);
				list.UY(der.Length);
				list.UU(der);
				if (cok) list.UY(0);
			}
			certificate.UC(list.B() >> 16);
			certificate.UY(list.B());
			certificate.UU(list.k());
			await de(certificate).ConfigureAwait(false);
		}

		/// <summary>Sends the ServerKeyExchange of an ECDHE suite, signed.</summary>
		protected async Task fZ() {
			// Nothing is sent unless fQ prepared a key. The signed data is what ne verifies: the
			// client random, the server random, then curve type 3, the group and the point.
			if (cno.gak == null) return;
			Kf parameters = new Kf();
			parameters.UC(3);
			parameters.UY(cno.gak.n());
			parameters.UC(cno.gak.Share.Length);
			parameters.UU(cno.gak.Share);
			AsymmetricKeyParameter key = OwnKey();
			int scheme = Scheme(key);
			byte[] signature = Sign(scheme, key, JqY.KU(JqY.KU(cno.x, cno.U), parameters.k()));
			Kf exchange = dO(12);
			exchange.UU(parameters.k());
			exchange.UY(scheme);
			exchange.UY(signature.Length);
			exchange.UU(signature);
			await de(exchange).ConfigureAwait(false);
		}

		/// <summary>Sends a TLS 1.2 CertificateRequest.</summary>
		protected async Task ft() {
			Kf request = dO(13);
			// Two certificate types, 1 and 64 (RSA and ECDSA signing), then the signature schemes,
			// then an empty list of authorities.
			request.UU(new byte[] { 2, 1, 64 });
			request.UU(SchemeList());
			request.UY(0);
			await de(request).ConfigureAwait(false);
		}

		/// <summary>Sends a TLS 1.3 CertificateRequest.</summary>
		protected async Task fu() {
			Kf request = dO(13);
			// TLS 1.3 sends an empty context, and signature_algorithms is its only extension.
			request.UC(0);
			Kf ext = new Kf();
			Extension(ext, 13, SchemeList());
			request.UY(ext.B());
			request.UU(ext.k());
			await de(request).ConfigureAwait(false);
		}

		/// <summary>Sends ServerHelloDone.</summary>
		protected async Task fy() {
			await de(dO(14)).ConfigureAwait(false);
		}

		/// <summary>Sends EncryptedExtensions through AsyncTlsSession's Mv.</summary>
		protected Task YY(TlsState state) {
			return Mv(new qw(state.ServerName));
		}

		/// <summary>A TLS 1.2 ClientKeyExchange: the premaster secret (RSA-decrypted, or agreed by ECDHE) makes the master secret.</summary>
		protected async Task nf(Kf message, int length) {
			int start = message.Y();
			if (cnl || cok) await Yt("ClientKeyExchange").ConfigureAwait(false);
			byte[] premaster;
			// With RSA, a random fallback whose first two bytes are the ClientHello version is
			// prepared before decrypting. It is replaced only by a 48-byte result with those same
			// bytes, and decryption errors are swallowed, so a bad exchange shows up only as a
			// Finished mismatch. With ECDHE, the client's point completes the key agreement.
			if (Suite.Exchange == 1) {
				byte[] encrypted = message.UT(message.YB() & 0xFFFF);
				byte[] fallback = dL.rx(48);
				fallback[0] = (byte)(cno.d >> 8);
				fallback[1] = (byte)cno.d;
				premaster = fallback;
				try {
					Pkcs1Encoding rsa = new Pkcs1Encoding(new RsaEngine());
					rsa.Init(false, OwnKey());
					byte[] decrypted = rsa.ProcessBlock(encrypted, 0, encrypted.Length);
					if (decrypted.Length == 48 && decrypted[0] == fallback[0] && decrypted[1] == fallback[1]) premaster = decrypted;
				} catch (InvalidCipherTextException) {
				}
			} else {
				cno.gak.Kh(message.UT(message.F()));
				premaster = cno.gak.Secret;
			}
			if (message.Y() - start != length) await U(50, "Invalid ClientKeyExchange length.").ConfigureAwait(false);
			Master(premaster);
		}

		// ----- both sides -----

		/// <summary>Sends CertificateVerify when this side has a certificate with its key.</summary>
		protected async Task er() {
			// Nothing is sent without a certificate. TLS 1.3 signs the Signed block for this side;
			// TLS 1.2 signs the raw transcript bytes.
			if (W == null || W.YU().Length == 0) return;
			AsymmetricKeyParameter key = OwnKey();
			int scheme = Scheme(key);
			byte[] signature = Sign(scheme, key, cok ? Signed(!cnl) : I.k());
			Kf verify = dO(15);
			verify.UY(scheme);
			verify.UY(signature.Length);
			verify.UU(signature);
			await de(verify).ConfigureAwait(false);
		}

		/// <summary>The peer's CertificateVerify, checked against the transcript before it.</summary>
		protected async Task z(Kf message, int length) {
			int start = message.Y();
			int scheme = message.YB() & 0xFFFF;
			byte[] signature = message.UT(message.YB() & 0xFFFF);
			if (message.Y() - start != length) await U(50, "Invalid CertificateVerify length.").ConfigureAwait(false);
			// In TLS 1.2 only a server accepts CertificateVerify. The checked data mirrors er: the
			// Signed block for the peer's side in TLS 1.3, the raw transcript in TLS 1.2.
			if (peerKey == null || (!cok && cnl)) await Yt("CertificateVerify").ConfigureAwait(false);
			if (!Verify(scheme, cok ? Signed(cnl) : I.k(), signature)) await U(51, "The CertificateVerify signature is invalid.").ConfigureAwait(false);
			peerVerified = true;
		}

		/// <summary>Sends Finished.</summary>
		protected async Task Yv(TlsState state) {
			// TLS 1.3 computes an HMAC over D of the transcript, keyed with the finished key
			// expanded from this side's handshake secret. TLS 1.2 takes 12 PRF bytes labelled with
			// this side's name. The value is kept for renegotiation_info.
			byte[] verify = cok
				? Hmac(Suite, ExpandLabel(Suite, cnl ? state.ClientSecret : state.ServerSecret, "finished", new byte[0], Suite.HashLength), state.D(I.k()))
				: Prf(Suite, state.J, cnl ? "client finished" : "server finished", state.D(I.k()), 12);
			if (cnl) state.ClientVerify = verify;
			else state.ServerVerify = verify;
			Kf finished = dO(20);
			finished.UU(verify);
			await de(finished).ConfigureAwait(false);
		}

		/// <summary>The peer's Finished, checked against the transcript before it.</summary>
		protected async Task ng(Kf message, int length) {
			byte[] got = message.UT(length);
			// The Finished bytes are read before the state checks. TLS 1.3 needs the handshake
			// secrets, and a client that is not resuming must already have verified
			// CertificateVerify. TLS 1.2 needs reading to be the new cno.gal state already. The
			// comparison is constant-time.
			if (cok ? cno.HandshakeSecret == null || (cnl && !s && !peerVerified) : reading != cno.gal) await Yt("Finished").ConfigureAwait(false);
			byte[] expected = cok
				? Hmac(Suite, ExpandLabel(Suite, cnl ? cno.ServerSecret : cno.ClientSecret, "finished", new byte[0], Suite.HashLength), cno.D(I.k()))
				: Prf(Suite, cno.J, cnl ? "server finished" : "client finished", cno.D(I.k()), 12);
			if (!Org.BouncyCastle.Utilities.Arrays.FixedTimeEquals(expected, got)) await U(51, "The peer's Finished does not match.").ConfigureAwait(false);
			if (cnl) cno.ServerVerify = got;
			else cno.ClientVerify = got;
		}

		/// <summary>The handshake is complete: the session is kept (a TLS 1.2 server's cache, a TLS 1.2 client's QW).</summary>
		protected Task fw() {
			// The Finished values are kept for a later renegotiation. A TLS 1.2 session with a
			// non-empty id is kept: a client stores it as resumable, and a server caches it unless
			// the handshake itself was a resumption.
			b = 10;
			established = true;
			h = cno;
			clientVerify = cno.ClientVerify;
			serverVerify = cno.ServerVerify;
			if (!cok && cno.b != null && cno.b.Length > 0) {
				qN session = new qN(cno.b, cno.J, Suite, 771, 0);
				if (cnl) resumable = session;
				else if (!s) cache[qN.Key(cno.b)] = session;
			}
			dA("TLS handshake complete: " + YZ(cno.fzv) + ", " + Suite + (s ? ", resumed." : "."));
			return Task.CompletedTask;
		}

		/// <summary>A TLS 1.3 server's NewSessionTicket, whose ticket the session cache keeps for resumption.</summary>
		protected async Task di(bool ticket) {
			if (!ticket) return;
			// The ticket is 32 random bytes that also serve as the cache key, so the PSK stays in
			// the server's cache. The lifetime is 7200 seconds and no extensions are sent.
			byte[] id = dL.rx(32);
			byte[] nonce = dL.rx(8);
			uint ageAdd = BitConverter.ToUInt32(dL.rx(4), 0);
			cache[qN.Key(id)] = new qN(id, ExpandLabel(Suite, cno.ResumptionSecret, "resumption", nonce, Suite.HashLength), Suite, 772, ageAdd);
			Kf message = dO(4);
			message.UA(7200);
			message.UA((int)ageAdd);
			message.UC(nonce.Length);
			message.UU(nonce);
			message.UY(id.Length);
			message.UU(id);
			message.UY(0);
			await de(message).ConfigureAwait(false);
		}

		// ----- key schedules -----

		private void Master(byte[] premaster) {
			// The master secret is 48 bytes of PRF over the premaster, with the label "master
			// secret" and the seed client random followed by server random.
			cno.J = Prf(Suite, premaster, "master secret", JqY.KU(cno.x, cno.U), 48);
			w("CLIENT_RANDOM", cno.x, cno.J);
		}

		/// <summary>The TLS 1.2 keys from the master secret, ready for ChangeCipherSpec.</summary>
		protected void Yx(TlsState state) {
			qB suite = state.gal.t;
			// The key block is laid out as client key, server key, client IV, server IV. Cipher 1
			// (AES-GCM in TlsCipherState) takes a 4-byte salt and other ciphers take 12-byte IVs,
			// so a 16-byte GCM key needs 2*16 + 2*4 = 40 bytes. The seed puts the server random
			// first. A client writes with the client half, and a server reads with it.
			int keyLength = suite.KeyLength, ivLength = suite.Cipher == 1 ? 4 : 12;
			byte[] block = Prf(suite, state.J, "key expansion", JqY.KU(state.U, state.x), 2 * keyLength + 2 * ivLength);
			byte[] clientKey = JqY.S(block, 0, keyLength), serverKey = JqY.S(block, keyLength, keyLength);
			byte[] clientIv = JqY.S(block, 2 * keyLength, ivLength), serverIv = JqY.S(block, 2 * keyLength + ivLength, ivLength);
			(cnl ? state.gao : state.gal).Keys(clientKey, clientIv);
			(cnl ? state.gal : state.gao).Keys(serverKey, serverIv);
		}

		/// <summary>TLS 1.3: the handshake secrets once the ServerHello is in the transcript; the handshake keys go on.</summary>
		protected void fp() {
			qB suite = Suite;
			// The early secret is Extract(zero salt, PSK or zeros), and the PSK is used only when
			// r or the client accepted resumption. The handshake secret is Extract(Derive(early,
			// "derived", empty hash), ECDHE secret). Both directions switch at once to the
			// handshake keys.
			byte[] early = Extract(suite, null, s ? cno.Psk : null);
			cno.HandshakeSecret = Extract(suite, Derive(suite, early, "derived", Empty(suite)), cno.gak.Secret);
			byte[] transcript = cno.D(I.k());
			cno.ClientSecret = Derive(suite, cno.HandshakeSecret, "c hs traffic", transcript);
			cno.ServerSecret = Derive(suite, cno.HandshakeSecret, "s hs traffic", transcript);
			w("CLIENT_HANDSHAKE_TRAFFIC_SECRET", cno.x, cno.ClientSecret);
			w("SERVER_HANDSHAKE_TRAFFIC_SECRET", cno.x, cno.ServerSecret);
			reading = Traffic(cnl ? cno.ServerSecret : cno.ClientSecret);
			writing = Traffic(cnl ? cno.ClientSecret : cno.ServerSecret);
		}

		/// <summary>TLS 1.3: the application secrets once the server's Finished is in the transcript; the server's key goes on (server: writing, client: reading).</summary>
		protected void Yj(bool server) {
			qB suite = Suite;
			// The master secret (kept in cno.J) is Extract(Derive(handshake secret, "derived",
			// empty hash), zeros). Only the server's direction switches now; the client's
			// direction waits for YA after the client's Finished.
			cno.J = Extract(suite, Derive(suite, cno.HandshakeSecret, "derived", Empty(suite)), null);
			byte[] transcript = cno.D(I.k());
			byte[] clientApp = Derive(suite, cno.J, "c ap traffic", transcript);
			byte[] serverApp = Derive(suite, cno.J, "s ap traffic", transcript);
			w("CLIENT_TRAFFIC_SECRET_0", cno.x, clientApp);
			w("SERVER_TRAFFIC_SECRET_0", cno.x, serverApp);
			cno.gal = Traffic(server ? clientApp : serverApp);
			cno.gao = Traffic(server ? serverApp : clientApp);
			if (server) writing = cno.gao;
			else reading = cno.gal;
		}

		/// <summary>TLS 1.3: after the client's Finished the client's key goes on, and the resumption secret is made.</summary>
		protected void YA(TlsState state) {
			if (cnl) writing = state.gao;
			else reading = state.gal;
			// The resumption master secret uses the transcript through the client's Finished.
			state.ResumptionSecret = Derive(state.gal.t, state.J, "res master", state.D(I.k()));
		}

		/// <summary>
		/// A new state gets a key of the suite's length and a 12-byte IV, each from ExpandLabel
		/// with an empty context, and Keys starts its sequence at 0.
		/// </summary>
		private TlsCipherState Traffic(byte[] secret) {
			TlsCipherState state = new TlsCipherState();
			state.IA(Suite);
			state.IW(0);
			state.Keys(ExpandLabel(Suite, secret, "key", new byte[0], Suite.KeyLength), ExpandLabel(Suite, secret, "iv", new byte[0], 12));
			return state;
		}

		/// <summary>
		/// The binder key is Derive(Extract(zeros, PSK), "res binder", empty hash). The binder is
		/// the HMAC, under the finished key expanded from it, of the hash of the truncated
		/// transcript.
		/// </summary>
		private static byte[] Binder(qB suite, byte[] psk, byte[] truncatedTranscript) {
			byte[] binderKey = Derive(suite, Extract(suite, null, psk), "res binder", Empty(suite));
			byte[] finishedKey = ExpandLabel(suite, binderKey, "finished", new byte[0], suite.HashLength);
			return Hmac(suite, finishedKey, ox.Y(suite.Hash, truncatedTranscript));
		}

		private static byte[] Empty(qB suite) {
			return ox.Y(suite.Hash, new byte[0]);
		}

		private static byte[] Hmac(qB suite, byte[] key, byte[] data) {
			return dL.k("HMAC" + suite.Hash, key, data);
		}

		/// <summary>
		/// HKDF-Extract is the HMAC keyed by the salt; a missing salt or key becomes zeros of the
		/// hash length.
		/// </summary>
		private static byte[] Extract(qB suite, byte[] salt, byte[] key) {
			return Hmac(suite, salt ?? new byte[suite.HashLength], key ?? new byte[suite.HashLength]);
		}

		/// <summary>
		/// The info is a 2-byte length, then "tls13 " plus the label as a 1-byte vector, then the
		/// context as a 1-byte vector. Blocks HMAC(previous block, info, counter) are joined: 48
		/// bytes with SHA-256 take two blocks and keep 16 bytes of the second.
		/// </summary>
		private static byte[] ExpandLabel(qB suite, byte[] secret, string label, byte[] context, int length) {
			byte[] name = Encoding.ASCII.GetBytes("tls13 " + label);
			byte[] info = JqY.KU(new byte[] { (byte)(length >> 8), (byte)length }, JqY.KU(Vector(1, name), Vector(1, context)));
			byte[] result = new byte[length];
			byte[] block = new byte[0];
			for (int done = 0, i = 1; done < length; i++) {
				block = Hmac(suite, secret, JqY.KU(JqY.KU(block, info), new byte[] { (byte)i }));
				Buffer.BlockCopy(block, 0, result, done, Math.Min(block.Length, length - done));
				done += block.Length;
			}
			return result;
		}

		private static byte[] Derive(qB suite, byte[] secret, string label, byte[] transcriptHash) {
			return ExpandLabel(suite, secret, label, transcriptHash, suite.HashLength);
		}

		/// <summary>The TLS 1.2 PRF (P_SHA256 or P_SHA384).</summary>
		private static byte[] Prf(qB suite, byte[] secret, string label, byte[] seed, int length) {
			// Each round advances A = HMAC(A) and outputs HMAC(A, label and seed), truncated to
			// length; the 12 Finished bytes come from the first block alone.
			byte[] labelled = JqY.KU(Encoding.ASCII.GetBytes(label), seed);
			byte[] result = new byte[length];
			byte[] a = labelled;
			for (int done = 0; done < length;) {
				a = Hmac(suite, secret, a);
				byte[] block = Hmac(suite, secret, JqY.KU(a, labelled));
				Buffer.BlockCopy(block, 0, result, done, Math.Min(block.Length, length - done));
				done += block.Length;
			}
			return result;
		}

		// ----- signatures -----

		private AsymmetricKeyParameter OwnKey() {
			// Signing and RSA decryption both need the certificate's private key; without it the
			// handshake stops with code 272.
			KC pair = W == null ? null : W.F();
			if (pair == null || pair.Private == null) throw new Jqo(272, "The certificate's private key is not available.");
			return pair.Private;
		}

		/// <summary>The signature scheme for the key that the peer accepts (TLS 1.3: no PKCS#1 v1.5).</summary>
		private int Scheme(AsymmetricKeyParameter key) {
			// Candidates follow the key type. For RSA, TLS 1.3 allows only PSS, while TLS 1.2
			// tries PKCS#1 first and SHA-1 last. For ECDSA, the hash matching the field size comes
			// first (a 256-bit field gives 0x0403), and TLS 1.3 allows only that one. A TLS 1.2
			// peer that sent no list gets the last candidate, 0x0201 or 0x0203; otherwise the
			// first candidate the peer lists wins.
			int[] candidates;
			if (key is RsaKeyParameters) candidates = cok ? new[] { 0x0804, 0x0805, 0x0806 } : new[] { 0x0401, 0x0501, 0x0601, 0x0804, 0x0805, 0x0806, 0x0201 };
			else if (key is ECPrivateKeyParameters) {
				int size = ((ECPrivateKeyParameters)key).Parameters.Curve.FieldSize;
				int own = size <= 256 ? 0x0403 : size <= 384 ? 0x0503 : 0x0603;
				candidates = cok ? new[] { own } : new[] { own, 0x0403, 0x0503, 0x0603, 0x0203 };
			} else if (key is Ed25519PrivateKeyParameters) candidates = new[] { 0x0807 };
			else throw new Jqo(270, "The certificate's key type cannot sign TLS messages.");
			if (cno.PeerSchemes.Count == 0 && !cok) return candidates[candidates.Length - 1];
			foreach (int scheme in candidates) if (cno.PeerSchemes.Contains(scheme)) return scheme;
			throw new Jqo(270, "No signature algorithm in common with the peer.");
		}

		private static string Algorithm(int scheme) {
			switch (scheme) {
			case 0x0201: return "SHA1WITHRSA";
			case 0x0401: return "SHA256WITHRSA";
			case 0x0501: return "SHA384WITHRSA";
			case 0x0601: return "SHA512WITHRSA";
			case 0x0804: return "SHA256WITHRSAANDMGF1";
			case 0x0805: return "SHA384WITHRSAANDMGF1";
			case 0x0806: return "SHA512WITHRSAANDMGF1";
			case 0x0203: return "SHA1WITHECDSA";
			case 0x0403: return "SHA256WITHECDSA";
			case 0x0503: return "SHA384WITHECDSA";
			case 0x0603: return "SHA512WITHECDSA";
			case 0x0807: return "Ed25519";
			default: return null;
			}
		}

		private static byte[] Sign(int scheme, AsymmetricKeyParameter key, byte[] data) {
			ISigner signer = SignerUtilities.GetSigner(Algorithm(scheme));
			signer.Init(true, key);
			signer.BlockUpdate(data, 0, data.Length);
			return signer.GenerateSignature();
		}

		private bool Verify(int scheme, byte[] data, byte[] signature) {
			string algorithm = Algorithm(scheme);
			// Unknown schemes and a missing peer key give false. Under TLS 1.3, a low byte of 1
			// (PKCS#1 v1.5) or a high byte of 2 (SHA-1) is also refused. Any library exception
			// counts as a bad signature.
			if (algorithm == null || peerKey == null || (cok && ((scheme & 0xFF) == 1 || (scheme & 0xFF00) == 0x0200))) return false;
			try {
				ISigner signer = SignerUtilities.GetSigner(algorithm);
				signer.Init(false, peerKey);
				signer.BlockUpdate(data, 0, data.Length);
				return signer.VerifySignature(signature);
			} catch (Exception) {
				return false;
			}
		}

		/// <summary>What a TLS 1.3 CertificateVerify signs: 64 spaces, the context string of the side, 0, the transcript hash.</summary>
		private byte[] Signed(bool server) {
			byte[] label = Encoding.ASCII.GetBytes("TLS 1.3, " + (server ? "server" : "client") + " CertificateVerify");
			// The last byte of data stays 0 as allocated, which makes the separator between the
			// label and D of the transcript.
			byte[] data = new byte[64 + label.Length + 1];
			for (int i = 0; i < 64; i++) data[i] = 0x20;
			Buffer.BlockCopy(label, 0, data, 64, label.Length);
			return JqY.KU(data, cno.D(I.k()));
		}

		private static byte[] SchemeList() {
			Kf list = new Kf();
			foreach (int scheme in Schemes) list.UY(scheme);
			return Vector(2, list.k());
		}

		// ----- encoding -----

		private static void Extension(Kf ext, int type, byte[] data) {
			ext.UY(type);
			ext.UY(data.Length);
			ext.UU(data);
		}

		private static byte[] Vector(int lengthSize, byte[] data) {
			byte[] result = new byte[lengthSize + data.Length];
			// The length is written big-endian in lengthSize bytes; 300 bytes with size 2 gives
			// 0x01 0x2C.
			for (int i = 0; i < lengthSize; i++) result[i] = (byte)(data.Length >> (8 * (lengthSize - 1 - i)));
			Buffer.BlockCopy(data, 0, result, lengthSize, data.Length);
			return result;
		}

		/// <summary>The contents of a vector with a lengthSize-byte length.</summary>
		private static byte[] Inner(byte[] vector, int lengthSize) {
			if (vector.Length < lengthSize) return new byte[0];
			// The stated length is read but never past the array's end, and an empty array comes
			// back when even the length is missing. {0, 4, 1, 2} with size 2 gives {1, 2}.
			return JqY.S(vector, lengthSize, Math.Min(vector.Length - lengthSize, lengthSize == 1 ? vector[0] : vector[0] << 8 | vector[1]));
		}

		/// <summary>16-bit numbers one after another.</summary>
		private static List<int> Numbers(byte[] data) {
			List<int> numbers = new List<int>();
			// An odd trailing byte is ignored.
			for (int i = 0; i + 1 < data.Length; i += 2) numbers.Add(data[i] << 8 | data[i + 1]);
			return numbers;
		}

	}
}
