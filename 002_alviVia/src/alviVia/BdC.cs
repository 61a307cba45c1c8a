using System;

namespace alviVia {
  class BdC : Bgw {
    public BdC(Object h, Object p) : base(h, p) {
      xI(1);
    }
  }
}
