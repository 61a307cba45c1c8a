/*
 * Signature subpacket of type 21 holding a byte list, with each byte printed by name through
 * Jiu.mr.
 */
namespace alviVia
{
internal sealed class JKx : JKJ{
  public JKx(){  n(21,4,false); R=3;}
  public override string ToString(){
    base.ToString();
    byte[] algorithms=F(); 
    for(int index=0;index<P();index++){ b.j(", "); b.j(Jiu.mr(algorithms[index])); }
    return b.F();
  }
}
}
