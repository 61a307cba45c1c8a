/*
 * Bgx variant whose constructor only passes 3 to xI.
 */
using System;

namespace alviVia {
    internal sealed class Bxx : Bgx {
        public Bxx(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
            base(docBag, outBag) {
            xI(3);
        }
    }
}
