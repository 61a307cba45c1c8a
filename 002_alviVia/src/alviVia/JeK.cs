/*
 * Subclass that calls E(0) on construction and again after the base ym completes.
 */
using System;
using System.Resources;
using Synovel_.System;
using alviVia;
using System.Threading.Tasks;
namespace alviVia{
internal sealed class JeK : JBM {
public JeK(object sender, object p) : base(sender, p){
this.E(0);
}
public override async Task ym(){
await base.ym();
this.E(0);
}
}
}
