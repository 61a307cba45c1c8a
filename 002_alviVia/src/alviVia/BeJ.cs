/*
 * Subpacket type 20 with 4-byte flags, a name and a value. The wire form puts both 2-byte lengths
 * before either string: flags, name length, value length, name, value. fW reads in that order; xs
 * first encodes each string into its own buffer so both lengths are known before anything is
 * written.
 */
using nsoftware.IPWorksEDI;
namespace alviVia{
internal sealed class BeJ : BJx{
  private int flags;
  private edM name=new edM();
  private edM value=new edM();
  public BeJ()
  {
    n(20,false);
    flags=0;
  }
  public int X()
  {
    M();
    return flags;
  }
  public string P()
  {
    M();
    return name.j();
  }
  public string j()
  {
    M();
    return value.j();
  }
  protected internal override void xs(edM output)
  {
    edM nameData=new edM();
    edM valueData=new edM();
    BJx.M(nameData,name.j());
    BJx.M(valueData,value.j());
    BJx.w(output,flags,4);
    BJx.w(output,nameData.n(),2);
    BJx.w(output,valueData.n(),2);
    output.i(nameData.Y(),nameData.n());
    output.i(valueData.Y(),valueData.n());
  }
  protected internal override void fW()
  {
    flags=H(4);
    int nameLength=H(2);
    int valueLength=H(2);
    name.k();
    F(name,nameLength);
    value.k();
    F(value,valueLength);
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n\t\t\tFlags: ");
    v.S(X());
    v.M("\r\n\t\t\tName: ");
    v.M(P());
    v.M("\r\n\t\t\tValue: ");
    v.M(j());
    return v.j();
  }
}}
