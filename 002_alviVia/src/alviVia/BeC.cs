/*
 * Type 16 subpacket through BJr.Y, value kind 3 (key ID), indented three tabs.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeC : BJr{
  public BeC()
  {
    Y(16,3,false);
    E=3;
  }
}}
