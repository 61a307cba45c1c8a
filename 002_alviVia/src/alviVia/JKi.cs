/*
 * Signature subpacket of type 2 holding the creation time that JKP stamps and reads back.
 */
namespace alviVia
{
internal sealed class JKi : JKJ{
  public JKi(){ n(2,2,false);R=3;}
}
}
