/*
 * Base node of the schema tree. Each node has a kind (1 by default, 2 for loops), a name, minimum
 * and maximum occurrences, a group id (-1 for none), a skip flag, a parent and ordered children. L
 * links a child and sets this node as its parent. D and the typed getters fetch children by index,
 * and their casts throw if the child's type does not fit. t and a report missing or wrongly
 * repeated nodes to a BNJ sink, and Jv builds a serialized form with children appended by q.
 */
namespace alviVia {
internal class BNf: ede {

	private BNf zax;
	private int W;
	private int zay;
	private int O;
	private bool zaz;
	private int y;
	private System.Collections.Generic.IList<BNf> e = new System.Collections.Generic.List<BNf>();
	private string v = "";
	private string R = "";
	public BNf() {
		O = 1;
		zax = null;
		W = 1;
		zay = 1;
		zaz= false;
		y = -1;
	}
	/// <summary>
	/// Drops all children, restores every default and sets the kind to f; BNS calls it with 2.
	/// </summary>
	public void S(int f) {
		this.e.Clear();
		this.v = "";
		R = "";
		zax = null;
		W = 1;
		zay = 1;
		zaz = false;
		y = -1;
		O = f;
	}

	public int P() {
		return O;
	}

	public virtual string JO() {
		return "";
	}

	public string u() {
		return this.v;
	}

	public void j(string f) {
		this.v = f;
	}

	public int n() {
		return W;
	}

	public void Y(int f) {
		W = f;
	}

	public int o() {
		return zay;
	}

	public void F(int f) {
		zay = f;
	}
	 
	/// <summary>
	/// A node is optional when its minimum is zero or below.
	/// </summary>
	public bool X() {
		return this.n() <= 0;
	}

	public bool g() {
		return zaz;
	}

	public void o(bool f) {
		zaz = f;
	}

	public int a() {
		return y;
	}

	public void i(int f) {
		y = f;
	}

	public string q() {
		return R;
	}

	public void g(string f) {
		R = f;
	}

	public BNf V() {
		return zax;
	}
	protected internal void E(BNf f) {
		zax = f;
	}

	public int E() {
		return this.e.Count;
	}
	public void L(BNf f) {
		f.E(this );
		this.e.Add( f);
	}

	public  BNf D(int f) {
		return this.e[ f];
	}

	public BKC P(int f) {
		return(BKC)( object) D(f);
	}

	public BNS k(int f) {
		return (BNS)( object) D(f);
	}

	public Bgq C(int f) {
		return (Bgq)( object)D(f);
	}

	public bool V(int f) {
		BNf l = D(f);
		return l != null && l.P() == 2;
	}

	public bool a(int f) {
		BNf l =D(f );
		return l != null && l.P() == 3;
	}

	/// <summary>
	/// Kind 1 reports code 30 and any other kind code 31; the segment text m is appended unless
	/// BLw.n flags it.
	/// </summary>
	public void t(BNJ f, int l, string m, int p, int s) {
		if (f == null) {
		} else {
			string x = "The " + (P( ) == 2 ? "loop" : "segment") + " " + this.u( ) + " with tag " + JO() + " is required, but was not found.";
			if (!BLw.n(m)) {
				x = x + "(Error processing segment: " + m + ")";
			}
			if (P() == 1) {
				f.I(30, x, l, m, "000", "3", "" , 0, p, s);
			} else {
				f.I(31, x, l, m, "000", "I7", "", 0, p, s);
			}
		}
	}
	/// <summary>
	/// l is the count seen so far. Too many is reported only at exactly max + 1: with max 2 the
	/// third occurrence gives code 32 and the fourth gives nothing. A max of 0 or below skips this
	/// check. A count below the minimum gives code 33.
	/// </summary>
	public void a(BNJ f, int l, int m, string p, int s, int x) {
		if (f == null) {
		} else {
			string z =( P() == 2 ?"Loop" : "Segment") + " " + this.u();
			if (o() > 0 && l == o() + 1) {
				z = z + " has more occurences that allowed by schema (" + o().ToString() + ")";
				f.I(32, z, m, p, "000", P() == 2 ? "4" : "5", "", 0, s, x);
			} else if (l < this.n()) {
				z = z + " has fewer occurences that allowed by schema (" + this.n().ToString() + ")";
				f.I(33, z, m, p, "000", P() == 2 ? "I7": "I8", "", 0, s, x);
			}
		}
	}

	public override string ToString() {
		return JO() + "[" + this.n().ToString() + "," + o().ToString() + "]";
	}
	public virtual eig Jv() {
		return null;
	}

	protected internal void q(eig f) {
		for (int l = 0; l < E(); l++) {
			f.q(D(l).Jv());
		}
	}
}
}
