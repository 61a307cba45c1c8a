/*
 * Buffers a signed S/MIME entity fed through M. On q it either splits the entity or unwraps it
 * into signed content plus CMS signed data, checks every signer with BouncyCastle in Verify, and
 * only then passes the content to the copy stream and to target.Wc. Verify is also reached through
 * a, for a detached signature given directly. Verify fills the state the getters read: the carried
 * certificates, the first verified signer's certificate, digest name, scheme, signing time and
 * capabilities, and last of all the mic over the content. normalizeMic, copy and signerCerts are
 * read during q or a, so their setters must run before it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;

namespace alviVia
{
    /// <summary>
    /// Verifies a signed S/MIME entity fed to it in pieces (M) and finished by q(): multipart/signed (the first
    /// part is the signed content, the second the detached application/pkcs7-signature) or opaque signed data
    /// (application/pkcs7-mime; smime-type=signed-data). The signer's certificate must be one of those given (B),
    /// or, when none are given, one the signature carries. The signed content then goes on to eor's next stage
    /// (Wc). The results: the digest algorithm j(), the certificates the signature carries V(), the message
    /// integrity check B() (the digest of the signed content with the signature's digest algorithm), the signer
    /// o(), the capabilities P(), the signature scheme F() and the signing time t(). CMS is handed on to
    /// BouncyCastle.
    /// </summary>
    internal sealed class eaM
    {
        /// <summary>
        /// Receives FireError(10201) just before the missing-certificate eaK is thrown; may be
        /// null.
        /// </summary>
        private readonly eaf owner;
        private readonly eor target;
        private readonly string headers;
        private readonly bool anyHash;
        /// <summary>
        /// Certificates the signer must match. When empty, Verify matches against the certificates
        /// the signature carries instead. The constructor and B replace null with an empty Bha, so
        /// this is never null.
        /// </summary>
        private Bha signerCerts;
        private bool normalizeMic;
        private bool strictOrder;
        private bool checkOnly;
        private bool checkChain;
        private BSi copy;
        private eaC log;
        /// <summary>
        /// Everything fed through M accumulates here until q reads it whole; nothing here clears
        /// it.
        /// </summary>
        private readonly MemoryStream data = new MemoryStream();
        private string digestName = "";
        /// <summary>
        /// Replaced by a fresh list on each Verify, so it holds the carried certificates of the
        /// last signature checked.
        /// </summary>
        private Bha carried = new Bha();
        private byte[] mic = new byte[0];
        /// <summary>
        /// Set only while null, so it, together with the digest name, scheme, time and
        /// capabilities, describes the first signer that verified on this instance.
        /// </summary>
        private etP signer;
        private string capabilities = "";
        private string scheme = "";
        private string signingTime = "";

        public eaM(eaf owner, eor target, Bha signerCerts, string headers) : this(owner, target, signerCerts, headers, false)
        {
        }

        public eaM(eaf owner, eor target, Bha signerCerts, string headers, bool anyHash)
        {
            this.owner = owner;
            this.target = target;
            this.signerCerts = signerCerts ?? new Bha();
            this.headers = headers ?? "";
            this.anyHash = anyHash;
        }

        /// <summary>Whether line ends of the content are made CRLF before its digest is taken.</summary>
        public void o(bool value) { normalizeMic = value; }
        public void V(bool value) { strictOrder = value; }
        /// <summary>A stream that gets a copy of the signed content.</summary>
        public void j(BSi value) { copy = value; }
        public void F(eaC value) { log = value; }
        public void P(bool value) { checkOnly = value; }
        /// <summary>Whether the signer's certificate must chain to one that is trusted.</summary>
        public void t(bool value) { checkChain = value; }
        public void B(Bha value) { signerCerts = value ?? new Bha(); }

        public string j() { return digestName; }
        public Bha V() { return carried; }
        public byte[] B() { return mic; }
        public etP o() { return signer; }
        public string P() { return capabilities; }
        public string F() { return scheme; }
        public string t() { return signingTime; }

        public void M(byte[] bytes, int offset, int length)
        {
            data.Write(bytes, offset, length);
        }

        /// <summary>Verifies what was fed and hands the signed content on.</summary>
        public void q()
        {
            byte[] all = data.ToArray();
            byte[] content;
            CmsSignedData signed;
            Bha list = new Bha();
            // The outer headers decide the format: the Content-Type value is read from them and
            // its boundary parameter taken, for example boundary="b1" on a multipart/signed type.
            eLh.n(list, headers);
            string type = eLh.S(list, "Content-Type");
            string boundary = exP.g(exP.B(type), "boundary");
            try
            {
                // Only multipart/signed with a boundary for which ewa.lP is false takes the
                // detached path; any other type is handled as opaque signed data.
                if (type.ToLowerInvariant().Contains("multipart/signed") && !ewa.lP(boundary))
                {
                    byte[] signature;
                    // Quotes around the boundary are trimmed, so "b1" becomes b1 before Split
                    // searches for --b1.
                    Split(all, boundary.Trim('"'), out content, out signature);
                    signed = new CmsSignedData(new CmsProcessableByteArray(content), signature);
                }
                else
                {
                    // Base64 is assumed when the type or the raw headers mention it, or when eor.H
                    // flags the bytes; eoz then decodes them before parsing.
                    if (type.ToLowerInvariant().Contains("base64") || headers.ToLowerInvariant().Contains("content-transfer-encoding: base64") || eor.H(all, 0, all.Length))
                        all = new eoz().a(all, 0, all.Length);
                    signed = new CmsSignedData(all);
                    MemoryStream inner = new MemoryStream();
                    // The encapsulated content is written out of the signed data, so what goes
                    // downstream is the signed payload, not the CMS wrapper.
                    signed.SignedContent.Write(inner);
                    content = inner.ToArray();
                }
            }
            catch (ewr)
            {
                // Engine errors, such as those from Split, pass through unchanged; only other
                // failures are wrapped as eaK 10196 with the inner exception kept.
                throw;
            }
            catch (Exception ex)
            {
                throw new eaK(ex, 10196, "The signed data could not be read: " + ex.Message);
            }
            // Verification comes first, so a bad signature throws before copy or target receive
            // any byte.
            Verify(signed, content);
            if (copy != null) copy.WQ(content, 0, content.Length);
            if (target != null) target.Wc(content, 0, content.Length, true);
        }

        /// <summary>Verifies a detached signature (DER, or base64 of it) of the content.</summary>
        public eaw a(byte[] content, byte[] signature, bool unused)
        {
            // A DER SEQUENCE starts with byte 0x30, so any other first byte is taken as base64
            // text for eoz to decode. An empty signature is left as is and then fails in the
            // parser below.
            if (signature.Length > 0 && signature[0] != 0x30) signature = new eoz().a(signature, 0, signature.Length);
            CmsSignedData signed;
            try
            {
                signed = new CmsSignedData(new CmsProcessableByteArray(content), signature);
            }
            catch (Exception ex)
            {
                throw new eaK(ex, 10196, "The signature could not be read: " + ex.Message);
            }
            Verify(signed, content);
            // Built from the state Verify just set; the signing time and carried certificates are
            // read only through t() and V().
            eaw result = new eaw();
            result.A = signer;
            result.M = digestName;
            result.wxy = mic;
            result.a = capabilities;
            result.N = scheme;
            return result;
        }

        /// <summary>Splits a multipart/signed body into the signed entity (as it was signed) and the signature (DER).</summary>
        private static void Split(byte[] body, string boundary, out byte[] content, out byte[] signature)
        {
            // Worked example: with boundary b and body "--b\r\nX\r\n--b\r\nH...\r\n--b--", first
            // is 0, start is 5 and second is 6, so the content is the single byte X.
            byte[] mark = ewa.BU("--" + boundary);
            int first = edB.H(body, mark);
            if (first < 0) throw new eaK(10196, "The MIME boundary was not found in the signed message.");
            int start = LineEnd(body, first + mark.Length);
            // The line break before the second boundary belongs to the delimiter, so it is left
            // out of the content. CRLF is tried first, then a bare LF, and skip records which
            // length to step over.
            int second = Find(body, ewa.BU("\r\n--" + boundary), start);
            int skip = 2;
            if (second < 0)
            {
                second = Find(body, ewa.BU("\n--" + boundary), start);
                skip = 1;
            }
            if (second < 0) throw new eaK(10196, "The signature part was not found in the signed message.");
            content = new byte[second - start];
            Buffer.BlockCopy(body, start, content, 0, content.Length);
            // partStart moves past the second boundary line; partEnd stops at the closing boundary
            // or, when that is missing, at the end of the body.
            int partStart = LineEnd(body, second + skip + mark.Length);
            int partEnd = Find(body, ewa.BU("--" + boundary), partStart);
            if (partEnd < 0) partEnd = body.Length;
            byte[] part = new byte[partEnd - partStart];
            Buffer.BlockCopy(body, partStart, part, 0, part.Length);
            // ewY.c marks where the part's headers end, and the body begins four bytes after it.
            // When the mark is absent, the whole part is taken as the body with no headers.
            int split = edB.H(part, ewY.c);
            string partHeaders = split < 0 ? "" : ewa.Bq(ewa.B(part, 0, split));
            byte[] partBody = split < 0 ? part : ewa.B(part, split + 4, part.Length - split - 4);
            // The signature is decoded as base64 when the part headers mention it or when its
            // first byte is not the 0x30 that begins DER.
            if (partHeaders.ToLowerInvariant().Contains("base64") || (partBody.Length > 0 && partBody[0] != 0x30))
                partBody = new eoz().a(partBody, 0, partBody.Length);
            signature = partBody;
        }

        /// <summary>
        /// Returns the index just past the next LF at or after from, or the body length when none
        /// follows.
        /// </summary>
        private static int LineEnd(byte[] body, int from)
        {
            for (int i = from; i < body.Length; i++)
                if (body[i] == '\n') return i + 1;
            return body.Length;
        }

        /// <summary>
        /// Forward search returning the first index of pattern at or after from, or -1, including
        /// when fewer bytes than the pattern remain.
        /// </summary>
        private static int Find(byte[] body, byte[] pattern, int from)
        {
            for (int i = from; i <= body.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && body[i + j] == pattern[j]) j++;
                if (j == pattern.Length) return i;
            }
            return -1;
        }

        private void Verify(CmsSignedData signed, byte[] content)
        {
            // The given certificates are parsed from their DER (vh); inside collects every
            // certificate the CMS carries.
            List<X509Certificate> given = new List<X509Certificate>();
            X509CertificateParser parser = new X509CertificateParser();
            foreach (etP cert in signerCerts) given.Add(parser.ReadCertificate(cert.vh()));
            List<X509Certificate> inside = new List<X509Certificate>(signed.GetCertificates().EnumerateMatches(null));
            carried = new Bha();
            foreach (X509Certificate cert in inside) carried.Add(new etP(cert.GetEncoded()));
            // Every signer must be matched and verified, and the first failure throws, so one bad
            // signer rejects the whole message.
            ICollection<SignerInformation> signers = signed.GetSignerInfos().GetSigners();
            if (signers.Count == 0) throw new eaK(10196, "The signed data has no signer.");
            foreach (SignerInformation info in signers)
            {
                // Given certificates take precedence: if any were given, a certificate carried in
                // the signature cannot stand in for them.
                X509Certificate cert = Match(info.SignerID, given.Count > 0 ? given : inside);
                if (cert == null)
                {
                    if (owner != null) owner.FireError(10201, "The signer's certificate was not found.");
                    throw new eaK(10201, "The signer's certificate was not found or does not match the one given.");
                }
                bool valid;
                try
                {
                    // BouncyCastle checks the signature with the matched certificate's public key;
                    // an exception here becomes eaK 10196, just like a false result.
                    valid = info.Verify(cert);
                }
                catch (Exception ex)
                {
                    throw new eaK(ex, 10196, "The signature does not verify: " + ex.Message);
                }
                if (!valid) throw new eaK(10196, "The signature does not verify.");
                if (signer == null)
                {
                    signer = new etP(cert.GetEncoded());
                    digestName = HashName(info.DigestAlgOid);
                    // The PSS identifier gives rsa-pss; otherwise an EC public key gives ecdsa,
                    // and anything else rsa.
                    scheme = info.EncryptionAlgOid == "1.2.840.113549.1.1.10" ? "rsa-pss" : cert.GetPublicKey() is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters ? "ecdsa" : "rsa";
                    Org.BouncyCastle.Asn1.Cms.AttributeTable attributes = info.SignedAttributes;
                    Org.BouncyCastle.Asn1.Cms.Attribute time = attributes == null ? null : attributes[CmsAttributes.SigningTime];
                    // Only the first value of the signing-time attribute is used, formatted as
                    // yyyy-MM-dd HH:mm:ss; without the attribute the empty string stays.
                    if (time != null) signingTime = Time.GetInstance(time.AttrValues[0]).ToDateTime().ToString("yyyy-MM-dd HH:mm:ss");
                    Org.BouncyCastle.Asn1.Cms.Attribute caps = attributes == null ? null : attributes[Org.BouncyCastle.Asn1.Smime.SmimeAttributes.SmimeCapabilities];
                    if (caps != null)
                    {
                        List<string> names = new List<string>();
                        // Each capability is a sequence whose first element is an algorithm
                        // identifier. eaL.o names it, and two capabilities end up as name1,name2.
                        foreach (Asn1Encodable item in Asn1Sequence.GetInstance(caps.AttrValues[0]))
                            names.Add(eaL.o(DerObjectIdentifier.GetInstance(Asn1Sequence.GetInstance(item)[0]).Id));
                        capabilities = string.Join(",", names.ToArray());
                    }
                }
            }
            // The mic uses the first signer's digest algorithm over the content. When normalizeMic
            // is set, lone LFs are turned into CRLF first.
            byte[] digested = content;
            if (normalizeMic) digested = Crlf(content);
            mic = eiC.S(digestName, digested);
        }

        /// <summary>
        /// Returns the first certificate the SignerID selector accepts, or null so that Verify
        /// reports the missing certificate.
        /// </summary>
        private static X509Certificate Match(SignerID id, List<X509Certificate> certs)
        {
            foreach (X509Certificate cert in certs)
                if (id.Match(cert)) return cert;
            return null;
        }

        private static string HashName(string oid)
        {
            switch (oid)
            {
                case "1.3.14.3.2.26": return "sha1";
                case "1.2.840.113549.2.5": return "md5";
                case "2.16.840.1.101.3.4.2.4": return "sha-224";
                case "2.16.840.1.101.3.4.2.1": return "sha-256";
                case "2.16.840.1.101.3.4.2.2": return "sha-384";
                case "2.16.840.1.101.3.4.2.3": return "sha-512";
                // Any other digest identifier throws eaK 10194, even for a signature that has
                // already verified.
                default: throw new eaK(10194, "Unsupported digest algorithm " + oid + ".");
            }
        }

        private static byte[] Crlf(byte[] data)
        {
            MemoryStream result = new MemoryStream(data.Length + 64);
            for (int i = 0; i < data.Length; i++)
            {
                // A CR is inserted only before an LF that lacks one, so "a\nb\r\nc" becomes
                // "a\r\nb\r\nc" and existing CRLF pairs stay unchanged.
                if (data[i] == '\n' && (i == 0 || data[i - 1] != '\r')) result.WriteByte((byte)'\r');
                result.WriteByte(data[i]);
            }
            return result.ToArray();
        }
    }
}
