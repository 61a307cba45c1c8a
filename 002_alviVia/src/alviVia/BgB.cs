/*
 * Node of type 2 named by its constructor string. Its field holder is the JN of its first child,
 * which is cast to Bge, or null when it has no children.
 */
using System;

namespace alviVia {
  class BgB : Bdv {

      public string k = "";

    public BgB(string c) {
      k = c;
    }

    public override String Jy() {
      return k;
    }

    public override String Je() {
      return "";
    }

    public override int Jl() {
      return 2;
    }

    public override Bgd Jm() {
      Bge ad = (Bge)this.JK();
      return (ad != null) ? ad.JN() : null;
    }
  }
}
