/*
 * Produces a readable byte stream that wraps content from a Jhf source as a multipart message with
 * a PKCS#7/CMS signature part, or, in signature-only mode, yields only the encoded signature.
 * Reads are lazy: Ql, T and l consume a buffer that FillBuffer or FillBufferAsync refill according
 * to an integer state. The signature step calls q, which passes the instance settings to the
 * static W. W builds SignedData with one SignerInfo per certificate through t, while C, o, n and M
 * supply hash OIDs, parsed certificates, certificate lists and digests.
 */
namespace alviVia {
	using System;
	using System.Threading.Tasks;
	using System.Threading;
	using System.Security.Cryptography;

	internal sealed class Jhh : JaJ {
		/// <summary>
		/// After the source reports end of data, the bytes from its R() are what gets signed.
		/// </summary>
		Jhf source = null;
		/// <summary>
		/// Stored with the leading "--" already added, so the opening line uses it as-is and the
		/// closing line appends "--".
		/// </summary>
		String boundary = "";
		byte[] buffer = null;
		/// <summary>
		/// bufferPos..bufferLen is the unread part of buffer; readers refill only when bufferPos
		/// reaches bufferLen.
		/// </summary>
		int bufferPos = 0;
		int bufferLen = 0;
		/// <summary>
		/// 0 emits the opening boundary, 1 passes source bytes through, 3 emits the signature part,
		/// 4 ends output, 5 is signature-only mode.
		/// </summary>
		int state = 0;
		bool binaryEncoding;
		bool includeSignedAttributes;
		bool includeCertificates;
		bool includeChain = true;
		bool signatureFlag;
		bool usePss = false;
		/// <summary>
		/// Codes understood by C: 1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5 SHA-384, 6 SHA-512; any
		/// other value makes C throw.
		/// </summary>
		int hashAlgorithm = 0;
		/// <summary>
		/// 0 identifies the signer by issuer and serial number, 1 by subject key identifier.
		/// </summary>
		int signerIdType = 0;
		Joi certificates = new Joi();
		/// <summary>
		/// The id-data OID by default; written as the content type inside SignedData.
		/// </summary>
		String contentType = "1.2.840.113549.1.7.1";
		bool signatureOnly = false;
		/// <summary>
		/// Comma-separated list parsed in t; an empty value adds no capabilities attribute.
		/// </summary>
		String capabilities = "";
		JSC logger = null;

		internal Jhh (Jhf vFilter, string b, bool binary, bool signedAttrs, bool includeCerts, bool chain, int hashAlg, Joi certs, bool sigFlag, bool pss, int idType) {
			source = vFilter;
			boundary = "--" + b;
			binaryEncoding = binary;
			includeSignedAttributes = signedAttrs;
			includeCertificates = includeCerts;
			includeChain = chain;
			hashAlgorithm = hashAlg;
			certificates = certs;
			signatureFlag = sigFlag;
			usePss = pss;
			signerIdType = idType;
		}

		/// <summary>
		/// Also resets the state, so it belongs before the first read: true jumps to state 5, false
		/// restarts at the opening boundary.
		/// </summary>
		public void k(bool value) {
			signatureOnly = value;
			if (signatureOnly)
				state = 5;
			else
				state = 0;
		}

		public void g(String value) {
			this.contentType = value;
		}

		public void R(String value) {
			this.capabilities = value;
		}

		/// <summary>
		/// Returns a byte as 0..255, or -1 once a refill yields nothing, which happens after state
		/// 4.
		/// </summary>
		public override int Ql() {
			if (bufferPos >= bufferLen) {
				FillBuffer();
				if (bufferLen == 0) {
					return -1;
				}
			}
			return buffer[bufferPos++];
		}

		public override int Wd(byte[] val) {
			return T(val, 0, val.Length);
		}

		public override async Task<int> WG(byte[] val) {
			return await k(val, 0, val.Length);
		}

		/// <summary>
		/// Loops because one refill may hold fewer bytes than requested, and stops only when a
		/// refill yields nothing. For example, with len 100 and 30 buffered bytes, it copies 30,
		/// refills, then copies up to 70 more.
		/// </summary>
		public override int T(byte[] val, int start, int len) {
			int totalBytesRead = 0;
			while (totalBytesRead < len) {
				if (bufferPos >= bufferLen) {
					FillBuffer();
				}
				if (bufferLen <= 0) {
					break;
				}
				int bytesToRead = Math.Min(len - totalBytesRead, bufferLen - bufferPos);
				Array.Copy(buffer, bufferPos, val, start + totalBytesRead, bytesToRead);
				totalBytesRead += bytesToRead;
				bufferPos += bytesToRead;
			}
			return totalBytesRead;
		}

		/// <summary>
		/// Same loop as T, but refills through FillBufferAsync.
		/// </summary>
		public override async Task<int> l(byte[] val, int start, int len, CancellationToken cancelToken) {
			int totalBytesRead = 0;
			while (totalBytesRead < len) {
				if (bufferPos >= bufferLen) {
					await FillBufferAsync();
				}
				if (bufferLen <= 0) {
					break;
				}
				int bytesToRead = Math.Min(len - totalBytesRead, bufferLen - bufferPos);
				Array.Copy(buffer, bufferPos, val, start + totalBytesRead, bytesToRead);
				totalBytesRead += bytesToRead;
				bufferPos += bytesToRead;
			}
			return totalBytesRead;
		}

		public override int Qe() {
			// Counts the unread buffered bytes plus what the source reports, clamped at zero.
			int available = bufferLen - bufferPos + source.Qe();
			return available > 0 ? available : 0;
		}

		public override void QN() {
			this.source.QN();
		}

		void FillBuffer() {
			// Each call empties the buffer first, so in state 4 no branch runs and bufferLen stays
			// 0, which readers treat as end of stream.
			bufferLen = bufferPos = 0;

			if (state == 0) {
				buffer = JqY.Ux(boundary + "\r\n");
				bufferLen = buffer.Length;
				state = 1;
				return;
			}
			if (state == 5) {
				int count;
				byte[] chunk = new byte[65536];
				// The whole source is drained and the chunks discarded, because only the bytes
				// from source.R() afterwards are signed.
				do {
					count = source.Wd(chunk);
				} while (count > 0);
				chunk = source.R();
				byte[] signed = q(chunk);
				// Base64 mode encodes the DER bytes through JqY.S, while binary mode returns them
				// unchanged.
				buffer = binaryEncoding ? signed : JqY.S(signed, 0, signed.Length, true);
				bufferLen = buffer.Length;
				state = 4;
				S(logger, 1, "Signing complete", "INFO");
				return;
			}
			if (state == 1) {
				buffer = new byte[65536];
				bufferLen = source.Wd(buffer);
				// A zero or negative count ends the content and falls into state 3 in the same
				// call, so no empty refill comes between the content and the signature.
				if (bufferLen > 0) {
					return;
				}
				state = 3;
			}
			if (state == 3) {
				// Assembles the separator, boundary, smime.p7s headers, encoded signature, and
				// closing boundary with "--" as one buffer.
				Jqz s = new Jqz();
				s.R(JY.bin);
				s.C(boundary);
				s.R(JY.bin);
				s.C("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
				s.C("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
				if (binaryEncoding)
					s.C("Content-Transfer-Encoding: binary\r\n\r\n");
				else
					s.C("Content-Transfer-Encoding: base64\r\n\r\n");

				byte[] data = null;
				if (hashAlgorithm != 0) {
					data = source.R();
				}
				byte[] ret = q(data);
				s.R(binaryEncoding ? ret : JqY.S(ret, 0, ret.Length, true));
				s.R(JY.g);
				s.C(boundary + "--");
				s.R(JY.bin);
				buffer = s.H();
				bufferLen = buffer.Length;

				state = 4;

				S(logger, 1, "Signing complete", "INFO");
				return;
			}
		}

		/// <summary>
		/// Mirrors FillBuffer step for step, awaiting source.WG instead of calling Wd; both must
		/// change together if the output layout changes.
		/// </summary>
		private async Task FillBufferAsync() {
			bufferLen = bufferPos = 0;

			if (state == 0) {
				buffer = JqY.Ux(boundary + "\r\n");
				bufferLen = buffer.Length;
				state = 1;
				return;
			}
			if (state == 5) {
				int count;
				byte[] chunk = new byte[65536];
				do {
					count = await source.WG(chunk);
				} while (count > 0);
				chunk = source.R();
				byte[] signed = q(chunk);
				buffer = binaryEncoding ? signed : JqY.S(signed, 0, signed.Length, true);
				bufferLen = buffer.Length;
				state = 4;
				S(logger, 1, "Signing complete", "INFO");
				return;
			}
			if (state == 1) {
				buffer = new byte[65536];
				bufferLen = await source.WG(buffer);
				if (bufferLen > 0) {
					return;
				}
				state = 3;
			}
			if (state == 3) {
				Jqz s = new Jqz();
				s.R(JY.bin);
				s.C(boundary);
				s.R(JY.bin);
				s.C("Content-Type: application/pkcs7-signature;  \tname=\"smime.p7s\"\r\n");
				s.C("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n");
				if (binaryEncoding)
					s.C("Content-Transfer-Encoding: binary\r\n\r\n");
				else
					s.C("Content-Transfer-Encoding: base64\r\n\r\n");

				byte[] data = null;
				if (hashAlgorithm != 0) {
					data = source.R();
				}
				byte[] ret = q(data);
				s.R(binaryEncoding ? ret : JqY.S(ret, 0, ret.Length, true));
				s.R(JY.g);
				s.C(boundary + "--");
				s.R(JY.bin);
				buffer = s.H();
				bufferLen = buffer.Length;

				state = 4;

				S(logger, 1, "Signing complete", "INFO");
				return;
			}
		}

		public byte[] q(byte[] fcontent) {
			return W(fcontent, certificates, hashAlgorithm, includeSignedAttributes, includeCertificates, includeChain, signatureFlag, usePss, signerIdType, contentType, logger, capabilities);
		}

		/// <summary>
		/// Wraps SignedData in a ContentInfo of type signedData and returns its encoding. The
		/// content bytes are only passed to t for signing and never stored in SignedData.
		/// Exceptions other than Jqo are wrapped as Jqo 10220.
		/// </summary>
		public static byte[] W(byte[] content, Joi certificates, int hashAlgorithm, bool includeSignedAttributes, bool includeCertificates, bool includeChain, bool signatureFlag, bool usePss, int signerIdType, String contentType, JSC logger, String capabilities) {

			try {
				rC HashAlg = C(hashAlgorithm);

				ro SignedData = new ro();
				// Version 1; the digest algorithm set holds the single chosen hash.
				SignedData.B.e = 1;
				SignedData.O.j(HashAlg);
				S(logger, 1, "Using signature hash algorithm" + ": " + HashAlg.I.t + " (" + av.i(HashAlg.I.t) + ")", "SIGN");

				SignedData.A.v.t = contentType;
				SignedData.A.gon.v = new NM();
				SignedData.A.gon.V(false);

				SignedData.P.V(includeCertificates);

				rS cered = new rS();

				// Each certificate is parsed by o and signed by t on its own. With
				// includeCertificates, its entries go into cered, which replaces SignedData.P
				// after the loop.
				for (int i = 0; i < certificates.Count; i++) {
					No c = (No) certificates[i];
					S(logger, 1, "Signing with certificate \"" + Na.YF(c.YQ()) + "\"", "SIGN");

					rt g = o(c);

					rY r = t(content, HashAlg, includeSignedAttributes, g, c, signatureFlag, usePss, signerIdType, capabilities);
					SignedData.e.j(r);
					if (includeCertificates)
						n(cered, c, g, includeChain);
				}

				if (includeCertificates) 
					SignedData.P = cered;

				JSM.V(logger, "SIGN", SignedData);
				JSM.C(logger, "SIGN", SignedData);

				rP Incher = new rP();
				Incher.v.t = "1.2.840.113549.1.7.2";
				Incher.gon.v = SignedData;

				return Incher.L();
			} catch (System.Exception e) {
				if (e is Jqo) 
					throw;
				throw new Jqo(e, 10220, "Unable to prepare signature" + ": " + Jqo.B(e));
			}
		}

		/// <summary>
		/// Builds one SignerInfo. With signedAttributes, data becomes the message-digest attribute
		/// value and is then replaced by the digest of the encoded attribute set, which is what
		/// gets signed. Without them, data goes to the signer unchanged.
		/// </summary>
		public static rY t(byte[] data, rC hashAlg, bool signedAttributes, rt certInfo, No cert, bool signatureFlag, bool usePss, int signerIdType, String capabilities) {

			rY siginf = new rY();
			byte[] signature;

			if (signedAttributes) {
				siginf.P.V(true);

				vJ contentTypeAttr = new vJ();
				// The content-type attribute is always id-data, regardless of the contentType
				// given to W.
				contentTypeAttr.d.t = "1.2.840.113549.1.9.3";

				Ng contentTypeAttrVal = new Ng();
				contentTypeAttrVal.t = "1.2.840.113549.1.7.1";
				contentTypeAttr.e.j(contentTypeAttrVal);
				siginf.P.j(contentTypeAttr);

				vJ tsa = new vJ();
				tsa.d.t = "1.2.840.113549.1.9.5";
				Nt tsad = new Nt();
				tsad.E();
				tsa.e.j(tsad);
				siginf.P.j(tsa);

				vJ md = new vJ();
				md.d.t = "1.2.840.113549.1.9.4";
				Nx mdr = new Nx();
				mdr.s = data;
				md.e.j(mdr);
				siginf.P.j(md);

				byte[] sattrc;

				if (!JqY.bL(capabilities)) {
					// Each entry is "oid" or "oid-number". For example, "1.2.3-128,1.2.4" gives
					// the first entry an Nw parameter of 128 and calls V(false) on the second
					// entry's parameter. A non-numeric suffix makes int.Parse throw, which W wraps
					// as 10220.
					string[] ca = JqY.Qp(capabilities, ",");

					vJ csa16 = new vJ();
					csa16.d.t = "1.2.840.113549.1.9.15";

					vw vc_sa = new vw();
					for (int idx = 0; idx < ca.Length; idx++) {
						string[] cai = JqY.Qp(ca[idx], "-");
						vN csai16 = new vN();
						csai16.I.t = cai[0];
						if (cai.Length > 1 && !JqY.bL(cai[1])) {

							Nw ical = new Nw();
							ical.e = int.Parse(cai[1]);
							csai16.R = ical;
						} else {
							csai16.R.V(false);
						}
						vc_sa.j(csai16);
					}
					csa16.e.j(vc_sa);
					siginf.P.j(csa16);
				}

				sattrc = siginf.P.L();
				// 49 is 0x31, the DER SET tag. The attributes must be hashed as a universal SET
				// rather than under their SignerInfo tag, so the first byte is overwritten before
				// digesting.
				sattrc[0] = 49;
				data = M(sattrc, hashAlg.I.t);
			}

			int saltLength = -1;
			Object key = null;

			// oY() 1 selects RSA key retrieval and 3 selects EC. Each tries Na.R or Na.j first
			// and, on any exception, falls back to Na.q or Na.S with true.
			if (cert.oY() == 1) {
				try {
					key = Na.R(cert);
				} catch (System.Exception) {
					key = Na.q(cert, true);
				}
			} else if (cert.oY() == 3) {
				try {
					key = Na.j(cert);
				} catch (System.Exception) {
					key = Na.S(cert, true);
				}
			}

			try {
				String hashAlgName = av.i(hashAlg.I.t);

				// Signing happens in-process when the key has private material (dv.t() for EC, a
				// non-empty D for RSA). Otherwise it uses an xe wrapper around cert.ok() if JY.H()
				// holds and that handle is non-zero, and failing that it throws Jqo 10198.
				if (cert.oY() == 3) {
					// key is ECDSA
					xe x = null;
					if (((dv) key).t()) {
						signature = dL.v(key, data, hashAlgName, usePss, hashAlgName, saltLength, true, signatureFlag);
					} else {
						// Use CSP
						if (JY.H() && cert.ok() != IntPtr.Zero) {
							IntPtr handle = cert.ok();
							x = new xe();
							x.u(handle);
							signature = x.R(data, 1);
						} else
							throw new Jqo(10198, "Unable to sign data (No private keys)");
					}
				} else {
					// RSA key
					if (((RSAParameters) key).D != null && ((RSAParameters) key).D.Length != 0) {
						signature = dL.v(key, data, hashAlgName, usePss, hashAlgName, saltLength, false, signatureFlag);
					} else {
						if (JY.H() && cert.ok() != IntPtr.Zero) {
							IntPtr handle = cert.ok();
							xe RSA_CSP = new xe();
							RSA_CSP.B(handle);
							signature = RSA_CSP.f(data, hashAlgName, usePss, hashAlgName, saltLength);
						} else
							throw new Jqo (10198, "Unable to sign data (No private keys)");
					}
				}

			} catch (CryptographicException e) {
				// Only CryptographicException is wrapped here; Jqo errors from the branches
				// propagate as they are.
				throw new Jqo(e, 10220, "Unable to sign data");
			}

			// Type 0 gives version 1 with issuer and serial number taken from the parsed
			// certificate. Type 1 gives version 3 with the subject key identifier, which must be
			// non-empty. Other values leave these fields as constructed.
			if (signerIdType == 0) {
				siginf.s.e = 1;
				siginf.got.v = certInfo.Y.goq;
				siginf.got.v.j = certInfo.Y.goq.j;
				siginf.got.W = certInfo.Y.gop;
				siginf.got.W.e = certInfo.Y.gop.s;
			} else if (signerIdType == 1) {
				byte[] ski = cert.Yx();
				if (ski == null || ski.Length == 0) {
					throw new Jqo(10198, "Certificate not contain SubjectKeyIdentifier extension");
				}
				siginf.s.e = 3;
				siginf.A.s = ski;
			}

			// The signature algorithm is id-ecPublicKey for EC keys. For RSA it is RSASSA-PSS,
			// with ri parameters built from the hash OID twice plus saltLength, or rsaEncryption
			// when PSS is off.
			siginf.I = hashAlg;
			if (cert.oY() == 3) {
				siginf.k.I.t = "1.2.840.10045.2.1";
			} else {
				if (usePss) {
					siginf.k.I.t = "1.2.840.113549.1.1.10";
					ri prams = new ri(hashAlg.I.t, hashAlg.I.t, saltLength);
					siginf.k.R = prams;
				} else {
					siginf.k.I.t = "1.2.840.113549.1.1.1";
				}
			}

			siginf.x.s = signature;
			return siginf;
		}

		/// <summary>
		/// For example, 4 maps to 2.16.840.1.101.3.4.2.1 (SHA-256), which M maps back to "sha-256".
		/// The codes are not in size order, since 3 is SHA-224.
		/// </summary>
		public static rC C(int algorithm) {
			rC hashAlg = new rC();
			if (algorithm == 1)
				hashAlg.I.t = "1.3.14.3.2.26";
			else if (algorithm == 2)
				hashAlg.I.t = "1.2.840.113549.2.5";
			else if (algorithm == 4)
				hashAlg.I.t = "2.16.840.1.101.3.4.2.1";
			else if (algorithm == 5)
				hashAlg.I.t = "2.16.840.1.101.3.4.2.2";
			else if (algorithm == 6)
				hashAlg.I.t = "2.16.840.1.101.3.4.2.3";
			else if (algorithm == 3)
				hashAlg.I.t = "2.16.840.1.101.3.4.2.4";
			else
				 throw new Jqo (10194, "Unrecognized hash algorithm.");
			return hashAlg;
		}

		/// <summary>
		/// Any failure reading or parsing the certificate encoding becomes Jqo 10280, naming the
		/// issuer and serial number.
		/// </summary>
		public static rt o(No cert) {
			rt info = new rt();
			try {
				info.W = cert.YU();
				info.F(info.W);
			} catch (System.Exception) {
				throw new Jqo(10280, "Unable to parse certificate."+"(Issuer=" + cert.YQ() + ", SerialNum=" + cert.oc() + ")");
			}
			return info;
		}

		/// <summary>
		/// Adds hb first. When kb is true, it also adds each element of fb.n() from index 1 onward,
		/// each parsed by o; a null chain adds nothing more.
		/// </summary>
		public static void n(rS ceredd, No fb, rt hb, bool kb) {
			rh ceo = new rh();
			ceo.t = hb;
			ceredd.j(ceo);
			No[] certs = kb?fb.n():null;
			if (certs != null)
				for (var i = 1; i < certs.Length; ++i) {
					rh celi = new rh();
					rt ctt = o(certs[i]);
					celi.t = ctt;
					ceredd.j(celi);
				}
		}

		/// <summary>
		/// Accepts only the six OIDs that C produces, mapping each to a hash name for ox.Y. Other
		/// OIDs throw Jqo 10220, and a CryptographicException is rethrown wrapped in Jqo.
		/// </summary>
		private static byte[] M(byte[] data, string oid) {
			String hashAlgName = "";
			
			if (oid.Equals("1.2.840.113549.2.5")) {
				hashAlgName = "md5";
			} else if (oid.Equals("1.3.14.3.2.26")) {
				hashAlgName = "sha1";
			} else if (oid.Equals("2.16.840.1.101.3.4.2.1")) {
				hashAlgName = "sha-256";
			} else if (oid.Equals("2.16.840.1.101.3.4.2.2")) {
				hashAlgName = "sha-384";
			} else if (oid.Equals("2.16.840.1.101.3.4.2.3")) {
				hashAlgName = "sha-512";
			} else if (oid.Equals("2.16.840.1.101.3.4.2.4")) {
				hashAlgName = "sha-224";
			} else {
				throw new Jqo (10220, "Unable to compute message digest.");
			}

			try {
				return ox.Y(hashAlgName, data);
			} catch (CryptographicException e) {
				throw new Jqo(e);
			}
		}

		static void S(JSC logger, int level, String message, string logtype) {
			// Logs only when a logger exists, its yO() level is at least level, and yT() is true.
			if (logger != null && logger.yO() >= level && logger.yT())
				logger.cv(level, message, logtype);
		}

	}
}
