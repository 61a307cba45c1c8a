/*
 * Signature subpacket of type 3 holding a time in seconds, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKN : JKJ{
  public JKN(){n(3,6,false);R=3; } 
}
}
