/*
 * Signature subpacket of type 4 holding a boolean, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKK : JKJ{
  public JKK(){ n(4,5,false);R=3; }
}
}
