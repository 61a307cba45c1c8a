/*
 * Layered processing of a signed, encrypted or compressed MIME message. Input arrives as headers
 * plus a BSi stream through w, or as chunks through S, and moves through a chain of stages: AZ
 * after decryption (eoo), Ws after decompression that precedes verification (eoq), Wc after
 * verification (eaM), and Wb after decompression that follows verification, which digests, removes
 * the transfer encoding and writes to output. Each stage object is created with this instance, and
 * each layer's own headers are collected by ReadHeaders into the shared currentHeaders before the
 * next layer is chosen. Settings other than o and uD reach a stage only when it is created, so
 * they take effect only if set before that stage starts.
 */
using System;
using System.Globalization;
using nsoftware.IPWorksEDI;
namespace alviVia {
internal sealed class eor : egJ, eaS {
	/// <summary>
	/// Ends the header block that is digested ahead of the body in Wb.
	/// </summary>
	private const string CRLF = "\r\n";
	
	
	internal eor(eaf owner, object state, BSi target) 
		: this(owner, state, target, false, false, false) {
	}
	
	internal eor(eaf owner, object state, BSi target, bool detect) 
		: this(owner, state, target, detect, false, false) {
	}
	
	/// <summary>
	/// detect lets w and Ws choose decryption or verification from the Content-Type;
	/// encryptionRequired and signatureRequired turn unprotected input into error 773.
	/// </summary>
	internal eor(eaf owner, object state, BSi target, bool detect, bool encryptionRequired, bool signatureRequired) : base(
			state) {
		this.owner = owner;
		output = target;
		autoDetect = detect;
		requireEncryption = encryptionRequired;
		requireSignature = signatureRequired;
	}
	
	public void u(string value) {
		requiredSignatureAlgorithms = value;
	}

	public void Y(bool value) {
	    verifyFlagE = value;
	}
	
	/// <summary>
	/// n and j split one value: n returns the converted micValue when micAlgorithm is set and j
	/// returns it when micAlgorithm is zero, the other one returning an empty array.
	/// </summary>
	public byte[] n() {
		return micAlgorithm != 0 ? ewa.C(micValue, false) : (new byte[0]);
	}
	
	public byte[] j() {
		return micAlgorithm == 0 ? ewa.C(micValue, false) : (new byte[0]);
	}
	
	/// <summary>
	/// micAlgorithm picks the digest in InitDigest: 1 SHA-1, 2 MD5, 3 SHA-224, 4 SHA-256, 5
	/// SHA-384, 6 SHA-512; 0 means no local digest.
	/// </summary>
	public void D(int value) {
		micAlgorithm = value;
		return;
	}
	
	/// <summary>
	/// The certificate also reaches a decryptor that already exists, which then requires value.Uv()
	/// to be true or fails with 10222.
	/// </summary>
	public void o(etP value) {
		certificate = value;
		if (decryptor != null && value != null) {
			if (!value.Uv()) {
				throw new ewr(10222, "No digital id was specified.");
			}
			
			decryptor.F(value);
		}
		
		return;
	}
	
	public void a(etP value) {
		rolloverCertificate = value;
		return;
	}
	
	public string g() {
		return compressionHeaders;
	}
	
	/// <summary>
	/// These four getters read from output only when it is an eoS, as after Wb wraps it for
	/// parseMime; otherwise they return null or an empty string.
	/// </summary>
	public byte[] F() {
		if (output is eoS) {
			return ((eoS)output).B();
		}
		else{
		   return null;
		}
	}
	
	public string E() {
		if (output is eoS) {
			return ((eoS)output).M();
		}
		else{
		   return "";
		}
	}
	
	public string w() {
		if (output is eoS) {
		    return ((eoS)output).w();
		} else {
		    return "";
		}
	}
	
	public string t() {
		if (output is eoS) {
		    return ((eoS)output).g();
		} else {
		    return "";
		}
	}

	public void M(bool value) {
		parseOutput = value;
		return;
	}
	
	public void V(string value) {
		outputTarget = value;
		return;
	}
	
	public void H(eaC value) {
		logger = value;
		return;
	}
	
	public void t(bool value) {
		decrypting = value;
		return;
	}
	
	public void n(bool value) {
		detectCompression = value;
		return;
	}
	
	public void uW(bool value) {
		verifyFlagA = value;
		return;
	}

	public void uu(bool value) {
		verifyFlagB = value;
		return;
	}
	
	public string o() {
		return encryptionHeaders;
	}
	
	public string S() {
		return decryptorResultA;
	}
	
	/// <summary>
	/// Maps a content-encryption OID and key size to a name; RC2 is named only for 40, 64 and 128
	/// bits, and any other pair returns the upper-cased OID, e.g. RC2 with 56 bits returns
	/// "1.2.840.113549.3.2".
	/// </summary>
	public static string D(string oid, int keySize) {
		oid = oid.ToUpper(CultureInfo.InvariantCulture);
		if ((oid.Equals("1.2.840.113549.3.2")) && (keySize == 40)) {
			return "RC2CBC40";
		}
		else if ((oid.Equals("1.2.840.113549.3.2")) && (keySize == 64)) {
			return "RC2CBC64";
		}
		else if ((oid.Equals("1.2.840.113549.3.2")) && (keySize == 128)) {
			return "RC2CBC128";
		}
		else if (oid.Equals("2.16.840.1.101.3.4.1.2")) {
			return "AESCBC128";
		}
		else if (oid.Equals("2.16.840.1.101.3.4.1.22")) {
			return "AESCBC192";
		}
		else if (oid.Equals("2.16.840.1.101.3.4.1.42")) {
			return "AESCBC256";
		}
		else if (oid.Equals("1.2.840.113549.3.7")) {
			return "3DES";
		}
		else if (oid.Equals("1.3.14.3.2.7")) {
			return "DES";
		}
		else {
			return oid;
		}
	}
	
	public string u() {
		return decryptorResultB;
	}
	
	public string P() {
		return currentHeaders;
	}
	
	public void uG(bool value) {
		extraOption = value;
		return;
	}
	
	public void uJ(bool value) {
		parseMime = value;
		return;
	}
	
	public void uf(string value) {
		recipientCert = value;
		return;
	}
	
	public void uQ(string value) {
		recipientCertFile = value;
		return;
	}
	
	public string M() {
		return signatureHeaders;
	}
	
	public string R() {
		return verifierResultP;
	}
	
	public void uY(bool value) {
		verifying = value;
		return;
	}
	
	public etP B() {
		if (verifier != null) {
			return verifier.o();
		}
		else{
		   return null;
		}
	}
	
	public void uD(Bha value) {
		signerCertificates = value;
		if (verifier != null) {
			verifier.B(value);
		}
		
		return;
	}
	
	/// <summary>
	/// Creates the list on first use and routes through uD so that a verifier that already exists
	/// also receives it.
	/// </summary>
	public void uK(etP value) {
		if (signerCertificates == null) {
			signerCertificates = new Bha();
		}
		
		signerCertificates.Add(value);
		uD(signerCertificates);
		return;
	}
	
	public string i() {
		return signatureAlgorithm;
	}
	
	public string z() {
		return verifierResultF;
	}
	
	public Bha ln() {
		return verifiedCertificates;
	}
	
	public void uo(bool value) {
		verifyFlagC = value;
		return;
	}
	
	public void uI(bool value) {
		decryptFlagB = value;
		return;
	}
	
	public void ur(bool value) {
		verifyFlagD = value;
		return;
	}
	
	public void ua(int value) {
		outputOption = value;
		return;
	}
	
	public void uM(bool value) {
		decryptFlagA = value;
		return;
	}
	
	public bool lj() {
		return decryptorResultFlag;
	}
	
	public void uV(bool value) {
		handleChunked = value;
		return;
	}
	
	public void ul(bool value) {
		decodeTransferEncoding = value;
		return;
	}
	
	/// <summary>
	/// Chunk entry point used instead of w. A call with finish set processes none of its data and
	/// only runs the finishing sequence, so the last data must arrive in an earlier call.
	/// </summary>
	public void S(byte[] data, int offset, int length, bool finish) {
		if (!finish) {
			if (decrypting) {
				// Without w, the decryptor is created on the first chunk; currentHeaders is
				// cleared so ReadHeaders collects the decrypted part's own headers, and the digest
				// restarts.
				if (decryptor == null) {
					decryptor = new eoo(owner, this, certificate, recipientCert, recipientCertFile);
					decryptor.n(decryptFlagA);
					decryptor.M(decryptFlagB);
					decryptor.g(logger);
					if (rolloverCertificate != null)
						decryptor.F(rolloverCertificate);
					LogText(".input", "==Decryptor==\r\n" + "   Cert         : " + 
							(certificate == null ? "Null" : ("Issuer(" + certificate.Um() + ") SeriNum(" + certificate.UZ() + ") Subject(" + certificate.Ul() + ")")) + 
							"\r\n   RecipientCert: " + recipientCert + "\r\n   RecipCertFile: " + recipientCertFile +
							"\r\n   RolloverCert : " + (rolloverCertificate == null ? "Null" : ("Issuer(" + rolloverCertificate.Um() + ") SeriNum(" + rolloverCertificate.UZ() + ") Subject(" + rolloverCertificate.Ul() + ")")));
					currentHeaders = "";
					InitDigest();
				}
				
				decryptor.n(data, offset, length);
			}
			else {
				if (requireEncryption) {
					string message = "Encryption was expected, and an unencrypted message was received.";
					throw new ewr(773, message);
				}
				
				AZ(data, offset, length, false);
			}
		}
		
		// Finishing follows the pipeline order: decryptor, decompression before verification,
		// verifier with its results and algorithm check, decompression after verification, the
		// local digest, vb, then the output sink.
		if (finish && decryptor != null) {
			LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
			decryptor.M();
			LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
			Log(logger, 1, "Finished decrypting");
			decryptorResultA = decryptor.E();
			decryptorResultB = decryptor.P();
			decryptorResultFlag = decryptor.j();
			decryptorResultInt = decryptor.D();
		}
		
		if (finish && !decompressAfterVerify && decompressor != null) {
			decompressor.E();
			Log(logger, 1, "Finished decompressing");
		}
		
		if (finish && verifier != null) {
			verifier.q();
			Log(logger, 1, "Finished verifying");
			signatureAlgorithm = verifier.j();
			verifiedCertificates = verifier.V();
			micValue = verifier.B();
			verifierResultP = verifier.P();
			verifierResultF = verifier.F();
			verifierResultT = verifier.t();
  			// The required-algorithm check runs only when ewa.lP is false for the configured list.
  			if (!ewa.lP(requiredSignatureAlgorithms))
	 			CheckSignatureAlgorithm();
		}
		if (finish && decompressAfterVerify && decompressor != null) {
			decompressor.E();
			Log(logger, 1, "Finished decompressing");
		}
		
		// While verifying, micValue comes from the verifier, so the local digest is not finished
		// over it.
		if (finish && !verifying) {
			FinishDigest();
		}
		
		if (finish) {
			vb();
		}
		
		if (finish && output != null) {
			try {
				output.Uv();
			}
			catch (System.IO.IOException ex) {
				throw new ewr(304, ("Error writing data (" + (ewr.M(ex, true) + ").")));
			}
		}
	}
	
	
	/// <summary>
	/// Stream entry point: headers describe the outer layer, then the stream is read to its end and
	/// the same finishing sequence as in S runs.
	/// </summary>
	public void w(string headers, BSi input) {
		rawHeaders = headers;
		// The test needs this exact lower-cased text with one space and a CRLF on both sides, so a
		// Transfer-Encoding header on the first line, or one at the end without a trailing CRLF,
		// is not matched.
		if (handleChunked && rawHeaders.ToLower(CultureInfo.InvariantCulture).Contains("\r\ntransfer-encoding: chunked\r\n")) {
			input = new eae(input);
		}
		
		currentHeaders = headers;
		LogText(".input", ("==Headers==\r\n" + headers));
		// Decryption starts if requested, or with auto-detect when the Content-Type holds both
		// application/pkcs7-mime and enveloped-data.
		if (decrypting || ((autoDetect && (currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", StringComparison.Ordinal) != 
				-1) && !(currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("enveloped-data", 
				StringComparison.Ordinal) == (-1))))) {
			Log(logger, 1, "Beginning decryption");
			encryptionHeaders = currentHeaders;
			decrypting = true;
			decryptor = new eoo(owner, this, certificate, recipientCert, recipientCertFile);
			decryptor.n(decryptFlagA);
			decryptor.M(decryptFlagB);
			decryptor.g(logger);
			if (rolloverCertificate != null)
				decryptor.F(rolloverCertificate);
			LogText(".input", "==Decryptor==\r\n" + 
					"   Cert         : " + (certificate == null ? "Null" : ("Issuer(" + certificate.Um() + ") SeriNum(" + certificate.UZ() + ") Subject(" + certificate.Ul() + ")")) +
					"\r\n   RecipientCert: " + recipientCert + 
					"\r\n   RecipCertFile: " + recipientCertFile + 
					"\r\n   RolloverCert : " + (rolloverCertificate == null ? "Null" : ("Issuer(" + rolloverCertificate.Um() + ") SeriNum(" + rolloverCertificate.UZ() + ") Subject(" + rolloverCertificate.Ul() + ")")));
			// The outer headers stay in encryptionHeaders; clearing currentHeaders lets AZ take
			// the decrypted part's headers.
			currentHeaders = "";
			InitDigest();
		}
		else {
			if (requireEncryption) {
				string message = "Encryption was expected, and an unencrypted message was received.";
				throw new ewr(773, message);
			}
		}
		
		LogText(".input", "\r\n\r\n==Input Content==\r\n");
		int count = 0;
		// Reads go through one 256 KiB buffer; TJ returning 0 or less ends the loop.
		byte[] chunk = new byte[262144];
		try {
			while ((count = input.TJ(chunk)) > 0) {
				LogData(".input", chunk, 0, count);
				LogText(".debug", ("\r\n" + ("===Read " + (count.ToString() + (" bytes===\r\n")))));
				
				LogData(".debug", chunk, 0, count);
				if (decryptor != null) {
					decryptor.n(chunk, 0, count);
				}
				else {
					AZ(chunk, 0, count, false);
				}
				
				Tf(0);
			}
		
			if (decryptor != null) {
				LogText(".debug", "\r\n===Start decryptor.finish()===\r\n");
				decryptor.M();
				LogText(".debug", "\r\n===End decryptor.finish()===\r\n");
				Log(logger, 1, "Finished decrypting");
				decryptorResultA = decryptor.E();
				decryptorResultB = decryptor.P();
				decryptorResultFlag = decryptor.j();
				decryptorResultInt = decryptor.D();
			}
			
			if (!decompressAfterVerify && decompressor != null) {
				decompressor.E();
				Log(logger, 1, "Finished decompressing");
			}
			
			if (verifier != null) {
				verifier.q();
				Log(logger, 1, "Finished verifying");
				signatureAlgorithm = verifier.j();
				verifiedCertificates = verifier.V();
				micValue = verifier.B();
				verifierResultP = verifier.P();
				verifierResultF = verifier.F();
				verifierResultT = verifier.t();
	   			if (!ewa.lP(requiredSignatureAlgorithms))
		 			CheckSignatureAlgorithm();
			}
		
			if (decompressAfterVerify && decompressor != null) {
				decompressor.E();
				Log(logger, 1, "Finished decompressing");
			}
			
			if (!verifying) {
				FinishDigest();
			}
			
			vb();
			
			if ((output != null)) {
				try {
					output.Uv();
				}
				catch (System.IO.IOException ex) {
					throw new ewr(304, ("Error writing data (" + (ewr.M(ex, true) + ").")));
				}
				
			}
		}
		catch (System.IO.IOException ex) {
			// An IOException from reading or from a later stage becomes an ewr; a blank message is
			// replaced with the exception's full text.
			if (ewa.lP(ex.Message)) 
				throw new ewr(ex, ex.ToString());
			else
				throw new ewr(ex);
		}
	}
	
	/// <summary>
	/// First stage after decryption; decryptor output arrives here, and so does unencrypted input.
	/// </summary>
	public void AZ(byte[] data, int offset, int length, bool finish) {
		if (decryptor != null) {
			LogData(".decrypt", data, offset, length);
		}
		
		// Until the decrypted part's headers are complete, ReadHeaders holds the bytes and this
		// returns early; after that, data is only the body that follows them.
		if (decrypting && !decryptedHeadersFound) {
			data = ReadHeaders(data, offset, length, finish);
			offset = 0;
			length = data.Length;
			if (!decryptedHeadersFound) {
				return;
			}
			
			if (!ewa.lP(currentHeaders))
				Log(logger, 2, "FoundDecryptedHeaders: " + "\r\n" +
						"-----" + "\r\n" + currentHeaders + "\r\n" + "-----");
		}
		
		if ((decompressor == null) && verifier == null) {
			// Decompression ahead of verification starts when headers are empty and
			// detectCompression is set, or when the Content-Type holds application/pkcs7-mime and
			// compressed-data; auto-detect is not needed here.
			if ((currentHeaders.Length == 0 && detectCompression) || (currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", 
					StringComparison.Ordinal) != (-1) && !(currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("compressed-data", 
					StringComparison.Ordinal) == (-1)))) {
				compressionHeaders = currentHeaders;
				compressionStarted = true;
				decompressAfterVerify = false;
				decompressor = new eoq(this, currentHeaders, decompressAfterVerify);
				currentHeaders = "";
				InitDigest();
				Log(logger, 1, "Beginning decompression");
			}
		}
		
		
		// With a pre-verify decompressor, data goes to it and not directly to Ws.
		if (!decompressAfterVerify && decompressor != null) {
			decompressor.k(data, offset, length);
		}
		else {
			Ws(data, offset, length, finish);
		}
	}
	
	/// <summary>
	/// Stage after pre-verify decompression, also reached directly from AZ when there is no
	/// decompressor.
	/// </summary>
	public void Ws(byte[] data, int offset, int length, bool finish) {
		if (!decompressAfterVerify && decompressor != null) {
			LogData(".decompress", data, offset, length);
		}
		
		// Collects the decompressed part's headers first, just as AZ does for decrypted data.
		if ( compressionStarted && !decompressAfterVerify && !decompressedHeadersFound) {
			data = ReadHeaders(data, offset, length, finish);
			offset = 0;
			length = data.Length;
			if (!decompressedHeadersFound) {
				return;
			}
			
			if (!ewa.lP(currentHeaders))
				Log(logger, 1, "FoundDecompressedHeaders: " + "\r\n" +
						"-----" + "\r\n" + currentHeaders + "\r\n" + "-----");
		}
		
		if (verifier == null) {
			// Verification starts if requested or, with auto-detect, when the headers mention
			// multipart/signed or signed-data; the verifier gets these headers, and currentHeaders
			// is cleared for the signed content's own headers.
			if ((verifying) || (autoDetect && (currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("multipart/signed", 
					StringComparison.Ordinal) != (-1) || currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("signed-data", 
					StringComparison.Ordinal) != (-1)))) {
				Log(logger, 1, "Beginning verification");
				signatureHeaders = currentHeaders;
				verifying = true;
				verifier = new eaM(owner, this, signerCertificates, currentHeaders, verifyFlagE);
				verifier.o(verifyFlagC);
				verifier.V(verifyFlagD);
 				verifier.j(verifierStream);
				verifier.F(logger);
				verifier.P(verifyFlagA);
   			    verifier.t(verifyFlagB);
				currentHeaders = "";
			}
			else {
				// Checked on every call while no verifier exists, so the first unsigned data to
				// reach here fails with 773.
				if (requireSignature) {
					string message = "A signature was expected and not provided.";
					throw new ewr(773, message);
				}
			}
		}
		
		if (verifier != null) {
			verifier.M(data, offset, length);
		}
		else {
			Wc(data, offset, length, finish);
		}
	}
	
	/// <summary>
	/// Stage after verification, also reached directly from Ws when there is no verifier.
	/// </summary>
	public void Wc(byte[] data, int offset, int length, bool finish) {
		if (verifier != null) {
			LogData(".verify", data, offset, length);
		}
		
		if (verifying && !verifiedHeadersFound) {
			data = ReadHeaders(data, offset, length, finish);
			offset = 0;
			length = data.Length;
			if (!verifiedHeadersFound) {
				return;
			}
			
			if (!ewa.lP(currentHeaders))
				Log(logger, 2, "FoundVerifiedHeaders: " + "\r\n" + "-----"
						+ "\r\n" + currentHeaders + "\r\n" + "-----");
		}
		
		// Decompression after verification needs a verifier and the pkcs7-mime plus
		// compressed-data pair; detectCompression is not consulted here.
		if (decompressor == null && verifier != null) {
			if (currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("application/pkcs7-mime", 
					StringComparison.Ordinal) != (-1) && !(currentHeaders.ToLower(CultureInfo.InvariantCulture).IndexOf("compressed-data", 
					StringComparison.Ordinal) == (-1))) {
				compressionHeaders = currentHeaders;
				compressionStarted = true;
				decompressAfterVerify = true;
				decompressor = new eoq(this, currentHeaders, decompressAfterVerify);
				currentHeaders = "";
				InitDigest();
				Log(logger, 1, "Beginning decompression");
			}
		}
		
		if (decompressAfterVerify && decompressor != null) {
			decompressor.k(data, offset, length);
		}
		else {
			Wb(data, offset, length, finish);
		}
	}
	
	/// <summary>
	/// Final stage: reads the post-verify decompressed headers, feeds the local digest, removes the
	/// transfer encoding and writes to output.
	/// </summary>
	public void Wb(byte[] data, int offset, int length, bool finish) {
		if (decompressAfterVerify && decompressor != null) {
			LogData(".decompress", data, offset, length);
		}
		
		if (decompressAfterVerify && !decompressedHeadersFound) {
			data = ReadHeaders(data, offset, length, finish);
			offset = 0;
			length = data.Length;
			if (!decompressedHeadersFound) {
				return;
			}
		}
		
		// Without a verifier, a local MIC covers the headers plus a blank line once, then every
		// body byte; ewa.B is applied to the slice before digesting.
		if (!verifying && micAlgorithm != 0) {
			if (!micHeadersAdded) {
				DigestHeaders(ewa.By(currentHeaders + (CRLF + CRLF)));
				micHeadersAdded = true;
			}
			
			data = ewa.B(data, offset, length);
			offset = 0;
			length = data.Length;
			DigestData(data, offset, length);
		}
		
		// The Base64 and quoted-printable tests each run only on the first call, and neither is
		// met when parseMime is set or decodeTransferEncoding is off; a chosen decoder then
		// handles every later slice.
		if (checkBase64) {
			if (currentHeaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: base64") && !parseMime && decodeTransferEncoding) {
				base64Decoder = new eoz();
				Log(logger, 2, "The encapsulated message is Base64 encoded");
			}
			
			checkBase64 = false;
		}
		
		if (base64Decoder != null) {
			data = base64Decoder.a(data, offset, length);
			offset = 0;
			length = data.Length;
		}
		if (checkQuotedPrintable) {
			if (currentHeaders.ToLower(CultureInfo.InvariantCulture).Contains("content-transfer-encoding: quoted-printable") && !parseMime && decodeTransferEncoding) {
				quotedPrintableDecoder = new eag();
				Log(logger, 2, "The encapsulated message is quoted-printable encoded");
			}
			
			checkQuotedPrintable = false;
		}
		
		if (quotedPrintableDecoder != null) {
			data = quotedPrintableDecoder.P(data, offset, length);
			offset = 0;
			length = data.Length;
		}

		// parseMime acts once: the first call wraps the current output in an eoS that parses with
		// currentHeaders, passing an eaJ that logs to ".dat" when a logger exists, and later
		// writes go to the eoS.
		if (parseMime) {
		    parseMime = false;
		    BSi dataLog = (logger != null ? new eaJ(null, logger, ".dat") : null);
			output = new eoS(outputTarget, currentHeaders, parseOutput, dataLog, 
			    output, owner, rawHeaders, outputOption);
		}
		
		try {
			output.WQ(data, offset, length);
		}
		catch (System.IO.IOException ex) {
			throw new ewr(304, ("Error writing data (" + (ewr.M(ex, true) + ").")));
		}
	}
	
	/// <summary>
	/// Passes vQ on to output and wraps an IOException as error 304.
	/// </summary>
	public void lg() {
		if (output != null) {
			try {
				output.vQ();
			}
			catch (System.IO.IOException ex) {
				throw new ewr(304, ("Error writing data (" + (ewr.M(ex, true) + ").")));
			}
		}
	}
	
	public void Gv(string value) {
		currentHeaders = value;
		return;
	}
	
	/// <summary>
	/// Creates the digest named by micAlgorithm and replaces any earlier one, so each new layer
	/// restarts the MIC; MD5 is skipped when ewY.vdr is set, and an unmatched value keeps the
	/// previous digest, if any, and restarts it with k().
	/// </summary>
	private void InitDigest() {
		try {
			if ((micAlgorithm == 2) && (!ewY.vdr)) {
			    digest = new eiC("md5");
			}
			
			if (micAlgorithm == 1) {
			    digest = new eiC("sha1");
			}
			
			if (micAlgorithm == 4) {
			    digest = new eiC("sha-256");
			}
			
			if (micAlgorithm == 5) {
			    digest = new eiC("sha-384");
			}
			
			if (micAlgorithm == 6) {
			    digest = new eiC("sha-512");
			}
			
			if (micAlgorithm == 3) {
			    digest = new eiC("sha-224");
			}
			
			if (digest != null) {
				digest.k();
			}
		}
         catch (Exception ex) {
             throw new ewr(10220, "Unknown crypto error: " + ewr.n(ex));
         }
	}
	
	private void DigestHeaders(byte[] headerBytes) {
		if (digest != null) {
			digest.H(headerBytes);
		}
		
		return;
	}
	
	private void DigestData(byte[] data, int offset, int length) {
		if (digest != null) {
			digest.B(data, offset, length);
		}
		
		return;
	}
	
	/// <summary>
	/// micValue keeps its old value when no digest exists.
	/// </summary>
	private void FinishDigest() {
		if (digest != null) {
			micValue = digest.g();
		}
		
		return;
	}
	
	public static byte[] v = new byte[] {(byte)':'};
	
	/// <summary>
	/// Pure 7-bit input is decoded with ewa.Bq; otherwise Bg's result is used only if Bh re-encodes
	/// it to the same bytes, and Bq is used if not.
	/// </summary>
	private string DecodeHeaders(byte[] headerBytes) {
		bool isAscii = true;
		int index = 0;
		while (index < headerBytes.Length) {
			if ((headerBytes[index] & 128) != 0) {
				isAscii = false;
				break;
			}
			
			index++;
		}
		
		if (!isAscii) {
			string decoded = ewa.Bg(headerBytes);
			byte[] encoded = ewa.Bh(decoded);
			if (ewa.US(headerBytes, encoded)) {
				return decoded;
			}
		}
		
		return ewa.Bq(headerBytes);
	}
	
	/// <summary>
	/// Accumulates bytes until OW finds ewY.c past position 0, then returns the bytes that start at
	/// headerEnd + 4; returns an empty array while still waiting.
	/// </summary>
	private byte[] ReadHeaders(byte[] data, int offset, int length, bool finish) {
		if (headerBuffer == null)
			headerBuffer = new edB();
		
		headerBuffer.Ap(data, offset, length);
		int headerEnd = headerBuffer.OW(ewY.c);
		byte[] remainder = new byte[0];
		if (headerEnd > 0) {
			// A block that F rejects is not treated as headers: currentHeaders keeps its value and
			// the whole buffer goes on as body.
			if (F(headerBuffer.D(0, headerEnd), true)) {
				currentHeaders = DecodeHeaders(headerBuffer.D(0, headerEnd));
				remainder = headerBuffer.OI(headerEnd + 4);
			}
			else{
			   remainder = headerBuffer.V();
			}
			headerBuffer = null;
			MarkHeadersRead();
		}
		else {
			// With no separator, waiting ends at finish, or once more than 4096 bytes are held and
			// F rejects the first line; the whole buffer then becomes body.
			if (finish || (headerBuffer.j() > 4096 && !F(headerBuffer.V(), false))) {
				remainder = headerBuffer.V();
				headerBuffer = null;
				MarkHeadersRead();
			}
		}
		
		return remainder;
	}

	/// <summary>
	/// Marks the first stage still waiting in pipeline order, which is the stage that called
	/// ReadHeaders; the last branch covers Wb's post-verify case.
	/// </summary>
	private void MarkHeadersRead() {
		if (decrypting && !decryptedHeadersFound) {
			decryptedHeadersFound = true;
		}
		else if (this.compressionStarted && !this.decompressAfterVerify && !this.decompressedHeadersFound) {
			decompressedHeadersFound = true;
		}
		else if (verifying && !verifiedHeadersFound) {
			verifiedHeadersFound = true;
		}
		else {
			decompressedHeadersFound = true;
		}
	}
	
	/// <summary>
	/// Header validator: with complete false, only the bytes before the first ewY.U count, and a
	/// missing ewY.U fails. The text is decoded as in DecodeHeaders, except that a failed round
	/// trip fails, and eLh.n must report no error and at least one header.
	/// </summary>
	public static bool F(byte[] data, bool complete) {
	    bool isAscii;
    	string text;
   		Bha headers;
   		string[] errors;

        if (!complete) {
        	int end = edB.H(data, ewY.U);

	        if (end < 0) return false;
    	    data = ewa.B(data, 0, end);
        }

		isAscii = true;
		
		for (int index = 0; index < data.Length; index++) {
			if ((data[index] & 128) != 0) {
				isAscii = false;
				break;
			}
		}
		
		text = "";
		if (!isAscii) {
			string decoded = ewa.Bg(data);
			byte[] encoded = ewa.Bh(decoded);
			if (ewa.US(data, encoded)) {
				text = decoded;
			}
			else {
				return false;
			}
		}
		else {
		    text = ewa.Bq(data);
		}
		
		headers = new Bha();
		errors = new string[1];
		eLh.n(headers, text, errors);
		if (errors[0] != null || headers.Count == 0) return false;

		for (int headerIndex = 0; headerIndex < headers.Count; headerIndex++) {
			string name = ((etz) (headers[headerIndex])).j();
			// A header name fails on space, tab, CR, LF, any other control character, or a
			// character from 127 to 255.
			for (int charIndex = 0; charIndex < name.Length; charIndex++) {
				char ch = name[charIndex];
				switch (ch) {
					case '\r':
					case '\n':
					case '\t':
					case ' ':
						return false;
				}

			    if (ch < ' ' || (ch > '~' && ch <= 255)) {
					switch (ch) {
						case '\r':
						case '\n':
							break;
						default:
							return false;
					}
			    }
			}
		}
			
		return true;
	}
	
	/// <summary>
	/// Writes only when the logger's rv() level is at least level and rO() is true; every entry
	/// carries the "INFO" label.
	/// </summary>
	private static void Log(eaC target, int level, string message) {
		if (target != null && target.rv() >= level && target.rO()) {
			target.Wf(level, message, "INFO");
		}
	}
	
	/// <summary>
	/// Logs raw bytes to the named channel, and only when rO() is true.
	/// </summary>
	private void LogText(string channel, string text) {
		if (logger != null && logger.rO()) {
			byte[] bytes = ewa.BU(text);
			logger.WA(channel, bytes, 0, bytes.Length);
		}
	}
	
	private void LogData(string channel, byte[] data, int offset, int length) {
		if (logger != null && logger.rO()) {
			logger.WA(channel, data, offset, length);
		}
	}
	
	/// <summary>
	/// The configured list is split on commas, and each entry is compared after eKP.Y with the
	/// algorithm found; an entry that throws is skipped, and error 10194 is raised if none matched.
	/// </summary>
	private void CheckSignatureAlgorithm() {
		string[] required = ewa.Uw(requiredSignatureAlgorithms, ",");
		if (required != null) {
			bool matched = false;
			for (int index = 0; index < required.Length; index++) {
				string algorithm = required[index];
   				try {
	  				if (ewa.UT(eKP.Y(algorithm), eKP.Y(signatureAlgorithm))) {
			   	  		matched = true;
			   	  		break;
	   				}
		  		}
		  		catch (Exception) { }
			}
		
			if (!matched) {
				throw new ewr(10194, "The required signature algorithms are: " + requiredSignatureAlgorithms + " , but the signature algorithms is: " + signatureAlgorithm);
			}
		}
	}
	
	/// <summary>
	/// Accepts only bytes from '+' (43) to 'z' (122), plus space, CR, LF and tab; the scan runs
	/// from offset up to index min(length, 5000), e.g. offset 0 and length 8000 checks the first
	/// 5000 bytes.
	/// </summary>
	public static bool H(byte[] data, int offset, int length) {
		int limit = 5000;
		if (length < 5000) {
			limit = length;
		}
		
		for (int index = offset; index < limit; index++) {
			if (((data[index] < 43) && (data[index] != ' ') && (data[index] != '\r') && (data[index] != '\n') && (data[index] != ('\t'))) || 
					(data[index] > 122)) {
				return false;
			}
		}
		
		return true;
	}

	private bool autoDetect = false;
	private int micAlgorithm = 0;
	/// <summary>
	/// Set once decompression begins; decompressAfterVerify then says whether eoq sits after the
	/// verifier (Wc to Wb) or before it (AZ to Ws).
	/// </summary>
	private bool compressionStarted = false;
	private bool decompressAfterVerify = false;
	private bool parseOutput = true;
	private bool decrypting = false;
	/// <summary>
	/// One flag per layer, set by MarkHeadersRead once that layer's headers have been read.
	/// </summary>
	private bool decompressedHeadersFound = false;
	private bool decryptedHeadersFound = false;
	private bool verifiedHeadersFound = false;
	private bool micHeadersAdded = false;
	private bool extraOption = true;
	private bool parseMime = false;
	private bool requireEncryption = false;
	private bool requireSignature = false;
	private bool verifying = false;
	private bool decryptFlagA = true;
	private bool decryptorResultFlag = false;
	private bool detectCompression = false;
	private bool verifyFlagA = false;
	private bool verifyFlagB = false;
	private byte[] micValue = new byte[0];
	private string rawHeaders = "";
	private string compressionHeaders = "";
	/// <summary>
	/// Headers of the innermost layer found so far; cleared when a new layer starts and refilled by
	/// ReadHeaders.
	/// </summary>
	private string currentHeaders = "";
	private string encryptionHeaders = "";
	private string decryptorResultA = "";
	private string decryptorResultB = "";
	private string outputTarget = "";
	private string recipientCert = "";
	private string recipientCertFile = "";
	private string signatureAlgorithm = "";
	private string verifierResultF = "";
	private string signatureHeaders = "";
	private string verifierResultP = "";
	private string verifierResultT = "";
	private edB headerBuffer = null;
	private bool handleChunked = false;
	private bool decodeTransferEncoding = true;
	private BSi output = null;
	private etP certificate = null;
	private Bha signerCertificates = null;
	private etP rolloverCertificate = null;
	private Bha verifiedCertificates = null;
	private eiC digest = null;
	private eoo decryptor = null;
	private eoq decompressor = null;
	private eaM verifier = null;
	/// <summary>
	/// Cleared by Wb after its first call, so the transfer-encoding check happens only once.
	/// </summary>
	private bool checkBase64 = true;
	private eoz base64Decoder = null;
	private bool checkQuotedPrintable = true;
	private eag quotedPrintableDecoder = null;
	private bool verifyFlagC = false;
	private bool decryptFlagB = false;
	private bool verifyFlagD = false;
	private eaC logger = null;
	private int outputOption = 0;
	private int decryptorResultInt = 0;
	private eaf owner = null;
	private BSi verifierStream = null;
	private bool verifyFlagE = false;
	private string requiredSignatureAlgorithms = "";
}
}
