/*
 * Signature subpacket of type 32 holding raw bytes, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKf : JKJ{
  public JKf(){ n(32,4,false);R=3; } 
}
}
