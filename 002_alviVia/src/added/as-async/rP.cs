using System;
using System.IO;
using Org.BouncyCastle.Asn1;

namespace alviVia
{
    /// <summary>
    /// A CMS ContentInfo of the async engine: its content type v and, in an explicit [0], its content gon.v (signed
    /// data ro, enveloped data va, authenticated enveloped data vv, compressed data rz). Written with t() (the
    /// encoding and where a streamed content goes) or L(); read whole (F) or as it arrives (x, which takes the
    /// bytes and reports q once the structure is complete): the content octets (the encrypted content, or the
    /// compressed data's zlib stream) then go to the sink.
    /// </summary>
    internal sealed class rP : NJ
    {
        public Ng v = new Ng();
        public Tag gon = new Tag();
        /// <summary>Whether the whole structure has been read.</summary>
        public bool q;

        private readonly oN sink;
        private readonly MemoryStream data = new MemoryStream();

        public rP()
        {
        }

        public rP(oN sink)
        {
            this.sink = sink;
        }

        internal override bool Streams()
        {
            return AnyStreams(gon);
        }

        internal override void Write(Ber w)
        {
            w.Constructed(0x30, Streams(), v, gon);
        }

        /// <summary>The encoding, split where a streamed content goes.</summary>
        public NS t()
        {
            Ber w = new Ber();
            Write(w);
            return new NS(w.Bytes(), w.split);
        }

        /// <summary>Reads a whole structure.</summary>
        public void F(byte[] bytes)
        {
            if (!Complete(bytes, bytes.Length)) throw new Jqo(447, "Missing data.");
            Parse(bytes);
        }

        /// <summary>Takes the bytes from offset on; returns how many were taken (all of them, until the structure is complete).</summary>
        public int x(byte[] bytes, int offset)
        {
            if (q) return 0;
            data.Write(bytes, offset, bytes.Length - offset);
            if (Complete(data.GetBuffer(), (int)data.Length)) Parse(data.ToArray());
            return bytes.Length - offset;
        }

        private static bool Complete(byte[] buffer, int length)
        {
            if (length < 2) return false;
            int first = buffer[1];
            if (first == 0x80)
            {
                if (buffer[length - 1] != 0 || buffer[length - 2] != 0) return false;
                try
                {
                    new Asn1InputStream(new MemoryStream(buffer, 0, length, false)).ReadObject();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            int pos = 2;
            long size = first;
            if (first > 0x80)
            {
                int count = first & 0x7F;
                if (length < pos + count) return false;
                size = 0;
                for (int i = 0; i < count; i++) size = (size << 8) | buffer[pos++];
            }
            return length >= pos + size;
        }

        private void Parse(byte[] bytes)
        {
            Asn1Sequence info;
            try
            {
                info = Asn1Sequence.GetInstance(new Asn1InputStream(bytes).ReadObject());
            }
            catch (Exception ex)
            {
                throw new Jqo(ex, 10193, "Invalid CMS data: " + ex.Message);
            }
            v.Read(info[0]);
            Asn1Encodable content = Asn1TaggedObject.GetInstance(info[1]).GetExplicitBaseObject();
            byte[] octets = null;
            switch (v.t)
            {
                case "1.2.840.113549.1.7.2":
                    {
                        ro signed = new ro();
                        signed.Read(content);
                        gon.v = signed;
                        break;
                    }
                case "1.2.840.113549.1.7.3":
                    {
                        va enveloped = new va();
                        enveloped.Read(content);
                        gon.v = enveloped;
                        octets = enveloped.U.content;
                        break;
                    }
                case "1.2.840.113549.1.9.16.1.23":
                    {
                        vv enveloped = new vv();
                        enveloped.Read(content);
                        gon.v = enveloped;
                        octets = enveloped.U.content;
                        break;
                    }
                case "1.2.840.113549.1.9.16.1.9":
                    {
                        rz compressed = new rz();
                        compressed.Read(content);
                        gon.v = compressed;
                        Nx inner = compressed.s.gon.v as Nx;
                        octets = inner == null ? new byte[0] : inner.s;
                        break;
                    }
                default:
                    throw new Jqo(10193, "Unsupported CMS content type " + v.t + ".");
            }
            q = true;
            if (sink != null && octets != null && octets.Length > 0) sink.cK(octets, 0, octets.Length).GetAwaiter().GetResult();
        }
    }
}
