using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia
{
    /// <summary>
    /// Certificate helpers of the async engine: the keys of a certificate (No). The public key comes
    /// from the certificate itself; the private key is read again from the store the certificate was
    /// loaded from (PFX, PEM, XML key or a system store). PFX and PEM stores are read with BouncyCastle,
    /// system stores and XML keys with the .NET classes. gK writes a key (KC) as PKCS#8 PEM.
    /// </summary>
    internal partial class Na
    {
        // ---- RSA ----

        /// <summary>The RSA key of a certificate with its private part, as boxed RSAParameters; throws when the store holds no private key.</summary>
        public static object R(No cert)
        {
            RSAParameters result;
            if (!PrivateRsa(cert, out result))
                throw new Jqo(121, "No private key found for the certificate.");
            return result;
        }

        /// <summary>
        /// The RSA key of a certificate as boxed RSAParameters: with the private part when the store
        /// holds it, else the public part. With fallback, a store that cannot be read again gives the
        /// public part as well.
        /// </summary>
        public static object q(No cert, bool fallback)
        {
            RSAParameters result;
            try
            {
                if (PrivateRsa(cert, out result)) return result;
            }
            catch (Exception)
            {
                if (!fallback) throw;
            }
            RsaKeyParameters key = PublicKey(cert) as RsaKeyParameters;
            if (key == null) throw new Jqo(121, "The certificate does not hold an RSA key.");
            return DotNetUtilities.ToRSAParameters(key);
        }

        private static bool PrivateRsa(No cert, out RSAParameters result)
        {
            result = default(RSAParameters);
            if (cert.oY() != 1) throw new Jqo(121, "The certificate does not hold an RSA key.");
            AsymmetricAlgorithm native = NativeKey(cert);
            RSA rsa = native as RSA;
            if (rsa != null)
            {
                result = rsa.ExportParameters(true);
                return true;
            }
            RsaPrivateCrtKeyParameters key = PrivateKey(cert) as RsaPrivateCrtKeyParameters;
            if (key == null) return false;
            result = DotNetUtilities.ToRSAParameters(key);
            return true;
        }

        // ---- EC ----

        /// <summary>The EC (or Ed25519) key of a certificate as a dv: with the private part when the store holds it, else the public part.</summary>
        public static object j(No cert)
        {
            return S(cert, false);
        }

        /// <summary>The EdDSA key of a certificate as a dv (I 3 Ed25519, 4 Ed448; raw keys in dbr and dbs).</summary>
        public static object k(No cert)
        {
            if (cert.oY() != 4) throw new Jqo(121, "The certificate does not hold an EdDSA key.");
            return S(cert, false);
        }

        /// <summary>As j; with fallback, a store that cannot be read again gives the public part.</summary>
        public static object S(No cert, bool fallback)
        {
            AsymmetricKeyParameter publicKey = PublicKey(cert);
            dv result = new dv();
            result.I = Curve(cert);
            AsymmetricKeyParameter privateKey = null;
            try
            {
                privateKey = PrivateKey(cert);
            }
            catch (Exception)
            {
                if (!fallback) throw;
            }
            ECPublicKeyParameters ec = publicKey as ECPublicKeyParameters;
            if (ec != null)
            {
                int size = (ec.Parameters.Curve.FieldSize + 7) / 8;
                Org.BouncyCastle.Math.EC.ECPoint q = ec.Q.Normalize();
                result.A = Fixed(q.AffineXCoord.ToBigInteger(), size);
                result.dbq = Fixed(q.AffineYCoord.ToBigInteger(), size);
                ECPrivateKeyParameters d = privateKey as ECPrivateKeyParameters;
                if (d != null) result.U = Fixed(d.D, (d.Parameters.N.BitLength + 7) / 8);
                return result;
            }
            Ed25519PublicKeyParameters ed = publicKey as Ed25519PublicKeyParameters;
            if (ed != null)
            {
                result.dbr = ed.GetEncoded();
                Ed25519PrivateKeyParameters d = privateKey as Ed25519PrivateKeyParameters;
                if (d != null) result.dbs = d.GetEncoded();
                return result;
            }
            Ed448PublicKeyParameters ed448 = publicKey as Ed448PublicKeyParameters;
            if (ed448 != null)
            {
                result.dbr = ed448.GetEncoded();
                Ed448PrivateKeyParameters d = privateKey as Ed448PrivateKeyParameters;
                if (d != null) result.dbs = d.GetEncoded();
                return result;
            }
            throw new Jqo(121, "The certificate does not hold an EC key.");
        }

        /// <summary>The curve code of dv for the certificate's named curve.</summary>
        private static int Curve(No cert)
        {
            Org.BouncyCastle.X509.X509Certificate parsed = new X509CertificateParser().ReadCertificate(cert.YU());
            if (cert.oY() == 4) return parsed.CertificateStructure.SubjectPublicKeyInfo.Algorithm.Algorithm.Id == "1.3.101.113" ? 4 : 3;
            DerObjectIdentifier oid = parsed.CertificateStructure.SubjectPublicKeyInfo.Algorithm.Parameters as DerObjectIdentifier;
            switch (oid == null ? "" : oid.Id)
            {
                case "1.2.840.10045.3.1.7": return 0;
                case "1.3.132.0.34": return 1;
                case "1.3.132.0.35": return 2;
                case "1.3.132.0.10": return 10;
                case "1.3.36.3.3.2.8.1.1.7": return 14;
                case "1.3.36.3.3.2.8.1.1.11": return 16;
                case "1.3.36.3.3.2.8.1.1.13": return 17;
                default: throw new Jqo(121, "The certificate's curve is not supported.");
            }
        }

        private static byte[] Fixed(BigInteger value, int size)
        {
            byte[] raw = value.ToByteArrayUnsigned();
            if (raw.Length >= size) return raw;
            byte[] padded = new byte[size];
            Buffer.BlockCopy(raw, 0, padded, size - raw.Length, raw.Length);
            return padded;
        }

        // ---- writing keys ----

        /// <summary>
        /// A key (KC) as PEM text in the given format; "PKCS8" is a PKCS#8 PRIVATE KEY when the key
        /// holds its private part, else a PUBLIC KEY (SubjectPublicKeyInfo). Key types 3 (EC, W) and
        /// 4 (raw curves, dki).
        /// </summary>
        public static string gK(KC key, string format)
        {
            if (!string.Equals(format, "PKCS8", StringComparison.OrdinalIgnoreCase))
                throw new Jqo(121, "Unsupported key format: " + format + ".");
            AsymmetricKeyParameter parameters;
            if (key.dkh == 3) parameters = EcKey(key.W);
            else if (key.dkh == 4) parameters = RawKey(key.dki);
            else throw new Jqo(121, "Unsupported key type: " + key.dkh + ".");
            byte[] der = parameters.IsPrivate
                ? PrivateKeyInfoFactory.CreatePrivateKeyInfo(parameters).GetDerEncoded()
                : SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(parameters).GetDerEncoded();
            return JqY.UQ(JqY.QU(der, parameters.IsPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        private static AsymmetricKeyParameter EcKey(dv key)
        {
            DerObjectIdentifier oid = Org.BouncyCastle.Asn1.X9.ECNamedCurveTable.GetOid(dv.Ub(key.I));
            if (oid == null) throw new Jqo(121, "Unknown ecc algorithm: " + key.I + ".");
            if (key.t()) return new ECPrivateKeyParameters("EC", new BigInteger(1, key.U), oid);
            return new ECPublicKeyParameters("EC", key.Q(), oid);
        }

        private static AsymmetricKeyParameter RawKey(dv key)
        {
            bool secret = key.t();
            byte[] raw = secret ? key.dbs : key.dbr;
            if (raw == null) throw new Jqo(121, "The key is empty.");
            switch (key.I)
            {
                case 3: return secret ? (AsymmetricKeyParameter)new Ed25519PrivateKeyParameters(raw) : new Ed25519PublicKeyParameters(raw);
                case 4: return secret ? (AsymmetricKeyParameter)new Ed448PrivateKeyParameters(raw) : new Ed448PublicKeyParameters(raw);
                case 5: return secret ? (AsymmetricKeyParameter)new X25519PrivateKeyParameters(raw) : new X25519PublicKeyParameters(raw);
                case 6: return secret ? (AsymmetricKeyParameter)new X448PrivateKeyParameters(raw) : new X448PublicKeyParameters(raw);
                default: throw new Jqo(121, "Unknown ecc algorithm: " + key.I + ".");
            }
        }

        // ---- settings and names ----

        /// <summary>The contents of a file.</summary>
        public static byte[] ox(string path)
        {
            return File.ReadAllBytes(path);
        }

        /// <summary>The KeyFormat setting of the certificate manager: the format keys it creates are written in.</summary>
        public static int dhv;

        private static readonly string[] StoreTypes =
        {
            "User", "Machine", "PFXFile", "PFXBlob", "JKSFile", "JKSBlob", "PEMKeyFile", "PEMKeyBlob",
            "PublicKeyFile", "PublicKeyBlob", "SSHPublicKeyBlob", "P7BFile", "P7BBlob", "SSHPublicKeyFile",
            "PPKFile", "PPKBlob", "XMLFile", "XMLBlob", "JWKFile", "JWKBlob", "SecurityKey", "BCFKSFile",
            "BCFKSBlob", "PKCS11",
        };

        /// <summary>The name of a certificate store type (the public CertStoreTypes values).</summary>
        public static string oZ(int storeType)
        {
            if (storeType == 99) return "Auto";
            return storeType >= 0 && storeType < StoreTypes.Length ? StoreTypes[storeType] : storeType.ToString();
        }

        /// <summary>A distinguished name in a form fit for comparing: parts trimmed, attribute names upper-case, joined by ",".</summary>
        public static string YF(string dn)
        {
            if (string.IsNullOrEmpty(dn)) return "";
            System.Collections.Generic.List<string> parts = new System.Collections.Generic.List<string>();
            System.Text.StringBuilder part = new System.Text.StringBuilder();
            bool quoted = false;
            for (int i = 0; i < dn.Length; i++)
            {
                char c = dn[i];
                if (c == '\\' && i + 1 < dn.Length) { part.Append(c).Append(dn[++i]); continue; }
                if (c == '"') quoted = !quoted;
                if (!quoted && (c == ',' || c == ';' || c == '+'))
                {
                    parts.Add(Part(part.ToString()));
                    part.Length = 0;
                    continue;
                }
                part.Append(c);
            }
            parts.Add(Part(part.ToString()));
            parts.RemoveAll(x => x.Length == 0);
            return string.Join(",", parts.ToArray());
        }

        private static string Part(string part)
        {
            part = part.Trim();
            int eq = part.IndexOf('=');
            if (eq <= 0) return part;
            string key = part.Substring(0, eq).Trim().ToUpperInvariant();
            if (key == "EMAIL" || key == "EMAILADDRESS") key = "E";
            if (key == "ST") key = "S";
            return key + "=" + part.Substring(eq + 1).Trim();
        }

        /// <summary>Whether two distinguished names name the same entity (compared as YF forms, ignoring case).</summary>
        public static bool gX(string a, string b)
        {
            return string.Equals(YF(a), YF(b), StringComparison.OrdinalIgnoreCase);
        }

        private static readonly System.Collections.Generic.Dictionary<string, string> NameKeys = new System.Collections.Generic.Dictionary<string, string>
        {
            { "1.2.840.113549.1.9.1", "E" }, { "2.5.4.3", "CN" }, { "2.5.4.6", "C" }, { "2.5.4.7", "L" },
            { "2.5.4.8", "S" }, { "2.5.4.9", "STREET" }, { "2.5.4.10", "O" }, { "2.5.4.11", "OU" },
            { "2.5.4.12", "T" }, { "2.5.4.17", "PostalCode" }, { "2.5.4.5", "SERIALNUMBER" },
            { "2.5.4.4", "SN" }, { "2.5.4.42", "G" }, { "0.9.2342.19200300.100.1.25", "DC" },
        };

        /// <summary>An encoded X.500 name as text, most specific part first (as the certificate, No, gives its names), with the attribute names a certificate's names use.</summary>
        public static string V(byte[] name)
        {
            if (name == null || name.Length == 0) return "";
            Org.BouncyCastle.Asn1.X509.X509Name parsed = Org.BouncyCastle.Asn1.X509.X509Name.GetInstance(Asn1Object.FromByteArray(name));
            System.Collections.Generic.IList<DerObjectIdentifier> oids = parsed.GetOidList();
            System.Collections.Generic.IList<string> values = parsed.GetValueList();
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            for (int i = oids.Count - 1; i >= 0; i--)
            {
                if (text.Length > 0) text.Append(", ");
                string key;
                if (!NameKeys.TryGetValue(oids[i].Id, out key)) key = "OID." + oids[i].Id;
                string value = values[i];
                if (value.IndexOfAny(new[] { ',', '+', '"', ';', '=' }) >= 0) value = "\"" + value.Replace("\"", "\"\"") + "\"";
                text.Append(key).Append('=').Append(value);
            }
            return text.ToString();
        }

        private static readonly System.Collections.Generic.Dictionary<string, string> Algorithms = new System.Collections.Generic.Dictionary<string, string>
        {
            { "1.2.840.113549.1.1.1", "rsaEncryption" }, { "1.2.840.113549.1.1.7", "id-RSAES-OAEP" },
            { "1.2.840.113549.3.7", "3DES" }, { "1.3.14.3.2.7", "DES" }, { "1.2.840.113549.3.2", "RC2" },
            { "2.16.840.1.101.3.4.1.2", "AES128" }, { "2.16.840.1.101.3.4.1.22", "AES192" }, { "2.16.840.1.101.3.4.1.42", "AES256" },
            { "2.16.840.1.101.3.4.1.6", "AES128GCM" }, { "2.16.840.1.101.3.4.1.26", "AES192GCM" }, { "2.16.840.1.101.3.4.1.46", "AES256GCM" },
            { "2.16.840.1.101.3.4.1.5", "AES128-wrap" }, { "2.16.840.1.101.3.4.1.25", "AES192-wrap" }, { "2.16.840.1.101.3.4.1.45", "AES256-wrap" },
            { "1.3.132.1.11.1", "dhSinglePass-stdDH-sha256kdf" }, { "1.3.132.1.11.2", "dhSinglePass-stdDH-sha384kdf" },
            { "1.3.132.1.11.3", "dhSinglePass-stdDH-sha512kdf" }, { "1.3.133.16.840.63.0.2", "dhSinglePass-stdDH-sha1kdf" },
        };

        /// <summary>The name of an algorithm identifier (the CMS key transport, key agreement and content ciphers), or its friendly name.</summary>
        public static string YR(string oid)
        {
            if (string.IsNullOrEmpty(oid)) return "";
            string name;
            if (Algorithms.TryGetValue(oid, out name)) return name;
            try
            {
                name = new Oid(oid).FriendlyName;
            }
            catch (Exception)
            {
                name = null;
            }
            return string.IsNullOrEmpty(name) ? oid : name;
        }

        /// <summary>Whether two serial numbers are the same number (leading zero bytes aside).</summary>
        public static bool pg(byte[] a, byte[] b)
        {
            if (a == null || b == null) return false;
            return new BigInteger(1, a).Equals(new BigInteger(1, b));
        }

        /// <summary>Whether a certificate (DER) carries a valid signature of the issuer certificate's (DER) key.</summary>
        public static bool gp(byte[] cert, byte[] issuer)
        {
            try
            {
                X509CertificateParser parser = new X509CertificateParser();
                Org.BouncyCastle.X509.X509Certificate child = parser.ReadCertificate(cert);
                Org.BouncyCastle.X509.X509Certificate parent = parser.ReadCertificate(issuer);
                if (child == null || parent == null || !child.IssuerDN.Equivalent(parent.SubjectDN)) return false;
                return child.IsSignatureValid(parent.GetPublicKey());
            }
            catch (Exception)
            {
                return false;
            }
        }

        // ---- key usage (the bits of the encoded BIT STRING, most significant first, as a 16-bit number) ----

        private static readonly string[] Usages =
        {
            "digitalSignature", "nonRepudiation", "keyEncipherment", "dataEncipherment", "keyAgreement",
            "keyCertSign", "cRLSign", "encipherOnly", "decipherOnly",
        };

        /// <summary>The flags of an encoded key usage extension value: its first two bytes, big-endian (0 when absent).</summary>
        public static int oo(byte[] usage)
        {
            if (usage == null || usage.Length == 0) return 0;
            byte[] bits = DerBitString.GetInstance(Asn1Object.FromByteArray(usage)).GetBytes();
            int flags = 0;
            for (int i = 0; i < 2; i++) flags = (flags << 8) | (i < bits.Length ? bits[i] : 0);
            return flags;
        }

        /// <summary>The names of the key usage flags that are set, joined by ", ".</summary>
        public static string oc(int flags)
        {
            System.Collections.Generic.List<string> names = new System.Collections.Generic.List<string>();
            for (int i = 0; i < Usages.Length; i++)
                if ((flags & (0x8000 >> i)) != 0) names.Add(Usages[i]);
            return string.Join(", ", names.ToArray());
        }

        /// <summary>The key usage flags of names separated by commas or semicolons (as oc writes them).</summary>
        public static int oU(string names)
        {
            int flags = 0;
            foreach (string part in (names ?? "").Split(',', ';'))
            {
                int index = Array.FindIndex(Usages, n => string.Equals(n, part.Trim(), StringComparison.OrdinalIgnoreCase));
                if (index >= 0) flags |= 0x8000 >> index;
            }
            return flags;
        }

        /// <summary>The purposes of an encoded extended key usage extension value, as dotted OIDs joined by ", ".</summary>
        public static string oh(byte[] extKeyUsage)
        {
            if (extKeyUsage == null || extKeyUsage.Length == 0) return "";
            Asn1Sequence sequence = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(extKeyUsage));
            System.Collections.Generic.List<string> oids = new System.Collections.Generic.List<string>();
            foreach (Asn1Encodable item in sequence) oids.Add(DerObjectIdentifier.GetInstance(item).Id);
            return string.Join(", ", oids.ToArray());
        }

        /// <summary>An extended key usage extension value from dotted OIDs separated by commas or semicolons.</summary>
        public static byte[] oY(string purposes)
        {
            Asn1EncodableVector oids = new Asn1EncodableVector();
            foreach (string part in (purposes ?? "").Split(',', ';'))
                if (part.Trim().Length > 0) oids.Add(new DerObjectIdentifier(part.Trim()));
            return new DerSequence(oids).GetDerEncoded();
        }

        // ---- reading the keys ----

        private static AsymmetricKeyParameter PublicKey(No cert)
        {
            byte[] der = cert.YU();
            if (der.Length == 0)
            {
                // An XML key with no certificate around it.
                RSA rsa = NativeKey(cert) as RSA;
                if (rsa == null) throw new Jqo(121, "The certificate holds no key.");
                return DotNetUtilities.GetRsaPublicKey(rsa.ExportParameters(false));
            }
            return new X509CertificateParser().ReadCertificate(der).GetPublicKey();
        }

        /// <summary>A private key that the .NET classes hold: an XML key, or a certificate of a system store.</summary>
        private static AsymmetricAlgorithm NativeKey(No cert)
        {
            int type = cert.w();
            if (type == 16 || type == 17)
            {
                string xml = JqY.UQ(type == 16 ? File.ReadAllBytes(JqY.UQ(cert.k())) : cert.k());
                if (xml.IndexOf("<RSAKeyValue", StringComparison.Ordinal) < 0) return null;
                RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                rsa.FromXmlString(xml);
                return xml.IndexOf("<D>", StringComparison.Ordinal) >= 0 || cert.YU().Length == 0 ? rsa : null;
            }
            if (type != 0 && type != 1) return null;
            string name = cert.k().Length == 0 ? "MY" : JqY.UQ(cert.k());
            X509Store system = new X509Store(name, type == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                system.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                byte[] der = cert.YU();
                foreach (X509Certificate2 c in system.Certificates)
                    if (c.HasPrivateKey && Same(c.RawData, der)) return c.PrivateKey;
            }
            finally
            {
                system.Close();
            }
            return null;
        }

        /// <summary>The private key of a PFX or PEM store that belongs to the certificate, or null.</summary>
        private static AsymmetricKeyParameter PrivateKey(No cert)
        {
            byte[] data = StoreData(cert);
            if (data == null || data.Length == 0) return null;
            string text = JqY.UQ(data);
            if (text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0) return PemKey(text, cert.E());
            if (data[0] != 0x30)
            {
                try { data = Convert.FromBase64String(text.Trim()); }
                catch (FormatException) { return null; }
            }
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            try
            {
                store.Load(new MemoryStream(data), (cert.E() ?? "").ToCharArray());
            }
            catch (Exception)
            {
                // DER certificate or PKCS#7: no private key there.
                if (cert.w() == 2 || cert.w() == 3) throw;
                return null;
            }
            byte[] der = cert.YU();
            AsymmetricKeyParameter first = null;
            foreach (string alias in store.Aliases)
            {
                if (!store.IsKeyEntry(alias)) continue;
                AsymmetricKeyParameter key = store.GetKey(alias).Key;
                X509CertificateEntry entry = store.GetCertificate(alias);
                if (entry != null && Same(entry.Certificate.GetEncoded(), der)) return key;
                if (first == null) first = key;
            }
            return first;
        }

        private static byte[] StoreData(No cert)
        {
            byte[] store = cert.k();
            switch (cert.w())
            {
                case 2: case 6: case 8: case 11:
                    return File.ReadAllBytes(JqY.UQ(store));
                case 3: case 7: case 9: case 12: case 20:
                    return store;
                case 99:
                    string path = JqY.UQ(store);
                    bool file = false;
                    try { file = store.Length < 1024 && path.IndexOfAny(Path.GetInvalidPathChars()) < 0 && File.Exists(path); }
                    catch (ArgumentException) { }
                    return file ? File.ReadAllBytes(path) : store;
                default:
                    return null;
            }
        }

        private sealed class Password : IPasswordFinder
        {
            private readonly string value;
            public Password(string value) { this.value = value ?? ""; }
            public char[] GetPassword() { return value.ToCharArray(); }
        }

        private static AsymmetricKeyParameter PemKey(string text, string password)
        {
            PemReader reader = new PemReader(new StringReader(text), new Password(password));
            object item;
            while ((item = reader.ReadObject()) != null)
            {
                AsymmetricCipherKeyPair pair = item as AsymmetricCipherKeyPair;
                if (pair != null) return pair.Private;
                AsymmetricKeyParameter key = item as AsymmetricKeyParameter;
                if (key != null && key.IsPrivate) return key;
            }
            return null;
        }

        private static bool Same(byte[] a, byte[] b)
        {
            if (a == null || b == null || a.Length != b.Length) return false;
            for (int i = 0; i < a.Length; i++) if (a[i] != b[i]) return false;
            return true;
        }
    }
}
