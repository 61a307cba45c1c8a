/*
 * Holds one indexed entry with seven public fields that the constructor fills, and gives it value
 * equality. Equals and GetHashCode use the same seven fields, so equal objects hash alike. Mu is
 * event data with an int and a bool that callers set after construction.
 */
using System;
using System.ComponentModel;

using nsoftware.IPWorksEDI;

namespace alviVia {
  internal sealed class MC {
    public int I;
    public string v;
    public string J;
    public bool P;
    public string y;
    public string f;
    public string g;
    public MC(int aIndex, string aName, string aDescription, bool aMandatoryGroup, string aModel, string aProductFamily, string aSerialNumber) {
      I = aIndex;
      v = aName;
      J = aDescription;
      P = aMandatoryGroup;
      y = aModel;
      f = aProductFamily;
      g = aSerialNumber;
    }

    /// <summary>
    /// v and P are left out of the summary.
    /// </summary>
    public override string ToString() {
      return I.ToString() + ": " + y + "(" + f + ", s/n: " + g + ", " + J + ")";
    }
    public override bool Equals (object ais) {
      // `as` yields null for a non-MC argument, so Equals returns false instead of throwing.
      MC o = ais as MC;

      if (o == null) return false;
      else return (I == o.I &&
        v == o.v &&
        J == o.J &&
        P == o.P &&
        y == o.y &&
        f == o.f &&
        g == o.g);
    }
    public override int GetHashCode() {
      // The seven field hashes are combined with XOR. Every string field must be non-null here.
      return I.GetHashCode() ^
        v.GetHashCode() ^
        J.GetHashCode() ^
        P.GetHashCode() ^
        y.GetHashCode() ^
        f.GetHashCode() ^
        g.GetHashCode();
    }
  }


  internal sealed class Mu : System.EventArgs {
    public int I;
    public bool P;

    public Mu() {}
  }
}
