/*
 * Subpacket type 31 holding a public-key algorithm byte, a hash algorithm byte and hash bytes. fW
 * reads the two bytes and then fills hash through a(hash,-1); xs writes the three fields back in
 * the same order. ToString names both algorithms through BBJ.HH and BBJ.HD and prints the hash
 * bytes.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeB : BJx{
  private int publicKeyAlgorithm;
  private int hashAlgorithm;
  private edM hash=new edM();
  public BeB()
  {
    n(31,false);
    publicKeyAlgorithm=0;
    hashAlgorithm=0;
  }
  public int k()
  {
    M();
    return publicKeyAlgorithm;
  }
  public int g()
  {
    M();
    return hashAlgorithm;
  }
  public byte[] R()
  {
    M();
    return hash.Y();
  }
  public int q()
  {
    M();
    return hash.n();
  }
  protected internal override void xs(edM output)
  {
    BJx.w(output,publicKeyAlgorithm,1);
    BJx.w(output,hashAlgorithm,1);
    output.i(hash.Y(),hash.n());
  }
  protected internal override void fW()
  {
    publicKeyAlgorithm=H(1);
    hashAlgorithm=H(1);
    hash.k();
    a(hash,-1);
  }
  public override string ToString()
  {
    base.ToString();
    base.v.M("\r\n\t\t\tPublic-key Algorithm: ");
    base.v.M(BBJ.HH(k()));
    base.v.M("\r\n\t\t\tHash Algorithm: ");
    base.v.M(BBJ.HD(g()));
    base.v.M("\r\n\t\t\tHash: ");
    BBJ.g(R(),q(),base.v);
    return base.v.j();
  }
}}
