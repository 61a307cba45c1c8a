/*
 * Wraps a dv value f that can be exported as PKCS8-encoded text through k. k returns an empty
 * string when R() holds, that is when neither f.M() nor f.t() is true. Otherwise E copies f into a
 * KC, into dki with tag 4 when nO() holds or into W with tag 3 otherwise. It then writes the Na.gK
 * output into the reused buffer v.
 */
namespace alviVia {
using System.Security.Cryptography;

internal sealed class Jxq : Jqr {
  private dv f = new dv();
  private JoP v = new JoP();
  private JoP t = new JoP();

  public Jxq() {
  }

  public void B(int a) {
    f.I = a;
  }

  public string k() {
    if (R())
      return "";

    // The buffer v is reused across calls, so it is cleared first, as g also does.
    v.H();
    E(false, v);

    return v.F();
  }
  
  public void n(dv a, bool c) {
    f.E(a, c);
  }

  public void i(ref dv a, bool c) {
    a.E(f, c);
  }

  public void g() {
    f.n();
    v.H();
    t.H();
    B(0);
  }

  public bool R() {
    return !f.M() && !f.t();
  }

  public bool q() {
    return !f.t();
  }

  public bool C() {
    return f.nO();
  }

  public void o(Jxq a) {
    f.E(a.f, false);
  }

  private void E (bool f, JoP a) {
    KC c = new KC();
    if (C()) {
      c.dki.E(this.f, f);
      c.dkh = 4;
    } else {
      c.W.E(this.f, f);
      c.dkh = 3;
    }
    a.M(Na.gK(c, "PKCS8"));
  }

  /// <summary>
  /// MemberwiseClone copies references only, so a clone shares f, v and t with the original.
  /// </summary>
  public override object Clone() {
    return this.MemberwiseClone();
  }
}

}
