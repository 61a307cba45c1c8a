/*
 * Container node keeping its children in a linked list through their own next and previous
 * pointers, tracked by first, last and a count. IZ appends after last and sets the parent, while
 * bA with position 1 resets first, last and count to that one child.
 */
namespace alviVia{
internal class JeY : Jef {
private Jef first = null;
private Jef last = null;
private int count = 0;
public override int yv(){
return count;
}
public override Jef yU(){
return this.first;
}
public override Jef yd(){
return last;
}
public override int yx(){
return 0;
}
public override void IZ(Jef tag){
tag.R(this);
InsertAfter(last, tag);
}
public override void bA(Jef tag, int insertAt){
tag.R(this);
if(insertAt == 1){
this.first = last = tag;
count = 1;
}
else{
IZ(tag);
}
}
private void InsertAfter(Jef at, Jef tag){
count++;
if(this.first == null
|| last == null
|| at == null){
this.InsertFirst(tag);
}
else{
Jef n = at.g();
at.L(tag);
tag.L(n);
if(n == null){
last = tag;
}
}
}
private void InsertFirst(Jef tag){
Jef zi = this.first;
if(zi == null){
this.first = last = tag;
tag.t(null);
tag.L(null);
}
else{
tag.L(zi);
tag.t(null);
zi.t(tag);
this.first = tag;
}
}
}
}
