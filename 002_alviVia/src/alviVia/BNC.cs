/*
 * Checks a set of named elements in a container against one relationship rule and reports each
 * failure to a BNJ sink. The rule kind j is 2 by default and is set through E. The names are added
 * in order through P, and t runs one check chosen by kind. For kinds 5, 6 and 7 the first name is
 * the trigger. The private E asks the container whether a name is present, and B() writes the rule
 * out as a relVal entry holding its kind and its names.
 */
namespace alviVia {
internal sealed class BNC: ede {
	/// <summary>
	/// Rule kind: 1 exclusion, 2 paired, 3 required, 4 one-or-none, 5 conditional, 6 list
	/// conditional and 7 first-then-none, matching the names in the failure messages.
	/// </summary>
	private int j;
	/// <summary>
	/// Element names in the order they were added; index 0 is the trigger for the conditional
	/// kinds.
	/// </summary>
	private Bha zat = new Bha();
	public BNC() {
		j = 2;
	}
	public int M() {
		return j;
	}

	public void E(int a) {
		j = a;
	}

	public string w() {
		return (string)zat[0];
	}

	/// <summary>
	/// A name for which BLw.n returns true is not added.
	/// </summary>
	public void P(string a) {
		if (!BLw.n(a)) {
			zat.Add(a);
		}
	}

	/// <summary>
	/// With no sink nothing is checked, and a kind outside 1 to 7 matches no case and reports
	/// nothing. f, g, l, m and o are passed on to the sink unchanged.
	/// </summary>
	public void t(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		if (p == null) return;
		switch (j) {
			case 2:
				V(a, f, g, l, m, o, p);
				break;
			case 3:
				F(a, f, g, l, m, o, p);
				break;
			case 1:
				H(a, f, g, l, m, o, p);
				break;
			case 5:
				this.N(a, f, g, l, m, o, p);
				break;
			case 6:
				D(a, f, g, l, m, o, p);
				break;
			case 4:
				this.i(a, f, g, l, m, o, p);
				break;
			case 7:
				B(a, f, g, l, m, o, p);
				break;
		}
	}

	/// <summary>
	/// Names are joined with a bare comma, so [A, B] gives "A,B"; a null entry adds nothing between
	/// its commas.
	/// </summary>
	public eig B() {
		Bha a = new Bha();
		a.Add(BMS.g("valType", this.M()));
		string f = "";
		for (int g = 0; g < zat.Count; g++) {
			f += zat[ g]?.ToString( ) ;
			if (g < zat.Count - 1) {
				f += ",";
			}
		}
		a.Add(BMS.k("subjects", f) );
		return BMS.QW("relVal", a, "") ;
	}

	/// <summary>
	/// Collects every present name, and more than one present fails with code 46, listing them as
	/// "A, B".
	/// </summary>
	private void i(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		Bha s = new Bha();
		for (int x = 0; x < zat.Count; x++) {
			string z = (string)zat[x];
			if (E(a, z)) {
				s.Add(z);
			}
		}
		if (s.Count > 1) {
			string al ="One or None validation failed. Only one of the elements can be present or none should be present, but the following elements are present: ";
			for (int am = 0; am < s.Count; am++) {
				if (am > 0) {
					al += ", ";
				}
				al += (string) s[am] ;
			}
			p.I(46, al, f, g, "000", "8", "I12", l, m, o);
		}
	}

	/// <summary>
	/// If the first name is absent the rule does not apply; otherwise any present name from index 1
	/// on fails with code 45.
	/// </summary>
	private void B(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		bool s = E(a, this.w( ) );
		if (!s) {
		} else {
			string x = "";
			for (int ab = 1; ab < zat.Count; ab++) {
				string ac =(string) zat[ ab ];
				if (E(a, ac)) {
					if (x.Length > 0) {
						x += ", ";
					}
					x += ac;
				}
			}
			if (x.Length > 0) {
				string ap = "First, then None validation failed. Since element " + this.w() + " is present, none of these elements can be present: " + x;
                p.I(45, ap, f, g, "000", "8", "I12", l, m, o);
			}
		}
	}

	/// <summary>
	/// Fails with code 40 only when some but not all names are present; with none present the rule
	/// holds. With [A, B, C], A present and B, C absent, z is "B, C".
	/// </summary>
	private void V(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		bool s = true;
		bool x = false;
		string z = "";
		for (int ab =0; ab < zat.Count; ab++) {
			string ac=(string)zat[ab];
			if (E(a, ac)) {
				x = true;
			} else {
				s = false;
				z += ac;
				if (ab < zat.Count - 1) {
					z += ", ";
				}
			}
		}
		if (x && !s) {
			string ap = "Paired rule validation failed. The following elements are missing from this container: " + z;
			p.I(40, ap, f, g, "000", "8", "1", l, m, o);
		}
	}

	/// <summary>
	/// The scan stops at the first present name, so when code 41 is reported no name was found and
	/// x holds them all.
	/// </summary>
	private void F(BdS a, int f, string g, int l, int m,int o, BNJ p) {
		bool s = false;
		string x = "";
		for (int z = 0; z < zat.Count; z++) {
			string ab = (string)zat[ z ];
			x += ab;
			if (z < zat.Count - 1) {
				x += ", ";
			}
			if (E(a, ab)) {
				s = true;
				break;
			}
		}
		if (!s) {
			string an ="Required rule validation failed. At least one of the following elements must be present in this container: " + x;
			p.I(41, an, f, g, "000", "8", "I9", l, m, o);
		}
	}

	/// <summary>
	/// s marks the first present name and x the second. The scan stops at the second, so the code
	/// 42 message lists names only up to that point.
	/// </summary>
	private void H(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		bool s = false ;
		bool x = false;
		string z = "";
		for (int ab = 0; ab < zat.Count; ab++) {
			string ac =(string)zat[ab];
			z += ac ;
			if (ab < zat.Count - 1) {
				z += ", ";
			}
			if (E( a, ac)) {
				if (s) {
					x = true;
					break;
				}
				s = true;
			}
		}
		if (x) {
			string @as = "Exclusion rule validation failed. Only one of the of the following elements can be present in this container: " + z;
			p.I(42, @as, f, g, "000", "8", "I12", l, m, o);
		}
	}

	/// <summary>
	/// When the first name is present, each later name that is absent is listed and reported under
	/// code 43.
	/// </summary>
	private void N(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		bool s = E(a, this.w());
		if (!s) {
		} else {
			string x = "";
			for (int ab = 1; ab < zat.Count; ab++) {
				string ac = (string)zat[ab];
				if (!E(a, ac)) {
					x += ac;
					if (ab < zat.Count - 1) {
						x += ", " ;
					}
				}
			}
			if (x.Length > 0) {
				string ap = "Conditional rule validation failed. " + this.w() ;
				ap += " is present, but the following elements are missing from this container: " + x;
				p.I(43, ap, f, g, "000", "8", "I12", l, m, o);
			}
		}
	}

	/// <summary>
	/// When the first name is present, at least one later name must be present too. x counts those,
	/// and a count of zero gives code 44 with the absent names listed.
	/// </summary>
	private void D(BdS a, int f, string g, int l, int m, int o, BNJ p) {
		bool s = E(a,this.w( ) );
		if (!s) {
		} else {
			int x = 0;
			string z = "";
			for (int ac = 1; ac < zat.Count; ac++) {
				string ak =(string)zat[ac];
				if (E(a, ak)) {
					x++;
				} else {
					z += ak;
					if (ac < zat.Count - 1) {
						z += ", ";
					}
				}
			}
			if (x < 1) {
				string @as = "List Conditional rule validation failed. " + this.w() ;
				@as += " is present, but none of the following elements could be found in this container: " + z;
				p.I(44, @as, f, g, "000", "8", "I12", l, m, o);
			}
		}
	}

	private bool E(BdS a, string f) {
		return a.xN(f);
	}
}
}
