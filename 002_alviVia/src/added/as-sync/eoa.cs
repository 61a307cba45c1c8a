/*
 * Turns payload bytes into the body and outer headers of a secured S/MIME entity, with the
 * settings held in fields and set through the short-named accessors until j() restores their
 * defaults. n() buffers the whole input, builds a MIME entity from the inner headers and content,
 * then applies compression, signing and encryption in the configured order; Compress, Sign and
 * Encrypt each return a new entity and pass its headers out through an out parameter. Along the
 * way n() records in mic a digest for later MDN checking and keeps the final entity's headers for
 * k(). The four-argument k writes that mic to a file, so it must follow the n() call whose mic it
 * should hold.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Collections;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace alviVia
{
    /// <summary>
    /// Writes a secured S/MIME message (AS1, AS2, AS3 and MDNs) from its content (n): the content with its inner
    /// headers is compressed (CMS compressed data, application/pkcs7-mime; smime-type=compressed-data), signed
    /// (multipart/signed with a detached application/pkcs7-signature) and encrypted (CMS enveloped data,
    /// application/pkcs7-mime; smime-type=enveloped-data), each step wrapping the MIME entity of the one before;
    /// compression comes before signing unless ng(false). With base64, the CMS parts (pkcs7-mime bodies) are sent base64, else binary; the signature part is base64 unless ne(true). k() gives the outer headers of the result, Y() the
    /// message integrity check (base64) of the entity that was signed, or of the content when nothing is
    /// signed. The CMS structures are made with BouncyCastle.
    /// </summary>
    internal sealed class eoa
    {
        /// <summary>
        /// Set once by the constructor; j() leaves it as it is.
        /// </summary>
        private readonly object context;
        private string encryptionAlgorithm = "3DES";
        private Bha recipients = new Bha();
        private etP signer;
        private etP rolloverSigner;
        private bool pss;
        private bool oaep;
        private bool compressFirst = true;
        private bool wrapDigestInfo = true;
        private bool binarySignature;
        private string signatureAlgorithm = "";
        private string oaepHash = "";
        private string mgfHash = "";
        private string oaepParameters = "";
        private eaC logger;
        private bool includeCertificates = true;
        private bool timestamp = true;
        private bool includeCapabilities = true;
        private bool includeSigningTime = true;
        private bool hasTransferEncoding;
        private string capabilities = "";
        private int signerIdType;
        private int recipientIdType;
        private string headers = "";
        /// <summary>
        /// Set by each n() call; null before the first one and after j().
        /// </summary>
        private byte[] mic;

        public eoa(object context)
        {
            this.context = context;
        }

        /// <summary>Restores the defaults.</summary>
        public void j()
        {
            encryptionAlgorithm = "3DES";
            recipients = new Bha();
            signer = rolloverSigner = null;
            pss = oaep = binarySignature = hasTransferEncoding = false;
            compressFirst = wrapDigestInfo = includeCertificates = timestamp = includeCapabilities = includeSigningTime = true;
            signatureAlgorithm = oaepHash = mgfHash = oaepParameters = capabilities = headers = "";
            signerIdType = recipientIdType = 0;
            mic = null;
        }

        // ---- settings ----

        /// <summary>The content encryption algorithm (a name such as 3DES or AES256, or an OID).</summary>
        public string H() { return encryptionAlgorithm; }
        /// <summary>
        /// Values for which ewa.lP is true fall back to 3DES, the same default j() restores.
        /// </summary>
        public void V(string value) { encryptionAlgorithm = ewa.lP(value) ? "3DES" : value; }
        /// <summary>The recipients' certificates (etP).</summary>
        public Bha w() { return recipients; }
        /// <summary>
        /// Null becomes an empty list, so a later encrypting n() fails with error 10199 instead of
        /// a null reference.
        /// </summary>
        public void n(Bha value) { recipients = value ?? new Bha(); }
        public etP t() { return signer; }
        public void g(etP value) { signer = value; }
        public etP u() { return rolloverSigner; }
        public void S(etP value) { rolloverSigner = value; }
        /// <summary>Whether RSA signatures use PSS.</summary>
        public bool dj() { return pss; }
        public void nM(bool value) { pss = value; }
        /// <summary>Whether RSA key transport uses OAEP.</summary>
        public bool i() { return oaep; }
        public void C(bool value) { oaep = value; }
        /// <summary>Whether compression comes before signing.</summary>
        public bool P() { return compressFirst; }
        public void ng(bool value) { compressFirst = value; }
        public bool C() { return wrapDigestInfo; }
        public void nO(bool value) { wrapDigestInfo = value; }
        public void nf(eaC value) { logger = value; }
        /// <summary>The OAEP hash, mask generation hash and parameters.</summary>
        public void H(string value) { oaepHash = value ?? ""; }
        public void Y(string value) { mgfHash = value ?? ""; }
        public void z(string value) { oaepParameters = value ?? ""; }
        /// <summary>Whether the signature part is sent binary rather than base64.</summary>
        public void ne(bool value) { binarySignature = value; }
        /// <summary>The signature's hash algorithm (sha-256 by default).</summary>
        public void np(string value) { signatureAlgorithm = value ?? ""; }
        public void nn(bool value) { includeCertificates = value; }
        public void nU(bool value) { timestamp = value; }
        public void nA(bool value) { includeCapabilities = value; }
        public void nS(bool value) { includeSigningTime = value; }
        public void L(bool value) { hasTransferEncoding = value; }
        public void nJ(string value) { capabilities = value ?? ""; }
        public void M(int value) { signerIdType = value; }
        public void t(int value) { recipientIdType = value; }

        /// <summary>The outer headers of the last message written.</summary>
        public string k() { return headers; }

        /// <summary>The message integrity check of the last message written (base64 of the digest, as bytes).</summary>
        public byte[] Y() { return mic; }

        // ---- writing ----

        /// <summary>
        /// Writes the message: returns its body; k() gives its headers. Without a step, the content is returned as
        /// it is. micAlgorithm: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512, 0 the signature's hash.
        /// </summary>
        public BSi n(BSi input, bool encrypt, bool compress, bool sign, string innerHeaders, bool base64, int micAlgorithm)
        {
            // The whole input is buffered, since the digests and the CMS generators need the
            // complete content.
            byte[] content = ReadAll(input);
            // Cleared first so that a failure later in this call does not leave the previous
            // message's headers for k(), and so that the no-step path returns with empty headers.
            headers = "";
            // With no explicit MIC algorithm, the signature's hash is used when signing, else
            // sha1.
            string micHash = MicHash(micAlgorithm, sign);
            if (!encrypt && !compress && !sign)
            {
                // Nothing to wrap: the MIC covers the bare content without inner headers, and the
                // content comes back unchanged.
                mic = Digest(micHash, content);
                return new BSK(content);
            }
            // From here on, entity is a whole MIME entity, headers then blank line then body, and
            // each step wraps the previous entity as its own body.
            byte[] entity = Entity(innerHeaders, content);
            string entityHeaders = innerHeaders;
            bool micDone = false;
            // Compression runs now when it is set to come first or when no signing step follows.
            // Its MIC is over the uncompressed entity, but signing below overwrites it.
            if (compress && (compressFirst || !sign))
            {
                mic = Digest(micHash, entity);
                micDone = true;
                entity = Compress(entity, base64, out entityHeaders);
            }
            if (sign)
            {
                // The MIC is recomputed over exactly the entity that gets signed. Example:
                // compress and sign with ng(true) leave mic as the digest of the pkcs7-mime
                // compressed entity, not of the original content.
                mic = Digest(micHash, entity);
                micDone = true;
                entity = Sign(entity, out entityHeaders, micHash);
            }
            // With ng(false), the multipart/signed entity itself is compressed, and the MIC stays
            // the one over the signed entity.
            if (compress && !compressFirst && sign) entity = Compress(entity, base64, out entityHeaders);
            // Encryption only: the MIC covers the entity including its inner headers.
            if (!micDone) mic = Digest(micHash, entity);
            if (encrypt) entity = Encrypt(entity, base64, out entityHeaders);
            // Only the body of the final entity is returned; its headers go to the field that k()
            // returns, for the transport to send.
            byte[] body = Body(entity);
            headers = entityHeaders;
            return new BSK(body);
        }

        /// <summary>A detached CMS signature (DER) of the data, made with the signing certificate.</summary>
        public byte[] nx(byte[] data)
        {
            // Uses the same signer setup as a signing n() call, so it also throws 10222 when no
            // signing certificate is set.
            return SignedData(data).GetEncoded("DER");
        }

        /// <summary>Keeps what a later asynchronous MDN is verified against: a file named after the message id in the directory.</summary>
        public void k(string directory, string mdnOptions, string messageId, string customData)
        {
            // Values are appended as given; the MIC goes in through ewa.Br, or as empty text when
            // no message has been written yet.
            StringBuilder info = new StringBuilder();
            info.Append("<AsyncMDNVerificationData>\n");
            info.Append("<MessageId>").Append(messageId).Append("</MessageId>\n");
            info.Append("<OriginalContentMIC>").Append(mic == null ? "" : ewa.Br(mic)).Append("</OriginalContentMIC>\n");
            info.Append("<OriginalMDNOptions>").Append(mdnOptions).Append("</OriginalMDNOptions>\n");
            if (!ewa.lP(customData)) info.Append("<CustomData>").Append(customData).Append("</CustomData>\n");
            info.Append("</AsyncMDNVerificationData>\n");
            try
            {
                Directory.CreateDirectory(directory);
                // The file is named by the message id exactly, so the same id must be used to find
                // it later; File.WriteAllBytes replaces an existing file of that name.
                File.WriteAllBytes(Path.Combine(directory, messageId), ewa.BU(info.ToString()));
            }
            catch (Exception ex)
            {
                throw new ewr(ex, 614, "Cannot write the MDN verification data: " + ex.Message);
            }
        }

        private static byte[] ReadAll(BSi input)
        {
            MemoryStream all = new MemoryStream();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = input.Af(chunk, 0, chunk.Length)) > 0) all.Write(chunk, 0, count);
            return all.ToArray();
        }

        private static byte[] Entity(string entityHeaders, byte[] body)
        {
            // Without inner headers the content itself is the entity, with no header block.
            if (ewa.lP(entityHeaders)) return body;
            // The header block must end in CRLF, and one more CRLF adds the blank line before the
            // body. Example: "Content-Type: text/plain" becomes "Content-Type: text/plain\r\n\r\n"
            // followed by the body.
            string head = entityHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? entityHeaders : entityHeaders + "\r\n";
            byte[] h = ewa.BU(head + "\r\n");
            byte[] all = new byte[h.Length + body.Length];
            Buffer.BlockCopy(h, 0, all, 0, h.Length);
            Buffer.BlockCopy(body, 0, all, h.Length, body.Length);
            return all;
        }

        /// <summary>The body of an entity (what follows its headers).</summary>
        private static byte[] Body(byte[] entity)
        {
            // edB.H finds where the header block ends, and end + 4 skips the four-byte separator
            // there; with no separator found, the entity is taken to be all body.
            int end = edB.H(entity, ewY.c);
            if (end < 0) return entity;
            byte[] body = new byte[entity.Length - end - 4];
            Buffer.BlockCopy(entity, end + 4, body, 0, body.Length);
            return body;
        }

        private string MicHash(int micAlgorithm, bool sign)
        {
            switch (micAlgorithm)
            {
                case 1: return "sha1";
                case 2: return "md5";
                case 3: return "sha-224";
                case 4: return "sha-256";
                case 5: return "sha-384";
                case 6: return "sha-512";
            }
            // Any other value, 0 included, picks the signature's hash when signing and sha1
            // otherwise.
            return sign ? HashName() : "sha1";
        }

        private static byte[] Digest(string hash, byte[] data)
        {
            return ewa.C(eiC.S(hash, data), false);
        }

        private string HashName()
        {
            // The configured signature algorithm, or SHA256 when none is set, is normalized
            // through eaL and mapped to a MIC name; any name not listed, sha256 included, gives
            // sha-256.
            string name = eaL.o(eaL.a(ewa.lP(signatureAlgorithm) ? "SHA256" : signatureAlgorithm.ToUpperInvariant())).ToLowerInvariant();
            switch (name)
            {
                case "sha1": return "sha1";
                case "md5": return "md5";
                case "sha224": return "sha-224";
                case "sha384": return "sha-384";
                case "sha512": return "sha-512";
                default: return "sha-256";
            }
        }

        private byte[] Compress(byte[] entity, bool base64, out string entityHeaders)
        {
            // The entity, headers included, is compressed with zlib into CMS compressed data.
            CmsCompressedData compressed = new CmsCompressedDataGenerator().Generate(new CmsProcessableByteArray(entity), CmsCompressedDataGenerator.ZLib);
            return Pkcs7Mime("compressed-data", "smime.p7z", compressed.GetEncoded(), base64, out entityHeaders);
        }

        /// <summary>An application/pkcs7-mime entity of the CMS structure, its body base64 or binary.</summary>
        private static byte[] Pkcs7Mime(string smimeType, string name, byte[] der, bool base64, out string entityHeaders)
        {
            // The same file name serves as the name parameter and the attachment filename,
            // smime.p7z or smime.p7m.
            entityHeaders = "Content-Type: application/pkcs7-mime; smime-type=" + smimeType + "; name=\"" + name + "\"\r\n"
                + "Content-Transfer-Encoding: " + (base64 ? "base64" : "binary") + "\r\nContent-Disposition: attachment; filename=\"" + name + "\"\r\n";
            return Entity(entityHeaders, base64 ? ewa.n(der, 0, der.Length, true) : der);
        }

        private CmsSignedData SignedData(byte[] entity)
        {
            if (signer == null) throw new ewr(10222, "No digital id was specified.");
            CmsSignedDataGenerator generator = new CmsSignedDataGenerator();
            System.Collections.Generic.List<X509Certificate> certs = new System.Collections.Generic.List<X509Certificate>();
            // A rollover certificate adds a second signer over the same content, each with its own
            // SignerInfo, and both certificates go into the list.
            foreach (etP cert in rolloverSigner == null ? new[] { signer } : new[] { signer, rolloverSigner })
            {
                X509Certificate bc = Bc(cert);
                SignerInfoGeneratorBuilder builder = new SignerInfoGeneratorBuilder();
                // With signing time off, the builder gets a signed attribute generator started
                // from an empty attribute table instead of its default one.
                if (!includeSigningTime) builder.WithSignedAttributeGenerator(new DefaultSignedAttributeTableGenerator(new Org.BouncyCastle.Asn1.Cms.AttributeTable(new System.Collections.Generic.Dictionary<DerObjectIdentifier, object>())));
                if (signerIdType == 1) builder.SetDirectSignature(false);
                generator.AddSignerInfoGenerator(builder.Build(new Asn1SignatureFactory(SignatureName(cert), PrivateKey(cert)), bc));
                certs.Add(bc);
            }
            // Certificates are embedded only when nn(true), the default.
            if (includeCertificates) generator.AddCertificates(CollectionUtilities.CreateStore(certs));
            // false leaves the content out of the structure, giving a detached signature;
            // multipart/signed carries the content itself as its first part.
            return generator.Generate(new CmsProcessableByteArray(entity), false);
        }

        private string SignatureName(etP cert)
        {
            // The hash name loses its dash and is upper-cased, e.g. sha-256 becomes SHA256, giving
            // SHA256WITHECDSA for key type 3, SHA256WITHDSA for type 2, and otherwise
            // SHA256WITHRSA, or SHA256WITHRSAANDMGF1 with PSS.
            string hash = HashName().Replace("-", "").ToUpperInvariant();
            if (cert.UJ() == 3) return hash + "WITHECDSA";
            if (cert.UJ() == 2) return hash + "WITHDSA";
            return hash + (pss ? "WITHRSAANDMGF1" : "WITHRSA");
        }

        private byte[] Sign(byte[] entity, out string entityHeaders, string micHash)
        {
            byte[] signature = SignedData(entity).GetEncoded("DER");
            // A new random boundary each time; 32 hex digits make a clash with the entity's bytes
            // unlikely.
            string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            StringBuilder part = new StringBuilder();
            part.Append("\r\n--").Append(boundary).Append("\r\n");
            part.Append("Content-Type: application/pkcs7-signature; name=\"smime.p7s\"\r\n");
            part.Append("Content-Transfer-Encoding: ").Append(binarySignature ? "binary" : "base64").Append("\r\n");
            part.Append("Content-Disposition: attachment; filename=\"smime.p7s\"\r\n\r\n");
            MemoryStream body = new MemoryStream();
            // Layout: opening delimiter, the signed entity byte for byte, the signature part's
            // delimiter and headers, the signature, then the closing delimiter. The entity must
            // not change here, since the signature covers exactly these bytes.
            Write(body, ewa.BU("--" + boundary + "\r\n"));
            Write(body, entity);
            Write(body, ewa.BU(part.ToString()));
            Write(body, binarySignature ? signature : ewa.n(signature, 0, signature.Length, true));
            Write(body, ewa.BU("\r\n--" + boundary + "--\r\n"));
            // micalg names the MIC hash, which differs from the signature's hash when an explicit
            // MIC algorithm was asked for.
            entityHeaders = "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + micHash
                + "; boundary=\"" + boundary + "\"\r\n";
            return Entity(entityHeaders, body.ToArray());
        }

        private static void Write(Stream stream, byte[] data)
        {
            stream.Write(data, 0, data.Length);
        }

        private byte[] Encrypt(byte[] entity, bool base64, out string entityHeaders)
        {
            // At least one recipient certificate is needed, and each one becomes a key-transport
            // recipient.
            if (recipients.Count == 0) throw new ewr(10199, "An encryption certificate was not specified.");
            CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
            foreach (etP cert in recipients)
            {
                X509Certificate bc = Bc(cert);
                if (oaep)
                {
                    // The OAEP hash, SHA1 when unset, goes without dashes into the cipher name,
                    // e.g. SHA256 gives RSA/NONE/OAEPWITHSHA256ANDMGF1PADDING.
                    string hash = (ewa.lP(oaepHash) ? "SHA1" : eaL.o(eaL.a(oaepHash.ToUpperInvariant()))).ToUpperInvariant().Replace("-", "");
                    generator.AddRecipientInfoGenerator(new KeyTransRecipientInfoGenerator(bc, new Asn1KeyWrapper("RSA/NONE/OAEPWITH" + hash + "ANDMGF1PADDING", bc)));
                }
                else if (recipientIdType == 1 && cert.Us().Length > 0)
                {
                    // With recipient id type 1 and a non-empty identifier from Us(), the recipient
                    // is named by that subject key identifier, with the certificate's public key,
                    // instead of by issuer and serial number.
                    generator.AddKeyTransRecipient(PublicKeyFactory.CreateKey(bc.CertificateStructure.SubjectPublicKeyInfo), cert.Us());
                }
                else
                {
                    // Default: the recipient is identified by the certificate's issuer and serial
                    // number.
                    generator.AddKeyTransRecipient(bc);
                }
            }
            string name = encryptionAlgorithm.ToUpperInvariant();
            string oid = eaL.a(name);
            CmsEnvelopedData enveloped;
            try
            {
                // The RC2-CBC OID also needs a key size, read from the end of the name: a name
                // ending in 40 gives 40 bits, in 64 gives 64, anything else 128.
                if (oid == "1.2.840.113549.3.2")
                    enveloped = generator.Generate(new CmsProcessableByteArray(entity), oid, name.EndsWith("40", StringComparison.Ordinal) ? 40 : name.EndsWith("64", StringComparison.Ordinal) ? 64 : 128);
                else
                    enveloped = generator.Generate(new CmsProcessableByteArray(entity), oid);
            }
            catch (CmsException ex)
            {
                // CMS generation errors become error 10220; other exceptions pass through
                // unchanged.
                throw new ewr(ex, 10220, "Unable to encrypt: " + ex.Message);
            }
            return Pkcs7Mime("enveloped-data", "smime.p7m", enveloped.GetEncoded(), base64, out entityHeaders);
        }

        private static X509Certificate Bc(etP cert)
        {
            // The encoding from vh() is parsed afresh into a BouncyCastle certificate on each
            // call.
            return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.vh());
        }

        private static AsymmetricKeyParameter PrivateKey(etP cert)
        {
            // Key type 1 is RSA, taken from the .NET parameters egw.i returns; any other type is
            // read as the JzK from egw.R, its H bytes an unsigned private scalar on the domain
            // from Domain().
            if (cert.UJ() == 1) return DotNetUtilities.GetRsaKeyPair((RSAParameters)egw.i(cert)).Private;
            JzK key = (JzK)egw.R(cert);
            // A certificate without private key bytes cannot sign, and gets error 10222, the same
            // code as a missing signer.
            if (key.H == null) throw new ewr(10222, "No private key found for the certificate.");
            return new ECPrivateKeyParameters(new Org.BouncyCastle.Math.BigInteger(1, key.H), key.Domain());
        }
    }
}
