/*
 * Feeds bytes to a reading codec from a 131072-byte buffer that t refills through the owning BPq
 * packet's g call. W is the next byte to hand out and E is the filled end.
 */
using System;

namespace alviVia {
internal sealed class BPa: BSi {
protected internal int W;
protected internal int E;
private BPq owner = null;
protected internal byte[] M = new byte[131072];
internal BPa(BPq packet){
owner = packet;
}
public override int vW(){
int result = -1;
if (!(W < E)) {
t();
// E stays 0 when g returns zero or less, so end of data comes back as -1.
if (E == 0) return result;
}
result = M[W++] & 255;
return result;
}
public override int TJ(byte[] buffer){
return Af(buffer, 0, buffer.Length);
}
public override int Af(byte[] buffer, int offset, int count){
if (buffer == null) {
throw new System.NullReferenceException();
}
if (!(offset >= 0 && count >= 0) || count > buffer.Length - offset) {
throw new System.Exception();
}
if (count == 0) {
return 0;
}

int value = vW();
if (value == -1) {
return -1;
}

buffer[offset] = (byte)value;
int read = 1;
// An IOException after the first byte stops the loop, and the bytes already copied are returned.
try {
for (; read < count; read++) {
value = vW();
if (value == -1) {
break;
}

buffer[offset + read] = (byte)value;
}
}
catch(System.IO.IOException ){
}

return read;
}
protected internal void t(){
if (owner == null) {
throw new ewr(105, BBJ.DU(105));
}

W = 0;
E = 0;
int filled = owner.g(M, 131072);
if (filled > 0) {
E = filled;
}

}
}
}
