/*
 * Builds a BKY schema tree from an XSD document, read from a path by F or from a stream by C,
 * through the eix XPath parser held in parser. FindRootElement locates the root element and passes
 * standards_version and document_type values to the schema. AddChildren then walks each
 * complexType/sequence: names containing loopMarker become BNS loop nodes that recurse, and the
 * others become BKC segment nodes whose child elements are read into Bxo trees as composites or
 * leaves. References and named types are resolved by fresh XPath lookups, with occurrence counts
 * taken from the referencing element. D and w take effect only if called before F or C.
 */
using nsoftware.IPWorksEDI;

namespace alviVia {
  internal sealed class BMv: ede
  {
    public BMv() {
    }
    public void D( string s ) {
      loopMarker = s;
    }
    public void w(string s ) {
      rootElementName = s;
    }
    /// <summary>
    /// Each call replaces parser, so one instance parses one schema at a time; C runs the same
    /// steps for a stream.
    /// </summary>
    public BKY F( string path ) {
      BKY schema = new BKY();
      this.parser = new eix(null, new object());
      this.parser.Gl(true);
      this.parser.Gi( path );
      eig file = FindRootElement(schema); //Try to find the root element.
      schema.j(GetAttribute(file, "name"));
      AddChildren( schema, file );
      return schema;
    }
    public BKY C(BSi stream) {
      this.parser = new eix(null, new object());
      this.parser.Gl(true);
      this.parser.Gy(stream);
      BKY schema = new BKY();
      eig file = FindRootElement(schema); //Try to find the root element.
      schema.j(GetAttribute(file, "name"));
      AddChildren( schema, file );
      return schema;
    }

    private void AddChildren( BNf parent, eig node ) { //Walk through all elements in element.
      eig container = node;
      // A loop or root element holds its children in complexType/sequence. A null here means that
      // path is absent, as with xs:all or xs:choice, and error 1099 is thrown.
      if( container.L().Equals( "element" ) )
        node = container.n( "complexType/sequence" );
      if( node == null ) {
        throw new ewr(1099, "Complex Types with xs:all or xs:choice are not supported at this time.");
      }
      for( eig kid = node.ff(); kid != null; kid = kid.fe() ) {
        if( kid.L().Equals( "element" ) ) {
          if( GetAttribute( kid, "ref" ) != null ) { //these are just references to something at the element root (like SupportedLanguage)
            AddReferencedNode( parent, kid );
          }
          else {
            AddNode( parent, kid );
          }
        }
      }
    }

    private void AddReferencedNode( BNf parent, eig ref_element ) { //Get element info from ref element at the root of the xsd file (like SupportedLanguage)
      string ref_name = GetAttribute( ref_element, "ref" );
      string path = "/schema/element[@name='" + ref_name + "']";
      this.parser.Gz( path );
      eig e = this.parser.f;
      BNf n = AddNode( parent, e );
      // The referenced definition is added first. The referencing element's minOccurs and
      // maxOccurs then replace the ones just read, and its notes do too when ewa.lP does not
      // reject them.
      n.Y( GetMinOccurs( ref_element ) );
      n.F( GetMaxOccurs( ref_element ) );
      string See_Data = GetNotes( ref_element );
      if( !ewa.lP( See_Data ) )
        n.g( See_Data );
    }

    private BNf AddNode( BNf parent, eig element ) { //Determine if this element is a refernce element that represents a Type List (Loop) node or just a Leaf (Segment)
      string type = GetAttribute( element, "name" );
      // IsLoop tests the name attribute; with the default marker, e.g. Loop_1 becomes a loop and
      // NAD a segment.
      if( IsLoop( type ) ) //This is a node (Loop)
        return this.AddLoop( parent, element );
      else {
        BKC segment = this.AddSegment( parent, element ); //Segments
        // The value read by u() is cut at its first underscore and set back through P, e.g. ABC_2
        // becomes ABC.
        segment.P(StripVersion(segment.u()));
        return segment;
      }
    }
    private BNf AddLoop( BNf parent, eig element ) {
      BNS node = new BNS();
      node.j( GetAttribute( element, "name" ) );
      node.Y( GetMinOccurs( element ) );
      node.F( GetMaxOccurs( element ) );
      node.g( GetNotes( element ) );
      // Children are added before the loop is attached to its parent, so the whole subtree is
      // built first.
      AddChildren( node, element );
      parent.L( node );
      return node;
    }

    private BKC AddSegment( BNf parent, eig element ) {
      BKC node = new BKC();
      node.j( GetAttribute( element, "name" ) );
      node.Y( GetMinOccurs( element ) );
      node.F( GetMaxOccurs( element ) );
      node.g( GetNotes( element ) );
      // A segment's fields come only from its complexType/sequence children named element; rules
      // are then read from the segment's own annotation.
      eig complexType = element.n( "complexType/sequence" );
      for( eig kid = complexType.ff(); kid != null; kid = kid.fe() ) {
        if( kid.L().Equals( "element" ) ) {
          node.o( ReadElement( kid ) );
        }
      } //Add elements.
      this.AddSegmentRules( node, element );
      parent.L( node );
      return node;
    }
    private void AddSegmentRules( BKC node, eig element ) {
      // Rules are the Rule children of the element's annotation/appinfo/recordInfo; with no such
      // node, no rules are added.
      eig rule_list = FindRuleList( element );
      if( rule_list == null )
        return;
      for( eig kid = rule_list.ff(); kid != null; kid = kid.fe() ) {
        if( kid.L().Equals( "Rule" ) ) {
          node.X( ReadRule(kid) );
        }
      }
    }
    private eig FindRuleList( eig element ) {
      Bhz xpathRuleList = new Bhz( "annotation/appinfo/recordInfo", "/" );
      return element.o( xpathRuleList );
    }

    private BNC ReadRule( eig element ) {
      BNC newRule = new BNC();
      // The subjects attribute picks the designator number. qualifier is then passed to P,
      // followed by each Subject name in document order.
      string conditionDesignatorValue = GetAttribute( element, "subjects" );
      newRule.E( GetConditionDesignator( conditionDesignatorValue ) );
      newRule.P( GetAttribute( element, "qualifier" ) );
      for( eig kid = element.ff(); kid != null; kid = kid.fe() ) {
        if( kid.L().Equals( "Subject" ) ) {
          newRule.P( GetAttribute( kid, "name" ) ); //There does not seem to be a point to the subject_qualifier.
        }
      }
      return newRule;
    }
    private int GetConditionDesignator(string conditionDesignatorValue) {
      // X12 names must match exactly, while EDIFACT names match by prefix and the first prefix
      // checked wins: e.g. EFACT_DependencyNote_D12 gives 1 because D1 is tested before D2.
      // Anything unmatched gives 0.
      if ("X12ConditionDesignatorX_Paired".Equals(conditionDesignatorValue)) {
        return 2;
      }
      else if ("X12ConditionDesignatorX_Required".Equals(conditionDesignatorValue)) {
        return 3;
      }
      else if ("X12ConditionDesignatorX_Exclusion".Equals(conditionDesignatorValue)) {
        return 1;
      }
      else if ("X12ConditionDesignatorX_Conditional".Equals(conditionDesignatorValue)) {
        return 5;
      }
      else if ("X12ConditionDesignatorX_ListConditional".Equals(conditionDesignatorValue)) {
        return 6;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D1", System.StringComparison.Ordinal)) {
        return 1;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D2", System.StringComparison.Ordinal)) {
        return 2;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D3", System.StringComparison.Ordinal)) {
        return 3;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D4", System.StringComparison.Ordinal)) {
        return 4;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D5", System.StringComparison.Ordinal)) {
        return 5;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D6", System.StringComparison.Ordinal)) {
        return 6;
      }
      else if (conditionDesignatorValue.StartsWith("EFACT_DependencyNote_D7", System.StringComparison.Ordinal)) {
        return 7;
      }
      return 0; //Just in case.
    }
    private Bxo ReadElement( eig element ) {
      if( GetAttribute( element, "ref" ) != null ) { //Reference base element. (like Loop)
        return ReadReferencedElement( element );
      }
      else if( GetAttribute( element, "type" ) != null ) { //This is a base element. (like Leaf)
        return ReadTypedElement( element );
      }
      else //Leaf elements do not link to the Type List. Most on the format can be picked up from the docs under 'annotations.' "No backlinking from Slots to Segments!"
      {
        return ReadInlineElement( element ); //These are most likely found under the element/complextype hierarchy.
      }
    }
    private Bxo ReadTypedElement( eig element ) { //These are base elements. 
      string type = GetAttribute( element, "type" );
      Bxo new_element = null;
      string path = "/schema/complexType[@name='" + type + "']"; // type dictionary
      string tmpString;
      // wM only tests for a complexType of that name; when none exists, the type is looked up as a
      // simpleType instead.
      if( this.parser.wM( path ) ) {
        new_element = ReadComposite( this.parser.f ); //get Type List (Loop) 
        this.AddCompositeRules( (Bde) new_element, element );
      }
      else {
        //This is a leaf node. (like Third-Party-Code)
        path = "/schema/simpleType[@name='" + type + "']";
        this.parser.Gz( path );
        BNo leaf = ReadSimpleElement( this.parser.f, null );
        // The data type comes from the type name itself and overrides what ReadSimpleElement
        // derived from the restriction base.
        leaf.a( GetDataType( type ) );
        new_element = leaf;
      }
      // Name, occurrence and notes come from the referencing element and overwrite the values
      // ReadComposite read from the type.
      new_element.H( GetAttribute( element, "name" ) );  //Set some of the 'default values.'
      new_element.w( GetMinOccurs( element ) );
      new_element.t( GetMaxOccurs( element ) );
      tmpString = GetNotes( element );
      if( !ewa.lP( tmpString ) )
        new_element.C( tmpString );
      return new_element;
    }
    private Bxo ReadInlineElement( eig element ) {
      Bxo node = null;
      eig complexType = element.n( "complexType" );
      if( complexType != null ) { //Elements do look for slot info under complexType.
        node = ReadComposite( complexType );
        this.AddCompositeRules( (Bde) node, element );
      }
      else {
        // Without a complexType the element must carry a simpleType child; its annotation is
        // passed so the data type can fall back to STD_Info.
        BNo leaf = ReadSimpleElement( element.n( "simpleType" ), element.n( "annotation" ) ); //leafs will look for this info right under simpleType.
        node = leaf;
      }
      node.H( GetAttribute( element, "name" ) );
      node.w( GetMinOccurs( element ) );
      node.t( GetMaxOccurs( element ) );
      // Unlike the typed path, notes are set even when GetNotes returns the empty string.
      node.C( GetNotes( element ) );
      return node;
    }
    private Bxo ReadReferencedElement( eig element ) {
      string ref_name = GetAttribute( element, "ref" );
      string path = "/schema/element[@name='" + ref_name + "']";
      this.parser.Gz( path );
      eig referenced = this.parser.f;
      // ReadElement recurses on the schema-level definition, which may itself be a ref, a typed or
      // an inline element; occurrence counts are then replaced by the referencing element's.
      Bxo n = ReadElement( referenced );
      n.w(GetMinOccurs(element));
      n.t(GetMaxOccurs(element));
      string See_Data = GetNotes( element );
      if( !ewa.lP( See_Data ) )
        n.C( See_Data );
      return n;
    }
    private Bde ReadComposite( eig element ) { //Type list (Loop)
      Bde node = new Bde();
      node.H( GetAttribute( element, "name" ) );
      node.w( GetMinOccurs( element ) );
      node.t( GetMaxOccurs( element ) );
      // Only a sequence is read; a complexType without one yields a composite with no children.
      eig complexType = element.n( "sequence" );
      if( complexType != null ) {
        for( eig kid = complexType.ff(); kid != null; kid = kid.fe() ) {
          if( kid.L().Equals( "element" ) ) {
            node.t( ReadElement( kid ) );
          }
        }     //add slots
      }
      return node;
    }
    private void AddCompositeRules( Bde node, eig element ) {
      eig rule_list = FindRuleList( element );
      if( rule_list == null )
        return;
      for( eig kid = rule_list.ff(); kid != null; kid = kid.fe() ) {
        if( kid.L().Equals( "Rule" ) ) {
          node.H( ReadRule(kid) );
        }
      }
    }
    private BNo ReadSimpleElement( eig element, eig info ) {//Leaf (simple type)
      BNo node = new BNo();
      // The restriction child supplies both the coded values and the base type, e.g. a base
      // containing AN maps to 3.
      eig complexType = element.n( "restriction" );
      ReadRestrictions( node, complexType ); // Coded values...
      string baseType = GetAttribute( complexType, "base" ); // type restriction...
      int cc = GetDataType( baseType );
      // STD_Info's DataType is consulted only when the base type matched none of GetDataType's
      // patterns.
      if( info != null && cc == 0 ) {
        eig yy = info.n( "appinfo/STD_Info" );
        if( yy != null ) {
          baseType = GetAttribute( yy, "DataType" );
          cc = GetDataType( baseType );
        }
      }
      node.a( cc );
      node.w( GetMinOccurs( element ) );
      node.t( GetMaxOccurs( element ) );
      return node;
    }
    private string GetNotes( eig element ) {
      if( element != null ) {
        // recordInfo notes win over fieldInfo notes. When recordInfo exists without a notes
        // attribute, null is returned instead of falling through.
        eig recordInfo = element.n( "annotation/appinfo/recordInfo" ); //Notes at interchange and SG level.
        if( recordInfo != null )
          return GetAttribute( recordInfo, "notes" ); //Notes at interchange and SG level.
        eig fieldInfo = element.n( "annotation/appinfo/fieldInfo" ); //Notes at element level.
        if( fieldInfo != null )
          return GetAttribute( fieldInfo, "notes" );
      }
      return "";
    }
    private void ReadRestrictions( BNo node, eig element ) {  //Coded values...
      for( eig kid = element.ff(); kid != null; kid = kid.fe() ) {
        string tmpStr = kid.L();
        if( tmpStr.Equals("enumeration") ) {
          node.S( GetAttribute(kid,"value") );
        }
        else if(tmpStr.Equals("minLength")) {
          // Length facets are parsed with int.Parse, which throws on non-numeric text; facets
          // other than these three are ignored.
          node.P(int.Parse(GetAttribute(kid,"value")));
        }
        else if(tmpStr.Equals("maxLength")) {
          node.k(int.Parse(GetAttribute(kid,"value")));
        }
      }
    }
    private bool IsLoop( string name ) {
      if( name.IndexOf( this.loopMarker, System.StringComparison.Ordinal ) < 0 ) //It is a leaf (segment) element.
        return false;
      return true;
    }
    private string StripVersion( string name ) {
      int po = name.IndexOf( '_' ); //This pulls version off here.
      if( po > 0 )
        return name.Substring( 0, po );
      return name;
    }
    /// <summary>
    /// A missing or empty minOccurs means 1. maxOccurs also defaults to 1 and maps unbounded to -1.
    /// </summary>
    private int GetMinOccurs( eig element ) {
      string min_O = GetAttribute( element, "minOccurs" );
      if( min_O == null || min_O.Length == 0 )
        return 1; //Default 
      return int.Parse( min_O );
    }
    private int GetMaxOccurs( eig element ) {
      string max_O = GetAttribute( element, "maxOccurs" );
      if( max_O == null || max_O.Length == 0 )
        return 1;
      if( max_O.Equals( "unbounded" ) )
        return -1;
      return int.Parse( max_O );
    }

    private eig FindRootElement( BKY schema ) { //Try to find the root element.
      string path = "";
      // A configured root name skips the schemaInfo annotation entirely, so no standards_version
      // or document_type is passed to the schema.
      if( !ewa.UT( this.rootElementName, "" ) ) {
        try {
          path = "/schema/element[@name='" + this.rootElementName + "']";
          this.parser.Gz( path );
        }
        catch( System.Exception ) {
          throw new ewr( 207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'" );
        }
        return this.parser.f;
      }
      path = "/xs:schema/xs:annotation/xs:appinfo/schemaInfo[@standard='EDI']";
      try {
        this.parser.Gz( path );
      }
      catch( System.Exception ) {
        throw new ewr( 207, "Invalid XPath: " + path + ". Failed to find transaction set root element, try config 'XsdRootElement'" );
      }
      schema.M( this.parser.GD( "standards_version" ) );
      schema.F( this.parser.GD( "document_type" ) );
      string root_reference = this.parser.GD( "root_reference" );
      // When the document type is missing, ewa.UM takes root_reference from one character past the
      // match of schema.D(), and that result is cut at its first underscore.
      if( schema.w() == null || schema.w().Length == 0 ) { //If the document type is missing then take it from the root reference.
        string key = schema.D();
        int po = root_reference.IndexOf( key, System.StringComparison.Ordinal );
        string srn;
        srn = ewa.UM( root_reference, po + key.Length + 1 );
        po = srn.IndexOf( '_' ); //This pulls version off here.
        if( po > 0 )
          srn = srn.Substring( 0, po );
        schema.F(srn);
      }
      path = "/schema/element[@name='" + root_reference + "']";
      this.parser.Gz( path );
      return this.parser.f;
    }

    private string GetAttribute( eig element, string name ) {
      Bha attr = element.U;
      // Attributes are scanned linearly and the first exact name match wins; null means the
      // attribute is absent.
      for( int c = 0; c < attr.Count; c++ ) {
        eiB n = (eiB) attr[c];
        if( n.X().Equals( name ) ) {
          return n.u();
        }
      }
      return null;
    }
    private int GetDataType( string typeName ) {
      // Checks run in order and the first substring hit wins, so AN is tested before A. For
      // example, ID gives 1, DT gives 5, and NR gives 4 because N is tested before R.
      if( typeName.IndexOf( "ID", System.StringComparison.Ordinal ) >= 0 )
        return 1;
      else if( typeName.IndexOf( "AN", System.StringComparison.Ordinal ) >= 0 )
        return 3;
      else if( typeName.IndexOf( "A", System.StringComparison.Ordinal ) >= 0 )
        return 2;
      else if( typeName.IndexOf( "DT", System.StringComparison.Ordinal ) >= 0 )
        return 5;
      else if( typeName.IndexOf( "TM", System.StringComparison.Ordinal ) >= 0 )
        return 6;
      else if( typeName.IndexOf( "N", System.StringComparison.Ordinal ) >= 0 )
        return 4;
      else if( typeName.IndexOf( "R", System.StringComparison.Ordinal ) >= 0 )
        return 7;
      return 0;
    }

    /// <summary>
    /// Substring that marks a type name as a loop; changed by D.
    /// </summary>
    private string loopMarker = "Loop";
    private string rootElementName = "";
    /// <summary>
    /// Shared cursor for all XPath lookups. Each Gz moves it, so f is read right after each lookup,
    /// before recursion moves it again.
    /// </summary>
    private eix parser;
  }
}
