/*
 * Loop node whose JO value comes from its first C entry, else its first D entry, else "". It
 * serializes itself as a "loop" element carrying name, minOccurs and maxOccurs attributes.
 */
namespace alviVia;
using nsoftware.IPWorksEDI;
internal sealed class Bgq : BNf
{
	public Bgq()
	{
		S(3);
		j("*");
	}

	public override string JO()
	{
		if (a(0))
		{
			return C(0).JO();
		}
		else if (E() > 0)
		{
			return D(0).JO();
		}
		else
			return "";
	}

	public override string ToString()
	{
		return "{ " + JO() + "[" + this.n() + "," + o() + "] }";
	}

	public override eig Jv()
	{
		Bha attributes = new Bha();
		attributes.Add(BMS.k("name", this.u()));
		attributes.Add(BMS.g("minOccurs", this.n()));
		attributes.Add(BMS.g("maxOccurs", o()));
		eig element = BMS.QW("loop", attributes, "");
		this.q(element);
		return element;
	}
}
