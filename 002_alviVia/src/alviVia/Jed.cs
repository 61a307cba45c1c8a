/*
 * Configures how EDI data is parsed and validated, loads schemas, and holds the parsed pieces and
 * the payloads. Jed keeps the chosen standard, a validation level and several delimiter flags. Ir
 * builds a parser for the standard and the setters push flags into it. Schema settings are copied
 * into the JtK collection before each load. U reads or writes these settings by property name, and
 * c routes validation errors by level. Jeg is a simple value or a list of child Jeg objects bound
 * to schema definitions, stored through Jet. Jex carries a payload's bytes, text, content type,
 * charset and file name.
 */
using System;
using System.Collections;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
namespace alviVia {
  internal class Jed : alviVia.Md,alviVia.Jgv {
  /// <summary>
  /// Numeric codes taken by Ir and returned by P(); Ir's switch picks the parser class from them.
  /// </summary>
  private const int StandardX12 = 0;
  private const int StandardHL7 = 1;
  private const int StandardEdifact = 2;
  private const int StandardTradacoms = 3;
  private const int StandardOdette = 4;
  private const int StandardVda = 5;
  private const int StandardJson = 6;
  private const int StandardNcpdp = 7;
  /// <summary>
  /// Levels for validationLevel: c forwards to b at Warn, throws at Fail and drops the error at
  /// None.
  /// </summary>
  private const int ValidationNone = 0;
  private const int ValidationWarn = 1;
  private const int ValidationFail = 2;
  public Jed(object owner) : base(owner) {
  }
  private string xsdLoopIdentifier = "Loop";
  private string xsdRootElement = "";
  private string schemaVersion = "";
  private string schemaType = "";
  private string schemaDictionaryFile = "";
  private int standard = 0;
  public int P() {
    return this.standard;
  }
  /// <summary>
  /// Replaces the parser with a new one for the standard and copies the current flags into it, so
  /// flags set earlier carry over. A value matching no case changes standard but keeps the previous
  /// parser.
  /// </summary>
  public virtual void Ir(int x) {
    this.standard = x;
    switch (standard) {
      case StandardX12 :
      this.parser = new Jxu(this.repetitionSeparatorInIsa11);
      ((Jxu)parser).L(this.allowSpaceComponentDelimiter);
      ((Jxu)parser).es(this.checkIsaQualifiers);
      ((Jxu)parser).B(this.allowGs6DigitsDate);
      break;
      case StandardNcpdp :
      this.parser = new JwY();
      break;
      case StandardHL7 :
      this.parser = new Jwo();
      ((Jwo)parser).es(this.checkIsaQualifiers);
      break;
      case StandardEdifact :
      this.parser = new JdJ(this.repetitionSeparatorInIsa11);
      ((JdJ)parser).M(this.allowSpaceComponentDelimiter);
      ((JdJ)parser).es(this.checkIsaQualifiers);
      break;
      case StandardTradacoms :
      this.parser = new Jxh();
      break;
      case StandardOdette :
      this.parser = new JxC();
      break;
      case StandardVda :
      this.parser = new JdM();
      break;
      case StandardJson :
      this.parser = new Jwa();
      ((Jwa)parser).w(this.repetitionSeparatorInIsa11);
      ((Jwa)parser).n(this.allowSpaceComponentDelimiter);
      ((Jwa)parser).a(this.jsonElementPrefix);
      ((Jwa)parser).B(this.outputCommentsToJson);
      ((Jwa)parser).es(this.checkIsaQualifiers);
      break;
    }
  }
  private int schemaFormat = 0;
  public int j() {
    return this.schemaFormat;
  }
  public void Y(int x) {
    this.schemaFormat = x;
  }
  private int validationLevel = ValidationWarn;
  public int D() {
    return this.validationLevel;
  }
  public void R(int x) {
    this.validationLevel = x;
  }
  private bool repetitionSeparatorInIsa11 = true;
  public bool t() {
    return this.repetitionSeparatorInIsa11;
  }
  /// <summary>
  /// Stores the flag and, for X12, EDIFACT and JSON, pushes it into the current parser through a
  /// cast to that standard's parser class, which matches what Ir built for the same standard.
  /// </summary>
  public void X(bool x) {
    this.repetitionSeparatorInIsa11 = x;
    if (this.standard == StandardX12) {
      alviVia.Jxu x12Parser;
      x12Parser = (alviVia.Jxu)parser;
      x12Parser.S(x);
    }
    if (this.standard == StandardEdifact) {
      alviVia.JdJ edifactParser;
      edifactParser = (alviVia.JdJ)parser;
      edifactParser.B(x);
    }
    if (this.standard == StandardJson) {
      alviVia.Jwa jsonParser;
      jsonParser = (alviVia.Jwa)parser;
      jsonParser.w(x);
    }
  
  }
  private bool allowSpaceComponentDelimiter = true;
  public bool S() {
    return this.allowSpaceComponentDelimiter;
  }
  /// <summary>
  /// Same pattern as X: the flag is stored and then pushed into the X12, EDIFACT or JSON parser
  /// through a cast chosen by standard.
  /// </summary>
  public void B(bool x) {
    this.allowSpaceComponentDelimiter = x;
    if (this.standard == StandardX12) {
      alviVia.Jxu x12Parser;
      x12Parser = (alviVia.Jxu)parser;
      x12Parser.L(x);
    }
    if (this.standard == StandardEdifact) {
      alviVia.JdJ edifactParser;
      edifactParser = (alviVia.JdJ)parser;
      edifactParser.M(x);
    }
    if (this.standard == StandardJson) {
      alviVia.Jwa jsonParser;
      jsonParser = (alviVia.Jwa)parser;
      jsonParser.n(x);
    }
  
  }
  private string jsonElementPrefix = "";
  public string M() {
    return this.jsonElementPrefix;
  }
  public void a(string x) {
    this.jsonElementPrefix = x;
  }
  private bool checkIsaQualifiers = true;
  public bool V() {
    return this.checkIsaQualifiers;
  }
  public virtual void w(bool x) {
    this.checkIsaQualifiers = x;
    // The parser is only updated when its current value from S() differs from the new one.
    if (parser  !=  null) if (parser.S()  !=  this.checkIsaQualifiers) parser.es(this.checkIsaQualifiers);
  }
  private bool allowGs6DigitsDate = false;
  public bool H() {
    return this.allowGs6DigitsDate;
  }
  public void u(bool x) {
    this.allowGs6DigitsDate = x;
    // Only the X12 parser takes this flag; for other standards it is just stored and used the next
    // time Ir builds an X12 parser.
    if (this.standard == StandardX12 && parser != null) {
      ((alviVia.Jxu)parser).B(this.allowGs6DigitsDate);
    }
  }
  private int xmlCommentsMode = 0;
  public int k() {
    return this.xmlCommentsMode;
  }
  public void P(int x) {
    this.xmlCommentsMode = x;
  }
  private bool outputCommentsToJson = true;
  public bool i() {
    return this.outputCommentsToJson;
  }
  public void H(bool x) {
    this.outputCommentsToJson = x;
  }
  private alviVia.JtK schemas = new alviVia.JtK();
  public alviVia.JtK g() {
    return this.schemas;
  }
  public virtual void Ix(alviVia.JtK x) {
    this.schemas = x;
  }
  /// <summary>
  /// Thin delegates to the current parser, so their results change whenever Ir swaps it.
  /// </summary>
  protected internal alviVia.Jwf B() {
    return parser.i();
  }
  protected internal void D(alviVia.Jwf o) {
    parser.yZ(o);
  }
  protected internal alviVia.Jwz X() {
    return parser;
  }
  public string E() {
    return parser.ey();
  }
  /// <summary>
  /// The default Jxu matches standard 0 but is built without the flag arguments Ir passes; the
  /// flags reach it only after Ir or a setter runs.
  /// </summary>
  private alviVia.Jwz parser = new alviVia.Jxu();
  /// <summary>
  /// The five schema settings are copied into schemas before the load because the load reads them.
  /// IJ and Ip repeat this for the async and sync loads from a JaJ.
  /// </summary>
  public virtual async System.Threading.Tasks.Task If(string schemaFileName) {
    schemas.B(xsdLoopIdentifier);
    schemas.o(xsdRootElement);
    schemas.V(schemaVersion);
    schemas.j(schemaType);
    schemas.F(schemaDictionaryFile);
    await schemas.a(schemaFileName, schemaFormat);
  }
  /// <summary>
  /// Reads the source schema with JPY and writes the JxS it returns to destination. Only the loop
  /// identifier and root element are applied here, not version, type or dictionary file.
  /// </summary>
  public async System.Threading.Tasks.Task P(string source, string destination) {
    alviVia.JPY reader;
    alviVia.JxS schema;
    alviVia.oB writer;
    reader = new alviVia.JPY();
    reader.R(xsdLoopIdentifier);
    reader.i(xsdRootElement);
    schema = await reader.S(source);
    writer = schema.w();
    await writer.iS(destination);
  }
  /// <summary>
  /// Returns the same text as the printSchemas property and finishes without awaiting anything.
  /// </summary>
  public async System.Threading.Tasks.Task<string> L() {
    return PrintSchemas();
  }
  public virtual async System.Threading.Tasks.Task IJ(alviVia.JaJ doc) {
    schemas.B(xsdLoopIdentifier);
    schemas.o(xsdRootElement);
    schemas.V(schemaVersion);
    schemas.j(schemaType);
    schemas.F(schemaDictionaryFile);
    await schemas.n (doc, schemaFormat);
  }
  public virtual void Ip(alviVia.JaJ doc) {
    this.schemas.B(xsdLoopIdentifier);
    this.schemas.o(xsdRootElement);
    this.schemas.V(schemaVersion);
    this.schemas.j(schemaType);
    this.schemas.F(schemaDictionaryFile);
    this.schemas.w(doc, schemaFormat);
  }
  /// <summary>
  /// Property dispatcher. Each branch matches a name with mQ. When mx() is true the call is a read
  /// and returns the current value as a string. Otherwise it writes from mJ (string), mh (bool) or
  /// mZ (int) and returns "". Names matching no branch go to the base class.
  /// </summary>
  protected internal override async System.Threading.Tasks.Task<string> U (alviVia.Jqu be) {
    if (be.mQ("XsdLoopIdentifier")) {
      if (be.mx()) return this.xsdLoopIdentifier;
      this.xsdLoopIdentifier = be.mJ();
    }
    else if (be.mQ("XsdRootElement")) {
      if (be.mx()) return this.xsdRootElement;
      this.xsdRootElement = be.mJ();
    }
    else if (be.mQ("ISA11IsRepetitionSeparator")) {
      
      if (be.mx()) return this.t().ToString();
      X(be.mh());
    }
    else if (be.mQ("AllowSpaceCharAsComponentDelimiter")) {
      
      if (be.mx()) return this.S().ToString();
      B(be.mh());
    }
    else if (be.mQ("CheckISAQualifiers")) {
      
      if (be.mx()) return this.V().ToString();
      w(be.mh());
    }
    else if (be.mQ("X12AllowGS6DigitsDate")) {
      
      if (be.mx()) return this.H().ToString();
      u(be.mh());
    }
    else if (be.mQ("printSchemas") && be.mx()) {
      return PrintSchemas();
    }
    else if (be.mQ("SchemaVersion")) {
      if (be.mx()) return this.schemaVersion;
      this.schemaVersion = be.mJ();
    }
    else if (be.mQ("SchemaType")) {
      if (be.mx()) return this.schemaType;
      this.schemaType = be.mJ();
    }
    else if (be.mQ("SchemaDictionaryFile")) {
      if (be.mx()) return this.schemaDictionaryFile;
      this.schemaDictionaryFile = be.mJ();
    }
    else if (be.mQ("AddSchemaFilename") && !be.mx()) {
      this.schemas.BF(be.mJ());
    }
    else if (be.mQ("UseXMLComments")) {
      // A read reports "True" only for mode 1, so mode 2 reads as "False". A write of "2" (after
      // trimming) stores 2 through mZ; any other value is read as a bool, so "True" stores 1.
      if (be.mx()) return (this.k() == 1) ? "True" : "False";
      if (be.mJ().Trim().Equals(2.ToString())) this.P(be.mZ());
    else this.P(be.mh() ? 1 : 0);
    }
    else if (be.mQ("OutputCommentsToJSON")) {
      
      if (be.mx()) return this.i().ToString();
      H(be.mh());
    }
    else if (be.mQ("StrictSchemaValidation")) {
      // Reads give the numeric level, e.g. "1" for Warn, although the setter also accepts the
      // names.
      if (be.mx()) return this.D().ToString();
      this.SetStrictSchemaValidation(be.mJ());
    }
    else if (be.mQ("EDIStandard")) {
      if (be.mx()) return this.P().ToString();
      // Setting the standard rebuilds the parser through Ir.
      this.Ir(be.mZ());
    }
    else if (be.mQ("CacheJSONSchemas")) {
      
      // The cache flag is static on TransactionSchemaParser, so it is shared by all instances;
      // turning it off also clears the cache.
      if (be.mx()) return alviVia.TransactionSchemaParser.UseDictionaryCache.ToString();
      alviVia.TransactionSchemaParser.UseDictionaryCache = be.mh();
      if (!be.mh()) alviVia.TransactionSchemaParser.ClearCache();
      
    }
    else if (be.mQ("ClearSchemaCache")) {
      alviVia.TransactionSchemaParser.ClearCache();
    }
    else if (be.mQ("JSONElementPrefix")) {
      if (be.mx()) return this.M() ?? "";
      this.a(be.mJ());
    }
    else return await base.U(be);
    return "";
  }
  /// <summary>
  /// Called by Jeg validation through Jgv. At Fail only the message is kept, under code 1099; all
  /// other arguments are lost.
  /// </summary>
  public void c(int errorCode, string message, int lineNumber, string segmentTag, string elementId, string category, string severity, int elementIndex, int elementPosition, int componentIndex) {
    if (this.D() == ValidationWarn) {
      b(errorCode, message, lineNumber, segmentTag, elementId, category, severity, elementIndex, elementPosition, componentIndex);
    }
    else if (this.D() == ValidationFail) {
      throw new alviVia.Jqo(1099, message);
    }
  }
  /// <summary>
  /// Empty hook. At Warn level errors end here unless a subclass overrides it.
  /// </summary>
  public virtual void b(int errorCode, string message, int lineNumber, string segmentTag, string elementId, string category, string severity, int elementIndex, int elementPosition, int componentIndex) {
  }
    /// <summary>
    /// Writes each JxS in the schema list as its S() line followed by its Jth children indented two
    /// spaces. The dashed separator depends on the list index, not on whether a schema was already
    /// written.
    /// </summary>
    private string PrintSchemas() {
	  StringBuilder output = new StringBuilder();
	  Joi list;
	  list = this.schemas.a();
	  for (int index = 0; index < list.Count; index++) {
	    object item;
	    item = list[index];
	    if (item is alviVia.JxS) {
	      alviVia.JxS schema;
	      schema = (alviVia.JxS)item;
	      int indent;
	      indent = 0;
	      if (index > 0) output.Append("\r\n------------------------------------------\r\n");
	      output.Append(schema.S());
	      output.Append("\r\n");
	      indent += 2;
	      for (int child = 0; child < schema.Y(); child++) {

		object node;
		node = schema.Y(child);
		if (node is alviVia.Jth) AppendNode(indent, (alviVia.Jth)node, output);
		
	      }
	    }
	    
	  }
	  return output.ToString();
    }
    /// <summary>
    /// Writes one line per node, its S() text followed by either "[NOT USED]" or "[g,M]", then
    /// recurses. Each level adds two spaces, so a schema's child is at 2 and a grandchild at 4.
    /// </summary>
    private void AppendNode(int indent, alviVia.Jth node, StringBuilder output) {
	  for (int i = 0; i < indent; i++) {
	    output.Append(" ");
	  }
	  output.Append(node.S());
	  if (node.V()) {
	    output.Append("[NOT USED]");
	  }
	  else {
	    output.Append("[");
	    output.Append(node.g()); output.Append(",");
	    output.Append(node.M()); output.Append("]");
	  }
	  output.Append("\r\n");
	  indent += 2;
	  for (int i = 0; i < node.Y(); i++) {
	    object child;
	    child = node.Y(i);
	    if (child is alviVia.Jth) AppendNode(indent, (alviVia.Jth) child, output);
	  }
    }
  /// <summary>
  /// "Fail" or "2" gives Fail and "Warn" or "1" gives Warn. Any other value, such as "0" or "None",
  /// gives None.
  /// </summary>
  private void SetStrictSchemaValidation(string x) {
	 if (JqY.KQ(x, "Fail") || x.Equals("2"))  validationLevel = ValidationFail;
	 else if (JqY.KQ(x, "Warn") || x.Equals("1"))  validationLevel = ValidationWarn;
   else validationLevel = ValidationNone;
  }
  /// <summary>
  /// Looks up a schema by x using the current parser.
  /// </summary>
  internal alviVia.JxS S(string x) {
    return this.schemas.o(X(), x);
  }
  internal char o(alviVia.Jqu x) {
    return this.u(x, false);
  }
  /// <summary>
  /// The value must be exactly one character: "*" gives '*'. An empty value gives '\0' only when
  /// allowEmpty is set; otherwise it throws with the property name from mf().
  /// </summary>
  internal char u(alviVia.Jqu x, bool allowEmpty) {
    string text;
    text = x.mJ();
    if (text.Length == 1) return text[0];
    else if (allowEmpty && text.Length == 0) return '\0';
    else throw new alviVia.Jqo(0, "Invalid value for property: " + x.mf());
  }
  }
  /// <summary>
  /// Parsed element or component. A simple one holds text; a composite holds child Jeg objects,
  /// each bound to the definition at its position.
  /// </summary>
  internal sealed class Jeg : alviVia.Jet {
    private string text = "";
    private string name = "";
    private string description = "";
    private alviVia.Jwu definition = null;
    private bool useDescription = false;
    private int position = 0;
    public Jeg() {
    }
    public void w(alviVia.Jwu schema) {
    k(schema, "");
    }
    /// <summary>
    /// Rebinds to schema, resets the text (null becomes ""), clears all children and copies name
    /// and description from the definition.
    /// </summary>
    public void k(alviVia.Jwu schema, string value) {
	  definition = schema;
	  this.text = (value == null) ? "" : value;
	  position = 0;
	  base.n();
	  if (definition != null) {
	    name = definition.M();
	    this.description = definition.t();
	  }
	  else {
		  name = "";
		  this.description = "";
	  }
    }
    /// <summary>
    /// Display name: the description when useDescription is on and it is non-empty, else the name.
    /// </summary>
    public string k() {
	  return (useDescription  &&  this.description.Length > 0) ? this.description : name;
    }
    /// <summary>
    /// With useDescription on and a definition bound, returns the definition's M(). Otherwise
    /// returns the name, falling back to the description when JqY.bL holds for the name.
    /// </summary>
    public string P() {
	  if (useDescription && D() != null) return D().M();
	  else if (!JqY.bL(name)) return name;
	  else return this.description;
    }
    public void g(string value) {
      this.name = value;
    }
    /// <summary>
    /// Applies the flag to every existing child, recursively.
    /// </summary>
    public void P(bool on) {
	  useDescription = on;
	  for (int i  = 0; i < base.i(); i++) {
		u(i).P(useDescription);
	  }
    }
    public string a() {
	  return text;
    }
    public void j(string value) {
	  this.text = value;
	  if (text == null) text = "";
    }
    /// <summary>
    /// Indexes at or beyond the child count throw the error built by Jwq.k.
    /// </summary>
    public string M(int index) {
	  if (!(index < base.i())) {
	    throw alviVia.Jwq.k(k(), index);
	  }
	  return u(index).a();
    }
	/// <summary>
	/// Bounded by MaxCount, not by the current count. With one child, setting index 3 adds empty
	/// children 1 and 2, then child 3.
	/// </summary>
	public void g(int index, string value) {
	  if (index < 0 || !(index < MaxCount())) {
	    throw alviVia.Jwq.k(k(), index);
	  }
	  GetOrCreate(index).j(value);
	}
    public alviVia.Jwu D() {
      return this.definition;
    }
    /// <summary>
    /// Rebinding a composite also rebinds each existing child to the definition at its position.
    /// </summary>
    public void R(alviVia.Jwu value) {
	  this.definition = value;
	  if (definition != null) {
	    name = definition.M();
	    this.description = definition.t();
	    if (definition.H()) {
	      alviVia.JJr composite;
	      composite = (alviVia.JJr)definition;
	      for (int index  = 0; index < base.i(); index++) {
		u(index).R(composite.X(index));
	      }
	    }
	  }
    }

    /// <summary>
    /// Composite when the definition says H(); an unbound element counts as composite only if it
    /// has children.
    /// </summary>
    public bool V() {
	  if (definition != null) return definition.H();
	  else return base.i() > 0;
    }
    public Jeg n(int i) {
	  if (!(base.i() > i)) {
	    return null;
	  }
	  return u(i);
    }
    public int S() {
	  return base.i();
    }
    /// <summary>
    /// Count with trailing empty children dropped. Trimming continues while the last child is empty
    /// and either this element or that child has i() true. Children "A", "", "" all with i() true
    /// give 1.
    /// </summary>
    public int j() {
	  int count;
	  count = base.i();
	  while (count > 0) {
	    Jeg last;
	    last = u(count - 1);
	    if (!last.n() || (!i() && !last.i())) break;
	    count--;
	  }
	  return count;
    }
    /// <summary>
    /// True when unbound or definition.C() holds. ValidateComponents reports a missing position as
    /// required when C() is false.
    /// </summary>
    public bool i() {
      return (definition == null || definition.C());
    }
    public bool n() {
      return (text == null || text.Length == 0);
    }
    /// <summary>
    /// 0 when unbound, 9 for a composite, else the simple definition's o().
    /// </summary>
    public int M() {
	  if (definition == null) return 0;
	  else if (V()) return 9;
	  else {
	    alviVia.Jtu simple;
	    simple = (alviVia.Jtu)definition;
	    return simple.o();
	  }
    }
    /// <summary>
    /// An unbound component gets the composite's definition for the next position, which is the
    /// current count. A simple definition cannot take components and throws 1099.
    /// </summary>
    public void V(Jeg component) {
	  int count;
	  count = base.i();
	  if (component.D() == null && definition != null) {
	    if (definition.H()) {
	      alviVia.JJr composite;
	      composite = (alviVia.JJr)definition;
	      component.R(composite.X(count));
	    }
	    else {
	      string message;
	      message = "Schema says component " + k() + " is simple, but document contains composites.";
	      throw new alviVia.Jqo(1099, message);
	      
	    }
	  }
	  this.P(component);
    }
    /// <summary>
    /// A simple element writes nothing when it is empty and i() is true. A composite writes all
    /// children when full is set, otherwise only the j() count, joined by format.w().
    /// </summary>
    public void n(alviVia.Jwf format, bool full, StringBuilder output) {
	  if (!V()) {
	    if (!i() || !n()) {
	      alviVia.Jwz.k((alviVia.Jtu) definition, a(), format, output);
	    }
	  }
	  else {
	    for (int count = full ? S() : j(), index = 0; index < count; index++) {
	      u(index).n(format, full, output);
	      if (index < count - 1) output.Append(format.w());
	    }
	  }
    }
    /// <summary>
    /// Composites check their children; simple elements are checked against their definition
    /// through JBe.Y with component index 0.
    /// </summary>
    public void S(alviVia.JBe context, int index, alviVia.Jgv handler) {
	  if (V()) {
	    ValidateComponents(context, index, handler);
	  }
	  else {
	    alviVia.JBe.Y(context, handler, (alviVia.Jtu) definition, a(), index, 0);
	  }
    }
  /// <summary>
  /// Deep copy. useDescription is set before children are added, so its propagation loop does
  /// nothing here; each child clone carries its own flag. Cloned children already have definitions,
  /// so V does not rebind them.
  /// </summary>
  public override Object Clone() {
    Jeg copy;
    copy = new Jeg();
    copy.definition = definition;
    copy.name = name;
    copy.description = description;
    copy.P(useDescription);
    if (V()) {
      for (int index = 0; index < base.i(); index++) {
		copy.V((Jeg)u(index).Clone());
      }
    }
    else {
      copy.text = text;
    }
    return copy;
  }
  /// <summary>
  /// An unbound element gives a null composite, so nothing is bound. A null slot inside the list is
  /// replaced in place. An index past the end appends bound empty fillers, then the new component.
  /// The result is read back through u.
  /// </summary>
  private Jeg GetOrCreate(int index) {
    alviVia.JJr composite;
    composite = (alviVia.JJr)definition;
    int count;
    count = base.i();
    Jeg component;
    component = null;
    if (index < count) {
      component = u(index);
    }
    if (component == null) {
      component = new Jeg();
      AssignDefinition(component, composite, index);
      if (index < count) {
		M(component, index);
      }
      else if (!(index < count)) {
	for (int filler = count; filler < index; filler++) {
	  alviVia.Jeg empty;
	  empty = new alviVia.Jeg();
	  AssignDefinition(empty, composite, filler);
	  P(empty);
	}
	P(component);
      }
      component = u(index);
    }
    return component;
  }
  /// <summary>
  /// An unbound element allows up to 999999999 positions; a bound one allows the composite's t().
  /// </summary>
  private int MaxCount() {
    if (definition == null) return 999999999;
    else return ((alviVia.JJr)definition).t();
  }
    private void AssignDefinition(Jeg component, alviVia.JJr composite, int index) {
	  if (composite != null) {
	    component.w(composite.X(index));
	  }
    }
    /// <summary>
    /// Fills in the context's L() and E() values and the fixed "000" and "8" arguments for every
    /// component error.
    /// </summary>
    private void Report(alviVia.Jgv handler, int errorCode, string message, alviVia.JBe context, string severity, int elementIndex, int elementPosition, int componentIndex) {
	  handler.c(errorCode, message, context.L(), context.E(), "000", "8", severity, elementIndex, elementPosition, componentIndex);
    }
    /// <summary>
    /// With no handler, nothing is checked. When i() is true and the first child is missing or
    /// empty, the whole composite is skipped. Each child is validated with its 1-based position.
    /// Only the first missing position is checked: with t() of 4 and two children, position 2 is
    /// reported as code 13 if required, but position 3 is never checked.
    /// </summary>
    private void ValidateComponents(alviVia.JBe context, int index, alviVia.Jgv handler) {
	  if (handler == null) return;
	  Jeg component;
	  component = null;
	  if (i()) {
	    if (!(base.i() > 0)) return;
	    component = u(0);
	    if (component.n()) return;
	  }
	  for (int i = 0; i < base.i(); i++) {
	    component = u(i); 
	    component.S(context, i+1, handler);
	  }
	  if (definition != null) {
	    alviVia.JJr composite;
	    composite = (alviVia.JJr) definition;
	    if (composite.t() > base.i()) {
	      alviVia.Jwu missing;
	      missing = composite.X(base.i());
	      if (!missing.C()) {
		string message;
		message = "Sub component " + missing.M() + " is required, but it's missing.";
		Report(handler, 13, message, context, "1", index, context.q(index), context.o(index));
	      }
	      
	    }
	  }
    }

  }
  /// <summary>
  /// Ordered list of child Jeg objects: n clears, i counts, P appends, u reads and M replaces;
  /// out-of-range indexes throw from the list.
  /// </summary>
  internal class Jet : alviVia.Jqr {
	private System.Collections.Generic.IList<alviVia.Jeg> items = new System.Collections.Generic.List<alviVia.Jeg>();
	public Jet() {
	}
	public void n() {
	  this.items.Clear();
	}
	public int i() {
	  return this.items.Count;
	}
	public void P(alviVia.Jeg item) {
	  this.items.Add(item);
	}
	public alviVia.Jeg u(int index) {
	  return this.items[index];
	}
	public void M(alviVia.Jeg item, int index) {
	  this.items[index] = item;
	}
  }
  /// <summary>
  /// Payload holder: raw bytes, text, content type, charset, file name, a source document and a
  /// result document.
  /// </summary>
  internal class Jex : alviVia.Jqr {
    private byte[] data = alviVia.Jqf.k;
    public byte[] t() {
      return this.data;
    }
    public void M(byte[] value) {
      // Null is replaced with Jqf.k, so t() never returns null.
      this.data = (value == null) ? alviVia.Jqf.k : value;
    }
	public void R(byte[] value, int index, int count) {
      // Stores what JqY.S returns for the given range of value.
      this.data = alviVia.JqY.S(value, index, count);
    }
    private string contentType = "application/edi-x12";
    public string i() {
      return this.contentType;
    }
    /// <summary>
    /// Stores the type and scans its parameters from hd.B; each charset parameter overwrites
    /// charset, so the last one wins. A type without a charset keeps the previous charset.
    /// </summary>
    public void w(string value) {
      this.contentType = value;
      alviVia.Joi parameters;
      parameters = alviVia.hd.B(value);
      for (int index = 0; index < parameters.Count; index++) {
	alviVia.hd parameter;
	parameter = (alviVia.hd)parameters[index];
	if (parameter.P("charset")) {
	  this.charset = parameter.D();
	}
	
      }
      
    }
    private string text = "";
    public string B() {
      return this.text;
    }
    /// <summary>
    /// Sets the text and replaces data with the bytes from Jox; D sets only the text and leaves
    /// data as it was.
    /// </summary>
    public void B(string value) {
      this.text = value;
      this.R(new alviVia.Jox(value).C());
    }
    public void D(string value) {
      text = value;
    }

    private string fileName = "rfc1767.edi";
    public string H() {
      return this.fileName;
    }
    /// <summary>
    /// Null or empty keeps the current name. Leading and trailing double quotes are skipped, so
    /// "\"a.edi\"" becomes a.edi.
    /// </summary>
    public void R(string value) {
	  if (value != null  &&  !value.Equals("")) {
	    int start;
	    start = 0;
	    int end;
	    end = value.Length;
	    while (start < value.Length && value[start] == '"') start++;
	    while (end > start && value[end-1] == '"') end--;
	    this.fileName = alviVia.JqY.UO(value, start, end);
	  }
    }
    private string reference = "";
    public void k(string value) {
      this.reference = value;
    }
    private string charset = null;
    public void V(string value) {
      this.charset = value;
    }
    /// <summary>
    /// Null until set by V or by a charset parameter in the content type.
    /// </summary>
    public override string Kp() {
      return this.charset;
    }

    private alviVia.JaJ document = null;
    public alviVia.JaJ V() {
      return this.document;
    }
    public void i(alviVia.JaJ value) {
      this.document = value;
    }

    private alviVia.JaJ resultDocument = null;
    public alviVia.JaJ F() {
      return this.resultDocument;
    }
    public void n(alviVia.JaJ value) {
      this.resultDocument = value;
    }

    public Jex() {
    }
    /// <summary>
    /// Bytes are stored first and then the content type is parsed, so a charset in the type sets
    /// charset. The overloads with a file name apply it last.
    /// </summary>
    public Jex(byte[] value, string contentType) {
      this.M(value);
      this.w(contentType);
    }
    public Jex(byte[] value, string contentType, string filename) : this ( value, contentType ) {
      R(filename);
    }
    /// <summary>
    /// The text is turned into bytes before the content type and its charset are stored.
    /// </summary>
    public Jex(string value, string contentType) { 
      this.B(value);
      this.w(contentType);
    }
    public Jex(string value, string contentType, string filename) : this (value, contentType) { 
      R(filename);
    }

  }
}
