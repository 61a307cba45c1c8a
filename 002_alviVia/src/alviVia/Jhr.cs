/*
 * Runs an incoming message through up to four layers, each peeled off in turn: decryption,
 * compression outside the signature, signature verification, and compression inside the signature.
 * The last stage removes any Base64 or quoted-printable transfer encoding and writes the result to
 * the output. Data enters either pushed chunk by chunk (Y or R, with Nc supplying the outer
 * headers) or pulled from a JaJ stream together with the outer headers (C or its async twin Y).
 * Each layer's helper (Jho, Jhq, JSM) is created only once its headers are detected. Creating a
 * helper clears currentHeaders so that ExtractHeaders can collect the headers of the next inner
 * part. The setters must be called before the first data arrives, because helpers copy options
 * only when they are built. Results such as digests, algorithms and certificates are meaningful
 * only after the finishing sequence has run.
 */
using System;
using System.IO;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using bytearray = System.Byte[];

namespace alviVia
{
	/// <summary>
	/// Each pipeline step exists twice, once synchronous and once async, and the two copies mirror
	/// each other line for line, so any change to one must be repeated in its twin.
	/// </summary>
	internal sealed class Jhr
		: Md, JSS
	{
		#region Constructors

		/// <summary>
		/// Defaults: no content-type sniffing from headers, and neither encryption nor a signature
		/// is required.
		/// </summary>
		internal Jhr(JSf owner, Object context, JaJ output)
			: this(owner, context, output, false, false, false)
		{
		}
		internal Jhr(JSf owner, Object context, JaJ output, bool detect)
			: this(owner, context, output, detect, false, false)
		{
		}
		/// <summary>
		/// With detect set, layers are also recognised from header text. The two required flags
		/// make processing throw error 773 when the matching layer is absent.
		/// </summary>
		internal Jhr(JSf owner, Object context, JaJ output, bool detect, bool encryptionRequired, bool signatureRequired)
			: base(context)
		{
			this.owner = owner;
			this.output = output;
			detectFromHeaders = detect;
			requireEncryption = encryptionRequired;
			requireSignature = signatureRequired;
		}

		#endregion

		#region Property Settings

		/// <summary>
		/// Takes a comma-separated list of allowed signature algorithms, which
		/// CheckSignatureAlgorithm tests once verification has finished.
		/// </summary>
		public void Y(String value)
		{
			requiredSignatureAlgorithms = value;
		}

		/// <summary>
		/// Passed into the JSM constructor when the verifier is created, so it has no effect once
		/// signed data has started flowing.
		/// </summary>
		public void R(bool value)
		{
			verifyFlag = value;
		}

		#endregion

		#region Private fields

		private bool detectFromHeaders = false;
		/// <summary>
		/// Selects the hash that InitMicHash creates: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5
		/// sha-384, 6 sha-512. With 0 or any other value micHash stays null and every MIC hashing
		/// call does nothing.
		/// </summary>
		private int micAlgorithm = 0;
		private bool isCompressed = false;
		/// <summary>
		/// True when the compressed layer was found beneath the signature (in bh) rather than above
		/// it (in bx). It decides which stage feeds the decompressor and whether the decompressor
		/// finishes before or after the verifier.
		/// </summary>
		private bool compressedInsideSignature = false;
		private bool outputOption = true;
		private bool isEncrypted = false;
		/// <summary>
		/// There is one flag per layer. MarkHeadersFound sets the first one still pending, in the
		/// order encrypted, outer compressed, signed, then the remaining decompressed case.
		/// </summary>
		private bool decompressedHeadersFound = false;
		private bool decryptedHeadersFound = false;
		private bool verifiedHeadersFound = false;
		private bool micHeadersHashed = false;
		private bool extraOption = true;
		/// <summary>
		/// When set, As wraps the output in a JhS on the first write and then clears the flag.
		/// While it is set, transfer decoding is also suppressed.
		/// </summary>
		private bool wrapOutput = false;
		private bool requireEncryption = false;
		private bool requireSignature = false;
		private bool isSigned = false;
		private bool decryptorOption = true;
		private bool decryptorResultFlag = false;
		private bool assumeCompressed = false;
		private bool verifierOption1 = false;
		private bool verifierOption2 = false;
		/// <summary>
		/// Holds the result of FinishMicHash for unsigned messages, or the verifier's digest for
		/// signed ones. It starts as an empty array, so k and g return processed empty data when
		/// nothing was hashed.
		/// </summary>
		private byte[] micDigest = new Byte[0];
		private String rawHeaders = "";
		private String compressedHeaders = "";
		/// <summary>
		/// Headers of the part currently being parsed. The field is reset to empty whenever a new
		/// layer starts, so that ExtractHeaders fills it with that layer's inner headers.
		/// </summary>
		private String currentHeaders = "";
		private String encryptedHeaders = "";
		private String decryptionAlgorithm = "";
		private String decryptionDetail = "";
		private String outputTarget = "";
		private String recipientCert = "";
		private String recipientCertFile = "";
		private String signatureAlgorithm = "";
		private String signerDetail = "";
		private String signedHeaders = "";
		private String signatureDetail = "";
		private String verifierDetail = "";
		/// <summary>
		/// Collects bytes across calls until the end of a header block is found. It is set back to
		/// null after each header search completes.
		/// </summary>
		private Jqz headerBuffer = null;
		private bool handleChunked = false;
		private bool decodeTransferEncoding = true;
		private JaJ output = null;
		private No certificate = null;
		private Joi signerCerts = null;
		private No rolloverCert = null;
		private Joi verifiedCerts = null;
		private ox micHash = null;
		private Jho decryptor = null;
		private Jhq decompressor = null;
		private JSM verifier = null;
		/// <summary>
		/// Acts once: the Base64 decision is made from the headers seen on the first call to reach
		/// As, and never again.
		/// </summary>
		private bool checkBase64 = true;
		private Jhz base64Decoder = null;
		private bool checkQuotedPrintable = true;
		private JSg qpDecoder = null;
		private bool verifierOption3 = false;
		private bool decryptorOption2 = false;
		private bool verifierOption4 = false;
		private JSC logger = null;
		private int outputMode = 0;
		private int decryptorResultCode = 0;
		private JSf owner = null;
		private JaJ verifierOutput = null;
		private bool verifyFlag = false;
		private String requiredSignatureAlgorithms = "";

		#endregion

		#region Public methods

		/// <summary>
		/// k and g are complements selected by micAlgorithm. When a MIC algorithm is set, k yields
		/// the digest and g yields an empty array; when micAlgorithm is 0 the results swap.
		/// </summary>
		public byte[] k()
		{
			return micAlgorithm != 0 ? JqY.Qy(micDigest,false) : new byte[0];
		}

		public byte[] g()
		{
			return micAlgorithm == 0 ? JqY.Qy(micDigest,false) : new byte[0];
		}

		public void X(int value)
		{
			micAlgorithm = value;
		}

		/// <summary>
		/// When no decryptor exists yet, the certificate is only stored and is handed over when the
		/// decryptor is built. When one already exists, a non-null certificate must pass Yb or the
		/// call throws 10222. A null value is stored without any check.
		/// </summary>
		public void B(No value)
		{
			certificate = value; if (decryptor!=null && value!=null)
			{
				if (!value.Yb()) throw new Jqo(10222,"No digital id was specified.");
				decryptor.Y(value);
			}
		}

		public void a(No value)
		{
			rolloverCert = value;
		}

		/// <summary>
		/// Headers of the compressed layer, captured from currentHeaders just before the
		/// decompressor was created.
		/// </summary>
		public String R()
		{
			return compressedHeaders;
		}

		/// <summary>
		/// q, C, o and S read their values from the output only after it has been wrapped in a JhS
		/// (see wrapOutput). Before that they return null or an empty string.
		/// </summary>
		public byte[] q()
		{
			if (output is JhS)
					return ((JhS)output).j();
				else
					return null;
		}

		public String C()
		{
			if (output is JhS)
					return ((JhS)output).D();
				else
					return "";
		}

		public String o()
		{
			if (output is JhS)
					return ((JhS)output).t();
				else
			    	return "";
		}

		public String S()
		{
			if (output is JhS)
					return ((JhS)output).S();
				else
					return "";
		}

		public void w(bool value)
		{
			outputOption = value;
		}

		public void u(String value)
		{
			outputTarget = value;
		}

		public void P(JSC value)
		{
			logger = value;
		}

		public void H(bool value)
		{
			isEncrypted = value;
		}

		public void D(bool value)
		{
			assumeCompressed = value;
		}

		public void j(bool value)
		{
			verifierOption1 = value;
		}

		public void S(bool value)
		{
			verifierOption2 = value;
		}

		public String i()
		{
			return encryptedHeaders;
		}

		public String a()
		{
			return decryptionAlgorithm;
		}

		/// <summary>
		/// Turns a symmetric cipher OID into a short name. The RC2 OID is named only when the key
		/// size is 40, 64 or 128; for example, ("1.2.840.113549.3.2", 56) falls through and returns
		/// the OID in upper case.
		/// </summary>
		public static String S(String oid, int keySize)
		{
			oid = oid.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			if (oid.Equals("1.2.840.113549.3.2") && keySize == 40) return "RC2CBC40";
			else
				if (oid.Equals("1.2.840.113549.3.2") && keySize == 64) return "RC2CBC64";
			else
					if (oid.Equals("1.2.840.113549.3.2") && keySize == 128) return "RC2CBC128";
			else
						if (oid.Equals("2.16.840.1.101.3.4.1.2")) return "AESCBC128";
			else
							if (oid.Equals("2.16.840.1.101.3.4.1.22")) return "AESCBC192";
			else
								if (oid.Equals("2.16.840.1.101.3.4.1.42")) return "AESCBC256";
			else
									if (oid.Equals("1.2.840.113549.3.7")) return "3DES";
			else
										if (oid.Equals("1.3.14.3.2.7")) return "DES";
			else
											return oid;
		}

		public String u()
		{
			return decryptionDetail;
		}

		public String n()
		{
			return currentHeaders;
		}

		public void o(bool value)
		{
			extraOption = value;
		}

		public void k(bool value)
		{
			wrapOutput = value;
		}

		public void F(String value)
		{
			recipientCert = value;
		}

		public void E(String value)
		{
			recipientCertFile = value;
		}

		public String F()
		{
			return signedHeaders;
		}

		public String w()
		{
			return signatureDetail;
		}

		public void C(bool value)
		{
			isSigned = value;
		}

		/// <summary>
		/// Returns null until a verifier has been created.
		/// </summary>
		public No L()
		{
			return verifier != null ? verifier.a() : null;
		}

		/// <summary>
		/// Replaces the signer certificate list. A verifier that already exists gets the new list
		/// at once; one created later receives it through its constructor.
		/// </summary>
		public void z(Joi value)
		{
			signerCerts = value; if (verifier != null)
			{
				verifier.a(value);
			}
		}

		/// <summary>
		/// Appends one certificate, creating the list on first use, then reapplies the list through
		/// z so that a live verifier also sees the addition.
		/// </summary>
		public void RY(No value)
		{
			if (signerCerts == null) signerCerts = new Joi();
			signerCerts.Add(value);
			z(signerCerts);
		}

		public String gk()
		{
			return signatureAlgorithm;
		}

		public String gg()
		{
			return signerDetail;
		}

		public Joi gp()
		{
			return verifiedCerts;
		}

		public void RR(bool value)
		{
			verifierOption3 = value;
		}

		public void RG(bool value)
		{
			decryptorOption2 = value;
		}

		public void RX(bool value)
		{
			verifierOption4 = value;
		}

		public void RB(int value)
		{
			outputMode = value;
		}

		public void Ra(bool value)
		{
			decryptorOption = value;
		}

		public bool gb()
		{
			return decryptorResultFlag;
		}

		public void Rm(bool value)
		{
			handleChunked = value;
		}

		public void Rw(bool value)
		{
			decodeTransferEncoding = value;
		}

		/// <summary>
		/// Push-mode entry point. Non-final chunks go to the decryptor when isEncrypted is set (via
		/// H, since no headers are inspected here), and otherwise to bx. The call with isFinal set
		/// processes none of its own data; it only runs the finishing sequence.
		/// </summary>
		public void Y(byte[] data, int offset, int count, bool isFinal)
		{
			if (!isFinal)
			{
				if (isEncrypted)
				{
					if (decryptor==null)
					{
						decryptor = new Jho(owner, this, certificate, recipientCert, recipientCertFile);
						decryptor.R(decryptorOption);
						decryptor.X(decryptorOption2);
						decryptor.B(logger);
						if (rolloverCert!=null) decryptor.Y(rolloverCert);
						LogText(".input","==Decryptor==\r\n   Cert         : "+(certificate==null?"Null":("Issuer("+certificate.YQ()+") SeriNum("+certificate.oc()+") Subject("+certificate.YE()+")"))+"\r\n   RecipientCert: "+recipientCert+"\r\n   RecipCertFile: "+recipientCertFile+"\r\n   RolloverCert : "+(rolloverCert==null?"Null":("Issuer("+rolloverCert.YQ()+") SeriNum("+rolloverCert.oc()+") Subject("+rolloverCert.YE()+")")));
						// Clearing the headers lets the next ExtractHeaders in bx collect the
						// decrypted part's headers. InitMicHash restarts the digest so that it
						// covers only the inner content.
						currentHeaders = "";
						InitMicHash();
					}
					decryptor.S(data, offset, count);
				} else
				{
					// Unencrypted data with encryption required is rejected on every non-final
					// chunk, before anything is passed downstream.
					if (requireEncryption)
					{
						String message = ("Encryption was expected, and an unencrypted message was received.");
						throw new Jqo(773,message);
					} else
					{
						bx(data,offset,count,isFinal);
					}
				}
			}

			// Layers finish from the outside in: the decryptor, then a decompressor sitting above
			// the signature, then the verifier, then a decompressor inside the signature, and
			// finally the MIC hash and the output.
			if (isFinal)
			{
				if (decryptor!=null)
				{
					LogText(".debug","\r\n===Start decryptor.finish()===\r\n");
					decryptor.Nl();
					LogText(".debug","\r\n===End decryptor.finish()===\r\n");
					LogInfo(logger,1,"Finished decrypting");
					// These results are copied only after the decryptor has finished. The flag
					// becomes readable through gb.
					decryptionAlgorithm = decryptor.NA();
					decryptionDetail = decryptor.NW();
					decryptorResultFlag = decryptor.NQ();
					decryptorResultCode = decryptor.NK();
				}
		
				if (!compressedInsideSignature && decompressor != null)
				{
					decompressor.P();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (verifier != null)
				{
					verifier.B();
					LogInfo(logger,1,"Finished verifying");
					signatureAlgorithm = verifier.k();
					verifiedCerts = verifier.S();
					// For signed messages, FinishMicHash is skipped below, so the verifier's
					// digest becomes the final micDigest.
					micDigest = verifier.M();
					signatureDetail = verifier.q();
					signerDetail = verifier.g();
					verifierDetail = verifier.E();
					// Runs only after signatureAlgorithm has been set from the verifier, since
					// that is the value the check compares against.
					if (!JqY.bL(requiredSignatureAlgorithms)) { CheckSignatureAlgorithm(); }
				}

				if ((compressedInsideSignature && decompressor != null))
				{
					decompressor.P();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (!isSigned) { FinishMicHash(); }
				Jor.B(bT());

				// An IOException raised while finishing the output is rethrown as error 304, with
				// the original message included.
				if (output != null)
				{
					try
					{
						output.QT();
					} catch (System.IO.IOException ex)
					{
						throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
					}
				}
			}
		} 

		/// <summary>
		/// Async twin of Y. It awaits the decryptor's NN, the decompressor's B, the verifier's aM
		/// and the output's t instead of their synchronous counterparts.
		/// </summary>
		public async System.Threading.Tasks.Task R(byte[] data, int offset, int count, bool isFinal)
		{
			if (!isFinal)
			{
				if (isEncrypted)
				{
					if (decryptor==null)
					{
						decryptor = new Jho(owner, this, certificate, recipientCert, recipientCertFile);
						decryptor.R(decryptorOption);
						decryptor.X(decryptorOption2);
						decryptor.B(logger);
						if (rolloverCert!=null) decryptor.Y(rolloverCert);
						LogText(".input","==Decryptor==\r\n   Cert         : "+(certificate==null?"Null":("Issuer("+certificate.YQ()+") SeriNum("+certificate.oc()+") Subject("+certificate.YE()+")"))+"\r\n   RecipientCert: "+recipientCert+"\r\n   RecipCertFile: "+recipientCertFile+"\r\n   RolloverCert : "+(rolloverCert==null?"Null":("Issuer("+rolloverCert.YQ()+") SeriNum("+rolloverCert.oc()+") Subject("+rolloverCert.YE()+")")));
						currentHeaders = "";
						InitMicHash();
					}
					decryptor.S(data, offset, count);
				} else
				{
					if (requireEncryption)
					{
						String message = ("Encryption was expected, and an unencrypted message was received.");
						throw new Jqo(773,message);
					} else
					{
						await bf(data,offset,count,isFinal);
					}
				}
			}

			if (isFinal)
			{
				if (decryptor!=null)
				{
					LogText(".debug","\r\n===Start decryptor.finish()===\r\n");
					await decryptor.NN();
					LogText(".debug","\r\n===End decryptor.finish()===\r\n");
					LogInfo(logger,1,"Finished decrypting");
					decryptionAlgorithm = decryptor.NA();
					decryptionDetail = decryptor.NW();
					decryptorResultFlag = decryptor.NQ();
					decryptorResultCode = decryptor.NK();
				}
		
				if (!compressedInsideSignature && decompressor != null)
				{
					await decompressor.B();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (verifier != null)
				{
					await verifier.aM();
					LogInfo(logger,1,"Finished verifying");
					signatureAlgorithm = verifier.k();
					verifiedCerts = verifier.S();
					micDigest = verifier.M();
					signatureDetail = verifier.q();
					signerDetail = verifier.g();
					verifierDetail = verifier.E();
					if (!JqY.bL(requiredSignatureAlgorithms)) { CheckSignatureAlgorithm(); }
				}

				if ((compressedInsideSignature && decompressor != null))
				{
					await decompressor.B();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (!isSigned) { FinishMicHash(); }
				await bT();

				if (output != null)
				{
					try
					{
						await output.t();
					} catch (System.IO.IOException ex)
					{
						throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
					}
				}
			}
		} 

		/// <summary>
		/// Pull-mode entry point. It takes the outer headers, decides whether the message is
		/// encrypted, reads the whole input stream and then runs the same finishing sequence as the
		/// push mode.
		/// </summary>
		public void C(String headers, JaJ input)
		{
			// Wrapping in JSe happens only when handleChunked is set and a line
			// "transfer-encoding: chunked" has a CRLF on both sides. A header on the very first
			// line, with no CRLF before it, is not matched.
			rawHeaders = headers; if (handleChunked && rawHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("\r\ntransfer-encoding: chunked\r\n"))
			{
				input = new JSe(input);
			}

			currentHeaders = headers;
			LogText(".input","==Headers==\r\n" + headers);

			// The message is treated as encrypted when H(true) was called, or when detection is on
			// and the headers contain both "application/pkcs7-mime" and "enveloped-data", compared
			// case-insensitively.
			if ((isEncrypted || (detectFromHeaders && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data",System.StringComparison.Ordinal)!=-1)))
			{
				LogInfo(logger,1,"Beginning decryption");
				// Keeps the outer headers for i(). Clearing currentHeaders afterwards makes bx
				// collect the decrypted headers.
				encryptedHeaders = currentHeaders;
				isEncrypted = true;
				decryptor = new Jho(owner, this, certificate, recipientCert, recipientCertFile);
				decryptor.R(decryptorOption);
				decryptor.X(decryptorOption2);
				decryptor.B(logger);
				if (rolloverCert!=null) decryptor.Y(rolloverCert);
				LogText(".input","==Decryptor==\r\n   Cert         : "+(certificate==null?"Null":("Issuer("+certificate.YQ()+") SeriNum("+certificate.oc()+") Subject("+certificate.YE()+")"))+"\r\n   RecipientCert: "+recipientCert+"\r\n   RecipCertFile: "+recipientCertFile+"\r\n   RolloverCert : "+(rolloverCert==null?"Null":("Issuer("+rolloverCert.YQ()+") SeriNum("+rolloverCert.oc()+") Subject("+rolloverCert.YE()+")")));
				currentHeaders = "";
				InitMicHash();
			} else
			{
				// A missing encryption layer is rejected before any content is read.
				if (requireEncryption)
				{
					String message = ("Encryption was expected, and an unencrypted message was received.");
					throw new Jqo(773,message);
				}
			}                

			LogText(".input","\r\n\r\n==Input Content==\r\n");
			int read = 0;
			// A single 262144-byte buffer is reused for every read. Only the first read bytes of
			// each fill are passed on.
			byte[] buffer = new byte[(262144)];
			try
			{
				while ((read = input.Wd(buffer)) > 0)
				{
					LogData(".input",buffer,0,read);
					LogText(".debug","\r\n===Read " + read.ToString() + " bytes===\r\n");
					LogData(".debug",buffer,0,read);
					// Once a decryptor exists, every chunk goes to it. Otherwise chunks go to bx
					// with isFinal false, so later header searches can only end on the 4096-byte
					// limit or on finding the marker.
					if (decryptor != null)
					{
						decryptor.S(buffer, 0, read);
					} else
					{
						bx(buffer, 0, read, false);
					}
					D(0);
				}
				if (decryptor!=null)
				{
					LogText(".debug","\r\n===Start decryptor.finish()===\r\n");
					decryptor.Nl();
					LogText(".debug","\r\n===End decryptor.finish()===\r\n");
					LogInfo(logger,1,"Finished decrypting");
					decryptionAlgorithm = decryptor.NA();
					decryptionDetail = decryptor.NW();
					decryptorResultFlag = decryptor.NQ();
					decryptorResultCode = decryptor.NK();
				}
		
				if (!compressedInsideSignature && decompressor != null)
				{
					decompressor.P();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (verifier != null)
				{
					verifier.B();
					LogInfo(logger,1,"Finished verifying");
					signatureAlgorithm = verifier.k();
					verifiedCerts = verifier.S();
					micDigest = verifier.M();
					signatureDetail = verifier.q();
					signerDetail = verifier.g();
					verifierDetail = verifier.E();
					if (!JqY.bL(requiredSignatureAlgorithms)) { CheckSignatureAlgorithm(); }
				}

				if ((compressedInsideSignature && decompressor != null))
				{
					decompressor.P();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (!isSigned) { FinishMicHash(); }
				Jor.B(bT());

				if (output != null)
				{
					try
					{
						output.QT();
					} catch (System.IO.IOException ex)
					{
						throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
					}
				}
			} catch (System.IO.IOException readError)
			{
				if (JqY.bL(readError.Message))
				{
					throw new Jqo(readError,readError.ToString());
				} else
				{
					throw new Jqo(readError);
				}
			}
		} 

		/// <summary>
		/// Async twin of C. It reads with WG, passes chunks on through bf and finishes by awaiting
		/// each helper.
		/// </summary>
		public async System.Threading.Tasks.Task Y(String headers, JaJ input)
		{
			rawHeaders = headers; if (handleChunked && rawHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("\r\ntransfer-encoding: chunked\r\n"))
			{
				input = new JSe(input);
			}

			currentHeaders = headers;
			LogText(".input","==Headers==\r\n" + headers);

			if ((isEncrypted || (detectFromHeaders && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("enveloped-data",System.StringComparison.Ordinal)!=-1)))
			{
				LogInfo(logger,1,"Beginning decryption");
				encryptedHeaders = currentHeaders;
				isEncrypted = true;
				decryptor = new Jho(owner, this, certificate, recipientCert, recipientCertFile);
				decryptor.R(decryptorOption);
				decryptor.X(decryptorOption2);
				decryptor.B(logger);
				if (rolloverCert!=null) decryptor.Y(rolloverCert);
				LogText(".input","==Decryptor==\r\n   Cert         : "+(certificate==null?"Null":("Issuer("+certificate.YQ()+") SeriNum("+certificate.oc()+") Subject("+certificate.YE()+")"))+"\r\n   RecipientCert: "+recipientCert+"\r\n   RecipCertFile: "+recipientCertFile+"\r\n   RolloverCert : "+(rolloverCert==null?"Null":("Issuer("+rolloverCert.YQ()+") SeriNum("+rolloverCert.oc()+") Subject("+rolloverCert.YE()+")")));
				currentHeaders = "";
				InitMicHash();
			} else
			{
				if (requireEncryption)
				{
					String message = ("Encryption was expected, and an unencrypted message was received.");
					throw new Jqo(773,message);
				}
			}                

			LogText(".input","\r\n\r\n==Input Content==\r\n");
			int read = 0;
			byte[] buffer = new byte[(262144)];
			try
			{
				while ((read = await input.WG(buffer)) > 0)
				{
					LogData(".input",buffer,0,read);
					LogText(".debug","\r\n===Read " + read.ToString() + " bytes===\r\n");
					LogData(".debug",buffer,0,read);
					if (decryptor != null)
					{
						decryptor.S(buffer, 0, read);
					} else
					{
						await bf(buffer, 0, read, false);
					}
					await cT(0);
				}
				if (decryptor!=null)
				{
					LogText(".debug","\r\n===Start decryptor.finish()===\r\n");
					await decryptor.NN();
					LogText(".debug","\r\n===End decryptor.finish()===\r\n");
					LogInfo(logger,1,"Finished decrypting");
					decryptionAlgorithm = decryptor.NA();
					decryptionDetail = decryptor.NW();
					decryptorResultFlag = decryptor.NQ();
					decryptorResultCode = decryptor.NK();
				}
		
				if (!compressedInsideSignature && decompressor != null)
				{
					await decompressor.B();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (verifier != null)
				{
					await verifier.aM();
					LogInfo(logger,1,"Finished verifying");
					signatureAlgorithm = verifier.k();
					verifiedCerts = verifier.S();
					micDigest = verifier.M();
					signatureDetail = verifier.q();
					signerDetail = verifier.g();
					verifierDetail = verifier.E();
					if (!JqY.bL(requiredSignatureAlgorithms)) { CheckSignatureAlgorithm(); }
				}

				if ((compressedInsideSignature && decompressor != null))
				{
					await decompressor.B();
					LogInfo(logger,1,"Finished decompressing");
				}

				if (!isSigned) { FinishMicHash(); }
				await bT();

				if (output != null)
				{
					try
					{
						await output.t();
					} catch (System.IO.IOException ex)
					{
						throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
					}
				}
			} catch (System.IO.IOException readError)
			{
				if (JqY.bL(readError.Message))
				{
					throw new Jqo(readError,readError.ToString());
				} else
				{
					throw new Jqo(readError);
				}
			}
		} 

		/// <summary>
		/// First stage after decryption. For an encrypted message it buffers data until the
		/// decrypted part's headers are complete, returning early meanwhile, and then goes on with
		/// the bytes that follow the headers.
		/// </summary>
		public void bx(byte[] data, int offset, int count, bool isFinal)
		{
			if (decryptor!=null)
			{
				// Decrypted bytes are logged only when a decryptor exists, that is, only when this
				// data came out of decryption.
				LogData(".decrypt",data,offset,count);
			}
			if (isEncrypted && !decryptedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decryptedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,2,"FoundDecryptedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			}       

			// Compression above the signature is looked for only while neither a decompressor nor
			// a verifier exists. It is detected by "application/pkcs7-mime" together with
			// "compressed-data", or by assumeCompressed when no headers were recovered.
			if (decompressor==null && verifier==null)
			{
				if ((currentHeaders.Length == 0 && assumeCompressed) || (((currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data",System.StringComparison.Ordinal)!=-1)))) 
				{						
					compressedHeaders = currentHeaders;
					isCompressed = true;
					// Set to false here because this layer sits above any signature, so the
					// decompressor is finished before the verifier.
					compressedInsideSignature = false;
					decompressor = new Jhq(this, currentHeaders, compressedInsideSignature);
					currentHeaders = "";
					InitMicHash();
					LogInfo(logger,1,"Beginning decompression");
				}
			}

			// Once the outer decompressor exists it takes every following chunk; otherwise data
			// goes straight to bJ.
			if (!compressedInsideSignature && decompressor != null)
			{
				decompressor.j(data, offset, count);
			} else
			{
				bJ(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Async twin of bx, passing data on to bp.
		/// </summary>
		public async System.Threading.Tasks.Task bf(byte[] data, int offset, int count, bool isFinal)
		{
			if (decryptor!=null)
			{
				LogData(".decrypt",data,offset,count);
			}
			if (isEncrypted && !decryptedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decryptedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,2,"FoundDecryptedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			}       

			if (decompressor==null && verifier==null)
			{
				if ((currentHeaders.Length == 0 && assumeCompressed) || (((currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data",System.StringComparison.Ordinal)!=-1)))) 
				{						
					compressedHeaders = currentHeaders;
					isCompressed = true;
					compressedInsideSignature = false;
					decompressor = new Jhq(this, currentHeaders, compressedInsideSignature);
					currentHeaders = "";
					InitMicHash();
					LogInfo(logger,1,"Beginning decompression");
				}
			}

			if (!compressedInsideSignature && decompressor != null)
			{
				decompressor.j(data, offset, count);
			} else
			{
				await bp(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Stage after outer decompression. It first collects the decompressed part's headers in
		/// the same way bx does for decrypted ones.
		/// </summary>
		public void bJ(byte[] data, int offset, int count, bool isFinal)
		{
			if (!compressedInsideSignature && decompressor != null)
			{
				LogData(".decompress",data,offset,count);
			}
			if (isCompressed && !compressedInsideSignature & !decompressedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decompressedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,1,"FoundDecompressedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			}          

			if (verifier==null)
			{
				// The message is treated as signed when C(true) was called, or when detection is
				// on and the headers contain "multipart/signed" or "signed-data". Otherwise a
				// required signature raises error 773.
				if (isSigned || (detectFromHeaders && (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed",System.StringComparison.Ordinal)!=-1 || currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-data",System.StringComparison.Ordinal)!=-1)))
				{
					LogInfo(logger,1,"Beginning verification");
					signedHeaders = currentHeaders;
					isSigned = true;
					// Options are copied into the verifier right after it is constructed, so the
					// related setters must be called before the first signed data arrives.
					// Clearing the headers lets bh collect the signed content's headers.
					verifier = new JSM(owner, this, signerCerts, currentHeaders, verifyFlag);
					verifier.o(verifierOption3);
					verifier.w(verifierOption4);
					verifier.n(verifierOutput);
					verifier.S(logger);
					verifier.B(verifierOption1);
					verifier.Y(verifierOption2);
					currentHeaders = "";
				} else
				{
					if (requireSignature)
					{
						String message = ("A signature was expected and not provided.");
						throw new Jqo(773,message);
					}
				}
			}

			// Once the verifier exists it takes all data; otherwise data goes directly to bh.
			if (verifier != null)
			{
				verifier.E(data, offset, count);
			} else
			{
				bh(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Async twin of bJ, awaiting the verifier's X or passing data on to bZ.
		/// </summary>
		public async System.Threading.Tasks.Task bp(byte[] data, int offset, int count, bool isFinal)
		{
			if (!compressedInsideSignature && decompressor != null)
			{
				LogData(".decompress",data,offset,count);
			}
			if (isCompressed && !compressedInsideSignature & !decompressedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decompressedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,1,"FoundDecompressedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			}          

			if (verifier==null)
			{
				if (isSigned || (detectFromHeaders && (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("multipart/signed",System.StringComparison.Ordinal)!=-1 || currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("signed-data",System.StringComparison.Ordinal)!=-1)))
				{
					LogInfo(logger,1,"Beginning verification");
					signedHeaders = currentHeaders;
					isSigned = true;
					verifier = new JSM(owner, this, signerCerts, currentHeaders, verifyFlag);
					verifier.o(verifierOption3);
					verifier.w(verifierOption4);
					verifier.n(verifierOutput);
					verifier.S(logger);
					verifier.B(verifierOption1);
					verifier.Y(verifierOption2);
					currentHeaders = "";
				} else
				{
					if (requireSignature)
					{
						String message = ("A signature was expected and not provided.");
						throw new Jqo(773,message);
					}
				}
			}

			if (verifier != null)
			{
				await verifier.X(data, offset, count);
			} else
			{
				await bZ(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Stage after verification. It collects the headers of the signed content, then checks
		/// whether that content is itself compressed.
		/// </summary>
		public void bh(byte[] data, int offset, int count, bool isFinal)
		{
			if (verifier != null)
			{
				LogData(".verify",data,offset,count);
			}
			if (isSigned && !verifiedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;

				if (!verifiedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,2,"FoundVerifiedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			} 

			// Unlike the outer check in bx, this one needs a verifier to exist and has no
			// assumeCompressed shortcut. Only the explicit content type triggers decompression.
			if (decompressor==null && verifier!=null)
			{
				if ((((currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data",System.StringComparison.Ordinal)!=-1)))) 
				{						
					compressedHeaders = currentHeaders;
					isCompressed = true;
					// Marking the layer as inside the signature makes the finishing sequence run
					// this decompressor after the verifier, and makes As collect its headers.
					compressedInsideSignature = true;
					decompressor = new Jhq(this, currentHeaders, compressedInsideSignature);
					currentHeaders = "";
					InitMicHash();
					LogInfo(logger,1,"Beginning decompression");
				}
			}

			if (compressedInsideSignature && decompressor != null)
			{
				decompressor.j(data, offset, count);
			} else
			{
				As(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Async twin of bh, passing data on to Ac.
		/// </summary>
		public async System.Threading.Tasks.Task bZ(byte[] data, int offset, int count, bool isFinal)
		{
			if (verifier != null)
			{
				LogData(".verify",data,offset,count);
			}
			if (isSigned && !verifiedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;

				if (!verifiedHeadersFound)
				{
					return;
				}

				if (!JqY.bL(currentHeaders)) LogInfo(logger,2,"FoundVerifiedHeaders: \r\n-----\r\n" + currentHeaders + "\r\n-----");
			} 

			if (decompressor==null && verifier!=null)
			{
				if ((((currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime",System.StringComparison.Ordinal)!=-1 && currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).IndexOf("compressed-data",System.StringComparison.Ordinal)!=-1)))) 
				{						
					compressedHeaders = currentHeaders;
					isCompressed = true;
					compressedInsideSignature = true;
					decompressor = new Jhq(this, currentHeaders, compressedInsideSignature);
					currentHeaders = "";
					InitMicHash();
					LogInfo(logger,1,"Beginning decompression");
				}
			}

			if (compressedInsideSignature && decompressor != null)
			{
				decompressor.j(data, offset, count);
			} else
			{
				await Ac(data,offset,count,isFinal);
			}
		}

		/// <summary>
		/// Final stage: hashes the MIC for unsigned messages, removes transfer encoding and writes
		/// to the output.
		/// </summary>
		public void As(byte[] data, int offset, int count, bool isFinal)
		{
			if (compressedInsideSignature && decompressor != null)
			{
				LogData(".decompress",data,offset,count);
			}
			// Collects the headers of content that was decompressed inside the signature.
			// MarkHeadersFound's last branch is the one that ends this wait.
			if (compressedInsideSignature && !decompressedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decompressedHeadersFound)
				{
					return;
				}
			}

			// On the first call the current headers plus a blank line are hashed, then every data
			// slice follows. The slice is normalised to offset 0 before hashing, so the offset and
			// count used later still match.
			if (!isSigned && micAlgorithm != 0)
			{
				if (!micHeadersHashed)
				{
					HashMicBytes(JqY.UF(currentHeaders + "\r\n\r\n"));
					micHeadersHashed = true;
				}
				data = JqY.S(data,offset,count);
				offset = 0;
				count = data.Length;
				HashMicData(data,offset,count);
			}

			// wrapOutput is tested before it is cleared below in the same call. As a result,
			// output that will be wrapped is never Base64- or quoted-printable-decoded.
			if (checkBase64)
			{
				if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") && !wrapOutput && decodeTransferEncoding)
				{
					base64Decoder = new Jhz();
					LogInfo(logger,2,"The encapsulated message is Base64 encoded");
				}
				checkBase64 = false;
			}

			if (base64Decoder != null)
			{
				data = base64Decoder.E(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			// Both decoders are chosen from the same headers. If both match, Base64 decoding runs
			// first and its result then goes through quoted-printable decoding.
			if (checkQuotedPrintable)
			{
				if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") && !wrapOutput && decodeTransferEncoding)
				{
					qpDecoder = new JSg();
					LogInfo(logger,2,"The encapsulated message is quoted-printable encoded");
				}
				checkQuotedPrintable = false;
			}

			if (qpDecoder != null)
			{
				data = qpDecoder.E(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			// The wrap happens once. The new JhS receives the current and raw headers, the target,
			// the mode and the previous output, plus a ".dat" log stream when a logger is set.
			if (wrapOutput)
			{
				wrapOutput = false;
				JaJ logOutput = logger != null ? new JSJ(null,logger,(".dat")) : null;
				output = new JhS(outputTarget, currentHeaders, outputOption, logOutput, output, owner, rawHeaders, outputMode);
			}

			// The output is used here without a null check, so one must have been supplied to the
			// constructor or created by the wrap above.
			try
			{
				output.O(data,offset,count);
			} catch (System.IO.IOException ex)
			{
				throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
			}
		}

		/// <summary>
		/// Async twin of As, writing through the output's Al.
		/// </summary>
		public async System.Threading.Tasks.Task Ac(byte[] data, int offset, int count, bool isFinal)
		{
			if (compressedInsideSignature && decompressor != null)
			{
				LogData(".decompress",data,offset,count);
			}
			if (compressedInsideSignature && !decompressedHeadersFound)
			{
				data = ExtractHeaders(data,offset,count,isFinal);
				offset = 0;
				count = data.Length;
				if (!decompressedHeadersFound)
				{
					return;
				}
			}

			if (!isSigned && micAlgorithm != 0)
			{
				if (!micHeadersHashed)
				{
					HashMicBytes(JqY.UF(currentHeaders + "\r\n\r\n"));
					micHeadersHashed = true;
				}
				data = JqY.S(data,offset,count);
				offset = 0;
				count = data.Length;
				HashMicData(data,offset,count);
			}

			if (checkBase64)
			{
				if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") && !wrapOutput && decodeTransferEncoding)
				{
					base64Decoder = new Jhz();
					LogInfo(logger,2,"The encapsulated message is Base64 encoded");
				}
				checkBase64 = false;
			}

			if (base64Decoder != null)
			{
				data = base64Decoder.E(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			if (checkQuotedPrintable)
			{
				if (currentHeaders.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") && !wrapOutput && decodeTransferEncoding)
				{
					qpDecoder = new JSg();
					LogInfo(logger,2,"The encapsulated message is quoted-printable encoded");
				}
				checkQuotedPrintable = false;
			}

			if (qpDecoder != null)
			{
				data = qpDecoder.E(data, offset, count);
				offset = 0;
				count = data.Length;
			}

			if (wrapOutput)
			{
				wrapOutput = false;
				JaJ logOutput = logger != null ? new JSJ(null,logger,(".dat")) : null;
				output = new JhS(outputTarget, currentHeaders, outputOption, logOutput, output, owner, rawHeaders, outputMode);
			}

			try
			{
				await output.Al(data,offset,count);
			} catch (System.IO.IOException ex)
			{
				throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
			}
		}

		/// <summary>
		/// Calls QN on the output if there is one. IOException is rethrown as error 304, as
		/// elsewhere.
		/// </summary>
		public void gd()
		{
			if (output != null)
			{
				try
				{
					output.QN();
				} catch (System.IO.IOException ex)
				{
					throw new Jqo(304,"Error writing data (" +  Jqo.g(ex,true) + ").");
				}
			}
		}

		/// <summary>
		/// Push-mode Y takes no headers, so this setter is how the outer headers reach the
		/// detection checks in bx and bJ before data arrives.
		/// </summary>
		public void Nc(String value)
		{
			currentHeaders = value;
		}

		#endregion

		#region Private methods

		/// <summary>
		/// Called each time a new layer begins, so the digest restarts and covers only the
		/// innermost content. If no layer is ever found, micHash stays null and micDigest stays
		/// empty. MD5 is created only when JY.biq is false.
		/// </summary>
		private void InitMicHash()
		{
			try
			{
				if (micAlgorithm == 2 && !JY.biq)
				{
					micHash = new ox("md5");
				}
				if (micAlgorithm == 1)
				{
					micHash = new ox("sha1");
				}
				if (micAlgorithm == 4)
				{
					micHash = new ox("sha-256");
				}
				if (micAlgorithm == 5)
				{
					micHash = new ox("sha-384");
				}
				if (micAlgorithm == 6)
				{
					micHash = new ox("sha-512");
				}
				if (micAlgorithm == 3)
				{
					micHash = new ox("sha-224");
				}
				if (micHash != null)
				{
					micHash.j();
				}
			}
			catch (System.Exception ex)
			{
				throw new Jqo(10220,"Unknown crypto error: " + Jqo.B(ex));
			}
		}

		private void HashMicBytes(byte[] data)
		{
			if (micHash != null)
			{
				micHash.Y(data);
			}
		}

		private void HashMicData(byte[] data,int offset,int count)
		{
			if (micHash != null)
			{
				micHash.cK(data,offset,count);
			}
		}

		private void FinishMicHash()
		{
			if (micHash != null)
			{
				micDigest = micHash.w();
			}
		}

		/// <summary>
		/// Pure 7-bit input goes straight to JqY.Uj. Input with any high-bit byte is decoded with
		/// JqY.Uv and kept only if re-encoding with JqY.Up gives back the same bytes; otherwise it
		/// falls back to JqY.Uj.
		/// </summary>
		private string DecodeHeaders(byte[] data)
		{
			bool isAscii = true;
			for (int i = 0; i < data.GetUpperBound(0) + 1; ++i)
			{
				if ((data[i] & 128) != 0)
				{
					isAscii = false; break;
				}
			}

			if (!isAscii)
			{
				string decoded = JqY.Uv(data);
				byte[] encoded = JqY.Up(decoded);
				if (JqY.Qr(data,encoded))
				{
					return decoded;
				}
			}

			return JqY.Uj(data);
		}

		/// <summary>
		/// Adds the new bytes to headerBuffer and looks for JY.g. It returns an empty array while
		/// the headers are still incomplete, and otherwise returns the body bytes that followed
		/// them.
		/// </summary>
		private byte[] ExtractHeaders(byte[] data, int offset, int count, bool isFinal)
		{				
			if (headerBuffer == null) headerBuffer = new Jqz();
			headerBuffer.k(data,offset,count);

			int headerEnd = headerBuffer.z(JY.g);
			byte[] remaining = new byte[0];

			// A match at index 0 counts as no match. When the block fails the header check,
			// currentHeaders is left unchanged and all buffered bytes are returned as body.
			if (headerEnd > 0)
			{
				if ((w(headerBuffer.C(0, headerEnd), true)))
				{
					currentHeaders = DecodeHeaders(headerBuffer.C(0, headerEnd));
					// The body starts four bytes past the start of the match.
					remaining = headerBuffer.nP(headerEnd + 4);
				} else
				{
					remaining = headerBuffer.H();
				}

				headerBuffer = null;
				MarkHeadersFound();
			}
			else
			{

				// The search gives up at the end of input, or once more than 4096 bytes are
				// buffered and the text up to the first JY.bin match does not parse as headers. In
				// that case everything buffered is treated as body.
				if (isFinal || (headerBuffer.D() > 4096 && !(w(headerBuffer.H(), false))))
				{
					remaining = headerBuffer.H();
					headerBuffer = null;
					MarkHeadersFound();
				}                    

			}
		
			return remaining;
		}

		/// <summary>
		/// Marks the header search as finished for the outermost layer still waiting, in the same
		/// order the stages test these flags.
		/// </summary>
		private void MarkHeadersFound()
		{
			if (isEncrypted && !decryptedHeadersFound)
			{
				decryptedHeadersFound = true;
			} else
			{
				if (isCompressed && !compressedInsideSignature & !decompressedHeadersFound)
				{
					decompressedHeadersFound = true;
				} else
				{
					if (isSigned && !verifiedHeadersFound)
					{
						verifiedHeadersFound = true;
					} else
					{
						decompressedHeadersFound = true;
					}
				}
			}
		}


		/// <summary>
		/// Tests whether bytes form a valid header block. With complete false, only the text before
		/// the first JY.bin match is checked, and no match returns false. Unlike DecodeHeaders, a
		/// failed round trip on non-ASCII bytes returns false instead of falling back.
		/// </summary>
		public static bool w(byte[] data, bool complete)
		{
			if (!complete)
			{
				int end = Jqz.S(data,JY.bin);
				if (end < 0) return false;
				data = JqY.S(data,0,end);
			}

			bool isAscii = true;
			String text;
			for (int i = 0; i < data.GetUpperBound(0) + 1; ++i)
			{
				if ((data[i] & 128) != 0)
				{
					isAscii = false;
					break;
				}
			}

			if (!isAscii)
			{
				String decoded = JqY.Uv(data);
				byte[] encoded = JqY.Up(decoded);
				if (JqY.Qr(data,encoded))
				{
					text = decoded;
				} else
				{
					return false;
				}
			} else
			{
				text = JqY.Uj(data);
			}

			Joi headers = new Joi();
			String[] error = new String[1];
			// Ya.E fills the list and reports problems through error[0]. A parse error or an empty
			// list rejects the block.
			Ya.E(headers,text,error);
					
			if (error[0] != null || headers.Count == 0) return false;
					
					
			// Every header name is checked character by character. For example, "Content Type"
			// fails because it contains a space. Control characters, DEL and characters 0x80 to
			// 0xFF also fail, while characters above 255 pass.
			for (int h = 0; h < headers.Count; ++h)
			{
				String name = ((hw)headers[h]).n();
				for (int i = 0; i < name.Length; ++i)
				{
					char ch = name[i];
					if (ch == '\r' || ch == '\n' || ch == '\t' || ch == ' ') return false;
					if ((ch < ' ' || (ch > '~' && ch <= 255)) && ch != '\r' && ch != '\n' && ch != '\t') return false;
				}
			}
							
			return true;
		}

		/// <summary>
		/// Writes only when the target exists, its level from yO is at least the requested level,
		/// and yT is true.
		/// </summary>
		private static void LogInfo(JSC target, int level, String message)
		{
			if (target != null && target.yO() >= level && target.yT())
			{
				target.cv(level,message,"INFO");
			}
		}

		/// <summary>
		/// Text is converted with JqY.Ux and written under a name such as ".input" or ".debug",
		/// which keeps separate log streams apart.
		/// </summary>
		private void LogText(String name, String text)
		{
			if (logger != null && logger.yT())
			{
				byte[] bytes = JqY.Ux(text);
				logger.cy(name,bytes,0,bytes.Length);
			}
		}

		private void LogData(String name, byte[] data, int offset, int count)
		{
			if (logger != null && logger.yT())
			{
				logger.cy(name,data,offset,count);
			}
		}

		/// <summary>
		/// Returns false as soon as a byte is below 43 (other than space, CR, LF or tab) or above
		/// 122. The index runs from offset up to the smaller of count and 5000.
		/// </summary>
		public static bool a(byte[] data, int offset, int count)
		{
			int limit = 5000;
			if (count < 5000) { limit = count; }				
			for (int i = offset; i < limit; ++i)
			{
				if ((data[i] < 43 && data[i] != ' ' && data[i] != 13 && data[i] != 10 && data[i] != 9) || data[i] > 122)
				{
					return false;
				}
			}
			return true;
		}

		public static byte[] kwn = new Byte[] { (byte)':' };

		/// <summary>
		/// Splits the allowed list on commas and compares each entry with signatureAlgorithm after
		/// both pass through av.E. An entry that makes av.E throw is skipped. If no entry matches,
		/// error 10194 is thrown naming both values; a null split result means no check is made.
		/// </summary>
		private void CheckSignatureAlgorithm()
		{
			String[] allowed = JqY.Qp(requiredSignatureAlgorithms,",");
			if (allowed != null)
			{
				bool found = false;
				for (int i = 0; i < allowed.GetUpperBound(0) + 1; ++i)
				{
					String algorithm = allowed[i];
					try
					{
						if (JqY.KQ(av.E(algorithm),av.E(signatureAlgorithm)))
						{
							found = true; 
							break;
						}
					} catch (System.Exception)
					{
					}
				}

				if (!found)
				{
					throw new Jqo(10194,
											"The required signature algorithms are: " + requiredSignatureAlgorithms +
											" , but the signature algorithms is: " + signatureAlgorithm
											);
				}
			}
		}

		#endregion
	}
}
