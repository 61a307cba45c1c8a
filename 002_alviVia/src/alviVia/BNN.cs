/*
 * Node of the parsed JSON schema tree that BNL reads. It holds a name, a minimum W and a maximum
 * zar (both 1 by default), a flag that chooses Bgq over BNS, child nodes, and a list that
 * overrides a segment's own list.
 */
namespace alviVia {
internal sealed class BNN: ede {
	private int W;
	private int zar;
	private bool d;

	private string v = "";
	private Bha b = new Bha();
	private Bha zas = new Bha();

	public BNN() {
		W = 1;
		zar = 1;
		d = false;
	}
	public string j() {
		return this.v;
	}

	public void k(string a) {
		this.v = a;
	}
	 
	public int Y() {
		return W;
	}

	public void P(int a) {
		W = a;
	}

	public int w() {
		return zar;
	}

	public void H(int a) {
		zar = a;
	}

	public bool t() {
		return d;
	}

	public void u(bool a) {
		d = a;
	}

	 
	public Bha u() {
		return b;
	}

	public void E(BNN a) {
		b.Add(a);
	}

	 
	/// <summary>
	/// Any child makes BNL treat the node as a group rather than a segment.
	/// </summary>
	public bool H() {
		return b.Count > 0;
	}

	 
	public void B(Bha a) {
		zas = a;
	}

	public Bha i() {
		return zas;
	}

	public int k() {
		return zas.Count;
	}
}
}
