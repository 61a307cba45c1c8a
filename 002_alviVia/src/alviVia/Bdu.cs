/*
 * Subclasses Bgt, calling S(0) on construction and again after the base JW.
 */
using System;

namespace alviVia {
  class Bdu: Bgt {
    public Bdu(Object h, Object p) : base(h, p) {
      S(0);
    }
    public override void JW() {
      base.JW();
      S(0);
    }
  }
}
