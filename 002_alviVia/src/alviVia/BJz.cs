/*
 * Subpacket type 5 with two one-byte fields, level and amount, both starting at 0. fW reads them
 * in that order and xs writes them in the same order.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BJz : BJx{
  private int level;
  private int amount;
  public BJz()
  {
    n(5,false);
    level=0;
    amount=0;
  }
  public int P()
  {
    M();
    return level;
  }
  public int B()
  {
    M();
    return amount;
  }
  protected internal override void xs(edM output)
  {
    BJx.w(output,level,1);
    BJx.w(output,amount,1);
  }
  protected internal override void fW()
  {
    level=H(1);
    amount=H(1);
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n\t\t\tLevel: ");
    v.S(P());
    v.M("\r\n\t\t\tAmount: ");
    v.S(B());
    return v.j();
  }
}}
