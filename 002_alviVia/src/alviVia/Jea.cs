/*
 * Container node for a document, named FG, with its secondary name from the document's E() and
 * type code 4.
 */
namespace alviVia{
internal sealed class Jea : JeY {
private JBe document;
public Jea(JBe doc){
document = doc;
}
public override string yG(){
return "FG";
}
public override string yr(){
return document.E();
}
public override int yx(){
return 4;
}
public override JBe yf(){
return document;
}
public override JBe yJ(){
return document;
}
}
}
