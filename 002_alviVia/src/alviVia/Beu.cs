/*
 * Type 23 subpacket through BJr.Y, value kind 4 (bytes), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Beu : BJr{
  public Beu()
  {
    Y(23,4,false);
    E=3;
  }
}}
