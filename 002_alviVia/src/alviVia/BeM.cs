/*
 * Subpacket type 33 holding a version byte, default 4, and a fingerprint in its own buffer. Its
 * xs, fW and ToString replace BJr's handling of the body with these two fields. xs writes
 * version&0xff, so only the low 8 bits go out; for example, 260 writes 4.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeM : BJr{
  private int version;
  private edM fingerprint=new edM();
  public BeM()
  {
    Y(33,4,false);
    version=4;
    E=3;
  }
  public byte[] L()
  {
    return fingerprint.Y();
  }
  public int M()
  {
    return fingerprint.n();
  }
  protected internal override void xs(edM output)
  {
    output.aM((char)(version&0xff));
    output.i(fingerprint.Y(),fingerprint.n());
  }
  protected internal override void fW()
  {
    version=H(1);
    fingerprint.k();
    a(fingerprint,-1);
  }
  public override string ToString()
  {
    base.ToString();
    base.v.M("\r\n\t\t\tVersion: ");
    base.v.S(version);
    base.v.M("\r\n\t\t\tIssuer Fingerprint: ");
    BBJ.g(L(),M(),base.v);
    return base.v.j();
  }
}}
