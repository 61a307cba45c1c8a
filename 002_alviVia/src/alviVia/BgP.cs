/*
 * Two node types that wrap a Bgd: BgP is type 4, named "FG", and BgJ is type 5, named "TX". Both
 * take their alternate name from the Bgd's S() and return the Bgd from both JN and Jm.
 */
using System;

namespace alviVia {
  class BgP : Bdv {
    Bgd gp = null;

    public BgP(Bgd g) {
      gp = g;
    }

    public override String Jy() {
      return "FG";
    }

    public override String Je() {
      return gp.S();
    }

    public override int Jl() {
      return 4;
    }

    public override Bgd JN() {
      return gp;
    }

    public override Bgd Jm() {
      return gp;
    }
  }

  class BgJ : Bdv {
    Bgd gp = null;
    public BgJ(Bgd g) {
      gp = g;
    }

    public override String Jy() {
      return "TX";
    }

    public override String Je() {
      return gp.S();
    }

    public override int Jl() {
      return 5;
    }

    public override Bgd JN() {
      return gp;
    }

    public override Bgd Jm() {
      return gp;
    }
  }
}
