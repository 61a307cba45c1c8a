/*
 * Holds four cloneable records built from key and signature objects. BPr pairs a user ID with a
 * self-signature and extra signatures, BPz pairs a subkey with a binding signature and extras, BJP
 * pairs an attribute with its signatures, and BJJ pairs a revocation signature with a key.
 * Verification methods take a signing key and move the status from 1, set at construction, to 2
 * once checked, to 4 when there is nothing to check, or, in BPz and BJJ, to 0 when the issuer ID
 * does not match. Clone copies each listed signature into a new BJv.
 */
using System;

namespace alviVia {
internal sealed class BPr: ede, System.ICloneable {
/// <summary>
/// 1 means not yet checked, 2 checked and valid, and 4 nothing to check; M does no work once status
/// is 2 or 4.
/// </summary>
private int status;
private BJi userId = new BJi();
private BJv selfSignature = new BJv();
/// <summary>
/// Kept parallel with otherStatuses and otherNotes: i adds one entry to each, so position k in all
/// three refers to the same extra signature.
/// </summary>
private Bha otherSignatures = new Bha();
private edM otherStatuses = new edM();
private edd otherNotes = new edd();
private edM extraData = new edM();
public BPr(){
status = 1;
((BJx)selfSignature).F();
}
public void n(BJi id){
userId.i(((BJx)id).n(), ((BJx)id).i());
status = 1;
}
public BJi B(){
return userId;
}
public string o(){
return userId.g();
}
public uint V(){
// An empty self-signature (BJC.C true) gives 0 instead of reading gg.
return (uint)(!BJC.C(selfSignature) ? (int)selfSignature.gg() : 0);
}
public void i(edM output){
if (!BJC.C(selfSignature)) {
selfSignature.V(output);
}
else {
output.a(BBJ.V());
}

}
public void E(edM output){
if (!BJC.C(selfSignature)) {
selfSignature.C(output);
}
else {
output.a(BBJ.D());
}

}
public void S(edM output){
if (!BJC.C(selfSignature)) {
selfSignature.L(output);
}
else {
output.i(BPv.j, 4);
}

}
public int j(){
return !BJC.C(selfSignature) ? selfSignature.gb() : 0;
}
public int F(){
return !BJC.C(selfSignature) ? selfSignature.gd() : 0;
}
public bool P(){
return !BJC.C(selfSignature) && selfSignature.gp();
}
public void n(BJv signature, int signatureStatus){
if (!BJC.C(selfSignature)) {
// A present self-signature stays when it is newer than the incoming one or the incoming one is
// empty, and the incoming one becomes an extra. Example: current gk is 200 and incoming is 100, so
// the incoming one goes to the extras with its status.
if (a(signature)) {
i(signature, signatureStatus);
return ;
}
}

status = signatureStatus;
selfSignature.i(((BJx)signature).n(), ((BJx)signature).i());
}
public void i(BJv signature, int signatureStatus){
BJv copy = new BJv();
copy.i(((BJx)signature).n(), ((BJx)signature).i());
otherSignatures.Add(copy);
// Only the low 8 bits of the status are kept, so 258 is stored as 2.
otherStatuses.aa((byte)(signatureStatus & 255));
otherNotes.Tr("");
}
public bool j(BPr other){
return a(other.selfSignature);
}
public bool a(BJv signature){
// An empty self-signature never wins and an empty argument always loses; otherwise the larger gk
// wins, and ties go to the argument.
if (BJC.C(selfSignature)) return false;
else if (BJC.C(signature)) return true;
 else return selfSignature.gk() > signature.gk();
}
public void F(Bha list){
if (!BJC.C(selfSignature)) {
list.Add(selfSignature);
}

int index;
for (index = 0; index < otherSignatures.Count; index++) {
BJx item = (BJx)otherSignatures[index];
list.Add(item);
}
}
public void M(BJY key){
// If verification throws, status is left as it was, so a later call tries again.
if (status != 2 && !(status == 4)) {
if (BJC.C(selfSignature)) {
status = 4;
}
else {
if (!selfSignature.n(key, userId)) {
throw new ewr(119, "UserId signature is not valid!");
}

status = 2;
}
}
}
public override object Clone(){
BPr copy;
copy = new BPr();
copy.n(userId);
// n also carries the status across, so Clone does not set it separately.
copy.n(selfSignature, status);
int index;
for (index = 0; index < otherSignatures.Count; index++) {
BJv signatureCopy;
BJv source;
signatureCopy = new BJv();
source = (BJv)otherSignatures[index];
signatureCopy.i(((BJx)source).n(), ((BJx)source).i());
copy.otherSignatures.Add(signatureCopy);
}

int noteIndex;
// Statuses are copied in one block, while notes go across pair by pair through P.
copy.otherStatuses.F(otherStatuses.Y(), otherStatuses.n());
for (noteIndex = 0; noteIndex < otherNotes.S(); noteIndex++) {
copy.otherNotes.P(otherNotes.Td(noteIndex), otherNotes.TJ(noteIndex));
}

copy.extraData.F(extraData.Y(), extraData.n());
return copy;
}
}
internal sealed class BPz: ede, System.ICloneable {
private BJY key;
private int status;
private BJv bindingSignature = new BJv();
private Bha otherSignatures = new Bha();
private edM keyIdText = new edM();
private edM fingerprintText = new edM();
public BPz(){
status = 1;
((BJx)bindingSignature).F();
key = null;
}
public void w(BJY source){
// Kind 7 gets a BJa and any other kind gets a BJq, the same split that E uses when publicOnly is
// false.
if (((BJx)source).S() == 7) {
key = new BJa();
}
else {
key = new BJq();
}

key.TU(source);
}
public BJY E(){
return key;
}
public void g(BJv signature){
bindingSignature.i(((BJx)signature).n(), ((BJx)signature).i());
}
public bool P(){
return bindingSignature.gp();
}
public int j(){
return bindingSignature.gb();
}
/// <summary>
/// The given object itself is stored, not a copy; Clone and E make copies instead.
/// </summary>
public void P(BJv signature){
otherSignatures.Add(signature);
}
public void j(Bha list){
if (!BJC.C(bindingSignature)) {
list.Add(bindingSignature);
}

int index;
for (index = 0; index < otherSignatures.Count; index++) {
BJx item = (BJx)otherSignatures[index];
list.Add(item);
}
}
public string D(){
keyIdText.k();
edM buffer = new edM();
key.w(buffer);
BBJ.g(buffer.Y(), buffer.n(), keyIdText);
return keyIdText.j();
}
public void L(string name, edM output){
key.M(name, output);
}
public string t(){
fingerprintText.k();
edM buffer = new edM();
key.S(buffer);
BBJ.g(buffer.Y(), buffer.n(), fingerprintText);
return fingerprintText.j();
}
public int S(){
return key.w();
}
public long M(){
return key.C();
}
public uint V(){
return bindingSignature.gg();
}
public void M(BJY signingKey){
if (status != 2 && !(status == 4)) {
if (BJC.C(bindingSignature)) {
status = 4;
}
else {
edM keyId = new edM();
signingKey.w(keyId);
// Only signatures whose 8-byte issuer ID matches the signing key are checked; the rest are skipped
// without error. If the binding signature is skipped, the status becomes 0 so it can be checked again.
bool bindingMatched = keyId.a(bindingSignature.L(), 8);
if (bindingMatched) {
// The first matching signature that fails throws, leaving status unchanged.
if (!bindingSignature.n(signingKey, key)) {
throw new ewr(119, "Subkey signature is not valid!");
}
}

int index;
// Extra signatures are checked whether or not the binding signature matched.
for (index = 0; index < otherSignatures.Count; index++) {
BJv signature = (BJv)otherSignatures[index];
if (keyId.a(signature.L(), 8)) {
if (!signature.n(signingKey, key)) {
throw new ewr(119, "Subkey signature is not valid!");
}
}
}

status = bindingMatched ? 2 : 0;
}
}
}
public bool H(){
int index;
for (index = 0; index < otherSignatures.Count; index++) {
BJv signature = (BJv)otherSignatures[index];
// Only the extra signatures are examined here, not the binding signature.
if (signature.g() == 40) return true;
}

return false;
}
public bool k(){
long created;
long lifetime;
created = this.M();
lifetime = V();
// M is compared directly with BBJ.w, while V is multiplied by 1000. Example: created 5000 and
// lifetime 10 means expired once BBJ.w exceeds 15000, and a lifetime of 0 never expires.
return lifetime > 0L && BBJ.w() > created + lifetime * 1000L;
}
public void V(BPz source, string passphrase){
status = source.status;
if (source.key != null) {
// Here the key is always rebuilt as a BJa, whatever its kind, and then S is called with the
// passphrase.
key = new BJa();
BJa secretKey = (BJa)key;
secretKey.Y(source.key);
secretKey.S(passphrase);
}

g(source.bindingSignature);
int index;
// Extra signatures are appended to any already held rather than replacing them.
for (index = 0; index < source.otherSignatures.Count; index++) {
BJv copy;
BJv original;
copy = new BJv();
original = (BJv)source.otherSignatures[index];
copy.i(((BJx)original).n(), ((BJx)original).i());
otherSignatures.Add(copy);
}
}
public override object Clone(){
BPz copy;
copy = new BPz();
E(copy, false);
return copy;
}
public void E(BPz target, bool publicOnly){
target.status = status;
// A null key leaves the target's key untouched.
if (key != null) {
int keyType = ((BJx)key).S();
if (keyType == 7) {
// With publicOnly set, a kind 7 key becomes a BJq filled through Y; otherwise it stays a BJa.
if (publicOnly) {
target.key = new BJq();
target.key.Y(key);
}
else {
target.key = new BJa();
target.key.TU((BJa)key);
}
}
else {
target.key = new BJq();
target.key.TU(key);
}
}

target.g(bindingSignature);
int index;
for (index = 0; index < otherSignatures.Count; index++) {
BJv copy;
BJv original;
copy = new BJv();
original = (BJv)otherSignatures[index];
copy.i(((BJx)original).n(), ((BJx)original).i());
target.otherSignatures.Add(copy);
}
}
}
internal sealed class BJP: ede, System.ICloneable {
private BJh attribute = new BJh();
private Bha signatures = new Bha();
public BJP(){
attribute.F();
}
internal void E(BJh source){
attribute.i(source.n(), source.i());
}
public BJh Y(){
return attribute;
}
/// <summary>
/// Stores the given object itself, while Clone makes independent copies.
/// </summary>
public void P(BJv signature){
signatures.Add(signature);
}
public void j(Bha list){
int index;
for (index = 0; index < signatures.Count; index++) {
BJx item = (BJx)signatures[index];
list.Add(item);
}
}
public override object Clone(){
BJP copy;
copy = new BJP();
copy.E(attribute);
int index;
for (index = 0; index < signatures.Count; index++) {
BJv signatureCopy;
BJv original;
signatureCopy = new BJv();
original = (BJv)signatures[index];
signatureCopy.i(((BJx)original).n(), ((BJx)original).i());
copy.signatures.Add(signatureCopy);
}

return copy;
}
}
internal sealed class BJJ: ede, System.ICloneable {
private int status;
private BJY key = new BJY();
private BJv signature = new BJv();
private edM data = new edM();
private edM keyIdText = new edM();
public BJJ(){
status = 1;
((BJx)signature).F();
key.F();
}
internal void R(BJY sourceKey, BJv sourceSignature){
// A null key leaves the current key in place; the signature is always copied and status is reset
// to 1.
if (sourceKey != null) {
key.i(sourceKey.n(), sourceKey.i());
}

signature.i(((BJx)sourceSignature).n(), ((BJx)sourceSignature).i());
status = 1;
}
public bool B(){
return signature.g() == 32;
}
public BJv Y(){
return signature;
}
public void n(int value){
status = value;
}
public void P(edM output){
// Writes the 8-byte issuer ID taken from the signature.
output.i(signature.L(), 8);
}
public string D(){
keyIdText.k();
BBJ.g(signature.L(), 8, keyIdText);
return keyIdText.j();
}
public int o(){
return signature.gR();
}
public void i(string name, edM output){
key.M(name, output);
}
public bool S(long time){
// True only when the signature's gk is strictly later than time.
return signature.gk() > time;
}
public void Y(BJY signingKey){
if (status != 2 && !(status == 4)) {
if (BJC.C(signature)) {
status = 4;
}
else {
edM keyId = new edM();
signingKey.w(keyId);
// A mismatched issuer sets status 0, not 4, so a later call with the right key still checks it.
if (keyId.a(signature.L(), 8)) {
if (!signature.n(signingKey, key)) {
throw new ewr(119, "Revocation signature is not valid!");
}

status = 2;
}
else {
status = 0;
}
}
}
}
public override object Clone(){
BJJ copy = new BJJ();
copy.R(key, signature);
// R resets status to 1, so the original status is restored afterwards.
copy.n(status);
return copy;
}
}
}
