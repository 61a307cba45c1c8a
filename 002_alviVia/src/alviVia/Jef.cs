/*
 * Base node of a navigable tree over parsed documents. Each node keeps a parent and doubly linked
 * sibling pointers, and subclasses expose children, names and a backing JBe through the virtual
 * members. B resolves a path one step at a time, with positional, attribute, last() and
 * field-value conditions. R rebuilds a path of tag[position] steps for a node.
 */
using System;

namespace alviVia{
internal class Jef : Jqr {
private Jef parent = null;
private Jef next = null;
private Jef previous = null;
public Jef k(){
return parent;
}
public void R(Jef newParent){
parent = newParent;
}
public virtual int yv(){
return 0;
}
public virtual Jef yU(){
return null;
}
public virtual Jef yd(){
return null;
}
public virtual string yG(){
return "";
}
public virtual string yr(){
return "";
}
public virtual int yx(){
return 0;
}
public Jef g(){
return next;
}
/// <summary>
/// Setting next also sets the new neighbour's previous pointer, and t does the reverse, so one call
/// links both directions.
/// </summary>
public void L(Jef newNext){
next = newNext;
if(newNext != null){
newNext.previous = this;
}
}
public void t(Jef newPrev){
this.previous = newPrev;
if(newPrev != null){
newPrev.next = this;
}
}
public virtual void IZ(Jef tag){
}
public virtual void bA(Jef tag, int insertAt){
}
public virtual JBe yf(){
return null;
}
public virtual JBe yJ(){
return null;
}
/// <summary>
/// Compares val with the value of the backing document's field named attrName; returns false with
/// no document or no such field.
/// </summary>
public bool M(string attrName, string val){
JBe ndoc = yJ();
if(ndoc == null) return false;
JeL fld = ndoc.n(attrName);
if(fld == null) return false;
return JqY.KQ(val, fld.C());
}
/// <summary>
/// Like M, except that a null val matches any existing field.
/// </summary>
public bool w(string fieldName, string val){
JBe ndoc = yJ();
if(ndoc == null) return false;
JeL fld = ndoc.n(fieldName);
if(fld == null) return false;
return val == null || JqY.KQ(val, fld.C());
}
public virtual bool ys(string name){
if((name == null || name.Length == 0)
|| name.Equals("*")){
return true;
}
if(JqY.KQ(name, yG())){
return true;
}
return JqY.KQ(name, yr());
}
/// <summary>
/// With matchOnly false, the step chooses among this node's children; with it true, the step's name
/// and condition are tested on this node itself, which is returned on success. When pathParser.j()
/// is true afterwards, the search continues from the result with matchOnly false.
/// </summary>
public Jef B(Jow pathParser, bool matchOnly){
Jef retVal = null;
string name = pathParser.F();
if(name.Equals(".")){
retVal = this;
}
else if(name.Equals("..")){
retVal = parent;
}
else{
int ix = 0;
int ix2 = 0;
string cond = "";
if((ix = name.IndexOf("[", StringComparison.Ordinal)) > -1){
ix2 = name.IndexOf("]", ix, StringComparison.Ordinal);
cond = JqY.UO(name, ix + 1, ix2).Trim();
name = JqY.UO(name, 0, ix).Trim();
}
// find the matching element
if(name.Length > 0
& matchOnly
&& !this.ys(name)){
return null;
}
else if(cond.Length > 0
&& yU() != null){
// Positions are 1-based: [2] is the second child matching name. Positions beyond yv() give null,
// and under matchOnly only [1] can succeed.
if(Jef.IsNumber(cond)){
ix = Jef.ToNumber(cond);
if(ix < 1
|| ix > yv()){
return null;
}
if(!matchOnly){
retVal = yU();
while(retVal != null){
if(retVal.ys(name)){
ix--;
}
if(ix == 0){
break;
}
retVal = retVal.next;
}
}
else if(!(ix == 1)){
return null;
}
}
else if(cond.StartsWith("@", StringComparison.Ordinal)){
string attrName = "";
String val = "";
// For @ID='5', the name is ID and the quotes at both ends are skipped, giving 5; without an equals
// sign only the name is taken.
if((ix = cond.IndexOf("=", 1, StringComparison.Ordinal)) > 1){
attrName = JqY.UO(cond, 1, ix).Trim();
ix++;
ix2 = cond.Length - 1;
char quote = cond[ix2];
if(quote == '\"'
|| quote == '\''){
while(ix < ix2 && cond[ix] == quote){
ix++;
}
}
quote = cond[ix2];
if(quote == '\"'
|| quote == '\''){
while(ix2 >= ix && cond[ix2] == quote){
ix2--;
}
}
val = JqY.UO(cond, ix, ix2+1).Trim();
}
else{
attrName = JqY.KW(cond, 1).Trim();
}
if(!matchOnly){
retVal = yU();
while(retVal != null){
if(retVal.ys(name)
&& retVal.M(attrName, val)){
break;
}
retVal = retVal.next;
}
}
else if(!this.M(attrName, val)){
return null;
}
}
else if(cond.StartsWith("last()", StringComparison.Ordinal)){
// last() is the last matching child, and last()-2 steps back over two more matches; a non-numeric
// offset returns null.
ix2 = 0;
if((ix = cond.IndexOf("-", StringComparison.Ordinal)) > -1){
string offset = JqY.KW(cond, ix + 1).Trim();
if(Jef.IsNumber(offset)){
ix2 = Jef.ToNumber(offset);
}
else{
return null;
}
}
retVal = yd();
while(retVal != null){
if(retVal.ys(name)){
if(ix2 == 0){
break;
}
ix2--;
}
retVal = retVal.previous;
}
}
else {
// Any other condition is a field test such as NAME=x, or a bare field name compared with an empty
// value.
string fieldName = "";
string val = "";
if((ix = cond.IndexOf("=", StringComparison.Ordinal)) > 0){
fieldName = JqY.UO(cond, 0, ix).Trim();
ix++;
ix2 = cond.Length - 1;
char quote = cond[ix2];
if(quote == '\"'
|| quote == '\''){
while(ix < ix2 && cond[ix] == quote){
ix++;
}
}
quote = cond[ix2];
if(quote == '\"'
|| quote == '\''){
while(ix2 >= ix && cond[ix2] == quote){
ix2--;
}
}
val = JqY.UO(cond, ix, ix2+1).Trim();
}
else{
fieldName = cond.Trim();
val = "";
}
if(!matchOnly){
retVal = yU();
while(retVal != null){
if(retVal.ys(name)
&& retVal.w(fieldName, val)){
break;
}
retVal = retVal.next;
}
}
else if(!this.w(fieldName, val)){
return null;
}
}
}
else if(!matchOnly){
retVal = yU();
while(retVal != null){
if(retVal.ys(name)){
break;
}
retVal = retVal.next;
}
}
}
if(matchOnly){
retVal = this;
}
if(pathParser.j() && retVal != null){
return retVal.B(pathParser, false);
}
return retVal;
}
public virtual String R(){
if(parent != null){
return parent.F(this);
}
return "";
}
/// <summary>
/// Gives the child's 1-based position among siblings with the same tag: the second TX child of a
/// root gives /TX[2]. A node that is not a child yields only this node's path.
/// </summary>
protected internal string F(Jef child){
string retVal = R();
int ix = 0;
string tag = child.yG();
Jef curNd = yU();
while(curNd != null){
if(JqY.KQ(tag, curNd.yG())){
ix++;
}
if(curNd == child){
return retVal + "/" + tag + "[" + ix + "]";
}
curNd = curNd.g();
}
return retVal;
}
private static bool IsNumber(string str){
int len = str.Length;
for(int i = 0; i < len; i++){
if(!Char.IsDigit(str[i])){
return false;
}
}
return true;
}
private static int ToNumber(string str){
int r = 0;
int len = str.Length;
for(int x = 0; x < len; x++){
r = (r*10) + (str[x] - '0');
}
return r;
}
}
}
