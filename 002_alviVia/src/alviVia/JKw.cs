/*
 * Signature subpacket of type 29: a one-byte code followed by a reason string that runs to the end
 * of the body.
 */
namespace alviVia
{
internal sealed class JKw : JNN{
  private int code;
  private JoP reason= new JoP();
  /** Constructor **/
  public JKw(){t(29,false);code=0;} 
  public int X(){P();return code;}   
  public void j(int value){if(code!=value){code=value;B();}}
  public string w(){P(); return reason.F();}  
  public void Y(string value){
    // base.B() is reached only when reason.z(value) is false, the same guard-then-mark pattern j
    // uses for code.
    if(!reason.z(value)){reason.M(value);base.B();}
  }
  protected internal override void lZ(JoP output){
    JNN.E(output,code,1);
    JNN.M(output,reason.F()); 
  }
  protected internal override void Ns(){ 
    code=w(1);
    reason.H();
    D(reason,-1);
  }
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tCode: ");  b.L(X());
    b.j("\r\n\t\t\tReason: ");  b.j(w());
    return b.F(); 
  }
}  
}
