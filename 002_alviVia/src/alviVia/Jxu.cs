/*
 * A Jwz variant for a '*'-separated format whose interchanges open with ISA, with GS, GE and IEA
 * as the other envelope segments. Five flags control parsing. b lets ISA11 set a repetition
 * separator, jqt turns ISA length checks on, and l skips minimum-length checks. When O is false, a
 * space component separator becomes '\0', and jqu selects 6 or 8 as a GS length. be reads the
 * element separator and terminator from the raw text. It parses the ISA through the shared JxK
 * parser, takes the component separator from the last element and the version from element 11, and
 * then installs the delimiters with yZ. yx checks GS and ISA shape, lengths, date and time,
 * throwing Jqo codes 1099 to 1104. Definitions are built by Y, which is rerun when the base flag
 * set through es changes.
 */
namespace alviVia {
internal sealed class Jxu : Jwz {
  private bool b;
  private bool jqt;
  private bool l;
  private bool O;
  private bool jqu;

  private JxK jqv = new JxK();

  private JxN jqw = new JxN();
  private JxN t = new JxN();
  private JxN x = new JxN();
  private JxN w = new JxN();

  /// <summary>
  /// Defaults: length validation on, minimum checks applied, space kept as a component separator,
  /// repetition separator disabled and GS04 minimum 8.
  /// </summary>
  public Jxu() : base() {
    b = false;
    jqt = true;
    l = false;
    O = true;
    jqu = false;
    B();
    Y();
  }

  public Jxu(bool c) : base() {
    b = c;
    jqt = true;
    l = false;
    O = true;
    jqu = false;
    B();
    Y();
  }

  public void S(bool c) {
    b = c;
  }

  public void i(bool c) {
    jqt = c;
  }

  public void q(bool c) {
    l = c;
  }

  public void L(bool c) {
    O = c;
  }

  /// <summary>
  /// The definitions are rebuilt on a change because v calls Jwr.j on each new element only while
  /// S() is true.
  /// </summary>
  public override void es(bool c) {
    if (c != S()) {
      base.es(c);
      Y();
    }
  }

  /// <summary>
  /// Element 3 of the GS definition is updated in place with 6 or 8, the same choice n makes for
  /// the GS04 minimum.
  /// </summary>
  public void B(bool c) {
    if (c != jqu) {
      jqu = c;
      ((Jtu) (object) this.t.lW(3)).lW(jqu ? 6 : 8);
    }
  }

  public override int eA() {
    return Jwy.BEGIN;
  }

  public override void yv(Jwf c) {
    c.a('*');
    c.w('~');
    c.X('>');
    c.R('^');
    c.Y('\0');
  }

  /// <summary>
  /// jqt and jqu are not reset here, so those settings carry over between documents.
  /// </summary>
  public override void eW() {
    base.eW();
    jqv.X();
    b = false;
    l = false;
    O = true;
  }

  public override string yU(JBe c) {
    return c.R(12);
  }

  public override string yd(JBe c) {
    return c.R(5);
  }

  public override string yG(JBe c) {
    return c.R(1);
  }

  public override string yr(JBe c) {
    return c.R(0);
  }

  public override void yx(JBe c) {
    if ("GS".Equals(c.E())) {
      // GS needs at least eight elements because element 7 holds the version.
      if (c.a() <= 7) {
        throw new Jqo(1101, "Invalid segment: Missing elements in GS. Cannot parse version value.");
      }
      ec(c.Y(7).C());

    } else if ("ISA".Equals(c.E())) {
      if (c.a() < 16) {
        throw new Jqo(1102, "Invalid segment: Missing elements in ISA or ISA too short.");
      }
      // Each element with a definition must fit between Y() and yy(); the minimum side is skipped
      // while l is true.
      if (jqt) {
        // Validate element length against x12 def
        for (int i = 0; i < c.a(); i++) {
          JeL ax = c.Y(i);
          Jtu p = (Jtu) (object) ax.a();
          if (p != null) {
            string v = ax.C();
            if (v.Length > p.yy() || (!l && v.Length < p.Y())) {
              string x1 = "Value for field " + p.M() + " has length (" + v.Length + ") outside of range [" + p.Y() + "," + p.yy() + "].";
              throw new Jqo(1099, x1);
            }
          }
        }
      }

      // Validate date and time.
      JeL ax1 = c.Y(8);
      string x = ax1.C();
      // ISA09 must be six characters that pass Jwq.P and parse as yyMMdd, and ISA10 must be four
      // that parse as HHmm.
      if (x.Length != 6 || !Jwq.P(x) || !Jwq.V(x, "yyMMdd")) {
        throw new Jqo(1103, "ISA09 contains invalid date.");
      }

      ax1 = c.Y(9);
      x = ax1.C();
      if (x.Length != 4 || !Jwq.P(x) || !Jwq.V(x, "HHmm")) {
        throw new Jqo(1104, "ISA10 contains invalid time.");
      }
        
    }
  }

  /// <summary>
  /// Compares the numeric version with 402, so "00401" gives false and "00402" gives true; when
  /// Jwq.j holds for the version, the result is false.
  /// </summary>
  public override bool eQ() {
    string c = ey();
    if (Jwq.j(c)) return false;
    int i = Jwq.w(c);
    return i >= 402;
  }

  public override async System.Threading.Tasks.Task<JBe> be(JdP c, string p) {
    if (!p.StartsWith("ISA", System.StringComparison.Ordinal)) {
      throw new Jqo(1003, "Did not find ISA segment");
    }

    // The character right after "ISA" is taken as the element separator.
    char v = p[3];

    Jwf s = new Jwf();
    // The last character of the text is the segment terminator, but a CR or LF there becomes '\0'.
    char x = p[p.Length - 1];
    if (x == '\r' || x == '\n') x = '\0';
    s.IG(i());
    s.a(v);
    s.w(x);
    s.X('\0');
    s.R('\0');

    JxN t = yf("ISA");
    jqv.R();
    jqv.o(s);
    jqv.eW(t);
    await jqv.Y(c, p);
    await jqv.eU();
    JBe ret = jqv.Y();

    // An ISA with fewer than 16 elements is not read for separators or version; it is only tagged
    // ISA.
    if (ret.a() >= 16) {
      JeL ax = ret.Y(ret.a() - 1);
      string r = ax.C();
      char w = r.Length > 0 ? r[0] : '\0';
      // When O is false, a space in ISA16 does not count as a component separator.
      if (!O && w == ' ') {
        w = '\0';
      }
      s.X(w);
      ax = ret.Y(11);
      ec(ax.C());
      // An unparsable version leaves y at 401, which keeps the repetition-separator branch closed.
      int y = 401;
      try {
        y = Jwq.w(ey());
      } catch (System.Exception) {
      }
      if (y >= 404 && b) {
        // If ISA12 >= 00404 allow a repetition separator at ISA11.
        ax = ret.Y(10);
        // 'U' in ISA11 is a standards identifier, not a separator, so it is not installed as one.
        if (ax.o() != 'U') {
          s.R(ax.o());  // ISA11
        }
      }

      yZ(s);
      ax = null;
      r = null;
    } else {
      ret.i("ISA");
    }
    return ret;
  }

  public override JxN yf(string c) {
    if ("ISA".Equals(c)) {
      return this.jqw;
    }

    if ("GS".Equals(c)) {
      return this.t;
    }

    if ("GE".Equals(c)) {
      return this.x;
    }

    if ("IEA".Equals(c)) {
      return this.w;
    }

    return null;
  }

  public override string eK() {
    return "";
  }

  /// <summary>
  /// ISA element 15 gets i().Y() and element 10 gets "U", the value be treats as meaning no
  /// repetition separator.
  /// </summary>
  public override void yJ(JBe c) {
    c.E(yf("ISA"));
    c.C(15, i().Y().ToString() ?? "");
    c.C(10, "U");
  }

  public override void yp(JBe c) {
    c.E(yf("GS"));
    c.C(7, ey());
  }

  public override void cZ(JxS c, string p, JBe v) {
    if (c != null) {
      v.E(c.z(0));
    } else {
      v.i("ST");
    }
    v.C(0, p);
  }

  public override void yh(JBe c) {
    // The control number must pass c.S at index 12, 5 or 1, depending on whether P, j or D accepts
    // the tag; tags none of them accept are not checked.
    if (P(c.E())) {
      if (!c.S(12)) {
        throw Jwq.S(c.w(), "Control Number");
      }
    } else if (j(c.E())) {
      if (!c.S(5)) {
        throw Jwq.S(c.w(), "Control Number");
      }
    } else if (D(c.E())) {
      if (!c.S(1)) {
        throw Jwq.S(c.w(), "Control Number");
      }
    }
  }

  private void n(string c, JxN p) {
    p.S(c);
    p.lA(c);
    if (Jwq.w(c, "ISA")) {
      // ISA
      this.v(p, "ISA01", 1, 2, 2, false, "Authorization Information Qualifier");
      this.v(p, "ISA02", 3, 10, 10, false, "Authorization Information");
      this.v(p, "ISA03", 1, 2, 2, false, "Security Information Qualifer");
      this.v(p, "ISA04", 3, 10, 10, false, "Security Information");
      this.v(p, "ISA05", 1, 2, 2, false, "Interchange ID Qualifier");
      this.v(p, "ISA06", 1, 15, 15, false, "Interchange Sender ID");
      this.v(p, "ISA07", 1, 2, 2, false, "Interchange ID Qualifier");
      this.v(p, "ISA08", 1, 15, 15, false, "Interchange Receiver ID");
      this.v(p, "ISA09", 5, 6, 6, false, "Interchange Date");
      this.v(p, "ISA10", 6, 4, 4, false, "Interchange Time");
      this.v(p, "ISA11", 1, 1, 1, false, "Interchange Control Standards Identifier");
      this.v(p, "ISA12", 1, 5, 5, false, "Interchange Control Version Number Code");
      this.v(p, "ISA13", 4, 9, 9, false, "Inter Control Number");
      this.v(p, "ISA14", 1, 1, 1, false, "Acknowlegment Requested Code");
      this.v(p, "ISA15", 1, 1, 1, false, "Interchange Usage Indicator Code");
      this.v(p, "ISA16", 1, 1, 1, false, "Component Element Separator");
    } else if (Jwq.w(c, "GS")) {
      // GS
      this.v(p, "GS01", 1, 2, 2, false, "Functional Identifier Code");
      this.v(p, "GS02", 1, 2, 15, false, "Application Sender's Code");
      this.v(p, "GS03", 1, 2, 15, false, "Application Receiver's Code");
      this.v(p, "GS04", 5, jqu ? 6 : 8, 8, false, "Date");
      this.v(p, "GS05", 6, 4, 8, false, "Time");
      this.v(p, "GS06", 4, 1, 9, false, "Group Control Number");
      this.v(p, "GS07", 1, 1, 2, false, "Responsible Agency Code");
      this.v(p, "GS08", 1, 1, 12, false, "Version / Release / Industry Identifier Code");
    } else if (Jwq.w(c, "GE")) {
      // GE
      this.v(p, "GE01", 4, 1, 6, false, "Number of Transaction Sets Included");
      this.v(p, "GE02", 4, 1, 9, false, "Group Control Number");
    } else if (Jwq.w(c, "IEA")) {
      // IEA
      this.v(p, "IEA01", 4, 1, 5, false, "Number of Included Functional Groups");
      this.v(p, "IEA02", 4, 9, 9, false, "Interchange Control Number");
    }
  }

  /// <summary>
  /// Adds an element to the definition, then passes the newest element, at index B() - 1, to Jwr.j
  /// when S() is true.
  /// </summary>
  private void v(JxN c, string p, int v, int x, int y, bool t, string r) {
    c.k(p, v, x, y, t, r);
    if (S()) {
      Jwr.j(0, (Jtu) (object) c.lW(c.B() - 1), r);
    }
  }

  private void B() {
    I = new string[] { "ISA", "GS", "ST", "SE", "GE", "IEA" };
  }

  private void Y() {
    this.jqw.P();
    this.t.P();
    this.x.P();
    this.w.P();

    this.n("ISA", this.jqw);
    this.n("GS", this.t);
    this.n("GE", this.x);
    this.n("IEA", this.w);
  }
}

}
