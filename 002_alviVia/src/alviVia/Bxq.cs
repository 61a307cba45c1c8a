/*
 * Bgi variant whose constructor only passes 0 to xI.
 */
using System;

namespace alviVia
{
    internal sealed class Bxq : Bgi {

        public Bxq(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
            base(docBag, outBag) {
            xI(0);
        }
    }
}
