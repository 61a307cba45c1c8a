/*
 * A Jth node that stores three strings, read by D, H and i, and serialises them with its name into
 * a "ts" object through ec. The t method resolves a slash-separated path through the child tree
 * with the recursive helper n. It returns a result only when the node found reports kind 1, and
 * casts it to JxN.
 */
namespace alviVia {
internal sealed class JxS : Jth {

  private string M = "";
  private string G= "";
  private string g= "";

  public JxS() : base() {
    this.n(0);
  }

  /// <summary>
  /// Joins G and g with a hyphen; G "A" and g "B" give "A-B".
  /// </summary>
  public string R() {
    return G + "-" + g;
  }

  public string i() {
    return g;
  }

  public void j(string c) {
    g = c;
  }

  public string H() {
    return this.M;
  }

  public void Y(string c) {
    this.M = c;
  }

  public string D() {
    return G;
  }

  public void w(string c) {
    G = c;
  }

  public JxN t(string c) {
    Jth a = n(this, c);
    if (a != null && a.n() == 1) {
      return(JxN) (object) a;
    }
    return null;
  }

  public oB w() {
    oB a;
    a = new oB(null, new object());
    a.ik(true);
    a.B(ec());
    return a;
  }

  public override oJ ec() {
    Joi a;
    oJ c;

    a = new Joi();
    a.Add(JPi.X("name", S()));
    a.Add(JPi.X("docType", this.i()));
    a.Add(JPi.X("specName", this.H()));
    a.Add(JPi.X("version", this.D()));
    c = JPi.n("ts", a, "");
    nS(c);
    return c;
  }

  private static string u(string c) {
    if (c.StartsWith("/", System.StringComparison.Ordinal)) {
      return JqY.KW(c, 1);
    }
    return c;
  }

  /// <summary>
  /// Resolves one path step at a time. "/A/B" loses its leading slash, matches a child named "A"
  /// and then recurses into it with "B". A child is matched by S() first; es() is tried only when
  /// no S() match exists. A step that matches nothing makes the whole lookup null.
  /// </summary>
  private static Jth n(Jth a, string c) {
    c = u(c);

    string c1 = c;
    int i = c.IndexOf('/');
    if (i > 0) {
      c1 = JqY.UO(c1, 0, i);
      c = JqY.KW(c, i + 1);
    } else {
      c = null;
    }
    Jth c0 = null;
    for (int c2 = 0; c2 < a.Y(); c2++) {
      c0 = a.Y(c2);
      if (c1.Equals(c0.S())) {
        break;
      }
      c0 = null;
    }
    if (c0 == null) {
      for (int j = 0; j < a.Y(); j++) {
        c0 = a.Y(j);
        if (c1.Equals(c0.es())) {
          break;
        }
        c0 = null;
      }
    }
    if (c0 == null) {
      return null;
    }
    if (c == null) {
      return c0;
    }
    return n(c0, c);
  }
}

}
