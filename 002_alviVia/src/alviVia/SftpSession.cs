/*
 * Holds the state of one SFTP client session on top of the asynchronous SSH client base, with
 * accessors for transfer mode, paths, offsets and buffer size. The constructor stores a JCr parent
 * when one is given, then calls Reset, which restores most fields to their defaults, closes any
 * open JaJ objects and reapplies the default buffer size and UTF-8 setting. When lhy is set,
 * several accessors read from and write to lhu instead of local fields. The static F turns one
 * SFTP packet into a log line, and w passes that line on when cG() is above 1.
 */
using System;
using nsoftware.IPWorksEDI;

namespace alviVia {
internal sealed partial class AsyncSftpSession : AsyncSshClient, JCJ {
    public int lgd = 0;
    private int J = 3;
    private int y = 0;
    private bool lge = false;
    private bool lgf = false;
    private bool lgg = false;
    private int f = 0;
    private int lgh = 0;
    private int lgi = 0;
    private JCt lgj = null;
    private bool lgk = true;
    private string h = "";
    private string lgl = "";
    private string lgm = "";
    private string lgn = "";
    private bool lgo = true;
    private JaJ lgp = null;
    private JaJ lgq = null;
    private long s = 0L;
    private long c = 0L;
    private int lgr = 0;
    private byte[] lgs = null;
    private int r = 0;
    private int lgt = 0;
    /// <summary>
    /// Working buffer that F(int) reallocates; it is always at least 256 bytes larger than lgr and
    /// never smaller than 32768.
    /// </summary>
    private byte[] lgu = null;
    private int lgv = 0;
    private Joi lgw = new Joi();
    private int lgx = 0;
    private int b = 0;
    private byte[] lgy = alviVia.JY.bil;
    private JCe lgz = null;
    private string lha = "";
    private Joi lhb = new Joi();
    private bool x = false;
    private bool lhc = false;
    private bool p = true;
    private bool lhd = false;
    private int lhe = 8;
    private JCr lhf = null;
    private byte[] lhg = alviVia.JY.bin;
    private byte[] lhh = alviVia.JY.L;
    private bool lhi = false;
    private bool lhj = true;
    private int lhk = 1;
    private Joi l = new Joi();
    private int lhl = 5;
    private int lhm = 1;
    private int lhn = 2000;
    private string[] lho = new string[0];
    private string lhp = "";
    private string lhq = "";
    private string lhr = "";
    private long lhs = 0L;
    private long lht = 0L;
    private JSr lhu = null;
    private bool q = false;
    private bool lhv = false;
    private bool lhw = true;
    private bool lhx = true;
    private bool lhy = false;
    private Jqo lhz = null;
    private bool I = false;
    private bool lib = true;
    private bool lic = false;
    private bool lid = false;
    private string lie = "";
    private long lif = 0L;
    private long lig = 0L;
    private JCe lih = null;

    /// <summary>
    /// lhf is set only when the parent is a JCr. Reset runs before base.Y(false), so the values it
    /// sets through a, o, F and R are already in place when that call is made.
    /// </summary>
    public AsyncSftpSession(object parent, object context) : base(parent, context) {
        if (parent is JCr) {
            lhf = (JCr)parent;
        }

        this.Reset();
        base.Y(false);
    }
    
    /// <summary>
    /// Leaves lhf, lhn, lhq, lhr, lhu and every field declared after lhu unchanged. Each JaJ is
    /// closed through QN and then set to null. An IOException from QN is swallowed, so a close that
    /// fails still clears the reference.
    /// </summary>
    private void Reset() {
        lgd = 0;
        J = 3;
        y = 0;
        lge = false;
        lgf = false;
        lgg = false;
        f = 0;
        lgh = 0;
        lgi = 0;
        lgj = null;
        lgk = true;
        this.h = "";
        lgl = "";
        lgm = "";
        lgn = "";
        lgo = true;
        s = 0;
        c = 0;
        lgr = 0;
        lhs = 0;
        lht = 0;
        lgs = null;
        this.r = 0;
        lgt = 0;
        lgu = null;
        lgv = 0;
        lgw = new Joi();
        lgx = 0;
        b = 0;
        lgy = alviVia.JY.bil;
        lgz = null;
        lha = "";
        lhb = new Joi();
        x = false;
        lhc = false;
        p = true;
        lhd = false;
        lhe = 8;
        lhg = alviVia.JY.bin;
        lhh = alviVia.JY.L;
        lhi = false;
        lhj = true;
        lhk = 1;
        l = new Joi();
        lhl = 5;
        lhm = 1;
        lho = new string[0];
        lhp = "";
        if (lgp != null) {
            try {
                lgp.QN();
            }
            catch (System.IO.IOException) {
            }
            lgp = null;
        }

        if (lgq != null) {
            try {
                lgq.QN();
            }
            catch (System.IO.IOException) {
            }
            lgq = null;
        }

        // Replaces the null assigned to lgs earlier in this method with a new 4-byte array.
        lgs = new byte[4];
        this.a(true);
        o(true);
        // Goes through F(int), so lgr becomes 32768 and lgu is reallocated at 32768 + 256 = 33024
        // bytes.
        this.F(32768);
        this.R("UTF-8");
    }
    /// <summary>
    /// Keeps lhf in step when the value is a JCr before passing it to the base. A value of any
    /// other type leaves lhf as it was.
    /// </summary>
    public override void G(object value) {
        if (value is JCr) {
            lhf = (JCr)value;
        }

        base.G(value);
    }
    public void o(string value) {
        lgm = value;
    }

    public Joi P() {
        return lhb;
    }

    public bool j() {
        return lgi == 0;
    }

    public void V(bool value) {
        lgo = value;
    }

    public bool M() {
        return lgo;
    }

    /// <summary>
    /// Clamps the requested size to the range 4096 to 131072, then sizes lgu to that value plus
    /// 256, with a floor of 32768. For example, 1000 gives lgr 4096 and a 32768-byte lgu, and
    /// 200000 gives lgr 131072 and a 131328-byte lgu. Every call allocates a new array, so the old
    /// contents are lost.
    /// </summary>
    public void F(int size) {
        lgr = System.Math.Max(4096, System.Math.Min(size, 131072));
        int capacity = System.Math.Max(lgr + 256, 32768);
        lgu = new byte[capacity];
    }

    public int R() {
        return lgr;
    }
    /// <summary>
    /// The text accessors convert through JqY, so lhh and lhg are always stored as byte arrays.
    /// </summary>
    private string GetSecondaryText() {
        return JqY.UQ(lhh);
    }
    private void SetSecondaryText(string value) {
        lhh = JqY.Ux(value);
    }
    private string GetPrimaryText() {
        return JqY.UQ(lhg);
    }
    private void SetPrimaryText(string value) {
        lhg = JqY.Ux(value);
    }
    /// <summary>
    /// Only 0 and 1 are accepted. Any other value throws Jqo with code 202 and leaves y unchanged.
    /// </summary>
    public void L(int mode) {
        if (mode != 0 && !(mode == 1)) {
            throw new Jqo(202, "TransferMode must be either tmBinary or tmASCII.");
        }

        y = mode;
    }

    public int C() {
        return y;
    }

    /// <summary>
    /// Also forwards the flag to lhu when one exists, so the two stay in step.
    /// </summary>
    public void j(bool value) {
        x = value;
        if (lhu != null) lhu.M(value);
    }

    public bool a() {
        return x;
    }

    public void k(string value) {
        lgn = value;
    }

    public string B() {
        return lgn;
    }

    /// <summary>
    /// With lhy set, the value goes to lhu and lgl is left as it was. In both cases lgz is set to
    /// null.
    /// </summary>
    public void E(string value) {
        if (lhy) lhu.aa(value); else lgl = value;
        lgz = null;
    }

    /// <summary>
    /// Reads from the same place E writes to, chosen by lhy.
    /// </summary>
    public string k() {
        if (lhy) return lhu.B(); else return lgl;
    }

    public long S() {
        return s;
    }

    public void w(long value) {
        s = value;
    }

    public long z() {
        return c;
    }

    public void g(long value) {
        c = value;
    }
    /// <summary>
    /// With lhy set the path comes from lhu; otherwise it is h, which SetCurrentPath writes.
    /// </summary>
    public string wf() {
        if (lhy) return lhu.w(); else {
            return this.h;
        }
    }

    public void YY(bool value) {
        lgk = value;
    }

    public bool ww() {
        return lgk;
    }
    /// <summary>
    /// Builds one line holding the direction, the numeric type, the SSH_FXP name, the request id,
    /// the size and a few decoded fields for some types, optionally followed by a dump produced by
    /// JoP. For outgoing packets reading starts at offset 4 and skips the leading 4 bytes; for
    /// incoming packets it starts at 0.
    /// </summary>
    public static string F(Kf packet, bool outgoing, bool includeDump, bool dumpData) {
        JaP text = new JaP();
        text.mQ("[SFTP] ");
        text.mQ(outgoing ? "Outgoing" : "Incoming");
        text.mQ(" packet type ");
        int start = outgoing ? 4 : 0;
        // Types that the switch does not list keep this placeholder name.
        string typeName = "------";
        int type = packet.C(start) & 255;
        text.mQ("(" + type.ToString() + ")");
        // Pads after the number according to its digit count: type 5 gives "(5)  : ", type 17
        // gives "(17) : " and type 101 gives "(101): ".
        text.mQ(type >= 100 ? ": " : type >= 10 ? " : " : "  : ");
        switch ((byte)type) {
            case 1: {
                typeName = "SSH_FXP_INIT";
                break;
            }

            case 2: {
                typeName = "SSH_FXP_VERSION";
                break;
            }

            case 3: {
                typeName = "SSH_FXP_OPEN";
                break;
            }

            case 4: {
                typeName = "SSH_FXP_CLOSE";
                break;
            }

            case 5: {
                typeName = "SSH_FXP_READ";
                break;
            }

            case 6: {
                typeName = "SSH_FXP_WRITE";
                break;
            }

            case 7: {
                typeName = "SSH_FXP_LSTAT";
                break;
            }

            case 8: {
                typeName = "SSH_FXP_FSTAT";
                break;
            }

            case 9: {
                typeName = "SSH_FXP_SETSTAT";
                break;
            }

            case 10: {
                typeName = "SSH_FXP_FSETSTAT";
                break;
            }

            case 11: {
                typeName = "SSH_FXP_OPENDIR";
                break;
            }

            case 12: {
                typeName = "SSH_FXP_READDIR";
                break;
            }

            case 13: {
                typeName = "SSH_FXP_REMOVE";
                break;
            }

            case 14: {
                typeName = "SSH_FXP_MKDIR";
                break;
            }

            case 15: {
                typeName = "SSH_FXP_RMDIR";
                break;
            }

            case 16: {
                typeName = "SSH_FXP_REALPATH";
                break;
            }

            case 17: {
                typeName = "SSH_FXP_STAT";
                break;
            }

            case 18: {
                typeName = "SSH_FXP_RENAME";
                break;
            }

            case 19: {
                typeName = "SSH_FXP_READLINK";
                break;
            }

            case 20: {
                typeName = "SSH_FXP_SYMLINK";
                break;
            }

            case 101: {
                typeName = "SSH_FXP_STATUS";
                break;
            }

            case 102: {
                typeName = "SSH_FXP_HANDLE";
                break;
            }

            case 103: {
                typeName = "SSH_FXP_DATA";
                break;
            }

            case 104: {
                typeName = "SSH_FXP_NAME";
                break;
            }

            case 105: {
                typeName = "SSH_FXP_ATTRS";
                break;
            }

            case 200: {
                typeName = "SSH_FXP_EXTENDED";
                break;
            }

            case 201: {
                typeName = "SSH_FXP_EXTENDED_REPLY";
                break;
            }
        }

        text.mQ(typeName);
        // Field decoding uses a separate Kf, positioned at the type byte through UT(start).
        Kf reader = new Kf(packet.k());
        reader.UT(start);
        // INIT and VERSION carry no request id, so only the other types print the four bytes that
        // follow the type byte.
        if (packet.C(start) != 1 && !(packet.C(start) == 2)) {
            text.mQ(", RequestId: " + packet.w(start + 1).ToString());
        }

        // For outgoing packets the size excludes the leading 4 bytes.
        text.mQ(", Size: " + (packet.B() - start).ToString());
        long length = 0L;
        long offset = 0L;
        byte[] handle = alviVia.JY.bil;
        switch (packet.C(start)) {
            case 5: {
                // The reads follow the READ layout: type byte, request id, handle, 64-bit offset
                // and 32-bit length.
                reader.F();
                reader.YD();
                handle = reader.YW();
                offset = reader.Yx();
                // Masking with 4294967295 treats the length as unsigned, so an all-ones value
                // prints as 4294967295 instead of -1.
                length = reader.YD() & 4294967295L;
                text.mQ(" (Offset=" + offset.ToString() + " Len=" + length.ToString() + " Handle=" + JqY.Uh(handle) + ")");
                break;
            }

            case 6: {
                reader.F();
                reader.YD();
                handle = reader.YW();
                offset = reader.Yx();
                length = reader.YD() & 4294967295L;
                text.mQ(" (Offset=" + offset.ToString() + " Len=" + length.ToString() + " Handle=" + JqY.Uh(handle) + ")");
                // WRITE payloads are dumped only when dumpData is set; the offset, length and
                // handle are printed either way.
                if (!dumpData) includeDump = false;
                break;
            }

            case 17: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }

            case 7: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }

            case 103: {
                reader.F();
                reader.YD();
                // Prints only the length prefix of the data string; the data itself is not decoded
                // here.
                text.mQ(" (Len=" + reader.YD().ToString() + ")");
                if (!dumpData) includeDump = false;
                break;
            }

            case 102: {
                reader.F();
                reader.YD();
                handle = reader.YW();
                text.mQ(" (Handle=" + JqY.Uh(handle) + ")");
                break;
            }

            case 3: {
                reader.F();
                reader.YD();
                text.mQ(" (Path=" + reader.UQ("UTF-8") + ")");
                break;
            }
        }

        // The dump covers the packet from start to its end.
        if (includeDump) {
            JoP dump = new JoP();
            dump.j("\r\n");
            dump.wG(packet.h(start, packet.B() - start));
            text.mQ(dump.F());
        }

        return text.V();
    }

    /// <summary>
    /// Nothing is logged unless cG() returns more than 1. Above 2 the dump is included, and
    /// base.w() is passed as dumpData, which decides whether WRITE and DATA payloads appear in it.
    /// </summary>
    public void w(Kf packet, bool outgoing) {
        if (cG() > 1) {
            K(cG(), F(packet, outgoing, (cG() > 2), base.w()), "Info");
        }
    }
    private void SetCurrentPath(string value) {
        this.h = value;
    }
    /// <summary>
    /// True only when lgi is 3, 4 or 8.
    /// </summary>
    private bool IsInTransferState() {
        return !(lgi != 3 && lgi != 4) || lgi == 8;
    }
    /// <summary>
    /// True only when the base check passes and mfh is false.
    /// </summary>
    protected internal override bool NA() {
        return base.NA() && !mfh;
    }
}

}
