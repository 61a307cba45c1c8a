/*
 * Type 21 subpacket holding bytes; ToString appends each byte's name from BBJ.HD, separated by
 * commas.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bed : BJr{
  public Bed()
  {
    Y(21,4,false);
    E=3;
  }
  public override string ToString()
  {
    base.ToString();
    byte[] algorithms=B();
    for (int i=0;i<n();i++)
    {
      v.M(", ");
      v.M(BBJ.HD(algorithms[i]));
    }
    return v.j();
  }
}}
