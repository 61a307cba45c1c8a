using alviVia;
using System;
using ibe22vR;

namespace alviVia {
internal sealed class JNL : JNK {
    int format;
    long modificationTime;
    private JoP fileName = new JoP();
    private JoP content = new JoP();

    public JNL() {
        j(11);
        format = 'b';
        modificationTime = Jiu.q();
    }
	
    public int n() {
        P();
        return format;
    }
	
    /// <summary>
    /// Rewrites the format and marks the packet for reserialization only when the value differs, so
    /// setting the same format keeps the current bytes.
    /// </summary>
    public void E(int value) {
        if (!(format == value)) {
            format = value;
            B();
        }
    }
	
    public String S() {
        P();
        return fileName.F();
    }
	
    public void P(String value) {
        // The name is stored and the packet marked dirty when Jiu.YD(value) holds or
        // fileName.z(value) is false; otherwise the cached bytes stay as they are.
        if (Jiu.YD(value) || !fileName.z(value)) {
            fileName.M(value);
            B();
        }
    }
	
    public long g() {
        P();
        return modificationTime;
    }
	
    public byte[] M() {
        P();
        return content.t();
    }
	
    public int t() {
        P();
        return content.L();
    }
	
    /// <summary>
    /// Replaces the payload without comparing, so even identical content forces reserialization.
    /// </summary>
    public void t(byte[] value, int length) {
        content.V(value, length);
        B();
    }
	
    public override int lr() {
        return 2;
    }
	
    public int j(byte[] header) {
        return (header[1] & 0xff) + 4;
    }

    /// <summary>
    /// Writes the layout that Ns reads back: format byte, then a name length byte (0 for an empty
    /// name) followed by the name, then the time as four bytes of seconds, then the content.
    /// </summary>
    protected internal override void lZ(JoP output) {
        JNN.E(output, format, 1);
        if (!(fileName.L() > 0)) {
            JNN.E(output, 0, 1);
        } else {
            JNN.E(output, JqY.Up(fileName.F()).Length, 1);
            JNN.M(output, fileName.F());
        }
        JNN.B(output, modificationTime);
        output.B(content.t(), content.L());
    }

    /// <summary>
    /// Field order must match lZ. The length byte read by w(1) is consumed before the name itself,
    /// and length -1 makes H take every byte left after the time as content.
    /// </summary>
    protected internal override void Ns() {
        format = w(1);
        fileName.H();
        D(fileName, w(1));
        modificationTime = E();
        content.H();
        H(content, -1);
    }

    protected internal override void lx() {
        c = 0;
        b = 0;
        int count = 0;
        // A count of zero or less leaves b at 0.
        count = E(I, 0x20000);
        if (count > 0) {
            b = count;
        }
    }

    protected internal override async System.Threading.Tasks.Task lf() {
        c = 0;
        b = 0;
        int count = 0;
        count = await P(I, 0x20000);
        if (count > 0) {
            b = count;
        }
    }

    protected internal override void lJ() {
        j(I, b);
        b = 0;
    }

    protected internal override async System.Threading.Tasks.Task lp() {
        await D(I, b);
        b = 0;
    }

    public override string ToString() {
        base.ToString();
        // The cast reaches JNN's text buffer, which base.ToString() has already filled. The cast
        // is needed because b in this class names an int counter.
        JoP text = ((JNN)this).b;
        text.j("\r\n\tFormat: ");
        text.j(Jiu.mJ(n()));
        text.j("\r\n\tFilename: ");
        text.j(S());
        text.j("\r\n\tModification Date: ");
        Jiu.q(g(), "dd-MMM-yyyy HH:mm:ss", text);
        text.j("\r\n\tData: ");
        if (w() || base.t()) {
            text.j("[Dynamic Data]");
            if (w()) {
                text.j(", len = ");
                text.L(j());
            }
        } else {
            // Formats 't' and 'u' are rendered through Jiu.B, and every other format through
            // Jiu.i.
            if (n() == 't' || n() == 'u') {
                Jiu.B(text, M(), 0, t());
            } else {
                Jiu.i(M(), t(), text);
            }
        }
        return text.F();
    }
}
}
