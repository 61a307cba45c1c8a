/*
 * Bgt variant that passes 2 to S when built and again after JW, so this value is set after the
 * base reset has run.
 */
using alviVia;
using System;

namespace alviVia {
    internal sealed class Bxt : Bgt {

        public Bxt(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
            base(docBag, outBag) {
            S(2);
        }
        public override void JW() {
            base.JW();
            S(2);
        }
    }
}
