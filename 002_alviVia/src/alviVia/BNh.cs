namespace alviVia {
/// <summary>
/// Tees every byte read from the source into a second stream.
/// </summary>
internal sealed class BNh: BSi {
	private BSi M = null;
	private BSi G =null;
	private bool I = true;

	public BNh(BSi b, BSi c, bool d) {
		G = b;
		this.M =c;
		I = d;
	}

	public override int vA() {
		return G.vA();
	}

	public override int vW() {
		int b = G.vW();
		if (!(b == -1)) {
			this.M.vK(b);
		}
		return b;
	}

	public override int Af(byte[] b, int c, int d) {
		d = G.Af(b, c, d);
		if (d > 0) {
			this.M.WQ(b, c, d);
		}
		return d;
	}

	public override void vQ() {
		if (I || G is BNK) {
			try {
				G.vQ();
			} catch (System.IO.IOException) {
			}
		}
		// The copy is flushed, then closed, even if the source close failed; errors on either are
		// swallowed.
		try {
			this.M.Uv();
		} catch (System.IO.IOException) {
		} catch (System.ObjectDisposedException) {
		}
		try {
			this.M.vQ();
		} catch (System.IO.IOException) {
		}
	}
}
}
