/*
 * Unnamed container with type code 6 and no document; in path matching it answers only to the
 * exact name root.
 */
using System;

namespace alviVia{
internal sealed class Jeq : JeY {
public override string yG(){
return "";
}
public override string yr(){
return "";
}
public override int yx(){
return 6;
}
public override JBe yf(){
return null;
}
public override bool ys(string name){
return "root".Equals(name);
}
}
}
