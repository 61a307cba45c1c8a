/*
 * Parses a text message against a schema tree and validates it. The caller loads schema
 * definitions through S, feeds input through k, then calls j, which reads a three-character tag,
 * finds or requests the matching schema, and walks its groups, composites and elements, appending
 * each matched value as a JJY to the flat list hqd and each failure to c. The recursive parsers
 * share the reader hqc and bracket each attempt with o() and Id(bool), so a failed optional part
 * can be dropped. After parsing, j runs Validate on every element, and a turns the flat list into
 * a tree by wrapping nodes in parents that follow the schema hierarchy.
 */
using System;
using System.Threading.Tasks;
using System.IO;

namespace alviVia {
internal class JJx: Md,Jdh
{

  /// <summary>
  /// Reader over the input, shared by every recursive parse step, which read from it in sequence.
  /// </summary>
  protected internal JJL hqc= new JJL();

  /// <summary>
  /// Schema registry: S loads into it, E looks tags up in it, and yy supplies the validator used by
  /// Validate.
  /// </summary>
  protected internal JJi A= new JJi();

  /// <summary>
  /// Set only when the constructor's owner implements Jdh; FireResolveSchema does nothing while it
  /// is null.
  /// </summary>
  private Jdh resolveHandler= null;

  /// <summary>
  /// Schema chosen by the last j call; both reset methods clear it.
  /// </summary>
  protected internal JJS v= null;

  /// <summary>
  /// Flat list of JJY elements in read order, filled by the parsers and read by Validate and a.
  /// </summary>
  protected internal Joi hqd= new Joi();

  /// <summary>
  /// Errors (JJt) from parsing and validation; E() returns this list.
  /// </summary>
  protected internal Joi c= new Joi();

  #region Methods

 public JJx ( object  owner ,object config )
 :base(config){
  if ( owner is Jdh ) resolveHandler=( Jdh)owner;
  }

public string n(){
 return hqc.M();
 }

public void M(string value){
  hqc.Y(value);
  }

public string i(){
 return hqc.w();
 }

public void a(string value){
  hqc.R(value);
  }

  public Joi E(){
 return c;
 }

  public Joi S(){
 return hqd;
 }

  /// <summary>
  /// A Jqo passes through unchanged; any other failure while loading is wrapped as code 1000.
  /// </summary>
  public async Task S (string schema ) {
 try {
  await A.j (schema); 
  }catch(Jqo){
  throw;
  }catch(Exception ex){
  throw new Jqo( 1000, Jqo.B(ex));
  }
  }

  /// <summary>
  /// yQ and yK do the same reset of lists, reader, registry and current schema; yQ has no await, so
  /// it finishes synchronously.
  /// </summary>
  public virtual async Task yQ () {
 c.Clear();
 hqd.Clear();
 hqc.Qy();
 A.yI();
 this.v= null;
  }

  public virtual void yK(){
 c.Clear();
 hqd.Clear();
 hqc.Qy();
 A.yI();
 this.v= null;
  }

  public async Task k(JaJ input){
  hqc.X(input);
  }

  /// <summary>
  /// Both lists are cleared first so results of an earlier message never mix in.
  /// </summary>
  public async Task j () {
 hqd.Clear();
 c.Clear();
 await hqc.X();
 // The first three characters are the tag that selects the schema.
 string tag= await hqc.u(3);
 JJS schema= await E(tag);
 if(schema== null)throw new Jqo(1001,"Can not find schema \""+tag+"\".");
 this.v= schema;
 bool parsed= await ParseMessage(hqc, schema);
 // Full validation runs only after a successful parse, because Validate inspects neighbouring and
 // earlier elements of hqd.
 if(parsed){
 for(int i= 0;i<hqd.Count;i++){
  JJt error= this.Validate(this.hqd,i,A.yy(),false);
  if(error!= null)c.Add(error);
  }
  }
  }

  /// <summary>
  /// Needs at least one element in hqd. The first element is wrapped until its topmost ancestor's
  /// schema has no parent; that ancestor is the root, and each later element is linked into the
  /// tree relative to its predecessor.
  /// </summary>
  protected internal JJY a(){
 JJY root=(JJY)hqd[0];
 while(root.v.b!= null)root=WrapInParent(root);
 for(int i= 1;i<hqd.Count;i++){
  Link((JJY)hqd[i-1],(JJY)hqd[i]);
  }
 return root;
  }

  /// <summary>
  /// When V holds, current becomes a sibling under previous.e if F holds or a loop boundary lies
  /// between the schemas; otherwise current is wrapped in its parent and linking retries one level
  /// up. When V fails, both sides are raised to where their schema ancestries diverge and linking
  /// restarts there.
  /// </summary>
  private void Link(JJY previous,JJY current){
 JJS previousSchema=previous.v;
 JJS currentSchema=current.v;
 if  (previousSchema.V(currentSchema))
 {
if(currentSchema.F(previousSchema)){
 AddChild(previous.e,current);
 }else{
if(IsLoopBoundary(previousSchema,currentSchema))
 AddChild(previous.e,current);
else {
 JJY parent= WrapInParent(current);
 Link(previous.e,parent);
 }
 }
 }else{
 JJS[]branches= new JJS[2];
this.M(previousSchema,currentSchema,branches);
while(!(previous.v==branches[0])){
 previous= previous.e;
 }
while(!(current.v==branches[1])){
 current= WrapInParent(current);
 }
 Link(previous,current);
 }
 }

  /// <summary>
  /// Each ancestor chain is built by calling j with index 0 for every ancestor. The two lists are
  /// then compared position by position from the start, and branches receives the entries at the
  /// first position where they differ.
  /// </summary>
  protected internal void M(JJS first,JJS second,JJS[]branches){
 Joi firstPath= new Joi();
 Joi secondPath=new Joi();
 while(first!= null){
 firstPath.j(first,0);
 first= first.b;
 }
 while(second!= null){
 secondPath.j(second,0);
 second= second.b;
 }
 int shorter= firstPath.Count>secondPath.Count?secondPath.Count:firstPath.Count;
 int depth= 0;
 while(depth<shorter){
 if(!(firstPath[depth]==secondPath[depth]))break;
 depth++;
 }
 branches[0]=(JJS)firstPath[depth];
 branches[1]=(JJS)secondPath[depth];
 }

  private bool IsLoopBoundary(JJS schema,JJS target){
 while(schema!= null){
 if(schema.I!= null&&!schema.I.a.F(target))return true;
 schema= schema.v;
 }
 return false;
 }

  /// <summary>
  /// Sets the back link and creates the child list on first use.
  /// </summary>
  private void AddChild(JJY parent,JJY child){
 child.e= parent;
 if(parent.d== null)parent.d=new Joi();
 parent.d.Add(child);
 }

  /// <summary>
  /// The new parent copies the child's position fields, has an empty value and takes the parent of
  /// the child's schema.
  /// </summary>
  private JJY WrapInParent(JJY node){
 JJY parent=new JJY(node.htb,node.R,node.G,"",node.v.b);
 AddChild(parent,node);
 return parent;
 }

  /// <summary>
  /// Only the first error from ParseChildren is recorded. A successful parse with no errors so far
  /// still fails if Qe reports input left. An IOException from that check is ignored and the parse
  /// counts as successful.
  /// </summary>
  private async Task<bool> ParseMessage(JJL reader,JJS schema){
 JJt[]errors= new JJt[1];
 bool parsed= await ParseChildren(reader,schema,hqd,errors);
 if(!parsed){
 if(errors[0]!= null)c.Add(errors[0]);
 return false;
 }
  try {
 if(c.Count== 0&&reader.Qe()>0){
 c.Add(new JJt(reader.P(),reader.u(),reader.n(),"Extra data can not be parsed."));
 return false;
 }
 }catch(System.IO.IOException){
  }
 return true;
  }

  /// <summary>
  /// Reads one repetition of the siblings from first through last inclusive, because the loop stops
  /// at last.v. A failure or an empty result calls Id(true) and returns null, which ends the
  /// caller's repeats.
  /// </summary>
  private async Task<Joi> ReadElementRange(JJL reader,JJS first,JJS last){
 Joi elements=new Joi();
 JJt[]errors= new JJt[1];
 reader.o();
 bool failed=false;
 JJS node= first;
 while(!(node== last.v)){
 bool read= await ReadElement(reader,node,elements,errors);
 if(!read){
 failed= true;
 break;
 }
 node= node.v;
 }
 if(failed||elements.Count==0){
 reader.Id(true);
 return null;
 }
 reader.Id(false);
 return elements;
 }

  /// <summary>
  /// Same as ReadElementRange, but each node goes through ParseNode, so composites are allowed.
  /// </summary>
  private async Task<Joi> ReadNodeRange(JJL reader,JJS first,JJS last){
 Joi elements=new Joi();
 JJt[]errors=new JJt[1];
 reader.o();
 bool failed=false;
 JJS node=first;
 while(!(node==last.v)){
 bool read=await ParseNode(reader,node,elements,errors);
 if(!read){
 failed=true;
 break;
 }
 node=node.v;
 }
 if(failed||elements.Count==0){
 reader.Id(true);
 return null;
 }
 reader.Id(false); 
 return elements;
 }

  /// <summary>
  /// Tests, then always discards with Id(true), whether a name from the rule's hsa list parses
  /// right after the tag. Each name is looked up under the schema's parent, then its grandparent;
  /// if neither has it, error 1005 is thrown. A name counts only if it parsed, produced elements,
  /// left no error and passed structure-only validation.
  /// </summary>
  private async Task<bool> MatchesFollowing(JJL reader,JJS schema,int length){
 reader.o();
 await reader.IG(length);
 bool found= false;
 string[]names=schema.R.hsa;
 for(int i= 0;!found&&i< names.Length;i++){
 string name=names[i];
 JJS follow=schema.b.i(name);
 if(follow== null&&schema.b.b!= null)follow=schema.b.b.i(name);
 if(follow== null)throw new Jqo(1005,"Faild to find the follows(\""+name+"\") schema for the element \""+schema.U+"\"");
 Joi elements=new Joi();
 JJt[]errors= new JJt[1];
 bool valid= await ParseNode(reader,follow,elements,errors);
 if(valid){
for(int k= 0;k<elements.Count;k++){
 if(Validate(elements,k,A.yy(),true)!= null){
 valid= false;
break;
}
 }
} 
 found= valid&&elements.Count>0&&errors[0]== null;
 }
 reader.Id(true);
 return found;
  }

  /// <summary>
  /// Like the other range readers but for groups, and a group inside the range may repeat. last
  /// itself is not repeated here because its caller drives those repeats.
  /// </summary>
  private async Task<Joi> ReadGroupRange(JJL reader,JJS first,JJS last){
 Joi elements=new Joi();
 JJt[]errors=new JJt[1];
 reader.o();
 bool failed=false;
 JJS node=first;
 while(!(node==last.v)){
 bool read=await ParseGroup(reader,node,elements,errors);
 if(!read){
 failed=true;
 break;
 }
 if(node!=last&&node.I!= null){
 for(int n= 1;n<node.I.Q;n++){
 Joi repeated=await ReadGroupRange(reader,node.I.a,node);
 if(repeated== null)break;
 for(int k= 0;k<repeated.Count;k++)elements.Add(repeated[k]);
 }
 }
 node=node.v;
 }
 if(failed||elements.Count==0){
 reader.Id(true);
 return null;
 }
 reader.Id(false);
 return elements;
 }

  private async Task<bool> ParseChildren(JJL reader,JJS schema,Joi elements,JJt[]errors){
 JJS node=schema.l;
 while(node!= null){
 bool read=await ParseGroup(reader,node,elements,errors);
 if(!read)return false;
 if(node.I!= null){
 for(int n= 1;n<node.I.Q;n++){
 Joi repeated=await ReadGroupRange(reader,node.I.a,node);
 if(repeated== null)break;
 for(int k= 0;k<repeated.Count;k++)elements.Add(repeated[k]);
 }
 }
 node=node.v;
 }
 return true;
  }

  /// <summary>
  /// If a child fails inside an optional group (t()) whose first read element is not a segment tag,
  /// the partial elements are removed and the group counts as absent. A failure after a segment tag
  /// returns false.
  /// </summary>
  private async Task<bool> ParseGroup(JJL reader,JJS schema,Joi elements,JJt[]errors){
 reader.o();
 int start=elements.Count;
 JJS node=schema.l;
 while(node!= null){
 bool read=await ParseNode(reader,node,elements,errors);
 if(!read){
 JJY head=elements.Count>start?(JJY)elements[start]:null;
 if(schema.t()&&!IsSegmentTag(head)){
 reader.Id(true);
 for(int k=elements.Count-1;k>=start;k--)elements.RemoveAt(k);
 return true;
 }
 reader.Id(false);
 return false;
 }
 if(node.I!= null){
 for(int n= 1;n<node.I.Q;n++){
 Joi repeated=await ReadNodeRange(reader,node.I.a,node);
 if(repeated== null)break;
 for(int k= 0;k<repeated.Count;k++)elements.Add(repeated[k]);
 }
 }
 node=node.v;
 }
 reader.Id(false);
 return true;
  }

  /// <summary>
  /// Reads by literal tag when hsd is set, otherwise with matcher s and then its alternatives in
  /// order until one yields text. An optional tag whose following element does not match is skipped
  /// but still counts as read. An empty value fails only for mandatory schemas. A non-empty value
  /// is stored with its position, and IG moves the reader past it.
  /// </summary>
  private async Task<bool> ReadElement(JJL reader,JJS schema,Joi elements,JJt[]errors){
 string value="";
 if(schema.hsd!= ""){
 value=await MatchTag(reader,schema.hsd);
 if(value!= ""&&schema.t()&&schema.R!= null&&schema.R.hsa!= null){
 bool follows=await MatchesFollowing(reader,schema,value.Length);
 if(!follows)return true;
 }
 }else if(schema.s!= null){
 JJN matcher=schema.s;
 string text=await reader.u(matcher.J);
 value=matcher.P(text);
 if(matcher.v!= null&&value.Length== 0){
 for(int i= 0;i<matcher.v.Count&&value.Length== 0;i++){
 JJN alternative=(JJN)matcher.v[i];
 string candidate=await reader.u(alternative.J);
 value=alternative.P(candidate);
 }
 }
 }
 if(value.Length== 0&&!schema.t()){
 if(errors!= null&&errors.Length!= 0)errors[0]=new JJt(reader.P(),reader.u(),reader.n(),"Failed to read element \""+schema.U+"\"");
 return false;
 }
 if(value.Length>0&&elements!= null){
 elements.Add(new JJY(reader.P(),reader.u(),reader.n(),value,schema));
 await reader.IG(value.Length);
 }
 return true;
  }

  /// <summary>
  /// Reads element children the same way ParseGroup reads nodes. An optional composite with a
  /// failing part is dropped whole and reported as read.
  /// </summary>
  private async Task<bool> ParseComposite(JJL reader,JJS schema,Joi elements,JJt[]errors){
 reader.o();
 int start=elements.Count;
 JJS node=schema.l;
 while(node!= null){
 bool read=await ReadElement(reader,node,elements,errors);
 if(!read){
 if(schema.t()){
 reader.Id(true);
 for(int k=elements.Count-1;k>=start;k--)elements.RemoveAt(k);
 return true;
 }
 reader.Id(false);
 return false;
 }
 if(node.I!= null){
 for(int n= 1;n<node.I.Q;n++){
 Joi repeated=await ReadElementRange(reader,node.I.a,node);
 if(repeated== null)break;
 for(int k= 0;k<repeated.Count;k++)elements.Add(repeated[k]);
 }
 }
 node=node.v;
 }
 reader.Id(false);
 return true;
  }

  /// <summary>
  /// Composites (w()) go through ParseComposite; anything else is read as one element.
  /// </summary>
  private async Task<bool> ParseNode(JJL reader,JJS schema,Joi elements,JJt[]errors){
 if(schema.w())return await ParseComposite(reader,schema,elements,errors);
 return await ReadElement(reader,schema,elements,errors);
  }

  /// <summary>
  /// True only for a three-character uppercase A to Z value equal to the schema's literal tag, e.g.
  /// "ABC" with tag "ABC".
  /// </summary>
  private bool IsSegmentTag(JJY element){
  if(element== null)return false;
  if(!(element.r.Length==3))return false;
  if(!element.v.hsd.Equals(element.r))return false;
  for(int i= 0;i<element.r.Length;i++){
  char ch= element.r[i];
  if(ch<'A'||ch>'Z')return false;
  }
  return true;
  }

  /// <summary>
  /// Returns the tag when the next tag.Length characters equal it, else an empty string.
  /// </summary>
  private async Task<string> MatchTag(JJL reader,string tag){
  string text=await reader.u(tag.Length);
  if(tag.Equals(text)){
  return tag;
  }
  return "";
  }

  /// <summary>
  /// Returns the first rule violation for elements[index], or null. A named validator (rule.v) is
  /// the only check in that case, and a null validator lets the value pass. structureOnly stops
  /// there; full mode continues with range checks, then the following, leading, required and
  /// preventing checks.
  /// </summary>
  private JJt Validate(Joi elements,int index,JJC validator,bool structureOnly){
 JJY element=(JJY)elements[index];
 JJh rule=element.v.R;
 string prefix="["+element.v.U+"] ";
 if(rule== null)return null;
 if(rule.v!= null){
 if(validator!= null&&!validator.i(rule.v,element.r)){
 return new JJt(element.htb,element.R,element.G,prefix+"Invalid value \""+element.r+"\", validator=\""+element.v.R.hsb+"\".");
 }else{
 if(validator!= null)element.O= validator.S(rule.v,element.r);
 return null;
 }
 }
 else if(structureOnly)
 return null;
 else
 {
 // A value that does not parse as a number skips the check; with hrz [1, 99], "150" is reported
 // but "abc" passes.
 if(rule.hrz!= null){
  try{
 long number=long.Parse(element.r);
 if(number<rule.hrz[0]||number>rule.hrz[1]){
  return new JJt(element.htb,element.R,element.G,prefix+"Invalid value \""+element.r+"\", validator=\""+element.v.R.hsb+"\".");
 }
 }catch(System.Exception){
  }
  }
 if(rule.hry!= null){
  try{
 double amount=double.Parse(element.r);
 if(!(amount>=rule.hry[0])||!(amount<=rule.hry[1])){
  return new JJt(element.htb,element.R,element.G,prefix+"Invalid value \""+element.r+"\", validator=\""+element.v.R.hsb+"\".");
 }
 }catch(System.Exception){
  }
  }
 // The next element must exist and its name must be accepted by rule.S.
 if(rule.hsa!= null){
  if(index==elements.Count-1){
  return new JJt(element.htb,element.R,element.G,"The following element is missing for \"["+element.v.U+"]"+element.r+"\", validator=\""+element.v.R.hsb+"\".");
 }
  else{
 JJY next=(JJY)elements[index+1];
 if(!rule.S(next.v.U))
  return new JJt(element.htb,element.R,element.G,"The following element is missing for \"["+element.v.U+"]"+element.r+"\", validator=\""+element.v.R.hsb+"\".");
 } 
 }
 // Scans backwards: an element matching M ends the search without success, and one matching g
 // satisfies it.
 if(rule.t!= null){
  bool leading=false;
 for(int k= index-1;k>=0;k--){
 JJY previous=(JJY)elements[k];
 if(rule.M(previous.v.U)){
break;
}
 if(rule.g(previous.v.U)){
 leading= true;
 break;
}
 }
 if(!leading)
 return new JJt(element.htb,element.R,element.G,"The leading element is missing for \"["+element.v.U+"]"+element.r+"\", validator=\""+element.v.R.hsb+"\".");
}
 // Some earlier element must have w() and j() equal to x[0] and x[1].
 if(rule.x!= null){
  bool required=false;
 for(int k= index-1;k>=0;k--){
 JJY previous=(JJY)elements[k];
 if(previous.w().Equals(rule.x[0])&&previous.j().Equals(rule.x[1])){
 required= true;
 break;
}
 }
 if(!required)
 return new JJt(element.htb,element.R,element.G,"The required element is missing for \"["+element.v.U+"]"+element.r+"\", validator=\""+element.v.R.hsb+"\".");
}
 // The reverse of the required check: a matching earlier element is an error.
 if(rule.w!= null){
  bool prevented=false;
 for(int k= index-1;k>=0;k--){
 JJY previous=(JJY)elements[k];
 if(previous.w().Equals(rule.w[0])&&previous.j().Equals(rule.w[1])){
 prevented= true;
 break;
}
 }
 if(prevented)
 return new JJt(element.htb,element.R,element.G,"The prevent element appears for \"["+element.v.U+"]"+element.r+"\", validator=\""+element.v.R.hsb+"\".");
}
return null;
 }
}

  /// <summary>
  /// On a registry miss, reads the version, raises FireResolveSchema, then looks the tag up again.
  /// The result may still be null, which j reports as error 1001.
  /// </summary>
  protected internal async Task<JJS> E(string tag){
 JJS schema;
 schema=this.A.Y(tag);
 if(schema== null){
 var version=this.ReadVersion();
 await version;
 FireResolveSchema(tag,version.Result);
 }
 schema=this.A.Y(tag);
 return schema;
  }

  /// <summary>
  /// Reads up to the next '\n' and expects "\r\n" in it; if that is absent, error 1004 is raised
  /// and "" returned. The version is the trimmed text after the first "/" of the cut line, or "" if
  /// it has no "/".
  /// </summary>
  private async Task<string> ReadVersion(){
 string line=await hqc.w('\n');

  int index= line.IndexOf("\r\n",System.StringComparison.Ordinal);
 if(index<0){
 FireError(1004,"Failed to parse the message version");
 return "";
}
 line=JqY.UO(line,0,index);
 
  if(!line.Contains("/"))return "";
 index=line.IndexOf("/",System.StringComparison.Ordinal);
 return JqY.KW(line,index+1).Trim();
 }

  public void FireResolveSchema(string name, string version){
 if(this.resolveHandler!=null){

this.resolveHandler.FireResolveSchema(name,version);
}
}

  /// <summary>
  /// With CloseStreamAfterProcessing set, returns the reader's B result as text when mx() holds;
  /// otherwise it calls B with mh() and returns "". Without that setting, the base U applies.
  /// </summary>
  protected internal async override Task<string> U(Jqu settings) {
 string result;
 if(settings.mQ("CloseStreamAfterProcessing")){
 if(settings.mx()){
  result=hqc.B().ToString()??"";
 }
 else
 {
hqc.B(settings.mh());
 result="";
 }
}
else
 result= await base.U(settings);
return result;
  }

  #endregion
}
}
