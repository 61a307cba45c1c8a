/*
 * Signature subpacket of type 11 holding a byte list, with each byte printed by name through
 * Jiu.mW.
 */
namespace alviVia
{
internal sealed class JKt : JKJ{
  public JKt(){ n(11,4,false); R=3;}
  public override string ToString(){
    base.ToString();
    byte[] algorithms=F(); 
    for(int index=0;index<P();index++){ b.j(", "); b.j(Jiu.mW(algorithms[index])); }
    return b.F();
  }
}
}
