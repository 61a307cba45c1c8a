/*
 * Type 32 subpacket through BJr.Y, value kind 4 (bytes), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeS : BJr{
  public BeS()
  {
    Y(32,4,false);
    E=3;
  }
}}
