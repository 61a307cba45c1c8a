/*
 * Subpacket type 29 with a one-byte code, starting at 0, and a reason text. fW reads the code,
 * then the reason through F(reason,-1); xs writes the code, then the reason through BJx.M.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class Bee : BJx{
  private int code;
  private edM reason=new edM();
  public Bee()
  {
    n(29,false);
    code=0;
  }
  public int j()
  {
    M();
    return code;
  }
  public string Y()
  {
    M();
    return reason.j();
  }
  protected internal override void xs(edM output)
  {
    BJx.w(output,code,1);
    BJx.M(output,reason.j());
  }
  protected internal override void fW()
  {
    code=H(1);
    reason.k();
    F(reason,-1);
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n\t\t\tCode: ");
    v.S(j());
    v.M("\r\n\t\t\tReason: ");
    v.M(Y());
    return v.j();
  }
}}
