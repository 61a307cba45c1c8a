/*
 * Type 4 subpacket through BJr.Y, value kind 5 (bool), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeL : BJr{
  public BeL()
  {
    Y(4,5,false);
    E=3;
  }
}}
