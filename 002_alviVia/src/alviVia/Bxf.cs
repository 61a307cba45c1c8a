/*
 * Bgt variant that passes 1 to S when built, and again after JW because the base reset runs first.
 */
using alviVia;
using System;

namespace alviVia
{
    internal sealed class Bxf : Bgt {

        public Bxf(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
            base(docBag, outBag) {
            S(1);
        }
        public override void JW() {
            base.JW();
            S(1);
        }
    }
}
