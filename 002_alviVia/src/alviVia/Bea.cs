/*
 * Type 28 subpacket through BJr.Y, value kind 1 (string), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bea : BJr{
  public Bea()
  {
    Y(28,1,false);
    E=3;
  }
}}
