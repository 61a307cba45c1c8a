/*
 * Subclass that passes sender and p to its base, then calls Ir(1).
 */
using System.Resources;
using Synovel_.System;
using alviVia;
namespace alviVia{
internal sealed class JeN : JBJ {
public JeN(object sender, object p) : base(sender, p){
this.Ir(1);
}
}
}
