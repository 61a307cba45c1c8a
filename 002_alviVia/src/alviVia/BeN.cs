/*
 * Type 7 subpacket through BJr.Y, value kind 5 (bool), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeN : BJr{
  public BeN()
  {
    Y(7,5,false);
    E=3;
  }
}}
