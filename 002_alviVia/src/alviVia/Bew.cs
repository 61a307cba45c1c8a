/*
 * Type 11 subpacket holding bytes; ToString appends each byte's name from BBJ.HW, separated by
 * commas.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bew : BJr{
  public Bew()
  {
    Y(11,4,false);
    E=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] algorithms=B();
    for (int i=0;i<n();i++)
    {
      v.M(", ");
      v.M(BBJ.HW(algorithms[i]));
    }
    return v.j();
  }
}}
