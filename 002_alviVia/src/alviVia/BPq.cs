/*
 * Holds one compressed packet and converts between plain and compressed bytes, using an algorithm
 * code where 0 leaves data as is and 1 to 3 each choose a codec pair. For whole buffers, w
 * compresses input into the stored data and xA decompresses the stored data into an output. For
 * streaming, fc and fb build a codec on first use around a BPa or BPo adapter, which pulls bytes
 * from or pushes them back to this packet. xs writes the algorithm byte and then, unless fe is
 * true, the stored data, and fW reads them back in that order.
 */
using System;

namespace alviVia {
internal sealed class BPq: BJL {
private byte algorithm;
private int compressionLevel;
internal BSi d;
internal BSi xra;
private edM compressedData = new edM();
public BPq(){
t(8);
// New packets use algorithm 1 at level 4 until xc or xb changes them; the level is read only when
// a compressor is built.
algorithm = 1;
compressionLevel = 4;
d = null;
xra = null;
}
public byte n(){
this.M();
return algorithm;
}
public void xc(byte value){
// z runs only on a real change, so passing the current code again does nothing.
if (!(algorithm == value)) {
algorithm = value;
z();
}
}
public byte[] i(){
this.M();
return compressedData.Y();
}
public int E(){
this.M();
return compressedData.n();
}
public void X(byte[] data, int length){
compressedData.F(data, length);
z();
}
public void xb(int level){
compressionLevel = level;
}
public override int fs(){
return 1;
}
public void xA(edM output){
BSi stream = new BSK(this.i());
try {
switch (this.n()) {
case 1:
stream = new ezS(stream);
break;
case 2:
stream = new BPw(stream);
break;
case 3 :
stream = new ezC(stream, new ezi(), 4096, 0, false);
break;
}

int count;
byte[] buffer = new byte[65536];
// Chunks of up to 65536 bytes are copied until Af returns 0 or -1.
while ((count = stream.Af(buffer, 0, buffer.Length)) > 0) {
output.i(buffer, count);
}
stream.vQ();
}
catch(System.IO.IOException ex){
throw new ewr(ex, 132, "Decompress data failed.");
}
}
public void w(byte[] data, int length){
if (data == null || !(length > 0)) return;
BSN sink = new BSN();
BSi compressor = null;
try {
switch (this.n()) {
case 1:
compressor = new erz(sink);
((erz)compressor).S(compressionLevel);
break;
case 2:
compressor = new BPg(sink);
((BPg)compressor).S(compressionLevel);
break;
case 3 :
compressor = new ere(sink, compressionLevel, null);
break;
// Any other code, including 0, stores the input as it is.
default:
X(data, length);
return ;
}
compressor.WQ(data, 0, length);
compressor.vQ();
byte[] result = sink.B();
X(result, result.Length);
}
catch(System.IO.IOException ex){
throw new ewr(ex, 133, "Decompress data failed.");
}
}
protected internal override void fc(){
try {
int read;
// The decompressor is built on the first call and kept, and fc never rebuilds it, so the algorithm
// must be set before streaming starts.
if (d == null) {
BPa source = new BPa(this);
switch (this.n()) {
case 1:
d = new ezS(source);
break;
case 2:
d = new BPw(source);
break;
case 3 :
d = new ezC(source, new ezi(), 4096, 0, false);
break;
case 0:
d = source;
break;
default:
throw new ewr(132, "Unsupported compression algorithm.");
}

}

xrz = 0;
G = 0;
read = d.Af(xry, 0, 131072);
if (read > 0) {
G = read;
}
else if (read < 0) {
d.vQ();
}
}
catch(System.IO.IOException ex){
throw new ewr(ex, 132, "Decompress data failed.");
}
}
protected internal override void fb(){
try {
if (xra == null) {
BPo sink = new BPo(this);
switch (this.n()) {
case 1:
xra = new erz(sink);
((erz)xra).S(compressionLevel);
break;
case 2:
xra = new BPg(sink);
((BPg)xra).S(compressionLevel);
break;
case 3 :
xra = new ere(sink, compressionLevel, null);
break;
case 0:
xra = sink;
break;
default:
throw new ewr(133, "Unsupported compression algorithm.");
}

}

// G is reset after the write so the same bytes in xry are not handed over twice.
xra.WQ(xry, 0, G);
G = 0;
}
catch(System.IO.IOException ex){
throw new ewr(ex, 133, "Decompress data failed.");
}
}
protected internal override void fA(){
try {
// xra is null until fb has run, so fA depends on fb being called first.
xra.vQ();
}
catch(System.IO.IOException ex){
throw new ewr(ex, 133, "Decompress data failed.");
}
}
protected internal override void xs(edM output){
// The algorithm byte goes first to match fW, which reads it with H(1) before the data.
BJx.w(output, algorithm, 1);
if (!this.fe()) {
// Unless fe is true, an empty stored buffer cannot be written and raises error 131.
if (!(compressedData.n() > 0)) {
throw new ewr(131, BBJ.DU(131));
}
output.i(compressedData.Y(), compressedData.n());
}

}
protected internal override void fW(){
algorithm = (byte)H(1);
compressedData.k();
a(compressedData, -1);
}
public override string ToString(){
base.ToString();
this.v.M("\r\n\tCompression Algorithm: ");
this.v.M(BBJ.Hg(this.n()));
this.v.M("\r\n\tCompressed Data: ");
if (fy() || this.fe()) {
this.v.M("[Dynamic Data]");
if (fy()) {
this.v.M(", len = ");
this.v.S(this.fK());
}
}
else {
BBJ.g(this.i(), E(), this.v);
}
return this.v.j();
}
}
}
