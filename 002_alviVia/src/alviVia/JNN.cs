using System;
using ibe22vR;

namespace alviVia {
internal class JNN : Jqr {
    /// <summary>
    /// Read cursor into data; every reader advances it by the bytes consumed.
    /// </summary>
    protected internal int I;
    bool enabled;
    private int tag;
    private int state;
    bool isSubpacket;
    bool critical;
    /// <summary>
    /// Text buffer shared with subclasses: z() writes the summary here and their ToString overrides
    /// append to it.
    /// </summary>
    protected internal JoP b = new JoP();
    private JoP data = new JoP();

    public JNN() {
        enabled = true;
        tag = 0;
        data.H();
        state = 0;
        I = 0;
        isSubpacket = false;
        critical = false;
    }

    /// <summary>
    /// Setting a tag puts the packet in state 1, so a new packet with no raw bytes serializes from
    /// its default fields.
    /// </summary>
    public void j(int value) {
        tag = value;
        state = 1;
    }
	
    public void t(int value, bool isCritical) {
        critical = isCritical;
        isSubpacket = true;
        j(value);
    }

    /// <summary>
    /// Only in state 1 is data rebuilt through lZ; otherwise the stored bytes are returned as they
    /// are.
    /// </summary>
    public byte[] R() {
        if (q()) {
            data.H();
            lZ(data);
            g();
        }
        return data.t();
    }
	
    public int i() {
        R();
        return data.L();
    }

    /// <summary>
    /// Storing raw bytes sets state 2, so the next getter reparses them instead of trusting the old
    /// fields.
    /// </summary>
    public void i(byte[] value, int length) {
        data.V(value, length);
        S();
    }

    public bool H() {
        return enabled;
    }
	
    public void F(bool value) {
        enabled = value;
    }
	
    public int D() {
        return tag;
    }
	
    public bool w() {
        return isSubpacket;
    }
	
    public bool L() {
        return critical;
    }

    public virtual bool Nc() {
        return false;
    }

    public void F() {
        data.H();
        g();
        Y();
    }

    protected internal virtual void Ns() {}

    protected internal virtual void lZ(JoP output) {}

    protected internal void P() {
        if (M()) {
            Y();
            Ns();
            g();
        }
    }

    protected internal void B() {
        data.H();
        state = 1;
    }

    protected internal void S() {
        state = 2;
    }

    protected internal void g() {
        state = 0;
    }

    protected internal bool q() {
        return state == 1;
    }

    protected internal bool M() {
        return state == 2;
    }
	
    protected internal int j() {
        return I;
    }

    protected internal void Y() {
        I = 0;
    }
	
    protected internal bool t() {
        return I < data.L();
    }

    /// <summary>
    /// Sizes outside 1 to 4 throw Jqo 105. A single byte is read directly as 0 to 255, and wider
    /// values go through Jiu.n.
    /// </summary>
    protected internal int w(int size) {
        if (size < 1 || size > 4) throw new Jqo(105, Jiu.YP(105));
        a(size);
        int result = size == 1 ? (data.t()[I] & 0xff) : Jiu.n(data.t(), I, size);
        I += size;
        return result;
    }
    /// <summary>
    /// Writer counterpart of w. Out-of-range sizes throw Jqo 106, and a one-byte write keeps only
    /// the low eight bits.
    /// </summary>
    protected internal static void E(JoP output, int value, int size) {
        if (size < 1 || size > 4) throw new Jqo(106, Jiu.YP(106));
        if (size == 1) {
            output.S((byte)(value & 0xff));
        } else {
            Jiu.k(output, value, size);
        }
    }

    /// <summary>
    /// Times are held in milliseconds but stored as four-byte seconds. B divides by 1000 and this
    /// method multiplies back, so 1500 ms is written as 1 and reads back as 1000.
    /// </summary>
    protected internal long E() {
        a(4);
        long seconds = Jiu.n(data.t(), I, 4);
        I += 4;
        return seconds * 1000L;
    }
	
    protected internal static void B(JoP output, long time) {
        E(output, (int)(time / 1000L), 4);
    }

    /// <summary>
    /// Reads a one-byte length prefix, then that many bytes, checking both against the remaining
    /// data.
    /// </summary>
    protected internal void q(JoP output) {
        a(1);
        int length = w(1);
        a(length);
        output.B(data.wI(I), length);
        I += length;
    }

    /// <summary>
    /// Writer counterpart of q with a one-byte length prefix; null or empty input throws.
    /// </summary>
    protected internal static void V(JoP output, byte[] value) {
        if (value == null || value.Length == 0) throw new Jqo(106, Jiu.YP(106));
        int length = value.Length;
        E(output, length, 1);
        output.B(value, length);
    }

    protected internal void X(JoP output) {
        F(output, true);
    }

    /// <summary>
    /// Reads a two-byte bit count and rounds it up to whole bytes, so 1023 bits give 128 bytes and
    /// 9 bits give 2. With trimZeros, leading zero bytes are dropped from the copied value.
    /// </summary>
    protected internal void F(JoP output, bool trimZeros) {
        a(2);
        int length = (w(2) + 7) / 8;
        a(length);
        JoP number = new JoP();
        number.V(data.wI(I), length);
        while (trimZeros && number.L() > 0 && number.t()[0] == 0) {
            number.wp(1);
        }
        output.B(number.t(), number.L());
        I += length;
    }
    /// <summary>
    /// Starts from length*8 and subtracts one for each position tried before Jiu.Jx returns true.
    /// It scans bytes from the first and positions from 7 down, then writes the result as two
    /// bytes.
    /// </summary>
    protected internal static void P(JoP output, byte[] value, int length) {
        if (value == null) throw new Jqo(106, Jiu.YP(106));
        int bits = length * 8;
        int index;
        for (index = 0; index < length; index++) {
            int bit;
            for (bit = 7; bit >= 0; bit--, bits--) {
                if (Jiu.Jx(value[index], bit)) {
                    break;
                }
            }
            if (bit >= 0) {
                break;
            }
        }
        E(output, bits, 2);
    }

    /// <summary>
    /// Computes the same count as P, then writes the bytes from the index where the scan stopped.
    /// When no position matched, the index is stepped back so the last byte is still written.
    /// </summary>
    protected internal static void j(JoP output, byte[] value, int length) {
        if (value == null) throw new Jqo(106, Jiu.YP(106));
        int bits = length * 8;
        int index;
        for (index = 0; index < length; index++) {
            int bit;
            for (bit = 7; bit >= 0; bit--, bits--) {
                if (Jiu.Jx(value[index], bit)) {
                    break;
                }
            }
            if (bit >= 0) {
                break;
            }
        }
        E(output, bits, 2);
        if (index == length) index--;
        output.w(JqY.S(value, index, length - index));
    }

    protected internal void H(JoP output, int length) {
        if (length < 0) length = data.L() - I;
        a(length);
        output.B(data.wI(I), length);
        I += length;
    }

    protected internal void D(JoP output, int length) {
        if (length < 0) length = data.L() - I;
        a(length);
        Jiu.B(output, data.t(), I, length);
        I += length;
    }

    protected internal static void M(JoP output, String value) {
        Jiu.Jb(output, value);
    }

    protected internal void k(JoP output) {
        H(output, 8);
    }

    /// <summary>
    /// Only exactly eight bytes are accepted; anything else throws Jqo 106.
    /// </summary>
    protected internal static void D(JoP output, byte[] value, int length) {
        if (value == null || !(length == 8)) throw new Jqo(106, Jiu.YP(106));
        output.B(value, length);
    }

    protected internal void D(JhM value) {
        a(2);
        I += value.t(data.t(), I);
    }

    protected internal static void S(JoP output, JhM value) {
        if (value == null) throw new Jqo(106, Jiu.YP(106));
        value.t(output);
    }

    /// <summary>
    /// Throws Jqo 105 when fewer than size bytes remain after I.
    /// </summary>
    protected internal void a(int size) {
        if (I + size > data.L()) throw new Jqo(105, Jiu.YP(105));
    }
	
    public static void t(JoP output, Joi packets, bool detailed) {
        for (int index = 0; packets != null && index < packets.Count; index++) {
            JNN packet = (JNN)packets[index];
            output.j(detailed ? packet.ToString() : packet.z());
            output.j("\r\n");
        }
    }
	
    /// <summary>
    /// True for octets 0xe0 through 0xfe, the range that S decodes as partial lengths.
    /// </summary>
    public static bool M(byte value) {
        int octet = value & 0xff;
        return octet > 0xdf && octet < 0xff;
    }

    /// <summary>
    /// With lengthOfLength it returns how many length bytes follow the first; otherwise it returns
    /// the decoded length. In the new format, 0xc0-0xdf is a two-byte form, so 0xc3 0x28 gives
    /// (3&lt;&lt;8)+0x28+0xc0 = 1000. 0xff reads four bytes, and partial octets give 1&lt;&lt;(low
    /// five bits), so 0xe3 gives 8. In the old format, low bits 0, 1 and 2 mean 1, 2 and 4 length
    /// bytes, and 3 returns -1.
    /// </summary>
    public static int S(byte[] header, bool newFormat, bool lengthOfLength) {
        int first = header[0] & 0xff;
        if (newFormat) {
            if (M(header[0])) {
                return lengthOfLength ? 0 : 1 << (first & 0x1f);
            } else {
                if (first >= 0xc0 && !(first > 0xdf)) {
                    return lengthOfLength ? 1 : (first - 0xc0 << 8) + (header[1] & 0xff) + 0xc0;
                } else if (first == 0xff) {
                    return lengthOfLength ? 4 : Jiu.n(header, 1, 4);
                } else {
                    return lengthOfLength ? 0 : first;
                }
            }
        } else {
            int lengthType = header[0] & 0xff & 3;
            if (lengthType < 3) {
                lengthType += lengthType == 2 ? 2 : 1;
                return lengthOfLength ? lengthType : Jiu.n(header, 1, lengthType);
            } else {
                return -1;
            }
        }
    }
	
    /// <summary>
    /// Inverse of S for the new format. In partial mode, 0x20000 bytes or more emit 0xf1, a partial
    /// length of 1&lt;&lt;17. Above 0x20bf, 0xff is written plus four bytes. From 0xc0 to 0x20bf
    /// two bytes are used, so 1000 gives rest 808 and bytes 0xc3 0x28. Smaller lengths take one
    /// byte.
    /// </summary>
    public static void M(JoP output, int length, bool partial) {
        if (partial && !(length < 0x20000)) {
            output.S((byte)0xf1);
        } else if (length > 0x20bf) {
            output.S((byte)0xff);
            Jiu.k(output, length, 4);
        } else if (!(length < 0xc0)) {
            int rest = length - 0xc0;
            output.S((byte)((rest >> 8) + 0xc0));
            output.S((byte)(rest & 0xff));
        } else {
            output.S((byte)(length & 0xff));
        }
    }
	
    protected internal static void V(String title, Joi packets, JoP output) {
        if (packets != null && packets.Count > 0) {
            output.j("\r\n\t");
            output.j(title);
            output.j(": ");
            for (int index = 0; index < packets.Count; index++) {
                JNN packet = (JNN)packets[index];
                output.j("\r\n\t\t");
                output.j(packet.ToString());
            }
        }
    }

    /// <summary>
    /// Calls R() first so a pending edit is serialized and the reported length matches the current
    /// fields.
    /// </summary>
    public String z() {
        JoP copy = new JoP();
        copy.V(R(), i());
        b.H();
        b.M(isSubpacket ? "subpacket type:\t" : "packet tag:\t");
        b.L(tag);
        b.j(",\t");
        if (isSubpacket) {
            b.j("critical:\t");
            b.j(critical ? "True" : "False");
            b.j(",\t");
        }
        b.j(isSubpacket ? Jiu.YF(tag) : Jiu.YL(tag));
        b.j(",\tlen: ");
        b.L(copy.L());
        return b.F();
    }

    public override string ToString() {
        return z();
    }

    /// <summary>
    /// Copies state from source but keeps this packet's tag. With a positive offset, the cursor
    /// starts at that offset instead of at the source cursor.
    /// </summary>
    internal void a(JNN source, int offset) {
        if (offset > 0) {
            data.t(source.data.F(), offset);
            I = offset;
        } else {
            I = source.I;
            data.wb(source.data);
        }
        enabled = source.enabled;
        state = source.state;
        isSubpacket = source.isSubpacket;
        critical = source.critical;
    }
	
    /// <summary>
    /// Full copy, including tag, cursor and text buffer.
    /// </summary>
    public void Y(JNN source) {
        data.wb(source.data);
        b.wb(source.b);
        enabled = source.enabled;
        tag = source.tag;
        state = source.state;
        I = source.I;
        isSubpacket = source.isSubpacket;
        critical = source.critical;
    }
}
}
