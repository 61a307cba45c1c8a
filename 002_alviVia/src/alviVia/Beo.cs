/*
 * Type 27 subpacket through BJr.Y, value kind 4 (bytes), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Beo : BJr{
  public Beo()
  {
    Y(27,4,false);
    E=3;
  }
}}
