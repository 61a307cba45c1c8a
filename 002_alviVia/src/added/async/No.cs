using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The async engine's certificate (twin of the sync etP): one certificate picked by subject out of
    /// a store, with the store it came from (type, data, password) kept so it can be loaded again.
    /// Store types are those of the public CertStoreTypes: 0/1 user/machine system store (the store
    /// name, e.g. "MY"), 2/3 PFX file/blob, 6/7 PEM file/blob, 8/9 certificate file/blob (PEM or DER),
    /// 11/12 PKCS#7 file/blob, 16/17 XML key file/blob (RSAKeyValue/DSAKeyValue, a key with no
    /// certificate), 20 security key, 99 automatic. The subject "*" picks the first certificate;
    /// otherwise a distinguished name ("CN=x, O=y") matches when all its parts are in the subject,
    /// and plain text matches a common name that starts with it, an e-mail address or a thumbprint.
    /// Parsing and the store are handed on to X509Certificate2 / X509Store.
    /// </summary>
    internal partial class No
    {
        private int storeType = 99;
        private byte[] store = new byte[0];
        private string password = "";
        private string subject = "*";
        private X509Certificate2 cert;
        private AsymmetricAlgorithm xmlKey;
        private bool privateKey;
        private X509Certificate2[] all = new X509Certificate2[0];

        /// <summary>A certificate from a file path, or from encoded text (PEM or base64) when no such file exists.</summary>
        public No(string pathOrEncoded)
            : this(pathOrEncoded != null && IsFile(pathOrEncoded) ? 8 : 9, pathOrEncoded, "", "*")
        {
        }

        /// <summary>A certificate from its encoded (DER or PEM) bytes.</summary>
        public No(byte[] encoded) : this(9, encoded, "", "*")
        {
        }

        public No(int storeType, string store, string password, string subject)
            : this(storeType, store == null ? null : JqY.Ux(store), password, subject)
        {
        }

        public No(int storeType, byte[] store, string password, string subject)
        {
            this.storeType = storeType;
            this.store = store ?? new byte[0];
            this.password = password ?? "";
            this.subject = string.IsNullOrEmpty(subject) ? "*" : subject;
            Load();
        }

        private No(No from, X509Certificate2 certificate)
        {
            storeType = from.storeType;
            store = from.store;
            password = from.password;
            subject = Dn(certificate.SubjectName.RawData);
            cert = certificate;
            privateKey = certificate.HasPrivateKey || (from.privateKey && from.all.Length == 1);
            all = new[] { certificate };
        }

        // ---- the store, set piece by piece: setting the subject picks the certificate ----

        /// <summary>Sets the store data.</summary>
        public void L(byte[] value)
        {
            store = value ?? new byte[0];
            cert = null;
            xmlKey = null;
            barePublic = null;
        }

        /// <summary>Sets the store type.</summary>
        public void w(int value)
        {
            storeType = value;
            cert = null;
            xmlKey = null;
            barePublic = null;
        }

        /// <summary>Sets the subject and loads the certificate it picks out of the store.</summary>
        public void k(string value)
        {
            subject = string.IsNullOrEmpty(value) ? "*" : value;
            privateKey = false;
            Load();
        }

        // ---- loading ----

        private void Load()
        {
            cert = null;
            xmlKey = null;
            barePublic = barePrivate = null;
            empty = false;
            List<X509Certificate2> found = new List<X509Certificate2>();
            switch (storeType)
            {
                case 0:
                case 1:
                    LoadSystemStore(found);
                    break;
                case 16:
                    LoadXml(ReadFile());
                    return;
                case 10:
                    LoadSshPublic(store);
                    return;
                case 13:
                    LoadSshPublic(ReadFile());
                    return;
                case 17:
                    LoadXml(store);
                    return;
                case 2: case 6: case 8: case 11:
                    LoadData(ReadFile(), found);
                    break;
                case 3: case 7: case 9: case 12: case 20:
                    LoadData(store, found);
                    break;
                case 99:
                    string path = JqY.UQ(store);
                    LoadData(store.Length < 1024 && IsFile(path) ? File.ReadAllBytes(path) : store, found);
                    break;
                default:
                    throw new Jqo(280, "Certificate store type " + storeType + " is not supported.");
            }
            all = found.ToArray();
            if (all.Length == 0 && privateKey && LoadPemKey(StoreBytes())) return;
            if (all.Length == 0) throw new Jqo(280, "No certificates were found in the certificate store.");
            foreach (X509Certificate2 candidate in all)
            {
                if (Matches(candidate))
                {
                    cert = candidate;
                    privateKey = privateKey && all.Length == 1 || candidate.HasPrivateKey;
                    return;
                }
            }
            throw new Jqo(281, "Certificate not found: no certificate in the store matches the subject '" + subject + "'.");
        }

        /// <summary>An XML key (.NET RSAKeyValue or DSAKeyValue form): a key with no certificate around it.</summary>
        private void LoadXml(byte[] data)
        {
            string xml = JqY.UQ(data);
            AsymmetricAlgorithm key;
            if (xml.IndexOf("<RSAKeyValue", StringComparison.Ordinal) >= 0) key = new RSACryptoServiceProvider();
            else if (xml.IndexOf("<DSAKeyValue", StringComparison.Ordinal) >= 0) key = new DSACryptoServiceProvider();
            else throw new Jqo(280, "The XML data holds neither an RSAKeyValue nor a DSAKeyValue.");
            try
            {
                key.FromXmlString(xml);
            }
            catch (CryptographicException ex)
            {
                throw new Jqo(ex, 280, "Could not load the XML key: " + ex.Message);
            }
            xmlKey = key;
            privateKey = xml.IndexOf("<D>", StringComparison.Ordinal) >= 0 || xml.IndexOf("<X>", StringComparison.Ordinal) >= 0;
            all = new X509Certificate2[0];
        }

        private static bool IsFile(string path)
        {
            try { return path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && File.Exists(path); }
            catch (ArgumentException) { return false; }
        }

        private byte[] ReadFile()
        {
            string path = JqY.UQ(store);
            if (!File.Exists(path)) throw new Jqo(303, "Could not find file '" + path + "'.");
            return File.ReadAllBytes(path);
        }

        private void LoadSystemStore(List<X509Certificate2> found)
        {
            string name = store.Length == 0 ? "MY" : JqY.UQ(store);
            X509Store system = new X509Store(name, storeType == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                system.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 c in system.Certificates) found.Add(c);
            }
            catch (CryptographicException ex)
            {
                throw new Jqo(ex, 280, "Could not open the certificate store '" + name + "': " + ex.Message);
            }
            finally
            {
                system.Close();
            }
        }

        /// <summary>Reads PEM text (certificates, PKCS#7, and whether a private key is there), else DER/PFX/PKCS#7, else base64 of those.</summary>
        private void LoadData(byte[] data, List<X509Certificate2> found)
        {
            string text = JqY.UQ(data);
            if (text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0)
            {
                int at = 0;
                while ((at = text.IndexOf("-----BEGIN ", at, StringComparison.Ordinal)) >= 0)
                {
                    int labelEnd = text.IndexOf("-----", at + 11, StringComparison.Ordinal);
                    if (labelEnd < 0) break;
                    string label = text.Substring(at + 11, labelEnd - at - 11).Trim();
                    string endMark = "-----END " + label + "-----";
                    int end = text.IndexOf(endMark, labelEnd, StringComparison.Ordinal);
                    if (end < 0) break;
                    string body = text.Substring(labelEnd + 5, end - labelEnd - 5);
                    at = end + endMark.Length;
                    if (label.EndsWith("PRIVATE KEY", StringComparison.Ordinal))
                    {
                        privateKey = true;
                        continue;
                    }
                    if (body.IndexOf(':') >= 0) continue;
                    byte[] der = Convert.FromBase64String(body);
                    if (label == "CERTIFICATE" || label == "X509 CERTIFICATE" || label == "TRUSTED CERTIFICATE")
                        found.Add(new X509Certificate2(der));
                    else if (label == "PKCS7")
                        Import(der, found);
                }
                return;
            }
            if (data.Length > 0 && data[0] == 0x30)
            {
                Import(data, found);
                return;
            }
            byte[] decoded;
            try
            {
                decoded = Convert.FromBase64String(text.Trim());
            }
            catch (FormatException)
            {
                throw new Jqo(280, "The certificate data is neither PEM, DER, PFX, PKCS#7 nor base64.");
            }
            Import(decoded, found);
        }

        private void Import(byte[] der, List<X509Certificate2> found)
        {
            X509Certificate2Collection collection = new X509Certificate2Collection();
            try
            {
                collection.Import(der, password, X509KeyStorageFlags.Exportable);
            }
            catch (CryptographicException ex)
            {
                throw new Jqo(ex, 280, "Could not load the certificate: " + ex.Message);
            }
            foreach (X509Certificate2 c in collection) found.Add(c);
        }

        private bool Matches(X509Certificate2 c)
        {
            string wanted = subject.Trim();
            if (wanted == "*") return true;
            string dn = Dn(c.SubjectName.RawData);
            if (string.Equals(dn, wanted, StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(c.Thumbprint, wanted.Replace(" ", ""), StringComparison.OrdinalIgnoreCase)) return true;
            List<KeyValuePair<string, string>> parts = Parts(c.SubjectName.RawData);
            if (wanted.IndexOf('=') > 0)
            {
                foreach (string pair in wanted.Split(','))
                {
                    int eq = pair.IndexOf('=');
                    if (eq <= 0) return false;
                    string key = Key(pair.Substring(0, eq).Trim()), value = pair.Substring(eq + 1).Trim().Trim('"');
                    if (!parts.Exists(p => p.Key == key && string.Equals(p.Value, value, StringComparison.OrdinalIgnoreCase))) return false;
                }
                return true;
            }
            foreach (KeyValuePair<string, string> p in parts)
            {
                if (p.Key == "CN" && p.Value.StartsWith(wanted, StringComparison.OrdinalIgnoreCase)) return true;
                if (p.Key == "E" && string.Equals(p.Value, wanted, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        private static string Key(string key)
        {
            string upper = key.ToUpperInvariant();
            if (upper == "EMAIL" || upper == "EMAILADDRESS") return "E";
            if (upper == "ST") return "S";
            return upper;
        }

        /// <summary>The certificate as .NET holds it (with its private key when the store has one).</summary>
        internal X509Certificate2 X509()
        {
            return Cert();
        }

        private X509Certificate2 Cert()
        {
            if (cert == null && xmlKey == null && barePublic == null && !empty) Load();
            return cert;
        }

        // ---- names ----

        private static readonly Dictionary<string, string> Names = new Dictionary<string, string>
        {
            { "1.2.840.113549.1.9.1", "E" }, { "2.5.4.3", "CN" }, { "2.5.4.6", "C" }, { "2.5.4.7", "L" },
            { "2.5.4.8", "S" }, { "2.5.4.9", "STREET" }, { "2.5.4.10", "O" }, { "2.5.4.11", "OU" },
            { "2.5.4.12", "T" }, { "2.5.4.17", "PostalCode" }, { "2.5.4.5", "SERIALNUMBER" },
            { "2.5.4.4", "SN" }, { "2.5.4.42", "G" }, { "0.9.2342.19200300.100.1.25", "DC" },
        };

        /// <summary>The attributes of an encoded X.500 name, in their encoded order.</summary>
        private static List<KeyValuePair<string, string>> Parts(byte[] name)
        {
            List<KeyValuePair<string, string>> parts = new List<KeyValuePair<string, string>>();
            int pos = 0, end;
            Tlv(name, ref pos, out end);
            while (pos < end)
            {
                int setEnd;
                Tlv(name, ref pos, out setEnd);
                while (pos < setEnd)
                {
                    int seqEnd, oidEnd, valueEnd;
                    Tlv(name, ref pos, out seqEnd);
                    Tlv(name, ref pos, out oidEnd);
                    string oid = Oid(name, pos, oidEnd);
                    pos = oidEnd;
                    byte tag = name[pos];
                    Tlv(name, ref pos, out valueEnd);
                    Encoding encoding = tag == 0x1E ? Encoding.BigEndianUnicode : tag == 0x0C ? Encoding.UTF8 : Encoding.GetEncoding(28591);
                    string value = encoding.GetString(name, pos, valueEnd - pos);
                    string key;
                    parts.Add(new KeyValuePair<string, string>(Names.TryGetValue(oid, out key) ? key : "OID." + oid, value));
                    pos = seqEnd;
                }
                pos = setEnd;
            }
            return parts;
        }

        /// <summary>Reads a DER tag and length at pos; pos moves to the contents, end is where they stop.</summary>
        private static void Tlv(byte[] der, ref int pos, out int end)
        {
            pos++;
            int length = der[pos++];
            if (length > 0x80)
            {
                int count = length & 0x7F;
                length = 0;
                for (int i = 0; i < count; i++) length = (length << 8) | der[pos++];
            }
            end = pos + length;
        }

        private static string Oid(byte[] der, int start, int end)
        {
            StringBuilder oid = new StringBuilder();
            oid.Append(der[start] / 40).Append('.').Append(der[start] % 40);
            long value = 0;
            for (int i = start + 1; i < end; i++)
            {
                value = (value << 7) | (long)(der[i] & 0x7F);
                if ((der[i] & 0x80) == 0)
                {
                    oid.Append('.').Append(value.ToString(CultureInfo.InvariantCulture));
                    value = 0;
                }
            }
            return oid.ToString();
        }

        /// <summary>The name as text, most specific part first ("CN=x, O=y, C=z"), values with separators quoted.</summary>
        private static string Dn(byte[] name)
        {
            return Dn(name, ", ");
        }

        private static string Dn(byte[] name, string separator)
        {
            List<KeyValuePair<string, string>> parts = Parts(name);
            StringBuilder text = new StringBuilder();
            for (int i = parts.Count - 1; i >= 0; i--)
            {
                if (text.Length > 0) text.Append(separator);
                string value = parts[i].Value;
                if (value.IndexOfAny(new[] { ',', '+', '"', ';', '=' }) >= 0) value = "\"" + value.Replace("\"", "\"\"") + "\"";
                text.Append(parts[i].Key).Append('=').Append(value);
            }
            return text.ToString();
        }

        // ---- what the engine reads (a key with no certificate has empty names and encodings) ----

        /// <summary>The issuer's distinguished name.</summary>
        public string YQ()
        {
            return Cert() == null ? "" : Dn(cert.IssuerName.RawData);
        }

        /// <summary>The issuer's name in normalised form: no spaces after the separators.</summary>
        public string YA()
        {
            return Cert() == null ? "" : Dn(cert.IssuerName.RawData, ",");
        }

        /// <summary>The subject's distinguished name.</summary>
        public string YE()
        {
            return Cert() == null ? "" : Dn(cert.SubjectName.RawData);
        }

        /// <summary>The certificate in one line, for a list of signers: its subject.</summary>
        public string oF()
        {
            return YE();
        }

        /// <summary>The serial number as upper-case hex, most significant byte first.</summary>
        public string oc()
        {
            return Cert() == null ? "" : cert.SerialNumber;
        }

        /// <summary>Whether a private key comes with the certificate.</summary>
        public bool Yb()
        {
            Cert();
            return privateKey;
        }

        /// <summary>The key algorithm: 1 RSA, 2 DSA, 3 ECDSA, 4 EdDSA, 0 other.</summary>
        public int oY()
        {
            if (Cert() == null) return barePublic != null ? BareType(barePublic) : xmlKey is RSA ? 1 : xmlKey is DSA ? 2 : 0;
            switch (cert.PublicKey.Oid.Value)
            {
                case "1.2.840.113549.1.1.1":
                case "1.2.840.113549.1.1.10":
                    return 1;
                case "1.2.840.10040.4.1":
                    return 2;
                case "1.2.840.10045.2.1":
                    return 3;
                case "1.3.101.112":
                case "1.3.101.113":
                    return 4;
                default:
                    return 0;
            }
        }

        /// <summary>The public key algorithm's name.</summary>
        public string oo()
        {
            if (Cert() == null) return xmlKey is RSA ? "RsaEncryption" : xmlKey is DSA ? "IdDsa" : "";
            switch (cert.PublicKey.Oid.Value)
            {
                case "1.2.840.113549.1.1.1": return "RsaEncryption";
                case "1.2.840.113549.1.1.10": return "IdRsassaPss";
                case "1.2.840.10040.4.1": return "IdDsa";
                case "1.2.840.10045.2.1": return "IdEcPublicKey";
                case "1.3.101.112": return "IdEd25519";
                case "1.3.101.113": return "IdEd448";
                default: return cert.PublicKey.Oid.Value;
            }
        }

        /// <summary>The subject key identifier (empty when the certificate has none).</summary>
        public byte[] Yx()
        {
            if (Cert() == null) return new byte[0];
            foreach (X509Extension extension in cert.Extensions)
            {
                X509SubjectKeyIdentifierExtension ski = extension as X509SubjectKeyIdentifierExtension;
                if (ski != null) return JqY.UM(ski.SubjectKeyIdentifier);
            }
            return new byte[0];
        }

        /// <summary>The certificate's extensions, each as an Nq (OID, DER value, critical flag).</summary>
        public Joi Ys()
        {
            Joi extensions = new Joi();
            if (Cert() == null) return extensions;
            foreach (X509Extension extension in cert.Extensions)
                extensions.Add(new Nq(extension.Oid.Value, extension.RawData, extension.Critical));
            return extensions;
        }

        /// <summary>The certificate's DER encoding.</summary>
        public byte[] YU()
        {
            return Cert() == null ? new byte[0] : cert.RawData;
        }

        /// <summary>The certificate's DER encoding.</summary>
        public byte[] YY()
        {
            return YU();
        }

        /// <summary>The certificate's DER encoding.</summary>
        public byte[] M()
        {
            return YU();
        }

        /// <summary>0 while valid, 1 once expired, -1 before it becomes valid.</summary>
        public int Yk()
        {
            if (Cert() == null) return 0;
            DateTime now = DateTime.Now;
            if (now > cert.NotAfter) return 1;
            if (now < cert.NotBefore) return -1;
            return 0;
        }

        /// <summary>The store type the certificate was loaded from.</summary>
        public int w()
        {
            return storeType;
        }

        /// <summary>The store data: a file path or store name as text bytes, or the blob.</summary>
        public byte[] k()
        {
            return store;
        }

        /// <summary>The store password.</summary>
        public string E()
        {
            return password;
        }

        /// <summary>Whether the store is a security key (type 20).</summary>
        public bool og()
        {
            return storeType == 20;
        }

        /// <summary>The platform handle of the loaded certificate.</summary>
        public IntPtr ok()
        {
            return Cert() == null ? IntPtr.Zero : cert.Handle;
        }

        /// <summary>Every certificate in the store, each as its own certificate object.</summary>
        public No[] n()
        {
            Cert();
            No[] result = new No[all.Length];
            for (int i = 0; i < all.Length; i++) result[i] = new No(this, all[i]);
            return result;
        }
    }
}
