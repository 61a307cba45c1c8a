using System;
using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>
    /// One value of a parsed CMS structure (ehB): v holds its contents (an OCTET STRING's bytes, an INTEGER's
    /// bytes, or an algorithm's parameters as they are encoded inside), P() its whole DER encoding. The nested
    /// types are the other parts of the structures the S/MIME engines read: an object identifier (a), an
    /// algorithm (s, its parameters wbn), a set (a() items, w(i) one of them), a name (s, its DER), a small
    /// integer (v) and an element whose TLV header is kept apart (v hides the contents with the header).
    /// </summary>
    internal class edL
    {
        public byte[] v = new byte[0];
        private byte[] encoded = new byte[0];

        public edL()
        {
        }

        public edL(Asn1Encodable value)
        {
            if (value == null) return;
            encoded = value.ToAsn1Object().GetDerEncoded();
            Asn1OctetString octets = value as Asn1OctetString;
            DerInteger integer = value as DerInteger;
            if (octets != null) v = octets.GetOctets();
            else if (integer != null) v = integer.Value.ToByteArray();
            else v = encoded;
        }

        /// <summary>The DER encoding of the value.</summary>
        public byte[] P()
        {
            return encoded;
        }

        internal sealed class Oid
        {
            public string a = "";

            public Oid(DerObjectIdentifier oid)
            {
                if (oid != null) a = oid.Id;
            }
        }

        internal sealed class Alg
        {
            public Oid s;
            public edL wbn;

            public Alg(Org.BouncyCastle.Asn1.X509.AlgorithmIdentifier alg)
            {
                s = new Oid(alg == null ? null : alg.Algorithm);
                Asn1Encodable parameters = alg == null ? null : alg.Parameters;
                if (parameters == null || parameters is Asn1Null) return;
                switch (s.a)
                {
                    case "2.16.840.1.101.3.4.1.6": case "2.16.840.1.101.3.4.1.26": case "2.16.840.1.101.3.4.1.46":
                        wbn = new eKK(parameters);
                        break;
                    case "1.2.840.113549.1.1.7":
                        wbn = new eKh(parameters);
                        break;
                    default:
                        wbn = new edL(parameters);
                        break;
                }
            }
        }

        internal sealed class Set
        {
            private readonly System.Collections.Generic.List<object> items = new System.Collections.Generic.List<object>();

            public void Add(object item)
            {
                items.Add(item);
            }

            /// <summary>The number of items.</summary>
            public int a()
            {
                return items.Count;
            }

            public object w(int index)
            {
                return items[index];
            }
        }

        internal sealed class Name
        {
            public byte[] s = new byte[0];

            public Name(Asn1Encodable name)
            {
                if (name != null) s = name.ToAsn1Object().GetDerEncoded();
            }
        }

        internal sealed class Int
        {
            public int v;
        }

        /// <summary>An element read with its TLV header: v is the header (tag and length), edL.v the contents.</summary>
        internal sealed class Tagged : edL
        {
            public new byte[] v;

            public Tagged(byte[] header, byte[] contents)
            {
                v = header;
                ((edL)this).v = contents;
            }
        }
    }
}
