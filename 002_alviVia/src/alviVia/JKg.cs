/*
 * Signature subpacket of type 33 whose body is a version byte followed by a fingerprint. It
 * replaces the base byte-data encoding with its own lZ and Ns. JKP sets the version from the
 * signature before storing the fingerprint.
 */
namespace alviVia
{
internal sealed class JKg : JKJ{
  private int version=4;
  private JoP fingerprint= new JoP();
  /** Constructor **/
  public JKg(){
    n(33,4,false); version=4;R=3;
  }
  public void k(int value){version=value;}
  public byte[] n(){return fingerprint.t(); }
  public int i(){return fingerprint.L(); }
  public void j(byte[] value,int length){fingerprint.V(value,length); }
  protected internal override void lZ(JoP output){
    output.q((char)(version&255));
    output.B(fingerprint.t(),fingerprint.L());
  }
  protected internal override void Ns(){ 
    version=w(1);
    fingerprint.H();
    H(fingerprint,-1);
  }
  public override string ToString(){
    base.ToString();
    b.j("\r\n\t\t\tVersion: "); b.L(version); 
    b.j("\r\n\t\t\tIssuer Fingerprint: ");  Jiu.i(n(), i(),b);
    return b.F();
  }
}  
}
