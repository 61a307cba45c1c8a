/*
 * Type 24 subpacket through BJr.Y, value kind 1 (string), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bef : BJr{
  public Bef()
  {
    Y(24,1,false);
    E=3;
  }
}}
