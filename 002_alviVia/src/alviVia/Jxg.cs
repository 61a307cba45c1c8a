/*
 * Holds a string and a list, returned by w and g.
 */
namespace alviVia {
  internal sealed class Jxg : Jqr {
    public string v = "";
    public Joi jpy = new Joi();

    public Jxg() {
    }

    public Jxg(string s) {
      this.v = s;
    }

    public string w() {
      return this.v;
    }

    public Joi g() {
      return this.jpy;
    }

  }
}
