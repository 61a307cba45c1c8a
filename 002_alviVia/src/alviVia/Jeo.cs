/*
 * Container node for a document, named IX, with its secondary name from the document's E() and
 * type code 3.
 */
namespace alviVia{
internal sealed class Jeo : JeY {
JBe document;
public Jeo(JBe doc){
this.document = doc;
}
public override string yG(){
return "IX";
}
public override string yr(){
return this.document.E();
}
public override int yx(){
return 3;
}
public override JBe yf(){
return this.document;
}
public override JBe yJ(){
return this.document;
}
}
}
