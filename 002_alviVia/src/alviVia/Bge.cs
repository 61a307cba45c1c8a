/*
 * Node of type 1 whose names come from the wrapped Bgd's t() and S(); the same Bgd is its field
 * holder.
 */
using System;

namespace alviVia {
  class Bge : Bda {

    private Bgd docTrans;

    public Bge(Bgd d) {
      docTrans = d;
    }

    public override String Jy() {
      return docTrans.t();
    }

    public override String Je() {
      return docTrans.S();
    }

    public override int Jl() {
      return 1;
    }

    public override Bgd JN() {
      return docTrans;
    }

    public override Bgd Jm() {
      return docTrans;
    }
  }
}
