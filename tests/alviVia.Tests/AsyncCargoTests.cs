/*
 * Drives two engine classes end to end on a small Cargo-IMP style message, using a JSON schema
 * with a codes file beside it. Each call to SchemaFile writes both files into a new temporary
 * folder. Read and Translate fix the call order the tests depend on: the schema path is passed and
 * awaited first, then the text is passed, then the run is awaited. The tests check the values read
 * with their positions, a round trip through XML, values that break their validators, a stream
 * that fails partway and an unknown message type that triggers a schema request.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The async Cargo-IMP engines behind the public Cargoreader (JJx) and Cargotranslator (JJu),
	/// driven through the Task-based members their components call (the components stay behind the
	/// licence check). The schema is a tiny JSON file with codes.json beside it, written by the test.
	/// </summary>
	public class AsyncCargoTests {
		/// <summary>
		/// Both lines end in CRLF, and the ABC line holds two kind/pieces pairs, BX/12 and CT/7, so
		/// the schema's repeat is used once. Columns count from the start of each line, so the
		/// second pair's separator sits at column 9.
		/// </summary>
		private const string Doc = "TST/1\r\nABC/BX/12/CT/7\r\n";

		/// <summary>A TST message: the identifier line, and an ABC line whose kind/pieces pair repeats up to three times.</summary>
		private const string Schema = @"{ ""TST"": { ""description"": ""Test Message"", ""elements"": [
  { ""name"": ""TST"", ""description"": ""Message Identifier"", ""elements"": [
    { ""name"": ""TST.1"", ""description"": ""Message Type"", ""tag"": ""TST"" },
    { ""name"": ""TST.2"", ""tag"": ""/"" },
    { ""name"": ""TST.3"", ""description"": ""Version"", ""format"": ""n[1...3]"" },
    { ""name"": ""TST.4"", ""tag"": ""\r\n"" } ] },
  { ""name"": ""ABC"", ""description"": ""Goods"", ""elements"": [
    { ""name"": ""ABC.1"", ""description"": ""Line Tag"", ""tag"": ""ABC"" },
    { ""name"": ""ABC.2"", ""tag"": ""/"" },
    { ""name"": ""ABC.3"", ""description"": ""Kind"", ""format"": ""a[1...3]"", ""validator"": ""codes#Kind"" },
    { ""name"": ""ABC.4"", ""tag"": ""/"" },
    { ""name"": ""ABC.5"", ""description"": ""Pieces"", ""format"": ""n[1...4]"", ""validator"": ""1-500"", ""repeat"": ""ABC.2[...3]"" },
    { ""name"": ""ABC.6"", ""tag"": ""\r\n"" } ] } ] } }";

		/// <summary>
		/// This is written as codes.json next to the schema, and ABC.3's validator codes#Kind looks
		/// values up in it. BX and CT are read with their descriptions, as in BX(Box), while ZZ in
		/// the rule test is reported invalid.
		/// </summary>
		private const string Codes = @"{ ""Kind"": { ""BX"": ""Box"", ""CT"": ""Carton"" } }";

		/// <summary>The owner of the engines (Jdh, JdS): records the events it is given.</summary>
		private sealed class Owner : JdS {
			/// <summary>
			/// The reads and their assertions share this list. The unknown-message test expects it
			/// to hold exactly one entry, the schema request.
			/// </summary>
			public readonly List<string> Events = new List<string>();
			public void FireError(int errorCode, string description) { Events.Add("error " + errorCode); }
			public void FireResolveSchema(string transactionCode, string standardVersion) { Events.Add("schema " + transactionCode + " " + standardVersion); }
		}

		private static string SchemaFile() {
			// A GUID keeps each call's folder apart, so every schema file has its own codes.json
			// beside it.
			string folder = Path.Combine(Path.GetTempPath(), "cargo-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "codes.json"), Codes);
			string path = Path.Combine(folder, "TST.json");
			File.WriteAllText(path, Schema);
			return path;
		}

		/// <summary>
		/// The failure in the unknown-message test surfaces from this helper, at the schema step or
		/// the run, so callers can wrap the whole read in ThrowsAsync.
		/// </summary>
		private static async Task<JJx> Read(string doc, Owner owner) {
			JJx reader = new JJx(owner, new object());
			await reader.S(SchemaFile());
			reader.M(doc);
			await reader.j();
			return reader;
		}

		/// <summary>
		/// Each translation gets its own translator and owner. The round trip passes 2 and 0 one
		/// way, then 0 and 2 the other, and compares the string o returns after q completes.
		/// </summary>
		private static async Task<string> Translate(int from, int to, string input) {
			JJu translator = new JJu(new Owner(), new object());
			await translator.S(SchemaFile());
			translator.n(from);
			// S is overloaded here: the string overload takes the schema path and is awaited,
			// while this int overload is not.
			translator.S(to);
			translator.M(input);
			await translator.q();
			return translator.o();
		}

		[Fact]
		public async Task CargoMessageIsRead() {
			JJx reader = await Read(Doc, new Owner());
			Assert.Empty(reader.E());
			// Each entry is the element name, then (line, column), then the value. The repeated
			// pair lists ABC.2 to ABC.5 twice, at columns 3 to 7 and again at 9 to 13. CRLF tags
			// are printed as CRLF.
			Assert.Equal(new[] { "[TST.1](0, 0) TST", "[TST.2](0, 3) /", "[TST.3](0, 4) 1", "[TST.4](0, 5) CRLF",
				"[ABC.1](1, 0) ABC", "[ABC.2](1, 3) /", "[ABC.3](1, 4) BX(Box)", "[ABC.4](1, 6) /", "[ABC.5](1, 7) 12",
				"[ABC.2](1, 9) /", "[ABC.3](1, 10) CT(Carton)", "[ABC.4](1, 12) /", "[ABC.5](1, 13) 7", "[ABC.6](1, 14) CRLF" },
				reader.S().Cast<JJY>().Select(v => v.ToString()));
		}

		[Fact]
		public async Task CargoMessageIsTranslatedToXmlAndBack() {
			string xml = await Translate(2, 0, Doc);
			Assert.Contains("<Test_Message ID=\"TST\">", xml);
			Assert.Contains("<Kind ID=\"ABC.3\">CT</Kind>", xml);
			// ABC.2 is a bare separator tag and gets no XML element. The description Test Message
			// gives the root element Test_Message. The last assertion requires the XML to convert
			// back to exactly Doc.
			Assert.DoesNotContain("ID=\"ABC.2\"", xml);
			Assert.Equal(Doc, await Translate(0, 2, xml));
		}

		// ---- the rules the reader rests on ----

		[Fact]
		public async Task ValuesThatBreakTheirRulesAreReported() {
			JJx reader = await Read("TST/1\r\nABC/ZZ/900\r\n", new Owner());
			Assert.Equal(new[] { "1 4 [ABC.3] Invalid value \"ZZ\", validator=\"codes#Kind\".", "1 7 [ABC.5] Invalid value \"900\", validator=\"1-500\"." },
				reader.E().Cast<JJt>().Select(e => e.Y() + " " + e.M() + " " + e.j()));
		}

		[Fact]
		public async Task InputThatFailsPartwayIsReportedNotTakenAsTheEnd() {
			JJx reader = new JJx(new Owner(), new object());
			await reader.S(SchemaFile());
			// The read must throw with the lost-connection message, not finish quietly as though
			// the input had simply ended.
			await reader.k(new JaJ(new CargoTests.FailingStream(Doc)));
			Assert.Contains("The connection was lost.", (await Assert.ThrowsAsync<Jqo>(() => reader.j())).Message);
		}

		[Fact]
		public async Task UnknownMessageAsksTheOwnerForItsSchemaWithTheVersion() {
			Owner owner = new Owner();
			// The leading blank line does not stop XYZ/2 from being recognised. The owner is asked
			// once for the XYZ schema with version 2, and the read then fails with 1001.
			Jqo error = await Assert.ThrowsAsync<Jqo>(() => Read("\r\nXYZ/2\r\nABC/BX/1\r\n", owner));
			Assert.Equal(1001, error.n());
			Assert.Equal(new[] { "schema XYZ 2" }, owner.Events);
		}
	}
}
