/*
 * Container node for a document, named TX, with its secondary name from the document's E() and
 * type code 5.
 */
namespace alviVia{
internal sealed class Jev : JeY {
private JBe document;
public Jev(JBe doc){
this.document = doc;
}
public override string yG(){
return "TX";
}
public override string yr(){
return document.E();
}
public override int yx(){
return 5;
}
public override JBe yf(){
return this.document;
}
public override JBe yJ(){
return this.document;
}
}
}
