using System;
using System.ComponentModel;

using nsoftware.IPWorksEDI;

namespace alviVia {
  internal sealed class MC {
    public int Index;
    public string Name;
    public string Description;
    public bool MandatoryGroup;
    public string Model;
    public string ProductFamily;
    public string SerialNumber;
    public MC(int aIndex, string aName, string aDescription, bool aMandatoryGroup, string aModel, string aProductFamily, string aSerialNumber) {
      Index = aIndex;
      Name = aName;
      Description = aDescription;
      MandatoryGroup = aMandatoryGroup;
      Model = aModel;
      ProductFamily = aProductFamily;
      SerialNumber = aSerialNumber;
    }

    /// <summary>
    /// Name and MandatoryGroup are left out of the summary.
    /// </summary>
    public override string ToString() {
      return Index.ToString() + ": " + Model + "(" + ProductFamily + ", s/n: " + SerialNumber + ", " + Description + ")";
    }
    /// <summary>
    /// Strings compare by value, and every field must match. A null argument or one of another type
    /// gives false.
    /// </summary>
    public override bool Equals (object ais) {
      MC o = ais as MC;

      if (o == null) return false;
      else return (Index == o.Index &&
        Name == o.Name &&
        Description == o.Description &&
        MandatoryGroup == o.MandatoryGroup &&
        Model == o.Model &&
        ProductFamily == o.ProductFamily &&
        SerialNumber == o.SerialNumber);
    }
    /// <summary>
    /// Every string field must be non-null here, since each one's GetHashCode is called directly.
    /// Any field added to Equals belongs in this XOR too, so equal entries keep equal hashes.
    /// </summary>
    public override int GetHashCode() {
      return Index.GetHashCode() ^
        Name.GetHashCode() ^
        Description.GetHashCode() ^
        MandatoryGroup.GetHashCode() ^
        Model.GetHashCode() ^
        ProductFamily.GetHashCode() ^
        SerialNumber.GetHashCode();
    }
  }


  /// <summary>
  /// Reports an update only by position and group flag.
  /// </summary>
  internal sealed class Mu : System.EventArgs {
    public int Index;
    public bool MandatoryGroup;

    public Mu() {}
  }
}
