/*
 * Type 10 subpacket through BJr.Y, value kind 4 (bytes), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Beh : BJr{
  public Beh()
  {
    Y(10,4,false);
    E=3;
  }
}}
