/*
 * Base class for signature subpackets that carry one value of a single kind: 1 string, 2 time, 3
 * key ID, 4 bytes, 5 bool, 6 time in seconds. IQ or Y sets the kind right after the type. Every
 * accessor and setter first calls CheckValueType, so reading a value as the wrong kind throws ewr
 * 111 instead of misreading the bytes. ToString indents by E tabs and prints the value according
 * to its kind.
 */
using System;
using nsoftware.IPWorksEDI;
namespace alviVia{
internal class BJr : BJx{
  private int valueType;
  protected internal int E;
  private edM text=new edM();
  public BJr()
  {
    // Kind 0 matches no accessor, so every getter and setter throws until IQ or Y sets a kind, and
    // ToString takes its default branch.
    valueType=0;
    E=1;
  }
  public void IQ(int type,int kind)
  {
    t(type);
    valueType=kind;
  }
  public void Y(int type,int kind,bool critical)
  {
    n(type,critical);
    valueType=kind;
  }
  public string S()
  {
    CheckValueType(1);
    text.k();
    BBJ.w(text,base.n(),0,base.i());
    return text.j();
  }
  public long i()
  {
    CheckValueType(2);
    ca();
    return cF()?cM():BBJ.w();
  }
  public void xb(long time)
  {
    edM buffer=new edM();
    CheckValueType(2);
    BJx.E(buffer,time);
    i(buffer.Y(),buffer.n());
    ci();
  }
  public uint j()
  {
    CheckValueType(6);
    ca();
    return (uint)H(4);
  }
  public byte[] Y()
  {
    CheckValueType(3);
    return base.n();
  }
  public void IK(byte[] keyId,int length)
  {
    CheckValueType(3);
    i(keyId,length);
    ci();
  }
  public byte[] B()
  {
    CheckValueType(4);
    return base.n();
  }
  public int n()
  {
    CheckValueType(4);
    return base.i();
  }
  public void II(byte[] data,int length)
  {
    CheckValueType(4);
    i(data,length);
    ci();
  }
  public bool H()
  {
    CheckValueType(5);
    // An empty body reads as false; otherwise any nonzero first byte counts as true, e.g. 0x01 or
    // 0x80 (bytes are unsigned).
    return base.i()<1?false:base.n()[0]>0;
  }
  private void CheckValueType(int kind)
  {
    if (kind!=valueType)
    {
      throw new ewr(111,"The value type is not match.");
    }
  }
  public override string ToString()
  {
    base.ToString();
    v.M("\r\n");
    // E is the tab depth before the value line: 1 here, 3 in the subpacket subclasses.
    int tabs=E;
    while (tabs-->0)v.aM('\t');
    switch (valueType)
    {
      case 1:
        v.M("String: ");
        v.M(S());
        break;
      case 2:
        v.M("Time: ");
        BBJ.i(i(),"dd-MMM-yyyy HH:mm:ss",v);
        break;
      case 6:
        v.M("Time(seconds): ");
        v.g(j());
        break;
      case 3:
        v.M("KeyId: ");
        BBJ.g(Y(),8,v);
        break;
      case 4:
        v.M("Bytes: ");
        BBJ.g(B(),n(),v);
        break;
      case 5:
        v.M("Bool: ");
        v.M((H()?"True":"False"));
        break;
      default:
        v.M("Unknown value type!!!");
        break;
    }
    return v.j();
  }
}}
