/*
 * Checks the sync EDI engines by building each one around a fresh Owner and feeding it one of five
 * fixed sample documents, or building a document call by call. The test then compares the events
 * Owner recorded, the error codes, or the text produced against fixed expectations. Translators
 * run in pairs, so the XML from one pass is the input of the next. Schema text is written to
 * temporary files because those engine calls are given a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync format engines behind the public readers (Bgw), validators (Bgx), writers (Bgi) and
	/// translators (Bgt) of X12, EDIFACT, TRADACOMS, VDA and HL7, driven as their components drive
	/// them (the components themselves stay behind the licence check). No schema is loaded: the
	/// engines work from their built-in envelope definitions and report the missing message schema.
	/// </summary>
	public class FormatEngineTests {
		/// <summary>
		/// The ISA fields are fixed width, so the sender and receiver ids are space padded. SE*3
		/// counts ST, BIG and SE, while GE*1 and IEA*1 each count one unit. The validator tests
		/// break exactly these numbers.
		/// </summary>
		private const string X12Doc = "ISA*00*AUTHINFO01*00*SECINFO001*ZZ*SENDER         *ZZ*RECEIVER       *261213*1200*U*00401*000000001*0*T*>~" +
			"GS*IN*SENDER*RECEIVER*20261213*1200*1*X*004010~ST*810*0001~BIG*20261213*INV1~SE*3*0001~GE*1*1~IEA*1*000000001~";
		/// <summary>
		/// UNT+3 counts UNH, BGM and UNT. UNA is a service string and is not counted as a segment.
		/// </summary>
		private const string EdifactDoc = "UNA:+.? 'UNB+UNOA:3+SENDER+RECEIVER+261213:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+PO1+9'UNT+3+1'UNZ+1+1'";
		/// <summary>
		/// MTR=3 counts MHD, TYP and MTR; STX and END lie outside the message.
		/// </summary>
		private const string TradacomsDoc = "STX=ANA:1+5000000000000:SENDER+5010000000000:RECEIVER+261213:120000+1'MHD=1+ORDHDR:9'TYP=0430+NEW-ORDERS'MTR=3'END=1'";
		/// <summary>
		/// Three records, 511, 512 and 519, are each padded by Record. In the 511 record, the
		/// second five-digit field, 00002, is what the reader test expects as the transaction
		/// control number.
		/// </summary>
		private static readonly string VdaDoc = Record("511" + "01" + "123456789" + "876543210" + "00001" + "00002" + "261213") + Record("5120112345 ABCDEFGH") + Record("51901000000200");
		/// <summary>
		/// Segments end with a bare carriage return. FHS and FTS wrap a single MSH message, and
		/// FTS's second field, DONE, is what the validator test removes.
		/// </summary>
		private const string Hl7Doc = "FHS|^~\\&|SENDAPP\rMSH|^~\\&|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\rFTS|1|DONE\r";

		/// <summary>A VDA record: 128 characters, zero-filled, one a line.</summary>
		private static string Record(string start) {
			// For example, "51901000000200" has 14 characters and gains 114 zeros, and CRLF makes
			// it 130. This is why the tests cut VdaDoc at offsets of 130.
			return start.PadRight(128, '0') + "\r\n";
		}

		/// <summary>The owner of every reader, validator and translator: records the events it is given.</summary>
		private sealed class Owner : BiP, Bie, BiJ, BiB {
			/// <summary>
			/// Events holds one string per event, in firing order. Tests compare the whole list, so
			/// the text built in each handler is part of the expectations.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			/// <summary>
			/// Only FireError adds here; the X12 reader test expects the single code 1005.
			/// </summary>
			public readonly List<int> Errors = new List<int>();
			public void FireError(int errorCode, string description) { Errors.Add(errorCode); }
			/// <summary>
			/// Output bytes are dropped; tests read writer and translator output back from the
			/// engines.
			/// </summary>
			public void FireOutput(byte[] outputData) { }
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("warning " + message); }
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("warning " + message); }
			/// <summary>
			/// Only the segment number, tag and message are kept, giving the "invalid
			/// &lt;number&gt; &lt;tag&gt;: &lt;message&gt;" strings the validator tests search for.
			/// </summary>
			public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int line, int column) { Events.Add("invalid " + segmentNumber + " " + segmentTag + ": " + message); }
			public void FireResolveSchema(string transactionCode, string standardVersion) { Events.Add("schema " + transactionCode + " " + standardVersion); }
			public void FireStartInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("interchange " + tag + " " + controlNumber); }
			public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) { Events.Add("group " + tag + " " + controlNumber); }
			public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) { Events.Add("transaction " + tag + " " + controlNumber + " " + code); }
			public void FireStartLoop(string name) { Events.Add("loop " + name); }
			public void FireEndLoop() { Events.Add("end loop"); }
			public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end transaction " + tag + " " + count); }
			public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end group " + tag + " " + count); }
			public void FireEndInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("end interchange " + tag); }
			public void FireSegment(string tag, string name, string loopName, string fullSegment) { Events.Add("segment " + fullSegment); }
		}

		/// <summary>
		/// Used where an engine call takes a file path rather than text.
		/// </summary>
		private static string TempFile(string text) {
			string path = Path.GetTempFileName();
			File.WriteAllText(path, text);
			return path;
		}

		private static string Written(Bgi writer) {
			// z must be called before w; the bytes from w are decoded as ASCII so tests compare
			// strings.
			writer.z();
			return Encoding.ASCII.GetString(writer.w());
		}

		/// <summary>EDI to XML with one translator, and the XML back to EDI with a second one.</summary>
		private static string[] RoundTrip(Func<Owner, Bgt> make, int ediFormat, string edi, Owner owner, string setting = null) {
			// Both translators share one owner, so events from both passes land in a single list.
			// The second pass takes the first pass's n() text as input.
			Bgt toXml = make(owner);
			toXml.t(ediFormat);
			toXml.u(0);
			toXml.X(edi);
			toXml.oa();
			Bgt toEdi = make(owner);
			toEdi.t(0);
			toEdi.u(ediFormat);
			// Only the second pass gets the setting, as in the PreserveWhitespace case, where it
			// changes the EDI written back.
			if (setting != null) toEdi.TO(setting);
			toEdi.X(toXml.n());
			toEdi.oa();
			// Index 0 is the first pass's result and index 1 the second's.
			return new[] { toXml.n(), toEdi.n() };
		}

		// ---- readers ----

		[Fact]
		public void X12DocumentIsRead() {
			Owner owner = new Owner();
			Bxu reader = new Bxu(owner, new object());
			reader.H(X12Doc);
			reader.uK();
			// The schema request comes between the group start and the transaction start. The
			// trailer counts in the events come from SE and GE as written.
			Assert.Equal(new[] { "interchange ISA 000000001", "group GS 1", "schema 810 004010", "transaction ST 0001 810",
				"segment BIG*20261213*INV1~", "end transaction SE 3", "end group GE 1", "end interchange IEA" }, owner.Events);
			// With no message schema, 1005 is the only error code, and the events above still
			// arrive in full.
			Assert.Equal(new[] { 1005 }, owner.Errors);
		}

		[Fact]
		public void SegmentTypesWithoutATreeNameTheEnvelopeSegments() {
			Bxu reader = new Bxu(new Owner(), new object());
			reader.w(3);
			// The first "ST*" is the start of the ST segment, so the cut keeps only ISA and GS.
			// The expected value is 5 for this cut and 11 for the full document.
			reader.H(X12Doc.Substring(0, X12Doc.IndexOf("ST*", StringComparison.Ordinal)));
			reader.uK();
			Assert.Equal(5, reader.uf());
			reader.H(X12Doc);
			reader.uK();
			Assert.Equal(11, reader.uf());
		}

		[Fact]
		public void EdifactDocumentIsRead() {
			Owner owner = new Owner();
			BdC reader = new BdC(owner, new object());
			reader.H(EdifactDoc);
			reader.uK();
			// UNH's D and 96A are joined into D96A. There is no group event because the document
			// has no UNG.
			Assert.Equal(new[] { "interchange UNB 1", "schema ORDERS D96A", "transaction UNH 1 ORDERS",
				"segment BGM+220+PO1+9'", "end transaction UNT 3", "end interchange UNZ" }, owner.Events);
		}

		[Fact]
		public void TradacomsDocumentIsRead() {
			Owner owner = new Owner();
			Bxg reader = new Bxg(owner, new object());
			reader.H(TradacomsDoc);
			reader.uK();
			// STX yields no control number (hence the trailing space); MHD's ORDHDR:9 supplies the
			// schema code and version.
			Assert.Equal(new[] { "interchange STX ", "schema ORDHDR 9", "transaction MHD 1 ORDHDR",
				"segment TYP=0430+NEW-ORDERS'", "end transaction MTR 3", "end interchange END" }, owner.Events);
		}

		[Fact]
		public void TradacomsReleasedApostropheStaysInTheHeader() {
			Owner owner = new Owner();
			Bxg reader = new Bxg(owner, new object());
			// ?' releases the apostrophe inside the sender name, so it must not end STX. The
			// expected events match the plain document's.
			reader.H(TradacomsDoc.Replace("SENDER", "O?'NEILL"));
			reader.uK();
			Assert.Equal(new[] { "interchange STX ", "schema ORDHDR 9", "transaction MHD 1 ORDHDR",
				"segment TYP=0430+NEW-ORDERS'", "end transaction MTR 3", "end interchange END" }, owner.Events);
		}

		[Fact]
		public void VdaDocumentIsRead() {
			Owner owner = new Owner();
			BxN reader = new BxN(owner, new object());
			reader.H(VdaDoc);
			reader.uK();
			Assert.Contains("transaction TXS 00002 511", owner.Events);
			Assert.Equal(3, owner.Events.FindAll(e => e.StartsWith("segment ", StringComparison.Ordinal)).Count);
			// Substring(130, 128) is the 512 record without its CRLF, because the 511 record takes
			// 130 characters.
			Assert.Contains(owner.Events, e => e.StartsWith("segment ", StringComparison.Ordinal) && e.Contains(VdaDoc.Substring(130, 128)));
			Assert.Equal("end interchange IXE", owner.Events[owner.Events.Count - 1]);
		}

		[Fact]
		public void Hl7DocumentIsRead() {
			Owner owner = new Owner();
			BgC reader = new BgC(owner, new object());
			reader.H(Hl7Doc);
			reader.uK();
			// ADT^A01 is reported as the code ADT_A01, and the transaction end as TXE with count
			// 0.
			Assert.Equal(new[] { "interchange FHS ", "schema ADT_A01 2.5", "transaction MSH MSG1 ADT_A01",
				"segment PID|1||12345||DOE^JOHN\r", "end transaction TXE 0", "end interchange FTS" }, owner.Events);
		}

		[Fact]
		public void CopyOfARepeatedElementKeepsEveryRepetition() {
			Bxu reader = new Bxu(new Owner(), new object());
			// U becomes ^ in ISA11 and the version becomes 00501, so REF02 holds repetitions A and
			// B>C; > is the component separator from ISA16. The clone must keep both repetitions,
			// and the test expects to read C at index 1.
			reader.H(X12Doc.Replace("*U*00401*", "*^*00501*").Replace("INV1~SE*3", "INV1~REF*ZZ*A^B>C~SE*4"));
			reader.uK();
			reader.M("/IX/FG/TX/REF");
			Bdh copy = (Bdh)((Bdh)reader.uY()[1]).Clone();
			Assert.Equal(2, copy.BA());
			Assert.Equal("A", copy.F());
			copy.E(1);
			Assert.Equal("C", copy.g(1));
		}

		[Fact]
		public void RepetitionAddedToASelectedElementTakesTheNextValue() {
			Bxu reader = new Bxu(new Owner(), new object());
			// REF02 starts with repetitions A and B, so the value added afterwards is expected as
			// the third repetition, at index 2.
			reader.H(X12Doc.Replace("*U*00401*", "*^*00501*").Replace("INV1~SE*3", "INV1~REF*ZZ*A^B~SE*4"));
			reader.uK();
			reader.M("/IX/FG/TX/REF");
			Bdh element = (Bdh)reader.uY()[1];
			element.Bg();
			element.k("C");
			element.E(1);
			Assert.Equal("B", element.F());
			element.E(2);
			Assert.Equal("C", element.F());
		}

		[Fact]
		public void PathWithAnEmptyQuotedValueFindsTheEmptyElement() {
			Bxu reader = new Bxu(new Owner(), new object());
			// REF*ZZ**X leaves REF02 empty, which the double-quoted empty path must match. REF01
			// holds ZZ, so the single-quoted empty test must fail.
			reader.H(X12Doc.Replace("INV1~SE*3", "INV1~REF*ZZ**X~SE*4"));
			reader.uK();
			Assert.True(reader.q("/IX/FG/TX/REF[@REF02=\"\"]"));
			Assert.False(reader.q("/IX/FG/TX/REF[REF01='']"));
		}

		// ---- validators: each document carries one error ----

		[Fact]
		public void X12DocumentWithWrongCountsIsInvalid() {
			Owner owner = new Owner();
			BxY validator = new BxY(owner, new object());
			// SE*4 overstates the three segments, and GE*1*2 no longer matches GS's control number
			// 1. Counting from ISA as 1, SE is segment 5 and GE is segment 6.
			validator.H(X12Doc.Replace("SE*3*", "SE*4*").Replace("GE*1*1", "GE*1*2"));
			validator.uK();
			Assert.Contains("invalid 5 SE: SE01 has an invalid total count number. Actual count was 3", owner.Events);
			Assert.Contains("invalid 6 GE: GE02 has an invalid control number. Expected value was: 1", owner.Events);
			Assert.Equal(2, validator.L().Count);
		}

		[Fact]
		public void EdifactDocumentWithWrongCountIsInvalid() {
			Owner owner = new Owner();
			Bdf validator = new Bdf(owner, new object());
			validator.H(EdifactDoc.Replace("UNT+3", "UNT+4"));
			validator.uK();
			// UNB, UNH and BGM come before UNT, making it segment 4.
			Assert.Contains("invalid 4 UNT: UNT01 has an invalid total count number. Actual count was 3", owner.Events);
			Assert.Equal(1, validator.L().Count);
		}

		[Fact]
		public void TradacomsDocumentWithWrongCountIsInvalid() {
			Owner owner = new Owner();
			Bxx validator = new Bxx(owner, new object());
			validator.H(TradacomsDoc.Replace("MTR=3", "MTR=4"));
			validator.uK();
			Assert.Contains("invalid 4 MTR: MTR01 has an invalid total count number. Actual count was 3", owner.Events);
			Assert.Equal(1, validator.L().Count);
		}

		[Fact]
		public void VdaDocumentWithoutARequiredRecordIsInvalid() {
			Owner owner = new Owner();
			Bxh validator = new Bxh(owner, new object());
			// A SEF schema of the message: records 511, 512 and 519, each required once.
			validator.xe(TempFile(".INI\r\nVDA4905,,01,X,,Delivery schedule\r\n.SETS\r\n511=[511,M][512,M][519,M]\r\n" +
				".SEGS\r\n511=[5111,M]\r\n512=[5121,M]\r\n519=[5191,M]\r\n.ELMS\r\n5111=AN,1,125\r\n5121=AN,1,125\r\n5191=AN,1,125\r\n"));
			// Remove(130, 130) drops the 512 record with its CRLF, leaving 511 and 519. The loaded
			// schema requires 512, and the error is reported at 519.
			validator.H(VdaDoc.Remove(130, 130));
			validator.uK();
			Assert.DoesNotContain(owner.Events, e => e.StartsWith("schema ", StringComparison.Ordinal));
			Assert.Contains("invalid 4 519: The segment 512 with tag 512 is required, but was not found.(Error processing segment: 519)", owner.Events);
			Assert.Equal(1, validator.L().Count);
		}

		[Fact]
		public void Hl7DocumentWithoutTrailerCommentIsInvalid() {
			Owner owner = new Owner();
			Bgf validator = new Bgf(owner, new object());
			// Dropping "|DONE" leaves FTS with only FTS.1, and FTS is segment 4 after FHS, MSH and
			// PID.
			validator.o(TempFile(Hl7Doc.Replace("FTS|1|DONE", "FTS|1")));
			validator.uK();
			Assert.Contains("invalid 4 FTS: Data Element FTS.2 is required, but it's missing.", owner.Events);
			Assert.Equal(1, validator.L().Count);
		}

		// ---- writers ----

		[Fact]
		public void X12DocumentIsWritten() {
			Owner owner = new Owner();
			Bxq writer = new Bxq(owner, new object());
			writer.ww("00401");
			// The values match X12Doc's fixed-width ISA, since the output is compared character
			// for character.
			foreach (string v in new[] { "00", "AUTHINFO01", "00", "SECINFO001", "ZZ", "SENDER         ", "ZZ", "RECEIVER       ", "261213", "1200", "U", "00401", "000000001", "0", "T", ">" }) writer.wj(v);
			writer.it();
			foreach (string v in new[] { "IN", "SENDER", "RECEIVER", "20261213", "1200", "1", "X", "004010" }) writer.wj(v);
			writer.wg("810");
			writer.wj("810");
			writer.wj("0001");
			writer.wO("BIG");
			writer.wj("20261213");
			writer.wj("INV1");
			// No SE, GE or IEA is written by hand; the expected text still ends with counts 3, 1
			// and 1.
			writer.iV();
			Assert.Equal(X12Doc, Written(writer));
			Assert.Empty(owner.Events);
		}

		private static void Composite(Bgi writer, params string[] components) {
			// The EDIFACT expectation shows that components given between iD and iM come out
			// joined by the component separator, as in UNOA:3.
			writer.iD();
			foreach (string c in components) writer.wM(c);
			writer.iM();
		}

		[Fact]
		public void EdifactDocumentIsWritten() {
			BdY writer = new BdY(new Owner(), new object());
			writer.ww("UNB");
			Composite(writer, "UNOA", "3");
			Composite(writer, "SENDER");
			Composite(writer, "RECEIVER");
			Composite(writer, "261213", "1200");
			writer.wj("1");
			writer.wg("ORDERS");
			writer.wj("1");
			Composite(writer, "ORDERS", "D", "96A", "UN");
			writer.wO("BGM");
			writer.wj("220");
			writer.wj("PO1");
			writer.wj("9");
			writer.iV();
			string text = Written(writer);
			Assert.StartsWith("UNA:+.?", text);
			// UNA:+.? plus a space and an apostrophe is nine characters. The written service
			// string only has to start with UNA:+.?, and everything after it, trailers included,
			// must match.
			Assert.Equal(EdifactDoc.Substring(9), text.Substring(9));
		}

		[Fact]
		public void TradacomsDocumentIsWritten() {
			BxL writer = new BxL(new Owner(), new object());
			writer.ww("STX");
			Composite(writer, "ANA", "1");
			Composite(writer, "5000000000000", "SENDER");
			Composite(writer, "5010000000000", "RECEIVER");
			Composite(writer, "261213", "120000");
			writer.wj("1");
			writer.wg("ORDHDR");
			writer.wj("1");
			Composite(writer, "ORDHDR", "9");
			writer.wO("TYP");
			writer.wj("0430");
			writer.wj("NEW-ORDERS");
			writer.iV();
			// MTR=3 and END=1 are not written here but must appear in the output.
			Assert.Equal(TradacomsDoc, Written(writer));
		}

		[Fact]
		public void VdaDocumentIsWritten() {
			BxS writer = new BxS(new Owner(), new object());
			writer.a(3);
			writer.ww("");
			writer.wg("511");
			foreach (string record in VdaDoc.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
				writer.wO(record.Substring(0, 3));
				// Each record is split into its three-character tag and the rest. The output must
				// reproduce all three records with their CRLF ends.
				writer.wj(record.Substring(3));
			}
			writer.iV();
			Assert.Equal(VdaDoc, Written(writer));
		}

		[Fact]
		public void Hl7DocumentIsWritten() {
			BgY writer = new BgY(new Owner(), new object());
			writer.wg("ADT_A01");
			writer.wj("|");
			writer.wj("^~\\&");
			foreach (string v in new[] { "SENDAPP", "SENDFAC", "RCVAPP", "RCVFAC", "20261213120000" }) Composite(writer, v);
			// Empty values keep empty fields in place, shown as || in the expected text.
			writer.wj("");
			Composite(writer, "ADT", "A01");
			writer.wj("MSG1");
			Composite(writer, "P");
			Composite(writer, "2.5");
			writer.wO("PID");
			writer.wj("1");
			writer.wj("");
			writer.wj("12345");
			writer.wj("");
			Composite(writer, "DOE", "JOHN");
			writer.iB();
			// The encoding characters in MSH.2 are written as they are, not escaped.
			Assert.Equal("MSH|^~\\&|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\r", Written(writer));
		}

		// ---- translators: to XML and back ----

		[Fact]
		public void X12DocumentIsTranslatedToXmlAndBack() {
			Owner owner = new Owner();
			string[] result = RoundTrip(o => new Bxf(o, new object()), 3, X12Doc, owner);
			Assert.Contains("<ISA06 desc=\"Interchange Sender ID\">SENDER         </ISA06>", result[0]);
			// Converting CRLF to LF and back to CRLF makes the search independent of the line ends
			// the translator writes.
			Assert.Contains("<BIG type=\"Segment\">\r\n<BIG01>20261213</BIG01>\r\n<BIG02>INV1</BIG02>\r\n</BIG>", result[0].Replace("\r\n", "\n").Replace("\n", "\r\n"));
			// The EDI written back may have CRLF between segments; with those removed, it must
			// equal the input.
			Assert.Equal(X12Doc, result[1].Replace("\r\n", ""));
			// Blank ISA02 and ISA04 come back padded to their fixed length.
			string blank = X12Doc.Replace("AUTHINFO01", "          ").Replace("SECINFO001", "          ");
			Assert.Equal(blank, RoundTrip(o => new Bxf(o, new object()), 3, blank, new Owner())[1].Replace("\r\n", ""));
			// With PreserveWhitespace a blank element keeps its spaces (BIG02 has no minimum length here).
			Assert.Contains("BIG*20261213*   ~", RoundTrip(o => new Bxf(o, new object()), 3, blank.Replace("INV1", "   "), new Owner(), "PreserveWhitespace=true")[1]);
		}

		[Fact]
		public void EdifactDocumentIsTranslatedToXmlAndBack() {
			string[] result = RoundTrip(o => new Bdu(o, new object()), 2, EdifactDoc, new Owner());
			// The UNA characters are carried with the apostrophe escaped as &apos;. UNH02.3 names
			// the third component of UNH02.
			Assert.Contains("<Interchange Delimiters=\":+.? &apos;\"", result[0]);
			Assert.Contains("<UNH02.3>96A</UNH02.3>", result[0]);
			Assert.Equal(EdifactDoc, result[1].Replace("\r\n", ""));
		}

		[Fact]
		public void TradacomsDocumentIsTranslatedToXmlAndBack() {
			string[] result = RoundTrip(o => new Bxt(o, new object()), 4, TradacomsDoc, new Owner());
			Assert.Contains("<MHD02.1>ORDHDR</MHD02.1>", result[0]);
			Assert.Contains("<MTR01>3</MTR01>", result[0]);
			Assert.Equal(TradacomsDoc, result[1].Replace("\r\n", ""));
		}

		[Fact]
		public void VdaDocumentIsTranslatedToXmlAndBack() {
			string[] result = RoundTrip(o => new BxK(o, new object()), 5, VdaDoc, new Owner());
			Assert.Contains("<CtrlNum desc=\"Control Number\">00002</CtrlNum>", result[0]);
			Assert.Contains("<S512 type=\"Segment\" SegmentName=\"512\">", result[0]);
			// Unlike the other round trips, CRLF is not stripped here, because the VDA records
			// themselves end with CRLF.
			Assert.Equal(VdaDoc, result[1]);
		}

		[Fact]
		public void Hl7DocumentIsTranslatedToXmlAndBack() {
			string[] result = RoundTrip(o => new Bgu(o, new object()), 6, Hl7Doc, new Owner());
			Assert.Contains("<MSH.10 desc=\"Message Control ID\">MSG1</MSH.10>", result[0]);
			// The message header field is named MSH.10, while the component inside PID is named
			// PID05.2.
			Assert.Contains("<PID05.2>JOHN</PID05.2>", result[0]);
			Assert.Equal(Hl7Doc, result[1].Replace("\r\n", ""));
		}


		// ---- the rules these jobs rest on ----

		[Fact]
		public void SefSchemaChecksElementLengthsAndSegmentOrder() {
			Owner owner = new Owner();
			BxY validator = new BxY(owner, new object());
			// In .SETS, REF,,12 gives REF no M flag and a maximum of 12, which is listed as
			// REF[0,12]. In .ELMS each element has a type, a minimum length and a maximum length,
			// so 373=DT,8,8 fixes BIG01 at eight characters.
			validator.xe(TempFile(".INI\r\n810,,004 010,X,X12-4010,Invoice\r\n.SETS\r\n810=[ST,M][BIG,M][REF,,12][SE,M]\r\n" +
				".SEGS\r\nST=[143,M][329,M]\r\nBIG=[373,M][324,M]\r\nREF=[128,M][127]\r\nSE=[96,M][329,M]\r\n" +
				".ELMS\r\n143=ID,3,3\r\n329=AN,4,9\r\n373=DT,8,8\r\n324=AN,1,22\r\n96=N0,1,10\r\n128=ID,2,3\r\n127=AN,1,30\r\n"));
			// The schema is filed under the version cut to five characters and the set name.
			Assert.Contains("X12_00401_810", validator.JM());
			Assert.Contains("REF[0,12]", validator.JM());
			// BIG01 is cut to seven characters, a REF the schema allows is added, and an NTE the
			// schema does not list is added. That gives SE*5 over ST, BIG, REF, NTE and SE,
			// placing BIG, REF and NTE at segments 4, 5 and 6.
			validator.H(X12Doc.Replace("BIG*20261213*INV1", "BIG*2026121*INV1~REF*VN*1~NTE*X").Replace("SE*3", "SE*5"));
			validator.uK();
			// The schema was loaded above, so no schema request should be fired.
			Assert.DoesNotContain(owner.Events, e => e.StartsWith("schema ", StringComparison.Ordinal));
			Assert.Contains("invalid 4 BIG: Value for field BIG01 has length (7) outside of range [8,8].", owner.Events);
			Assert.Contains(owner.Events, e => e.StartsWith("invalid 6 NTE: ", StringComparison.Ordinal));
			Assert.DoesNotContain(owner.Events, e => e.StartsWith("invalid 5 REF", StringComparison.Ordinal));
		}

		[Fact]
		public void WriterRefusesASegmentOutsideATransaction() {
			Owner owner = new Owner();
			Bxq writer = new Bxq(owner, new object());
			// A segment is refused with no header at all, and again after only the interchange
			// header, because no transaction start has been given.
			Assert.Throws<ewr>(() => writer.wO("BIG"));
			writer.ww("00401");
			Assert.Throws<ewr>(() => writer.wO("BIG"));
		}

		[Fact]
		public void TranslatorRefusesEqualOrXmlToJsonFormats() {
			Bxf translator = new Bxf(new Owner(), new object());
			translator.t(3);
			translator.u(3);
			// Formats 3 to 3 and formats 0 to 1 are both refused with code 1105, and only when the
			// translation is run.
			Assert.Equal(1105, Assert.Throws<ewr>(() => translator.oa()).E());
			translator.t(0);
			translator.u(1);
			Assert.Equal(1105, Assert.Throws<ewr>(() => translator.oa()).E());
		}

		[Fact]
		public void JsonTemplateConvertsToTheSameSegmentNamesEachTime() {
			string dictionary = TempFile("{\"Segments\": {\"ST\": {\"elements\": [{\"name\": \"ST01\"}]}, \"BIG\": {\"elements\": [{\"name\": \"BIG01\"}]}}}");
			string template = "*{\"Release\": \"004010\", \"DocumentType\": \"810\", \"TransactionSet\": [{\"id\": \"ST\"}, {\"id\": \"BIG\"}]}";
			BNL converter = new BNL();
			// The same converter is used twice to check that a second conversion still gives ST
			// then BIG. ST and BIG are named by the template's TransactionSet and defined in the
			// dictionary file.
			for (int i = 0; i < 2; i++) {
				BKY schema = converter.n(template, null, dictionary);
				Assert.Equal("ST", schema.D(0).u());
				Assert.Equal("BIG", schema.D(1).u());
			}
		}
	}
}
