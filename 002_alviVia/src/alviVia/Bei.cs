/*
 * Type 6 subpacket through BJr.Y, value kind 1 (string), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bei : BJr{
  public Bei()
  {
    Y(6,1,false);
    E=3;
  }
}}
