using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;

namespace alviVia {
	/// <summary>
	/// XsdParser parses an Xsd file for metadata.
	/// 
	/// Xsd is a schema for Xml meaning things like rules
	/// are not available, instead they are derived from
	/// descriptions in tags like annotations.
	/// </summary>
	internal sealed class JPY : Jqr {
		private string loopNaming;
		private string rootElementName;
		private oB document;

		public JPY() : base() {
			// set loop element naming convention
			loopNaming = "Loop";
			rootElementName = "";
		}

		/// <summary>
		/// Sets the substring that marks loop elements; the default is "Loop".
		/// </summary>
		public void R(string naming) {
			loopNaming = naming;
		}

		/// <summary>
		/// A non-empty root name makes FindRootElement look up that element directly.
		/// </summary>
		public void i(string rootName) {
			rootElementName = rootName;
		}

		/// <summary>
		/// Starts the parsing operation.
		/// </summary>
		/// <param name="path">the xsd file to parse</param>
		public async Task<JxS> S(string path) {
			JxS schema = new JxS();
			// Each parse creates a fresh document, so one instance must not run two parses at
			// once.
			document = new oB(null, new Object());
			document.ik(true);

			await document.iF(path);

			// get the root element of the Xsd
			oJ root = FindRootElement(schema);

			schema.S(GetAttribute(root, "name"));

			LoadComponents(schema, root);

			return schema;
		}

		/// <summary>
		/// Stream version of S
		/// </summary>
		/// <param name="stream">the stream holding the xsd</param>
		public JxS B(JaJ stream) {
			document = new oB(null, new Object());
			document.ik(true);
			document.iV(stream);

			JxS schema = new JxS();

			// get the root element of the Xsd
			oJ root = FindRootElement(schema);

			schema.S(GetAttribute(root, "name"));

			LoadComponents(schema, root);

			return schema;
		}

		/// <summary>
		/// Async stream version of S
		/// </summary>
		/// <param name="stream">the stream holding the xsd</param>
		public async Task<JxS> E(JaJ stream) {
			document = new oB(null, new Object());
			document.ik(true);

			await document.ic(stream);

			JxS schema = new JxS();

			// get the root element of the Xsd
			oJ root = FindRootElement(schema);

			schema.S(GetAttribute(root, "name"));

			LoadComponents(schema, root);

			return schema;
		}

		/// <summary>
		/// Loads transaction set components from the schema
		/// </summary>
		/// <param name="parent">the parent component</param>
		/// <param name="node">the schema node holding the components</param>
		private void LoadComponents(Jth parent, oJ node) {
			oJ current = node;

			// is there a complex element to unwind
			if(current.C().Equals("element"))
				node = current.V("complexType/sequence");

			if(node == null) {
				throw new Jqo(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
			}

			for(oJ child = node.z(); child != null; child = child.fk()) {
				// its an element, deal with it
				if(child.C().Equals("element")) {
					// Elements with a ref are resolved against top-level definitions, then their
					// occurrence limits are replaced by the referring element's.
					if(GetAttribute(child, "ref") != null)
						LoadComponentByRef(parent, child);	// definition by ref or type
					else
						ParseComponent(parent, child);	// inline definition
				}
			}
		}

		/// <summary>
		/// Loads the component definition indicated by the provided ref
		/// </summary>
		/// <param name="parent">the parent component</param>
		/// <param name="node">the element with the ref attribute</param>
		private void LoadComponentByRef(Jth parent, oJ node) {
			string reference = GetAttribute(node, "ref");

			// get the definition
			string xpath = "/schema/element[@name='"+reference+"']";

			document.Bi(xpath);
			oJ definition = document.gjq;

			Jth component = ParseComponent(parent, definition);

			// then correct cardinality based on the element that refers to it
			component.g(GetMinOccurs(node));
			component.M(GetMaxOccurs(node));

			string notes = GetNotes(node);

			if (!JqY.bL(notes))
				component.C(notes);
		}

		/// <summary>
		/// Recursive method to parse the schema, inline definitions
		/// </summary>
		/// <param name="parent">the parent component</param>
		/// <param name="node">an element in the schema</param>
		private Jth ParseComponent(Jth parent, oJ node) {
			string name = GetAttribute(node, "name");

			// is it a loop (we have done nothing with size)
			if(IsLoop(name))
				return CreateStructure(parent, node);	// handle a simple structure
			else {
				JxN segment = CreateSegment(parent, node);

				// SPECIAL CASE!!!!
				// need to handle transaction sets that contain real loops
				// so we won't rename loop ids as easily as we'd like, for
				// now checking for component ids missing the "LOOP" keyword
				// will prevent us from messing things up.
				segment.lA(StripLoopNaming(segment.S()));

				return segment;
			}
		}

		/// <summary>
		/// Create a structure metadata node
		/// </summary>
		/// <param name="parent">the parent node</param>
		/// <param name="node">the node containing structure information</param>
		private Jth CreateStructure(Jth parent, oJ node) {
			Jti structure = new Jti();
			structure.S(GetAttribute(node, "name"));
			structure.g(GetMinOccurs(node));
			structure.M(GetMaxOccurs(node));
			structure.C(GetNotes(node));

			LoadComponents(structure, node);

			parent.H(structure);

			return structure;
		}

		/// <summary>
		/// Create a segment metadata node with its elements and rules
		/// </summary>
		/// <param name="parent">the parent node</param>
		/// <param name="node">the node containing segment information</param>
		private JxN CreateSegment(Jth parent, oJ node) {
			JxN segment = new JxN();
			segment.S(GetAttribute(node, "name"));
			segment.g(GetMinOccurs(node));
			segment.M(GetMaxOccurs(node));
			segment.C(GetNotes(node));

			oJ sequence = node.V("complexType/sequence");
			// need to resolve inline definitions
			for(oJ child = sequence.z(); child != null; child = child.fk()) {
				if(child.C().Equals("element")) {
					segment.lK(ParseElement(child));
				}
			}

			LoadSegmentRules(segment, node);

			parent.H(segment);

			return segment;
		}

		/// <summary>
		/// Load component rules from their Xsd annotations
		/// </summary>
		/// <param name="segment">the segment receiving the rules</param>
		/// <param name="node">the annotated schema node</param>
		private void LoadSegmentRules(JxN segment, oJ node) {
			oJ recordInfo = GetRecordInfo(node);

			if(recordInfo == null)
				return;

			for(oJ child = recordInfo.z(); child != null; child = child.fk()) {
				if(child.C().Equals("Rule")) {
					segment.lI(ParseRule(child));
				}
			}
		}

		/// <summary>
		/// Reads the annotation node reporting the rule details
		/// </summary>
		/// <param name="node">the annotated schema node</param>
		private oJ GetRecordInfo(oJ node) {
			Joh path = new Joh("annotation/appinfo/recordInfo", "/");

			return node.j(path);
		}

		/// <summary>
		/// Parses a rule element and its qualifiers
		/// </summary>
		/// <param name="node">the rule element</param>
		private JtN ParseRule(oJ node) {
			JtN rule = new JtN();

			string subjects = GetAttribute(node, "subjects");

			// X12 only has one subject, need to leverage
			// different parsers based on the standard
			rule.n(GetRuleType(subjects));
			// The qualifier is added first, followed by each Subject name in document order.
			rule.j(GetAttribute(node, "qualifier"));

			for(oJ child = node.z(); child != null; child = child.fk()) {
				if(child.C().Equals("Subject")) {
					rule.j(GetAttribute(child, "name"));
				}
			}

			return rule;
		}

		/// <summary>
		/// Maps a condition designator to its rule type
		/// </summary>
		/// <param name="designator">the condition designator</param>
		private int GetRuleType(string designator) {
			// A missing subjects attribute gives null, which passes the X12 Equals tests but
			// throws at the first StartsWith call.
			if("X12ConditionDesignatorX_Paired".Equals(designator))
				return 2;
			else if("X12ConditionDesignatorX_Required".Equals(designator))
				return 3;
			else if("X12ConditionDesignatorX_Exclusion".Equals(designator))
				return 1;
			else if("X12ConditionDesignatorX_Conditional".Equals(designator))
				return 5;
			else if("X12ConditionDesignatorX_ListConditional".Equals(designator))
				return 6;
			else if(designator.StartsWith("EFACT_DependencyNote_D1", StringComparison.Ordinal))
				return 1;
			else if(designator.StartsWith("EFACT_DependencyNote_D2", StringComparison.Ordinal))
				return 2;
			else if(designator.StartsWith("EFACT_DependencyNote_D3", StringComparison.Ordinal))
				return 3;
			else if(designator.StartsWith("EFACT_DependencyNote_D4", StringComparison.Ordinal))
				return 4;
			else if(designator.StartsWith("EFACT_DependencyNote_D5", StringComparison.Ordinal))
				return 5;
			else if(designator.StartsWith("EFACT_DependencyNote_D6", StringComparison.Ordinal))
				return 6;
			else if(designator.StartsWith("EFACT_DependencyNote_D7", StringComparison.Ordinal))
				return 7;
			else
				return 0;
		}

		/// <summary>
		/// Loads element definitions from the schema
		/// </summary>
		/// <param name="node">the element node</param>
		private Jwu ParseElement(oJ node) {
			// definition by ref?
			if(GetAttribute(node, "ref") != null)
				return ParseRefElement(node);
			else if(GetAttribute(node, "type") != null)
				// definition by type?
				return ParseTypedElement(node);
			else
				// inline definition?
				return ParseInlineElement(node);
		}

		/// <summary>
		/// Teases out the element definition when a type is provided
		/// </summary>
		/// <param name="node">the element node</param>
		private Jwu ParseTypedElement(oJ node) {
			string type = GetAttribute(node, "type");
			Jwu element = null;

			string xpath = "/schema/complexType[@name='"+type+"']";

			// definition for a type will always be available here
			string notes;
			// A named complex type takes precedence; otherwise the same name is looked up as a
			// simple type.
			if(document.BB(xpath)) {
				JJr complex = ParseComplexType(document.gjq);
				LoadElementRules(complex, node);
				element = complex;
			} else {
				// try in a simple type
				xpath = "/schema/simpleType[@name='"+type+"']";
				document.Bi(xpath);
				Jtu simple = ParseSimpleType(document.gjq, null);
				// For a named simple type the type name itself, not the restriction base, decides
				// the data type, overwriting what ParseSimpleType set.
				simple.lQ(GetDataType(type));
				element = simple;
			}

			element.V(GetAttribute(node, "name"));
			element.o(GetMinOccurs(node));
			element.B(GetMaxOccurs(node));

			notes = GetNotes(node);

			if (!JqY.bL(notes))
				element.F(notes);

			return element;
		}


		/// <summary>
		/// Element definition parsing for inline definitions
		/// </summary>
		/// <param name="node">the element node</param>
		private Jwu ParseInlineElement(oJ node) {
			Jwu element = null;

			// type def inside element, look for SimpleType, ComplexType
			oJ complexNode = node.V("complexType");

			if(complexNode != null) {
				// its a complex type, process and return
				JJr complex = ParseComplexType(complexNode);
				LoadElementRules(complex, node);
				element = complex;
			} else {
				// must be a simple type...
				Jtu simple = ParseSimpleType(node.V("simpleType"), node.V("annotation"));
				element = simple;
			}

			element.V(GetAttribute(node, "name"));
			element.o(GetMinOccurs(node));
			element.B(GetMaxOccurs(node));
			element.F(GetNotes(node));

			return element;
		}

		/// <summary>
		/// Loads the element definition indicated by the provided ref
		/// </summary>
		/// <param name="node">the element with the ref attribute</param>
		private Jwu ParseRefElement(oJ node) {
			string reference = GetAttribute(node, "ref");

			// get the definition
			string xpath = "/schema/element[@name='"+reference+"']";

			document.Bi(xpath);
			oJ definition = document.gjq;

			// find and process the element
			Jwu element = ParseElement(definition);

			// then correct cardinality based on the element that refers to it
			element.o(GetMinOccurs(node));
			element.B(GetMaxOccurs(node));

			string notes = GetNotes(node);

			if (!JqY.bL(notes))
				element.F(notes);

			return element;
		}

		/// <summary>
		/// Parses a complex type and its child elements
		/// </summary>
		/// <param name="node">the complex type node</param>
		private JJr ParseComplexType(oJ node) {
			JJr complex = new JJr();
			complex.V(GetAttribute(node, "name"));
			complex.o(GetMinOccurs(node));
			complex.B(GetMaxOccurs(node));

			oJ sequence = node.V("sequence");
			// need to resolve inline definitions
			if(sequence != null) {
				for(oJ child = sequence.z(); child != null; child = child.fk())
					if(child.C().Equals("element"))
						complex.w(ParseElement(child));
			}

			return complex;
		}

		/// <summary>
		/// Load element rules from their Xsd annotations
		/// </summary>
		/// <param name="complex">the composite element receiving the rules</param>
		/// <param name="node">the annotated schema node</param>
		private void LoadElementRules(JJr complex, oJ node) {
			oJ recordInfo = GetRecordInfo(node);

			if(recordInfo == null)
				return;

			for(oJ child = recordInfo.z(); child != null; child = child.fk()) {
				if(child.C().Equals("Rule")) {
					complex.n(ParseRule(child));
				}
			}
		}

		/// <summary>
		/// Parses a simple type and its restriction facets
		/// </summary>
		/// <param name="node">the simple type node</param>
		/// <param name="annotation">the annotation node, may be null</param>
		private Jtu ParseSimpleType(oJ node, oJ annotation) {
			Jtu simple = new Jtu();

			// restriction element contains important facet(s)
			oJ restriction = node.V("restriction");

			LoadFacets(simple, restriction);

			string baseType = GetAttribute(restriction, "base");
			int dataType = GetDataType(baseType);

			// check for appinfo Std_Info element that reports source
			// data type that would be better than the xsd restriction
			// base type.
			if(annotation != null && dataType == 0) {
				oJ stdInfo = annotation.V("appinfo/STD_Info");

				if(stdInfo != null) {
					baseType = GetAttribute(stdInfo, "DataType");
					dataType = GetDataType(baseType);
				}
			}

			simple.lQ(dataType);
			simple.o(GetMinOccurs(node));
			simple.B(GetMaxOccurs(node));

			return simple;
		}

		/// <summary>
		/// Reads the notes from the annotations of a node
		/// </summary>
		/// <param name="node">the schema node</param>
		private string GetNotes(oJ node) {
			// maybe the element is annotated with notes
			if(node != null) {
				// start with record info
				oJ recordInfo = node.V("annotation/appinfo/recordInfo");

				if(recordInfo != null)
					return GetAttribute(recordInfo, "notes");
				else {
					// check for field info then
					oJ fieldInfo = node.V("annotation/appinfo/fieldInfo");

					if(fieldInfo != null)
						return GetAttribute(fieldInfo, "notes");
				}
			}

			return "";
		}

		/// <summary>
		/// Loads the enumeration and length facets of a restriction
		/// </summary>
		/// <param name="simple">the simple type receiving the facets</param>
		/// <param name="restriction">the restriction node</param>
		private void LoadFacets(Jtu simple, oJ restriction) {
			for(oJ facet = restriction.z(); facet != null; facet = facet.fk()) {
				string name = facet.C();

				if(name.Equals("enumeration")) {
					simple.ly(GetAttribute(facet, "value"));
				} else if(name.Equals("minLength")) {
					// Length facet values must be integers; int.Parse throws on anything else.
					simple.lW(int.Parse(GetAttribute(facet, "value")));
				} else if(name.Equals("maxLength")) {
					simple.lA(int.Parse(GetAttribute(facet, "value")));
				}
			}
		}

		/// <summary>
		/// Any name containing the loop naming string anywhere, case-sensitive, is a loop, so a
		/// segment name that happens to contain it would be parsed as a structure.
		/// </summary>
		private bool IsLoop(string name) {
			// look for the loop naming convention in element name
			if(name.IndexOf(loopNaming, StringComparison.Ordinal) >= 0)
				return true;
			else
				return false;
		}

		/// <summary>
		/// removes the naming convention from Xsd Loop elements
		/// </summary>
		/// <param name="name">the element name</param>
		private string StripLoopNaming(string name) {
			// Keeps the text before the first '_', e.g. "N1_2" becomes "N1". A leading '_' (index
			// 0) or none leaves the name unchanged.
			int index = name.IndexOf('_');

			if(index > 0)
				return JqY.UO(name, 0, index);
			else
				return name;
		}

		/// <summary>
		/// Reads the minimum occurrence of a node, 1 by default
		/// </summary>
		/// <param name="node">the schema node</param>
		private int GetMinOccurs(oJ node) {
			string value = GetAttribute(node, "minOccurs");

			// A missing or empty minOccurs means 1, following the XSD default.
			if(value == null || value.Length == 0)
				return 1;
			else
				return int.Parse(value);
		}

		/// <summary>
		/// Reads the maximum occurrence of a node, 1 by default, -1 when unbounded
		/// </summary>
		/// <param name="node">the schema node</param>
		private int GetMaxOccurs(oJ node) {
			string value = GetAttribute(node, "maxOccurs");

			// A missing maxOccurs means 1, "unbounded" is stored as -1, and any other value must
			// parse as an integer.
			if(value == null || value.Length == 0)
				return 1;
			else if(value.Equals("unbounded"))
				return -1;
			else
				return int.Parse(value);
		}

		/// <summary>
		/// Finds the transaction set root element and reads the standard details
		/// </summary>
		/// <param name="schema">the schema receiving version and document type</param>
		private oJ FindRootElement(JxS schema) {
			// only support one standard: X12, UN/EDIFACT for now
			string xpath = "";
			string rootReference;

			// An explicitly configured root element name bypasses the appinfo lookup, so standard,
			// version and document type are then left unset on the schema.
			if (!JqY.KQ(rootElementName, "")) {
				// can't find a root element of an XSD with this test
				try {
					xpath = "/schema/element[@name='" + rootElementName + "']";

					document.Bi(xpath);
				} catch(Exception) {
					throw new Jqo(207, "Invalid XPath: " + xpath + ". Failed to find transaction set root element, try config 'XsdRootElement'");
				}

				return document.gjq;
			} 

			// This path is the only one using the xs: prefix; the other lookups use unprefixed
			// names.
			xpath ="/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";

			try {
				document.Bi(xpath);
			} catch(Exception) {
				throw new Jqo(207, "Invalid XPath: " + xpath + ". Failed to find transaction set root element, try config 'XsdRootElement'");
			}
			// set standard and version
			schema.w(document.it("standards_version"));
			schema.j(document.it("document_type"));
			rootReference = document.it("root_reference");

			// Only derive the document type from the root reference when the appinfo gave none.
			if (schema.i() == null || schema.i().Length == 0) {
				string version = schema.D();
				// Derives the document type from the root reference by skipping past the version
				// and one separator. With version "004010" and reference "X12_004010_850_A", the
				// text after "004010_" is "850_A", cut at the first '_' to "850". If the version
				// is absent, IndexOf gives -1 and the skip is miscounted.
				int index = rootReference.IndexOf(version, StringComparison.Ordinal);
				string documentType = JqY.KW(rootReference, index + version.Length + 1);
				index = documentType.IndexOf('_');
				if (index > 0)
					documentType = JqY.UO(documentType, 0, index);

				schema.j(documentType);
			}

			xpath = "/schema/element[@name='"+rootReference+"']";

			document.Bi(xpath);
			return document.gjq;
		}

		private string GetAttribute(oJ node, string name) {
			Joi attributes = node.gir;

			// Attributes are matched by exact, case-sensitive name; null means the attribute is
			// absent.
			for(int index = 0; index < attributes.Count; index++) {
				qv attribute = (qv)attributes[index];

				if(attribute.j().Equals(name)) {
					return attribute.n();
				}
			}

			return null;
		}

		/// <summary>
		/// figure out the basic characteristics of the element
		/// </summary>
		/// <param name="type">the type name</param>
		private int GetDataType(string type) {
			// Tests run in order and match substrings, so "ID" and "AN" must come before "A", and
			// "DT"/"TM" before "N"; e.g. "AN" would otherwise map to 2 and "DT" never reach 5. A
			// type with no known code maps to 0.
			if(type.IndexOf("ID", StringComparison.Ordinal) >= 0)
				return 1;
			else if(type.IndexOf("AN", StringComparison.Ordinal) >= 0)
				return 3;
			else if(type.IndexOf("A", StringComparison.Ordinal) >= 0)
				return 2;
			else if(type.IndexOf("DT", StringComparison.Ordinal) >= 0)
				return 5;
			else if(type.IndexOf("TM", StringComparison.Ordinal) >= 0)
				return 6;
			else if(type.IndexOf("N", StringComparison.Ordinal) >= 0)
				return 4;
			else if(type.IndexOf("R", StringComparison.Ordinal) >= 0)
				return 7;
			else
				return 0;
		}
	}
}
