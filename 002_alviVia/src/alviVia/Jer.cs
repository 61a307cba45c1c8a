/*
 * Leaf node wrapping a document, named by its w(), with its secondary name from E() and type code
 * 1.
 */
namespace alviVia{
internal sealed class Jer : Jef {
JBe document;
public Jer(JBe doc){
document = doc;
}
public override string yG(){
return document.w();
}
public override string yr(){
return document.E();
}
public override int yx(){
return 1;
}
public override JBe yf(){
return document;
}
public override JBe yJ(){
return document;
}
}
}
