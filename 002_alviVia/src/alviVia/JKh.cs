/*
 * Signature subpacket of type 6 holding a string, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKh : JKJ{
  public JKh(){ n(6,1, false);R=3; }
}
}
