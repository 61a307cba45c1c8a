/*
 * Node of type 3 named "IX"; its alternate name and its field holder both come from the wrapped
 * Bgd, dt.
 */
using System;

namespace alviVia {
  class Bdz : Bdv {
    Bgd dt;
    public Bdz(Bgd d) {
      dt = d;
    }

    public override String Jy() {
      return "IX";
    }

    public override String Je() {
      return dt.S();
    }

    public override int Jl() {
      return 3;
    }

    public override Bgd JN() {
      return dt;
    }

    public override Bgd Jm() {
      return dt;
    }
  }
}
