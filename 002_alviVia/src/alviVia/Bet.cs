/*
 * Type 2 subpacket through BJr.Y, value kind 2 (time), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bet : BJr{
  public Bet()
  {
    Y(2,2,false);
    E=3;
  }
}}
