/*
 * Type 26 subpacket through BJr.Y, value kind 1 (string), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Beq : BJr{
  public Beq()
  {
    Y(26,1,false);
    E=3;
  }
}}
