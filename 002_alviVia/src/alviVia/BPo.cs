/*
 * Gathers written bytes in a 131072-byte buffer and passes them to the owning BPq packet's L call
 * whenever the buffer fills or Uv or vQ is called. M counts the bytes currently held.
 */
using System;

namespace alviVia {
internal sealed class BPo: BSi {
protected internal int M;
private BPq owner = null;
protected internal byte[] e = new byte[131072];
internal BPo(BPq packet){
owner = packet;
}
public override void vK(int value){
// Flushing before the write keeps M below 131072, so the index never runs past the buffer.
if (!(this.M < 131072)) {
P();
}
this.e[this.M++] = (byte)(value & 255);
}
public override void vK(byte[] data){
WQ(data, 0, data.Length);
}
public override void WQ(byte[] data, int offset, int count){
if (data == null) {
throw new System.NullReferenceException();
}
if (!(offset >= 0 && offset <= data.Length && count >= 0 && offset + count <= data.Length) || offset + count < 0) {
throw new System.Exception();
}
if (count == 0) {
return ;
}

int index;
for (index = 0; index < count; index++) {
vK(data[offset + index]);
}
}
public override void vK(string text){
vK(ewa.BU(text));
}
public override void vK(long value){
// Only the low 8 bits are kept, so 0x1FF is stored as 0xFF.
vK((int)value);
}
public override void vK(char value){
vK((int)value);
}
public override void Uv(){
P();
}
public override void vQ(){
P();
}
protected internal void P(){
if (owner == null) {
throw new ewr(106, BBJ.DU(106));
}

owner.L(e, M);
M = 0;
}
}
}
