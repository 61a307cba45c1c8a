namespace alviVia {
internal sealed class JxC : Jwz {
  private JxN h = new JxN();
  private JxN X = new JxN();
  private JxN p = new JxN();
  private JxN V = new JxN();

  public JxC() : base() {
    this.eh();
    this.eZ();
  }

  public override void eI() {
    base.eI();
  }

  public override int eA() {
    return 4;
  }

  /// <summary>
  /// Every delimiter setter gets '\0', so no separator or terminator character is configured for
  /// this format.
  /// </summary>
  public override void yv(Jwf c) {
    c.a('\0');
    c.w('\0');
    c.X('\0');
    c.R('\0');
    c.Y('\0');
  }

  public override string yU(JBe c) {
    return "";
  }

  public override string yd(JBe c) {
    return "";
  }

  public override string yG(JBe c) {
    return c.R(2);
  }

  public override string eb(JBe c) {
    return "";
  }

  public override string yr(JBe c) {
    return c.Y(0).i();
  }

  /// <summary>
  /// TXS records element 1 through ec, TXE clears that value with an empty string, and IXS is left
  /// untouched; any other segment may be unmerged.
  /// </summary>
  public override void yx(JBe c) {
    string p = c.E();

    if ("TXS".Equals(p)) {
      ec(c.Y(1).i());
    } else if (Jwq.w(c.E(), "TXE")) {
      ec("");
    } else if ("IXS".Equals(p) || "TXE".Equals(p)) {

    } else {
      // The split runs only when the segment holds a single element but its definition declares
      // more than one.
      JxN v = c.H();
      if (v != null && c.a() == 1 && v.B() > 1) {
        // Merged segment, try to unmerge
        JeL ax = c.Y(0);
        string r = ax.C();

        // Each pass hands the next defined element its share of the remaining text. Longer text is
        // cut at the element's width yy() and the rest is carried on. Shorter text is padded with
        // spaces to that width and leaves nothing behind. With widths 3, 2 and 5 and text "ABCDE",
        // the elements become "ABC", "DE" and five spaces.
        for (int i = 0; i < v.B(); i++) {
          Jtu s = (Jtu) (object) v.lW(i);
          // The segment starts with one element, so an empty JeL is appended whenever the index
          // reaches the current count; this lets c.Y(i) find an element to write into.
          if (c.a() == i) {
            c.z(new JeL());
          }
          ax = c.Y(i);
          string t = r;

          if (t.Length > s.yy()) {
            t = JqY.UO(t, 0, s.yy());
            r = JqY.KW(r, s.yy());
          } else {
            System.Text.StringBuilder r2 = new System.Text.StringBuilder(t);
            Jwz.P(s.yy() - t.Length, ' ', r2);
            t = r2.ToString();
            r = "";
          }
          ax.F(t);
        }
      }
    }
  }

  public override bool eQ() {
    return false;
  }

  public override bool eN() {
    return false;
  }

  public override bool em() {
    return false;
  }

  public override bool eT() {
    return false;
  }

  public override bool eO() {
    return false;
  }

  public override bool ee() {
    return false;
  }

  public override int ev() {
    return 3;
  }

  public override async System.Threading.Tasks.Task<JBe> be(JdP c, string p) {
    return null;
  }

  public override JxN yf(string c) {
    if ("IXS".Equals(c)) {
      return this.h;
    }

    if ("TXS".Equals(c)) {
      return this.X;
    }

    if ("TXE".Equals(c)) {
      return this.p;
    }

    if ("IXE".Equals(c)) {
      return this.V;
    }

    return null;
  }

  public override string eK() {
    return "";
  }

  public override void yJ(JBe c) {
    c.E(this.h);
  }

  public override void yp(JBe c) {
  }

  /// <summary>
  /// A single-element segment is treated as raw header text and rewritten into three standard
  /// elements. Any other segment just gets the TXS definition. In both cases X.L(c) runs
  /// afterwards.
  /// </summary>
  public override void cZ(JxS c, string p, JBe v) {
    if (v.a() == 1) {

      JeL ax = v.Y(0);
      string r = "";
      string t = ax.C();
      int u = 0;
      while (u < t.Length && (t[u] == '\r' || t[u] == '\n')) u++;
      if (u < 0 || t.Length < u + 3 + 2) {
        // Incomplete data.
      } else {
        // At least u+5 characters are needed to take the two characters at u+3. With "\r\nABCDE",
        // u is 2 and ec receives the characters at positions 5 and 6.
        r = JqY.UO(t, u + 3, u + 3 + 2);

        ec(r);

        // The five characters at u+28 are read only when the text reaches u+33; with less data,
        // element 2 is left empty.
        if (t.Length >= u + 33)
          r = JqY.UO(t, u + 28, u + 28 + 5);
        else {
          r = "";
        }
      }
      // Add the standard information to the header
      v.C(0, p);
      v.C(1, ey());
      v.C(2, r);

    } else {
      v.E(this.X);
    }
    this.X.L(c);
  }

  public override void cr(JxS c, JBe p, JBe v, int t) {
    v.E(this.p);
  }

  public override void ch(JBe c, JBe p, int v) {
    p.E(this.V);
  }

  public override void yh(JBe c) {
  }

  private void eh() {
    // The six-slot tag table leaves positions 1 and 4 empty.
    I = new string[] { "IXS", "", "TXS", "TXE", "", "IXE" };
  }
    
  private void eZ() {
    this.h.P();
    this.X.P();
    this.p.P();
    this.V.P();

    this.g("IXS", this.h);
    this.g("TXS", this.X);
    this.g("TXE", this.p);
    this.g("IXE", this.V);
  }

  /// <summary>
  /// Each definition takes its tag as both names. TXS gets three required elements whose third and
  /// fourth arguments are equal (3, 2 and 5). TXE gets two optional elements with ranges 1 to 10
  /// and 1 to 5.
  /// </summary>
  private void g(string c, JxN p) {
    p.S(c);
    p.lA(c);
    if ("TXS".Equals(c)) {
      p.k("Type", 4, 3, 3, true, "Message Type");
      p.k("Version", 4, 2, 2, true, "Version Number");
      p.k("CtrlNum", 4, 5, 5, true, "Control Number");
    } else if ("TXE".Equals(c)) {
      p.k("", 4, 1, 10, false, "Number of Included Segments");
      p.k("", 4, 1, 5, false, "Number of Included Functional Groups");
    }
  }
}

}
