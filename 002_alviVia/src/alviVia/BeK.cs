/*
 * Type 9 subpacket through BJr.Y, value kind 6 (time in seconds), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeK : BJr{
  public BeK()
  {
    Y(9,6,false);
    E=3;
  }
}}
