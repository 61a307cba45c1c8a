/*
 * Root node of type 6 with empty names and no field holder; it matches only the step "root".
 */
using System;

namespace alviVia {
  class Bdr : Bdv {
    public override String Jy() {
      return "";
    }

    public override String Je() {
      return "";
    }

    public override int Jl() {
      return 6;
    }

    public override Bgd JN() {
      return null;
    }

    public override bool xT(string s) {
      return "root".Equals(s);
    }
  }
}
