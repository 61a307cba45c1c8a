using System;
using System.Text;

namespace alviVia
{
  internal sealed class Bgg : ede
  {
    public Bgg(int min, int max)
    {
      this.minLength = 0;
      this.maxLength = -1;
      if (min > 0) this.minLength = min;
      // maxLength stays -1, meaning no upper limit, unless max is positive and at least min; a
      // negative min becomes 0.
      if (max >= min && max > 0) this.maxLength = max;
	}
    public bool n()
    {
      // True only for the plain xs:string type with no limits, so no named restriction type is
      // needed.
      return (baseType.Equals("xs:string")
        && this.minLength == 0 && this.maxLength == -1);
    }

    public string i()
    { 
      // The name holds both limits; for example min 2 and max 10 give String_2_10_Type, and no
      // upper limit gives String_0_-1_Type.
      return "String_" + this.minLength.ToString() + "_" + this.maxLength.ToString() + "_Type";
    }

    /// <summary>
    /// Saves this object to the output StringBuilder object.
    /// </summary>
    /// <param name="bufferSpace">Buffer the type definition is written to.</param>
    /// <param name="prefix">String with which to prepend all lines.</param>
    public void E(System.Text.StringBuilder bufferSpace, string prefix)
    {
      bufferSpace.Append(prefix + "<xs:simpleType name=\"" + this.i() + "\">\r\n");
      bufferSpace.Append(prefix + "  <xs:restriction base=\"" + this.baseType + "\">\r\n");
      // Length facets are written only when there is a positive min or max, so a type with no limit emits
      // a bare restriction.
      if (this.minLength > 0 || (this.maxLength >= this.minLength && this.maxLength > 0))
      {
        bufferSpace.Append(prefix + "    <xs:minLength value=\"" + this.minLength.ToString() + "\"/>\r\n");
        if (this.maxLength >= this.minLength && this.maxLength > 0)
          bufferSpace.Append(prefix + "    <xs:maxLength value=\"" + this.maxLength.ToString() + "\"/>\r\n");
      }
      bufferSpace.Append(prefix + "  </xs:restriction>\r\n");
      bufferSpace.Append(prefix + "</xs:simpleType>\r\n");
    }

    public bool M(Bgg otherTempRef)
    {
      // Two types are equal only when both limits and the base type match, which lets the same
      // type be written once.
      return (this.minLength == otherTempRef.minLength
        && this.maxLength == otherTempRef.maxLength
        && baseType.Equals(otherTempRef.baseType));
    }
	
    private int minLength = 0;
    private int maxLength = -1;
    private string baseType = "xs:string";
  }
} //alviVia
