/*
 * Factory for path-tree nodes: the type code picks the Jef subclass, and each class reports that
 * same code from yx(); any code outside 0 to 6 throws Jqo 1099.
 */
namespace alviVia{
internal sealed class JBP : Jqr {
public Jef E(int type){
return this.j(type, null, "");
}
public Jef P(int type, string value){
return this.j(type, null, value);
}
public Jef B(int type, JBe doc){
return this.j(type, doc, "");
}
public Jef j(int type, JBe doc, string value){
if(type == 0){
return new JeY();
}
else if(type == 1){
return new Jer(doc);
}
else if(type == 6){
return new Jeq();
}
else if(type == 3){
return new Jeo(doc);
}
else if(type == 4){
return new Jea(doc);
}
else if(type == 5){
return new Jev(doc);
}
else if(type == 2){
return new Jez(value);
}
else {
throw new Jqo(1099, "Invalid EDINode type.");
}
}
}
}
