/*
 * Signature subpacket of type 31 made of a public-key algorithm byte, a hash algorithm byte and
 * the hash bytes. lZ writes the hash without a length of its own, so Ns takes it from whatever
 * follows the two algorithm bytes.
 */
namespace alviVia
{
internal sealed class JKd : JNN{
  private int publicKeyAlgorithm,hashAlgorithm;
  private JoP hash= new JoP();

  public JKd(){
    t(31,false); 
    publicKeyAlgorithm=0;
    hashAlgorithm=0;
  }

  public int L(){ P(); return publicKeyAlgorithm; }
  public int V(){ P(); return hashAlgorithm; }
  public byte[] E(){P();return (this.hash.t()); }
  public int k(){P(); return hash.L(); }

  protected internal override void lZ(JoP output){
    JNN.E(output,publicKeyAlgorithm,1);
    JNN.E(output,hashAlgorithm,1);
    output.B(this.hash.t(),hash.L());
  }
  protected internal override void Ns(){ 
    publicKeyAlgorithm=w(1);
    hashAlgorithm=w(1);
    hash.H();
    H(hash,-1);
  }
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tPublic-key Algorithm: "); b.j(Jiu.mQ(L()));
    b.j("\r\n\t\t\tHash Algorithm: "); b.j(Jiu.mr(V()));
    b.j("\r\n\t\t\tHash: ");  Jiu.i(E(),k(),b);
    return b.F(); 
  }
}  
}
