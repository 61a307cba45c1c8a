/*
 * Type 3 subpacket through BJr.Y, value kind 6 (time in seconds), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bex : BJr{
  public Bex()
  {
    Y(3,6,false);
    E=3;
  }
}}
