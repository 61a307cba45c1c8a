/*
 * Holds a signature subpacket of type 12 made of a class byte, an algorithm byte and a
 * fingerprint. lZ writes them in that order and Ns reads them back, taking exactly 20 bytes of
 * fingerprint.
 */
namespace alviVia
{
internal sealed class JKB : JNN{
  private int keyClass;
  private int algorithm;
  private JoP fingerprint=new JoP();

  public JKB(){
    t(12,false);
    keyClass=0;
    algorithm=0;
  }

  public int B(){ P(); return keyClass; }
  public void n(int value){
    // Only a real change calls base.B(), so setting the same class twice leaves the subpacket
    // untouched.
    if(keyClass!=value){keyClass=value; base.B();}
  }
  /// <summary>
  /// true stores class 64 and false stores 128.
  /// </summary>
  public void S(bool value){ n(value?64:128);  }

  public int o(){P(); return algorithm; }

  public byte[] V(){P(); return fingerprint.t(); }
  public int j(){P(); return fingerprint.L(); }
  public void P(byte[] value,int length){fingerprint.V(value,length); base.B();}

  protected internal override void lZ(JoP output){
    JNN.E(output,keyClass,1);  
    JNN.E(output,algorithm,1);  
    output.B(fingerprint.t(),fingerprint.L());
  }
  protected internal override void Ns(){ 
    keyClass=w(1);
    algorithm=w(1);
    fingerprint.H();
    H(fingerprint,20);
  } 
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tClass: ");  b.L(B());
    b.j("\r\n\t\t\tPublic-key Algorithm: "); b.j(Jiu.mQ(o()));
    b.j("\r\n\t\t\tFingerprint: ");  Jiu.i(V(),j(),b);
    return b.F(); 
  }
}  
}
