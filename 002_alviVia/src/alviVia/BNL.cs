/*
 * Builds a BKY schema from JSON input. BNt.a parses the input into a BNg, n names the schema from
 * three of its parts joined by underscores, and t turns each top-level BNN into a BNf tree. A node
 * with children becomes a group (BNS, or Bgq when its t() flag is set) and is walked recursively.
 * A leaf becomes a BKC segment whose fields come from the matching BNi definition. The Hashtable v
 * is cleared at the start of each n call and is passed to BLw.w when a segment is named.
 */
namespace alviVia {
internal sealed class BNL: ede {

	public BKY n(string a, BSi f, string g) {
		BNg l = BNt.a(a, f, g);
		this.v.Clear();
		BKY m = new BKY();
		m.n("JSON");
		m.F(l.X());
		m.M(l.P());
		string o = m.B() + "_" + m.D() + "_" + m.w();
		m.j(o);
		this.t(m, l);
		return m;
	}
	private void t(BNf a, BNg f) {
		for (int g = 0; g < f.j(); g++) {
			BNN l =f. D(g);
			// A null node aborts the build with error 1044.
			if (l == null) {
				throw new ewr(1044, "Cannot find schema.");
			}
			S(a, f, l);
		}
	}
	private void S(BNf a, BNg f, BNN g) {
		if (g.H()) {
			BNf m = null;
			if (!g.t()) {
				m = new BNS();
			} else {
				m = new Bgq();
			}
			a.L(m);
			string o = g.j();
			if (!BLw.n(o)) {
				m.j(o);
			}
			// A node's w() becomes the group's maximum (F) and its Y() the minimum.
			m.F(g.w());
			m.Y(g.Y());
			Bha p = g.u();
			for (int z = 0; z < p.Count; z++) {
				BNN ab = (BNN)p[z];
				S(m, f, ab);
			}
		} else {
			BKC ak = new BKC();
			a.L(ak);
			ak.P(g.j());
			ak.Y(g.Y());
			ak.F(g.w());
			ak.j(BLw.w(this.v, g.j(), false));
			BNi al = f.M(g.j());
			if (al == null) {
				throw BLw.nU("Could not find segment " + g.j());
			}
			this.i(ak, al);
			ak.g(al.C());
			// The node's own list replaces the segment definition's list only when it is
			// non-empty.
			if (g.k() > 0) {
				ak.g(g.i());
			} else {
				ak.g(al.w());
			}
		}
	}
	private void i(BKC a, BNi f) {
		Bxo g = null;
		for (int l = 0; l < f.Y(); l++) {
			BNd m = f.C(l);
			// Each field definition is added a() times: as a composite Bde when Y() is set,
			// otherwise as a BNo.
			for (int o = 0; o < m.a(); o++) {
				if (m.Y() ) {
					g = j(m);
				} else {
					g = Y(m);
				}
				a.o(g);
			}
		}
	}
	private Bde j(BNd a) {
		Bde f = new Bde();
		for (int g = 0; g < a.i(); g++) {
			BNd l= a.g(g);
			for (int m = 0; m < l.a(); m++) {
				if (l.Y() ) {
					f.t( j(l));
				} else {
					f.t(Y(l));
				}
			}
		}
		f.H(a.X());
		f.o(a.V());
		f.C(a.R());
		f.w(this.w(a.q()));
		f.t(a.n());
		f.L(a.gh());
		return f;
	}
	private BNo Y(BNd a) {
		BNo f = new BNo();
		f.H(a.X());
		f.o(a.V());
		f.C(a.R());
		f.P(a.L());
		f.k(a.S());
		f.a(BLw.t(a.g()));
		f.w(this.w(a.q()));
		f.t(a.n());
		if (a.t() > 0) {
			BNx l = a.fX(0);
			f.D(l.X());
			f.V(l.B());
		}
		return f;
	}
	private int w(bool a) {
		if (a) return 1 ; else return 0 ;
	}

        private System.Collections.Hashtable v = new System.Collections.Hashtable();
        public BNL() {
        }
}
}
