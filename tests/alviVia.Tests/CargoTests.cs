/*
 * Drives the Cargo-IMP writer, validator and translator engines over a small FSU schema and a code
 * list written to a fresh temporary folder. Each test gives an engine the schema path and feeds it
 * values, message text or a stream. It then runs the engine and checks the text produced or the
 * single error returned. An Owner collects what the engines fire, and some tests expect it to end
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// The sync Cargo-IMP engines behind the public writer (Bwr), validator (Bwa) and translator
	/// (Bwo), driven as their components drive them, over a small status-update schema the tests
	/// write with its code lists beside it.
	/// </summary>
	public class CargoTests : IDisposable {
		/// <summary>
		/// Elements with a tag are fixed text that the writer emits and the XML leaves out, and the
		/// other elements carry values in their format. DIM begins with a "/" tag rather than a
		/// name, so any line starting with "/" looks like its start.
		/// </summary>
		private const string Schema = @"{ ""FSU"": { ""description"": ""Freight Status Update"", ""elements"": [
  { ""name"": ""FSU"", ""description"": ""Standard Message Identification"", ""elements"": [
    { ""name"": ""FSU.1"", ""description"": ""Standard Message Identifier"", ""tag"": ""FSU"" },
    { ""name"": ""FSU.2"", ""tag"": ""/"" },
    { ""name"": ""FSU.3"", ""description"": ""Message Type Version Number"", ""format"": ""n[1...3]"" },
    { ""name"": ""FSU.4"", ""tag"": ""\r\n"" } ] },
  { ""name"": ""AWB"", ""description"": ""Consignment Detail"", ""elements"": [
    { ""name"": ""AWB.1"", ""description"": ""Airline Prefix"", ""format"": ""nnn"" },
    { ""name"": ""AWB.2"", ""tag"": ""-"" },
    { ""name"": ""AWB.3"", ""description"": ""AWB Serial Number"", ""format"": ""n[8]"" },
    { ""name"": ""AWB.4"", ""description"": ""Airport of Origin"", ""format"": ""aaa"" },
    { ""name"": ""AWB.5"", ""description"": ""Airport of Destination"", ""format"": ""aaa"" },
    { ""name"": ""AWB.6"", ""tag"": ""/"" },
    { ""name"": ""AWB.7"", ""description"": ""Weight Code"", ""format"": ""a"", ""validator"": ""codes#WeightCode"" },
    { ""name"": ""AWB.8"", ""description"": ""Weight"", ""format"": ""n[...7]p"" },
    { ""name"": ""AWB.9"", ""tag"": ""\r\n"" } ] },
  { ""name"": ""OSI"", ""description"": ""Other Service Information"", ""optional"": true, ""elements"": [
    { ""name"": ""OSI.1"", ""description"": ""Line Identifier"", ""tag"": ""OSI"" },
    { ""name"": ""OSI.2"", ""tag"": ""/"" },
    { ""name"": ""OSI.3"", ""description"": ""Information"", ""format"": ""t[1...65]"" },
    { ""name"": ""OSI.4"", ""tag"": ""\r\n"" } ] },
  { ""name"": ""DIM"", ""description"": ""Dimensions"", ""optional"": true, ""elements"": [
    { ""name"": ""DIM.1"", ""tag"": ""/"" },
    { ""name"": ""DIM.2"", ""description"": ""Pieces"", ""format"": ""n[1...3]"" },
    { ""name"": ""DIM.3"", ""tag"": ""\r\n"" } ] } ] } }";
		private const string Codes = @"{ ""WeightCode"": { ""K"": ""Kilogram"", ""L"": ""Pound"" } }";
		/// <summary>
		/// Traced through the schema, "FSU", "/", "16" and CRLF make 8 characters, and "020", "-",
		/// "12345675", "LAX", "JFK", "/", "K", "100.5" and CRLF make 27, for 35 in all.
		/// </summary>
		private const string Message = "FSU/16\r\n020-12345675LAXJFK/K100.5\r\n";

		/// <summary>The owner of every engine: records the events it is given.</summary>
		private sealed class Owner : BLo, BLq, BLY, BLf {
			public readonly List<string> Events = new List<string>();
			public readonly StringBuilder Output = new StringBuilder();
			public void FireError(int errorCode, string description) { Events.Add("error " + errorCode); }
			public void FireOutput(byte[] outputData) { Output.Append(Encoding.ASCII.GetString(outputData)); }
			public void FireResolveSchema(string messageIdentifier, string version) { Events.Add("schema " + messageIdentifier + " " + version); }
		}

		/// <summary>
		/// xUnit builds a new instance for each test, so every test gets its own folder, which
		/// Dispose removes again.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "cargo" + Guid.NewGuid().ToString("N"));
		private readonly string schemaFile;

		public CargoTests() {
			Directory.CreateDirectory(folder);
			schemaFile = Path.Combine(folder, "FSU.json");
			File.WriteAllText(schemaFile, Schema);
			// The code list is named codes.json and sits beside the schema, under the name that
			// the codes#WeightCode validator of AWB.7 starts with.
			File.WriteAllText(Path.Combine(folder, "codes.json"), Codes);
		}

		public void Dispose() {
			Directory.Delete(folder, true);
		}

		[Fact]
		public void MessageIsWritten() {
			Owner owner = new Owner();
			Bwr writer = new Bwr(owner, new object());
			writer.D(schemaFile);
			// Values are given in schema order and tag elements are never set, since skipping a
			// required value is refused, as WriterRefusesToLeaveOutARequiredValue shows.
			foreach (string[] v in new[] { new[] { "FSU.1", "FSU" }, new[] { "FSU.3", "16" }, new[] { "AWB.1", "020" }, new[] { "AWB.3", "12345675" },
				new[] { "AWB.4", "LAX" }, new[] { "AWB.5", "JFK" }, new[] { "AWB.7", "K" }, new[] { "AWB.8", "100.5" } }) writer.B(v[0], v[1]);
			writer.Jb();
			// The separators and line ends come from the schema; the optional OSI and DIM lines are left out.
			Assert.Equal(Message, writer.Js());
			Assert.Equal(Message, owner.Output.ToString());
			Assert.Empty(owner.Events);
		}

		[Fact]
		public void MessageWithUnknownCodeIsInvalid() {
			Owner owner = new Owner();
			Bwa validator = new Bwa(owner, new object());
			validator.D(schemaFile);
			validator.u(Message.Replace("/K100", "/X100"));
			validator.t();
			BwN error = (BwN)Assert.Single(validator.w());
			Assert.Equal("[AWB.7] Invalid value \"X\", validator=\"codes#WeightCode\".", error.yfr);
			Assert.Equal(1, error.I);
		}

		[Fact]
		public void WriterRefusesToLeaveOutARequiredValue() {
			Bwr writer = new Bwr(new Owner(), new object());
			writer.D(schemaFile);
			writer.B("FSU.1", "FSU");
			writer.B("FSU.3", "16");
			// AWB.1 is required and was not set before AWB.3, so the writer throws with code 1006
			// and names the element that was skipped.
			ewr error = Assert.Throws<ewr>(() => writer.B("AWB.3", "12345675"));
			Assert.Equal(1006, error.E());
			Assert.Equal("The element \"AWB.1\" is missing.", error.Message);
		}

		[Fact]
		public void RewoundLineIsNotCountedInThePosition() {
			// The optional DIM line is read up to its "/" and given up: the data left starts where it did.
			Bwa validator = new Bwa(new Owner(), new object());
			validator.D(schemaFile);
			// The extra "/AB" line opens like a DIM line and is given up, so the error's expected
			// third number is Message.Length, 35, which is the end of the AWB line and not a point
			// past the "/".
			validator.u(Message + "/AB\r\n");
			validator.t();
			BwN error = (BwN)Assert.Single(validator.w());
			Assert.Equal("Extra data can not be parsed.", error.yfr);
			Assert.Equal(new[] { 2, 0, Message.Length }, new[] { error.I, error.U, error.b });
		}

		/// <summary>A stream that gives its text, then fails as a lost connection does.</summary>
		internal sealed class FailingStream : MemoryStream {
			public FailingStream(string text) : base(Encoding.ASCII.GetBytes(text)) { }
			public override int Read(byte[] buffer, int offset, int count) {
				int read = base.Read(buffer, offset, count);
				// Where the base Read returns 0 at the end of the text, this throws instead, so
				// the validator meets a failure rather than a normal end and must surface the
				// failure's message in an ewr.
				if (read == 0) throw new IOException("The connection was lost.");
				return read;
			}
		}

		[Fact]
		public void InputThatFailsPartwayIsReportedNotTakenAsTheEnd() {
			Bwa validator = new Bwa(new Owner(), new object());
			validator.D(schemaFile);
			validator.o(new BSi(new FailingStream(Message)));
			Assert.Contains("The connection was lost.", Assert.Throws<ewr>(() => validator.t()).Message);
		}

		[Fact]
		public void MessageIsTranslatedToXmlAndBack() {
			Owner owner = new Owner();
			Bwo toXml = new Bwo(owner, new object());
			toXml.D(schemaFile);
			toXml.E(2);
			toXml.H(0);
			toXml.u(Message);
			toXml.B();
			string xml = toXml.Js();
			// XML element names come from the description with spaces replaced by underscores, and
			// the element name goes in the ID attribute. The tag AWB.2 gets no element, yet the
			// back translation restores "-" from the schema.
			Assert.Contains("<Airline_Prefix ID=\"AWB.1\">020</Airline_Prefix>", xml);
			Assert.DoesNotContain("ID=\"AWB.2\"", xml);
			Bwo toCargo = new Bwo(owner, new object());
			toCargo.D(schemaFile);
			// The second translator takes the first one's two settings in swapped order, which
			// turns the XML back into Cargo-IMP text.
			toCargo.E(0);
			toCargo.H(2);
			toCargo.u(xml);
			toCargo.B();
			Assert.Equal(Message, toCargo.Js());
			Assert.Empty(toXml.g());
			Assert.Empty(owner.Events);
		}
	}
}
