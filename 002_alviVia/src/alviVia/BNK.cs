/*
 * Wraps an input stream so that every byte read through it is also handed to a Bdq under the key
 * r. An optional starting string can be passed at construction.
 */
namespace alviVia {
internal sealed class BNK: BSi {
	public BNK(BSi b, Bdq c, string f): this(b, c, f, null, true) {
}

	private string r = "";
	private Bdq Y = null;
	private BSi t = null;
	private bool d = true;
	/// <summary>
	/// One-byte buffer reused by vW to forward a single byte.
	/// </summary>
	private byte[] k = new byte[1];

	public BNK(BSi b, Bdq c, string f, string j, bool l) {
		this.t =b;
		Y = c;
		if (f == null) f = "";
		this.r = f;
		d = l;
		// A non-empty j goes to Y under r before any bytes are read.
		if (Y != null && j != null && j.Length > 0) Y.n(this.r, j);
	}

	public override int vA() {
		return this.t.vA();
	}

	public override int vW() {
		int b = this.t.vW();
		// A result of -1 means nothing was read, and it is not forwarded.
		if (!(b == -1)) {
			k[0] = (byte)(b & 255);
			if (Y != null) Y.n(this.r, k, 0, 1);
		}
		return b;
	}

	public override int Af(byte[] b, int c, int f) {
		f = this.t.Af(b, c, f);
		if (f > 0 && Y != null) {
			Y.n(this.r, b, c, f);
		}
		return f;
	}

	public override void vQ() {
		// The inner stream is closed only when d is set or it is itself a BNK, and an IOException
		// on close is ignored.
		if (d || this.t is BNK) {
			try {
				this.t.vQ();
			} catch (System.IO.IOException) {
			}
		}
	}
}
}
