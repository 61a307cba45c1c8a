/*
 * Holds a block of data together with a compression algorithm code and a level, and compresses or
 * decompresses it. Code 1 uses JYP/Jft, 2 uses Jqh/JqC, 3 uses JYJ/Jut, and 0 passes bytes
 * unchanged. R and X compress a whole array into data, and n and C decompress data into a JoP.
 * lx/lf and lJ/lp instead move data through base.I one batch at a time, building the decoder chain
 * kjz or the encoder chain U on first use and reusing it afterward. lZ writes the algorithm code
 * and, when t() is false, the data; Ns reads them back in that order.
 */
using System;
using System.IO;
using System.Threading.Tasks;
namespace alviVia
{
    internal sealed class Jiv : JNK
    {
        private byte algorithm;
        /// <summary>
        /// Passed to Jft.a, JqC.a or the Jut constructor whenever a compressor is built; the
        /// decoders take no level.
        /// </summary>
        private int level;
        /// <summary>
        /// Decoder chain for streaming reads, created on the first lx or lf call.
        /// </summary>
        internal JaJ kjz = null;
        /// <summary>
        /// Encoder chain for streaming writes, created on the first lJ or lp call and finished by
        /// lh or lZ().
        /// </summary>
        internal JaJ U = null;
        private JoP data = new JoP();
        public Jiv()
        {
            j(8);
            algorithm = 1;
            level = 4;
            kjz = null;
            U = null;
        }
        public byte Y()
        {
            P();
            return algorithm;
        }
        public void X(byte value)
        {
            // B() runs only when the code actually changes, so setting the same value again does
            // nothing.
            if (algorithm != value)
            {
                algorithm = value;
                B();
            }
        }
        public byte[] o()
        {
            P();
            return data.t();
        }
        public int V()
        {
            P();
            return data.L();
        }
        /// <summary>
        /// Stores value with length through data.V and then calls B(), as R and X do with their
        /// compressed output.
        /// </summary>
        public void Y(byte[] value, int length)
        {
            data.V(value, length);
            B();
        }
        public void w(int value)
        {
            level = value;
        }
        public override int lr()
        {
            return 1;
        }
        /// <summary>
        /// Decompresses the whole stored block into output. A JaB reads o(), the algorithm code
        /// wraps it in a decoder, and 64 KiB chunks are appended until T returns 0 or less. A code
        /// other than 1, 2 or 3 leaves the plain JaB, so the stored bytes are copied as they are.
        /// </summary>
        public void n(JoP output)
        {
            JaJ reader = new JaB(o());
            try
            {
                switch (Y())
                {
                    case 1:
                        reader = new JYP(reader);
                        break;
                    case 2:
                        reader = new Jqh(reader);
                        break;
                    case 3:
                        reader = new JYJ(reader, new Jfa(), 4096, 0, false);
                        break;
                }
                int read;
                byte[] chunk = new byte[65536];
                while ((read = reader.T(chunk, 0, chunk.Length)) > 0)
                    output.B(chunk, read);
                reader.QN();
            }
            catch (IOException ex)
            {
                // An IOException from any decoder is rethrown as Jqo 132, with the original as the
                // inner exception.
                throw new Jqo(ex, 132, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Asynchronous form of n, reading through k instead of T.
        /// </summary>
        public async Task C(JoP output)
        {
            JaJ reader = new JaB(o());
            try
            {
                switch (Y())
                {
                    case 1:
                        reader = new JYP(reader);
                        break;
                    case 2:
                        reader = new Jqh(reader);
                        break;
                    case 3:
                        reader = new JYJ(reader, new Jfa(), 4096, 0, false);
                        break;
                }
                int read;
                byte[] chunk = new byte[65536];
                while ((read = await reader.k(chunk, 0, chunk.Length)) > 0)
                    output.B(chunk, read);
                reader.QN();
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 132, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Compresses the first length bytes of value and stores the result in place of data. A
        /// null value or a length of 0 or less changes nothing. For codes outside 1, 2 and 3, the
        /// input is stored unchanged through Y(value, length).
        /// </summary>
        public void R(byte[] value, int length)
        {
            if (value != null && length > 0)
            {
                Jae sink = new Jae();
                JaJ writer = null;
                try
                {
                    switch (Y())
                    {
                        case 1:
                            writer = new Jft(sink);
                            ((Jft)writer).a(level);
                            break;
                        case 2:
                            writer = new JqC(sink);
                            ((JqC)writer).a(level);
                            break;
                        case 3:
                            writer = new Jut(sink, level, null);
                            break;
                        default:
                            Y(value, length);
                            return;
                    }
                    writer.O(value, 0, length);
                    writer.QN();
                    // The sink's bytes are taken only after QN on the writer, then stored with
                    // their full length.
                    byte[] compressed = sink.i();
                    Y(compressed, compressed.Length);
                }
                catch (IOException ex)
                {
                    throw new Jqo(ex, 133, "Decompress data failed.");
                }
            }
        }
        /// <summary>
        /// Asynchronous form of R, writing through Al.
        /// </summary>
        public async Task X(byte[] value, int length)
        {
            if (value != null && length > 0)
            {
                Jae sink = new Jae();
                JaJ writer = null;
                try
                {
                    switch (Y())
                    {
                        case 1:
                            writer = new Jft(sink);
                            ((Jft)writer).a(level);
                            break;
                        case 2:
                            writer = new JqC(sink);
                            ((JqC)writer).a(level);
                            break;
                        case 3:
                            writer = new Jut(sink, level, null);
                            break;
                        default:
                            Y(value, length);
                            return;
                    }
                    await writer.Al(value, 0, length);
                    writer.QN();
                    byte[] compressed = sink.i();
                    Y(compressed, compressed.Length);
                }
                catch (IOException ex)
                {
                    throw new Jqo(ex, 133, "Decompress data failed.");
                }
            }
        }
        /// <summary>
        /// Streaming read step that fills base.I with up to 131072 decoded bytes and records the
        /// count in b. The decoder reads its input from a Jiz over this object. Code 0 uses that
        /// Jiz directly, and any unknown code throws Jqo 132.
        /// </summary>
        protected internal override void lx()
        {
            try
            {
                int read;
                if (kjz == null)
                {
                    Jiz source = new Jiz(this);
                    switch (Y())
                    {
                        case 1:
                            kjz = new JYP(source);
                            break;
                        case 2:
                            kjz = new Jqh(source);
                            break;
                        case 3:
                            kjz = new JYJ(source, new Jfa(), 4096, 0, false);
                            break;
                        case 0:
                            kjz = source;
                            break;
                        default:
                            throw new Jqo(132, "Unsupported compression algorithm.");
                    }
                }
                // c and b are zeroed before the read, so a result of 0 or less leaves b at 0. Only
                // a negative result calls QN on the chain.
                c = 0;
                b = 0;
                read = kjz.T(base.I, 0, 131072);
                if (read > 0)
                    b = read;
                else if (read < 0)
                    kjz.QN();
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 132, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Same as lx, with an awaited k read.
        /// </summary>
        protected internal async override Task lf()
        {
            try
            {
                int read;
                if (kjz == null)
                {
                    Jiz source = new Jiz(this);
                    switch (Y())
                    {
                        case 1:
                            kjz = new JYP(source);
                            break;
                        case 2:
                            kjz = new Jqh(source);
                            break;
                        case 3:
                            kjz = new JYJ(source, new Jfa(), 4096, 0, false);
                            break;
                        case 0:
                            kjz = source;
                            break;
                        default:
                            throw new Jqo(132, "Unsupported compression algorithm.");
                    }
                }
                c = 0;
                b = 0;
                read = await kjz.k(base.I, 0, 131072);
                if (read > 0)
                    b = read;
                else if (read < 0)
                    kjz.QN();
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 132, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Streaming write step that sends the first b bytes of base.I into the encoder chain,
        /// whose output goes to a Jir over this object. It then sets b back to 0 for the next
        /// batch.
        /// </summary>
        protected internal override void lJ()
        {
            try
            {
                if (U == null)
                {
                    Jir target = new Jir(this);
                    switch (Y())
                    {
                        case 1:
                            U = new Jft(target);
                            ((Jft)U).a(level);
                            break;
                        case 2:
                            U = new JqC(target);
                            ((JqC)U).a(level);
                            break;
                        case 3:
                            U = new Jut(target, level, null);
                            break;
                        case 0:
                            U = target;
                            break;
                        default:
                            // Unknown codes throw Jqo 133 on the write side and 132 on the read
                            // side.
                            throw new Jqo(133, "Unsupported compression algorithm.");
                    }
                }
                U.O(base.I, 0, b);
                b = 0;
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 133, "Decompress data failed.");
            }
        }
        protected internal async override Task lp()
        {
            try
            {
                if (U == null)
                {
                    Jir target = new Jir(this);
                    switch (Y())
                    {
                        case 1:
                            U = new Jft(target);
                            ((Jft)U).a(level);
                            break;
                        case 2:
                            U = new JqC(target);
                            ((JqC)U).a(level);
                            break;
                        case 3:
                            U = new Jut(target, level, null);
                            break;
                        case 0:
                            U = target;
                            break;
                        default:
                            throw new Jqo(133, "Unsupported compression algorithm.");
                    }
                }
                await U.Al(base.I, 0, b);
                b = 0;
            }
            catch (IOException ex)
            {
                throw new Jqo(ex, 133, "Decompress data failed.");
            }
        }
        /// <summary>
        /// U is only created by lJ or lp, so one of them must have run before this call.
        /// </summary>
        protected internal override void lh()
        {
            try { U.QN(); }
            catch (IOException ex)
            {
                throw new Jqo(ex, 133, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Same as lh; nothing in it is awaited.
        /// </summary>
        protected internal async override Task lZ()
        {
            try { U.QN(); }
            catch (IOException ex)
            {
                throw new Jqo(ex, 133, "Decompress data failed.");
            }
        }
        /// <summary>
        /// Writes the algorithm code through JNN.E with width argument 1. Then, unless t() is true,
        /// it writes the stored data, and an empty data block throws Jqo 131.
        /// </summary>
        protected internal override void lZ(JoP output)
        {
            JNN.E(output, algorithm, 1);
            if (!t())
            {
                if (data.L() <= 0)
                    throw new Jqo(131, Jiu.YP(131));
                output.B(data.t(), data.L());
            }
        }
        /// <summary>
        /// Reads back what lZ wrote, in the same order: the code through w(1) first, then data
        /// after it is cleared and refilled by H(data, -1).
        /// </summary>
        protected internal override void Ns()
        {
            algorithm = (byte)base.w(1);
            data.H();
            H(data, -1);
        }
        /// <summary>
        /// Builds on the base text in JNN's b, then appends the algorithm name. It follows that
        /// with either a [Dynamic Data] marker, plus a length from j() when w() is true, or the
        /// stored bytes from o() and V() through Jiu.i.
        /// </summary>
        public override string ToString()
        {
            string text;
            base.ToString();
            ((JNN)this).b.j("\r\n\tCompression Algorithm: ");
            ((JNN)this).b.j(Jiu.mS(Y()));
            ((JNN)this).b.j("\r\n\tCompressed Data: ");
            if (w() || t())
            {
                ((JNN)this).b.j("[Dynamic Data]");
                if (w())
                {
                    ((JNN)this).b.j(", len = ");
                    ((JNN)this).b.L(j());
                }
            }
            else
            {
                Jiu.i(o(), V(), ((JNN)this).b);
            }
            text = ((JNN)this).b.F();
            return text;
        }
    }
} // alviVia
