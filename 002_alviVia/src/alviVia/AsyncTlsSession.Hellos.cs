/*
 * Handles the hello stage of a TLS handshake inside the partial AsyncTlsSession, covering both the
 * server and client roles. CM accepts an SSL2-format ClientHello and sets up the pending state in
 * cno. Mv sends an empty EncryptedExtensions, and ll runs the server's remaining handshake steps
 * on one of three paths. dh parses a ServerHello, including TLS 1.3 HelloRetryRequest handling,
 * key share, PSK and cookie extensions, downgrade sentinels and legacy session resumption. The
 * fields cno, h, b, s and cok carry state between these methods.
 */
using System;
using System.Runtime.CompilerServices;
using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDI.X12;
namespace alviVia
{
	#pragma warning disable 1591
	
	internal sealed partial class AsyncTlsSession : alviVia.aB
	{
		
		protected override async System.Threading.Tasks.Task CM(Kf message)
		{
			dA("ClientHello (SSL2) message received");
			short version = message.YB();
			// 768 is 0x0300 (SSL 3.0). A client advertising any lower version is refused.
			if (version < 768)
			{
				throw new Jqo(278, "SSL2 not supported");
			}
			cno = eQ();
			cno.d = version;
			// The version the client offered is kept in cno.d, while cno.fzv receives the value YP
			// returns for it.
			version = await YP(version);
			cno.fzv = version;
			// This length field counts bytes, and each SSL2 cipher spec is three bytes long. For
			// example, 9 bytes gives 3 specs, each read with Yp.
			int cipherCount = message.YB() / 3;
			int sessionIdLength = message.YB();
			int challengeLength = message.YB();
			int[] cipherSpecs = new int[cipherCount];
			for (int i = 0; i < cipherCount; i++)
			{
				cipherSpecs[i] = message.Yp();
			}
			dA(Ym(cipherSpecs));
			qB suite = qB.a(cipherSpecs, W, null, D, cnq, cob, false, version);
			if (suite == null)
			{
				await nJ(2, 40);
				throw new Jqo(278, "Could not agree on a cipher suite");
			}
			dA(YZ(version));
			dA("Selected Cipher Suite: " + suite);
			byte[] sessionId = message.UT(sessionIdLength);
			// Reading the client's id advances the reader past those bytes, after which the value
			// is replaced by ed()'s result.
			sessionId = ed();
			byte[] challenge = message.UT(challengeLength);
			// The challenge is normalised to exactly 32 bytes. A 20-byte challenge is copied to
			// offset 12 of a zeroed array, so it is right-aligned. A 40-byte challenge keeps only
			// its last 32 bytes, and one of exactly 32 bytes is left unchanged.
			if (challengeLength < 16)
			{
				throw new Jqo(278, "SSL2 ClientHello challenge too short");
			}
			if (challengeLength >= 16 && challengeLength < 32)
			{
				byte[] padded = new byte[32];
				Array.Copy(challenge, 0, padded, padded.Length - challengeLength, challengeLength);
				challenge = padded;
			}
			else if (challengeLength > 32)
			{
				byte[] truncated = new byte[32];
				Array.Copy(challenge, challenge.Length - truncated.Length, truncated, 0, truncated.Length);
				challenge = truncated;
			}
			cno.b = sessionId;
			cno.x = challenge;
			cno.gal.IA(suite);
			cno.gao.IA(suite);
			cno.gal.IW(0);
			cno.gao.IW(0);
			cno.n();
			await Yr(null);
		}

		protected override async System.Threading.Tasks.Task Mv(qw parameters)
		{
			// The value 8 matches the TLS 1.3 EncryptedExtensions handshake type, and the body
			// comes from a freshly created Kf.
			Kf val = dO(8);
			Kf val2 = new Kf();
			val.UY(val2.B());
			val.UU(val2.k());
			await de(val);
			dA("Encrypted Extensions message sent");
		}

		protected override async System.Threading.Tasks.Task ll(qN session)
		{
			await Yu(cno);
			// cok is set in dh when the negotiated version passes qw.j. On that path the method
			// returns early, and b becomes 3 or 8 depending on cnq and the suite check.
			if (cok)
			{
				fp();
				await YY(cno);
				if (!s)
				{
					if (cnq && !cno.gal.t.wR())
					{
						await fu();
					}
					await fL();
					await er();
				}
				await Yv(cno);
				Yj(true);
				b = ((cnq && !cno.gal.t.wR()) ? 3 : 8);
				return;
			}
			b = 8;
			if (h == null)
			{
				h = eQ();
			}
			// A non-null session takes the resumption path: its value is stored in cno.J and s is
			// set before returning.
			if (session != null)
			{
				cno.J = session.o();
				s = true;
				Yx(cno);
				await fg();
				await Yv(cno);
				return;
			}
			fQ();
			try
			{
				if (W != null && !cno.gal.t.wR())
				{
					await fL();
				}
				await fZ();
				if (cnq && !cno.gal.t.wR())
				{
					await ft();
				}
				await fy();
			}
			finally
			{
				await fd();
			}
		}

		protected override async System.Threading.Tasks.Task dh(Kf message, int length)
		{
			bool isRetryRequest = false;
			dA("ServerHello message received");
			// b must be 0 here. Any other state is passed to Yt with the message name.
			if (b != 0)
			{
				await Yt("ServerHello");
			}
			short version = message.YB();
			if (!YH(version))
			{
				throw new Jqo(276, "Error during handshake: The client and server cannot communicate, because they do not possess a common algorithm.");
			}
			length -= 2;
			cno.U = message.UT(32);
			nb("ServerRandom", cno.U);
			// A server random equal to the fixed value qM.gJ marks a HelloRetryRequest. cno.c
			// records that one has been seen, so a second one goes to U with code 10.
			if (JqY.Qr(cno.U, qM.gJ))
			{
				if (cno.c)
				{
					await U(10, "HELLO_RETRY_REQUEST can only be sent once.");
				}
				isRetryRequest = true;
				cno.c = true;
			}
			length -= 32;
			cno.fzv = version;
			if (version == 771)
			{
				// The version is boxed in an array so that H can write back a value found in the
				// extensions. It is then masked to 16 bits.
				int[] versionHolder = new int[1] { version };
				if (H(message, versionHolder))
				{
					version = (short)(versionHolder[0] & 0xFFFF);
					cno.fzv = version;
				}
			}
			cok = qw.j(version);
			if (cok)
			{
				bool versionFound = false;
				for (int i = 0; i < col.Count; i++)
				{
					if (version == (int)col[i])
					{
						versionFound = true;
						break;
					}
				}
				if (!versionFound)
				{
					await U(70, "Invalid version.");
				}
				// In the TLS 1.3 path, the negotiated version must appear in col and the cipher
				// suite must appear in com.
				dA(YZ(version));
				cno.b = message.UT(message.F());
				length -= cno.b.Length + 1;
				short cipherSuite = message.YB();
				length -= 2;
				bool suiteFound = false;
				for (int j = 0; j < com.Length; j++)
				{
					if (cipherSuite == com[j])
					{
						suiteFound = true;
						break;
					}
				}
				if (!suiteFound)
				{
					await U(47, "Cipher suite invalid.");
				}
				dA("Selected cipher suite: " + qB.Y(cipherSuite));
				cno.gal.Ib(cipherSuite);
				cno.gao.Ib(cipherSuite);
				byte compression = message.F();
				length = length - 1;
				cno.gal.IW(compression);
				cno.gao.IW(compression);
				s = false;
				if (length > 0)
				{
					int extensionsLength = message.YB();
					short groupId = 0;
					short keyLength = 0;
					byte[] keyShare = null;
					while (extensionsLength > 0)
					{
						int extensionType = message.YB();
						int extensionLength = message.YB();
						int pskLength;
						switch (extensionType)
						{
						// 51 is key_share. In a retry it holds only the selected group, which must
						// be one of the listed names. Otherwise it holds group, key length and
						// key, and the group must match an entry in coq.
						case 51:
							if (isRetryRequest)
							{
								bool groupFound = false;
								int selectedGroup = message.YB();
								string[] groupNames = JqY.k("ecdhe_x25519,ecdhe_x448,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1,ffdhe_2048,ffdhe_3072,ffdhe_4096,ffdhe_6144,ffdhe_8192", ",", true, false);
								for (int k = 0; k < groupNames.Length; k++)
								{
									if (selectedGroup == qM.t(groupNames[k]))
									{
										groupFound = true;
										break;
									}
								}
								if (!groupFound)
								{
									await U(50, "Cannot find a matching group id in HELLO_RETRY_REQUEST, the selected groupid is: " + selectedGroup);
								}
								cno.f = selectedGroup;
							}
							else
							{
								if (cno.gak != null)
								{
									await U(47, "The server sent more than one server_share entry.");
								}
								groupId = message.YB();
								dA("Selected Group: " + qM.H(groupId));
								keyLength = message.YB();
								keyShare = message.UT(keyLength);
								nb("group_key", keyShare);
								for (int l = 0; l < coq.Count; l++)
								{
									qd group = (qd)coq[l];
									if (group.n() == groupId)
									{
										cno.gak = group;
										break;
									}
								}
								if (cno.gak == null)
								{
									await U(47, "No matching group found.");
								}
							}
							break;
						// 41 is pre_shared_key. Only a selected identity of 0 is accepted, and it
						// sets s.
						case 41:
							pskLength = message.YB();
							if (pskLength != 0)
							{
								await U(47, "Invalid EXT_PRE_SHARED_KEY.");
							}
							else
							{
								s = true;
							}
							break;
						// 44 is cookie; its bytes are kept in cno.gax.
						case 44:
						{
							int cookieLength = message.YB();
							cno.gax = message.UT(cookieLength);
							break;
						}
						default:
							message.UT(extensionLength);
							break;
						}
						// Each extension uses a 4-byte type and length header plus its body.
						extensionsLength -= 4 + extensionLength;
					}
					if (!isRetryRequest)
					{
						nb("group_key", keyShare);
						cno.gak.Kh(keyShare);
						fp();
					}
				}
				if (isRetryRequest)
				{
					cno.b = null;
					cno.n();
					byte[] transcript = I.L();
					int splitIndex = transcript.Length - (message.B() - 4 - 1);
					byte[] hash = cno.D(I.h(0, splitIndex));
					I.KQ();
					I.US(254);
					I.UU(new byte[2]);
					I.US(hash.Length);
					I.UU(hash);
					I.C(transcript, splitIndex, transcript.Length - splitIndex);
					await fj();
				}
				else
				{
					b = 30;
				}
				return;
			}
			else if (t())
			{
				byte[] sentinel = null;
				string downgradeMessage = "";
				if (version == 771)
				{
					sentinel = qM.gV;
					downgradeMessage = "tls 1.2 downgrade attack detected.";
				}
				else
				{
					sentinel = qM.gX;
					downgradeMessage = "tls 1.1 downgrade attack detected.";
				}
				if (sentinel != null)
				{
					// The sentinel is compared against the tail of the server random, last byte
					// first. For a 32-byte random and an 8-byte sentinel, offset is 24. index ends
					// below 0 only when every byte matches.
					int offset = cno.U.Length - sentinel.Length;
					int index;
					for (index = sentinel.Length - 1; index >= 0; index--)
					{
						if (sentinel[index] != cno.U[offset + index])
						{
							break;
						}
					}
					if (index < 0)
					{
						await U(47, downgradeMessage);
					}
				}
			}
			byte[] sessionId = message.UT(message.F());
			length -= sessionId.Length + 1;
			// This masking keeps the suite value in the range 0–65535, even if the signed short
			// read is negative.
			int legacySuite = message.YB() & 0xFFFF;
			byte legacyCompression = message.F();
			length -= 3;
			cno.b = sessionId;
			cno.gal.Ib(legacySuite);
			cno.gal.IW(legacyCompression);
			cno.gao.Ib(legacySuite);
			cno.gao.IW(legacyCompression);
			cno.n();
			if (length > 0)
			{
				int remainingExtensions = message.YB();
				d(message, remainingExtensions);
			}
			dA(YZ(cno.fzv));
			dA("Selected " + cno.gal.t?.ToString() + " cipher suite");
			b = 1;
			s = false;
			if (a != null)
			{
				if (sessionId.Length != 0)
				{
					// Resumption happens only when a is set, the server echoes a non-empty session
					// id, and a.u accepts it. In that case b is 8 rather than 1.
					if (a.u(sessionId))
					{
						b = 8;
						Yx(cno);
						if (coh.Length > 0)
						{
							// The CLIENT_RANDOM label is used only when coh is non-empty and the
							// version is not 772 (TLS 1.3).
							if (cno.fzv != 772)
							{
								w("CLIENT_RANDOM", cno.x, cno.J);
							}
						}
						if (h == null)
						{
							h = cno;
						}
						else
						{
							h.S(cno);
						}
						s = true;
						dA("Resuming previous SSL session.");
					}
				}
			}
		}
	}
	#pragma warning restore 1591
}
