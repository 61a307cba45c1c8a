/*
 * Builds an in-memory stream template (BKY) from EDI schema sources. In one path, BMN creates a
 * BMx and runs BML over an interchange XML schema; BML sends included .segment files to BMK and
 * .codelist files to BMt, and all three fill the same BMx with named definitions and a tree of BMi
 * loop and segment nodes, which BMN then walks into BNS, BKC, Bde and BNo nodes. In a second path,
 * BMf tokenizes a messages.py file and the records file it imports into a BMu of BMo levels and
 * BMq records of BMC fields, and BMY converts that model into the same node types. BMh converts an
 * already parsed eig template tree straight into a BKY. The SAX-style parsers keep per-run state
 * in fields, which their entry methods reset before each parse.
 */
using System;
using System.IO;
using System.Collections;

namespace alviVia {
  /// <summary>
  /// Represents Edi Interchange Schema.
  /// </summary>
  internal sealed class BMx : ede {
		/// <summary>
		/// HandleMeta sets this to 0 when the agency is X12 and to 1 otherwise; BMN turns 0 into
		/// "X12" and 1 into "EFACT". If no meta element is ever closed, it keeps the int default 0.
		/// </summary>
		private int system;
		/// <summary>
		/// Holds the release string after HandleMeta has normalized it, not the raw text of the
		/// release element.
		/// </summary>
		private String version;
		private String messageType; // Functional Id/Message Type
		
		/// <summary>
		/// Gets-Sets system
		/// </summary>
		public int E() { return system; }
		public void n(int p_value) { system = p_value; }

		/// <summary>
		/// Gets-Sets version
		/// </summary>
		public String P() { return version; }
		public void i(String p_value) { version = p_value; }

		/// <summary>
		/// Gets-Sets messageType
		/// </summary>
		public String j() { return messageType; }
		public void E(String p_value) { messageType = p_value; }

    /// <summary>
    /// Named data and composite definitions that BMK registers when such an element closes with a
    /// name attribute, keyed by that name. BMN resolves element refs against this table through
    /// j(name).
    /// </summary>
    private Hashtable segments = new Hashtable();
    /// <summary>
    /// Segment definitions that BMK registers when a segment element closes, keyed by name. BMN
    /// finds a segment's element list here by looking up the ref of the segment as used in the
    /// message.
    /// </summary>
    private Hashtable loops = new Hashtable();
    /// <summary>
    /// Value lists from .codelist files, keyed by the Name attribute of each Field. BMN looks them
    /// up by the name of an element definition.
    /// </summary>
    private Hashtable codelists = new Hashtable();
    /// <summary>
    /// Top-level nodes of the message in document order. Segments and loops are added here only
    /// when BML's loop stack is empty at the moment they are attached.
    /// </summary>
    private Bha mainLoop = new Bha();
    public BMx() {}
		
		/// <summary>
		/// Adds a named element or composite definition to the Interchange
		/// </summary>
    public void S(BMi p_segment) {
			ewz.Y(segments, p_segment.S(), p_segment);
    }

		/// <summary>
		/// Gets a named element or composite definition from the Interchange
		/// </summary>
    public BMi j(String p_name) { return (BMi)ewz.g(segments, p_name); }

		/// <summary>
		/// Adds a Segment definition to the Interchange
		/// </summary>
    public void a(BMi p_loop) {
			ewz.Y(loops, p_loop.S(), p_loop);
    }

		/// <summary>
		/// Gets a Segment definition from the Interchange
		/// </summary>
    public BMi F(String p_name) { return (BMi)ewz.g(loops, p_name); }

		/// <summary>
		/// Adds a Codelist to the Interchange
		/// </summary>
    public void B(String p_name, Bha p_values) {
			ewz.Y(codelists, p_name, p_values);
    }
		
		/// <summary>
		/// Gets the Codelist from the Interchange
		/// </summary>
    public Bha M(String p_name) { return (Bha)ewz.g(codelists, p_name); }
		
		/// <summary>
		/// Gets the main loop and adds entries to it
		/// </summary>
    public Bha D() { return mainLoop; }
    /// <summary>
    /// Appends to mainLoop, so the order of calls decides the order of nodes in the converted
    /// template.
    /// </summary>
    public void z(BMi p_value) {
			mainLoop.Add(p_value);
    }
  }
  
	
  /// <summary>
  /// Parses an EDI Interchange Schema 
  /// </summary>
  internal sealed class BML : eix {
    private BMx interchange;
    private string releaseVersion;
    private string agency;
    private string schemaVersion;
    private string content;
    private string path;
    /// <summary>
    /// -1 means outside the message group, so Segment and Group events are ignored. A Group named
    /// "message" or "message_…" sets it to 0, and each nested Group or LS segment raises it by one
    /// until the matching close.
    /// </summary>
    private int insideLoop = -1;
    /// <summary>
    /// The node currently being filled from attributes. After a Group or LE close it is cleared
    /// again.
    /// </summary>
    private BMi segment = null;
		private BMK segmentSchemaParser = null;
		private BMt codelistSchemaParser = null;
    /// <summary>
    /// Bha used as a stack with its top at the last index. A new segment becomes a child of the top
    /// loop, or goes to the interchange's main list when the stack is empty.
    /// </summary>
    private Bha loops = new Bha(); // Pil med pågående loopar

    /// <summary>
    /// Both sub-parsers share the same BMx, so definitions pulled in through Include end up in the
    /// interchange this parser fills.
    /// </summary>
    public BML(BMx p_interchange) : base(null, new Object()) {
      interchange = p_interchange;
			segmentSchemaParser = new BMK(p_interchange);
			codelistSchemaParser = new BMt(p_interchange);
      insideLoop = -1;
	    segment = null;
    }

    // Public method för att köra parsning av template.
    public void j(string p_path) {
      // Every piece of per-run state is reset here, so one BML instance can parse several schemas
      // in turn. path is stored before Gi starts the parse because ParseInclude resolves relative
      // hrefs against it while the parse is running.
      insideLoop = -1;
      segment = null;
      releaseVersion = null;
	    agency = null;
      ds();
      Gl(false);
      loops.Clear();
      path = p_path;
      Gi(p_path);
    }

    // Privat metod för att parsa in dessa scheman som refereras.
    private void ParseInclude(String p_url) {
      // The href is resolved against px() of the main schema path, so an include is looked up
      // relative to the schema file and not the working directory.
      Bhq schemaUrl = new Bhq(new Bhq(path).px(), p_url);
      String name = BLw.S(p_url);
      // The suffix test is ordinal and case-sensitive, and it is made on the value BLw.S returns
      // for the href. Includes with any other ending are skipped without error.
      if (name.EndsWith(".segment", StringComparison.Ordinal)) {
        segmentSchemaParser.u(schemaUrl.he());
      } else if (name.EndsWith(".codelist", StringComparison.Ordinal)) {
        codelistSchemaParser.n(schemaUrl.he());
      }
    }

		// Hanterar meta element.
		private void HandleMeta() {
			// HandleMeta runs when meta closes, so the agency and release elements must have
			// closed inside meta before that point. Otherwise the schema is rejected here.
			if (agency == null || releaseVersion == null) {
				throw BLw.nU("Schema file is missing required information in the <Meta> element.");
			}
			// X12 releases are parsed as an integer. One trailing zero is dropped by dividing by
			// 10, and the result is formatted with BLw.B using '0' and width 5. A release that
			// does not end in "0" keeps its parsed value.
			if (ewa.UT(agency, "X12")) {
				interchange.n(0);
				// Plockar ut version. T.ex. 004010 ska bli 00401
				int release = BLw.g(releaseVersion);
				if (releaseVersion.EndsWith("0", StringComparison.Ordinal)) {
				  release = release / 10;
				}
				releaseVersion = BLw.B(release, '0', 5);
				interchange.i(releaseVersion);
			} else {
				interchange.n(1);
				// The non-X12 version is a plain string join. For example, version "D" and release
				// "96A" give "D96A". A missing version element leaves schemaVersion null, and C#
				// concatenation then yields just the release.
				releaseVersion = schemaVersion + releaseVersion;
				interchange.i(releaseVersion);
			}
		}

    // Hanterar segment element.
    private void ReadSegmentAttributes() {
      // m is the attribute list of the element being started. Attributes other than the four
      // tested are ignored, and maxOccurs "unbounded" is stored as -1.
      for (int i=0; i < m.Count; i++) {
        eiB attr = (eiB)m[i];
        if (attr.w("name")) {
          segment.j(attr.u());
        } else if (attr.w("ref")) {
          segment.Y(attr.u());
        } else if(attr.w("minOccurs")) {
          segment.t(BLw.g(attr.u()));
        } else if (attr.w("maxOccurs")) {
          String max = attr.u();
          if (ewa.UT(max, "unbounded")) {
            segment.u(-1);
          } else {
            segment.u(BLw.g(max));  
          }
        }         
      }       
    }

    // Lägger en loop på stacken.
    private void PushLoop(BMi p_loop) {
      // Pushing does not attach the loop to any parent. It is attached only when it is popped at
      // its closing Group or LE segment, after all of its children are in place.
      loops.Add(p_loop);
    }

    /// <summary>
    /// Returns null rather than failing on an empty stack. Callers use that null to mean "attach to
    /// the interchange's main list".
    /// </summary>
    private BMi PeekLoop() {
      if (loops.Count>0) {
        return (BMi)loops[loops.Count-1]; 
      } else {
        return null;
      }
    }
    
    /// <summary>
    /// Removes the top entry only when one exists, so popping an empty stack returns null and
    /// changes nothing.
    /// </summary>
    private BMi PopLoop() {
      BMi loop = PeekLoop();
      if (loop != null) {
        loops.j(loops.Count-1);
      }
      return loop;
    }
        
    /// <summary>
    /// content is cleared at every element start, so when Ax trims it, it holds only the text that
    /// vG appended since the most recent start tag.
    /// </summary>
    public override void Ar(string p_namespaceUri, string p_localName, string p_qName, bool p_attributes) {     
      content = String.Empty;            
      // Include is honoured at any depth, including before the message group opens.
      if (ewa.UT(p_localName, "Include")) {
        ParseInclude(GD("href"));
      } else if (insideLoop >= 0) {
        if (ewa.UT(p_localName, "Segment")) {
          segment = new BMi();
          ReadSegmentAttributes();
          // An LS segment opens an extra loop named "LSLoop1" and is pushed before the attach step
          // below, so LS becomes that loop's first child. Because BMi.xL follows the first child,
          // BMN later names the loop "LSLoop".
          if (segment.S()!= null && segment.S().Equals("LS")) {
            // Vi har en loop av segmentet LS.
            segment.Y("LS");
            BMi looplstart = new BMi();
            looplstart.j("LSLoop1");
            insideLoop++;
            PushLoop(looplstart);            
          } 
          BMi loop = PeekLoop();
          if (loop != null) {
            loop.C(segment);
          } else {
            interchange.z(segment);
          }
          // An LE segment is first added to the open LS loop as its last child. The loop is then
          // popped and attached to the next loop down, or to the main list.
          if (segment.S()!= null && segment.S().Equals("LE")) {
            // Vi har en loop av segmentet LE.
            segment.Y("LE");
            if (--this.insideLoop < 0) return;
            segment = PopLoop();
            loop = PeekLoop();
            if (loop != null) {
              loop.C(segment);
            } else {
              interchange.z(segment);
            }
            segment = null;
          }          
        } else if (ewa.UT(p_localName, "Group")) {
					// A nested Group is pushed before its attributes are read. Its own name and
					// occurrence values are therefore filled on the node already on the stack.
					insideLoop++;
          segment = new BMi();
          PushLoop(segment);
          ReadSegmentAttributes();
        }
      } else {
        // Kolla om vi har funktionell grupp.
        if (ewa.UT(p_localName, "Group")){
          String name1 = BLw.S(GD("name"));
          if (name1.Equals("message") || name1.StartsWith("message_", StringComparison.Ordinal)) {
            insideLoop = 0;
            loops.Clear();
          }
        }
      }
		}

    /// <summary>
    /// End tags are matched on the qualified name, passed through BLw.S and compared ordinally
    /// against lowercase names. Start tags are matched instead on the local name through ewa.UT.
    /// </summary>
    public override void Ax(string p_namespaceUri, string p_localName, String p_qName, bool p_attributes) {
      p_qName = BLw.S(p_qName);
      if (p_qName.Equals("release")) {
        // Meta values are taken from the text collected since the last start tag, with surrounding
        // whitespace trimmed.
        releaseVersion = content.Trim();
      } else if (p_qName.Equals("agency")){
				agency = content.Trim();
      } else if (p_qName.Equals("version")) {
				schemaVersion = content.Trim();
      } else if (p_qName.Equals("messagetype")) {
				interchange.E(content.Trim());
			} else if (p_qName.Equals("meta")) {
				HandleMeta();
      } else if (insideLoop >= 0) {
        // cl or ds element are parsed by parsers.
        BMi loop = null;
        // A closing group lowers the depth. When depth drops below 0, which is the close of the
        // message group itself, nothing is popped. Otherwise the finished loop is popped and
        // attached to its parent loop or to the main list.
        if (p_qName.Equals("group")) {
          insideLoop--;
          if (insideLoop<0) return;
          segment = PopLoop();
          loop = PeekLoop();
          if (loop != null) {
            loop.C(segment);
          } else {
            interchange.z(segment);
          }
          segment = null;
        }
			}
		}

    /// <summary>
    /// Text may arrive in several pieces, so it is appended rather than assigned.
    /// </summary>
    public override void vG(string p_value) { 
      content = content + p_value; 
    }
  }

  /// <summary>
  /// Segment class represents Segment
  /// </summary>
  internal sealed class BMi : ede {
    private String name;
    private String reference;
    /// <summary>
    /// The occurrence defaults of 1..1 apply whenever the schema omits minOccurs or maxOccurs. A
    /// maxOccurs of -1 stands for "unbounded".
    /// </summary>
    private int minOccurs = 1;
    private int maxOccurs = 1;
    private int minLen = 0;
    private int maxLen = 1;
    /// <summary>
    /// Set from the mergedEntries attribute. BMN emits an element or composite this many times, so
    /// a value of 0 makes it produce no nodes at all.
    /// </summary>
    private int childPaths = 1;
    private String dataType = null;
    private String info = null;
    /// <summary>
    /// Filled from the nodeName attribute. xB prefers it over ref and name when naming a converted
    /// node.
    /// </summary>
    private String typeOfSegment = null;
    /// <summary>
    /// Created lazily by C, so xS returns null for a node that never received a child. Use xq
    /// before iterating.
    /// </summary>
    private Bha childrens = null;

    public BMi() {}

    /// <summary>
    /// Get and sets name. 
    /// </summary>
    public String S() { return name; }    
    public void j(String p_value) { name  = p_value; }

    /// <summary>
    /// Get and sets reference
    /// </summary>
    public String i() { return reference; }    
    public void Y(String p_value) { reference = p_value; }

    /// <summary>
    /// Get and sets node name
    /// </summary>
    public String q() { return typeOfSegment; }    
    public void w(String p_value) { this.typeOfSegment  = p_value; }

    /// <summary>
    /// Get and sets minOccurs
    /// </summary>
    public int L() { return minOccurs; }    
    public void t(int p_value) { minOccurs = p_value; }

    /// <summary>
    /// Get and sets maxOccurs
    /// </summary>
    public int B() { return maxOccurs; }    
    public void u(int p_value) { maxOccurs = p_value; }

    /// <summary>
    /// Get and sets minLen
    /// </summary>
    public int n() { return minLen; }    
    public void H(int p_value) { minLen = p_value; }

    /// <summary>
    /// Get and sets maxLen
    /// </summary>
    public int E() { return maxLen; }    
    public void i(int p_value) { maxLen = p_value; }

    /// <summary>
    /// Get and sets dataType
    /// </summary>
    public String k() { return dataType; }    
    public void k(String p_value) { dataType = p_value; }

    /// <summary>
    /// Get and sets childPaths
    /// </summary>
    public int F() { return childPaths; }    
    public void P(int p_value) { childPaths = p_value; }

    public Bha xS() { return childrens; }   

    /// <summary>
    /// Get and sets info
    /// </summary>
    public String xi() { return info; }    
    public void n(String p_value) { info = p_value; }    

    /// <summary>
    /// The child list is created on the first add. Insertion order is kept and is the order in
    /// which BMN converts the children.
    /// </summary>
    public void C(BMi p_node) { 
      if (childrens == null) {
        childrens = new Bha();
      }
      childrens.Add(p_node);
    }

    /// <summary>
    /// True only when at least one child exists. BMN uses this to tell loops and composites apart
    /// from leaf segments and elements.
    /// </summary>
    public bool xq() { 
      return (childrens != null && childrens.Count > 0);
    }

    /// <summary>
    /// Follows the first child down to a leaf and returns that leaf's name, or its ref when the
    /// name is null. For example, a loop whose first child is a segment with no name and ref "N1"
    /// yields "N1", and BMN then names the loop "N1Loop".
    /// </summary>
    public String xL() {
      String segName = null;
      if (this.xq()) {
        BMi tmpNode = (BMi)childrens[0];
        segName = tmpNode.xL();
      } else {
        if (S() != null) {
          segName = S();   
        } else {
          segName = i();
        }
      }
      return segName;                     
    }

    /// <summary>
    /// Naming priority is nodeName, then ref, then name, using the first one that is not null.
    /// </summary>
    public String xB() {
      if (q() != null)  {
        return q();
      } else if (i() != null) {
        return i();
      } else {
        return S();
      }
    }
    
    /// <summary>
    /// Returns ref when ewa.lP reports it as not matching, then name under the same test, and
    /// otherwise falls back to the default object text.
    /// </summary>
    public override String ToString() {
      if (!ewa.lP(i())) {
        return i();  
      } else if(!ewa.lP(S())) {
        return S();
      } else {
        return base.ToString();
      }
    }
  }

  /// <summary>
  /// Converts an Edi Interchange Schema to 
  /// Input/Output Stream Template.
  /// </summary>
  internal sealed class BMN : ede {
		/// <summary>
		/// Main conversion method
		/// </summary>
		public BKY X(String p_templateFile) {
      // A fresh BMx and BML are created on each call, so no schema data carries over between
      // conversions. The nodeNames table of this instance does carry over.
      BMx ediInterchange = new BMx();
      BML templateParser = new BML(ediInterchange);
      templateParser.j(p_templateFile);
				BKY parsedSchema = new BKY();
				// The system number is mapped to "X12" or "EFACT". Any other value would leave
				// that field of the result unset.
				switch(ediInterchange.E()) {
					case 0:
						parsedSchema.n("X12");
						break;
						case 1:
						parsedSchema.n("EFACT");
						break;
				}
				parsedSchema.F(ediInterchange.j());
				parsedSchema.M(ediInterchange.P());
				// Conversion starts at the interchange's top-level list and recurses through loops
				// from there.
				ConvertNodes(parsedSchema, ediInterchange, ediInterchange.D());
      return parsedSchema;
    }

    // Conversion help method
    private void ConvertNodes(BNf p_genericNode, BMx p_interchange, Bha p_childs) {
       // A node with children becomes a BNS loop named from its first leaf plus "Loop", made
       // through BLw.w with the shared nodeNames table. Its children are converted into the loop
       // before the loop is added to the parent.
       for(int i=0; i<p_childs.Count; i++) {
         BMi child = (BMi)p_childs[i];       
         if (child.xq()) {
           BNS loopNode = new BNS();
           loopNode.j(BLw.w(nodeNames, child.xL() + "Loop", true));
           loopNode.Y(child.L());
           loopNode.F(child.B());
           ConvertNodes(loopNode, p_interchange, child.xS());
           p_genericNode.L(loopNode);
         } else {
           BKC segNode = new BKC();
           segNode.Y(child.L());
           segNode.F(child.B());
           segNode.P(child.xL());
           segNode.j(BLw.w(nodeNames, child.xB(), false));
           BMi segment = p_interchange.F(child.i());
           if (segment != null) {
             segNode.g(segment.xi());
             ConvertElements(segNode, p_interchange, segment.xS());
           }
           p_genericNode.L(segNode);
         }
       } 
    }

    // Conversion help method
    private void ConvertElements(BKC p_segmentNode, BMx p_interchange, Bha p_elements) {
			// counter runs across the whole segment and rises once per generated node. For
			// example, element A with mergedEntries 1 followed by B with mergedEntries 3 gives A
			// position 1 and B's copies positions 2, 3 and 4. Only B's copies are named from the
			// segment name and their position.
			int counter = 0;
      for(int i=0; i<p_elements.Count; i++) {
        BMi childElement = (BMi)p_elements[i];
        BMi element = childElement;
        // When BLw.n is false for the child's ref, the shared definition replaces the child as the
        // source of lengths, type and sub-elements. Occurrence and naming still come from the
        // referencing child.
        if (!BLw.n(childElement.i())) {
          element = p_interchange.j(childElement.i());
        }
        Bxo node = null;
        // Hantera att composit kan ha en max occurs heltaland som ska pekka ut hur många komposit den kan innehålla.
        // Elementen med max > 1 ska ha en individuell path, dessa ska ägga samma composit och ska inte refereras till något flerfalds composit.
        for(int j=0; j<childElement.F(); j++) {
          // Om element ska generera composit.
          if(element.xq()) {
            node = ConvertComposite(childElement, element, p_interchange, p_segmentNode.JO(), ++counter);
          } else {
            node = ConvertElement(childElement, element, p_interchange, p_segmentNode.JO(), ++counter);
          }
          // The info text is taken from the resolved definition, not from the referencing child.
          node.C(element.xi());
          p_segmentNode.o(node);
        }
      }
    }

    // Conversion help method
    private Bde ConvertComposite(BMi p_child, BMi p_composit, BMx p_interchange, String p_segmentName, int p_counter) {
      Bde cnode = new Bde();
      // Hantera composit med kardinalitet > 1. 
      if (p_child.F()>1) {
        // Uses the same naming rule as ConvertElement. A composite repeated more than once gets a
        // name built by BLw.S from the segment name and its running position; otherwise it is
        // named by xB.
        cnode.H(BLw.S(p_segmentName, p_counter));
      } else {
        cnode.H(p_child.xB());
      }
      cnode.w(p_child.L());
      cnode.t(p_child.B());
      Bha childrens = p_composit.xS();
			
			// The inner counter restarts at 1 for each composite. Repeated sub-elements are
			// numbered from the composite's own name, not from the segment's.
			int counter = 0;
      for(int i=0; i<childrens.Count; i++) {
        BMi child = (BMi)childrens[i];
        BMi element = child;
        if (!BLw.n(child.i())) {
          element = p_interchange.j(child.i());
        } 
        // Hantera element i composit med kardinalitet > 1.
        for (int k=0; k<child.F(); k++) {
          BNo node = ConvertElement(child, element, p_interchange, cnode.k(), ++counter);
          cnode.t(node);
        }
      }
      return cnode;
    }

    // Conversion help method
    private BNo ConvertElement(BMi p_childElement, BMi p_element, BMx p_interchange, String p_segmentName, int p_counter) {
      // Occurrence values come from the referencing child. Lengths and data type come from the
      // resolved definition, and the codelist is looked up by the definition's name, not by its
      // ref.
      BNo node = new BNo();
      // Hantera element med kardinalitet > 1.
      if (p_childElement.F()>1) {
        node.H(BLw.S(p_segmentName, p_counter));
      } else {
        node.H(p_childElement.xB());
      }
      node.w(p_childElement.L());
      node.t(p_childElement.B());
      node.P(p_element.n());
      node.k(p_element.E());
      node.a(GetDataType(p_element.k()));      
      Bha values = p_interchange.M(p_element.S());
      if (values != null) {
            node.D(values);
      }
      return node;
    }

    // Conversion help method
    private int GetDataType(string p_type) {
      // The type name passed through BLw.S is mapped to 3, 4, 6 or 5 for string, decimal, time and
      // date. Anything else, including an unrecognized type, maps to 3.
      p_type = BLw.S(p_type);
      if (p_type.Equals("string")) {
        return 3;
      } else if (p_type.Equals("decimal")) {
        return 4;
      } else if (p_type.Equals("time")) {
        return 6;
      } else if (p_type.Equals("date")) {
        return 5;
      } 
      return 3; //Used with unknown types
    } 

    /// <summary>
    /// Never cleared, so every X call on the same BMN instance draws node names from one shared
    /// table.
    /// </summary>
    private Hashtable nodeNames = new Hashtable();
  }

  /// <summary>
  /// Parses an EDI Segment Schema 
  /// </summary>
  internal sealed class BMK : eix {

    private BMx interchange;
    /// <summary>
    /// Stack of the kinds of elements that are open: 1 for data, 2 for composite and 3 for segment.
    /// X reports 0 when the stack is empty.
    /// </summary>
    private Bha typeStack = new Bha();
    /// <summary>
    /// node is the definition being built, and oldNode is the single parent remembered for it. Only
    /// one level of parent is tracked.
    /// </summary>
    private BMi node = null;
    private BMi oldNode = null;

    public BMK(BMx p_interchange) :
      base(null, new Object()) {
      interchange = p_interchange;
      node = null;
      oldNode = null;
    }

    /// <summary>
    /// Pushes 0 after clearing, so the stack starts with a top-level marker. A segment start is
    /// accepted only while the top is 0.
    /// </summary>
    public void u(string p_path) {
      typeStack.Clear();
      Y(0);
      node = null;
      oldNode = null;
      ds();
			Gl(false);
      Gi(p_path);
    }

    /// <summary>
    /// Reads the top without removing it. An empty stack reports 0, the same as the top-level
    /// marker.
    /// </summary>
    public int X() {
      if (typeStack.Count == 0) {
        return 0; 
      } else {
        return (int)typeStack[typeStack.Count-1];  
      }
    }

    public void Y(int p_type) {
      typeStack.Add(p_type);
    }

    /// <summary>
    /// Popping an empty stack does nothing, so an unmatched close does not fail here.
    /// </summary>
    public void P() {
      if (typeStack.Count>0) {
        typeStack.j(typeStack.Count-1);
      }
    }

    /// <summary>
    /// Attribute names are mapped onto BMi setters. mergedEntries feeds childPaths, "unbounded"
    /// becomes -1, and attributes not listed are ignored.
    /// </summary>
    private void ReadAttributes() {
      for (int i=0; i < m.Count; i++) {
        eiB attr = (eiB)m[i];
        if (attr.w("name")) {
          node.j(attr.u());
        } else if (attr.w("info")) {
          node.n(attr.u());
        } else if (attr.w("type")) {
          node.k(attr.u());
        } else if (attr.w("minLength")) {
          node.H(BLw.g(attr.u()));
        } else if (attr.w("maxLength")) {
          node.i(BLw.g(attr.u()));
        } else if (attr.w("ref")) {
          node.Y(attr.u());            
        } else if (attr.w("nodeName")) {
          node.w(attr.u());
        } else if (attr.w("mergedEntries")) {
          node.P(BLw.g(attr.u()));
        } else if (attr.w("minOccurs")) {
          node.t(BLw.g(attr.u()));
        } else if (attr.w("maxOccurs")) {
          String max = attr.u();
          if (ewa.UT(max, "unbounded")) {
            node.u(-1);
          } else {
            node.u(BLw.g(max));
          }
        }  
      }       
    }   

    /// <summary>
    /// data and composite start a new node at any depth and remember the previous node as its
    /// parent. A segment start is honoured only at top level, and a nested segment tag pushes
    /// nothing onto the stack.
    /// </summary>
    public override void Ar(string p_namespaceUri, string p_localName, string p_qName, bool p_attributes) {
      int type = X();
      string name = BLw.S(p_localName);
      if (name.Equals("data")) {
        oldNode = node;
        node = new BMi();
        Y(1);
        ReadAttributes();
      } else if (name.Equals("composite")) {
        oldNode = node;
        node = new BMi();
        Y(2);
        ReadAttributes();
      } else if (name.Equals("segment")) {
        if (type == 0) { // Top level segment.
          oldNode = null;
          node = new BMi();
          Y(3);
          ReadAttributes();
        }
      }
    }

    /// <summary>
    /// A closing data or composite with a name is registered in the interchange as a reusable
    /// definition. An unnamed one, such as a ref inside a segment, is attached to its remembered
    /// parent instead. In both cases the parent becomes current again and the stack is popped.
    /// </summary>
    public override void Ax(string p_namespaceUri, string p_localName, string p_qName, bool p_attributes) {
      string name = BLw.S(p_qName);
      if (name.Equals("data")) {
        if (node!=null) {
          if (!BLw.n(node.S())) {
            interchange.S(node);
          } else {
            oldNode.C(node);
          }
          node = oldNode;
          P();
        }      
      } else if (name.Equals("composite")) {
        if (node!=null) {
          if (!BLw.n(node.S())) {
            interchange.S(node);
          } else {
            oldNode.C(node);
          }
          node=oldNode;
          P();
        }      
      } else if (name.Equals("segment")) {
        // Stores the finished segment definition in the interchange under its name, then clears
        // both node fields for the next top-level segment.
        interchange.a(node);
        P();
        node = oldNode = null;
      }
    }
  }
  internal sealed class BMh : ede {
		/// <summary>
		/// Parses template text into an eig tree with GO, then converts the resulting root vzp.
		/// </summary>
		public BKY t(String p_templateContent) {
      eix segmentParser = new eix(null, new Object());
			segmentParser.GO(p_templateContent);
			return ConvertSchema(segmentParser.vzp);
		}
    /// <summary>
    /// Converts EDI Schema to Interchange object.
    /// </summary>
		public BKY w(BSi p_templateResourceStream) {
      // Does the same as t but reads the template from a resource stream through Ge.
      eix segmentParser = new eix(null, new Object());
			segmentParser.Ge(p_templateResourceStream);
			return ConvertSchema(segmentParser.vzp);
		}
    /// <summary>
    /// The root's name, docType, specName and version attributes go into the BKY. Each child is
    /// then converted in document order; a child of an unknown type converts to null and is still
    /// passed to L.
    /// </summary>
    private BKY ConvertSchema(eig p_node) {
      BKY interchange = new BKY();
      interchange.j(GetAttribute(p_node, "name"));
      interchange.F(GetAttribute(p_node, "docType"));
      interchange.n(GetAttribute(p_node, "specName"));
      interchange.M(GetAttribute(p_node, "version"));
      for(eig childNode=p_node.ff(); childNode!=null; childNode=childNode.fe()) {
        interchange.L(ConvertNode(childNode));
      }
      return interchange;
    }
    private BNf ConvertNode(eig p_node) {
      String type = p_node.S();
      // Only "seg" and "loop" nodes produce output. Any other node type gives null to the caller.
      if("seg".Equals(type)) {
        return ConvertSegment(p_node);
      } else if("loop".Equals(type)) {
        return ConvertLoop(p_node);
      } else {                         
        return null;      
      }
    }
    private BKC ConvertSegment(eig p_node) {
      BKC segment = new BKC();
      segment.j(GetAttribute(p_node, "name"));
      segment.P(GetAttribute(p_node, "tag"));
      segment.Y(GetIntAttribute(p_node, "minOccurs"));
      segment.F(GetIntAttribute(p_node, "maxOccurs"));
      // relVal children become conditions on the segment. Every other child is treated as a field,
      // and ConvertField returns null for types other than sde and cde.
      for(eig childNode=p_node.ff(); childNode!=null; childNode=childNode.fe()) {
         if("relVal".Equals(childNode.S())) {
           segment.X(ConvertCondition(childNode));
         } else {
           segment.o(ConvertField(childNode));
         }
      }
      return segment;
    }
    private BNC ConvertCondition(eig p_node) {
      BNC condition = new BNC();
      // The qualifier, when present and non-empty, is added before the subjects. The subjects
      // attribute is split on commas by edx, and each piece is added in order. For example,
      // qualifier "Q" with subjects "01,02" gives P("Q"), P("01") and P("02").
      condition.E(GetIntAttribute(p_node, "valType"));
      string val = GetAttribute(p_node, "qualifier");
      if(val!=null && val.Length>0) {
        condition.P(val);
      }
      string subjects = GetAttribute(p_node, "subjects");
      edx tokenizer = new edx(subjects,",");
      while(tokenizer.B()) {
        condition.P(tokenizer.E());
      }  
      return condition;
    }
    private Bxo ConvertField(eig p_node) {
      String type = p_node.S();
      if("sde".Equals(type)) {
        return ConvertSimpleElement(p_node);
      } else if("cde".Equals(type)) {
        return ConvertComposite(p_node);
      } else {                         
        return null;      
      }
    }
    private BNo ConvertSimpleElement(eig p_node) {
      BNo field = new BNo();
      // Each field is copied from an attribute of the same meaning. Numeric attributes go through
      // BLw.g, so a missing attribute passes null to it.
      field.H(GetAttribute(p_node, "name"));
      field.a(GetIntAttribute(p_node, "type"));
      field.w(GetIntAttribute(p_node, "minOccurs"));
      field.t(GetIntAttribute(p_node, "maxOccurs"));
      field.P(GetIntAttribute(p_node, "minLen"));
      field.k(GetIntAttribute(p_node, "maxLen"));
      field.M(GetAttribute(p_node, "enum"));
      return field;
    }
    private Bde ConvertComposite(eig p_node) {
      Bde composite = new Bde();
      composite.H(GetAttribute(p_node, "name"));
      composite.w(GetIntAttribute(p_node, "minOccurs"));
      composite.t(GetIntAttribute(p_node, "maxOccurs"));
      // Inside a composite, relVal children become conditions and every other child is converted
      // as a simple element, whatever its node type.
      for(eig childNode=p_node.ff(); childNode!=null; childNode=childNode.fe()) {
         if("relVal".Equals(childNode.S())) {
           composite.H(ConvertCondition(childNode));
         } else {
           composite.t(ConvertSimpleElement(childNode));
         }
      }
      return composite;
    }
    private BNf ConvertLoop(eig p_node) {
      BNS loop = new BNS();
      loop.j(GetAttribute(p_node, "name"));
      loop.Y(GetIntAttribute(p_node, "minOccurs"));
      loop.F(GetIntAttribute(p_node, "maxOccurs"));
      // Children are converted through ConvertNode, so loops can nest inside loops to any depth.
      for(eig childNode=p_node.ff(); childNode!=null; childNode=childNode.fe()) {
         loop.L(ConvertNode(childNode));
      }
      return loop;
    }
    /// <summary>
    /// Returns the value of the first attribute whose X() equals the name, compared ordinally and
    /// case-sensitively, or null when there is no such attribute.
    /// </summary>
    private String GetAttribute(eig p_node, String name) {
      Bha attribs = p_node.U;
      for(int i=0; i<attribs.Count; i++) {
         eiB attrib = (eiB)attribs[i];
         if(attrib.X().Equals(name)) {
           return attrib.u();  
         }
      }
      return null;
    }
    private int GetIntAttribute(eig p_node, String p_key) {
      return BLw.g(GetAttribute(p_node, p_key));
    }
  }
  internal sealed class BMS {
		/// <summary>
		/// Builds an eiB from a name and a value, with the two middle constructor arguments left
		/// empty.
		/// </summary>
		public static eiB k(String s1, String s2) {
     return new eiB(s1, "", "", s2);
    }
    /// <summary>
    /// Same as k, but the integer is turned into text by string concatenation.
    /// </summary>
    public static eiB g(String s1, int i) {
      return new eiB(s1, "", "", ""+i);
    }
    public static eig QW(String s1, Bha attribs, String s2) {
      // s1 fills two of the constructor's name slots. The node starts with the given attributes
      // and an empty child list, and k is set to s2 after construction.
      eig node = new eig(null, "", s1, "", s1, attribs, new Bha(), 0, 0);
      node.k = s2;      
      return node;
    }
  }    
  /// <summary>
  /// This class holds field default definitions from messages.py
  /// </summary>
  internal sealed class BMC : ede {
    private String name = null;
    /// <summary>
    /// '\0' until set. The parser stores only the first character of the usage token, and BMY
    /// treats 'M' as mandatory.
    /// </summary>
    private char usagemode = '\0';
    /// <summary>
    /// Stays at 1 when the source gives only a maximum length; only the "(min,max)" form changes
    /// it.
    /// </summary>
    private int minLen = 1;
    private int maxLen = 1;
    private String dataType = null;
    private Bha composite = null;

    public String E() { return name; }
    public void a(String p_value) { this.name = p_value; }

    public char P() { return usagemode; }
    public void o(char p_value) { this.usagemode = p_value; }
    
    public int j() { return minLen; }
    public void w(int p_value) { this.minLen = p_value; }

    public int D() { return maxLen; }
    public void n(int p_value) { this.maxLen = p_value; }

    public String t() { return dataType; }
    public void S(String p_value) { this.dataType = p_value; }

    /// <summary>
    /// True once at least one sub-element has been added through B.
    /// </summary>
    public bool S() { 
      return (composite != null && composite.Count > 0);
    }
    
    public Bha M() { return composite; }

    /// <summary>
    /// Adding a sub-element turns this field into a composite and sets its data type to an empty
    /// string.
    /// </summary>
    public void B(BMC p_element) {
      if (composite == null) composite = new Bha(); 
      composite.Add(p_element);
      this.dataType = "";
    }
  }
  
	/// <summary>
	/// Object model for a message to use in code generation. This object just
	/// contains structure of segments and composites used in a message, the
	/// segment elements have individual default definitions
	/// </summary>
	internal sealed class BMu : ede {
		private String name;
		private String version;
		/// <summary>
		/// 0 or 1 depending on which file-name pattern matched in BMf. When neither matches it
		/// stays 0, which BMY reports as "X12".
		/// </summary>
		private int system;
		private BMo tree;
    /// <summary>
    /// Records table parsed from the imported records file, keyed by record name. L looks segments
    /// up here by their tag.
    /// </summary>
    private Hashtable structures;

		/// <summary>
		/// Get-Sets name
		/// </summary>
		public String j() { return name; }
		public void S(String p_value) { name = p_value; }

		/// <summary>
		/// Get-Sets version
		/// </summary>
		public String F() { return version; }
		public void C(String p_value) { version = p_value; }

		/// <summary>
		/// Get-Sets system
		/// </summary>
		public int w() { return system; }
		public void Y(int p_value) { system = p_value; }

		/// <summary>
		/// Get-Sets tree
		/// </summary>
		public BMo q() { return tree; }
		public void w(BMo p_value) { tree = p_value; }

    public void M(Hashtable p_hashtable) { this.structures = p_hashtable; }
    public BMq L(String p_name) { 
      return (BMq)ewz.g(this.structures, p_name); 
    }
	}

  /// <summary>
  /// Parses messages.py files, generates MessageModel object.
  /// </summary>
	internal sealed class BMf : ede {
    /// <summary>
    /// Pattern for names made of three digits, five digits, one more digit and ".py". For example,
    /// "123456789.py" gives the name "123" and the version "45678", with system 0.
    /// </summary>
    internal static edP b = new edP("(\\d{3,3})(\\d{5,5})\\d\\.py");
    /// <summary>
    /// Pattern for names made of six word characters, four letters or digits, and two more word
    /// characters before ".py". For example, "abcdefwxyzgh.py" gives "ABCDEF" and "WXYZ" after
    /// upper-casing, with system 1.
    /// </summary>
    internal static edP v = new edP("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");
		
		/// <summary>
		/// Main function, parses messages.py
		/// </summary>
		public static BMu j(String p_path) {
      // An IOException raised while opening or parsing is wrapped in ewr. The tokenizer is closed
      // in the finally block on both success and failure, provided it was created.
      Bhq messagesPyFile = new Bhq(p_path);
			BMa tokenizer = null;
			try {
				tokenizer = new BMa(new BSS(messagesPyFile));
				return ParseMessage(tokenizer, messagesPyFile);
			} catch (IOException ioe) {
				throw new ewr(ioe);
			} finally {
				if (tokenizer != null) {
					tokenizer.X();  
				}
			}
		}

    // parses py structure from messages.py (element list for segment)
    // Gets one element
    protected internal static BMC Y(BMa p_tokenizer) {
      // Reads one element list of the form name, usage, length, type. It returns null at end of
      // input or when a "]" closes the enclosing list, and skips a leading "[".
      if (p_tokenizer.C()) return null;
      String name = p_tokenizer.w();
      if (p_tokenizer.g(name, "[")) {
        name = p_tokenizer.w();
      } else if (p_tokenizer.g(name, "]")) {
        return null;
      }
      p_tokenizer.V(name, "element name");
      BMC element = new BMC();
      element.a(name);
      
      // ,
      p_tokenizer.X(p_tokenizer.w(), ",");
      name = p_tokenizer.Y("element usage");
      // Only the first character of the usage token is kept.
      element.o(name[0]);
      // ,
      p_tokenizer.X(p_tokenizer.w(), ",");
      
      // Parses string with pattern 12or(4to12), can also parse 1 or 12, both same
      name = p_tokenizer.Y("element max length, '(' or '['");
      // A "[" in the length position means a composite. Its nested element lists are read and a
      // closing "]" is expected, and no data type is read for it.
      if (p_tokenizer.g(name, "[")) {        
        // Parse composite, '[' number not included...
        ParseComposite(element, p_tokenizer);
        // Parses till ']'
        p_tokenizer.X(p_tokenizer.w(), "]");
        return element;
      } else {        
        // The "(" form sets both bounds: "(", 4, ",", 12, ")" gives min 4 and max 12. A bare
        // number such as 12 sets only the maximum, leaving the minimum at 1.
        if (p_tokenizer.g(name, "(")) {
          name = p_tokenizer.Y("element min length");
          element.w(BLw.g(name));
          p_tokenizer.X(p_tokenizer.w(), ",");
          name = p_tokenizer.Y("element max length");
          element.n(BLw.g(name));
          p_tokenizer.X(p_tokenizer.w(), ")");
        } else {
          element.n(BLw.g(name));
        }
        p_tokenizer.X(p_tokenizer.w(), ",");
        name = p_tokenizer.w();
        p_tokenizer.V(name, "element data type");
        element.S(name);
        
        // ']'
        p_tokenizer.X(p_tokenizer.w(), "]");
        return element;
      }
    }
 
    // Parses py list with composites. Eg. [[4,6,n,1],[4,6,m,1]].
    private static void ParseComposite(BMC p_element, BMa p_tokenizer) {
      // We are composite.
      while(true) {
        // Reads sub-elements one at a time, each followed by "," or the closing "]". A null from Y
        // also ends the list.
        BMC composite = Y(p_tokenizer);
        if (composite == null) return;
        p_element.B(composite);
        String next = p_tokenizer.w();
        if (p_tokenizer.g(next, "]")) {
          return;
        }
        p_tokenizer.X(next, ",");
      }
    }

    /// <summary>
    /// Parses records.py file.
    /// </summary>
	  public static Hashtable w(Bhq p_path) {
      // The tokenizer is closed in finally. Unlike j, IOExceptions raised here are not wrapped.
      BMa tokenizer = new BMa(new BSS(p_path));
			try {
        return t(tokenizer);
			} finally {
				tokenizer.X();  
			}
    }

    // Helpar parser to get records dictionary.
    public static Hashtable t(BMa p_tokenizer) {
      // Skips tokens until "recorddefs", then expects "=" and "{". Records separated by "," are
      // read until "}" or until u returns null, and each is stored under its name.
      Hashtable records = new Hashtable();
      String name = null;
      while (true) {
          name = p_tokenizer.w();
          // Leta efter records definition.
           p_tokenizer.V(name, "recorddefs");
          if (p_tokenizer.g(name, "recorddefs"))  {
            break;
          }
      }
      p_tokenizer.X(p_tokenizer.w(), "=");
      p_tokenizer.X(p_tokenizer.w(), "{");
      while(true) {
        // BOTSID:[
        BMq record = u(p_tokenizer);
        if (record == null) {
          break;
        }             
        ewz.Y(records, record.R(), record);        
        name = p_tokenizer.Y(", or }");
        if (p_tokenizer.g(name, "}")) { 
          break;
        }
        p_tokenizer.X(name, ",");
      } 
      return records;
    }

    // Helper parse, parses r-structure defintion
    public static BMq u(BMa p_tokenizer) {
      // Returns null at end of input, on an empty token, or on "}". Otherwise it expects the
      // record name and ":". The token after ":" is discarded, and the one after that must be "[".
      if (p_tokenizer.C()) return null;
      String name = p_tokenizer.w();
      if (BLw.n(name) || p_tokenizer.g(name, "}")) {
        return null;
      }
      String segment = name;
      // :
      p_tokenizer.X(p_tokenizer.w(), ":");
      BMq record = new BMq(segment);
      // [
      name = p_tokenizer.w();
      name = p_tokenizer.w();
      p_tokenizer.X(name, "[");
      // Each element list is added to the record in file order. The list ends at "]" or when Y
      // returns null.
      while(true) {
        BMC element = Y(p_tokenizer);
        if (element == null) {
          break;
        }
        record.E(element);
        name = p_tokenizer.Y(", or ]");
        if (p_tokenizer.g(name, "]")) { 
          break;
        }
        p_tokenizer.X(name, ",");
      } 
      return record;
    }

    /// <summary>
    /// Parses a segment or composite structure used in messages.py
    /// </summary>
    public static BMo H(BMa p_tokenizer) {
      // Reads one dictionary of ID, MIN, MAX and LEVEL entries into a BMo, recursing through
      // ParseLevels for LEVEL. It returns null when a "]" is met where the dictionary should
      // start, which ends a LEVEL list.
      if (p_tokenizer.C()) return null;
      String name = p_tokenizer.w();
      if (p_tokenizer.g(name, "{")) {
        name = p_tokenizer.w();
      } else if (p_tokenizer.g(name, "]")) {
        return null;
      }
      BMo p_level = new BMo();
      while(true) {
        String name1 = name;
        // :
        p_tokenizer.X(p_tokenizer.w(), ":");
        if (ewa.UT(name1, "ID")) {
          p_level.n(p_tokenizer.Y("segment tag"));
        } else if (ewa.UT(name1, "MIN")) {
          p_level.S(BLw.g(p_tokenizer.Y("min occurs")));
        } else if (ewa.UT(name1, "MAX")) {
          p_level.g(BLw.g(p_tokenizer.Y("max occurs")));
        } else if (ewa.UT(name1, "LEVEL")) {
          ParseLevels(p_tokenizer, p_level); 
        }
        name = p_tokenizer.w();
        if (p_tokenizer.g(name, "}")) { break; }
        p_tokenizer.X(name, ",");
        // A key whose name is not recognized is skipped, and the token read next is expected to be
        // "}" or ",".
        name = p_tokenizer.Y("field name");
      } 
      return p_level;
    }

    // Recursive help method to level parsing.
    private static void ParseLevels(BMa p_tokenizer, BMo p_level) {
      // An empty LEVEL list ends at once because H returns null on the "]". After each child, a
      // token other than "]" is taken as the separator and the loop reads the next child.
      String name = null;
      // [{'ID': 'DTM', 'MIN': 0, 'MAX': 1, 'LEVEL': []}]
      p_tokenizer.X(p_tokenizer.w(), "[");
      while(true) {
        BMo childLevel = H(p_tokenizer);
        if (childLevel == null) return;
        p_level.M(childLevel);
        name = p_tokenizer.Y(", or ]");
        if (p_tokenizer.g(name, "]")) { 
          break;
        }        
      }
    }

    // Help method for messages.py parsing.
    // Parses message and dependencies to records.
    private static BMu ParseMessage(BMa p_tokenizer, Bhq p_messagePyFile) {
      // The file name decides system, name and version before any content is read. The tokenizer
      // is then advanced past "from" statements until one imports a name starting with "records",
      // and that file, taken from the same folder with ".py" appended, is parsed into the
      // structures table.
      String name = null;
      BMu messageModel = new BMu();
      // Parse message.py imports
      SetMessageType(messageModel, p_messagePyFile.pJ());
      // Parse records.py
      bool gotImport = false;
      while (true) {
        name = p_tokenizer.Y("records file name");
        if (!p_tokenizer.g("from", name)) {
          continue;
        }
        // Import statement. Only one import statement needed, can be many.
        name = p_tokenizer.Y("import file name");
        if (name.StartsWith("records", StringComparison.Ordinal)) {
          // Records import statement found.
          Bhq records =  new Bhq(p_messagePyFile.px(), name + ".py");
          // Parse records
          messageModel.M(w(records));
          gotImport = true;
          break;
        }
      } 
      if(gotImport==false) {
        throw BLw.nU("Could not locate import statement for records file.");          
      }
      // Parse python array with messagestructure, = [...]
      while (true) {        
        name = p_tokenizer.w();
        p_tokenizer.V(name, "structure");
        if (p_tokenizer.g(name, "structure"))  {
          break;
        }
      }      
      p_tokenizer.X(p_tokenizer.w(), "=");
      p_tokenizer.X(p_tokenizer.w(), "[");      
      messageModel.w(H(p_tokenizer));
      name = p_tokenizer.w();
      if (name.Equals(","))  {
        name = p_tokenizer.w();
      }
      // at end of message structure elements...
      p_tokenizer.X(name, "]");      
      return messageModel;
    }

    // Sets file type and file name by looking at messages.py file's import statements.
    private static void SetMessageType(BMu p_messageModel, String p_edifactMessageType) {
      // Each shared static pattern is locked while it is matched. The first pattern that matches
      // wins, and when neither does, name and version stay null.
      lock (b) {
        edJ matcher = b.w(p_edifactMessageType);
        if (matcher.R()) {
          p_messageModel.Y(0);
          p_messageModel.S(matcher.E(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
          p_messageModel.C(matcher.E(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
          return;
        }
      }
      lock (v) {
        edJ matcher = v.w(p_edifactMessageType);
        if (matcher.R()) {
          p_messageModel.Y(1);
          p_messageModel.S(matcher.E(1).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
          p_messageModel.C(matcher.E(2).ToUpper(System.Globalization.CultureInfo.InvariantCulture));
        }
      }
    }    
	}

  /// <summary>
	/// Converts an messagemodel model object to an Input/Output Stream schema
	/// object. This class' job is to produce several segments and composits from
	/// the xml without storing extra elements for composites.
  /// </summary>
	internal sealed class BMY : ede {
		/// <summary>
		/// Main conversion method
		/// </summary>
    public BKY B(String p_messagesPyFile) {
      // Transform message.py and records.py to message model.
      BMu messagePyMessageModel = BMf.j(p_messagesPyFile);
      // Parses the Python files into a message model first, then fills a BKY. Its name is built
      // from three of the BKY's own getters joined with underscores.
      BKY parsedSchema = new BKY();
      switch(messagePyMessageModel.w()) {
      case 0: 
          parsedSchema.n("X12");
          break;
      case 1: 
          parsedSchema.n("EFACT");
          break;
      }
      parsedSchema.F(messagePyMessageModel.j());
      parsedSchema.M(messagePyMessageModel.F());
      parsedSchema.j(parsedSchema.B() + "_" + parsedSchema.D() + "_" + parsedSchema.w());
			ConvertRootLevel(parsedSchema, messagePyMessageModel, messagePyMessageModel.q());    
      return parsedSchema;
		}
    
		// Help method to message.py to I/O Stream schema conversion.    
    private void ConvertRootLevel(BNf p_parentNode, BMu p_messageModel, BMo p_level) {  
      // The root level always becomes a plain segment and never a loop. Its children are then
      // converted as siblings in the same parent, so the root must have at least one child level.
      BKC segmentNode = new BKC();
      segmentNode.j(BLw.w(this.nodeNames, p_level.j(), false));
      segmentNode.P(p_level.j());
      segmentNode.Y(p_level.Y());
      segmentNode.F(p_level.w());
      // Translate segments elements/composits
      BMq record = p_messageModel.L(p_level.j());
			if (record == null) {
        // A level whose tag has no record in the records file stops the whole conversion.
        throw BLw.nU("Could not find segment " + p_level.j());
			}      
      ConvertRecord(segmentNode, record);
			p_parentNode.L(segmentNode);      
      // Translate child segments & loops
      Bha childLevels = p_level.t();
      for(int i=0; i<childLevels.Count-1; i++) {
        BMo childLevel = (BMo)childLevels[i];
         ConvertLevel(p_parentNode, p_messageModel, childLevel);
      }
      BMo finalSegment = (BMo)childLevels[childLevels.Count-1];
      ConvertLevel(p_parentNode, p_messageModel, finalSegment);
		}

    // Help method to message.py to I/O Stream schema conversion.    
    private void ConvertLevel(BNf p_parentNode, BMu p_messageModel, BMo p_level) {
      // A level with children becomes a loop named tag plus "Loop", carrying the level's MIN and
      // MAX. The level's own segment is then fixed at 1..1 as the loop's first child, and its
      // child levels follow inside the loop. For example, NM1 with MIN 0, MAX 10 and one child REF
      // gives NM1Loop 0..10 containing NM1 1..1 and then REF.
      BKC segmentNode = new BKC();
      segmentNode.Y(p_level.Y());
      segmentNode.F(p_level.w());
      segmentNode.P(p_level.j());
      segmentNode.j(BLw.w(this.nodeNames, p_level.j(), false));
      // Loop?
      if (p_level.u()) {
        BNS loopNode = new BNS();
        loopNode.j(BLw.w(this.nodeNames, p_level.j() + "Loop", true));
        loopNode.F(p_level.w());
        loopNode.Y(p_level.Y());
        segmentNode.Y(1);
        segmentNode.F(1);
        // Add loop node to parent node.
        p_parentNode.L(loopNode);
        p_parentNode = loopNode;
      }
      // Translate segments elements/composits
      BMq record = p_messageModel.L(p_level.j());
			if (record == null) {
        throw BLw.nU("Could not find segment " + p_level.j());
			}
      ConvertRecord(segmentNode, record);
			p_parentNode.L(segmentNode);      
      // Translate child segments
      if(p_level.u()) {
        Bha childLevels = p_level.t();
          for(int i=0; i<childLevels.Count; i++) {
            BMo childLevel = (BMo)childLevels[i];
            ConvertLevel(p_parentNode, p_messageModel, childLevel);
          }
      }
		}

    // records.py help method.
    private void ConvertRecord(BKC p_segmentNode, BMq p_record) {
      // Fields are converted in record order. Fields with sub-elements become composites, and the
      // BOTSID field is skipped via BLw.k.
      Bha elements = p_record.i();
      for(int i=0; i<elements.Count; i++) {
        BMC element = (BMC)elements[i];
        // BOTSID-fältet ska skippas.
        if (BLw.k("BOTSID", element.E())) {
          continue;
        }
        Bxo node = null;
        if(element.S()) {
          node = ConvertComposite(element);
        } else {
          node = ConvertElement(element);
        }
        p_segmentNode.o(node);
      }
    }

    // records.py help method.
    private Bde ConvertComposite(BMC p_composite) {
      // The composite's minOccurs follows its usage character. Each sub-element is renamed by
      // BLw.V from the composite's name and its 1-based position, replacing its own name.
      Bde cNode = new Bde();
      cNode.H(FixName(p_composite.E()));
      cNode.w(GetMinOccurs(p_composite.P()));
      Bha composites = p_composite.M();
      for(int i=0; i<composites.Count; i++) {
        BMC element = (BMC)composites[i];
        BNo node = ConvertElement(element);
        node.H(BLw.V(cNode.k(), i+1));
        cNode.t(node);
      }
      return cNode;
    }

    // records.py help method.
    private BNo ConvertElement(BMC p_record) {
      // The name has '#' replaced by '_'. The lengths are copied, the data type text is mapped by
      // BLw.t, and minOccurs follows the usage character.
      BNo node = new BNo();
      node.H(FixName(p_record.E()));
      node.P(p_record.j());
      node.k(p_record.D());
      node.a(BLw.t(p_record.t()));
      node.w(GetMinOccurs(p_record.P()));
      return node;
    }

    // records.py help method.
    private String FixName(string p_name) {
      // Replaces every '#'. For example, "DTM#1" becomes "DTM_1".
      return p_name.Replace('#', '_');
    }

    /// <summary>
    /// A usage that was never set stays '\0', which gives 0.
    /// </summary>
    private int GetMinOccurs(char p_data) {
      // Mandatory fields get minOccurs 1, all others 0.
      if(p_data=='M') return 1;
      else return 0;
    }

    /// <summary>
    /// Shared by every B call on this instance, so the names it generates accumulate across
    /// conversions.
    /// </summary>
    private Hashtable nodeNames = new Hashtable();
	}

	/// <summary>
	/// A records.py r structure, links field names with field indexes.
	/// </summary>
	internal sealed class BMq : ede {
		private String name;
		/// <summary>
		/// Fields are kept in the order they are parsed. BMY converts them in that same order.
		/// </summary>
		private Bha fields = new Bha();

    public BMq(String p_name) {
      this.name = p_name;
    }
    
    public String R() {
      return this.name;
		}

		public Bha i() {
			return fields;
		}
		public void E(BMC p_field) {
			fields.Add(p_field);
		}
	}	
  /// <summary>
  /// This class helps generating the BMu object, a segment (or message)
  /// structure is inside this class.
  /// </summary>
  internal sealed class BMo : ede {        
    /// <summary>
    /// Holds the segment tag taken from the ID entry. BMY uses it both as the segment tag and as
    /// the key for looking up the record.
    /// </summary>
    private String name;
    private int minOccurs;
    private int maxOccurs;
    /// <summary>
    /// Created on the first M call. t returns null for a level with no children, and u guards
    /// against that.
    /// </summary>
    private Bha children;

    public String j() { return this.name; }    
    public void n(String p_name) { this.name = p_name; }    

    public int Y() { return minOccurs; }    
    public void S(int p_minOccurs) { minOccurs = p_minOccurs; }    

    public int w() { return maxOccurs; }
    public void g(int p_maxOccurs) { maxOccurs = p_maxOccurs; }

    public Bha t() { return children; }
    public void M(BMo p_level) {
      if (children == null) {
        children = new Bha();
      }
      children.Add(p_level);
    }
    /// <summary>
    /// True only when at least one child level exists. BMY turns such levels into loops.
    /// </summary>
    public bool u() { 
      return (children != null && children.Count > 0);
    }
  }
  // Moved here from alviVia.CryptoHelpersAndCipherBase.cs: BMx's config parser, kept beside BMx so BMx builds without that file.
    /* SAX event class for Config */
    internal sealed class BMt : eix {
        /// <summary>
        /// Receives every codelist parsed by this instance, through B, keyed by field name.
        /// </summary>
        private BMx target;
        private Bha values = null;
        private string fieldName = null;
        public BMt(BMx config) : base(null, new object()) {
            target = config;
        }
        /// <summary>
        /// Clears the field state before Gi parses, so a Field left unfinished in an earlier file
        /// does not leak into this one.
        /// </summary>
        public void n(string xml) {
            fieldName = null;
            this.values = null;
            ds();
            Gl(false);
            Gi(xml);
        }
        /// <summary>
        /// A Field start begins a new, empty value list under its Name attribute. Each Value inside
        /// it adds its Code attribute in document order.
        /// </summary>
        public override void Ar(string uri, string localName, string qualifiedName, bool isEmpty) {
            if (ewa.UT(localName, "Field")) {
                this.values = new Bha();
                fieldName = GD("Name");
            } else if (ewa.UT(localName, "Value")) {
                this.values.Add(GD("Code"));
            }
        }
        /// <summary>
        /// The end tag is matched on the qualified name. The finished list is stored in the target
        /// under the field name, and the state is then cleared.
        /// </summary>
        public override void Ax(string uri, string localName, string qualifiedName, bool isEmpty) {
            if (ewa.UT(qualifiedName, "Field")) {
                target.B(fieldName, this.values);
                fieldName = null;
                this.values = null;
            }
        }
    }
}
