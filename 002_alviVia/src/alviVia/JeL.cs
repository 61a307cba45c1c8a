/*
 * Holds one segment field as repetitions, each pairing a plain string value with a Jet list of Jeg
 * components. The two lists grow and shrink together, and currentRepetition chooses which entry
 * most accessors use. An optional Jwu schema node supplies the name and id, decides whether the
 * field is composite and gives components their schema nodes. The validation overloads step
 * through every repetition, report into a Jgv list and finish on repetition 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Resources;
using Synovel_.System;
using alviVia;
using System.Linq;
namespace alviVia{
internal sealed class JeL : Jei {
private Jwu schemaElement;
private string name = "";
private string fieldId = "";
private int componentIndex;
/// <summary>
/// Plain values, one per repetition at the same index as repetitions; both lists start with one
/// entry.
/// </summary>
private System.Collections.Generic.IList<string> repetitionValues = new System.Collections.Generic.List<string>();
private Joi repetitions = new Joi();
private int repetitionCount;
private int currentRepetition;
private int fieldIndex;
private int subFieldIndex;
private bool useIdentifier;
public JeL(){
schemaElement = null;
componentIndex = 0;
repetitionCount = 1;
currentRepetition = 0;
Jet tempRepetition0 = new Jet();
repetitions.Add(tempRepetition0);
this.repetitionValues.Add("");
this.useIdentifier = false;
}
/// <summary>
/// level and parentLevel are only stored as fieldIndex and subFieldIndex, which validation passes
/// on as error positions.
/// </summary>
public JeL(int level, int parentLevel) : this(){
fieldIndex = level;
subFieldIndex = parentLevel;
}
public void n(Jwu schemaNode){
Y(schemaNode, "");
}
/// <summary>
/// Resets to one repetition whose value is groupPrefix, dropping all components.
/// </summary>
public void Y(Jwu schemaNode, string groupPrefix){
componentIndex = 0;
repetitionCount = 1;
currentRepetition = 0;
schemaElement = schemaNode;
if(schemaElement != null){
name = schemaElement.M();
fieldId = schemaElement.t();
}
else{
name = "";
fieldId = "";
}
Jet tempRepetition0 = new Jet();
this.repetitionValues.Clear();
repetitions.Clear();
repetitions.Add(tempRepetition0);
this.repetitionValues.Add(groupPrefix);
}
public string k(){
if(this.useIdentifier && fieldId.Length > 0){
return fieldId;
}
return name;
}
public string g(){
if(this.useIdentifier && a() != null){
return a().M();
}
else if(!JqY.bL(name)){
return name;
}
else{
return fieldId;
}
}
public void j(string newName){
name = newName;
}
public string R(){
return fieldId;
}
public Jet q(){
return (Jet)repetitions[F()];
}
public void g(bool newUseIdentifier){
this.useIdentifier = newUseIdentifier;
for(int x = 0 ; x < repetitions.Count; x++){
Jet rep = (Jet)repetitions[x];
for(int y = 0; y < rep.i(); y++){
rep.u(y).P(this.useIdentifier);
}
}
}
public string C(){
return this.repetitionValues[F()];
}
public void F(string groupPrefix){
if(groupPrefix == null){
groupPrefix = "";
}
this.repetitionValues[F()] = groupPrefix;
}
public char o(){
string groupPrefix = C();
if(groupPrefix != null && groupPrefix.Length > 0){
return groupPrefix[0];
}
else{
return '\0';
}
}
public int S(){
return Jwq.w(C());
}
public string i(){
return C();
}
/// <summary>
/// The index selects a component of the current repetition and must be below L().
/// </summary>
public string E(int repetition){
if(repetition < 0 || repetition >= this.L()){
throw Jwq.k(k(), repetition);
}
return o(repetition).a();
}
public void S(int repetition, string value){
// Bounded by the schema's component count, or by 999999999 without a schema, so indexes past the
// existing components are allowed and filled by GetOrCreateComponent.
if(repetition < 0 || repetition >= this.MaxComponents()){
throw Jwq.k(k(), repetition);
}
GetOrCreateComponent(repetition).j(value);
}
public void o(int repetition, int sub, string value){
if(repetition < 0 || repetition >= this.MaxComponents()){
throw Jwq.k(k(), repetition);
}
GetOrCreateComponent(repetition).g(sub, value);
}
public Jwu a(){
return schemaElement;
}
/// <summary>
/// For a composite schema, each existing component in every repetition gets the schema node at its
/// position.
/// </summary>
public void w(Jwu schemaNode){
schemaElement = schemaNode;
if(schemaElement != null){
name = schemaElement.M();
fieldId = schemaElement.t();
if(schemaElement.H()){
JJr cnode = (JJr)((object)schemaElement);
int ncodes = this.repetitionValues.Count;
for(int x = 0; x < ncodes; x++){
Jet rep = (Jet)repetitions[x];
for(int y = 0; y < rep.i(); y++){
rep.u(y).R(cnode.X(y));
}
}
}
}
}
public int u(){
return (repetitionCount > 1) ? repetitionCount : 0;
}
/// <summary>
/// Counts repetitions without the trailing empty ones: with three where only the first has content,
/// repetitions 2 and 1 are skipped and it returns 1. Moving with t() resets componentIndex, and
/// that index is not restored.
/// </summary>
public int n(){
int e = repetitionCount;
int x = F();
while(e > 0){
this.t(e - 1);
if((this.w() && this.gk() > 0)
|| (!this.w() && !this.gp())){
break;
}
e--;
}
this.t(x);
return e;
}
public int F(){
return currentRepetition;
}
public void t(int repetition){
if(repetition < 0 || repetition >= repetitionCount){
throw new Jqo(1022, "Invalid repeat index value.");
}
currentRepetition = repetition;
componentIndex = 0;
}
/// <summary>
/// Without a schema, a field counts as composite only while its current repetition has components.
/// </summary>
public bool w(){
if(schemaElement != null){
return schemaElement.H();
}
else{
return (this.L() > 0);
}
}
public Jeg o(int sub){
Jet v = this.q();
if(v.i() <= sub){
return null;
}
return v.u(sub);
}
public int L(){
return this.q().i();
}
/// <summary>
/// Drops trailing components while their n() is true and either gg() holds or their i() is true; B
/// writes this many when doAll is false.
/// </summary>
public int gk(){
int x = this.L();
while(x > 0){
Jeg sf = o(x - 1);
if(!sf.n()
|| (!this.gg() && !sf.i())){
break;
}
x--;
}
return x;
}
public bool gg(){
return (schemaElement == null ? true : schemaElement.C());
}
public bool gp(){
return Jwq.j(C());
}
public string gb(){
return Jwq.H(this.gd());
}
/// <summary>
/// Type code for gb: 0 without a schema, 9 for a composite, otherwise the simple node's o().
/// </summary>
public int gd(){
if(schemaElement == null){
return 0;
}
else if(this.w()){
return 9;
}
else{
return ((Jtu)(Object)schemaElement).o();
}
}
public int gR(){
return componentIndex;
}
public void S(int sub){
if(sub < 0 || sub >= this.L()){
throw Jwq.k(name, componentIndex);
}
componentIndex = sub;
}
public string gJ(){
if(this.w()){
return o(componentIndex).k();
}
else{
return "";
}
}
public string gq(){
int dataType = 0;
if(this.w()){
dataType = o(componentIndex).M();
}
return Jwq.H(dataType);
}
public string gC(){
if(this.w()){
return o(componentIndex).a();
}
else {
return C();
}
}
public string gm(){
Jwu scn = this.CurrentComponentSchema();
if(scn != null){
return scn.L();
}
else{
return "";
}
}
public string ge(){
Jwu scn = this.CurrentComponentSchema();
if(scn != null){
return scn.V();
}
else{
return "";
}
}
public string gy(){
if(schemaElement != null){
return schemaElement.V();
}
else{
return "";
}
}
public string go(){
if(schemaElement != null){
return schemaElement.L();
}
else{
return "";
}
}
/// <summary>
/// Uses the first component whose P() matches and returns the negation of its n(); false if none
/// matches.
/// </summary>
public override bool Ih(string nameOrId){
for(int x = 0; x < this.L(); x++){
Jeg sfn = o(x);
if(Jwq.P(nameOrId, sfn.P())){
return !sfn.n();
}
}
return false;
}
public int gv(){
return fieldIndex;
}
public int gS(){
return subFieldIndex;
}
public void gi(){
Jet tempRepetition0 = new Jet();
repetitions.Add(tempRepetition0);
this.repetitionValues.Add("");
repetitionCount++;
currentRepetition = repetitionCount - 1;
}
/// <summary>
/// The only repetition is never removed, and the current index steps back if it pointed past the
/// end.
/// </summary>
public void ga(){
if(repetitionCount > 1){
repetitions.R(repetitions.Count - 1);
this.repetitionValues.RemoveAt(this.repetitionValues.Count - 1);
repetitionCount--;
if(currentRepetition >= repetitionCount) currentRepetition--;
}
}
public void u(Jeg item){
Jet v = this.q();
int len = v.i();
// A component without a schema node gets the composite's node at its position, so a third
// component gets X(2); a simple schema rejects components with 1099.
if(item.D() == null
&& schemaElement != null){
if(schemaElement.H()){
item.R(((JJr)((object)schemaElement)).X(len));
}
else{
string errMsg = "Schema says element " + k()
+ " is simple, but document contains composites.";
throw new Jqo(1099, errMsg);
}
}
v.P(item);
}
public void B(Jwf parms, bool doAll, StringBuilder outMsg){
// Simple fields write the current value through Jwz.k unless gg() and gp() both hold. Composites
// join their components with parms.Y(): all of them with doAll, otherwise gk() of them.
if(!this.w()){
if(!this.gg()
|| !gp()){
Jwz.k((Jtu)((object)schemaElement), C(), parms, outMsg);
}
}
else{
int max = (doAll ? this.L() : this.gk());
for(int x = 0; x < max; x++){
o(x).n(parms, doAll, outMsg);
if(x < max - 1){
outMsg.Append(parms.Y());
}
}
}
}
/// <summary>
/// Reports error 32 once when repetitions exceed the schema's S(), then validates each repetition.
/// </summary>
public void n(JBe cdoc, int segIx, Jgv ediErrs){
if(schemaElement == null
|| ediErrs == null){
return;
}
if(repetitionCount > schemaElement.S()){
string msg = "Field " + k() + " has " + repetitionCount + " repetitions, but schema only allows "
+ schemaElement.S() + ".";
ediErrs.c(32, msg,
cdoc.L(), cdoc.E(), "000", "8", "12", segIx, cdoc.q(segIx), cdoc.o(segIx));
}
for(int x = 0; x < repetitionCount; x++){
this.t(x);
if(this.w()){
ValidateComposite(cdoc, segIx, ediErrs);
}
else{
JBe.Y(cdoc, ediErrs, (Jtu)(Object)schemaElement, C(), segIx, 0);
}
}
this.t(0);
}
/// <summary>
/// Runs the same checks against a given schema field; for composites, CompositeRepetition first
/// turns a plain value into one component.
/// </summary>
public void F(Jwu schemaField, int segIx, JBe cdoc, Jgv ediErrs){
if(schemaField == null
|| ediErrs == null){
return;
}
if(repetitionCount > schemaField.S()){
string msg = "Field " + k() + " has " + repetitionCount + " repetitions, but schema only allows "
+ schemaField.S() + ".";
ediErrs.c(32, msg,
cdoc.L(), cdoc.E(), "000", "8", "12", segIx, cdoc.q(segIx), cdoc.o(segIx));
}
for(int x = 0; x < repetitionCount; x++){
this.t(x);
if(schemaField.H()){
JBe.X(cdoc, ediErrs, (JJr)((object)schemaField), segIx, CompositeRepetition());
}
else{
JBe.Y(cdoc, ediErrs, (Jtu)(Object)schemaField, C(), segIx, 0);
}
}
this.t(0);
}
public void t(int order, string version, int segIx, Jgv ediErrs){
if(schemaElement == null
|| ediErrs == null
|| !this.w()){
return;
}
JJr cnode = (JJr)((object)schemaElement);
// Each repetition in turn goes to the composite node's P with this field's positions.
for(int x = 0; x < repetitionCount; x++){
this.t(x);
cnode.P(this, order, version, segIx, fieldIndex, subFieldIndex, ediErrs);
}
this.t(0);
}
/// <summary>
/// Returns the component at sub, creating it if needed; with 2 components, sub 4 adds components 2,
/// 3 and 4, each given its schema node.
/// </summary>
private Jeg GetOrCreateComponent(int sub){
Jet rep = this.q();
JJr cnode = (JJr)((Object)schemaElement);
int noLen = rep.i();
Jeg retVal;
if(sub >= noLen){
retVal = null;
}
else {
retVal = rep.u(sub);
}
if(retVal == null){
retVal = new Jeg();
this.AssignSchema(retVal, cnode, sub);
if(sub < noLen){
rep.M(retVal, sub);
}
else if(sub >= noLen){
for(int x = noLen; x < sub; x++){
Jeg sf = new Jeg();
this.AssignSchema(sf, cnode, x);
rep.P(sf);
}
rep.P(retVal);
}
retVal = rep.u(sub);
}
return retVal;
}
private Jwu CurrentComponentSchema(){
if(this.w()){
return o(componentIndex).D();
}
else{
return null;
}
}
private int MaxComponents(){
if(schemaElement == null){
return 999999999;
}
else {
return ((JJr)((object)schemaElement)).t();
}
}
private void AssignSchema(Jeg item, JJr owner, int sub){
if(owner != null){
item.w(owner.X(sub));
}
}
/// <summary>
/// Plain values are first moved into components. When gg() holds, a field with no components, or
/// whose first component's n() is true, is not checked further. Components are checked with 1-based
/// positions, and only the first missing schema component is tested for being required (error 13).
/// </summary>
private void ValidateComposite(JBe cdoc, int segIx, Jgv ediErrs){
ExpandCompositeValues();
if(ediErrs == null){
return;
}
Jeg sf = null;
if(this.gg()){
if(!(this.L() > 0)){
return;
}
sf = o(0);
if(sf.n()){
return;
}
}
for(int x = 0; x < this.L(); x++){
sf = o(x);
sf.S(cdoc, x + 1, ediErrs);
}
if(schemaElement != null){
JJr compound = (JJr)((Object)schemaElement);
if(compound.t() > this.L()){
Jwu mNode = compound.X(this.L());
if(!mNode.C()){
string msg = "Component " + mNode.M()
+ " is required, but it's missing.";
AddError(ediErrs, 13, msg, cdoc, "1", segIx, fieldIndex, subFieldIndex);
}
}
}
}
private void AddError(Jgv ediErrs, int errId, string errMsg, JBe cdoc, string errDetailCode, int segIx, int fieldIx, int subIx){
ediErrs.c(errId, errMsg,
cdoc.L(), cdoc.E(), "000", "8", errDetailCode, segIx, fieldIx, subIx);
}
private Jet CompositeRepetition(){
Jet rep = null;
// A failure to get the current repetition is swallowed and null is returned.
try{
rep = this.q();
}
catch(System.Exception){
}
if(rep != null
&& rep.i() <= 0
&& !Jwq.j(C())){
Jeg sf = new Jeg();
sf.j(C());
rep.P(sf);
}
return rep;
}
private void ExpandCompositeValues(){
if(!this.w()){
return;
}
JJr compound = (JJr)((Object)a());
Jwu cmpntField = compound.X(0);
int noCodes = this.repetitionValues.Count;
// A repetition with no components but a value that Jwq.j does not flag gets one component built
// from that value, with the first component's schema node; missing Jet lists are added first.
for(int x = 0; x < noCodes; x++){
while(repetitions.Count <= x){
repetitions.Add(new Jet());
}
Jet rep = (Jet)repetitions[x];
if(rep.i() <= 0
&& !Jwq.j(this.repetitionValues[x])){
Jeg sf = new Jeg();
sf.j(this.repetitionValues[x]);
sf.R(cmpntField);
rep.P(sf);
}
}
}
/// <summary>
/// Rebuilds the copy through gi, u and F: component lists are deep-cloned, plain values copied, and
/// the current repetition restored.
/// </summary>
public override Object Clone(){
JeL retVal = new JeL();
retVal.schemaElement = schemaElement;
retVal.name = name;
retVal.fieldId = fieldId;
retVal.fieldIndex = fieldIndex;
retVal.subFieldIndex = subFieldIndex;
retVal.g(this.useIdentifier);
for(int r = 0; r < repetitionCount; r++){
if(r > 0){
retVal.gi();
}
Jet rep = (Jet)repetitions[r];
if(schemaElement != null ? schemaElement.H() : rep.i() > 0){
for(int x = 0; x < rep.i(); x++){
retVal.u((Jeg)rep.u(x).Clone());
}
}
else{
retVal.F(this.repetitionValues[r]);
}
}
retVal.t(F());
return retVal;
}
}
}
