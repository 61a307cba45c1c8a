/*
 * Cursor over a schema node's children while segments are matched. zbb is the current child, s is
 * how often it has occurred, and e is the parent cursor, so z() pushes a cursor for the current
 * child and wd() goes back up. w and ww move forward, k counts an occurrence, and i decides
 * whether an incoming segment fits here. For that, i tries siblings in the same group and scores
 * each by the errors a trial validation reports. Accessors return a default when zbb is out of
 * range.
 */
namespace alviVia {
internal sealed class BNq: ede {

	private BNf zba;
	private BNq e;
	private int zbb;
	private int s;

        public BNq() {
            this.e = null;
            zba = null;
		zbb = 0;
		s = 0;
        }
        public BNq(BNq f, BNf l, int m) {
            this.e = f;
            zba = l;
            zbb = m;
		s = 0;
        }

        /// <summary>
        /// Advancing resets the occurrence count; false means the children are used up.
        /// </summary>
        public bool w() {
		zbb++;
		s = 0;
		return zbb < zba.E();
	}

	public bool g() {
		return zba.P() == 2;
	}

	public bool P() {
		return zba.P() == 3;
	}

	public string j() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.D(zbb). JO();
		} else return "";
	}
	 
	public int M() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.D(zbb).o();
		} else return 0;
	}
	 
	public int R() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.D(zbb).a();
		} else return -1;
	}

	public bool n(string f) {
		return j().Equals(f);
	}
	 
	public string n() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.k(zbb).u();
		} else return "";
	}
	 
	public string V() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.C(zbb). u();
		} else return "";
	}

	public bool C() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.V(zbb );
		} else return false;
	}

	public bool a() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.a( zbb);
		} else return false;
	}
	 
	public BKC B() {
		if (zbb >= 0 && zbb < zba.E()) {
			return zba.P(zbb ) ;
		} else return null;
	}
	public void k() {
		s++;
	}
	public int S() {
		return s;
	}

	public void E(BNJ f, int l, string m, int o, int p) {
		if (zbb >= 0 && zbb < zba .E()) {
			zba.D(zbb ).a(f, s, l, m, o, p) ;
		}
	}
	/// <summary>
	/// Reports a missing child only if it is required and did not occur. The position values are
	/// read only when the segment is present.
	/// </summary>
	public void k(BNJ f,int l, Bgd m) {
		if (zbb >= 0 && zbb < zba.E()) {
			BNf p = zba.D(zbb);
			if( !p.X() && !(s > 0)) {
				p.t( f, l, m != null ? m.t() : null, m != null ? m.z(0) : -1, m != null ? m.wj(0) : -1);
			}
		}
	}
	 
	public BNq z() {
		if (zbb >= 0 && zbb < zba.E()) {
			return new BNq(this, zba.D(zbb), 0);
		} else return null;
	}
	public BNq wd() {
		return this.e;
	}
	/// <summary>
	/// In a kind-3 node, a child that has already occurred ends the walk. Otherwise flagged
	/// children are skipped. With no group id the walk stops at the next child; with a group id it
	/// stops at the first later child whose id is greater.
	/// </summary>
	public bool ww() {
		if (s > 0 && zba.P() == 3) {
			return false;
		} else {
			s = 0;
			if (zbb < 0 ||!(zbb < zba.E())) return false ;else {
				BNf f = zba.D(zbb );
				int l= f.a();
				int p = zbb + 1;
				while (p < zba.E()) {
					f =zba.D(p );
					if (f.g()) {
						
					} else {
						if (l == -1) {
							zbb = p;
							return true;
						}
						if (f.a() > l) {
							zbb = p;
							return true;
						}
					}
					p++;
				}
				return false;
			}
		}
	}

	public bool i(Bgd f) {
		// Rejects when zbb is out of range, the kind-3 node is already used, or the tag differs.
		// It also rejects a loop's first child or a kind-3 child that has reached its maximum.
		if (zbb < 0 || !(zbb < zba.E())) return false;else if (s > 0 && zba.P() == 3) return false; else if (!n(f.S())) return false;
        else if ((zba.P() == 2 && zbb == 0 || a()) && this.M() > 0 && !(S() < this.M())) {
		return false;
		} else {
			// For a grouped child, a sibling with a matching tag and no trial errors becomes
			// current. If none fits here but an ancestor has one, false leaves the segment to that
			// ancestor.
			int l = R();
			if (!(l == -1)) {
				int ac = g(this, l, f);
				if (!(ac < 0)) {
					zbb = ac;
					return true;
				} else {
					for (BNq ak =this.e; ak != null; ak = ak.e) {
						if (!(g(ak, l, f) < 0)) return false
						;
					}
					return n(f.S());
				}
			} 
			return true;
		}
	}

	/// <summary>
	/// Tries the current child first, then adjacent children of the same group going forward and
	/// then backward. Flagged children are skipped, and a child of another group stops the scan.
	/// Returns the first index whose tag matches and whose trial gives no errors, or -1.
	/// </summary>
	private static int g(BNq f, int l, Bgd m) {
		if (f.zbb < 0 || !(f.zbb < f.zba.E())) return -1;else if (!f.n(m.S())) return -1;
		else if (f.S(f.zbb, m) == 0) return f.zbb;
		else {
			int o = f.R();
			int ac=f.zbb + 1;
			BNf ak;
			while (ac < f.zba.E()) {
				ak =f.zba .D( ac );
				if (ak.g()) {
					
				} else if (ak.a() == o) {
					if (ak.JO().Equals(m.S()) && f.S(ac, m) == 0)
					{
						return ac;
					}
				} else break;
				ac++;
			}
			int @as = f.zbb - 1;
			while (!(@as < 0)) {
				BNf ay =f.zba.D( @as );
				if (ay.g()) {
					
				} else if (ay.a() == o) {
					if (ay.JO().Equals(m.S() ) && f.S(@as, m) == 0) {
						return@as;
					}
					} else break;
				@as--;
			}
			return -1;
		}
	}
	/// <summary>
	/// Validates the segment into a fresh BNY against the child's segment, using a loop's first
	/// child, and returns the error count. Returns 10000 when there is no segment to try, so the
	/// child never scores as a match.
	/// </summary>
	private int S(int f, Bgd l) {
		BNf m = zba.D( f);
		BNY o = new BNY();
		BKC p = null;
		if (m.P() == 2) {
			BNS ab = (BNS)( object)m;
			p = ab.P(0);
		} else if (m.P() == 1 ) {
			p = (BKC)( object)m ;
		}
		if (p != null) {
			l.t(p, o);
			return o.S();
		} else return 10000;
	}
}
}
