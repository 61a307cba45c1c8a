/*
 * Describes the HL7 layout to the shared Jwz parsing code: the constructor registers six header
 * and trailer tags and builds one JxN definition per tag, listing its elements and composite
 * components in order. When a header line arrives, be reads the delimiter characters straight from
 * that line, feeds a rebuilt copy of it through a JxK segment reader, and patches the first two
 * elements so that they hold the delimiters themselves. The overrides that return the message
 * type, the control value and the version read fixed element indices. Those indices line up with
 * the order in which DefineSegment adds elements. firstTag remembers which header opened the
 * current run and is cleared again by eW.
 */
using cab120d;
using ibe100c;
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
/// <summary>
/// HL7 message format.
/// </summary>
internal sealed class JdM : Jwz 
{
       /// <summary>
       /// One definition per supported tag. yf returns these same instances rather than copies, and
       /// the header and trailer hooks pass them to segments, so every segment with a given tag
       /// shares the one definition built by InitSegments.
       /// </summary>
       private JxK segmentReader = new JxK();
       private JxN fileHeader = new JxN();
       private JxN batchHeader = new JxN();
       private JxN messageHeader = new JxN();
       private JxN messageTrailer = new JxN();
       private JxN batchTrailer = new JxN();
       private JxN fileTrailer = new JxN();
  	
 public JdM() {
		InitTags();
		InitSegments();
	}

	#region Methods
	/// <summary>
	/// The base eI runs first, then a(null) is called on the segment reader that be uses.
	/// </summary>
	public override void eI() {
		base.eI();
		segmentReader.a(null);
	}

	public override int eA() {
		// The kind of format for the lexer: HL7, whose segments end with a carriage return.
		return Jwy.ELEMENT;
	}

	/// <summary>
	/// Default delimiter set: carriage return plus the five characters that follow the tag in a
	/// typical HL7 header. For each header line, be calls the same five setters in the same order
	/// with the characters it finds at positions 3 to 7.
	/// </summary>
	public override void yv(Jwf delimiters) {
		delimiters.w('\r');
		delimiters.a('|');
		delimiters.X('^');
		delimiters.R('~');
		delimiters.Y('\\');
		delimiters.B('&');
	}
	
 /// <summary>
 /// Tag of the first header seen since the last eW. be sets it only while it is empty, so a later
 /// BHS or MSH does not replace an opening FHS; em reads it.
 /// </summary>
 private string firstTag = "";
	#endregion

	#region Main
	/// <summary>
	/// Calls X on the segment reader and empties firstTag, so that em answers from the next run's
	/// first header rather than from the previous run's.
	/// </summary>
	public override void eW() {
		base.eW();
		segmentReader.X();
		firstTag = "";
	}

	/// <summary>
	/// Returns element 10 only when a() exceeds 10, so a short segment yields an empty string
	/// instead of a request for index 10; yd below applies the same guard.
	/// </summary>
	public override string yU(JBe segment) {
		if (segment.a() > 10) {
			return segment.R(10);
		}
		return "";
	}

	public override string yd(JBe segment) {
		if (segment.a() > 10) {
			return segment.R(10);
		}
		return "";
	}

	/// <summary>
	/// Element 9, with no length guard unlike yU and yd; counted from zero, it is the tenth
	/// definition, MSH.10 Message Control ID.
	/// </summary>
	public override string yG(JBe segment) {
		return segment.R(9);
	}

	public override string eb(JBe segment) {
		return "";
	}

	/// <summary>
	/// Builds the type name from element 8 (MSH.9 Message Type): the first component, then '_' and
	/// the second when there are at least two; any further components are ignored. For components
	/// ADT and A01 the result is ADT_A01, a single ACK gives ACK, and none gives an empty string.
	/// </summary>
	public override string yr(JBe segment) {
		JeL messageType = segment.Y(8);
		string result = "";
		if (messageType.L() > 0) {
			result = messageType.E(0);
			if (messageType.L() > 1) {
				result = result + "_" + messageType.E(1);
			}
		}
		return result;
	}

	/// <summary>
	/// Only MSH segments are checked, and fewer than 12 elements raises error 1102 because element
	/// 11 (MSH.12 Version ID) is read next. Its first component goes to ec when there is one;
	/// otherwise C() of the whole element is used. Other tags skip the call to ec.
	/// </summary>
	public override void yx(JBe segment) {
		if ("MSH".Equals(segment.E())) {
			if (segment.a() < 12) {
				throw new Jqo(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
			}
			JeL versionElement = segment.Y(11);
			if (versionElement.L() > 0) {
				ec(versionElement.E(0));
			}
			else {
				ec(versionElement.C());
			}
		}
	}

	public override bool eQ() {
		return true;
	}

	/// <summary>
	/// True only when the first header of the run, as captured by be, was FHS.
	/// </summary>
	public override bool em() {
		return "FHS".Equals(firstTag);
	}

	public override bool eO() {
		return false;
	}

	public override bool eA(JBe segment) {
		return segment.a() > 0;
	}

	public override bool ee() {
		return false;
	}

	protected internal override void yZ(Jwf delimiters) {
		base.yZ(delimiters);
	}
	#endregion

	#region Body
    public override async Task<JBe> be(JdP input, string line)
    {
        // Any of the three header tags is accepted, though the error text names only MSH.
        if ((!line.StartsWith("FHS", StringComparison.Ordinal)) && (!line.StartsWith("BHS", StringComparison.Ordinal)) && (!line.StartsWith("MSH", StringComparison.Ordinal)))
        {
            throw new Jqo(1003, "Did not find MSH segment.");
        }
        // Positions 3 to 7 are read below, and this check asks for at least 10 characters: a line
        // made of the tag, the five delimiter characters and one more separator is 9 long and is
        // rejected with 1102.
        if (line.Length < 10)
        {
            throw new Jqo(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
        }
        // A fresh delimiter set is seeded through IG from i() and then filled from the line
        // itself, so each message can carry its own characters; the segment terminator stays
        // carriage return.
        Jwf delimiters = new Jwf();
        delimiters.IG(i());
        delimiters.w('\r');
        delimiters.a(line[3]);
        delimiters.X(line[4]);
        delimiters.R(line[5]);
        delimiters.Y(line[6]);
        delimiters.B(line[7]);
        // text starts as the tag. It selects the definition through yf and becomes firstTag if
        // that is still empty.
        string text = JqY.UO(line, 0, 3);
        if (firstTag.Length <= 0)
        {
            firstTag = text;
        }

        // The reader is prepared in a set order: R, then the delimiters for this line, then the
        // definition for the tag. Only after that is the text fed in and eU called to finish the
        // segment, and yZ then receives the same delimiters.
        segmentReader.R();
        segmentReader.o(delimiters);
        segmentReader.eW(yf(text));
        // The reader does not see the raw line: it gets the tag, two copies of delimiters.M() and
        // JqY.KW(line, 8). The characters at positions 3 to 7 have already gone into the delimiter
        // set.
        text += delimiters.M();
        text += delimiters.M();
        text += JqY.KW(line, 8);
        await segmentReader.Y(input, text);
        await segmentReader.eU();
        yZ(delimiters);
        // Elements 0 and 1 are overwritten after parsing. Element 0 gets M() as text, and element
        // 1 gets Y, C, S and w joined in that order, which fits the FHS.2, BHS.2 and MSH.2
        // definitions whose minimum and maximum length are both 4.
        JBe segment = segmentReader.Y();
        JeL element = segment.Y(0);
        element.F((delimiters.M().ToString() ?? ""));
        element = segment.Y(1);
        string encodingCharacters = 
(delimiters.Y().ToString() + (delimiters.C().ToString() + (delimiters.S().ToString() + delimiters.w().ToString())));
        element.F(encodingCharacters);
        return segment;
    }
	#endregion

	#region Methods
	/// <summary>
	/// Maps each of the six tags to its shared definition using case-sensitive comparison. Any
	/// other tag, including a lowercase one, returns null, and be passes that null on to the
	/// reader's eW.
	/// </summary>
	public override JxN yf(string tag) {
		if ("FHS".Equals(tag)) {
			return fileHeader;
		}
		if ("BHS".Equals(tag)) {
			return batchHeader;
		}
		if ("MSH".Equals(tag)) {
			return messageHeader;
		}
		if ("TXE".Equals(tag)) {
			return messageTrailer;
		}
		if ("BTS".Equals(tag)) {
			return batchTrailer;
		}
		if ("FTS".Equals(tag)) {
			return fileTrailer;
		}
		return null;
	}

	public override string eK() {
		return "";
	}

	/// <summary>
	/// The header hooks attach the matching definition through E, and cZ also passes the source to
	/// the message header with L; the batch and file trailer hooks use t instead.
	/// </summary>
	public override void yJ(JBe segment) {
		segment.E(fileHeader);
	}

	public override void yp(JBe segment) {
		segment.E(batchHeader);
	}

	public override void cZ(JxS source, string tag, JBe segment) {
		segment.E(messageHeader);
		messageHeader.L(source);
	}

	public override void cr(JxS source, JBe header, JBe segment, int count) {
		segment.E(messageTrailer);
	}

	public override void bs(JBe header, JBe segment, int count) {
		segment.t(batchTrailer);
	}

	public override void ch(JBe header, JBe segment, int count) {
		segment.t(fileTrailer);
	}

	public override void yh(JBe segment) {
	}
	#endregion

	#region Utils
	/// <summary>
	/// Registers the element, then, when S() is true, passes the element just added (index B() - 1)
	/// to Jwr.j with level 0 and the description; this relies on k appending at the end.
	/// </summary>
	private void AddElement(JxN segment, string name, int type, int minLength, int maxLength, bool optional, string description) {
		segment.k(name, type, minLength, maxLength, optional, description);
		if (S()) {
			Jwr.j(0, (Jtu) (object) segment.lW(segment.B() - 1), description);
		}
	}

	/// <summary>
	/// Same pattern for one component of a composite, with level 1 and index t() - 1.
	/// </summary>
	private void AddComponent(JJr composite, int type, int minLength, int maxLength, bool optional, string description) {
		composite.P(type, minLength, maxLength, optional, description);
		if (S()) {
			Jwr.j(1, (Jtu) (object) composite.X(composite.t() - 1), description);
		}
	}

	/// <summary>
	/// Adds the composite, fetches it back as the last entry and fills its components according to
	/// the type code. An unrecognised type code leaves the composite without components. The name
	/// is set with V only after every component has been added.
	/// </summary>
	private void AddComposite(JxN segment, string name, bool optional, string description, string type) {
		segment.n(type, optional, description);
		JJr composite = segment.lQ(segment.B() - 1);
		if (Jwq.w(type, "HD")) {
			AddComponent(composite, 3, 1, 20, false, "Namespace ID");
			AddComponent(composite, 3, 1, 199, true, "Universal ID");
			AddComponent(composite, 3, 1, 6, true, "Universal ID Type");
		}
		else if (Jwq.w(type, "TS")) {
			AddComponent(composite, 6, 1, 24, false, "Time");
			AddComponent(composite, 1, 1, 1, true, "Degree Of Precision");
		}
		else if (Jwq.w(type, "MSG")) {
			AddComponent(composite, 1, 1, 3, false, "Message Code");
			AddComponent(composite, 1, 0, 3, false, "Trigger Event");
			AddComponent(composite, 1, 1, 7, true, "Message Structure");
		}
		else if (Jwq.w(type, "PT")) {
			AddComponent(composite, 1, 1, 3, false, "Processing Id");
			AddComponent(composite, 1, 1, 3, true, "Processing Mode");
		}
		else if (Jwq.w(type, "VID")) {
			AddComponent(composite, 1, 1, 8, false, "Version ID");
		}
		else if (Jwq.w(type, "CWE")) {
			AddComponent(composite, 1, 1, 20, false, "Identifier");
			AddComponent(composite, 1, 1, 199, true, "Text");
			AddComponent(composite, 1, 1, 20, true, "Name Of Coding System");
			AddComponent(composite, 1, 1, 20, true, "Alternate Identifier");
			AddComponent(composite, 1, 1, 199, true, "Alternate Text");
			AddComponent(composite, 1, 1, 20, true, "Name Of Alternate Coding System\n");
		}
		else if (Jwq.w(type, "EI")) {
			AddComponent(composite, 1, 1, 199, true, "Entity Identifier");
			AddComponent(composite, 1, 1, 20, true, "Namespace ID");
			AddComponent(composite, 1, 1, 199, true, "Universal ID");
			AddComponent(composite, 1, 1, 6, true, "Universal ID Type");
		}
		else if (Jwq.w(type, "XON")) {
			AddComponent(composite, 1, 1, 50, true, "Organization Name");
		}
		composite.V(name);
	}

	/// <summary>
	/// Lists the tags in the same order in which InitSegments defines them.
	/// </summary>
	private void InitTags() {
		I = new string[] {
			"FHS",
			"BHS",
			"MSH",
			"TXE",
			"BTS",
			"FTS"
		};
	}

	/// <summary>
	/// Every definition gets P() before any DefineSegment call fills it.
	/// </summary>
	private void InitSegments() {
		fileHeader.P();
		batchHeader.P();
		messageHeader.P();
		messageTrailer.P();
		batchTrailer.P();
		fileTrailer.P();
		DefineSegment("FHS", fileHeader);
		DefineSegment("BHS", batchHeader);
		DefineSegment("MSH", messageHeader);
		DefineSegment("TXE", messageTrailer);
		DefineSegment("BTS", batchTrailer);
		DefineSegment("FTS", fileTrailer);
	}

	/// <summary>
	/// The order of calls in each branch fixes element positions. Indices 8, 9, 10 and 11, read by
	/// yr, yG, yU/yd and yx, are the ninth to twelfth MSH entries, so adding or removing a line
	/// shifts those reads. An unknown tag gets S and lA but no elements.
	/// </summary>
	private void DefineSegment(string tag, JxN segment) {
		segment.S(tag);
		segment.lA(tag);
		if (Jwq.w(tag, "FHS")) {
			AddElement(segment, "FHS.1", 3, 1, 1, false, "File Field Separator");
			AddElement(segment, "FHS.2", 1, 4, 4, false, "File Encoding Characters");
			AddComposite(segment, "FHS.3", true, "File Sending Application", "HD");
			AddComposite(segment, "FHS.4", true, "File Sending Facility", "HD");
			AddComposite(segment, "FHS.5", true, "File Receiving Application", "HD");
			AddComposite(segment, "FHS.6", true, "File Receiving Facility", "HD");
			AddElement(segment, "FHS.7", 6, 1, 24, true, "File Creation Date/Time");
			AddElement(segment, "FHS.8", 1, 0, 40, true, "File Security");
			AddElement(segment, "FHS.9", 1, 0, 20, true, "File Name/ID");
			AddElement(segment, "FHS.10", 1, 0, 80, true, "File Header Comment");
			AddElement(segment, "FHS.11", 1, 0, 20, true, "File Control ID");
			AddElement(segment, "FHS.12", 1, 0, 20, true, "Reference File Control ID");
			AddComposite(segment, "FHS.13", true, "File Sending Network Address", "HD");
			AddComposite(segment, "FHS.14", true, "File Receiving Network Address", "HD");
		}
		else if (Jwq.w(tag, "BHS")) {
			AddElement(segment, "BHS.1", 3, 1, 1, false, "Batch Field Separator");
			AddElement(segment, "BHS.2", 1, 4, 4, false, "Batch Encoding Characters");
			AddComposite(segment, "BHS.3", true, "Batch Sending Application", "HD");
			AddComposite(segment, "BHS.4", true, "Batch Sending Facility", "HD");
			AddComposite(segment, "BHS.5", true, "Batch Receiving Application", "HD");
			AddComposite(segment, "BHS.6", true, "Batch Receiving Facility", "HD");
			AddElement(segment, "BHS.7", 6, 1, 24, true, "Batch Creation Date/Time");
			AddElement(segment, "BHS.8", 1, 0, 40, true, "Batch Security");
			AddElement(segment, "BHS.9", 1, 0, 20, true, "Batch Name/ID");
			AddElement(segment, "BHS.10", 1, 0, 80, true, "Batch Header Comment");
			AddElement(segment, "BHS.11", 1, 0, 20, true, "Batch Control ID");
			AddElement(segment, "BHS.12", 1, 0, 20, true, "Reference Batch Control ID");
			AddComposite(segment, "BHS.13", true, "Batch Sending Network Address", "HD");
			AddComposite(segment, "BHS.14", true, "Batch Receiving Network Address", "HD");
		}
		else if (Jwq.w(tag, "MSH")) {
			AddElement(segment, "MSH.1", 3, 1, 1, false, "Field Separator");
			AddElement(segment, "MSH.2", 1, 4, 4, false, "Encoding Characters");
			AddComposite(segment, "MSH.3", true, "Sending Application", "HD");
			AddComposite(segment, "MSH.4", true, "Sending Facility", "HD");
			AddComposite(segment, "MSH.5", true, "Receiving Application", "HD");
			AddComposite(segment, "MSH.6", true, "Receiving Facility", "HD");
			AddComposite(segment, "MSH.7", true, "Date/Time Of Message", "TS");
			AddElement(segment, "MSH.8", 3, 0, 40, true, "Security");
			AddComposite(segment, "MSH.9", false, "Message Type", "MSG");
			AddElement(segment, "MSH.10", 3, 0, 20, false, "Message Control ID");
			AddComposite(segment, "MSH.11", false, "Processing ID", "PT");
			AddComposite(segment, "MSH.12", false, "Version ID", "VID");
			AddElement(segment, "MSH.13", 4, 0, 15, true, "Sequence Number");
			AddElement(segment, "MSH.14", 1, 0, 180, true, "Continuation Pointer");
			AddElement(segment, "MSH.15", 1, 0, 2, true, "Accept Acknowledgment Type");
			AddElement(segment, "MSH.16", 1, 0, 2, true, "Application Acknowledgment Type");
			AddElement(segment, "MSH.17", 1, 0, 2, true, "Country Code");
			AddElement(segment, "MSH.18", 1, 0, 6, true, "Character Set");
			AddComposite(segment, "MSH.19", true, "Principal Language Of Message", "CWE");
			AddElement(segment, "MSH.20", 1, 3, 13, true, "Alternate Character Set Handling Scheme");
			AddComposite(segment, "MSH.21", true, "Message Profile Identifier", "EI");
			AddComposite(segment, "MSH.22", true, "Sending Responsible Organization", "XON");
			AddComposite(segment, "MSH.23", true, "Receiving Responsible Organization", "XON");
			AddComposite(segment, "MSH.24", true, "Sending Network Address", "HD");
			AddComposite(segment, "MSH.25", true, "Receiving Network Address", "HD");
			AddComposite(segment, "MSH.26", true, "Security Classification Tag", "CWE");
			AddComposite(segment, "MSH.27", true, "Security Handling Instructions", "CWE");
			AddElement(segment, "MSH.28", 3, 1, 1, true, "Special Access Restriction Instructions");
		}
		else if (Jwq.w(tag, "TXE")) {
			AddElement(segment, "", 4, 1, 10, false, "Number of Included Segments");
			AddElement(segment, "", 4, 1, 5, false, "Number of Included Functional Groups");
		}
		else if (Jwq.w(tag, "BTS")) {
			AddElement(segment, "BTS.1", 4, 1, 10, false, "Batch Message Count");
			AddElement(segment, "BTS.2", 1, 1, 80, false, "Batch Comment");
			AddElement(segment, "BTS.3", 4, 1, 100, false, "Batch Totals");
		}
		else if (Jwq.w(tag, "FTS")) {
			AddElement(segment, "FTS.1", 4, 1, 10, false, "File Batch Count");
			AddElement(segment, "FTS.2", 1, 1, 80, false, "File Trailer Comment");
		}
	}

	#endregion
}
}
