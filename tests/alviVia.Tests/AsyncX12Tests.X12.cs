/*
 * Writes an X12 invoice interchange value by value and checks it against a fixed text, then reads,
 * translates and validates that text. The reader and validator report to an Owner that records
 * events as short strings, which are compared in order. The translator runs twice, EDI to XML and
 * then XML back to EDI, with the first result fed to the second.
 */
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async X12 engines as their components drive them: the writer (JwC) writes an interchange,
	/// the reader (JwK) reads it back, the translator (Jwh) turns it into XML and back, the validator
	/// (JwS) reports a wrong control number (declared in hjewm7q.cs).
	/// </summary>
	public partial class AsyncX12Tests {
		/// <summary>
		/// ISA fields are fixed-width and padded with spaces, the final ISA field &gt; is the
		/// component separator, and ~ ends each segment. SE*3 counts ST, BIG and SE.
		/// </summary>
		private const string X12Doc = "ISA*00*AUTHINFO01*00*SECINFO001*ZZ*SENDER         *ZZ*RECEIVER       *261213*1200*U*00401*000000001*0*T*>~" +
			"GS*IN*SENDER*RECEIVER*20261213*1200*1*X*004010~ST*810*0001~BIG*20261213*INV1~SE*3*0001~GE*1*1~IEA*1*000000001~";

		/// <summary>The owner of the reader (Jda), translator (Jdv), writer (Jdz) and validator (Jdr): records the events it is given.</summary>
		private sealed class Owner : Jda, Jdv, Jdz, Jdr {
			public readonly List<string> Events = new List<string>();
			public void FireError(int errorCode, string description) { Events.Add("error " + errorCode); }
			public void FireOutput(byte[] data) { }
			/// <summary>
			/// The two FireWarning overloads differ only by the element error code argument; both
			/// record just the message.
			/// </summary>
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, int elementPosition) { Events.Add("warning " + message); }
			public void FireWarning(int warnCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Events.Add("warning " + message); }
			public void FireValidationError(int errorCode, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition, int componentPosition, int repetition) { Events.Add("invalid " + segmentNumber + " " + segmentTag + ": " + message); }
			public void FireResolveSchema(string transactionCode, string standardVersion) { Events.Add("schema " + transactionCode + " " + standardVersion); }
			public void FireStartInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("interchange " + tag + " " + controlNumber); }
			public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) { Events.Add("group " + tag + " " + controlNumber); }
			public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) { Events.Add("transaction " + tag + " " + controlNumber + " " + code); }
			/// <summary>
			/// Loop events are ignored here, so they never appear in the compared lists.
			/// </summary>
			public void FireStartLoop(string name) { }
			public void FireEndLoop() { }
			public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end transaction " + tag + " " + count); }
			public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) { Events.Add("end group " + tag + " " + count); }
			public void FireEndInterchange(string tag, string controlNumber, string fullSegment) { Events.Add("end interchange " + tag); }
			public void FireSegment(string tag, string name, string loopName, string fullSegment) { Events.Add("segment " + fullSegment); }
		}

		[Fact]
		public async Task X12DocumentIsWrittenAndReadBack() {
			Owner owner = new Owner();
			JwC writer = new JwC(owner, new object());
			await writer.vl("00401");
			// These are the sixteen ISA values in order, padding spaces included.
			foreach (string v in new[] { "00", "AUTHINFO01", "00", "SECINFO001", "ZZ", "SENDER         ", "ZZ", "RECEIVER       ", "261213", "1200", "U", "00401", "000000001", "0", "T", ">" }) await writer.vI(v);
			await writer.wg();
			foreach (string v in new[] { "IN", "SENDER", "RECEIVER", "20261213", "1200", "1", "X", "004010" }) await writer.vI(v);
			await writer.vO("810");
			await writer.vI("810");
			await writer.vI("0001");
			await writer.vn("BIG");
			await writer.vI("20261213");
			await writer.vI("INV1");
			// SE, GE and IEA are never written by the test, so the expected text needs the writer
			// to add them with counts 3, 1 and 1.
			await writer.wx();
			await writer.ww();
			string text = Encoding.ASCII.GetString(writer.k());
			Assert.Equal(X12Doc, text);
			Owner readerOwner = new Owner();
			JwK reader = new JwK(readerOwner, new object());
			reader.j(text);
			await reader.Bm();
			await reader.Bc();
			// Error 1005 follows the schema request, since no schema is given in this test.
			Assert.Equal(new[] { "interchange ISA 000000001", "group GS 1", "schema 810 004010", "error 1005", "transaction ST 0001 810",
				"segment BIG*20261213*INV1~", "end transaction SE 3", "end group GE 1", "end interchange IEA" }, readerOwner.Events);
		}

		[Fact]
		public async Task X12DocumentIsTranslatedToXmlAndBack() {
			Owner owner = new Owner();
			Jwh toXml = new Jwh(owner, new object());
			toXml.B(3);
			toXml.aM(0);
			toXml.M(X12Doc);
			await toXml.ic();
			Assert.Contains("<ISA06 desc=\"Interchange Sender ID\">SENDER         </ISA06>", toXml.F());
			Assert.Contains("<BIG02>INV1</BIG02>", toXml.F());
			Jwh toEdi = new Jwh(owner, new object());
			// The second translator gets the two settings swapped relative to the first, and takes
			// the XML as its input.
			toEdi.B(0);
			toEdi.aM(3);
			toEdi.M(toXml.F());
			await toEdi.ic();
			// Line breaks between segments are dropped before comparing.
			Assert.Equal(X12Doc, toEdi.F().Replace("\r\n", ""));
		}

		[Fact]
		public async Task X12DocumentWithWrongGroupControlNumberIsInvalid() {
			Owner owner = new Owner();
			JwS validator = new JwS(owner, new object());
			// GE02 becomes 2 while GS06 is 1; counting ISA as segment 1, GE is segment 6.
			validator.j(X12Doc.Replace("GE*1*1", "GE*1*2"));
			await validator.S();
			await validator.Bc();
			Assert.Contains("invalid 6 GE: GE02 has an invalid control number. Expected value was: 1", owner.Events);
			Assert.Equal(1, validator.n().Count);
			// The single kept error is cast to Jwg and must name GE.
			Assert.Equal("GE", ((Jwg)validator.n()[0]).E());
		}
	}
}
