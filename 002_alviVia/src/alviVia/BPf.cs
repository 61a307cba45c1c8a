/*
 * Forwards each block given to WN into the attached edM sink; F calls R and then detaches the
 * sink.
 */
namespace alviVia {
internal sealed class BPf: eru {
internal edM W;
public BPf(object owner, object context): base(owner, context){
W = null;
}
public void S(edM sink){
W = sink;
S(W != null);
}
public void F(){
R();
S(null);
}
protected internal override void WN(byte[] data, string text, long position, int kind){
if (W != null) {
W.a(data);
}
}
}
}
