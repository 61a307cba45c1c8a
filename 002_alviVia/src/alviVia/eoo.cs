/*
 * Decrypts a CMS enveloped message streamed in pieces. n strips PEM framing, detects Base64 from
 * the first 512 bytes, and feeds ehB a buffer of pending plus new bytes. We takes encrypted
 * content, builds the decryptor on its first call from the parsed envelope, and then decrypts in
 * blocks or collects everything for AES-GCM. M flushes the held input, checks the parse is
 * complete, and sends the last plaintext to output with the end flag. Recipient matching compares
 * each RecipientInfo with the configured recipient certificate, the serial number or the key
 * identifier of the given certificates.
 */
using System;
using System.Security.Cryptography;
using nsoftware.IPWorksEDI;
using System.Collections;

namespace alviVia
{
    internal sealed class eoo : eiY
    {
        /// <summary>
        /// The wuk table maps distinguished-name attribute OIDs to their short names. The
        /// certificate must pass Uv, and a recipient certificate, a recipient blob or a certificate
        /// serial number must be present, or the certificate cannot be matched later.
        /// </summary>
        internal eoo(eaf component, eaS target, etP certificate, string certData, string certBlob) { this.owner = component; this.output = target; certificates.Clear(); certificates.Add(certificate); this.parser = new ehB(this); this.recipientCert = certData; this.recipientCertBlob = certBlob; this.useRandomKeyOnFailure = true; this.randomKeyUsed = false; ewz.Y(wuk, "1.2.840.113549.1.9.1", "E"); ewz.Y(wuk, "2.5.4.3", "CN"); ewz.Y(wuk, "2.5.4.6", "C"); ewz.Y(wuk, "2.5.4.7", "L"); ewz.Y(wuk, "2.5.4.8", "S"); ewz.Y(wuk, "2.5.4.9", "STREET"); ewz.Y(wuk, "2.5.4.10", "O"); ewz.Y(wuk, "2.5.4.11", "OU"); ewz.Y(wuk, "2.5.4.12", "T"); ewz.Y(wuk, "2.5.4.17", "PostalCode"); if (certificate == null || !certificate.Uv()) { throw new ewr(10222, "No digital id was specified."); } string serial = certificate.UZ(); if ((this.recipientCert == null || this.recipientCert.Length == 0) && (this.recipientCertBlob == null || this.recipientCertBlob.Length == 0) && (serial == null || serial.Length == 0)) { throw new ewr(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration."); } }
        public void F(etP certificate) { certificates.Add(certificate); }
        public string E() { return encryptionAlgorithm; }
        public string P() { return keyEncryptionAlgorithm; }
        /// <summary>
        /// Turning the option on or off also clears the flag that records whether a random key was
        /// substituted.
        /// </summary>
        public void n(bool enabled) { useRandomKeyOnFailure = enabled; randomKeyUsed = false; }
        public bool j() { return randomKeyUsed; }
        public void M(bool enabled) { requireOaep = enabled; }
        public void g(eaC log) { logger = log; }
        public int D() { return this.keySizeBits; }
        /// <summary>
        /// The return value counts bytes of pending plus the decoded input that the parser
        /// consumed, not bytes of the caller's input. While probing for Base64, input is held in
        /// probe and 0 is returned until at least 512 bytes exist. The check runs once. PEM input
        /// flagged by rd gets a Base64 decoder directly and skips the probe. Bytes the parser
        /// leaves are kept in pending and go first on the next call.
        /// </summary>
        public int n(byte[] data, int offset, int length) { if (pemDetector.B(data, offset, length)) { data = pemDetector.rO(); offset = pemDetector.rv(); length = pemDetector.rU(); if (length == 0) return 0; if (pemDetector.rd()) Log(logger, 1, "INFO", "Input message PEM encoded"); if (base64Decoder == null && pemDetector.rd()) { this.detectBase64 = false; base64Decoder = new eoz(); } } if (this.detectBase64) { if (probe != null) { probe.Ap(data, offset, offset + length); if (probe.j() < 512) return 0; data = probe.V(); offset = 0; length = data.Length; probe = null; } if (eor.H(data, offset, length)) { Log(logger, 1, "INFO", "Input message Base64 encoded"); base64Decoder = new eoz(); } this.detectBase64 = false; } if (base64Decoder != null) { data = base64Decoder.a(data, offset, length); offset = 0; length = data.Length; } byte[] combined = new byte[pending.Length + length]; Bhu.k(pending, 0, combined, 0, pending.Length); Bhu.k(data, offset, combined, pending.Length, length);  int consumed = parser.Qm(combined, 0); pending = new byte[combined.Length - consumed]; Bhu.k(combined, consumed, pending, 0, combined.Length - consumed); return consumed; }
        /// <summary>
        /// The decryptor can only be built here because it needs the envelope the parser has
        /// already read. GCM data is collected whole, since the tag is checked at the end. Other
        /// data waits in the 64 KB buffer. Example: 65000 buffered plus 600 new reaches the buffer
        /// size, so the 65600 bytes go to DecryptBlocks together.
        /// </summary>
        public void We(byte[] data, int offset, int length) {if(decryptor == null) { InitDecryptor(); isGcm = decryptor is ePr; if (isGcm) this.gcmData = new edB(); } if (isGcm){ AppendGcmData(data, offset, length); } else { if (!(bufferedCount + length < this.buffer.Length)) { byte[] combined = new byte[bufferedCount + length]; Bhu.k(buffer, 0, combined, 0, bufferedCount); Bhu.k(data, offset, combined, bufferedCount, length); DecryptBlocks(combined, 0, combined.Length); bufferedCount = 0; } else { Bhu.k(data, offset, this.buffer, bufferedCount, length); bufferedCount += length; } }}
        private void AppendGcmData(byte[] data, int offset, int length) { this.gcmData.Ap(data, offset, offset + length); }
        /// <summary>
        /// The nonce comes from the GCM parameters and the tag from the envelope. The additional
        /// data is the authenticated-attribute header plus its content, with two zero bytes added
        /// when the header is 0x80 indefinite length, and a leading 0xa1 tag is rewritten to 0x31.
        /// Decryption happens in one final transform over all collected data.
        /// </summary>
        private void FinishGcm() {ehP envelope = ((ehP)this.parser.wbp.A); byte[] nonce = ((eKK)envelope.h.wbo.wbn).k.v; byte[] tag = envelope.e.v; edB aad = new edB(); if (envelope.a.v != null) { byte[] header = envelope.a.v; aad.Tp(header); aad.Tp(((edL)envelope.a).v); if (header.Length == 2 && header[1] == 128) { aad.Tp(new byte[]{ 0, 0}); } if (aad.OK(0) == 0xa1) aad.F()[0] = 0x31; }try { if (ewY.vdr) { ((JvN.VYZ)decryptor).Ae(nonce, aad.V(), tag, (tag.Length * 8)); } else { ((JrB.VOX)decryptor).Ae(nonce, aad.V(), tag, (tag.Length * 8)); } } catch (Exception ex) { throw new ewr(10284, "Failed to decrypt AES-GCM encrypted data: " + ewr.n(ex)); } byte[] plain = ewY.h; try { plain = decryptor.TransformFinalBlock(gcmData.F(), 0, gcmData.j()); } catch(Exception ex) { throw new eai(10220, "Unknown AES-GCM crypto error: " + ewr.n(ex)); } output.AZ(plain, 0, plain.Length, true); }
        /// <summary>
        /// Both issuer names go through egw.GQ before an exact string comparison.
        /// </summary>
        private static bool IssuerMatches(string issuer, eKi recipientId) { string expected = egw.GQ(egw.B(recipientId.Y.s)); string actual = egw.GQ(issuer); return expected.Equals(actual); }
        private void InitDecryptor() { Log(logger, 1, "DECRYPT", "Initializing decryptor"); string issuer = ""; byte[] serialNumber = null, subjectKeyId = null;
             // A recipient certificate or blob fixes the issuer, serial and key id to look for.
             // Without either, at least one certificate must carry a serial or a key id, and
             // matching is left to FindCertificate.
             try { if (recipientCert != null && recipientCert.Length > 0) { etP certFromData = new etP(7, recipientCert, "", "*"); issuer = certFromData.Um(); serialNumber = ewa.Bs(certFromData.UZ()); subjectKeyId = certFromData.Us(); } else if (recipientCertBlob != null && recipientCertBlob.Length > 0) { etP certFromBlob = new etP(6, recipientCertBlob, "", "*"); issuer = certFromBlob.Um(); serialNumber = ewa.Bs(certFromBlob.UZ()); subjectKeyId = certFromBlob.Us(); } else { bool noSerial = true; bool noKeyId = true; for (int idx = 0; idx < certificates.Count; idx++) { etP candidate = (etP)certificates[idx]; if (noSerial) { noSerial = ewa.lP(candidate.UZ()); } if (noKeyId) { noKeyId = candidate.Us() == null || candidate.Us().Length == 0; } } if (noSerial && noKeyId) { throw new ewr(10201, "No recipient info could be matched with this certificate.  Please select another certificate or set the RecipientCert configuration."); } }
               // The content must be the CMS data type, and the algorithm must be one of the
               // listed DES, triple-DES, RC2, RC4, AES-CBC or AES-GCM OIDs.
               if(this.parser.wbp.A is eKz == false) { throw new ewr(10193, "Data is not encrypted data!"); } eKz envelope = (eKz)this.parser.wbp.A; E(this.logger, envelope, "DECRYPT"); if(envelope.h.I.a.Equals("1.2.840.113549.1.7.1") == false) { throw new ewr(10193, "Unrecognized encrypted content type."); } encryptionAlgorithm = envelope.h.wbo.s.a; if (encryptionAlgorithm != "1.2.840.113549.3.7" && encryptionAlgorithm != "1.2.840.113549.3.2" && encryptionAlgorithm != "1.2.840.113549.3.4" && encryptionAlgorithm != "1.3.14.3.2.7" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.2" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.22" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.42" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.6" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.26" && encryptionAlgorithm != "2.16.840.1.101.3.4.1.46") { throw new ewr(10194, "Unrecognized encryption algorithm."); }
               // AES-CBC IVs must be 16 bytes, GCM nonces 12, and the other non-RC4 ciphers need
               // 8. RC4 takes no IV, so iv stays null.
               edL algParams = envelope.h.wbo.wbn; byte[] iv = null; int rc2Bits = 0; if(encryptionAlgorithm == "1.2.840.113549.3.7" || encryptionAlgorithm == "1.3.14.3.2.7" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.2" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.22" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.42") { iv = algParams.v; } else if (encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.46") { eKK gcmParams = (eKK)algParams; iv = gcmParams.k.v; } else if(encryptionAlgorithm == "1.2.840.113549.3.2") { byte[] encoded = algParams.P(); eKN rc2Params = new eKN(); rc2Params.w(encoded); iv = rc2Params.b.v; rc2Bits = rc2Params.B(); } if((encryptionAlgorithm == "2.16.840.1.101.3.4.1.2" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.22" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.42") && iv.Length != 16) { throw new ewr(10192, "Length of initialization vector must be 16."); } if((encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || encryptionAlgorithm == "2.16.840.1.101.3.4.1.46") && iv.Length != 12) { throw new ewr(10192, "Length of initialization vector for AES-GCM must be 12."); } if(encryptionAlgorithm != "1.2.840.113549.3.4" && !encryptionAlgorithm.StartsWith("2.16.840.1.101.3.4.1", StringComparison.Ordinal) && iv.Length != 8) { throw new ewr(10192, "Length of initialization vector must be 8."); }
               // A serial match also needs an issuer match, a key id match is enough alone, and
               // otherwise FindCertificate searches every certificate. Serial and key id matches
               // use the last certificate added. Each RecipientInfo is reported to owner before
               // the decision, and unmatched ones are added to the candidates text for the error.
               if(envelope.t.a() == 0) { throw new ewr(10192, "No RecipientInfos specified!"); } eKo matched = null; int matchedIndex = -1, certIndex = -1; string candidates = ""; for(int idx = 0; idx < envelope.t.a(); idx++) { eKo recipient = (eKo)envelope.t.w(idx); byte[] rawSerial = recipient.k.k.v; byte[] keyId = recipient.j.v; byte[] recipientSerial = new JaY( 1, rawSerial).i(); string serialText = ewa.Bt(recipientSerial).ToUpper(System.Globalization.CultureInfo.InvariantCulture); string recipientIssuer = egw.B(recipient.k.Y.s); string[] matchedIssuer = new string[1]; matchedIssuer[0] = ""; bool serialMatch = false, issuerMatch = false, keyIdMatch = false, certMatch = false; if(serialNumber != null && egw.OW(recipientSerial, serialNumber)) { serialMatch = true; issuerMatch = IssuerMatches(issuer, ((eKo)envelope.t.w(idx)).k); matchedIndex = idx; certIndex = this.certificates.Count - 1; if(issuerMatch) matchedIssuer[0] = issuer; } else if(subjectKeyId != null && subjectKeyId.Length != 0 && i(keyId, subjectKeyId)) { keyIdMatch = true; matchedIndex = idx; certIndex = this.certificates.Count - 1; } else { int found = this.FindCertificate(((eKo)envelope.t.w(idx)).k, keyId, this.certificates, matchedIssuer); if(found >= 0) { certIndex = found; certMatch = true; matchedIndex = idx; issuer = ((etP)this.certificates[certIndex]).Um(); serialNumber = ewa.Bs(((etP)this.certificates[certIndex]).UZ()); } } if (owner != null) { owner.WQ(matchedIssuer[0].Length > 0 ? matchedIssuer[0] : recipientIssuer, serialText, ewa.Bt(keyId).ToUpper(System.Globalization.CultureInfo.InvariantCulture), this.encryptionAlgorithm); } if(!certMatch && !serialMatch && !keyIdMatch) { int found = this.FindCertificate(((eKo)envelope.t.w(idx)).k, keyId, this.certificates, matchedIssuer); if(found >= 0) { certIndex = found; certMatch = true; matchedIndex = idx; issuer = ((etP)this.certificates[certIndex]).Um(); serialNumber = ewa.Bs(((etP)this.certificates[certIndex]).UZ()); } } if(ewa.lP(matchedIssuer[0])) { issuerMatch = IssuerMatches( issuer, ((eKo)envelope.t.w(idx)).k); if(issuerMatch) matchedIssuer[0] = issuer; } if((serialMatch && issuerMatch) || keyIdMatch || certMatch) { matched = (eKo)envelope.t.w(idx); break; } candidates = candidates + "\r\nRecipient SerialNumber: " + serialText + ";  "; candidates = candidates + "Recipient Issuer: " + ( matchedIssuer[0].Length > 0 ? matchedIssuer[0] : recipientIssuer); }
               // If no recipient fully matched but a serial number matched without its issuer, the
               // last such recipient is used anyway. With no match at all, the candidate list goes
               // to the error event and a short message is thrown.
               if(matched == null && matchedIndex != -1) { matched = (eKo)envelope.t.w(matchedIndex); } if(matched == null) { string details = "This certificate cannot be used to decrypt this message. The message can be decrypted with one of the following certificates:" + candidates; if (owner != null) { owner.FireError(10201, details); } throw new ewr(10201, "This certificate cannot be used to decrypt this message. Check the error event for more detailed information."); } Log(this.logger, 1, "DECRYPT", "RecipientInfo " + matchedIndex + " Matched"); Log(this.logger, 1, "DECRYPT", "Matched Issuer      : " + egw.GQ(issuer)); Log(this.logger, 1, "DECRYPT", "Matched SerialNumber: " + ewa.Bt(serialNumber)); Log(this.logger, 1, "DECRYPT", "Encryption algorithm: " + encryptionAlgorithm + " (" + egw.Gf(encryptionAlgorithm) + ")"); Log(this.logger, 3, "DECRYPT", "EncryptedKey        : (" + matched.B.v.Length + " bytes) " + ewa.Bt(matched.B.v));
               // Only RSA PKCS#1 v1.5 and RSAES-OAEP key transport are accepted. The private key
               // comes from egw.R when UJ is 3, otherwise from egw.i with egw.V as fallback. OAEP
               // parameters may supply the hash, MGF hash and label. With requireOaep set, a v1.5
               // recipient is refused.
               byte[] encryptedKey = matched.B.v; etP cert = (etP)this.certificates[certIndex];  byte[] sessionKey = null; keyEncryptionAlgorithm = eKP.w(matched.s.s.a); bool oaep; if(matched.s.s.a.Equals("1.2.840.113549.1.1.1")) { oaep = false; } else if(matched.s.s.a.Equals("1.2.840.113549.1.1.7")) { oaep = true; } else { throw new ewr(10194, "Unrecognized secret key encryption algorithm (OID: " + matched.s.s.a + "). Please use RSA."); } object privateKey = null; if(cert.UJ() == 3) { privateKey = egw.R(cert); } else { try { privateKey = egw.i(cert); } catch(Exception) { privateKey = egw.V(cert, true); } } byte[] oaepLabel = null; string oaepHash = null, mgfHash = null; if(oaep) { eKh oaepParams = (eKh)matched.s.wbn; if(oaepParams != null) { if(oaepParams.s != null) { oaepHash = eKP.C(oaepParams.s.s.a); } if(oaepParams.A != null) { mgfHash = eKP.C(oaepParams.A.j.s.a); } if(oaepParams.c != null && oaepParams.c.wbn != null && oaepParams.c.wbn.v != null) { oaepLabel = oaepParams.c.wbn.v; } } } else if(this.requireOaep){ throw new ewr(10192, "S/MIME message was not encrypted with RSAES-OAEP."); }
               // A UJ 1 key without a private exponent can only be used through the certificate's
               // key handle. If v1.5 key decryption fails and the option is on, a random key sized
               // for the content cipher is used instead, and randomKeyUsed is set, so the failure
               // shows up later at the final block. OAEP failures are rethrown.
               try { if(cert.UJ() == 1 && (((RSAParameters)privateKey).D == null || ((RSAParameters)privateKey).D.Length == 0)) { if(ewY.P() && cert.de() != IntPtr.Zero) { IntPtr keyHandle = cert.de(); eJf keyStore = new eJf(); keyStore.L(keyHandle); sessionKey = keyStore.P(encryptedKey, oaep, oaepLabel, oaepHash, oaepHash); } else { throw new ewr(10192, "Unable to decrypt data (No private keys)"); } } else { sessionKey = JzP.p( privateKey, encryptedKey, oaep, oaepLabel, oaepHash, mgfHash); } keySizeBits = sessionKey.Length * 8; Log(this.logger, 3, "DECRYPT", "Decrypted secret key: (" + sessionKey.Length + " bytes)"); } catch(Exception ex) { if(oaep == false && this.useRandomKeyOnFailure) { int keyBits = eKP.L(this.encryptionAlgorithm); if(keyBits<0) throw ex; sessionKey = new byte[keyBits / 8]; JzP.cE(sessionKey); this.randomKeyUsed = true; } else { throw ex; } }
               // CBC ciphers use PKCS7 padding so TransformFinalBlock can remove it; GCM uses
               // none. tail holds one input block. Any failure here is rethrown as code 10192,
               // with the inner code added when it is an ewr.
               System.Security.Cryptography.SymmetricAlgorithm cipher = null; bool gcm = false; if(this.encryptionAlgorithm.Equals("1.2.840.113549.3.7")) { cipher = JzP.a("3des"); } else if(this.encryptionAlgorithm.Equals("1.2.840.113549.3.2")) { cipher = JzP.a("rc2"); } else if(this.encryptionAlgorithm.Equals("1.3.14.3.2.7")) { cipher = JzP.a("des"); } else if(this.encryptionAlgorithm.Equals("1.2.840.113549.3.4")) { cipher = JzP.a("rc4"); } else if(this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.2" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.22" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.42") { cipher = JzP.a("aes"); } else if(this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.6" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.26" || this.encryptionAlgorithm == "2.16.840.1.101.3.4.1.46") { cipher = JzP.a("aes-gcm"); gcm = true; } if(!gcm) { JzP.k(cipher, PaddingMode.PKCS7); this.decryptor = cipher.CreateDecryptor(sessionKey, iv); } else { JzP.k(cipher, PaddingMode.None); this.decryptor = ((Jrg)cipher).Ay(sessionKey, iv, null, null); } this.tail = new byte[this.decryptor.InputBlockSize]; } catch(Exception ex) { string message = "Unable to decrypt message: " + ewr.n(ex); if(ex is ewr) { message += " (Code " + ((ewr)ex).E().ToString() + ")"; } throw new eai(ex, 10192, message); } }
        /// <summary>
        /// Returns the index of the first certificate whose serial and issuer match or whose key id
        /// matches, or -1. An odd-length hex serial gets a leading zero, so "ABC" becomes bytes 0A
        /// BC.
        /// </summary>
        private int FindCertificate(eKi recipientId, byte[] keyId, Bha candidates, string[] matchedIssuer) { int found = -1; if(candidates == null || candidates.Count == 0) return - 1; byte[] recipientSerial = new JaY(1, recipientId.k.v).i(); for(int idx = 0; idx < candidates.Count; idx++) { etP cert = (etP)candidates[idx]; string serial = cert.UZ(); serial = ( serial.Length % 2 == 1 ? "0" + serial : serial); byte[] certKeyId; if(!ewa.lP(serial)) { byte[] certSerial = ewa.Bs(serial); if(egw.OW(recipientSerial, certSerial) && IssuerMatches(cert.Um(), recipientId)) { found = idx; matchedIssuer[0] = cert.Um(); break; } } certKeyId = cert.Us(); if(certKeyId != null && certKeyId.Length != 0 && i(keyId, certKeyId)) { found = idx; break; } } return found; }
        /// <summary>
        /// Logs each RecipientInfo at level 2, showing the key id when one exists and issuer and
        /// serial otherwise. Encrypted keys are logged only at level 3.
        /// </summary>
        public static void E(eaC log, eKz envelope, string category) { if (log != null && log.rv() >= 2 && log.rO()){ Log(log, 2, category, "RecipientInfo count: " + envelope.t.a()); for (int idx = 0; idx < envelope.t.a(); idx++) { eKo recipient = (eKo)envelope.t.w(idx); Log(log, 2, category, "-----BEGIN RecipientInfo " + idx + "-----"); Log(log, 2, category, "CMSVersion      : " + recipient.d.v); if(recipient.j.v.Length != 0) { Log(log, 2, category, "SubjectKeyIdentifier   : " + ewa.Bt(recipient.j.v)); } else { Log(log, 2, category, "Issuer          : " + egw.B(recipient.k.Y.s)); Log(log, 2, category, "SerialNumber    : " + ewa.Bt(recipient.k.k.v)); } Log(log, 2, category, "KeyEncryptionAlg: " + recipient.s.s.a + " (" + egw.Gf(recipient.s.s.a) + ")"); Log(log, 3, category, "EncryptedKey    : (" + recipient.B.v.Length + " bytes) " + ewa.Bt(recipient.B.v)); Log(log, 2, category, "-----END RecipientInfo " + idx + "-----"); } Log(log, 2, category, "ContentEncryptionAlg: " + envelope.h.wbo.s.a + " (" + egw.Gf(envelope.h.wbo.s.a) + ") "); } }
        /// <summary>
        /// Input under 512 bytes never left the probe, so it is parsed here. The parser must report
        /// completion before the last output. If the final block fails after a random key was used,
        /// the error is swallowed and last keeps ewY.h.
        /// </summary>
        public void M() { byte[] remaining = this.pemDetector.rG(); if(remaining != null) n(remaining, 0, remaining.Length); if(this.detectBase64){ if(this.probe != null && this.probe.j() > 0){ byte[] probed = this.probe.V(); this.probe = null; n(probed, 0, probed.Length); } } if(isGcm) { if(!parser.x) { throw new eai(447, "No more data."); } FinishGcm(); } else { if(bufferedCount > 0) { DecryptBlocks(buffer, 0, bufferedCount); } if(!parser.x) { throw new eai(447, "No more data."); } byte[] last = ewY.h; try { last = this.decryptor.TransformFinalBlock(this.tail, 0, this.tailLength); } catch { if (this.randomKeyUsed == false) throw new eai(10192, "Could not decode message."); } output.AZ(last, 0, last.Length, true); } }
        /// <summary>
        /// The last block is always held back in tail for TransformFinalBlock, even when the data
        /// divides evenly. With 16-byte blocks, 40 bytes keep 8 and decrypt 32, and 48 bytes keep
        /// 16 and decrypt 32.
        /// </summary>
        private void DecryptBlocks(byte[] data, int offset, int length) { this.work.B(); this.work.Ap(this.tail, 0, this.tailLength); this.work.Ap(data, offset, offset + length); this.tailLength = this.work.j() % this.decryptor.InputBlockSize; this.tailLength = this.tailLength > 0 ? this.tailLength : this.decryptor.InputBlockSize; int ready = this.work.j() - this.tailLength; Bhu.k(this.work.V(), ready, this.tail, 0, this.tailLength); if(ready>0) { byte[] decrypted = new byte[ready]; int produced = 0; try { produced = this.decryptor.TransformBlock(this.work.V(), 0, ready, decrypted, 0); } catch(Exception ex) { throw new eai(10220, "Unknown crypto error: " + ewr.n(ex)); } output.AZ(decrypted, 0, produced, false); } }
        /// <summary>
        /// Two null arrays count as equal; otherwise lengths and every byte must match.
        /// </summary>
        public static bool i(byte[] first, byte[] second) { if (first == null && second == null) return true; else if (first == null || second == null) return false; else if (first.Length != second.Length) return false; else { for (int idx = 0; idx < first.Length; idx++) if (first[idx] != second[idx]) return false; return true; } }

        /// <summary>
        /// Writes only when the logger is enabled and its level is at least the message level.
        /// </summary>
        private static void Log(eaC log, int level, string category, string message) { if (log != null && log.rv() >= level && log.rO()) { log.Wf(level, message, category); } }

        protected internal Hashtable wuk = new Hashtable();
        private int tailLength = 0;
        private byte[] tail = null;
        private string recipientCert = "";
        private string recipientCertBlob = "";
        /// <summary>
        /// Parsed input not yet consumed by ehB, carried into the next n call.
        /// </summary>
        private byte[] pending = new byte[0];
        private int bufferedCount = 0;
        /// <summary>
        /// Ciphertext waiting for DecryptBlocks, used only for non-GCM content.
        /// </summary>
        private byte[] buffer = new byte[65536];
        /// <summary>
        /// Holds the first input until 512 bytes are present for Base64 detection; null once
        /// detection has run.
        /// </summary>
        private edB probe = new edB();
        private eoz base64Decoder = null;
        private bool useRandomKeyOnFailure = true;
        private bool detectBase64 = true;
        private bool randomKeyUsed = false;
        private bool isGcm = false;
        private edB gcmData = null;
        private Bha certificates = new Bha();
        private eaS output = null;
        private ehB parser = null;
        private eaf owner = null;
        private eaP pemDetector = new eaP();
        private ICryptoTransform decryptor = null;
        private edB work = new edB();
        private int keySizeBits = 0;
        private string encryptionAlgorithm;
        private string keyEncryptionAlgorithm;
        private bool requireOaep = false;
        private eaC logger = null;
    }
}
