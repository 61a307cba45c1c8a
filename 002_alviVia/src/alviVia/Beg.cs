/*
 * Type 22 subpacket holding bytes; ToString appends each byte's name from BBJ.Hg, separated by
 * commas.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Beg : BJr{
  public Beg()
  {
    Y(22,4,false);
    E=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] algorithms=B();
    for (int i=0;i<n();i++)
    {
      v.M(", ");
      v.M(BBJ.Hg(algorithms[i]));
    }
    return v.j();
  }
}}
