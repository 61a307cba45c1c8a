using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>
    /// A value of the async engine's CMS structures (the base of the structures the S/MIME engines build and
    /// read): s holds the contents of a primitive value, or the encoding of a value whose type the structure
    /// leaves open (an algorithm's parameters, read as they came); V(false) leaves an optional value out; L() is
    /// the DER encoding. A value written on its own with nothing set is NULL. The nested types are the parts the
    /// structures share: the explicit tag around a content (Tag), a SET OF or SEQUENCE OF (Set), a name (Name),
    /// a serial number (Serial), the encapsulated content (Encap), the encrypted content (EncContent), the
    /// authenticated attributes as read (Auth) and the mask generation function (Mgf). Encoding is done here
    /// (with indefinite lengths around a streamed content, vz); decoding is handed on to BouncyCastle.
    /// </summary>
    internal class NJ
    {
        public byte[] s = new byte[0];
        internal bool present = true;
        private byte[] raw;

        /// <summary>Whether the value is there (an optional value left out is not written).</summary>
        public void V(bool value)
        {
            present = value;
        }

        /// <summary>The DER encoding of the value.</summary>
        public virtual byte[] L()
        {
            Ber w = new Ber();
            Write(w);
            return w.Bytes();
        }

        internal virtual bool Streams()
        {
            return false;
        }

        internal virtual void Write(Ber w)
        {
            if (raw != null) w.Raw(raw);
            else w.Tlv(0x05, new byte[0]);
        }

        internal virtual void Read(Asn1Encodable value)
        {
            raw = value.ToAsn1Object().GetDerEncoded();
            Asn1OctetString octets = value as Asn1OctetString;
            s = octets != null ? octets.GetOctets() : raw;
        }

        /// <summary>An open value read from its encoding.</summary>
        internal static NJ Open(Asn1Encodable value)
        {
            if (value == null) return null;
            NJ result = new NJ();
            result.Read(value);
            return result;
        }

        /// <summary>Writes BER: definite lengths, or indefinite ones around a streamed content, whose place (the split) is kept.</summary>
        internal sealed class Ber
        {
            private readonly MemoryStream output = new MemoryStream();
            internal int split = -1;

            internal void Raw(byte[] bytes)
            {
                output.Write(bytes, 0, bytes.Length);
            }

            internal void Tlv(int tag, byte[] contents)
            {
                output.WriteByte((byte)tag);
                Length(contents.Length);
                Raw(contents);
            }

            private void Length(int length)
            {
                if (length < 0x80)
                {
                    output.WriteByte((byte)length);
                    return;
                }
                int count = length > 0xFFFFFF ? 4 : length > 0xFFFF ? 3 : length > 0xFF ? 2 : 1;
                output.WriteByte((byte)(0x80 | count));
                for (int i = count - 1; i >= 0; i--) output.WriteByte((byte)(length >> (8 * i)));
            }

            /// <summary>A constructed value of the tag whose contents the parts write.</summary>
            internal void Constructed(int tag, bool streams, params NJ[] parts)
            {
                if (streams)
                {
                    output.WriteByte((byte)tag);
                    output.WriteByte(0x80);
                    foreach (NJ part in parts) if (part != null && part.present) part.Write(this);
                    output.WriteByte(0);
                    output.WriteByte(0);
                    return;
                }
                Ber inner = new Ber();
                foreach (NJ part in parts) if (part != null && part.present) part.Write(inner);
                Tlv(tag, inner.Bytes());
            }

            /// <summary>Marks where a streamed content goes.</summary>
            internal void Split()
            {
                split = (int)output.Length;
            }

            internal byte[] Bytes()
            {
                return output.ToArray();
            }
        }

        internal static bool AnyStreams(params NJ[] parts)
        {
            foreach (NJ part in parts) if (part != null && part.present && part.Streams()) return true;
            return false;
        }

        /// <summary>An explicit context tag ([n], 0 unless set) around a value (v: a structure, or a content value).</summary>
        internal sealed class Tag : NJ
        {
            public dynamic v;
            internal int number;

            internal override bool Streams()
            {
                NJ value = v as NJ;
                return value != null && value.Streams();
            }

            internal override void Write(Ber w)
            {
                w.Constructed(0xA0 | number, Streams(), (NJ)v);
            }
        }

        /// <summary>A SET OF (or SEQUENCE OF) values: j adds one, n() counts them, Y(i) gives one. An implicit tag may replace the SET tag.</summary>
        internal class Set : NJ
        {
            private readonly List<object> items = new List<object>();
            internal int tag = 0x31;
            /// <summary>Whether the items keep their order (SEQUENCE OF); a SET OF is written sorted, as DER wants.</summary>
            internal bool sequence;

            public void j(object item)
            {
                items.Add(item);
            }

            public int n()
            {
                return items.Count;
            }

            public object Y(int index)
            {
                return items[index];
            }

            internal override void Write(Ber w)
            {
                NJ[] parts = new NJ[items.Count];
                for (int i = 0; i < parts.Length; i++) parts[i] = (NJ)items[i];
                if (!sequence) Array.Sort(parts, (a, b) => Compare(a.L(), b.L()));
                w.Constructed(tag, false, parts);
            }

            private static int Compare(byte[] a, byte[] b)
            {
                for (int i = 0; i < Math.Min(a.Length, b.Length); i++)
                    if (a[i] != b[i]) return a[i].CompareTo(b[i]);
                return a.Length.CompareTo(b.Length);
            }

            internal void Read(Asn1Encodable value, Func<Asn1Encodable, object> item)
            {
                items.Clear();
                IEnumerable<Asn1Encodable> list = value is Asn1Set ? (IEnumerable<Asn1Encodable>)(Asn1Set)value : Asn1Sequence.GetInstance(value);
                foreach (Asn1Encodable entry in list) items.Add(item(entry));
            }
        }

        /// <summary>A distinguished name: its DER (P) and its text (j).</summary>
        internal sealed class Name : NJ
        {
            public byte[] P = new byte[0];
            public string j = "";

            internal override void Write(Ber w)
            {
                w.Raw(P);
            }

            internal override void Read(Asn1Encodable value)
            {
                P = value.ToAsn1Object().GetDerEncoded();
                j = Na.V(P);
            }
        }

        /// <summary>A serial number: the bytes of its magnitude (s), and the bytes written (e).</summary>
        internal sealed class Serial : NJ
        {
            public byte[] e = new byte[0];

            internal override void Write(Ber w)
            {
                w.Raw(new DerInteger(new Org.BouncyCastle.Math.BigInteger(1, e.Length > 0 ? e : s)).GetDerEncoded());
            }

            internal override void Read(Asn1Encodable value)
            {
                s = DerInteger.GetInstance(value).Value.ToByteArrayUnsigned();
                e = s;
            }
        }

        /// <summary>The encapsulated content: its type (v) and, in an explicit [0], the content (gon.v: an octet string, or vz while it streams).</summary>
        internal sealed class Encap : NJ
        {
            public Ng v = new Ng();
            public Tag gon = new Tag();

            internal override bool Streams()
            {
                return AnyStreams(gon);
            }

            internal override void Write(Ber w)
            {
                w.Constructed(0x30, Streams(), v, gon);
            }

            internal override void Read(Asn1Encodable value)
            {
                Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
                v.Read(sequence[0]);
                if (sequence.Count > 1)
                {
                    Nx content = new Nx();
                    content.Read(Asn1OctetString.GetInstance(Asn1TaggedObject.GetInstance(sequence[1]).GetExplicitBaseObject()));
                    gon.v = content;
                }
                else gon.V(false);
            }
        }

        /// <summary>The encrypted content: its type (R), the content encryption algorithm (j) and the encrypted octets.</summary>
        internal sealed class EncContent : NJ
        {
            public Ng R = new Ng();
            public rC j = new rC();
            internal byte[] content = new byte[0];

            internal override void Read(Asn1Encodable value)
            {
                Asn1Sequence sequence = Asn1Sequence.GetInstance(value);
                R.Read(sequence[0]);
                j.Read(sequence[1]);
                if (sequence.Count > 2) content = Asn1OctetString.GetInstance(Asn1TaggedObject.GetInstance(sequence[2]), false).GetOctets();
            }
        }

        /// <summary>The authenticated attributes of authenticated enveloped data as read: their header (j: tag and length, null when absent) and contents (s).</summary>
        internal sealed class Auth : NJ
        {
            public byte[] j;

            internal override void Read(Asn1Encodable value)
            {
                byte[] der = value.ToAsn1Object().GetDerEncoded();
                int header = der[1] < 0x80 ? 2 : 2 + (der[1] & 0x7F);
                j = new byte[header];
                Array.Copy(der, j, header);
                j[0] = 0xA1;
                s = new byte[der.Length - header];
                Array.Copy(der, header, s, 0, s.Length);
            }
        }

        /// <summary>The mask generation function of RSAES-OAEP: its hash (s).</summary>
        internal sealed class Mgf : NJ
        {
            public new rC s = new rC();
        }
    }
}
