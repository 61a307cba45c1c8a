/*
 * Unit tests that each build one engine object, feed it fixed input and assert the exact output,
 * with no state shared between tests. Streaming cases split the input into chunks to check that
 * state held between calls gives the same result as a single call. Text and bytes go through
 * ISO-8859-1, so each character below 256 maps to exactly one byte and control bytes such as ESC
 * and BEL survive unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the async engine's core classes, driven through the first commit's
	/// engine code that runs on them: terminal escape stripping, quoted-printable decoding, FTP
	/// listing parsing, OFTP temporary files, the push stream and configuration settings.
	/// </summary>
	public class AsyncCoreTests {
		private static byte[] Bytes(string text) {
			return Encoding.GetEncoding(28591).GetBytes(text);
		}

		private static string Text(byte[] data) {
			return Encoding.GetEncoding(28591).GetString(data);
		}

		[Fact]
		public void TerminalDataStripsEscapeSequencesAcrossChunks() {
			TerminalData terminal = new TerminalData();
			// A sequence cut by the chunk end keeps building; text before it is kept.
			Assert.Equal("ab", Text(terminal.Strip(Bytes("ab\u001b[1;3"))));
			// Its end ('m') drops it; a title sequence runs to BEL despite the 'm' inside it.
			Assert.Equal("cdef", Text(terminal.Strip(Bytes("1mcd\u001b]0;my title\u0007ef"))));
		}

		[Fact]
		public void QuotedPrintableDecoderHoldsBackPartialEscapes() {
			JSg decoder = new JSg();
			// Traced: =3D becomes '=', the soft line break =\r\n disappears, and the trailing =4
			// is held back because its second hex digit has not arrived yet, giving a=bc x.
			byte[] first = Bytes("a=3Db=\r\nc x=4");
			Assert.Equal("a=bc x", Text(decoder.E(first, 0, first.Length)));
			// The held =4 joins this chunk's 1 into =41, which is 'A', so the output is Ay.
			byte[] second = Bytes("1y");
			Assert.Equal("Ay", Text(decoder.E(second, 0, second.Length)));
		}

		[Fact]
		public void EngineErrorCodeReachesThePublicException() {
			JSg decoder = new JSg();
			byte[] bad = Bytes("=ZZ");
			Jqo error = Assert.Throws<Jqo>(() => decoder.E(bad, 0, bad.Length));
			Assert.Equal(1, error.n());
			// Wrapping keeps an engine exception's code, while a non-engine exception such as
			// IOException is expected to come out as -1.
			Assert.Equal(1, new Jqo(error).n());
			Assert.Equal(-1, new Jqo(new IOException("disk")).n());
			nsoftware.async.IPWorksEDI.IPWorksEDIException shown = new nsoftware.async.IPWorksEDI.IPWorksEDIException(error);
			Assert.Equal(1, shown.Code);
			Assert.Equal("Protocol error.", shown.Message);
		}

		[Fact]
		public void DirectoryParserReadsFieldsInKeyOrder() {
			// Each key word names one whitespace-separated column, and the two filetime columns,
			// Jan and 05, are expected back joined by a single space.
			hM parser = new hM("filename;filesize filetime filetime");
			parser.R("report.txt  2048 Jan 05");
			Assert.Equal("report.txt", parser.j());
			Assert.Equal(2048L, parser.n());
			Assert.Equal("Jan 05", parser.C());
		}

		[Fact]
		public void OftpTempFileIsNamedInTheGivenDirectoryAndLeftFree() {
			string dir = Path.Combine(Path.GetTempPath(), "a7-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				// The path is the given name joined to the directory, and the directory is
				// expected to stay empty afterwards, so no file is created.
				string path = OftpUtil.CreateTempFile(dir, "in.dat", null);
				Assert.Equal(Path.Combine(dir, "in.dat"), path);
				Assert.Empty(Directory.GetFileSystemEntries(dir));
			} finally {
				Directory.Delete(dir, true);
			}
		}

		private sealed class Collector : JiN {
			public readonly List<string> Calls = new List<string>();
			/// <summary>
			/// Calls through lf get a prefix, so the asserted list, which has none, expects every
			/// hand-off to go through lJ.
			/// </summary>
			public void lf(JoP item) { Calls.Add("lf:" + item.F()); }
			public void lJ(JoP item) { Calls.Add(item.F()); }
		}

		[Fact]
		public void PushStreamHandsWrittenBytesOnAndEndsWithAnEmptyCall() {
			Collector target = new Collector();
			JaJ stream = new Jiq(target);
			stream.Al(Bytes("hello "), 0, 6).GetAwaiter().GetResult();
			stream.Wr(Bytes("world"));
			stream.QN();
			Assert.Equal(new[] { "hello world", "" }, target.Calls.ToArray());
		}

		[Fact]
		public void ConfigSettingSplitsNameIndexAndValue() {
			// The name is expected to match ignoring case and the value to lose its surrounding
			// spaces; conn-1 is not numeric while the 2 in Files[2] is, and the two answer the
			// index check differently.
			Jqu write = new Jqu("TempPath[conn-1]= /tmp/in ");
			Assert.True(write.mQ("temppath"));
			Assert.False(write.mx());
			Assert.Equal("conn-1", write.mr());
			Assert.Equal("/tmp/in", write.mp());
			Assert.True(new Jqu("DeleteOnError=True").mh());
			Assert.Equal(2, new Jqu("Files[2]").mG());
			Assert.True(new Jqu("Files[2]").mx());
			Assert.Throws<Jqo>(() => new Jqu("FollowRedirects=often").mZ());
		}

		[Fact]
		public void SchemaElementTreeIsWalkedByLocalNamePaths() {
			Joi attributes = new Joi();
			attributes.Add(JPi.X("name", "ISA"));
			attributes.Add(JPi.P("maxOccurs", 1));
			oJ root = JPi.n("seg", attributes, "");
			oJ type = JPi.n("complexType", new Joi(), "");
			oJ first = JPi.n("sequence", new Joi(), "a");
			oJ second = JPi.n("element", new Joi(), "b");
			root.q(type);
			type.q(first);
			// The null child is expected to be ignored, so the count and sibling links asserted
			// below see only the two real children.
			type.q(null);
			type.q(second);
			Assert.Same(first, root.V("complexType/sequence"));
			Assert.Null(root.V("complexType/choice"));
			Assert.Same(second, first.fk());
			Assert.Null(second.fk());
			Assert.Equal(2, type.fJ());
			Assert.Equal("1", root.B("maxOccurs"));
			Assert.Null(root.B("minOccurs"));
		}
	}
}
