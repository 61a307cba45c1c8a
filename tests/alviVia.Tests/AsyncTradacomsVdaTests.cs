/*
 * Drives the TRADACOMS and VDA readers, validators, writers and translators through their
 * Task-based members against small fixed documents. Readers and validators report to one Owner
 * that records each event as a short string, and each test compares those strings with what the
 * document should yield. Writers must reproduce the fixed documents byte for byte, and translators
 * must turn them into XML and back unchanged. The VDA tests write their input or schema to
 * temporary files first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async TRADACOMS and VDA engines of 0ias.cs (readers JwB, Jwt; validators Jww, JwL on the
	/// validator base JBw, whose errors are Jwg of 0ias.cs, as are those of the EDIFACT validator Jeh;
	/// writers Jwd, Jwi; translators JwM, Jwx), driven through the Task-based members their components
	/// call (the components themselves stay behind the licence check). Documents as in FormatEngineTests;
	/// the writer and translator helpers are those of AsyncFormatEngineTests.
	/// </summary>
	public class AsyncTradacomsVdaTests {
		/// <summary>
		/// The document holds STX, MHD, TYP, MTR and END, each ended by an apostrophe; MTR=3 counts
		/// MHD, TYP and MTR.
		/// </summary>
		private const string TradacomsDoc = "STX=ANA:1+5000000000000:SENDER+5010000000000:RECEIVER+261213:120000+1'MHD=1+ORDHDR:9'TYP=0430+NEW-ORDERS'MTR=3'END=1'";
		/// <summary>
		/// The UNA header sets the separators, and UNT+3 counts UNH, BGM and UNT.
		/// </summary>
		private const string EdifactDoc = "UNA:+.? 'UNB+UNOA:3+SENDER+RECEIVER+261213:1200+1'UNH+1+ORDERS:D:96A:UN'BGM+220+PO1+9'UNT+3+1'UNZ+1+1'";
		/// <summary>
		/// There are three records, 511, 512 and 519, each padded to 128 characters and ended by
		/// CRLF. Each record therefore takes 130 characters, and the second one starts at index
		/// 130.
		/// </summary>
		private static readonly string VdaDoc = Record("511" + "01" + "123456789" + "876543210" + "00001" + "00002" + "261213") + Record("5120112345 ABCDEFGH") + Record("51901000000200");

		/// <summary>A VDA record: 128 characters, zero-filled, one a line.</summary>
		private static string Record(string start) {
			// The given start is padded with '0' characters up to 128; a start longer than 128 is
			// not cut.
			return start.PadRight(128, '0') + "\r\n";
		}

		/// <summary>The owner of every reader (Jda) and validator (Jdr): records the events it is given.</summary>
		private sealed class Owner : Jda, Jdr {
			/// <summary>
			/// Events are appended in the order the engine fires them, so a test can compare the
			/// whole list.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			public void FireError(int errorCode, string description) { Events.Add("error " + errorCode); }
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("warning " + message); }
			/// <summary>
			/// Only the segment number, tag and message are kept, the parts the tests check.
			/// </summary>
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
			public void FireSegment(string tag, string name, string loopName, string fullSegment) { Events.Add("segment " + fullSegment); }
		}

		[Fact]
		public async Task TradacomsDocumentIsRead() {
			Owner owner = new Owner();
			JwB reader = new JwB(owner, new object());
			reader.j(TradacomsDoc);
			await reader.Bm();
			await reader.Bc();
			// The interchange event has an empty control number. Error 1005 comes right after the
			// schema request, since no schema is given in this test.
			Assert.Equal(new[] { "interchange STX ", "schema ORDHDR 9", "error 1005", "transaction MHD 1 ORDHDR",
				"segment TYP=0430+NEW-ORDERS'", "end transaction MTR 3", "end interchange END" }, owner.Events);
		}

		[Fact]
		public async Task VdaDocumentIsRead() {
			Owner owner = new Owner();
			Jwt reader = new Jwt(owner, new object());
			// The VDA envelope is implied: the file path opens it before the records are read.
			string path = Path.GetTempFileName();
			File.WriteAllText(path, VdaDoc);
			reader.D(path);
			await reader.Bm();
			await reader.Bc();
			// The implied envelope opens as IXS with no control number and closes as IXE. The
			// transaction carries control number 00002 and code 511, both taken from the first
			// record.
			Assert.Equal("interchange IXS ", owner.Events[0]);
			Assert.Contains("transaction TXS 00002 511", owner.Events);
			Assert.Equal(3, owner.Events.FindAll(e => e.StartsWith("segment ", StringComparison.Ordinal)).Count);
			// Substring(130, 128) is the 512 record without its CRLF, so its segment event must
			// hold the full record.
			Assert.Contains(owner.Events, e => e.StartsWith("segment ", StringComparison.Ordinal) && e.Contains(VdaDoc.Substring(130, 128)));
			Assert.Equal("end interchange IXE", owner.Events[owner.Events.Count - 1]);
		}

		[Fact]
		public async Task TradacomsDocumentWithWrongCountIsInvalid() {
			Owner owner = new Owner();
			Jww validator = new Jww(owner, new object());
			// MTR now claims 4 while MHD, TYP and MTR make 3; counting STX as segment 1, MTR is
			// segment 4.
			validator.j(TradacomsDoc.Replace("MTR=3", "MTR=4"));
			await validator.S();
			await validator.Bc();
			Assert.Contains("invalid 4 MTR: MTR01 has an invalid total count number. Actual count was 3", owner.Events);
			// Besides the event, exactly one error is kept.
			Assert.Equal(1, validator.n().Count);
		}

		[Fact]
		public async Task EdifactDocumentWithWrongCountIsInvalid() {
			Owner owner = new Owner();
			Jeh validator = new Jeh(owner, new object());
			// UNT+4 is set against an actual count of 3. With UNB as segment 1, UNT is segment 4,
			// so the UNA header is not counted.
			validator.j(EdifactDoc.Replace("UNT+3", "UNT+4"));
			await validator.S();
			await validator.Bc();
			Assert.Contains("invalid 4 UNT: UNT01 has an invalid total count number. Actual count was 3", owner.Events);
			Assert.Equal(1, validator.n().Count);
			// The kept error is cast to Jwg and must name UNT.
			Assert.Equal("UNT", ((Jwg)validator.n()[0]).E());
		}

		[Fact]
		public async Task VdaDocumentWithoutARequiredRecordIsInvalid() {
			Owner owner = new Owner();
			JwL validator = new JwL(owner, new object());
			// A SEF schema of the message: records 511, 512 and 519, each required once.
			string schema = Path.GetTempFileName();
			// The .SETS line lists 511, 512 and 519, each mandatory, and each segment holds one
			// alphanumeric element of 1 to 125 characters.
			File.WriteAllText(schema, ".INI\r\nVDA4905,,01,X,,Delivery schedule\r\n.SETS\r\n511=[511,M][512,M][519,M]\r\n" +
				".SEGS\r\n511=[5111,M]\r\n512=[5121,M]\r\n519=[5191,M]\r\n.ELMS\r\n5111=AN,1,125\r\n5121=AN,1,125\r\n5191=AN,1,125\r\n");
			await validator.If(schema);
			// Remove(130, 130) drops the whole 512 record with its CRLF, leaving 511 and 519.
			validator.j(VdaDoc.Remove(130, 130));
			await validator.S();
			await validator.Bc();
			// With a schema supplied up front, no schema request is expected.
			Assert.DoesNotContain(owner.Events, e => e.StartsWith("schema ", StringComparison.Ordinal));
			// The missing 512 is reported at record 519, the place where it was expected.
			Assert.Contains("invalid 4 519: The segment 512 with tag 512 is required, but was not found.(Error processing segment: 519)", owner.Events);
			Assert.Equal(1, validator.n().Count);
		}

		[Fact]
		public async Task TradacomsDocumentIsWritten() {
			Jwd writer = new Jwd(new Owner(), new object());
			await writer.vl("");
			await AsyncFormatEngineTests.Composite(writer, "ANA", "1");
			await AsyncFormatEngineTests.Composite(writer, "5000000000000", "SENDER");
			await AsyncFormatEngineTests.Composite(writer, "5010000000000", "RECEIVER");
			await AsyncFormatEngineTests.Composite(writer, "261213", "120000");
			await writer.vI("1");
			await writer.vO("ORDHDR");
			await writer.vI("1");
			await AsyncFormatEngineTests.Composite(writer, "ORDHDR", "9");
			await writer.vn("TYP");
			await writer.vI("0430");
			await writer.vI("NEW-ORDERS");
			// The expected text ends with MTR=3 and END=1, which this test never writes, so the
			// writer must add both trailers with their counts.
			await writer.wx();
			await writer.ww();
			Assert.Equal(TradacomsDoc, Encoding.ASCII.GetString(writer.k()));
		}

		[Fact]
		public async Task VdaDocumentIsWritten() {
			Jwi writer = new Jwi(new Owner(), new object());
			writer.D(3);
			await writer.vl("");
			await writer.vO("511");
			// Each record is split off at CRLF. Its first three characters go in as the tag and
			// the other 125 as a single value.
			foreach (string record in VdaDoc.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries)) {
				await writer.vn(record.Substring(0, 3));
				await writer.vI(record.Substring(3));
			}
			await writer.wx();
			await writer.ww();
			// The expected text includes the CRLF line ends, so they must be written too.
			Assert.Equal(VdaDoc, Encoding.ASCII.GetString(writer.k()));
		}

		[Fact]
		public async Task TradacomsDocumentIsTranslatedToXmlAndBack() {
			// result[0] is the XML, and result[1] is the document produced from that XML again.
			string[] result = await AsyncFormatEngineTests.RoundTrip(o => new JwM(o, new object()), 4, TradacomsDoc, new AsyncFormatEngineTests.Owner());
			Assert.Contains("<MHD02.1>ORDHDR</MHD02.1>", result[0]);
			Assert.Contains("<MTR01>3</MTR01>", result[0]);
			// Line breaks placed between segments are removed before comparing.
			Assert.Equal(TradacomsDoc, result[1].Replace("\r\n", ""));
		}

		[Fact]
		public async Task VdaDocumentIsTranslatedToXmlAndBack() {
			string[] result = await AsyncFormatEngineTests.RoundTrip(o => new Jwx(o, new object()), 5, VdaDoc, new AsyncFormatEngineTests.Owner());
			// The control number 00002 comes from the 511 record.
			Assert.Contains("<CtrlNum desc=\"Control Number\">00002</CtrlNum>", result[0]);
			Assert.Contains("<S512 type=\"Segment\" SegmentName=\"512\">", result[0]);
			// VDA output is compared unchanged, line ends included.
			Assert.Equal(VdaDoc, result[1]);
		}
	}
}
