/*
 * Loop node of kind 2 whose tag is that of its first child, found recursively through nested
 * loops. Jv writes a loop entry with name, minOccurs and maxOccurs, followed by the entries of its
 * children.
 */
namespace alviVia {
internal sealed class BNS: BNf {
	public BNS() {
		S(2);
	}
	public override string JO() {
		if (E() > 0 && V(0)) {
			return k(0). JO();
		} else if (E() > 0) {
			return D(0).JO();
		} else return "";
	}
	public override string ToString() {
		return "{ " + JO() + "[" + this.n() .ToString() + "," +o() .ToString() +"] }";
	}
	public override eig Jv() {
		Bha f = new Bha();
		f.Add(BMS.k("name", this.u()) );
		f.Add(BMS.g("minOccurs",this. n())) ;
		f.Add(BMS.g("maxOccurs", o()));
		eig l = BMS.QW("loop", f, "");
		this.q(l);
		return l;
	}
}
}
