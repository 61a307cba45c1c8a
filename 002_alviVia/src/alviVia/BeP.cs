/*
 * Subpacket type 12 with a class byte, a public-key algorithm byte and a fingerprint. fW reads the
 * two bytes, then passes 20 as the fingerprint length to a(); xs writes the class, the algorithm
 * and the whole fingerprint buffer in that order. ToString names the algorithm through BBJ.HH.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeP : BJx{
  private int signatureClass;
  private int algorithm;
  private edM fingerprint=new edM();
  public BeP()
  {
    n(12,false);
    signatureClass=0;
    algorithm=0;
  }
  public int k()
  {
    M();
    return signatureClass;
  }
  public int P()
  {
    M();
    return algorithm;
  }
  public byte[] a()
  {
    M();
    return fingerprint.Y();
  }
  public int D()
  {
    M();
    return fingerprint.n();
  }
  protected internal override void xs(edM output)
  {
    BJx.w(output,signatureClass,1);
    BJx.w(output,algorithm,1);
    output.i(fingerprint.Y(),fingerprint.n());
  }
  protected internal override void fW()
  {
    signatureClass=H(1);
    algorithm=H(1);
    fingerprint.k();
    a(fingerprint,20);
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n\t\t\tClass: ");
    v.S(k());
    v.M("\r\n\t\t\tPublic-key Algorithm: ");
    v.M(BBJ.HH(P()));
    v.M("\r\n\t\t\tFingerprint: ");
    BBJ.g(a(),D(),v);
    return v.j();
  }
}}
