/*
 * Describes the FHS, BHS and MSH headers and the TXE, BTS and FTS trailers of a pipe-delimited
 * format, and parses header lines using delimiters read from the line itself. The constructor
 * registers the six tags and builds a BKC definition for each, and fW maps a tag to its definition
 * for the attach hooks. Il reads five delimiter characters from fixed positions of a header line
 * and parses the line with the shared headerParser. It then writes the separator and encoding
 * characters back into the first two elements. fb and fA read message type and version by
 * position, and JG clears the per-run state.
 */
using System;
using System.IO;
using System.Text;
using System.Xml.Schema;
using nsoftware.IPWorksEDI;
using nsoftware.IPWorksEDI.EDI;
using nsoftware.IPWorksEDI.EDIValidator;

namespace alviVia {
	internal sealed class BLt : BLe {
		/// <summary>
		/// One instance serves every header line Il parses; JG calls B() on it and Jf calls
		/// R(null).
		/// </summary>
		private BKu headerParser = new BKu();
		private BKC fileHeader = new BKC();
		private BKC batchHeader = new BKC();
		private BKC messageHeader = new BKC();
		private BKC messageTrailer = new BKC();
		private BKC batchTrailer = new BKC();
		private BKC fileTrailer = new BKC();
		/// <summary>
		/// Tag of the first header Il sees after construction or JG, which empties it again. Later
		/// headers never replace it, so for FHS, then BHS, then MSH it stays "FHS" and ps returns
		/// true.
		/// </summary>
		private string firstHeaderTag = "";

		public BLt() {
			this.InitSegmentTags();
			this.InitSegments();
		}

		public override void Jf() {
			base.Jf();
			this.headerParser.R(null);
		}

		public override int Jd() {
			return 5;
		}

		/// <summary>
		/// Il fills the same six setters from each header line, so a standard "MSH|^~\&amp;|" line
		/// gives exactly these defaults.
		/// </summary>
		public override void xh(Bxa delimiters) {
			delimiters.B('\r');
			delimiters.S('|');
			delimiters.w('^');
			delimiters.o('~');
			delimiters.a('\\');
			delimiters.n('&');
		}

		public override void JG() {
			base.JG();
			this.headerParser.B();
			firstHeaderTag = "";
		}

		/// <summary>
		/// xZ and fs return the same thing. Index 10 is the eleventh element in DefineSegment's MSH
		/// order (MSH.11), read only when k() exceeds 10.
		/// </summary>
		public override string xZ(Bgd segment) {
			if (segment.k() > 10) {
				return segment.F(10);
			}
			return "";
		}

		public override string fs(Bgd segment) {
			if (segment.k() > 10) {
				return segment.F(10);
			}
			return "";
		}

		public override string fc(Bgd segment) {
			return segment.F(9);
		}

		public override string fN(Bgd segment) {
			return "";
		}

		/// <summary>
		/// Joins the first two g() values of q(8), the ninth MSH element (Message Type), with an
		/// underscore. Values "ADT" and "A01" give "ADT_A01"; with BV() of 1 only "ADT" comes back,
		/// with 0 the empty string, and values past the second are ignored.
		/// </summary>
		public override string fb(Bgd segment) {
			Bdh messageType = segment.q(8);
			string result = "";
			if (messageType.BV() > 0) {
				result = messageType.g(0);
				if (messageType.BV() > 1) {
					result = result + "_" + messageType.g(1);
				}
			}
			return result;
		}

		/// <summary>
		/// Only MSH sets a version. At least 12 elements are needed because q(11), the twelfth in
		/// DefineSegment order (MSH.12 Version ID), is read next, so a shorter MSH fails with 1102.
		/// The first g(0) value goes to fl when BV() is above 0, otherwise the whole F() text.
		/// </summary>
		public override void fA(Bgd segment) {
			if ("MSH".Equals(segment.S())) {
				if (segment.k() < 12) {
					throw new ewr(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
				}
				Bdh version = segment.q(11);
				if (version.BV() > 0) {
					fl(version.g(0));
				} else {
					fl(version.F());
				}
			}
		}

		public override bool Jr() {
			return true;
		}

		public override bool ps() {
			return "FHS".Equals(firstHeaderTag);
		}

		public override bool pb() {
			return false;
		}

		public override bool fm(Bgd segment) {
			return segment.k() > 0;
		}

		public override bool Jp() {
			return false;
		}

		protected internal override void fy(Bxa delimiters) {
			base.fy(delimiters);
		}

		/// <summary>
		/// Accepts only lines starting with FHS, BHS or MSH (ordinal, case-sensitive) and at least
		/// 10 characters long, so the fixed positions 3 to 8 can be read.
		/// </summary>
		public override Bgd Il(BLB reader, string line) {
			if (!line.StartsWith("FHS", StringComparison.Ordinal) && !line.StartsWith("BHS", System.StringComparison.Ordinal) && !line.StartsWith("MSH", System.StringComparison.Ordinal)) {
				throw new ewr(1003, "Did not find MSH segment.");
			}
			if (line.Length < 10) {
				throw new ewr(1102, "Invalid segment: Missing elements in MSH or MSH too short.");
			}
			// After TU(this.B()), every delimiter is set again from this line: B is fixed to '\r',
			// and S, w, o, a and n come from indexes 3 to 7.
			Bxa delimiters = new Bxa();
			delimiters.TU(this.B());
			delimiters.B('\r');
			delimiters.S(line[3]);
			delimiters.w(line[4]);
			delimiters.o(line[5]);
			delimiters.a(line[6]);
			delimiters.n(line[7]);
			string tag = ewa.Bl(line, 0, 3);
			if (!(firstHeaderTag.Length > 0)) {
				firstHeaderTag = tag;
			}
			// headerParser is prepared with w(), then the new delimiters, then the tag's
			// definition from fW, before any text reaches it.
			this.headerParser.w();
			this.headerParser.D(delimiters);
			this.headerParser.fT(fW(tag));
			// The parsed text is the tag, two t() characters, then ewa.UM(line, 8), so the
			// characters at indexes 3 to 7 are never parsed as data.
			tag += delimiters.t().ToString();
			tag += delimiters.t().ToString();
			tag += ewa.UM(line, 8);
			this.headerParser.P(reader, tag);
			this.headerParser.pW();
			fy(delimiters);
			Bgd segment = this.headerParser.M();
			Bdh element = segment.q(0);
			// Elements 0 and 1 are overwritten with t() and with g(), S(), n(), M() in that order.
			// This matches the MSH.1 definition of length 1 and the MSH.2 definition of exactly 4
			// characters.
			element.k(delimiters.t().ToString() ?? "");
			element = segment.q(1);
			string encoding = String.Concat(delimiters.g().ToString(), delimiters.S().ToString(), delimiters.n().ToString(), delimiters.M().ToString());
			element.k(encoding);
			return segment;
		}

		public override BKC fW(string tag) {
			if ("FHS".Equals(tag)) {
				return this.fileHeader;
			} else if ("BHS".Equals(tag)) {
				return this.batchHeader;
			} else if ("MSH".Equals(tag)) {
				return this.messageHeader;
			} else if ("TXE".Equals(tag)) {
				return this.messageTrailer;
			} else if ("BTS".Equals(tag)) {
				return this.batchTrailer;
			} else if ("FTS".Equals(tag)) {
				return this.fileTrailer;
			}
			return null;
		}

		public override String Jx() {
			return "";
		}

		/// <summary>
		/// The attach hooks each use a prebuilt definition. Headers and TXE go through j, while BTS
		/// and FTS go through L, and QQ also hands the message to the MSH definition through E.
		/// </summary>
		public override void fQ(Bgd segment) {
			segment.j(this.fileHeader);
		}

		public override void fK(Bgd segment) {
			segment.j(this.batchHeader);
		}

		public override void QQ(BKY message, string tag, Bgd segment) {
			segment.j(this.messageHeader);
			this.messageHeader.E(message);
		}

		public override void WG(BKY message, Bgd header, Bgd segment, int count) {
			segment.j(this.messageTrailer);
		}

		public override void QK(Bgd header, Bgd segment, int count) {
			segment.L(this.batchTrailer);
		}

		public override void QW(Bgd header, Bgd segment, int count) {
			segment.L(this.fileTrailer);
		}

		public override void fI(Bgd segment) {
		}

		/// <summary>
		/// Appends an element definition and fetches it back at index n() - 1. When base.w() is
		/// true, it passes that element to BLJ.E with kind 0; AddComponent uses kind 1.
		/// </summary>
		private void AddElement(BKC segment, string id, int type, int minLength, int maxLength, bool optional, string description) {
			segment.S(id, type, minLength, maxLength, optional, description);
			if (base.w()) {
				BLJ.E(0, (BNo)(object)segment.u(segment.n() - 1), description);
			}
		}

		private void AddComponent(Bde composite, int type, int minLength, int maxLength, bool optional, string description) {
			composite.n(type, minLength, maxLength, optional, description);
			if (base.w()) {
				BLJ.E(1, (BNo)(object)composite.F(composite.a() - 1), description);
			}
		}

		/// <summary>
		/// Appends a composite, fetches it at index n() - 1 and adds components by type: HD 3, TS
		/// 2, MSG 3, PT 2, VID 1, CWE 6, EI 4, XON 1. BLw.k matches exactly, so any other name
		/// leaves the composite with no components. H(id) runs only after the components are added.
		/// </summary>
		private void AddComposite(BKC segment, string id, bool optional, string description, string compositeType) {
			segment.P(compositeType, optional, description);
			Bde composite = segment.n(segment.n() - 1);
			if (BLw.k(compositeType, "HD")) {
				this.AddComponent(composite, 3, 1, 20, false, "Namespace ID");
				this.AddComponent(composite, 3, 1, 199, true, "Universal ID");
				this.AddComponent(composite, 3, 1, 6, true, "Universal ID Type");
			} else if (BLw.k(compositeType, "TS")) {
				this.AddComponent(composite, 6, 1, 24, false, "Time");
				this.AddComponent(composite, 1, 1, 1, true, "Degree Of Precision");
			} else if (BLw.k(compositeType, "MSG")) {
				this.AddComponent(composite, 1, 1, 3, false, "Message Code");
				this.AddComponent(composite, 1, 0, 3, false, "Trigger Event");
				this.AddComponent(composite, 1, 1, 7, true, "Message Structure");
			} else if (BLw.k(compositeType, "PT")) {
				this.AddComponent(composite, 1, 1, 3, false, "Processing Id");
				this.AddComponent(composite, 1, 1, 3, true, "Processing Mode");
			} else if (BLw.k(compositeType, "VID")) {
				this.AddComponent(composite, 1, 1, 8, false, "Version ID");
			} else if (BLw.k(compositeType, "CWE")) {
				this.AddComponent(composite, 1, 1, 20, false, "Identifier");
				this.AddComponent(composite, 1, 1, 199, true, "Text");
				this.AddComponent(composite, 1, 1, 20, true, "Name Of Coding System");
				this.AddComponent(composite, 1, 1, 20, true, "Alternate Identifier");
				this.AddComponent(composite, 1, 1, 199, true, "Alternate Text");
				this.AddComponent(composite, 1, 1, 20, true, "Name Of Alternate Coding System\n");
			} else if (BLw.k(compositeType, "EI")) {
				this.AddComponent(composite, 1, 1, 199, true, "Entity Identifier");
				this.AddComponent(composite, 1, 1, 20, true, "Namespace ID");
				this.AddComponent(composite, 1, 1, 199, true, "Universal ID");
				this.AddComponent(composite, 1, 1, 6, true, "Universal ID Type");
			} else if (BLw.k(compositeType, "XON")) {
				this.AddComponent(composite, 1, 1, 50, true, "Organization Name");
			}
			composite.H(id);
		}
		
		/// <summary>
		/// These are the same six tags, in the same order, that fW recognizes; the constructor sets
		/// them before InitSegments builds the definitions.
		/// </summary>
		private void InitSegmentTags() {
			base.k = new string[]{"FHS", "BHS", "MSH", "TXE", "BTS", "FTS"};
		}

		private void InitSegments() {
			this.fileHeader.F();
			this.batchHeader.F();
			this.messageHeader.F();
			this.messageTrailer.F();
			this.batchTrailer.F();
			this.fileTrailer.F();
			this.DefineSegment("FHS", this.fileHeader);
			this.DefineSegment("BHS", this.batchHeader);
			this.DefineSegment("MSH", this.messageHeader);
			this.DefineSegment("TXE", this.messageTrailer);
			this.DefineSegment("BTS", this.batchTrailer);
			this.DefineSegment("FTS", this.fileTrailer);
		}

		/// <summary>
		/// Elements are added in list order, which the index reads q(8), q(11), F(9) and F(10) rely
		/// on. Type numbers follow BLw.V: 1 ID, 3 AN, 4 N, 6 TM. Every trailer element is
		/// mandatory, as are the first two elements of each header and MSH.9 to MSH.12.
		/// </summary>
		private void DefineSegment(string tag, BKC segment) {
			segment.j(tag);
			segment.P(tag);
			if (BLw.k(tag, "FHS")) {
				this.AddElement(segment, "FHS.1", 3, 1, 1, false, "File Field Separator");
				this.AddElement(segment, "FHS.2", 1, 4, 4, false, "File Encoding Characters");
				this.AddComposite(segment, "FHS.3", true, "File Sending Application", "HD");
				this.AddComposite(segment, "FHS.4", true, "File Sending Facility", "HD");
				this.AddComposite(segment, "FHS.5", true, "File Receiving Application", "HD");
				this.AddComposite(segment, "FHS.6", true, "File Receiving Facility", "HD");
				this.AddElement(segment, "FHS.7", 6, 1, 24, true, "File Creation Date/Time");
				this.AddElement(segment, "FHS.8", 1, 0, 40, true, "File Security");
				this.AddElement(segment, "FHS.9", 1, 0, 20, true, "File Name/ID");
				this.AddElement(segment, "FHS.10", 1, 0, 80, true, "File Header Comment");
				this.AddElement(segment, "FHS.11", 1, 0, 20, true, "File Control ID");
				this.AddElement(segment, "FHS.12", 1, 0, 20, true, "Reference File Control ID");
				this.AddComposite(segment, "FHS.13", true, "File Sending Network Address", "HD");
				this.AddComposite(segment, "FHS.14", true, "File Receiving Network Address", "HD");
			} else if (BLw.k(tag, "BHS")) {
				this.AddElement(segment, "BHS.1", 3, 1, 1, false, "Batch Field Separator");
				this.AddElement(segment, "BHS.2", 1, 4, 4, false, "Batch Encoding Characters");
				this.AddComposite(segment, "BHS.3", true, "Batch Sending Application", "HD");
				this.AddComposite(segment, "BHS.4", true, "Batch Sending Facility", "HD");
				this.AddComposite(segment, "BHS.5", true, "Batch Receiving Application", "HD");
				this.AddComposite(segment, "BHS.6", true, "Batch Receiving Facility", "HD");
				this.AddElement(segment, "BHS.7", 6, 1, 24, true, "Batch Creation Date/Time");
				this.AddElement(segment, "BHS.8", 1, 0, 40, true, "Batch Security");
				this.AddElement(segment, "BHS.9", 1, 0, 20, true, "Batch Name/ID");
				this.AddElement(segment, "BHS.10", 1, 0, 80, true, "Batch Header Comment");
				this.AddElement(segment, "BHS.11", 1, 0, 20, true, "Batch Control ID");
				this.AddElement(segment, "BHS.12", 1, 0, 20, true, "Reference Batch Control ID");
				this.AddComposite(segment, "BHS.13", true, "Batch Sending Network Address", "HD");
				this.AddComposite(segment, "BHS.14", true, "Batch Receiving Network Address", "HD");
			} else if (BLw.k(tag, "MSH")) {
				this.AddElement(segment, "MSH.1", 3, 1, 1, false, "Field Separator");
				this.AddElement(segment, "MSH.2", 1, 4, 4, false, "Encoding Characters");
				this.AddComposite(segment, "MSH.3", true, "Sending Application", "HD");
				this.AddComposite(segment, "MSH.4", true, "Sending Facility", "HD");
				this.AddComposite(segment, "MSH.5", true, "Receiving Application", "HD");
				this.AddComposite(segment, "MSH.6", true, "Receiving Facility", "HD");
				this.AddComposite(segment, "MSH.7", true, "Date/Time Of Message", "TS");
				this.AddElement(segment, "MSH.8", 3, 0, 40, true, "Security");
				this.AddComposite(segment, "MSH.9", false, "Message Type", "MSG");
				this.AddElement(segment, "MSH.10", 3, 0, 20, false, "Message Control ID");
				this.AddComposite(segment, "MSH.11", false, "Processing ID", "PT");
				this.AddComposite(segment, "MSH.12", false, "Version ID", "VID");
				this.AddElement(segment, "MSH.13", 4, 0, 15, true, "Sequence Number");
				this.AddElement(segment, "MSH.14", 1, 0, 180, true, "Continuation Pointer");
				this.AddElement(segment, "MSH.15", 1, 0, 2, true, "Accept Acknowledgment Type");
				this.AddElement(segment, "MSH.16", 1, 0, 2, true, "Application Acknowledgment Type");
				this.AddElement(segment, "MSH.17", 1, 0, 2, true, "Country Code");
				this.AddElement(segment, "MSH.18", 1, 0, 6, true, "Character Set");
				this.AddComposite(segment, "MSH.19", true, "Principal Language Of Message", "CWE");
				this.AddElement(segment, "MSH.20", 1, 3, 13, true, "Alternate Character Set Handling Scheme");
				this.AddComposite(segment, "MSH.21", true, "Message Profile Identifier", "EI");
				this.AddComposite(segment, "MSH.22", true, "Sending Responsible Organization", "XON");
				this.AddComposite(segment, "MSH.23", true, "Receiving Responsible Organization", "XON");
				this.AddComposite(segment, "MSH.24", true, "Sending Network Address", "HD");
				this.AddComposite(segment, "MSH.25", true, "Receiving Network Address", "HD");
				this.AddComposite(segment, "MSH.26", true, "Security Classification Tag", "CWE");
				this.AddComposite(segment, "MSH.27", true, "Security Handling Instructions", "CWE");
				this.AddElement(segment, "MSH.28", 3, 1, 1, true, "Special Access Restriction Instructions");
			} else if (BLw.k(tag, "TXE")) {
				// Both TXE elements have an empty id, unlike every other element here.
				this.AddElement(segment, "", 4, 1, 10, false, "Number of Included Segments");
				this.AddElement(segment, "", 4, 1, 5, false, "Number of Included Functional Groups");
			} else if (BLw.k(tag, "BTS")) {
				this.AddElement(segment, "BTS.1", 4, 1, 10, false, "Batch Message Count");
				this.AddElement(segment, "BTS.2", 1, 1, 80, false, "Batch Comment");
				this.AddElement(segment, "BTS.3", 4, 1, 100, false, "Batch Totals");
			} else if (BLw.k(tag, "FTS")) {
				this.AddElement(segment, "FTS.1", 4, 1, 10, false, "File Batch Count");
				this.AddElement(segment, "FTS.2", 1, 1, 80, false, "File Trailer Comment");
			}
		}
	}
}
