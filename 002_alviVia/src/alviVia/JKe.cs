/*
 * Signature subpacket of type 5 holding a level byte and an amount byte, in that order.
 */
namespace alviVia
{
internal sealed class JKe : JNN{
  private int level=0;
  private int amount=0;
  public JKe(){t(5,false);}  
  /// <summary>
  /// Hides the base P(), so base.P() is named explicitly to avoid calling itself.
  /// </summary>
  public int P(){base.P();return level;}  
  public int B(){P();return amount;}  
  protected internal override void lZ(JoP output){ 
    JNN.E(output,level,1);
    JNN.E(output,amount,1);
  }  
  protected internal override void Ns(){ 
    level=w(1);
    amount=w(1);
  } 
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tLevel: ");  b.L(P());
    b.j("\r\n\t\t\tAmount: "); b.L(B());
    return b.F(); 
  }
}  
  
}
