/*
 * Converts a template read by TransactionSchemaParser into a JxS schema tree. k and g parse the
 * source, reset the name table, set the header values and then hand the result to AddSegments,
 * which walks the top-level items. AddNode recurses through the template: nodes with children
 * become Jti or JBC containers, and leaves become JxN segments whose elements are built from the
 * matching segment definition.
 */
namespace alviVia {
using System;
using System.Collections;

/// <summary>
/// Converter class from JTemplate to JSchema.
/// </summary>
internal sealed class Jtd : Jqr{
    /// <summary>
    /// Passed to Jwq.w for every segment name; cleared at the start of each conversion, so names
    /// seen in an earlier conversion on the same instance do not count.
    /// </summary>
    private Hashtable usedNames = new Hashtable();
 public JxS k(string a, JaJ c, string j) {
  TransactionSchema b = TransactionSchemaParser.Parse(a, c, j);
  // Clearing after the parse and before building limits the name table to this one conversion.
  usedNames.Clear();
  JxS m = new JxS();
  m.Y("JSON");
  m.j(b.GetDocumentType());
  m.w(b.GetRelease());
  // The schema name joins three values read back from m with underscores, so the three setters
  // above must run first.
  string o = m.H() + "_" + m.D() + "_" + m.i();
  m.S(o);
  AddSegments(m, b);
  return m;
 }

 /// <summary>
 /// Takes the same steps as k, but awaits the parse.
 /// </summary>
 public async System.Threading.Tasks.Task<JxS> g(string a, JaJ c, string j) {
  TransactionSchema b = null;
  b = await TransactionSchemaParser.ParseAsync(a, c, j);
  usedNames.Clear();
  JxS m = new JxS();
  m.Y("JSON");
  m.j(b.GetDocumentType());
  m.w(b.GetRelease());
  string o = m.H() + "_" + m.D() + "_" + m.i();
  m.S(o);
  AddSegments(m, b);
  return m;
 }
 private void AddSegments(Jth parent, TransactionSchema template) {
       for (int i = 0; i < template.GetItemCount(); i++) {
  Jtt node = template.GetItem(i);
  // A null item stops the whole conversion with error 1044, and no partial schema is returned.
  if (node == null) {
   throw new Jqo(1044, "Cannot find schema.");
  }
  AddNode(parent, template, node);
 }
 }

 private void AddNode(Jth parent, TransactionSchema template, Jtt node) {
  // Any node with at least one child is a container, and w() chooses JBC over Jti.
  if (node.E()) {
   Jth m = null;
   if (!node.w()) {
    m = new Jti();
   }
   else {
    m = new JBC();
   }
   parent.H(m);

   string o = node.S();
   if (!Jwq.j(o)) {
    m.S(o);
   }
   m.M(node.o());
   m.g(node.D());
   Joi s = node.j();
   for (int z=0; z<s.Count; z++) {
    Jtt child = (Jtt)s[z];
    AddNode(m, template, child);
   }
  }
  else {
   JxN segment = new JxN();
   parent.H(segment);
   segment.lA(node.S());
   segment.g(node.D());
   segment.M(node.o());
   // lA keeps the raw template name, while the name set here comes from Jwq.w and the shared
   // usedNames table.
   segment.S(Jwq.w(usedNames, node.S(), false));
   Jtg definition = template.GetSegment(node.S());
   if (definition == null) {
    throw Jwq.dY("Could not find segment " + node.S());
   }
   this.AddElements(segment, definition);
   segment.C(definition.C());

   // Relationships on the template node take the place of the definition's, and an empty node list
   // falls back to the definition's.
   if (node.L() > 0) {
    segment.ly(node.a());
   }
   else {
    segment.ly(definition.w());
   }
  }
 }

 private void AddElements(JxN segment, Jtg definition) {
  Jwu element = null;
        for (int i = 0; i < definition.Y(); i++) {
   SchemaElement k = definition.L(i);
   // An element with a count of 3 is added three times in a row, and a count of 0 adds nothing.
   for (int m = 0; m < k.GetCount(); m++) {
    if (k.HasComponents()) {
     element = this.BuildComposite(k);
    }
    else {
     element = BuildElement(k);
    }
    segment.lK(element);
   }
  }
 }

 private JJr BuildComposite(SchemaElement source) {
  JJr c = new JJr();
        for (int i = 0; i < source.GetComponentCount(); i++) {
   SchemaElement j = source.GetComponent(i);
   for (int k = 0; k < j.GetCount(); k++) {
    if (j.HasComponents()) {
     c.w(this.BuildComposite(j));
    }
    else {
     c.w(BuildElement(j));
    }
   }
  }
  c.V(source.GetName());
  c.j(source.GetId());
  c.F(source.GetDescription());
  c.o(ToFlag(source.IsRequired()));
  c.B(source.GetRepeat());
  c.C(source.GetSyntax());

  return c;
 }

 private Jtu BuildElement(SchemaElement source) {
  Jtu c = new Jtu();
  c.V(source.GetName());
  c.j(source.GetId());
  c.F(source.GetDescription());
  c.lW(source.GetMinLength());
  c.lA(source.GetMaxLength());
  c.lQ(Jwq.u(source.GetDataType()));

  c.o(ToFlag(source.IsRequired()));
  c.B(source.GetRepeat());
  // Only the first qualifier is copied onto the element.
  if (source.GetQualifierCount() > 0) {
   Jtw j = source.GetQualifier(0);
   c.lK(j.ls());
   c.lI(j.lc());
  }
  return c;
 }

 private int ToFlag(bool value) {
  if (value) return 1;
  return 0;
 }
}

}
