using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Security;
using X509Certificate = Org.BouncyCastle.X509.X509Certificate;

namespace alviVia
{
    /// <summary>
    /// Writes a secured S/MIME message of the async engine (AS1, AS2, AS3 and MDNs) from its content (h): the
    /// content with its inner headers is compressed (CMS compressed data written by JhK), signed (multipart/signed
    /// written by Jhh over a digesting Jhf) and encrypted (CMS enveloped data), each step wrapping the MIME entity of
    /// the one before; compression comes before signing unless z(false). With base64, the pkcs7-mime bodies are sent
    /// base64, else binary; the signature part is base64 unless o(true). R() gives the outer headers of the result,
    /// w() the message integrity check (base64) of the entity that was signed, or of the content when nothing is
    /// signed. The twin of the sync eoa; the enveloped data is made with BouncyCastle.
    /// </summary>
    internal sealed class Jha
    {
        private readonly object context;
        private string encryptionAlgorithm = "3DES";
        private Joi recipients = new Joi();
        private No signer;
        private No rolloverSigner;
        private bool pss;
        private bool oaep;
        private bool compressFirst = true;
        private bool wrapDigestInfo = true;
        private bool binarySignature;
        private string signatureAlgorithm = "";
        private string oaepHash = "";
        private string mgfHash = "";
        private string oaepParameters = "";
        private JSC logger;
        private bool includeCertificates = true;
        private bool timestamp = true;
        private bool includeChain;
        private bool signedAttributes = true;
        private bool contentHeaders;
        private string capabilities = "";
        private int signerIdType;
        private int recipientIdType;
        private string headers = "";
        private byte[] mic;

        public Jha(object context)
        {
            this.context = context;
        }

        /// <summary>Restores the defaults.</summary>
        public void M()
        {
            encryptionAlgorithm = "3DES";
            recipients = new Joi();
            signer = rolloverSigner = null;
            pss = oaep = binarySignature = includeChain = contentHeaders = false;
            compressFirst = wrapDigestInfo = includeCertificates = timestamp = signedAttributes = true;
            signatureAlgorithm = oaepHash = mgfHash = oaepParameters = capabilities = headers = "";
            signerIdType = recipientIdType = 0;
            mic = null;
        }

        // ---- settings ----

        /// <summary>The content encryption algorithm (a name such as 3DES or AES256, or an OID).</summary>
        public string i() { return encryptionAlgorithm; }
        public void M(string value) { encryptionAlgorithm = JqY.bL(value) ? "3DES" : value; }
        /// <summary>The recipients' certificates (No).</summary>
        public Joi B() { return recipients; }
        public void R(Joi value) { recipients = value ?? new Joi(); }
        /// <summary>The signing certificate (t sets it) and the rollover signing certificate (L sets it).</summary>
        public No D() { return signer; }
        public void t(No value) { signer = value; }
        public No k() { return rolloverSigner; }
        public void L(No value) { rolloverSigner = value; }
        /// <summary>Whether RSA signatures use PSS.</summary>
        public bool GM() { return pss; }
        public void RL(bool value) { pss = value; }
        /// <summary>Whether RSA key transport uses OAEP.</summary>
        public bool n() { return oaep; }
        public void n(bool value) { oaep = value; }
        /// <summary>Whether compression comes before signing.</summary>
        public bool V() { return compressFirst; }
        public void z(bool value) { compressFirst = value; }
        /// <summary>Whether an RSA PKCS#1 v1.5 signature signs a DigestInfo (else the bare digest).</summary>
        public bool z() { return wrapDigestInfo; }
        public void RR(bool value) { wrapDigestInfo = value; }
        public void Rv(JSC value) { logger = value; }
        /// <summary>The OAEP hash, mask generation hash and parameters.</summary>
        public void B(string value) { oaepHash = value ?? ""; }
        public void H(string value) { mgfHash = value ?? ""; }
        public void k(string value) { oaepParameters = value ?? ""; }
        /// <summary>Whether the signature part is sent binary rather than base64.</summary>
        public void o(bool value) { binarySignature = value; }
        /// <summary>The signature's hash algorithm (sha-256 by default).</summary>
        public void S(string value) { signatureAlgorithm = value ?? ""; }
        /// <summary>Whether the signer's certificate goes with the signature.</summary>
        public void a(bool value) { includeCertificates = value; }
        public void j(bool value) { timestamp = value; }
        /// <summary>Whether the certificates of the signer's chain go with it too.</summary>
        public void X(bool value) { includeChain = value; }
        /// <summary>Whether the signature carries signed attributes (content type, signing time, digest, capabilities).</summary>
        public void w(bool value) { signedAttributes = value; }
        public void u(bool value) { contentHeaders = value; }
        /// <summary>The S/MIME capabilities announced ("oid" or "oid-number", comma-separated).</summary>
        public void Rt(string value) { capabilities = value ?? ""; }
        /// <summary>How the signer is named: 0 issuer and serial number, 1 subject key identifier.</summary>
        public void F(int value) { signerIdType = value; }
        /// <summary>How a recipient is named: 0 issuer and serial number, 1 subject key identifier.</summary>
        public void i(int value) { recipientIdType = value; }

        /// <summary>The outer headers of the last message written.</summary>
        public string R() { return headers; }

        /// <summary>The message integrity check of the last message written (base64 of the digest, as bytes).</summary>
        public byte[] w() { return mic; }

        // ---- writing ----

        /// <summary>
        /// Writes the message: returns its body; R() gives its headers. Without a step, the content is returned as
        /// it is. micAlgorithm: 1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512, 0 the signature's hash.
        /// </summary>
        public JaJ h(JaJ input, bool encrypt, bool compress, bool sign, string innerHeaders, bool base64, int micAlgorithm)
        {
            byte[] content = ReadAll(input);
            headers = "";
            int micId = micAlgorithm != 0 ? micAlgorithm : sign ? HashId() : 1;
            if (!encrypt && !compress && !sign)
            {
                mic = Digest(micId, content);
                return new JaJ(new MemoryStream(content, false));
            }
            byte[] entity = Entity(innerHeaders, content);
            string entityHeaders = innerHeaders;
            bool micDone = false;
            if (compress && (compressFirst || !sign))
            {
                mic = Digest(micId, entity);
                micDone = true;
                entity = Compress(entity, base64, out entityHeaders);
            }
            if (sign)
            {
                entity = Sign(entity, micId, out entityHeaders);
                micDone = true;
            }
            if (compress && !compressFirst && sign) entity = Compress(entity, base64, out entityHeaders);
            if (!micDone) mic = Digest(micId, entity);
            if (encrypt) entity = Encrypt(entity, base64, out entityHeaders);
            headers = entityHeaders;
            return new JaJ(new MemoryStream(Body(entity), false));
        }

        /// <summary>A detached CMS signature (DER) of the data, made with the signing certificate.</summary>
        public byte[] RF(byte[] data)
        {
            byte[] digest = ox.Y(HashName(HashId()), data);
            return Jhh.W(digest, Signers(), HashId(), signedAttributes, includeCertificates, includeChain, wrapDigestInfo, pss, signerIdType, "1.2.840.113549.1.7.1", logger, capabilities);
        }

        /// <summary>Keeps what a later asynchronous MDN is verified against: a file named after the message id in the directory.</summary>
        public void E(string directory, string mdnOptions, string messageId, string customData)
        {
            StringBuilder info = new StringBuilder();
            info.Append("<AsyncMDNVerificationData>\n");
            info.Append("<MessageId>").Append(messageId).Append("</MessageId>\n");
            info.Append("<OriginalContentMIC>").Append(mic == null ? "" : JqY.UQ(mic)).Append("</OriginalContentMIC>\n");
            info.Append("<OriginalMDNOptions>").Append(mdnOptions).Append("</OriginalMDNOptions>\n");
            if (!JqY.bL(customData)) info.Append("<CustomData>").Append(customData).Append("</CustomData>\n");
            info.Append("</AsyncMDNVerificationData>\n");
            try
            {
                Directory.CreateDirectory(directory);
                File.WriteAllBytes(Path.Combine(directory, messageId), JqY.Ux(info.ToString()));
            }
            catch (Exception ex)
            {
                throw new Jqo(ex, 614, "Cannot write the MDN verification data: " + ex.Message);
            }
        }

        private static byte[] ReadAll(JaJ input)
        {
            MemoryStream all = new MemoryStream();
            byte[] chunk = new byte[65536];
            int count;
            while ((count = input.Wd(chunk)) > 0) all.Write(chunk, 0, count);
            return all.ToArray();
        }

        private static byte[] Entity(string entityHeaders, byte[] body)
        {
            if (JqY.bL(entityHeaders)) return body;
            string head = entityHeaders.EndsWith("\r\n", StringComparison.Ordinal) ? entityHeaders : entityHeaders + "\r\n";
            byte[] h = JqY.Ux(head + "\r\n");
            byte[] all = new byte[h.Length + body.Length];
            Buffer.BlockCopy(h, 0, all, 0, h.Length);
            Buffer.BlockCopy(body, 0, all, h.Length, body.Length);
            return all;
        }

        /// <summary>The body of an entity (what follows its headers).</summary>
        private static byte[] Body(byte[] entity)
        {
            for (int i = 0; i + 3 < entity.Length; i++)
                if (entity[i] == 13 && entity[i + 1] == 10 && entity[i + 2] == 13 && entity[i + 3] == 10) return JqY.S(entity, i + 4, entity.Length - i - 4);
            return entity;
        }

        /// <summary>The hash of the signature as a digest id of Jhf (1 sha1, 2 md5, 3 sha-224, 4 sha-256, 5 sha-384, 6 sha-512).</summary>
        private int HashId()
        {
            string name = JSL.j(JSL.n(JqY.bL(signatureAlgorithm) ? "SHA256" : signatureAlgorithm.ToUpperInvariant())).ToLowerInvariant();
            switch (name)
            {
                case "sha1": return 1;
                case "md5": return 2;
                case "sha224": return 3;
                case "sha384": return 5;
                case "sha512": return 6;
                default: return 4;
            }
        }

        private static string HashName(int id)
        {
            switch (id)
            {
                case 1: return "sha1";
                case 2: return "md5";
                case 3: return "sha-224";
                case 5: return "sha-384";
                case 6: return "sha-512";
                default: return "sha-256";
            }
        }

        private static byte[] Digest(int id, byte[] data)
        {
            return JqY.Qy(ox.Y(HashName(id), data), false);
        }

        private Joi Signers()
        {
            if (signer == null) throw new Jqo(10222, "No digital id was specified.");
            Joi certs = new Joi();
            certs.Add(signer);
            if (rolloverSigner != null) certs.Add(rolloverSigner);
            return certs;
        }

        private byte[] Compress(byte[] entity, bool base64, out string entityHeaders)
        {
            JhK compressed = new JhK(new JaJ(new MemoryStream(entity, false)), "", logger);
            return Pkcs7Mime("compressed-data", "smime.p7z", ReadAll(compressed), base64, out entityHeaders);
        }

        /// <summary>An application/pkcs7-mime entity of the CMS structure, its body base64 or binary.</summary>
        private static byte[] Pkcs7Mime(string smimeType, string name, byte[] der, bool base64, out string entityHeaders)
        {
            entityHeaders = "Content-Type: application/pkcs7-mime; smime-type=" + smimeType + "; name=\"" + name + "\"\r\n"
                + "Content-Transfer-Encoding: " + (base64 ? "base64" : "binary") + "\r\nContent-Disposition: attachment; filename=\"" + name + "\"\r\n";
            return Entity(entityHeaders, base64 ? JqY.S(der, 0, der.Length, true) : der);
        }

        /// <summary>multipart/signed over the entity: Jhh writes it, signing the digest the Jhf took while the entity went through.</summary>
        private byte[] Sign(byte[] entity, int micId, out string entityHeaders)
        {
            int hashId = HashId();
            string boundary = "----=_Part_" + Guid.NewGuid().ToString("N");
            Jhf digesting = new Jhf(new JaJ(new MemoryStream(entity, false)), "", hashId);
            Jhh signing = new Jhh(digesting, boundary, binarySignature, signedAttributes, includeCertificates, includeChain, hashId, Signers(), wrapDigestInfo, pss, signerIdType);
            signing.g("1.2.840.113549.1.7.1");
            signing.R(capabilities);
            byte[] body = ReadAll(signing);
            mic = micId == hashId ? JqY.Qy(digesting.R(), false) : Digest(micId, entity);
            entityHeaders = "Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"; micalg=" + HashName(hashId)
                + "; boundary=\"" + boundary + "\"\r\n";
            return Entity(entityHeaders, body);
        }

        private byte[] Encrypt(byte[] entity, bool base64, out string entityHeaders)
        {
            if (recipients.Count == 0) throw new Jqo(10199, "An encryption certificate was not specified.");
            CmsEnvelopedDataGenerator generator = new CmsEnvelopedDataGenerator();
            foreach (No cert in recipients)
            {
                X509Certificate bc = new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(cert.YU());
                if (oaep)
                {
                    string hash = (JqY.bL(oaepHash) ? "SHA1" : JSL.j(JSL.n(oaepHash.ToUpperInvariant()))).ToUpperInvariant().Replace("-", "");
                    generator.AddRecipientInfoGenerator(new KeyTransRecipientInfoGenerator(bc, new Asn1KeyWrapper("RSA/NONE/OAEPWITH" + hash + "ANDMGF1PADDING", bc)));
                }
                else if (recipientIdType == 1 && cert.Yx() != null && cert.Yx().Length > 0)
                {
                    generator.AddKeyTransRecipient(PublicKeyFactory.CreateKey(bc.CertificateStructure.SubjectPublicKeyInfo), cert.Yx());
                }
                else
                {
                    generator.AddKeyTransRecipient(bc);
                }
            }
            string name = encryptionAlgorithm.ToUpperInvariant();
            string oid = JSL.n(name);
            CmsEnvelopedData enveloped;
            try
            {
                if (oid == "1.2.840.113549.3.2")
                    enveloped = generator.Generate(new CmsProcessableByteArray(entity), oid, name.EndsWith("40", StringComparison.Ordinal) ? 40 : name.EndsWith("64", StringComparison.Ordinal) ? 64 : 128);
                else
                    enveloped = generator.Generate(new CmsProcessableByteArray(entity), oid);
            }
            catch (CmsException ex)
            {
                throw new Jqo(ex, 10220, "Unable to encrypt: " + ex.Message);
            }
            return Pkcs7Mime("enveloped-data", "smime.p7m", enveloped.GetEncoded(), base64, out entityHeaders);
        }
    }
}
