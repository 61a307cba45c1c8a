using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X9;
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
    /// Certificate helpers of the sync engine (the twin of the async Na): the keys of a certificate (etP), read
    /// again from the store the certificate was loaded from (PFX and PEM with BouncyCastle, system stores with
    /// the .NET classes); distinguished names, algorithm names and serial numbers as the S/MIME and XML engines
    /// compare and log them; certificate paths (PkiPath); and EC keys as PEM (egz).
    /// </summary>
    internal class egw
    {
        // ---- keys ----

        /// <summary>The EC key of a certificate as a JzK: with the private scalar when the store holds it.</summary>
        public static object R(etP cert)
        {
            AsymmetricKeyParameter publicKey = PublicKey(cert);
            AsymmetricKeyParameter privateKey = null;
            try
            {
                privateKey = PrivateKey(cert);
            }
            catch (Exception)
            {
            }
            return Key(publicKey, privateKey);
        }

        /// <summary>The RSA key of a certificate with its private part, as boxed RSAParameters; throws when the store holds none.</summary>
        public static object i(etP cert)
        {
            RSAParameters result;
            if (!PrivateRsa(cert, out result)) throw new ewr(121, "No private key found for the certificate.");
            return result;
        }

        /// <summary>The RSA key of a certificate: with the private part when the store holds it, else the public part (with fallback, also when the store cannot be read).</summary>
        public static object V(etP cert, bool fallback)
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
            if (key == null) throw new ewr(121, "The certificate does not hold an RSA key.");
            return DotNetUtilities.ToRSAParameters(key);
        }

        private static bool PrivateRsa(etP cert, out RSAParameters result)
        {
            result = default(RSAParameters);
            if (cert.UJ() != 1) throw new ewr(121, "The certificate does not hold an RSA key.");
            RSA rsa = NativeKey(cert) as RSA;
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

        private static JzK Key(AsymmetricKeyParameter publicKey, AsymmetricKeyParameter privateKey)
        {
            JzK key = new JzK();
            ECPublicKeyParameters ec = publicKey as ECPublicKeyParameters;
            if (ec != null)
            {
                key.uzs = Curve(ec.PublicKeyParamSet != null ? ec.PublicKeyParamSet.Id : Oid(ec.Parameters));
                key.SetPoint(ec.Q);
                ECPrivateKeyParameters d = privateKey as ECPrivateKeyParameters;
                if (d != null) key.H = d.D.ToByteArrayUnsigned();
                return key;
            }
            Ed25519PublicKeyParameters ed = publicKey as Ed25519PublicKeyParameters;
            if (ed != null)
            {
                key.uzs = 3;
                key.W = ed.GetEncoded();
                Ed25519PrivateKeyParameters d = privateKey as Ed25519PrivateKeyParameters;
                if (d != null) key.uzr = d.GetEncoded();
                return key;
            }
            X25519PublicKeyParameters x = publicKey as X25519PublicKeyParameters;
            if (x != null)
            {
                key.uzs = 5;
                key.W = x.GetEncoded();
                X25519PrivateKeyParameters d = privateKey as X25519PrivateKeyParameters;
                if (d != null) key.uzr = d.GetEncoded();
                return key;
            }
            throw new ewr(121, "The certificate does not hold an EC key.");
        }

        private static readonly string[] CurveOids =
        {
            "1.2.840.10045.3.1.7", "1.3.132.0.34", "1.3.132.0.35", null, null, null, null, null, null, null, "1.3.132.0.10",
            null, null, null, "1.3.36.3.3.2.8.1.1.7", null, "1.3.36.3.3.2.8.1.1.11", "1.3.36.3.3.2.8.1.1.13",
        };

        private static int Curve(string oid)
        {
            int code = Array.IndexOf(CurveOids, oid);
            if (code < 0) throw new ewr(121, "The curve " + oid + " is not supported.");
            return code;
        }

        private static string Oid(ECDomainParameters parameters)
        {
            foreach (string oid in CurveOids)
            {
                if (oid == null) continue;
                X9ECParameters x9 = ECNamedCurveTable.GetByOid(new DerObjectIdentifier(oid));
                if (x9 != null && x9.Curve.Equals(parameters.Curve) && x9.G.Equals(parameters.G)) return oid;
            }
            return "";
        }

        // ---- EC keys as PEM (egz) ----

        /// <summary>A key as PEM text; "PKCS8" is a PKCS#8 PRIVATE KEY when the key holds its private part, else a PUBLIC KEY.</summary>
        public static string EB(egz key, string format)
        {
            if (!string.Equals(format, "PKCS8", StringComparison.OrdinalIgnoreCase)) throw new ewr(121, "Unsupported key format: " + format + ".");
            AsymmetricKeyParameter parameters;
            if (key.W == 3)
            {
                DerObjectIdentifier oid = new DerObjectIdentifier(CurveOids[key.b.uzs]);
                parameters = key.b.H != null
                    ? (AsymmetricKeyParameter)new ECPrivateKeyParameters("EC", new BigInteger(1, key.b.H), oid)
                    : new ECPublicKeyParameters("EC", key.b.Q(), oid);
            }
            else if (key.W == 4)
            {
                bool secret = key.v.uzr != null;
                byte[] raw = secret ? key.v.uzr : key.v.W;
                if (key.v.uzs == 3) parameters = secret ? (AsymmetricKeyParameter)new Ed25519PrivateKeyParameters(raw) : new Ed25519PublicKeyParameters(raw);
                else parameters = secret ? (AsymmetricKeyParameter)new X25519PrivateKeyParameters(raw) : new X25519PublicKeyParameters(raw);
            }
            else throw new ewr(121, "Unsupported key type: " + key.W + ".");
            byte[] der = parameters.IsPrivate
                ? PrivateKeyInfoFactory.CreatePrivateKeyInfo(parameters).GetDerEncoded()
                : SubjectPublicKeyInfoFactory.CreateSubjectPublicKeyInfo(parameters).GetDerEncoded();
            return ewa.Bq(ewa.UU(der, parameters.IsPrivate ? "PRIVATE KEY" : "PUBLIC KEY"));
        }

        /// <summary>Reads a public key from PEM text (any label) into the key: type 3 in b, type 4 in v.</summary>
        public static void Er(egz key, string pem)
        {
            AsymmetricKeyParameter parameters = PublicKeyFactory.CreateKey(GM(ewa.By(pem)));
            JzK read = Key(parameters, null);
            key.W = read.fO() ? 4 : 3;
            if (key.W == 3) key.b = read;
            else key.v = read;
        }

        /// <summary>The DER bytes of PEM text (the first block; bytes that are no PEM are returned as they are).</summary>
        public static byte[] GM(byte[] pem)
        {
            string text = ewa.Bq(pem);
            int begin = text.IndexOf("-----BEGIN", StringComparison.Ordinal);
            if (begin < 0) return pem;
            int start = text.IndexOf("-----", begin + 10, StringComparison.Ordinal) + 5;
            int end = text.IndexOf("-----END", start, StringComparison.Ordinal);
            return Convert.FromBase64String(text.Substring(start, end - start));
        }

        // ---- names, algorithms, serial numbers ----

        /// <summary>A distinguished name in a form fit for comparing: parts trimmed, attribute names upper-case, joined by ",".</summary>
        public static string GQ(string dn)
        {
            return Na.YF(dn);
        }

        /// <summary>Whether two distinguished names name the same entity.</summary>
        public static bool Ey(string a, string b)
        {
            return Na.gX(a, b);
        }

        /// <summary>An encoded X.500 name as text, most specific part first, as the certificate (etP) gives its names.</summary>
        public static string B(byte[] name)
        {
            return Na.V(name);
        }

        /// <summary>The name of an algorithm identifier.</summary>
        public static string Gf(string oid)
        {
            return Na.YR(oid);
        }

        /// <summary>Whether two serial numbers are the same number.</summary>
        public static bool OW(byte[] a, byte[] b)
        {
            return Na.pg(a, b);
        }

        /// <summary>Whether a certificate (DER) carries a valid signature of the issuer certificate's (DER) key.</summary>
        public static bool EE(byte[] cert, byte[] issuer)
        {
            return Na.gp(cert, issuer);
        }

        // ---- certificate paths ----

        /// <summary>The certificate with the others of its store as a PkiPath (DER SEQUENCE, the certificate itself last).</summary>
        public static byte[] wA(etP cert)
        {
            Asn1EncodableVector path = new Asn1EncodableVector();
            foreach (etP other in cert.vr())
                if (!ewa.UT(other.dA(), cert.dA())) path.Add(Asn1Object.FromByteArray(other.vh()));
            path.Add(Asn1Object.FromByteArray(cert.vh()));
            return new DerSequence(path).GetDerEncoded();
        }

        /// <summary>The certificates of a PkiPath as PEM text bytes, the last (the end entity) first.</summary>
        public static byte[] wu(byte[] pkiPath)
        {
            Asn1Sequence path = Asn1Sequence.GetInstance(Asn1Object.FromByteArray(pkiPath));
            StringBuilder pem = new StringBuilder();
            for (int i = path.Count - 1; i >= 0; i--) pem.Append(ewa.Bq(ewa.UU(path[i].GetDerEncoded(), "CERTIFICATE")));
            return ewa.BU(pem.ToString());
        }

        // ---- reading the keys ----

        private static AsymmetricKeyParameter PublicKey(etP cert)
        {
            return new X509CertificateParser().ReadCertificate(cert.vh()).GetPublicKey();
        }

        /// <summary>The private key of a certificate of a system store, held by the .NET classes, or null.</summary>
        private static AsymmetricAlgorithm NativeKey(etP cert)
        {
            int type = cert.vd();
            if (type != 0 && type != 1) return null;
            string name = cert.vv().Length == 0 ? "MY" : ewa.Bq(cert.vv());
            X509Store system = new X509Store(name, type == 1 ? StoreLocation.LocalMachine : StoreLocation.CurrentUser);
            try
            {
                system.Open(OpenFlags.ReadOnly | OpenFlags.OpenExistingOnly);
                foreach (X509Certificate2 c in system.Certificates)
                    if (c.HasPrivateKey && ewa.US(c.RawData, cert.vh())) return c.PrivateKey;
            }
            finally
            {
                system.Close();
            }
            return null;
        }

        /// <summary>The private key of a PFX or PEM store that belongs to the certificate, or null.</summary>
        private static AsymmetricKeyParameter PrivateKey(etP cert)
        {
            byte[] data = StoreData(cert);
            if (data == null || data.Length == 0) return null;
            string text = ewa.Bq(data);
            if (text.IndexOf("-----BEGIN", StringComparison.Ordinal) >= 0) return PemKey(text, cert.vU());
            if (data[0] != 0x30)
            {
                try { data = Convert.FromBase64String(text.Trim()); }
                catch (FormatException) { return null; }
            }
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            try
            {
                store.Load(new MemoryStream(data), (cert.vU() ?? "").ToCharArray());
            }
            catch (Exception)
            {
                if (cert.vd() == 2 || cert.vd() == 3) throw;
                return null;
            }
            AsymmetricKeyParameter first = null;
            foreach (string alias in store.Aliases)
            {
                if (!store.IsKeyEntry(alias)) continue;
                AsymmetricKeyParameter key = store.GetKey(alias).Key;
                X509CertificateEntry entry = store.GetCertificate(alias);
                if (entry != null && ewa.US(entry.Certificate.GetEncoded(), cert.vh())) return key;
                if (first == null) first = key;
            }
            return first;
        }

        private static byte[] StoreData(etP cert)
        {
            byte[] store = cert.vv();
            switch (cert.vd())
            {
                case 2: case 6: case 8: case 11:
                    return File.ReadAllBytes(ewa.Bq(store));
                case 3: case 7: case 9: case 12: case 20:
                    return store;
                case 99:
                    string path = ewa.Bq(store);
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
    }
}
