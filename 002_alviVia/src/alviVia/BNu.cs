namespace alviVia {
internal sealed class BNu: ede {
	private Bha d = new Bha();
	private Bha zau = new Bha();
	private Bha zav = new Bha();
	private string I = "";
	private string U = "";
	private string b = "";
	private string O = "";
	private string zaw = "";
	public BNu() {
		I = "Loop";
	}
	public void S(string f) {
		I = f;
	}
	public void j(string f) {
		U = f;
	}

	public void Y(string f) {
		b = f;
	}

	public void F(string f) {
		O = f;
	}

	public void o(string f) {
		zaw = f;
	}

	public Bha n() {
		return zav;
	}

	public void j(string f, int l) {
		try {
			// Schemas loaded from streams have no file stem, so they get an empty one.
			while (zau.Count < zav.Count) {
				zau.Add("");
			}
			// Detection tries the binary header first, then the .xsd, .py, .config and .json
			// endings. Anything else goes to BKt, which can yield several schemas.
			if (l == 0) {
				if(jS( f)) {
					i(f);
				} else if (q(f)) {
					g(f);
				} else if (w(f)) {
					E(f);
				} else if (X(f)) {
					L(f);
				} else if (z(f)) {
					S( f, null, zaw);
				} else {
					D(f);
				}
			} else if (l == 1) {
				i(f);
			} else if (l == 2) {
				g(f);
			} else if (l == 3) {
				D(f);
			} else if (l == 4) {
				E(f);
			} else if (l == 5) {
				L(f);
			} else if (l == 6) {
				S(f, null, zaw);
			} else {
				// Any other format code is rejected.
				throw new ewr(1044, "Invalid schema format.");
			}
			// Each schema loaded from this file gets the file's stem, so stem positions stay in
			// step with schema positions.
			while (zau.Count < zav.Count) {
				V(f);
			}
		} catch (System.IO.IOException ay) {
			throw new ewr(ay );
		}
	}

	/// <summary>
	/// A key is a version string from JJ joined to the message type l. A version longer than 5
	/// chars is also tried in full as p, while m is cut with ewa.Bl(m, 0, 5). For a BKo source, a
	/// version like "0ab" gains a leading zero, so with l "x" the key sought is "00AB-X". The first
	/// key equal to p or m wins.
	/// </summary>
	public BKY Y(BLe f, string l) {
		string m = f.JJ();
		string p =  null;
		if (m.Length > 5) {
			p = (m + "-" + l).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			m = ewa.Bl(m, 0, 5);
		}
		if ((f is BKo || f.Jh() != null && f.Jh() is BKo ) && ( m != null && m.Length > 2 && m[0] == '0') && !(m[1] == '0')) {
			m = "0" + m;
			if (m.Length > 5) m = ewa.Bl(m, 0, 5);
		}
		m = m + "-" + l;
		m = m.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		int s=d.Count ;
		int x;
		BLe ab;
		for (int am = 0; am < s; am++) {
			if ((p == null || !p.Equals(d[am])) && !m.Equals(d[am])) {
				continue;
			}
			return (BKY)zav[am];
		}
		// With no key match, a fallback is chosen by the Jd code of the wrapped message Jh, or of
		// f when there is none. Code 1 with a CONTRL type returns the first key ending in CONTRL,
		// code 4 returns the first schema whose stem contains m, and anything else gives null.
		x = f.Jd();
		ab = f.Jh();
		if (ab != null) {
			x = ab.Jd();
		}
		if (x == 1 && BLw.k(l, "CONTRL")) {
			s = d.Count;
			for (int ba =  0; ba < s; ba++) {
				m = ( string) d[ba];
				if (m.EndsWith("CONTRL", System.StringComparison.Ordinal)) {
					return (BKY)zav[ ba ];
				}
			}
		}
		if (x == 4) {
			s = zau.Count;
			for (int be = 0; be < s; be++) {
				string bf=(string)zau[be];
				if (!(bf.IndexOf(m, System.StringComparison.Ordinal) < 0)) {
					return (BKY) zav[be];
				}
			}
		}
		return null;
	}
	public void i(string f) {
		BMh l = new BMh();
		BKY m = l.t(f);
		zav.Add(m);
		a(m);
	}

	public void g(string f) {
		BMv l = new BMv();
		l.D(I);
		l.w(U);
		BKY m = l.F(f);
		zav.Add(m);
		a(m);
	}
	public void E(string f) {
		BMY l = new BMY();
		BKY m = l.B(f);
		zav.Add(m);
		a(m);
	}

	public void L(string f) {
		BMN l = new BMN();
		BKY m = l.X(f);
		zav.Add(m);
		a(m);
	}

	public void D(string f) {
		BKt l = new BKt();
		BKY[] m = l.M(f);
		for (int p = 0; p < m.Length; p++) {
			zav.Add(m[p]);
			a(m[ p]);
		}
	}

	public void S(string f, BSi l, string m) {
		BNL p = new BNL();
		BKY s = p.n(f, l, m);
		zav.Add(s);
		a(s);
	}
	public void k(BSi f, int l) {
		// Formats 0, 4 and 5 need a file path and are rejected for streams.
		if (l == 0) {
			throw new ewr(1044, "Schema format (automatic) cannot be used with input stream.");
		} if (l == 1) {
			P(f);
		} else if (l == 2) {
			k(f);
		} else if (l == 3) {
			C(f);
		} else if (l == 4) {
			throw new ewr(1044, "Schema format (BOTS) cannot be used with input stream.");
		} else if (l == 6) {
			S( null, f, zaw);
		} else if (l == 5) {
			throw new ewr(1044, "Schema format (Altova) cannot be used with input stream.");
		} else {
			throw new ewr(1044, "Invalid schema format.");
		}
	}

	public void P(BSi f) {
		BMh l = new BMh();
		BKY m = l.w(f);
		a(m);
		zav.Add(m);
	}
	public void k(BSi f) {
		BMv l = new BMv();
		l.D(I );
		l.w(U);
		BKY m = l.C(f);
		a(m);
		zav.Add(m);
	}

	public void C(BSi f) {
		BKt l = new BKt();
		BKY[] m = l.a(f);
		for (int p = 0; p < m.Length; p++) {
			a(m[ p]);
			zav.Add(m[ p]);
		}
	}

	public void V(string f) {
		// The stem is taken by ewa.UM from just after the last slash, with backslashes counted as
		// slashes. '_' becomes '-' and the result is upper-cased.
		string l = f.Replace("\\", "/");
		l = ewa.UM(l, l.LastIndexOf('/') + 1).Replace("_", "-").ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		zau.Add(l);
	}

	/// <summary>
	/// Copies the key, stem and schema lists.
	/// </summary>
	public void TU(BNu f) {
		// Base state is copied first, then the settings, and then each list is cleared and
		// refilled from f in order.
		base.TU(f);
		I = f.I;
		U=f.U;
		b = f.b;
		O = f.O;
		zaw = f.zaw;
		d.Clear();
		for (int l =  f.d.Count, m = 0; m < l; m++) {
			d.Add(f.d[ m]);
		}
		zav.Clear();
		for (int s = 0; s < f.zav.Count; s++) {
			zav.Add(f.zav[ s]);
		}
		zau.Clear();
		for (int s = 0; s < f.zau.Count; s++) {
			zau.Add(f.zau[s]);
		}
	}
	/// <summary>
	/// When the schema's own key is empty or "-" and both b and O are set, the key becomes b (cut
	/// to 5 chars if longer), '-' and O; for example b "ab" and O "cd" give "AB-CD". A key is added
	/// every time, so d stays aligned with zav.
	/// </summary>
	private void a(BKY f) {
		string l =f .M();
		if ((l.Length <= 0 ||l .Equals("-")) && b.Length > 0 && O.Length > 0) {
			l = b;
			if (l.Length > 5) {
				l = ewa.Bl(l, 0, 5);
			}
			l = l + "-" + O;
		}
		l = l.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
		d.Add(l);
	}

	private bool q(string f) {
		// Each extension check compares the end of BLw.S(f) ordinally.
		return BLw.S(f).EndsWith(".xsd", System.StringComparison.Ordinal);
	}

	private bool w(string f) {
		return BLw.S(f).EndsWith(".py", System.StringComparison.Ordinal);
	}

	private bool X(string f) {
		return BLw.S(f) .EndsWith(".config", System.StringComparison.Ordinal);
	}

	private bool z(string f) {
		return BLw.S(f). EndsWith(".json", System.StringComparison.Ordinal);
	}

	/// <summary>
	/// Reads the first two bytes. 7,2 marks a binary schema, and 7,1 an incompatible one that
	/// throws. Anything else, including a file too short to fill the zeroed buffer, counts as not
	/// binary. Once opened, the stream is closed in every case.
	/// </summary>
	private bool jS(string f) {
		BSi l = null;
		try {
			l = new BSS(f);
			byte[] m = new byte[2];
			l.Af(m, 0, m.Length);
			if (m[0] == 7 && m[1] == 2) {
				return true;
			}
			if (m[0] == 7 && m[1] == 1) {
				throw new ewr(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
			}
			return false;
		} finally {
			if (l != null) {
				l.vQ();
			}
		}
	}
}
}
