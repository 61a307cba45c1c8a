/*
 * Signature subpacket of type 10 holding raw bytes, printed at tab depth 3.
 */
namespace alviVia
{
internal sealed class JKu : JKJ{
  public JKu(){ n(10,4,false); R=3;}
}
}
