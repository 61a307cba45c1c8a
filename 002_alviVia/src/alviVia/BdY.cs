using System;

namespace alviVia {
  class BdY : Bgi {
    public BdY(Object h, Object p) : base(h, p) {
      xI(1);
    }
  }
}
