/*
 * Bgi variant whose constructor only passes 4 to xI.
 */
using System;

namespace alviVia {
	internal sealed class BxS : Bgi
	{
    public BxS(Object /* Hashtable */ docBag, Object /* Hashtable */ outBag) :
    base(docBag, outBag) {
      xI(4);      
    }
	}
}
