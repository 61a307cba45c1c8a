/*
 * Exercises the EDIFACT and HL7 reader, writer, translator and validator engines through their
 * awaited members, with one recording Owner that serves every role. Tests feed the inline
 * EdifactDoc or Hl7Doc, and where needed a small SEF schema written to a temp file. They then
 * check the recorded events, the paths a reader answers, the text a writer builds, and XML
 * produced and turned back. Writers are driven in segment order: the segment call, its elements
 * and composites, then the closing calls before the bytes are taken from k. RoundTrip uses two
 * translators, so the second one sees only the XML the first produced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Schema;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async format engines behind the public EDIFACT and HL7 components: readers (JBJ: JeN, JBN),
	/// writers (JBg: JeS, JBS), translators (JBM: JeK, JBK) and the HL7 validator (JBw: JBh), driven
	/// through the Task-based members their components call (the components themselves stay behind the
	/// licence check). The EDIFACT reader's own jobs are in AsyncEdiTests. Schemas, where a test needs
	/// one, are tiny SEF files. Owner, Composite and RoundTrip serve AsyncTradacomsVdaTests too.
	/// </summary>
	public class AsyncFormatEngineTests {
		/// <summary>
		/// The UNA segment takes exactly nine characters, so Substring(9) compares writer output
		/// from UNB onward, after the writer's own UNA.
		/// </summary>
		private const string EdifactDoc = "UNA:+.? 'UNB+UNOA:3+SENDER+RECEIVER+261213:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+PO1+9'UNT+3+1'UNZ+1+1'";
		/// <summary>
		/// An HL7 batch: an FHS header, one MSH message with a PID segment, and an FTS trailer,
		/// with CR ending each segment. The validator test removes FTS.2, DONE.
		/// </summary>
		private const string Hl7Doc = "FHS|^~\\&|SENDAPP\rMSH|^~\\&|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\rFTS|1|DONE\r";

		/// <summary>An ORDERS D96A message schema: UNH, BGM (BGM03 one to three characters) and UNT.</summary>
		private const string OrdersSef = ".INI\r\nORDERS,,D 96A,UN,,Order\r\n.SETS\r\nORDERS=[UNH,M][BGM,M][UNT,M]\r\n" +
			".SEGS\r\nUNH=[0062,M][S009,M]\r\nBGM=[1001,M][1004][1225,M]\r\nUNT=[0074,M][0062,M]\r\n.COMS\r\nS009=[0065,M][0052,M][0054,M][0051,M]\r\n" +
			".ELMS\r\n0062=AN,1,14\r\n0065=ID,1,6\r\n0052=ID,1,3\r\n0054=ID,1,3\r\n0051=ID,1,2\r\n1001=AN,1,3\r\n1004=AN,1,35\r\n1225=ID,1,3\r\n0074=N0,1,6\r\n";

		/// <summary>The owner of every reader (Jda), translator (Jdv), writer (Jdz) and validator (Jdr): records the events it is given.</summary>
		internal sealed class Owner : Jda, Jdv, Jdz, Jdr {
			/// <summary>
			/// One list serves every role, so warnings, validation errors and envelope events
			/// appear in the order they came.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			public void FireError(int errorCode, string description) { Events.Add("error " + errorCode); }
			public void FireOutput(byte[] data) { }
			/// <summary>
			/// Both FireWarning overloads record only the message text, so a test matches a warning
			/// by its message whichever overload the engine calls.
			/// </summary>
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, int elementPosition) { Events.Add("warning " + message); }
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("warning " + message); }
			public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition) { Events.Add("invalid " + segmentNumber + " " + segmentTag + ": " + message); }
			public void FireResolveSchema(string transactionCode, string standardVersion) { Events.Add("schema " + transactionCode + " " + standardVersion); }
			public void FireStartInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("interchange " + tag + " " + controlNumber); }
			public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) { Events.Add("group " + tag + " " + controlNumber); }
			public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) { Events.Add("transaction " + tag + " " + controlNumber + " " + code); }
			public void FireStartLoop(string name) { Events.Add("loop " + name); }
			public void FireEndLoop() { Events.Add("end loop"); }
			public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end transaction " + tag + " " + count); }
			public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end group " + tag + " " + count); }
			public void FireEndInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("end interchange " + tag); }
			/// <summary>
			/// The full segment text is recorded, so the HL7 test sees PID together with its CR
			/// terminator.
			/// </summary>
			public void FireSegment(string tag, string name, string loopName, string fullSegment) { Events.Add("segment " + fullSegment); }
		}

		private static string SchemaFile() {
			// Each call makes a new temp file, so the .CODES test can append to its copy without
			// touching other tests.
			string path = Path.GetTempFileName();
			File.WriteAllText(path, OrdersSef);
			return path;
		}

		/// <summary>StartElement, WriteComponentString for each component, EndElement.</summary>
		internal static async Task Composite(JBg writer, params string[] components) {
			// Every composite is opened with wV and closed with wC around its components. The HL7
			// test writes single fields such as SENDAPP as one-component composites.
			await writer.wV();
			foreach (string c in components) await writer.vW(c);
			await writer.wC();
		}

		/// <summary>The EDIFACT interchange of EdifactDoc, written through a writer; BGM03 is given.</summary>
		private static async Task<string> WriteOrders(JBg writer, string bgm03) {
			// The calls follow EdifactDoc: version, the UNB fields, the message code, the UNH
			// fields, then BGM. UNT and UNZ are never written here, so their values in the output,
			// UNT+3+1 and UNZ+1+1, come from the writer's closing calls.
			await writer.vl("D96A");
			await Composite(writer, "UNOA", "3");
			await Composite(writer, "SENDER");
			await Composite(writer, "RECEIVER");
			await Composite(writer, "261213", "1200");
			await writer.vI("1");
			await writer.vO("ORDERS");
			await writer.vI("1");
			await Composite(writer, "ORDERS", "D", "96A", "UN");
			await writer.vn("BGM");
			await writer.vI("220");
			await writer.vI("PO1");
			await writer.vI(bgm03);
			await writer.wO();
			await writer.wx();
			await writer.ww();
			return Encoding.ASCII.GetString(writer.k());
		}

		/// <summary>EDI to XML with one translator, and the XML back to EDI with a second one.</summary>
		internal static async Task<string[]> RoundTrip(Func<Owner, JBM> make, int ediFormat, string edi, Owner owner) {
			// make is called twice, so the XML goes through a fresh translator with the format
			// numbers swapped. Both translators report to the same owner, whose events cover both
			// runs.
			JBM toXml = make(owner);
			toXml.B(ediFormat);
			toXml.aM(0);
			toXml.M(edi);
			await toXml.ic();
			JBM toEdi = make(owner);
			toEdi.B(0);
			toEdi.aM(ediFormat);
			toEdi.M(toXml.F());
			await toEdi.ic();
			return new[] { toXml.F(), toEdi.F() };
		}

		// ---- reader ----

		[Fact]
		public async Task Hl7FileIsRead() {
			Owner owner = new Owner();
			JBN reader = new JBN(owner, new object());
			reader.j(Hl7Doc);
			await reader.Bm();
			await reader.Bc();
			// FHS carries no control number, so the interchange entry ends in a space. The schema
			// ADT_A01 2.5 is taken from MSH and is followed by error 1005. The message end is
			// reported as TXE with count 0.
			Assert.Equal(new[] { "interchange FHS ", "schema ADT_A01 2.5", "error 1005", "transaction MSH MSG1 ADT_A01",
				"segment PID|1||12345||DOE^JOHN\r", "end transaction TXE 0", "end interchange FTS" }, owner.Events);
		}

		[Fact]
		public async Task CopyOfARepeatedFieldKeepsEveryRepetition() {
			JBN reader = new JBN(new Owner(), new object());
			// The value 12345~67890^X makes PID.3 repeat, and its second repetition has the
			// components 67890 and X.
			reader.j(Hl7Doc.Replace("12345", "12345~67890^X"));
			await reader.Bm();
			await reader.Bc();
			reader.S("/IX/TX/PID");
			// Index 2 of BF is the repeated PID.3. The clone alone must show a count of 2, 12345
			// first, and X at component index 1 once it moves to repetition 1.
			JeL copy = (JeL)((JeL)reader.BF()[2]).Clone();
			Assert.Equal(2, copy.u());
			Assert.Equal("12345", copy.C());
			copy.t(1);
			Assert.Equal("X", copy.E(1));
		}

		[Fact]
		public async Task RepetitionAddedToASelectedFieldTakesTheNextValue() {
			JBN reader = new JBN(new Owner(), new object());
			reader.j(Hl7Doc.Replace("12345", "12345~67890"));
			await reader.Bm();
			await reader.Bc();
			reader.S("/IX/TX/PID");
			JeL field = (JeL)reader.BF()[2];
			// After gi and F("X"), repetition 1 still holds 67890 and repetition 2 holds X, so the
			// new repetition follows the existing ones instead of replacing one.
			field.gi();
			field.F("X");
			field.t(1);
			Assert.Equal("67890", field.C());
			field.t(2);
			Assert.Equal("X", field.C());
		}

		[Fact]
		public async Task PathWithAnEmptyQuotedValueFindsTheEmptyField() {
			JBN reader = new JBN(new Owner(), new object());
			reader.j(Hl7Doc);
			await reader.Bm();
			await reader.Bc();
			// PID.2 is empty in Hl7Doc, so the attribute test with an empty double-quoted value
			// matches. PID.1 is 1, so the child test with an empty single-quoted value does not.
			Assert.True(await reader.H("/IX/TX/PID[@PID02=\"\"]"));
			Assert.False(await reader.H("/IX/TX/PID[PID01='']"));
		}

		// ---- validator ----

		[Fact]
		public async Task Hl7FileWithoutTrailerCommentIsInvalid() {
			Owner owner = new Owner();
			JBh validator = new JBh(owner, new object());
			// Only DONE is removed from FTS. The error is reported against segment 4, counting
			// FHS, MSH and PID as 1 to 3.
			validator.j(Hl7Doc.Replace("FTS|1|DONE", "FTS|1"));
			await validator.S();
			await validator.Bc();
			Assert.Contains("invalid 4 FTS: Data Element FTS.2 is required, but it's missing.", owner.Events);
			Assert.Equal(1, validator.n().Count);
		}

		// ---- writers ----

		[Fact]
		public async Task EdifactInterchangeIsWritten() {
			Owner owner = new Owner();
			string text = await WriteOrders(new JeS(owner, new object()), "9");
			Assert.StartsWith("UNA:+.?", text);
			// The output must begin with the writer's own UNA and otherwise equal EdifactDoc.
			// Error 1005 is the only event, since no schema was given.
			Assert.Equal(EdifactDoc.Substring(9), text.Substring(9));
			Assert.Equal(new[] { "error 1005" }, owner.Events);
		}

		[Fact]
		public async Task WrittenTransactionTextIsCountedInTheInterchangeTrailer() {
			JeS writer = new JeS(new Owner(), new object());
			await writer.vl("D96A");
			await Composite(writer, "UNOA", "3");
			await Composite(writer, "SENDER");
			await Composite(writer, "RECEIVER");
			await Composite(writer, "261213", "1200");
			await writer.vI("1");
			// vU takes the whole transaction as raw text, yet the result still matches UNZ+1+1, so
			// that text counts as a transaction.
			await writer.vU("UNH+1+ORDERS:D:96A:UN'BGM+220+PO1+9'UNT+3+1'");
			await writer.wx();
			Assert.Equal(EdifactDoc.Substring(9), Encoding.ASCII.GetString(writer.k()).Substring(9));
		}

		[Fact]
		public async Task Hl7MessageIsWritten() {
			JBS writer = new JBS(new Owner(), new object());
			await writer.vO("ADT_A01");
			await writer.vI("|");
			// The field separator and the encoding characters are written as plain values and come
			// out once, as MSH|^~\&|.
			await writer.vI("^~\\&");
			foreach (string v in new[] { "SENDAPP", "SENDFAC", "RCVAPP", "RCVFAC", "20261213120000" }) await Composite(writer, v);
			// The empty value keeps MSH.8 in place and gives the double bar before ADT^A01.
			await writer.vI("");
			await Composite(writer, "ADT", "A01");
			await writer.vI("MSG1");
			await Composite(writer, "P");
			await Composite(writer, "2.5");
			await writer.vn("PID");
			// The empty PID.2 and PID.4 keep field positions, giving PID|1||12345||.
			foreach (string v in new[] { "1", "", "12345", "" }) await writer.vI(v);
			await Composite(writer, "DOE", "JOHN");
			await writer.wj();
			await writer.ww();
			string text = Encoding.ASCII.GetString(writer.k());
			Assert.StartsWith("MSH|^~\\&|SENDAPP|", text);
			Assert.EndsWith("|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\r", text);
		}

		// ---- translators: to XML and back ----

		[Fact]
		public async Task EdifactInterchangeIsTranslatedToXmlAndBack() {
			string[] result = await RoundTrip(o => new JeK(o, new object()), 2, EdifactDoc, new Owner());
			// The Delimiters attribute keeps the UNA set, with the apostrophe escaped as &apos;.
			// The way back rebuilds UNA from it and matches EdifactDoc.
			Assert.Contains("<Interchange Delimiters=\":+.? &apos;\"", result[0]);
			Assert.Contains("<UNH02.3>96A</UNH02.3>", result[0]);
			Assert.Contains("<BGM03>9</BGM03>", result[0]);
			// The EDI output may break lines with CRLF, so these are removed before the
			// comparison.
			Assert.Equal(EdifactDoc, result[1].Replace("\r\n", ""));
		}

		[Fact]
		public async Task Hl7FileIsTranslatedToXmlAndBack() {
			string[] result = await RoundTrip(o => new JBK(o, new object()), 6, Hl7Doc, new Owner());
			// HL7 fields become dotted elements with a desc attribute, while components take the
			// form PID05.2.
			Assert.Contains("<MSH.10 desc=\"Message Control ID\">MSG1</MSH.10>", result[0]);
			Assert.Contains("<PID05.2>JOHN</PID05.2>", result[0]);
			Assert.Contains("<FTS.2>DONE</FTS.2>", result[0]);
			string back = result[1].Replace("\r\n", "");
			Assert.Contains("FHS|^~\\&|SENDAPP\rMSH|^~\\&|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\rFTS|1|DONE\r", back);
			// A standalone message (no file batch) comes back as it was.
			string message = "MSH|^~\\&|SENDAPP|SENDFAC|RCVAPP|RCVFAC|20261213120000||ADT^A01|MSG1|P|2.5\rPID|1||12345||DOE^JOHN\r";
			// Without the FHS/FTS batch, the message must come back with no batch segments added.
			Assert.Equal(message, (await RoundTrip(o => new JBK(o, new object()), 6, message, new Owner()))[1].Replace("\r\n", ""));
		}

		[Fact]
		public async Task XmlSchemaOfTheLoadedMessageIsExported() {
			JeK translator = new JeK(new Owner(), new object());
			// The schema file is given first and the .xsd path second. XmlSchemaSet.Compile throws
			// if the exported file is not a valid schema, before any of its text is checked.
			await translator.If(SchemaFile());
			string path = Path.GetTempFileName() + ".xsd";
			await translator.ap(path);
			XmlSchemaSet schemas = new XmlSchemaSet();
			schemas.Add(null, path);
			schemas.Compile();
			string text = File.ReadAllText(path);
			Assert.Contains("<xs:element name=\"TX-D96A-ORDERS\" type=\"TX-D96A-ORDERS-Type\"/>", text);
			// BGM02 is element 1004, which has no M in OrdersSef, so it is optional and exported
			// with minOccurs 0.
			Assert.Contains("<xs:element name=\"BGM02\" type=\"BGM02\" minOccurs=\"0\" maxOccurs=\"1\" nillable=\"true\"/>", text);
		}

		// ---- the rules these jobs rest on ----

		[Fact]
		public async Task RenamingRuleRenamesAnElementWhenEdiIsRead() {
			JeK translator = new JeK(new Owner(), new object());
			// The rule maps BGM03 to DocumentFunction, and the name BGM03 must then appear nowhere
			// in the XML.
			await translator.ak("BGM03:DocumentFunction");
			translator.B(2);
			translator.aM(0);
			translator.M(EdifactDoc);
			await translator.ic();
			Assert.Contains("<DocumentFunction>9</DocumentFunction>", translator.F());
			Assert.DoesNotContain("BGM03", translator.F());
		}

		[Fact]
		public async Task LoadedSchemaResolvesTheMessageAndReaderWarnsOfATooLongValue() {
			Owner owner = new Owner();
			JeN reader = new JeN(owner, new object());
			await reader.If(SchemaFile());
			// BGM03 is element 1225, ID 1 to 3, so ABCD is one character too long. With the schema
			// loaded, no schema request or error appears, only the length warning.
			reader.j(EdifactDoc.Replace("+9'", "+ABCD'"));
			await reader.Bm();
			await reader.Bc();
			Assert.DoesNotContain(owner.Events, e => e.StartsWith("schema ", StringComparison.Ordinal) || e.StartsWith("error ", StringComparison.Ordinal));
			Assert.Contains("warning Value for field BGM03 has length (4) outside of range [1,3].", owner.Events);
		}

		[Fact]
		public async Task SchemaWithACodeSetLeavingOutACodeIsLoaded() {
			// A .CODES code set may name codes to leave out after a '-': here 220 without 221.
			string path = SchemaFile();
			// The appended code set names 221 after '-'. The test only requires that loading does
			// not throw.
			File.AppendAllText(path, ".CODES\r\n1001=220,221%[(1)220,-221]\r\n");
			Assert.Null(await Record.ExceptionAsync(() => new JeN(new Owner(), new object()).If(path)));
		}

		[Fact]
		public async Task WriterChecksSegmentsAgainstTheLoadedSchema() {
			Owner owner = new Owner();
			JeS writer = new JeS(owner, new object());
			await writer.If(SchemaFile());
			// The same four-character BGM03 draws the reader's length warning from the writer too,
			// and no other event.
			await WriteOrders(writer, "ABCD");
			Assert.Equal(new[] { "warning Value for field BGM03 has length (4) outside of range [1,3]." }, owner.Events);
		}

		[Fact]
		public async Task TranslatorNamesTheTransactionAndCompositesFromTheLoadedSchema() {
			// make is a plain Func, so the schema is loaded by blocking on GetResult. Both
			// translators in the round trip get it.
			string[] result = await RoundTrip(o => { JeK t = new JeK(o, new object()); t.If(SchemaFile()).GetAwaiter().GetResult(); return t; }, 2, EdifactDoc, new Owner());
			// With a schema, the transaction element is named from version and code, and composite
			// parts from S009 plus position.
			Assert.Contains("<TX-D96A-ORDERS type=\"TransactionSet\">", result[0]);
			Assert.Contains("<S00903>96A</S00903>", result[0]);
			Assert.Equal(EdifactDoc, result[1].Replace("\r\n", ""));
		}

		[Fact]
		public async Task WriterEscapesDelimitersWithTheReleaseCharacter() {
			string text = await WriteOrders(new JeS(new Owner(), new object()), "9+?:'");
			// Each of + ? : ' in the value gets ? in front of it. The segment terminator that
			// follows stays bare, giving ?''.
			Assert.Contains("BGM+220+PO1+9?+???:?''UNT+3+1'", text);
		}

		[Fact]
		public async Task WriterRefusesASegmentOutsideATransaction() {
			JeS writer = new JeS(new Owner(), new object());
			// A segment is refused with 1010 both before anything is written and after vl alone,
			// with no vO call yet.
			Assert.Equal(1010, (await Assert.ThrowsAsync<Jqo>(() => writer.vn("BGM"))).n());
			await writer.vl("D96A");
			Assert.Equal(1010, (await Assert.ThrowsAsync<Jqo>(() => writer.vn("BGM"))).n());
		}

		[Fact]
		public async Task TranslatorRefusesEqualFormatsAndXmlToJson() {
			JeK translator = new JeK(new Owner(), new object());
			translator.B(2);
			translator.aM(2);
			// Equal input and output formats give 1105, and so does the 0 to 1 pair that the test
			// name calls XML to JSON.
			Assert.Equal(1105, (await Assert.ThrowsAsync<Jqo>(() => translator.ic())).n());
			translator.B(0);
			translator.aM(1);
			Assert.Equal(1105, (await Assert.ThrowsAsync<Jqo>(() => translator.ic())).n());
		}

		[Fact]
		public async Task TranslationOfInputEndingInsideAnInterchangeFails() {
			JeK translator = new JeK(new Owner(), new object());
			translator.B(2);
			translator.aM(0);
			translator.M(EdifactDoc.Substring(0, EdifactDoc.IndexOf("UNZ", StringComparison.Ordinal)));
			// Cut just before UNZ, the text has no interchange trailer. Translation fails with
			// 1015, the same code the reader's end check gives.
			Assert.Equal(1015, (await Assert.ThrowsAsync<Jqo>(() => translator.ic())).n());
		}

		[Fact]
		public async Task JsonTemplateConvertsToTheSameSegmentNamesEachTime() {
			string dictionary = Path.GetTempFileName();
			File.WriteAllText(dictionary, "{\"Segments\": {\"ST\": {\"elements\": [{\"name\": \"ST01\"}]}, \"BIG\": {\"elements\": [{\"name\": \"BIG01\"}]}}}");
			string template = "*{\"Release\": \"004010\", \"DocumentType\": \"810\", \"TransactionSet\": [{\"id\": \"ST\"}, {\"id\": \"BIG\"}]}";
			Jtd converter = new Jtd();
			// One schema comes from k directly and one from awaiting g with the same inputs. Both
			// must list ST then BIG, the template's order.
			foreach (JxS schema in new[] { converter.k(template, null, dictionary), await converter.g(template, null, dictionary) }) {
				Assert.Equal("ST", schema.Y(0).S());
				Assert.Equal("BIG", schema.Y(1).S());
			}
		}
	}
}
