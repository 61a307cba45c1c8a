/*
 * Signature subpacket of type 9 holding a time in seconds, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKC : JKJ{
  public JKC(){ n(9,6,false);R=3; } 
}
}
