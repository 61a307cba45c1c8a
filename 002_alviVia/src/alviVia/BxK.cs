/*
 * Bgt variant that passes 3 to S when built and again after every JW reset.
 */
using System;

namespace alviVia {
  internal sealed class BxK : Bgt {

    public BxK(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
      base(docBag, outBag) {
        S(3);
    }
    public override void JW() {
        base.JW();
        S(3);
    }
  }
}
