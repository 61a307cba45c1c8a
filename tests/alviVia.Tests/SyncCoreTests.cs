using System;
using System.Collections;
using System.IO;
using System.Text;
using alviVia;
using nsoftware.IPWorksEDI;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the sync engine's core classes (issue 7), driven through the first commit's engine
	/// code that runs on them: EDI format strings (string helpers, list, error codes), the stream
	/// base under line-ending filters, the byte buffer under the PEM and base64 decoders, the
	/// header multimap, message files and unique names, and the configuration/error core.
	/// </summary>
	public class SyncCoreTests {
		private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

		private static string ReadAll(BSi stream) {
			StringBuilder text = new StringBuilder();
			byte[] buffer = new byte[3];
			int count;
			while ((count = stream.TJ(buffer)) > 0) text.Append(Latin1.GetString(buffer, 0, count));
			return text.ToString();
		}

		[Fact]
		public void EdiFormatStringsSplitRangesAndAlternatives() {
			BwC range = BwC.E("n[2...4]");
			Assert.Equal(2, range.I);
			Assert.Equal(4, range.U);
			Assert.Equal("123", range.X("123x"));
			BwC padded = BwC.E("n[...5]p");
			Assert.Equal('p', padded.s);
			Assert.Equal(1, padded.I);
			BwC either = BwC.E("a[1...3]|NA");
			Assert.Single(either.W);
			Assert.False(either.k());
			// An empty bound is kept as a field, so it fails to parse and gives error 1000.
			ewr error = Assert.Throws<ewr>(() => BwC.E("n[2...]"));
			Assert.Equal(1000, error.E());
			Assert.Equal("Invalid format string \"n[2...]\".", error.P());
		}

		[Fact]
		public void StreamBaseEndsWithMinusOneUnderFilters() {
			// Btu reads byte by byte through the base's vW; the base's block read chains to it.
			Btu crlf = new Btu(new BSi(new MemoryStream(Latin1.GetBytes("a\rb\nc\r\nd"))));
			Assert.Equal("a\r\nb\r\nc\r\nd", ReadAll(crlf));
			Assert.Equal(-1, crlf.vW());
			// eoY fills from the base's Af, which gives -1 (not 0) at the end.
			eoY buffered = new eoY(new BSi(new MemoryStream(Latin1.GetBytes("x\ny"))), true);
			buffered.k(Latin1.GetBytes(">"));
			Assert.Equal(">x\r\ny", ReadAll(buffered));
			Assert.Equal(-1, buffered.TJ(new byte[4]));
		}

		[Fact]
		public void ByteBufferHoldsSplitMarkersAndPartialGroups() {
			eaP pem = new eaP();
			byte[] first = Latin1.GetBytes("-----BEGIN ");
			Assert.True(pem.B(first, 0, first.Length));
			Assert.False(pem.rd());
			byte[] second = Latin1.GetBytes("CMS-----QUJD-----END CMS-----\r\n");
			Assert.True(pem.B(second, 0, second.Length));
			Assert.True(pem.rd());
			Assert.Equal("QUJD", Latin1.GetString(pem.rO(), pem.rv(), pem.rU()));
			byte[] junk = Latin1.GetBytes("x");
			Assert.Equal(10000, Assert.Throws<ewr>(() => pem.B(junk, 0, 1)).E());

			eoz base64 = new eoz();
			byte[] part1 = Latin1.GetBytes("aGVsb");
			byte[] part2 = Latin1.GetBytes("G8=\r\n");
			Assert.Equal("hel", Latin1.GetString(base64.a(part1, 0, part1.Length)));
			Assert.Equal("lo", Latin1.GetString(base64.a(part2, 0, part2.Length)));
		}

		[Fact]
		public void HeaderMultimapKeepsOrderAndResets() {
			BtC headers = new BtC();
			headers.E("Content-Type", "text/plain");
			headers.E("X-Id", "1");
			headers.E("content-type", "text/html");
			Assert.Equal(new object[] { "content-type", "x-id" }, headers.P().ToArray());
			Assert.Equal("text/plain", headers.n("CONTENT-TYPE"));
			Assert.Equal(2, headers.F("Content-Type").Count);
			headers.k();
			Assert.Empty(headers.P());
			Assert.Null(headers.n("x-id"));
		}

		[Fact]
		public void MessageFilesAndUniqueNames() {
			string dir = Path.Combine(Path.GetTempPath(), "s7-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				string path = Path.Combine(dir, "msg.txt");
				BLw.k("Subject: hi", Latin1.GetBytes("abc"), path);
				Assert.Equal("Subject: hi\r\nContent-Length: 3\r\n\r\nabc", Latin1.GetString(File.ReadAllBytes(path)));
				// A write that cannot open its file surfaces as an engine error that keeps the cause.
				ewr failed = Assert.Throws<ewr>(() => BLw.k("", new byte[0], Path.Combine(dir, "no", "such.txt")));
				Assert.IsAssignableFrom<IOException>(failed.InnerException);
				IPWorksEDIException shown = new IPWorksEDIException(failed);
				Assert.Equal(failed.E(), shown.Code);
				Assert.Equal(failed.P(), shown.Message);
				ewr wrapped = Assert.Throws<ewr>(() => BLw.ng(new IOException("disk full")));
				Assert.Equal(1000, new IPWorksEDIException(wrapped).Code);
				Assert.Equal("outer: disk full: disk full", ewr.M(new ewr(wrapped, 5, "outer"), true));
			} finally {
				Directory.Delete(dir, true);
			}
			Hashtable counters = new Hashtable();
			Assert.Equal("seg", BLw.w(counters, "seg", false));
			Assert.Equal("seg_2", BLw.w(counters, "seg", false));
			Assert.Equal("loop1", BLw.w(counters, "loop", true));
			Assert.Equal("loop2", BLw.w(counters, "loop", true));
			Assert.True(BLw.P("AbC", "aBc"));
		}

		private sealed class Receiver : BPY {
			public Receiver() : base(new object()) { }
			public override void Qc(string name, string value, string[] values) { }
		}

		[Fact]
		public void EngineCoreAppliesSettingsAndRaisesHandlerErrors() {
			Receiver engine = new Receiver();
			try {
				Assert.Equal("", engine.TO("UseFIPSCompliantAPI=true"));
				Assert.True(ewY.vdr);
				Assert.Equal("True", engine.TO("UseFIPSCompliantAPI"));
			} finally {
				engine.TO("UseFIPSCompliantAPI=false");
			}
			Assert.Equal(0, Assert.Throws<ewr>(() => engine.TO("UseFIPSCompliantAPI=maybe")).E());
			// An event handler's error waits until the engine checks for it, then is thrown once.
			engine.i();
			engine.TT(new InvalidOperationException("handler failed"));
			ewr pending = Assert.Throws<ewr>(() => engine.i());
			Assert.Equal(-1, pending.E());
			Assert.Equal("handler failed", pending.P());
			engine.i();
		}
		[Fact]
		public void ByteStringAndTextHelpersKeepEngineConventions() {
			// No compiled engine file drives edM yet; these are the rules its callers rely on.
			edM text = new edM();
			text.E("<id@host>");
			Assert.True(text.aS("<") && text.ax(">"));
			text.aN(1);
			text.al(text.n() - 1);
			Assert.Equal("id@host", text.j());
			text.M(":");
			text.S(7);
			text.B("/%s=%02X", "k", 10);
			Assert.Equal("id@host:7/k=0A", text.j());
			text.E("\u00e9\u00ff");
			Assert.Equal(new byte[] { 0xE9, 0xFF }, text.Y());
			Assert.True(text.ap(new byte[] { 0xE9, 0xFF }));
			text.E("AQID");
			text.S();
			Assert.Equal(new byte[] { 1, 2, 3 }, text.Y());
			Assert.Equal("0a1b", ewa.Br(ewa.j(8, new byte[] { 10, 27 })));
			Assert.Equal(new byte[] { 10, 27 }, ewa.w(8, ewa.BU("0A1b")));
			Assert.Equal("bc", ewa.Bl("abcd", 1, 3));
			Assert.Equal(new[] { "a", "", "b" }, ewa.M("a, ,b", ",", true, true));
			Assert.Equal(new[] { "a", "b" }, ewa.M("a, ,b", ",", false, true));
			byte[] number = new byte[3];
			ewa.cn(0x010203, number, 0, 3);
			Assert.Equal(0x010203, ewa.F(number, 0, 3));
		}
		[Fact]
		public void XmlParserKeepsOffsetsNamespacesAndPieces() {
			// The signing code replaces an element's content by its offsets (C/n), copies whole
			// elements by theirs (X/w), and reads the root's prefix and namespace (u/t).
			string xml = "<s:Envelope xmlns:s=\"urn:e\"><s:Body a='1'>x &amp; <![CDATA[<y>]]></s:Body><s:Body/></s:Envelope>";
			eix parser = new eix(null, new object());
			parser.vd(xml.Substring(0, 20));
			Assert.Null(parser.Gc("/Envelope/Body"));
			parser.vd(xml.Substring(20));
			eig body = parser.Gc("/Envelope/Body");
			Assert.Equal("x & <y>", body.fr());
			Assert.Equal("x &amp; <![CDATA[<y>]]>", parser.Y(body.C(), body.n()));
			Assert.Equal("<s:Body/>", parser.Y(parser.Gc("/Envelope/[2]").X(), parser.Gc("/Envelope/[2]").w()));
			Assert.True(parser.Gx("/Envelope/Body[@a='1']"));
			Assert.False(parser.Gx("/Envelope/Body[3]"));
			parser.Gz("/Envelope");
			Assert.Equal("s", parser.hU());
			Assert.Equal("urn:e", parser.hj().t());
			Assert.Equal(2, parser.hT());
			Assert.Equal("urn:e", ((eit)parser.hv()[0]).Y());
		}
	}
}
