/*
 * Container with a caller-given name and type code 2; its document comes from its first child,
 * which must be a Jer.
 */
namespace alviVia{
internal sealed class Jez : JeY {
public string R = "";
public Jez(string name){
R = name;
}
public override string yG(){
return R;
}
public override string yr(){
return "";
}
public override int yx(){
return 2;
}
public override JBe yJ(){
Jer inst = (Jer)yU();
return inst != null ? inst.yf() : null;
}
}
}
