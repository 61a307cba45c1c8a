/*
 * Type 30 subpacket through BJr.Y, value kind 4 (bytes), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bev : BJr{
  public Bev()
  {
    Y(30,4,false);
    E=3;
  }
}}
