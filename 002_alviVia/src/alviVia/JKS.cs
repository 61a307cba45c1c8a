/*
 * Signature subpacket of type 7 holding a boolean, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKS : JKJ{
  public JKS(){ n(7,5,false);R=3; } 
}
}
