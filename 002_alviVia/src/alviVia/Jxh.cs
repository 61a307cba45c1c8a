/*
 * A Jwz variant for a '+'-separated format that opens with an STX segment. It defines six tags and
 * keeps JxN definitions for STX, BAT, EOB and END, which yf returns by tag. Parsing goes through
 * be and then S. S rejects text that does not begin with "STX", resets the shared JxK parser d,
 * and configures d with the delimiters from i(). It then points d at the STX definition, feeds it
 * the text and returns the parsed segment. The MHD segment carries the message type, which yx
 * records through ec. Segments with no definition of their own are tagged MHD in cZ when no JxS is
 * given.
 */
namespace alviVia {
internal sealed class Jxh : Jwz {

  private JxK d = new JxK();
  private JxN k = new JxN();
  private JxN g = new JxN();
  private JxN p = new JxN();
  private JxN b = new JxN();

  public Jxh() : base() {
    // d.a(null) is repeated in eI, so a re-initialised instance starts from the same parser state.
    d.a(null);
    I = new string[] { "STX", "BAT", "MHD", "MTR", "EOB", "END" };
    C("STX", k);
    C("BAT", g);
    C("EOB", p);
    C("END", b);
  }


  public override void eI() {
    base.eI();
    d.a(null);
  }

  public override int eA() { return Jwy.SEGMENT; }

  public override void eW() {
    base.eW();
    d.X();
  }

  public override void yv(Jwf c) {
    // The separators are '+', '\'' and ':', '?' is passed to c.Y, '=' to c.u, and c.R gets '\0'.
    c.a('+');
    c.w('\'');
    c.X(':');
    c.R('\0');
    c.Y('?');
    c.u('=');
  }

  public override string yU(JBe c) {
    return "";
  }

  public override string yd(JBe c) {
    return "";
  }

  public override string yG(JBe c) {
    return c.R(0);
  }

  /// <summary>
  /// Element 1 yields its first component when it has any components; otherwise the whole element
  /// value is used.
  /// </summary>
  public override string yr(JBe c) {
    JeL ae = c.Y(1);

    if (ae.L() > 0) {
      return ae.o(0).a();
    }
    return ae.i();
  }

  public override void yx(JBe c) {
    string p = c.E();

    if ("MHD".Equals(p)) {
      JeL v = c.Y(1);
      // The type is read from component 1 only when element 1 has at least two components;
      // otherwise nothing is recorded.
      if (v.L() >= 2) {
        ec(v.o(1).a());
      }
    }
  }

  public override string eK() {
    return "";
  }

  public override async System.Threading.Tasks.Task<JBe> be(JdP c, string p) {
    JBe ret;
    ret = await S(c, p);
    return ret;
  }

  public override JxN yf(string c) {
    if ("STX".Equals(c)) {
      return k;
    }

    if ("BAT".Equals(c)) {
      return g;
    }

    if ("EOB".Equals(c)) {
      return p;
    }

    if ("END".Equals(c)) {
      return b;
    }

    return null;
  }

  public override string eb(JBe c) {
    return "";
  }

  public override bool ee() {
    return false;
  }

  public override void yJ(JBe c) {
    c.E(yf("STX"));
  }

  public override void yp(JBe c) {
    c.E(yf("BAT"));
  }

  /// <summary>
  /// When a JxS is given, its z(0) is passed to v.E; otherwise the segment is tagged MHD through
  /// v.i.
  /// </summary>
  public override void cZ(JxS c, string p, JBe v) {
    if (c != null) {
      v.E(c.z(0));
    } else {
      v.i("MHD");
    }
  }

  public override void yh(JBe c) {
  }

  /// <summary>
  /// The calls run in a fixed order on the shared parser: reset, set delimiters, select the STX
  /// definition, feed the text, then finish with eU. The result is read through d.Y() only after
  /// that.
  /// </summary>
  private async System.Threading.Tasks.Task<JBe> S(JdP edifactDoc, string p) {
    if (!p.StartsWith("STX", System.StringComparison.Ordinal)) {
      throw new Jqo(1099, "Could not locate STX segment. Make sure the Encoding set matches the document encoding.");
    }

    Jwf s = i();
    d.R();
    d.o(s);
    d.eW(yf("STX"));
    await d.Y(edifactDoc, p);
    await d.eU();
    return d.Y();
  }


  /// <summary>
  /// STX gets four composite elements (STX1 to STX4) of two components each, then four simple
  /// elements (STX5 to STX8). BAT and EOB keep only their names, and END gets one element, END1.
  /// </summary>
  private void C(string p, JxN s) {
    s.S(p);
    s.lA(p);
    JJr t = null;

    if ("STX".Equals(p)) {
      s.S("STX1", false);
      t = s.lQ(0);
      t.g(1, 0, -1, false);
      t.g(3, 1, 1, false);

      s.S("STX2", false);
      t = s.lQ(1);
      t.g(3, 0, -1, true);
      t.g(3, 0, -1, true);

      s.S("STX3", false);
      t = s.lQ(2);
      t.g(3, 0, -1, false);
      t.g(3, 0, -1, true);

      s.S("STX4", false);
      t = s.lQ(3);
      t.g(5, 6, 6, false);
      t.g(6, 6, 6, true);

      s.S("STX5", 3, 0, -1, false);
      s.S("STX6", 3, 0, -1, true);
      s.S("STX7", 3, 0, -1, true);
      s.S("STX8", 3, 1, 1, true);
      return;
    }

    if (Jwq.w(p, "BAT")) {
      return;
    }
    
    if (Jwq.w(p, "EOB")) {
      return;
    }

    if (Jwq.w(p, "END")) {
      s.w("END1", 4, 1, 5);
    }
  }
}

}
