/*
 * Bgw variant whose constructor only passes 3 to xI.
 */
using System;

namespace alviVia {
    internal sealed class Bxg : Bgw {
        public Bxg(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
            base(docBag, outBag) {
            xI(3);
        }
    }
}
