/*
 * Subclasses Bgx, forwarding both constructor arguments and then calling xI(1).
 */
using System;

namespace alviVia {
  class Bdf: Bgx {
    public Bdf(Object h, Object p) : base(h, p) {
      xI(1);
    }
  }
}
