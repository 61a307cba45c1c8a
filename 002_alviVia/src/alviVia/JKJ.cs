/*
 * Base for signature subpackets whose body is a single typed value. The value-type code chosen in
 * the constructor decides which getter and setter pair may be used, and any other pair throws Jqo
 * 111. Setters encode the value into a temporary JoP, hand the bytes to base.i and call g(), while
 * getters read base.R() back. ToString prints the value indented by R tabs.
 */
namespace alviVia
{
internal class JKJ : JNN{
  /** type of value **/
  private int valueType=0;
  /// <summary>
  /// Tab depth used by ToString; every subclass shown sets it to 3.
  /// </summary>
  protected internal int R=1;
  private JoP buffer=new JoP();
  public JKJ(){}

  /** type of value **/
  /* 1--string, 2--time, 3--keyid, 4--data, 5--bool, 6--time in seconds */
  public void t(int tag,int type){
    j(tag);
    valueType=type;
  }

  /// <summary>
  /// Same as t(int,int), but the critical flag goes through the base t(tag, critical).
  /// </summary>
  public void n(int tag,int type,bool critical){
    t(tag,critical);
    valueType=type;
  }

  public string B(){ 
    checkValueType(1);
    buffer.H();
    Jiu.B(buffer,base.R(),0,i()); return buffer.F();
  }
  public void k(string value){ checkValueType(1);
    JoP data=new JoP(); 
    Jiu.Jb(data,value);
    base.i(data.t(),data.L());
    g(); 
  }

  public long o(){ checkValueType(2);
    Y(); 
    // When base.t() is false, no stored time is read and Jiu.q() is returned instead.
    return  base.t() ? E() : Jiu.q(); 
  }
  public void P(long value){ 
    JoP data=new JoP(); checkValueType(2);
    JNN.B(data,value);
    base.i(data.t(),data.L());
    g();
  }

  public uint V(){ 
    checkValueType(6); Y();
    return (uint)w(4); 
  }
  public void a(uint value){
    JoP data=new JoP();
    checkValueType(6);
    JNN.E(data,(int)value,4);
    base.i(data.t(),data.L()); 
    g();
  }

  public byte[] j(){ 
    checkValueType(3);
    return base.R();
  }
  public void i(byte[] value,int length){ 
    checkValueType(3);
    base.i(value,length);
    g();
  }

  public byte[] F(){
    checkValueType(4); 
    return base.R(); 
  }
  public int P(){
    checkValueType(4);
    return i();
  }
  public void B(byte[] value,int length){
    checkValueType(4);
    base.i(value,length);
    g(); 
  }

  public bool t(){
    checkValueType(5);
    // Any nonzero first byte counts as true, and an empty body gives false.
    return i()>=1&&base.R()[0]>0; 
  }
  public void D(bool value){
    JoP data=new JoP();
    data.S((byte)(value ? 1 : 0));
    checkValueType(5);
    base.i(data.t(),1);
    g(); 
  }

  private void checkValueType(int type){ 
    if(type!=valueType){ 
      throw new Jqo(111,"The value type is not match.");
    } 
  }

  public override string ToString(){ 
    base.ToString();
    b.j("\r\n");
    int depth= R;
    while(depth-- > 0) b.q('\t');
    switch(valueType){  
    case 1:
      b.j("String: ");
      b.j(B());
      break; 
    case 2:
      b.j("Time: ");
      Jiu.q(o(),"dd-MMM-yyyy HH:mm:ss",b);
      break; 
    case 6:
      b.j("Time(seconds): ");
      b.k(V());
      break; 
    case 3:
      b.j("KeyId: "); 
      Jiu.i(j(),8,b);
      break; 
    case 4: 
      b.j("Bytes: "); 
      Jiu.i(F(),P(),b);
      break;
    case 5:
      b.j("Bool: "); b.j( t() ? "True" : "False"); 
      break; 
    default : 
      b.j("Unknown value type!!!"); 
      break; 
    } 
    return b.F(); 
  }
}
}
