/*
 * Segment definition read by BNL: a name given at construction, a string read through C, an
 * ordered list of BNd field definitions, and a list read through w().
 */
namespace alviVia {
internal sealed class BNi: ede {

	private string M = "";
	private string a = "";
	private Bha l = new Bha();
	private Bha O = new Bha();
        public BNi() {
        }
        public BNi( string f) { this.M = f; }
	public string S() {
		return this.M;
	}

	public string C() {
		return a;
	}

	public void S(string f) {
		a = f;
	}

	public int Y() {
		return l.Count;
	}

	public BNd C(int f) {
		return(BNd)l[f];
	}

	public void Y(BNd f) {
		l.Add(f);
	}

	public void w(Bha f) {
		O = f;
	}

	public Bha w() {
		return O;
	}
}
}
