/*
 * Reads and writes sequences of OpenPGP-style packets. M turns a tag byte into a packet object. n
 * splits a byte range into packets, joining body chunks that come behind chained length headers.
 * k(stream) and P read a single packet from a stream, synchronously and asynchronously, by the
 * same steps, and for packets whose Nc() is true they buffer only a leading prefix and leave the
 * rest on the stream. i writes packets back with a tag byte and a length. Bad or truncated input
 * raises Jqo with code 105, and an out-of-range tag raises code 107.
 */
using System;
using System.Threading.Tasks;

namespace alviVia {
    /// <summary>
    /// Stateless holder of static parse and write helpers; the public constructor creates an object
    /// with no state.
    /// </summary>
    internal sealed class JNh {
        /// <summary>
        /// Jiu.Yr gives the tag; anything outside 1 to 19 returns null, which every caller turns
        /// into error 107. Tags 15 and 16 have no case, so they reach default and become a plain
        /// JNN carrying the tag through j, e.g. tag 16 gives JNN with j(16).
        /// </summary>
        public static JNN M(byte tagByte) {
            bool isNewFormat = Jiu.Jx(tagByte, 6);
            int tag = Jiu.Yr(tagByte);
            if (tag <= 0 || !(tag < 20)) return null;
            JNN packet = null;
            switch(tag) {
                case 1: packet = new JNo(); break;
                case 11: packet = new JNL(); break;
                case 8: packet = new Jiv(); break;
                case 3: packet = new JhB(); break;
                case 4: packet = new JNi(); break;
                case 9: packet = new JhJ(); break;
                case 18: packet = new Jhe(); break;
                case 5: packet = new JNr(); break;
                case 7: packet = new JNz(); break;
                case 14: packet = new JNv(); break;
                case 6: packet = new JNa(); break;
                case 2: packet = new JKP(); break;
                case 17: packet = new JNf(); break;
                case 12: packet = new JNu(); break;
                case 10: packet = new JNC(); break;
                case 19: packet = new JNY(); break;
                case 13: packet = new JNS(); break;
                default: packet = new JNN(); packet.j(tag); break;
            }
            // The parsers later branch on packet.H(): when true they read an extra byte after the
            // tag byte into header[0], otherwise header[0] is the tag byte itself.
            packet.F(isNewFormat);
            return packet;
        }
        /// <summary>
        /// True when packet.i() returns zero or less.
        /// </summary>
        public static bool a(JNN packet) {
            return packet.i() <= 0;
        }
        /// <summary>
        /// Parses the first length bytes of data, starting at offset 0.
        /// </summary>
        public static void k(Joi packets, byte[] data, int length) {
            n(packets, data, 0, length);
        }
        /// <summary>
        /// Returns without adding anything when data is null or holds fewer than offset+length
        /// bytes. Each outer pass parses one packet and appends it to packets, so an exception
        /// midway leaves the packets parsed so far in the list. body is shared between packets, and
        /// body.H() is called before each one.
        /// </summary>
        public static void n(Joi packets, byte[] data, int offset, int length) {
            int end = offset+length;
            if (data == null || Jiu.YJ(data) < end) return;
            JoP body = new JoP();
            byte[] header = new byte[5];
            while(offset < end) {
                body.H();
                byte tagByte = data[offset++];
                // The tag byte must pass the check on bit 7, otherwise error 105.
                if (!Jiu.Jx(tagByte, 7)) throw new Jqo(105, Jiu.YP(105));
                JNN packet = M(tagByte);
                if (packet == null) {
                    throw new Jqo(107, Jiu.YP(107));
                }
                // Each pass reads one length header and one body chunk, appending the chunk to
                // body. It repeats only while packet.H() is true and JNN.M(header[0]) holds. For
                // example, chunks of 512 and then 100 bytes leave 612 bytes in body.
                do {
                    // Checked before header[0] is taken from data, so the extra header byte is
                    // never read from past end.
                    if (packet.H() && offset >= end) throw new Jqo(105, Jiu.YP(105));
                    header[0] = packet.H() ? data[offset++] : tagByte;
                    int lengthBytes = JNN.S(header, packet.H(), true);
                    // header has five bytes, so at most four length bytes can follow header[0]. A
                    // count that would also run past end is rejected.
                    if (lengthBytes < 0 || lengthBytes > header.Length - 1 || lengthBytes > end - offset) throw new Jqo(105, Jiu.YP(105));
                    for (int i = 0; i < lengthBytes; i++) {
                        header[i+1] = data[offset++];
                    }
                    int bodyLength = JNN.S(header, packet.H(), false);
                    // For a packet with H() false, a negative length means the body is everything
                    // up to end. offset jumps to end, so this is the last packet parsed.
                    if (!packet.H() && bodyLength < 0) {
                        body.w(JqY.S(data, offset, end-offset));
                        offset = end;
                    } else {
                        // When H() is true, a negative length or one longer than the bytes left is
                        // an error.
                        if (bodyLength < 0 || bodyLength > end - offset) throw new Jqo(105, Jiu.YP(105));
                        body.w(JqY.S(data, offset, bodyLength));
                        offset += bodyLength;
                    }
                } while(packet.H() && JNN.M(header[0]));
                // The packet receives its body only after all chunks are joined.
                packet.i(body.t(), body.L());
                packets.Add(packet);
            }
        }
        /// <summary>
        /// Reads at most one packet. Nothing is added when stream.lv() returns zero or less. The
        /// packet is added to packets before its body is read, so after an exception it stays in
        /// the list without a body.
        /// </summary>
        public static void k(JiK stream, Joi packets) {
            JNN packet = null;
            int read = 0;
            read = stream.lv();
            if (read > 0) {
                byte tagByte = (byte)(read & 255);
                if (!Jiu.Jx(tagByte, 7)) throw new Jqo(105, Jiu.YP(105));
                packet = M(tagByte);
                if (packet == null) {
                    throw new Jqo(107, Jiu.YP(107));
                }
                packets.Add(packet);
                byte[] header = new byte[5];
                // Reads are split into pieces of at most 131072 bytes, the size of this buffer.
                byte[] buffer = new byte[131072];
                bool needMore = false;
                JoP body = new JoP();
                do {
                    if (packet.H()) {
                        read = stream.lv();
                        if (read < 0) throw new Jqo(105, Jiu.YP(105));
                        header[0] = (byte)read;
                    } else {
                        header[0] = tagByte;
                    }
                    int lengthBytes = JNN.S(header, packet.H(), true);
                    for (int i = 0; i < lengthBytes; i++) {
                        read = stream.lv();
                        if (read < 0) throw new Jqo(105, Jiu.YP(105));
                        header[i+1] = (byte)read;
                    }
                    int remaining = JNN.S(header, packet.H(), false);
                    // Streamed path: the packet is cast to JNK and given the stream. Only a prefix
                    // of lr() bytes, plus a further header for tag 11, goes into body. The number
                    // of bytes still waiting on the stream is passed to R. Example for another
                    // tag: a length of 1000 with lr() 12 gives R(988), and 12 bytes are read.
                    if (packet.Nc()) {
                        JNK streamed = (JNK)packet;
                        bool partial = false;
                        streamed.H(stream);
                        // When H() is true, whether JNN.M(header[0]) holds is passed to the packet
                        // through i.
                        if (packet.H()) {
                            partial = JNN.M(header[0]);
                            streamed.i(partial);
                        }
                        if (packet.D() == 11) {
                            JNL literal = (JNL)packet;
                            // Partial chunks: the lr() prefix is read once, on the first pass.
                            // Then prefixLength = lr() + literal.j(body). With lr() 6, j 10 and a
                            // first chunk of 8192: buffered 6, remaining 8186, extra 8176,
                            // remaining becomes 4. Wait, 16 minus 6 is 10, so remaining becomes 10
                            // and R gets 8176. With a first chunk of 12, extra is -4, so needMore
                            // forces another pass that reads the next chunk's header.
                            if (partial) {
                                int buffered = body.L();
                                if (buffered == 0) {
                                    read = stream.Wf(buffer, streamed.lr());
                                    if (!(read == streamed.lr())) throw new Jqo(105, Jiu.YP(105));
                                    body.B(buffer, streamed.lr());
                                    buffered = read;
                                } else {
                                    read = 0;
                                }
                                remaining -= read;
                                int headerLength = literal.j(body.t());
                                int prefixLength = streamed.lr() + headerLength;
                                int extra = buffered + remaining - prefixLength;
                                if (extra < 0) {
                                    needMore = true;
                                } else {
                                    needMore = false;
                                    // Only the bytes still missing from the prefix are read. The
                                    // rest of the chunk stays on the stream and is counted by
                                    // R(extra).
                                    remaining = prefixLength - buffered;
                                    streamed.R(extra);
                                }
                            } else {
                                read = stream.Wf(buffer, streamed.lr());
                                if (read < streamed.lr()) throw new Jqo(105, Jiu.YP(105));
                                // Whole literal: j is computed from the lr() prefix. With a length
                                // of 500, lr() 6 and j 10, R gets 484 and ten more bytes are read
                                // into body.
                                streamed.R(remaining-streamed.lr()-literal.j(buffer));
                                remaining = literal.j(buffer);
                                body.B(buffer, streamed.lr());
                            }
                        } else {
                            streamed.R(remaining-streamed.lr());
                            remaining = streamed.lr();
                        }
                        // The announced bytes must all arrive. A read of zero or less before
                        // remaining reaches 0 raises 105.
                        while(remaining > 0) {
                            read = stream.Wf(buffer, (remaining == -1 || remaining >= 131072) ? 131072 : remaining);
                            if (read > 0) {
                                body.B(buffer, read);
                                remaining -= read;
                            } else {
                                throw new Jqo(105, Jiu.YP(105));
                            }
                        }
                    } else {
                        // A remaining of -1 means read until the stream returns nothing, which
                        // ends the packet normally. With a known length, a short stream raises
                        // 105.
                        while(remaining > 0 || remaining == -1) {
                            read = stream.Wf(buffer, (remaining == -1 || remaining >= 131072) ? 131072 : remaining);
                            if (read > 0) {
                                body.B(buffer, read);
                                if (remaining != -1)
                                    remaining -= read;
                            } else {
                                if (remaining == -1) break;
                                throw new Jqo(105, Jiu.YP(105));
                            }
                        }
                    }
                } while(needMore || ((!packet.Nc()) && packet.H() && JNN.M(header[0])));
                packet.i(body.t(), body.L());
            }
        }
        /// <summary>
        /// Asynchronous twin of k(stream), using lU and WJ in place of lv and Wf. Its steps match
        /// line for line, so a change to one method needs the same change in the other.
        /// </summary>
        public static async Task P(JiK stream, Joi packets) {
            JNN packet = null;
            int read = 0;
            read = await stream.lU();
            if (read > 0) {
                byte tagByte = (byte)(read & 255);
                if (!Jiu.Jx(tagByte, 7)) throw new Jqo(105, Jiu.YP(105));
                packet = M(tagByte);
                if (packet == null) {
                    throw new Jqo(107, Jiu.YP(107));
                }
                packets.Add(packet);
                byte[] header = new byte[5];
                byte[] buffer = new byte[131072];
                bool needMore = false;
                JoP body = new JoP();
                do {
                    if (packet.H()) {
                        read = await stream.lU();
                        if (read < 0) throw new Jqo(105, Jiu.YP(105));
                        header[0] = (byte)read;
                    } else {
                        header[0] = tagByte;
                    }
                    int lengthBytes = JNN.S(header, packet.H(), true);
                    for (int i = 0; i < lengthBytes; i++) {
                        read = await stream.lU();
                        if (read < 0) throw new Jqo(105, Jiu.YP(105));
                        header[i+1] = (byte)read;
                    }
                    int remaining = JNN.S(header, packet.H(), false);
                    if (packet.Nc()) {
                        JNK streamed = (JNK)packet;
                        bool partial = false;
                        streamed.H(stream);
                        if (packet.H()) {
                            partial = JNN.M(header[0]);
                            streamed.i(partial);
                        }
                        if (packet.D() == 11) {
                            JNL literal = (JNL)packet;
                            if (partial) {
                                int buffered = body.L();
                                if (buffered == 0) {
                                    read = await stream.WJ(buffer, streamed.lr());
                                    if (!(read == streamed.lr())) throw new Jqo(105, Jiu.YP(105));
                                    body.B(buffer, streamed.lr());
                                    buffered = read;
                                } else {
                                    read = 0;
                                }
                                remaining -= read;
                                int headerLength = literal.j(body.t());
                                int prefixLength = streamed.lr() + headerLength;
                                int extra = buffered + remaining - prefixLength;
                                if (extra < 0) {
                                    needMore = true;
                                } else {
                                    needMore = false;
                                    remaining = prefixLength - buffered;
                                    streamed.R(extra);
                                }
                            } else {
                                read = await stream.WJ(buffer, streamed.lr());
                                if (read < streamed.lr()) throw new Jqo(105, Jiu.YP(105));
                                streamed.R(remaining-streamed.lr()-literal.j(buffer));
                                remaining = literal.j(buffer);
                                body.B(buffer, streamed.lr());
                            }
                        } else {
                            streamed.R(remaining-streamed.lr());
                            remaining = streamed.lr();
                        }
                        while(remaining > 0) {
                            read = await stream.WJ(buffer, (remaining == -1 || remaining >= 131072) ? 131072 : remaining);
                            if (read > 0) {
                                body.B(buffer, read);
                                remaining -= read;
                            } else {
                                throw new Jqo(105, Jiu.YP(105));
                            }
                        }
                    } else {
                        while(remaining > 0 || remaining == -1) {
                            read = await stream.WJ(buffer, (remaining == -1 || remaining >= 131072) ? 131072 : remaining);
                            if (read > 0) {
                                body.B(buffer, read);
                                if (remaining != -1)
                                    remaining -= read;
                            } else {
                                if (remaining == -1) break;
                                throw new Jqo(105, Jiu.YP(105));
                            }
                        }
                    }
                } while(needMore || ((!packet.Nc()) && packet.H() && JNN.M(header[0])));
                packet.i(body.t(), body.L());
            }
        }
        /// <summary>
        /// A null list writes nothing. Otherwise every packet is written.
        /// </summary>
        public static void a(Joi packets, JoP output) {
            if (packets == null) return;
            i(packets, 0, packets.Count, output);
        }
        /// <summary>
        /// Writes packets from index start up to end-1. A null list writes nothing.
        /// </summary>
        public static void i(Joi packets, int start, int end, JoP output) {
            JoP body = new JoP();
            for(int index = start; packets != null && index < end; index++) {
                JNN packet = (JNN)packets[index];
                int tagByte = 128;
                // Each packet's R() and i() are copied into the shared body before its header is
                // chosen, so the length written matches body.L().
                body.V(packet.R(), packet.i());
                if (packet.H()) {
                    // When H() is true, the tag byte is 0x80 with bit 6 set and the low six bits
                    // of D(), so tags up to 63 fit. JNN.M then writes the length.
                    tagByte |= 64;
                    tagByte |= packet.D() & 63;
                    output.S((byte)(tagByte & 255));
                    JNN.M(output, body.L(), false);
                } else {
                    int lengthSize = 0;
                    // Otherwise only four tag bits fit, shifted left by two. The low two bits
                    // select a length of 1, 2 or 4 bytes. Example: tag 13 with a 300-byte body
                    // gives 0x80|0x34|1 = 0xB5, followed by a 2-byte length.
                    tagByte |= (packet.D() & 15) << 2;
                    if (body.L() > 65535) {
                        tagByte |= 2;
                        lengthSize = 4;
                    } else if (body.L() > 255) {
                        tagByte |= 1;
                        lengthSize = 2;
                    } else {
                        lengthSize = 1;
                    }
                    output.S((byte)(tagByte & 255));
                    Jiu.k(output, body.L(), lengthSize);
                }
                // The body bytes follow each header directly, so the packets are written back to
                // back in list order.
                output.B(body.t(), body.L());
            }
        }
        public JNh() {
        }
    }
    /// <summary>
    /// Packet that M creates for tag 13. It calls t(13, 1) on its JKJ base, and its string getter
    /// and setter forward to the base's B and k.
    /// </summary>
    internal sealed class JNS : JKJ {
        public JNS() {
            this.t(13, 1);
        }
        public string R() {
            return B();
        }
        public void P(string value) {
            k(value);
        }
    }
    /// <summary>
    /// Packet that M creates for tag 10; it adds only the tag set through j.
    /// </summary>
    internal sealed class JNC : JNN {
        public JNC() {
            this.j(10);
        }
    }
    /// <summary>
    /// Packet that M creates for tag 12, set up through t(12, 4) on the JKJ base.
    /// </summary>
    internal sealed class JNu : JKJ {
        public JNu() {
            this.t(12, 4);
        }
    }
    /// <summary>
    /// Packet that M creates for tag 17; it adds only the tag set through j.
    /// </summary>
    internal sealed class JNf : JNN {
        public JNf() {
            this.j(17);
        }
    }
    /// <summary>
    /// Packet that M creates for tag 19, set up through t(19, 4) on the JKJ base.
    /// </summary>
    internal sealed class JNY : JKJ {
        public JNY() {
            this.t(19, 4);
        }
    }
}
