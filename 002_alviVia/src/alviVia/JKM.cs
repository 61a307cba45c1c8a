/*
 * Signature subpacket of type 20: 4 bytes of flags, then 2-byte lengths for name and value, then
 * the name and value text. lZ encodes both strings first so their byte lengths can be written
 * ahead of them. Ns reads in the same order and uses those lengths to split the name from the
 * value.
 */
namespace alviVia
{
internal sealed class JKM : JNN{
  private int flags;
  private JoP name= new JoP();
  private JoP value= new JoP();
  /** Constructor **/
  public JKM(){
    t(20,false);
    flags=0;
  }
  public int u(){P();return flags;}   
  public string Y(){P();return name.F();}  
  public string D(){P(); return value.F();}  
  protected internal override void lZ(JoP output){
    JoP nameData=new JoP();
    JoP valueData=new JoP();
    JNN.M(nameData, name.F());
    JNN.M(valueData, value.F());

    JNN.E(output,flags,4);
    JNN.E(output, nameData.L(),2);
    JNN.E(output, valueData.L(),2);
    output.B(nameData.t(),nameData.L());
    output.B(valueData.t(), valueData.L()); 
  }
  protected internal override void Ns(){ 
    flags=w(4);
    int nameLength=w(2);
    int valueLength=w(2);

    name.H();
    D(name,nameLength);
    value.H();
    D(value, valueLength);
  }
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tFlags: ");  b.L(u());
    b.j("\r\n\t\t\tName: ");  b.j(Y());
    b.j("\r\n\t\t\tValue: ");  b.j(D());
    return b.F(); 
  }
}  
}
