/*
 * Type 25 subpacket through BJr.Y, value kind 5 (bool), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeY : BJr{
  public BeY()
  {
    Y(25,5,false);
    E=3;
  }
}}
