using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Encodings;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Security;

namespace alviVia
{
    /// <summary>
    /// The XML security helpers of the sync AS4 message (twin of the async JMa): canonical XML of a
    /// document or of the element at a path (through the BBv pipe), digests, RSA and ECDSA XML
    /// signatures, RSA key transport (PKCS #1 v1.5 and OAEP), XML encryption of data and streams
    /// (BMe, BMJ), the elements of WS-Security and XML signature and encryption written as text,
    /// lookups in an eix tree, ids and timestamps.
    /// </summary>
    internal static class BxP
    {
        private const string XmlDsigNs = "http://www.w3.org/2000/09/xmldsig#";
        private const string XmlEncNs = "http://www.w3.org/2001/04/xmlenc#";
        private const string ExcC14nNs = "http://www.w3.org/2001/10/xml-exc-c14n#";
        private const string WsseNs = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-secext-1.0.xsd";
        private const string Wsse11Ns = "http://docs.oasis-open.org/wss/oasis-wss-wssecurity-secext-1.1.xsd";
        private const string X509Profile = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-x509-token-profile-1.0#";
        private const string Base64Binary = "http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-soap-message-security-1.0#Base64Binary";

        // ---- documents ----

        /// <summary>Whether two documents hold the same elements, namespaces, attributes and text (children in any order).</summary>
        public static bool B(string first, string second)
        {
            return Same(Root(first), Root(second));
        }

        private static eig Root(string text)
        {
            eix document = new eix(null, new object());
            document.Gl(true);
            document.Gu(text);
            return document.vzp;
        }

        private static bool Same(eig a, eig b)
        {
            if (a == null || b == null) return a == b;
            if (a.S() != b.S() || a.fr() != b.fr() || a.fO() != b.fO() || a.U.Count != b.U.Count) return false;
            List<eiB> attributes = new List<eiB>();
            foreach (eiB attribute in b.U) attributes.Add(attribute);
            foreach (eiB attribute in a.U)
            {
                eiB match = attributes.Find(other => other.X() == attribute.X() && other.u() == attribute.u());
                if (match == null) return false;
                attributes.Remove(match);
            }
            List<eig> children = new List<eig>();
            for (int i = 0; i < b.fO(); i++) children.Add(b.w(i));
            for (int i = 0; i < a.fO(); i++)
            {
                eig match = children.Find(other => Same(a.w(i), other));
                if (match == null) return false;
                children.Remove(match);
            }
            return true;
        }

        /// <summary>The document with the content of the element at path replaced by xml (unchanged when there is none).</summary>
        public static string B(string document, string path, string xml)
        {
            eix reader = new eix(null, new object());
            reader.Gl(true);
            reader.Gu(document);
            eig element = reader.Gc(path);
            if (element == null) return document;
            return document.Substring(0, element.C()) + xml + document.Substring(element.n());
        }

        /// <summary>The element at path as written (tags included), or its content; the document itself when it fails.</summary>
        public static string g(string document, string path, bool element)
        {
            try
            {
                eix reader = new eix(null, new object());
                reader.Gl(true);
                reader.Gu(document);
                reader.Gz(path);
                return element ? reader.hp() : reader.hW();
            }
            catch (Exception)
            {
                return document;
            }
        }

        /// <summary>The document with the attribute prefix:name="value" (in ns, declared when not in scope) added to the element at path.</summary>
        public static string D(string document, string path, string name, string ns, string prefix, string value)
        {
            eix reader = new eix(null, new object());
            reader.Gl(true);
            reader.Gu(document);
            reader.Gz(path);
            bool declared = false;
            foreach (eit scope in reader.hv())
            {
                if (scope.Y() == ns)
                {
                    prefix = scope.R();
                    declared = true;
                    break;
                }
            }
            string attribute = !declared && !ewa.lP(prefix) ? "xmlns:" + prefix + "=\"" + ns + "\" " : "";
            if (!ewa.lP(prefix)) attribute += prefix + ":";
            attribute += name + "=\"" + value + "\"";
            int close = reader.hj().C() - 1;
            return document.Substring(0, close) + " " + attribute + ">" + document.Substring(close + 1);
        }

        // ---- canonical XML ----

        /// <summary>The canonical form (transform given by URI) of the element at path ("" the whole document; "@Id=x" the element so marked).</summary>
        public static string E(string document, string path, string transform, string prefixes)
        {
            return Canonical(document, path, transform, prefixes, true, true, false);
        }

        public static string n(string document, string path, string transform, string prefixes, bool keepCData)
        {
            return Canonical(document, path, transform, prefixes, true, true, keepCData);
        }

        public static string k(string document, string path, string transform, string prefixes, bool keepWhitespace, bool normalizeLineBreaks)
        {
            return Canonical(document, path, transform, prefixes, keepWhitespace, normalizeLineBreaks, false);
        }

        private static string Canonical(string document, string path, string transform, string prefixes, bool keepWhitespace, bool normalizeLineBreaks, bool keepCData)
        {
            BBv pipe = new BBv();
            edM method = new edM();
            pipe.GetTransformName(transform, method);
            pipe.n(method.j(), path, keepWhitespace, normalizeLineBreaks, prefixes, keepCData);
            pipe.n(document, true);
            return pipe.g();
        }

        // ---- digests and signatures ----

        /// <summary>The digest (by name: sha1, sha256, ...) of data, in base64.</summary>
        public static string V(byte[] data, string name)
        {
            using (HashAlgorithm hash = JzP.F(name)) return ewa.g(hash.ComputeHash(data));
        }

        /// <summary>Signs the text with the certificate's key by the signature method's URI (rsa-* or ecdsa-*); the value in base64.</summary>
        public static string o(string text, etP cert, string method)
        {
            string hash;
            bool ecdsa = Method(method, out hash);
            byte[] data = ewa.UF(text, "UTF-8");
            if (ecdsa)
            {
                eJf signer = new eJf();
                signer.H((JzK)egw.R(cert));
                using (HashAlgorithm digest = JzP.F(hash)) return ewa.g(signer.k(digest.ComputeHash(data)));
            }
            using (RSA rsa = RSA.Create())
            {
                rsa.ImportParameters((RSAParameters)egw.i(cert));
                return ewa.g(((RSACryptoServiceProvider)Provider(rsa)).SignData(data, HashName(hash)));
            }
        }

        /// <summary>Verifies the signature value (base64) of the text with the certificate's public key; an error when it does not match.</summary>
        public static void P(string text, etP cert, string method, string value)
        {
            if (cert == null) throw new ewr(1227, "No signer certificate to verify the signature with.");
            string hash;
            bool ecdsa = Method(method, out hash);
            byte[] data = ewa.UF(text, "UTF-8");
            byte[] signature = ewa.t(value);
            bool verified;
            if (ecdsa)
            {
                eJf verifier = new eJf();
                verifier.H((JzK)egw.R(cert));
                using (HashAlgorithm digest = JzP.F(hash)) verified = verifier.nn(digest.ComputeHash(data), signature);
            }
            else
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportParameters((RSAParameters)egw.V(cert, true));
                    verified = ((RSACryptoServiceProvider)Provider(rsa)).VerifyData(data, HashName(hash), signature);
                }
            }
            if (!verified) throw new ewr("Failed to verify signature using SignerCert.");
        }

        /// <summary>Whether the method is ECDSA (else RSA), and the hash it names.</summary>
        private static bool Method(string method, out string hash)
        {
            string name = method.Substring(method.IndexOf('#') + 1).ToLowerInvariant();
            int dash = name.IndexOf('-');
            if (dash < 0) throw new ewr("Not supported signature method:" + method);
            hash = name.Substring(dash + 1);
            string kind = name.Substring(0, dash);
            if (kind != "rsa" && kind != "ecdsa") throw new ewr("Not supported signature method:" + method);
            return kind == "ecdsa";
        }

        private static AsymmetricAlgorithm Provider(RSA rsa)
        {
            RSACryptoServiceProvider provider = new RSACryptoServiceProvider();
            provider.ImportParameters(rsa.ExportParameters(!(rsa is RSACryptoServiceProvider) || !((RSACryptoServiceProvider)rsa).PublicOnly));
            return provider;
        }

        private static string HashName(string hash)
        {
            switch (hash.Replace("-", ""))
            {
                case "sha1": return "SHA1";
                case "sha224": return "SHA224";
                case "sha384": return "SHA384";
                case "sha512": return "SHA512";
                case "md5": return "MD5";
                default: return "SHA256";
            }
        }

        // ---- key transport ----

        /// <summary>
        /// Encrypts the content key for the recipient's certificate by the key transport URI: OAEP
        /// (the digest and MGF given by URI, the parameters in base64) or PKCS #1 v1.5; in base64.
        /// </summary>
        public static string a(edw key, string algorithm, string digest, string mgf, etP recipient, string oaepParams)
        {
            RSAParameters parameters = (RSAParameters)egw.V(recipient, true);
            IAsymmetricBlockCipher cipher = Cipher(XmlHelperBase.IsRsaOaep(algorithm), digest, mgf, oaepParams);
            cipher.Init(true, DotNetUtilities.GetRsaPublicKey(parameters));
            byte[] plain = key.Or();
            return ewa.g(cipher.ProcessBlock(plain, 0, plain.Length));
        }

        /// <summary>Decrypts a content key (base64) with the certificate's private key: OAEP when an MGF is given, else PKCS #1 v1.5.</summary>
        public static void P(string value, string digest, etP cert, string mgf, string oaepParams, edw output)
        {
            RSAParameters parameters = (RSAParameters)egw.i(cert);
            IAsymmetricBlockCipher cipher = Cipher(!ewa.lP(mgf), digest, mgf, oaepParams);
            cipher.Init(false, DotNetUtilities.GetRsaKeyPair(parameters).Private);
            byte[] encrypted = ewa.t(value);
            output.S(cipher.ProcessBlock(encrypted, 0, encrypted.Length));
        }

        private static IAsymmetricBlockCipher Cipher(bool oaep, string digest, string mgf, string oaepParams)
        {
            if (!oaep) return new Pkcs1Encoding(new RsaEngine());
            edM name = new edM();
            XmlHelperBase names = new XmlHelperBase();
            names.L(digest, name);
            IDigest hash = DigestUtilities.GetDigest(name.n() > 0 ? name.j() : "SHA1");
            name.k();
            names.GetMgfDigestName(mgf, name);
            if (name.n() == 0 && !ewa.lP(mgf) && !mgf.StartsWith("http", StringComparison.Ordinal)) name.E(mgf);
            IDigest mgfHash = DigestUtilities.GetDigest(name.n() > 0 ? name.j() : "SHA1");
            byte[] label = ewa.lP(oaepParams) ? null : ewa.t(oaepParams);
            return new OaepEncoding(new RsaEngine(), hash, mgfHash, label);
        }

        // ---- XML encryption ----

        /// <summary>The key length in bytes of an encryption algorithm URI.</summary>
        public static int g(string algorithm)
        {
            switch (new XmlHelperBase().GetCipherName(algorithm))
            {
                case "AES256": case "AES256GCM": return 32;
                case "AES128": case "AES128GCM": return 16;
                case "AES192": case "AES192GCM": case "3DES": return 24;
                case "DES": return 8;
            }
            throw new ewr("Not implemented for:" + algorithm);
        }

        /// <summary>A new content key for the algorithm.</summary>
        public static void j(string algorithm, edw key)
        {
            key.Ox();
            key.S(eJf.X(g(algorithm)));
        }

        /// <summary>Encrypts data with the key by the algorithm's URI; the IV and cipher text in base64.</summary>
        public static string j(byte[] data, string algorithm, edw key)
        {
            BMe cipher = new BMe();
            cipher.S(null, key, cipher.GetCipherName(algorithm));
            cipher.xA(data);
            cipher.fy();
            return cipher.fe();
        }

        /// <summary>Decrypts base64 IV and cipher text with the key by the algorithm's URI.</summary>
        public static byte[] V(string value, string algorithm, edw key)
        {
            BMJ cipher = new BMJ();
            cipher.QW(null, key, cipher.GetCipherName(algorithm));
            cipher.vd(value);
            cipher.UZ();
            return cipher.M();
        }

        /// <summary>Encrypts a stream into another (the IV first).</summary>
        public static void D(BSi source, BSi target, string algorithm, edw key)
        {
            BMe cipher = new BMe();
            cipher.S(null, key, cipher.GetCipherName(algorithm));
            cipher.C(source, target, true);
        }

        /// <summary>Decrypts a stream (the IV first) into another.</summary>
        public static void j(BSi source, BSi target, string algorithm, edw key)
        {
            BMJ cipher = new BMJ();
            cipher.QW(null, key, cipher.GetCipherName(algorithm));
            cipher.Y(source, target);
        }

        // ---- elements written as text ----

        /// <summary>A ds:Reference.</summary>
        public static string i(string uri, string transform, string prefixes, string digestMethod, string digest)
        {
            string reference = P("<ds:Reference URI=\"{0}\">", uri) + P("<ds:Transforms><ds:Transform Algorithm=\"{0}\">", transform);
            if (!ewa.lP(prefixes)) reference += BB("<ec:InclusiveNamespaces xmlns:ec=\"{1}\" PrefixList=\"{0}\"/>", prefixes, ExcC14nNs);
            return reference + "</ds:Transform></ds:Transforms>" + P("<ds:DigestMethod Algorithm=\"{0}\"/>", digestMethod)
                + P("<ds:DigestValue>{0}</ds:DigestValue>", digest) + "</ds:Reference>";
        }

        /// <summary>A ds:Signature of the references, with its value and key info.</summary>
        public static string a(string id, string canonicalization, string prefixes, string method, Bha references, string value, string keyInfo)
        {
            string signature = BB("<ds:Signature xmlns:ds=\"{1}\" Id=\"{0}\">", id, XmlDsigNs)
                + P("<ds:SignedInfo><ds:CanonicalizationMethod Algorithm=\"{0}\">", canonicalization);
            if (!ewa.lP(prefixes)) signature += BB("<ec:InclusiveNamespaces xmlns:ec=\"{1}\" PrefixList=\"{0}\"/>", prefixes, ExcC14nNs);
            signature += "</ds:CanonicalizationMethod>" + P("<ds:SignatureMethod Algorithm=\"{0}\"/>", method);
            foreach (object reference in references) signature += reference;
            return signature + "</ds:SignedInfo>" + P("<ds:SignatureValue>{0}</ds:SignatureValue>", value) + keyInfo + "</ds:Signature>";
        }

        /// <summary>An xenc:EncryptedData of an XML part, its cipher value given.</summary>
        public static string E(string id, string algorithm, string keyReference, string value, string wssePrefix)
        {
            return S("<xenc:EncryptedData xmlns:xenc=\"http://www.w3.org/2001/04/xmlenc#\" Id=\"{0}\" Type=\"{2}\"><xenc:EncryptionMethod Algorithm=\"{1}\"/>",
                    id, algorithm, XmlEncNs + "Content")
                + KeyReference(keyReference, wssePrefix)
                + P("<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData></xenc:EncryptedData>", value);
        }

        /// <summary>An xenc:EncryptedData of an attachment: its MIME type and the cid of the cipher text.</summary>
        public static string N(string id, string algorithm, string keyReference, string mimeType, string uri, string transform, string wssePrefix)
        {
            return "<xenc:EncryptedData xmlns:xenc=\"" + XmlEncNs + "\" Id=\"" + id + "\" MimeType=\"" + mimeType
                + "\" Type=\"http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only\">"
                + P("<xenc:EncryptionMethod Algorithm=\"{0}\"/>", algorithm) + KeyReference(keyReference, wssePrefix)
                + S("<xenc:CipherData><xenc:CipherReference URI=\"{0}\"><xenc:Transforms><ds:Transform xmlns:ds=\"{2}\" Algorithm=\"{1}\"/></xenc:Transforms></xenc:CipherReference></xenc:CipherData></xenc:EncryptedData>",
                    uri, transform, XmlDsigNs);
        }

        private static string KeyReference(string uri, string prefix)
        {
            return "<ds:KeyInfo xmlns:ds=\"" + XmlDsigNs + "\"><" + prefix + ":SecurityTokenReference xmlns:" + prefix + "=\"" + WsseNs
                + "\"><" + prefix + ":Reference URI=\"" + uri + "\"/></" + prefix + ":SecurityTokenReference></ds:KeyInfo>";
        }

        /// <summary>An xenc:EncryptedKey: its method (digest, MGF, OAEP parameters), key info, cipher value and data references.</summary>
        public static string M(string id, string algorithm, string digest, string mgf, string value, List<string> references, string oaepParams, string keyInfo)
        {
            string mgfElement = "";
            edM mgfUri = new edM();
            if (!ewa.lP(mgf)) mgfUri.E(MgfUri(mgf));
            if (mgfUri.n() > 0 && mgfUri.j() != "http://www.w3.org/2009/xmlenc11#mgf1sha1" && XmlHelperBase.IsRsaOaep(algorithm))
                mgfElement = "<xenc11:MGF xmlns:xenc11=\"http://www.w3.org/2009/xmlenc11#\" Algorithm=\"" + mgfUri.j() + "\"/>";
            string parameters = ewa.lP(oaepParams) ? "" : P("<xenc:OAEPparams>{0}</xenc:OAEPparams>", oaepParams);
            string key = BB("<xenc:EncryptedKey xmlns:xenc=\"{1}\" Id=\"{0}\">", id, XmlEncNs)
                + S("<xenc:EncryptionMethod Algorithm=\"{0}\"><ds:DigestMethod xmlns:ds=\"{2}\" Algorithm=\"{1}\"/>" + mgfElement + parameters + "</xenc:EncryptionMethod>",
                    algorithm, digest, XmlDsigNs)
                + keyInfo + P("<xenc:CipherData><xenc:CipherValue>{0}</xenc:CipherValue></xenc:CipherData>", value);
            if (references.Count > 0)
            {
                key += "<xenc:ReferenceList>";
                foreach (string reference in references) key += P("<xenc:DataReference URI=\"{0}\"/>", reference);
                key += "</xenc:ReferenceList>";
            }
            return key + "</xenc:EncryptedKey>";
        }

        private static string MgfUri(string name)
        {
            if (name.StartsWith("http://", StringComparison.Ordinal)) return name;
            return "http://www.w3.org/2009/xmlenc11#mgf1" + name.Replace("-", "").ToLowerInvariant();
        }

        /// <summary>A wsse:BinarySecurityToken.</summary>
        public static string j(string id, string wssePrefix, string wsuPrefix, string encodingType, string valueType, string value)
        {
            return "<" + wssePrefix + ":BinarySecurityToken xmlns:" + wsuPrefix + "=\"http://docs.oasis-open.org/wss/2004/01/oasis-200401-wss-wssecurity-utility-1.0.xsd\" EncodingType=\""
                + encodingType + "\" ValueType=\"" + valueType + "\" " + wsuPrefix + ":Id=\"" + id + "\">" + value + "</" + wssePrefix + ":BinarySecurityToken>";
        }

        /// <summary>A wsu:Timestamp valid for ttl seconds.</summary>
        public static string BA(int ttl, string prefix, string id)
        {
            return S("<{0}:Timestamp {0}:Id=\"{1}\"><{0}:Created>{2}</{0}:Created><{0}:Expires>{3}</{0}:Expires></{0}:Timestamp>"
                .Replace("{3}", Time(ttl)), prefix, id, L());
        }

        /// <summary>
        /// The ds:KeyInfo of a certificate by format: 0 issuer and serial number, 1 a reference to an
        /// X509v3 token, 3 to a PkiPath token, 2 the subject key identifier.
        /// </summary>
        public static string v(int format, string id, string referenceId, string prefix, string utilityPrefix, etP cert, string uri, bool normalize, bool tokenType)
        {
            string reference = "<ds:KeyInfo Id=\"" + id + "\"><" + prefix + ":SecurityTokenReference " + utilityPrefix + ":Id=\"" + referenceId + "\"";
            string typeAttributes = "";
            string end = "</" + prefix + ":SecurityTokenReference></ds:KeyInfo>";
            switch (format)
            {
                case 0:
                    return reference + "><ds:X509Data><ds:X509IssuerSerial><ds:X509IssuerName>" + (normalize ? cert.UT() : cert.Um())
                        + "</ds:X509IssuerName><ds:X509SerialNumber>" + BdP.hb(cert.UZ()) + "</ds:X509SerialNumber></ds:X509IssuerSerial></ds:X509Data>" + end;
                case 1:
                case 3:
                    string valueType = X509Profile + (format == 1 ? "X509v3" : "X509PKIPathv1");
                    if (tokenType) typeAttributes = " xmlns:" + prefix + "11=\"" + Wsse11Ns + "\" " + prefix + "11:TokenType=\"" + valueType + "\"";
                    return reference + typeAttributes + "><" + prefix + ":Reference URI=\"" + uri + "\" ValueType=\"" + valueType + "\" />" + end;
                case 2:
                    byte[] keyId = cert.Us();
                    if (keyId == null || keyId.Length == 0) throw new ewr("The certificate doesn't contain SUBJECT_KEY_IDENTIFIER extension.");
                    if (tokenType) typeAttributes = " xmlns:" + prefix + "11=\"" + Wsse11Ns + "\" " + prefix + "11:TokenType=\"" + X509Profile + "X509SubjectKeyIdentifier\"";
                    return reference + typeAttributes + "><" + prefix + ":KeyIdentifier EncodingType=\"" + Base64Binary + "\" ValueType=\"" + X509Profile
                        + "X509SubjectKeyIdentifier\">" + ewa.g(keyId) + "</" + prefix + ":KeyIdentifier>" + end;
            }
            throw new ewr("Not support key format:" + format);
        }

        // ---- the eix tree ----

        /// <summary>The elements under node (node included) with this local name in this namespace.</summary>
        public static Bha F(eig node, string localName, string ns)
        {
            Bha found = new Bha();
            if (node == null) return found;
            List<eig> pending = new List<eig> { node };
            while (pending.Count > 0)
            {
                eig element = pending[pending.Count - 1];
                pending.RemoveAt(pending.Count - 1);
                if (element.L() == localName && element.t() == ns) found.Add(element);
                else for (int i = element.fO() - 1; i >= 0; i--) pending.Add(element.w(i));
            }
            return found;
        }

        /// <summary>The first element under node with this local name in this namespace, or null.</summary>
        public static eig P(eig node, string localName, string ns)
        {
            Bha found = F(node, localName, ns);
            return found.Count == 0 ? null : (eig)found[0];
        }

        /// <summary>The text of the one element under node so named ("" when none or several).</summary>
        public static string t(eig node, string localName, string ns)
        {
            Bha found = F(node, localName, ns);
            return found.Count == 1 ? ((eig)found[0]).fr() : "";
        }

        /// <summary>An attribute of the one element under node so named ("" when none or several).</summary>
        public static string t(eig node, string localName, string ns, string attribute)
        {
            Bha found = F(node, localName, ns);
            return found.Count == 1 ? F((eig)found[0], attribute) : "";
        }

        /// <summary>The value of the node's attribute (by name as written or local name; "" when absent).</summary>
        public static string F(eig node, string attribute)
        {
            if (node == null) return "";
            foreach (eiB item in node.U)
                if (item.w(attribute)) return item.u();
            return "";
        }

        /// <summary>The value of the node's attribute with this local name in this namespace ("" when absent).</summary>
        public static string q(eig node, string localName, string ns)
        {
            if (node == null) return "";
            foreach (eiB item in node.U)
            {
                string name = item.X();
                int colon = name.IndexOf(':');
                if ((colon < 0 ? name : name.Substring(colon + 1)) == localName && Namespace(node, colon < 0 ? "" : name.Substring(0, colon)) == ns) return item.u();
            }
            return "";
        }

        private static string Namespace(eig node, string prefix)
        {
            if (prefix.Length == 0) return "";
            for (; node != null; node = node.fv())
                foreach (eiB item in node.U)
                    if (item.X() == "xmlns:" + prefix) return item.u();
            return "";
        }

        // ---- MIME and streams ----

        /// <summary>Reads the MIME headers into the part.</summary>
        public static bool Bl(Btr part, byte[] headers, object codec)
        {
            part.z(new exv(ewa.Br(headers), ewY.h));
            return true;
        }

        /// <summary>Reads the whole stream into target.</summary>
        public static void t(BSi source, edB target)
        {
            byte[] buffer = new byte[4096];
            int count;
            try
            {
                while ((count = source.TJ(buffer)) > 0) target.Ap(buffer, 0, count);
            }
            catch (System.IO.IOException ex)
            {
                throw new ewr(1224, "An I/O exception has occurred: " + ewr.n(ex));
            }
        }

        // ---- ids, times and templates ----

        /// <summary>A new id for an element.</summary>
        public static string g()
        {
            return "_" + Guid.NewGuid().ToString("N");
        }

        /// <summary>Now, as an XML Schema dateTime in UTC.</summary>
        public static string L()
        {
            return Time(0);
        }

        private static string Time(int seconds)
        {
            return DateTime.UtcNow.AddSeconds(seconds).ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static string P(string format, string a)
        {
            return format.Replace("{0}", a);
        }

        public static string BB(string format, string a, string b)
        {
            return P(format, a).Replace("{1}", b);
        }

        public static string S(string format, string a, string b, string c)
        {
            return BB(format, a, b).Replace("{2}", c);
        }

        public static string x(string format, string a, string b, string c, string d, string e, string f)
        {
            return S(format, a, b, c).Replace("{3}", d).Replace("{4}", e).Replace("{5}", f);
        }
    }
}
