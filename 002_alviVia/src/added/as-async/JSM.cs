/*
 * All fed bytes are buffered in one MemoryStream and nothing is parsed until B, aM or w runs, so
 * every E or X call must come before them. Check picks the layout from the stored headers, Split
 * or BouncyCastle pulls out content and signature, and Verify checks each signer and fills the
 * fields that k, S, M, a, q, g and E return; until then those hold their empty starting values and
 * a() gives null. Content reaches the copy stream or the next stage only after Verify has
 * succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.X509;

namespace alviVia
{
    /// <summary>
    /// Verifies a signed S/MIME entity fed to it in pieces (E, X) and finished by B() or aM(): multipart/signed
    /// (the first part is the signed content, the second the detached application/pkcs7-signature) or opaque
    /// signed data (application/pkcs7-mime; smime-type=signed-data). The signer's certificate must be one of
    /// those given (a), or, when none are given, one the signature carries. The signed content then goes on to
    /// Jhr's next stage (JSS.bh / bZ). The results: the digest algorithm k(), the certificates the signature
    /// carries S(), the message integrity check M() (the digest of the signed content with the signature's digest
    /// algorithm), the signer a(), the capabilities q(), the signature scheme g() and the signing time E(). V and C
    /// log what is signed. The twin of the sync eaM; CMS is handed on to BouncyCastle.
    /// </summary>
    internal sealed class JSM
    {
        private readonly JSf owner;
        private readonly JSS target;
        private readonly string headers;
        private readonly bool anyHash;
        private Joi signerCerts;
        private bool normalizeMic;
        private bool strictOrder;
        private bool checkOnly;
        private bool checkChain;
        private JaJ copy;
        private JSC log;
        private readonly MemoryStream data = new MemoryStream();
        private string digestName = "";
        private Joi carried = new Joi();
        private byte[] mic = new byte[0];
        private No signer;
        private string capabilities = "";
        private string scheme = "";
        private string signingTime = "";

        public JSM(JSf owner, JSS target, Joi signerCerts, string headers) : this(owner, target, signerCerts, headers, false)
        {
        }

        /// <summary>
        /// A null certificate list becomes an empty one, which makes Verify fall back to the
        /// certificates carried in the signature; null headers become an empty string so the
        /// lowercase tests in Check cannot fail on null.
        /// </summary>
        public JSM(JSf owner, JSS target, Joi signerCerts, string headers, bool anyHash)
        {
            this.owner = owner;
            this.target = target;
            this.signerCerts = signerCerts ?? new Joi();
            this.headers = headers ?? "";
            this.anyHash = anyHash;
        }

        /// <summary>Whether line ends of the content are made CRLF before its digest is taken.</summary>
        public void o(bool value) { normalizeMic = value; }
        public void w(bool value) { strictOrder = value; }
        /// <summary>A stream that gets a copy of the signed content.</summary>
        public void n(JaJ value) { copy = value; }
        public void S(JSC value) { log = value; }
        public void B(bool value) { checkOnly = value; }
        /// <summary>Whether the signer's certificate must chain to one that is trusted.</summary>
        public void Y(bool value) { checkChain = value; }
        /// <summary>
        /// Null becomes an empty list here too, with the same fallback to the carried certificates.
        /// </summary>
        public void a(Joi value) { signerCerts = value ?? new Joi(); }

        public string k() { return digestName; }
        public Joi S() { return carried; }
        public byte[] M() { return mic; }
        public No a() { return signer; }
        public string q() { return capabilities; }
        public string g() { return scheme; }
        public string E() { return signingTime; }

        public void E(byte[] bytes, int offset, int count)
        {
            data.Write(bytes, offset, count);
        }

        /// <summary>
        /// Buffers exactly like E and returns a task that has already completed; no I/O is awaited.
        /// </summary>
        public Task X(byte[] bytes, int offset, int count)
        {
            data.Write(bytes, offset, count);
            return Task.FromResult(0);
        }

        /// <summary>Verifies what was fed and hands the signed content on.</summary>
        public void B()
        {
            // Check throws before anything is written, so a failed verification forwards no
            // content; the copy stream gets the bytes first, then the next stage with true as its
            // last argument.
            byte[] content = Check();
            if (copy != null) copy.O(content, 0, content.Length);
            if (target != null) target.bh(content, 0, content.Length, true);
        }

        public async Task aM()
        {
            // Same order as B, awaiting the copy's Al and the stage's bZ instead.
            byte[] content = Check();
            if (copy != null) await copy.Al(content, 0, content.Length);
            if (target != null) await target.bZ(content, 0, content.Length, true);
        }

        /// <summary>Verifies a detached signature (DER, or base64 of it) of the content.</summary>
        public JSw w(byte[] content, byte[] signature, bool unused)
        {
            // DER-encoded CMS begins with the SEQUENCE tag 0x30, so any other first byte is taken
            // as base64 and decoded first; an empty signature is passed on unchanged to the
            // CmsSignedData constructor.
            if (signature.Length > 0 && signature[0] != 0x30) signature = new Jhz().E(signature, 0, signature.Length);
            CmsSignedData signed;
            try
            {
                // The content is supplied separately because the signature is detached; a parse
                // failure becomes error 10196 with the BouncyCastle exception kept as inner.
                signed = new CmsSignedData(new CmsProcessableByteArray(content), signature);
            }
            catch (Exception ex)
            {
                throw new JSK(ex, 10196, "The signature could not be read: " + ex.Message);
            }
            Verify(signed, content);
            // The result copies the fields Verify just set; the signing time is not part of it.
            JSw result = new JSw();
            result.I = signer;
            result.k = digestName;
            result.kzx = mic;
            result.g = capabilities;
            result.p = scheme;
            return result;
        }

        private byte[] Check()
        {
            byte[] all = data.ToArray();
            byte[] content;
            CmsSignedData signed;
            Joi list = new Joi();
            Ya.S(list, headers);
            string type = Ya.w(list, "Content-Type");
            // The boundary parameter is read from the parsed Content-Type value and may come back
            // quoted, which is why its quotes are trimmed before Split.
            string boundary = hd.n(hd.B(type), "boundary");
            try
            {
                // Only a multipart/signed type that has a boundary takes the detached path; every
                // other message is parsed as opaque signed data.
                if (type.ToLowerInvariant().Contains("multipart/signed") && !JqY.bL(boundary))
                {
                    byte[] signature;
                    Split(all, boundary.Trim('"'), out content, out signature);
                    signed = new CmsSignedData(new CmsProcessableByteArray(content), signature);
                }
                else
                {
                    // Opaque data is decoded from base64 when the headers say so or Jhr.a flags
                    // the bytes; the content is then written out of the encapsulated CMS data, so
                    // what is verified and forwarded is the signed content, not the outer bytes.
                    if (headers.ToLowerInvariant().Contains("content-transfer-encoding: base64") || Jhr.a(all, 0, all.Length))
                        all = new Jhz().E(all, 0, all.Length);
                    signed = new CmsSignedData(all);
                    MemoryStream inner = new MemoryStream();
                    signed.SignedContent.Write(inner);
                    content = inner.ToArray();
                }
            }
            catch (Jqo)
            {
                // Jqo errors, such as the JSK ones Split raises, pass through unchanged so their
                // own codes and messages survive; anything else from parsing becomes 10196.
                throw;
            }
            catch (Exception ex)
            {
                throw new JSK(ex, 10196, "The signed data could not be read: " + ex.Message);
            }
            // Verification runs on whichever content the branch produced, and that same array is
            // returned for forwarding.
            Verify(signed, content);
            return content;
        }

        /// <summary>Splits a multipart/signed body into the signed entity (as it was signed) and the signature (DER).</summary>
        private static void Split(byte[] body, string boundary, out byte[] content, out byte[] signature)
        {
            byte[] mark = JqY.Ux("--" + boundary);
            int first = Find(body, mark, 0);
            if (first < 0) throw new JSK(10196, "The MIME boundary was not found in the signed message.");
            int start = LineEnd(body, first + mark.Length);
            // The second delimiter is searched with CRLF first and then with a bare LF; skip holds
            // the length of the line break found so partStart can step over it.
            int second = Find(body, JqY.Ux("\r\n--" + boundary), start);
            int skip = 2;
            if (second < 0)
            {
                second = Find(body, JqY.Ux("\n--" + boundary), start);
                skip = 1;
            }
            if (second < 0) throw new JSK(10196, "The signature part was not found in the signed message.");
            // Worked case: for the body "--b\r\nX\r\n--b\r\nsig", mark "--b" is at 0, content
            // starts after the first LF at index 5, and "\r\n--b" is found at 6, so content is the
            // single byte "X"; the line break before a boundary belongs to the boundary and is
            // left out of the signed bytes.
            content = new byte[second - start];
            Buffer.BlockCopy(body, start, content, 0, content.Length);
            // The signature part starts after the second boundary line (index 13 in the example)
            // and runs up to the next "--" plus boundary, normally the closing delimiter, or to
            // the end of the body when there is none.
            int partStart = LineEnd(body, second + skip + mark.Length);
            int partEnd = Find(body, mark, partStart);
            if (partEnd < 0) partEnd = body.Length;
            byte[] part = new byte[partEnd - partStart];
            Buffer.BlockCopy(body, partStart, part, 0, part.Length);
            // Part headers end at the first blank CRLF line; when there is none, the whole part is
            // taken as the body with no headers.
            int split = Find(part, new byte[] { 13, 10, 13, 10 }, 0);
            string partHeaders = split < 0 ? "" : JqY.UQ(JqY.S(part, 0, split));
            byte[] partBody = split < 0 ? part : JqY.S(part, split + 4, part.Length - split - 4);
            // The body is base64-decoded when its headers mention base64 anywhere or when it does
            // not start with the DER SEQUENCE tag 0x30.
            if (partHeaders.ToLowerInvariant().Contains("base64") || (partBody.Length > 0 && partBody[0] != 0x30))
                partBody = new Jhz().E(partBody, 0, partBody.Length);
            signature = partBody;
        }

        /// <summary>
        /// Returns the index just past the next LF, or the body length when there is none, so a
        /// missing line end makes the slice run to the end of the data.
        /// </summary>
        private static int LineEnd(byte[] body, int from)
        {
            for (int i = from; i < body.Length; i++)
                if (body[i] == '\n') return i + 1;
            return body.Length;
        }

        /// <summary>
        /// Plain byte-by-byte search starting at from; returns -1 when the pattern does not occur
        /// or is longer than what remains.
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
            List<X509Certificate> given = new List<X509Certificate>();
            X509CertificateParser parser = new X509CertificateParser();
            foreach (No cert in signerCerts) given.Add(parser.ReadCertificate(cert.YU()));
            // EnumerateMatches(null) lists every certificate in the signature; carried is rebuilt
            // from them on each call, so S() reflects the data last passed to Verify even when
            // verification then fails.
            List<X509Certificate> inside = new List<X509Certificate>(signed.GetCertificates().EnumerateMatches(null));
            carried = new Joi();
            foreach (X509Certificate cert in inside) carried.Add(new No(cert.GetEncoded()));
            ICollection<SignerInformation> signers = signed.GetSignerInfos().GetSigners();
            if (signers.Count == 0) throw new JSK(10196, "The signed data has no signer.");
            foreach (SignerInformation info in signers)
            {
                // Given certificates take precedence: when any were supplied, a signer is matched
                // only against them and a certificate carried in the signature is not enough;
                // otherwise the carried ones are searched.
                X509Certificate cert = Match(info.SignerID, given.Count > 0 ? given : inside);
                if (cert == null)
                {
                    // The owner is told through FireError with the same code 10201 before the
                    // exception is thrown.
                    if (owner != null) owner.FireError(10201, "The signer's certificate was not found.");
                    throw new JSK(10201, "The signer's certificate was not found or does not match the one given.");
                }
                bool valid;
                try
                {
                    // Every signer must verify; a BouncyCastle exception and a false result both
                    // end as 10196, the first keeping its cause.
                    valid = info.Verify(cert);
                }
                catch (Exception ex)
                {
                    throw new JSK(ex, 10196, "The signature does not verify: " + ex.Message);
                }
                if (!valid) throw new JSK(10196, "The signature does not verify.");
                // Only the first signer fills the result fields; later signers are verified but
                // not recorded.
                if (signer == null)
                {
                    signer = new No(cert.GetEncoded());
                    digestName = HashName(info.DigestAlgOid);
                    // RSASSA-PSS is recognized by its signature algorithm OID, an EC public key
                    // gives ecdsa, and anything else is reported as rsa.
                    scheme = info.EncryptionAlgOid == "1.2.840.113549.1.1.10" ? "rsa-pss" : cert.GetPublicKey() is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters ? "ecdsa" : "rsa";
                    Org.BouncyCastle.Asn1.Cms.AttributeTable attributes = info.SignedAttributes;
                    Org.BouncyCastle.Asn1.Cms.Attribute time = attributes == null ? null : attributes[CmsAttributes.SigningTime];
                    // The signing time is kept only when the signed attributes carry one;
                    // otherwise E() stays empty.
                    if (time != null) signingTime = Time.GetInstance(time.AttrValues[0]).ToDateTime().ToString("yyyy-MM-dd HH:mm:ss");
                    Org.BouncyCastle.Asn1.Cms.Attribute caps = attributes == null ? null : attributes[Org.BouncyCastle.Asn1.Smime.SmimeAttributes.SmimeCapabilities];
                    if (caps != null)
                    {
                        List<string> names = new List<string>();
                        // SMIMECapabilities is a sequence of capabilities, each a sequence whose
                        // first element is an algorithm OID; each OID is passed through av.i and
                        // the results are joined with commas.
                        foreach (Asn1Encodable item in Asn1Sequence.GetInstance(caps.AttrValues[0]))
                            names.Add(av.i(DerObjectIdentifier.GetInstance(Asn1Sequence.GetInstance(item)[0]).Id));
                        capabilities = string.Join(",", names.ToArray());
                    }
                }
            }
            // The MIC uses the first signer's digest algorithm and is taken over the content, with
            // bare LFs turned into CRLF when o(true) was set.
            byte[] digested = normalizeMic ? Crlf(content) : content;
            mic = ox.Y(digestName, digested);
        }

        private static X509Certificate Match(SignerID id, List<X509Certificate> certs)
        {
            foreach (X509Certificate cert in certs)
                if (id.Match(cert)) return cert;
            return null;
        }

        /// <summary>
        /// Maps the digest OIDs accepted here to names; any other OID throws 10194, which aborts
        /// the whole call even though the signature itself has already verified.
        /// </summary>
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
                default: throw new JSK(10194, "Unsupported digest algorithm " + oid + ".");
            }
        }

        /// <summary>
        /// A CR is inserted only before an LF that has none in front of it: "a\nb\r\nc" becomes
        /// "a\r\nb\r\nc", and a lone CR is left as it is; the extra 64 is only initial capacity.
        /// </summary>
        private static byte[] Crlf(byte[] bytes)
        {
            MemoryStream result = new MemoryStream(bytes.Length + 64);
            for (int i = 0; i < bytes.Length; i++)
            {
                if (bytes[i] == '\n' && (i == 0 || bytes[i - 1] != '\r')) result.WriteByte((byte)'\r');
                result.WriteByte(bytes[i]);
            }
            return result.ToArray();
        }

        // ---- logging what is signed ----

        /// <summary>Logs the signers of signed data (level 2).</summary>
        public static void V(JSC log, string category, ro signedData)
        {
            // Nothing is logged unless a log is set, its level from yO() is at least 2 and yT()
            // returns true.
            if (log == null || log.yO() < 2 || !log.yT()) return;
            log.cv(2, "SignerInfo count: " + signedData.e.n(), category);
            for (int i = 0; i < signedData.e.n(); i++)
            {
                // Entries that are not rY are skipped, though the count logged above still
                // includes them.
                rY info = signedData.e.Y(i) as rY;
                if (info == null) continue;
                log.cv(2, "SignerInfo " + i + ": version " + info.s.e + ", digest " + info.I.I.t + " (" + av.i(info.I.I.t) + "), signature " + info.k.I.t, category);
            }
        }

        /// <summary>Logs the certificates signed data carries (level 2).</summary>
        public static void C(JSC log, string category, ro signedData)
        {
            // Also returns when the certificate set is not present in the signed data.
            if (log == null || log.yO() < 2 || !log.yT() || !signedData.P.present) return;
            log.cv(2, "Certificate count: " + signedData.P.n(), category);
            for (int i = 0; i < signedData.P.n(); i++)
            {
                rh choice = signedData.P.Y(i) as rh;
                // Only choices holding a certificate in t are logged, with issuer and serial
                // number; other entries are skipped.
                if (choice != null && choice.t != null) log.cv(2, "Certificate " + i + ": issuer \"" + choice.t.Y.goq.j + "\", serial " + JqY.Uh(choice.t.Y.gop.s), category);
            }
        }
    }
}
