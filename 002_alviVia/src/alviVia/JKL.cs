/*
 * Signature subpacket of type 22 holding a byte list, with each byte printed by name through
 * Jiu.mS after the base text.
 */
namespace alviVia
{
internal sealed class JKL : JKJ{
  public JKL(){  n(22,4,false); R=3;}
  public override string ToString(){
    base.ToString();
    byte[] algorithms=F(); 
    for(int index=0;index<P();index++){ b.j(", "); b.j(Jiu.mS(algorithms[index])); }
    return b.F();
  }
}
}
