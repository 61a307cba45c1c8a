using System;
using System.Collections;
using System.IO;
using System.Text;
using alviVia;
using nsoftware.IPWorksEDI;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the sync engine's core classes, driven through the first commit's engine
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
		public void DisposingAConnectionEngineClosesItsConnection() {
			// A component disposes its engine through the core's Dispose, which must reach the
			// connection's teardown (exd.Te overrides ewY.Te): the peer then reads the end of the stream.
			System.Net.Sockets.TcpListener listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
			listener.Start();
			try {
				SyncMllpClientEngine client = new SyncMllpClientEngine(null, new object());
				client.Os("127.0.0.1");
				client.Ur(((System.Net.IPEndPoint)listener.LocalEndpoint).Port);
				client.OW(true);
				using (System.Net.Sockets.TcpClient peer = listener.AcceptTcpClient()) {
					peer.ReceiveTimeout = 5000;
					((ewY)client).Dispose();
					Assert.False(client.vJ());
					Assert.Equal(0, peer.GetStream().Read(new byte[1], 0, 1));
				}
			} finally {
				listener.Stop();
			}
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

		[Fact]
		public void RnifDeliveryHeaderRoundTripsThroughTheXmlParser() {
			// BdB writes the header (prolog, DOCTYPE) and reads it back by absolute and relative
			// paths ("..", "FreeFormText/"), so eix's tree, cursor and text carry the whole job.
			BdB header = new BdB(new object());
			header.P("20261213T120000.000Z");
			header.j("123456789");
			header.R("Plant & Dock");
			header.n("987654321");
			header.a("track-1");
			header.B(true);
			BdB read = new BdB(new object());
			read.S(header.n(), false);
			Assert.Equal("20261213T120000.000Z", read.Y());
			Assert.Equal("123456789", read.w());
			Assert.Equal("Plant & Dock", read.t());
			Assert.Equal("987654321", read.u());
			Assert.Equal("", read.H());
			Assert.Equal("track-1", read.i());
			Assert.True(read.k());
			// A required field that is missing gives 3007; a broken document is an XML error.
			string noTracking = header.n().Replace("<messageTrackingID>", "<other>").Replace("</messageTrackingID>", "</other>");
			Assert.Equal(3007, Assert.Throws<ewr>(() => new BdB(new object()).S(noTracking, false)).E());
			Assert.Throws<ewr>(() => new BdB(new object()).S("<DeliveryHeader><a></DeliveryHeader>", false));
		}

		private const string IsaHeader = "ISA*00*          *00*          *ZZ*SENDER         *ZZ*RECEIVER       *261213*1230*U*00401*000000001*0*T*>~";

		[Fact]
		public void X12InterchangeHeaderSetsDelimitersVersionAndChecksDateAndTime() {
			// The X12 rules (BKo) read the ISA's fixed layout: element separator, terminator, the
			// component separator from ISA16 and the version from ISA12; ISA09 is a YYMMDD date and
			// ISA10 an HHMM time.
			BKo x12 = new BKo();
			Bgd header = x12.Il(new BLB(), IsaHeader);
			x12.fA(header);
			Assert.Equal("00401", x12.JJ());
			Assert.Equal("000000001", x12.xZ(header));
			Assert.Equal('*', x12.B().t());
			Assert.Equal('>', x12.B().g());
			Assert.Equal('~', x12.B().V());
			Assert.Equal(1104, Assert.Throws<ewr>(() => x12.fA(new BKo().Il(new BLB(), IsaHeader.Replace("*1230*", "*2561*")))).E());
			Assert.Equal(1103, Assert.Throws<ewr>(() => x12.fA(new BKo().Il(new BLB(), IsaHeader.Replace("*261213*", "*261340*")))).E());
		}

		[Fact]
		public void SefSchemaBecomesSegmentsWithElementLimitsAndCodes() {
			// A SEF file read by the SEF reader (BKd, BKg) and converted (BKt): element lengths come
			// from .ELMS unless the segment's reference narrows them (;min:max), codes from .CODES.
			string path = Path.GetTempFileName();
			File.WriteAllText(path, ".INI\r\nTEST,,004 010,X,X12\r\n.SETS\r\n810=[ST,M][BIG,M]\r\n.SEGS\r\nST=[143,M][329,M]\r\nBIG=[373,M][76,O;2:5]\r\n.ELMS\r\n143=ID,3,3\r\n329=AN,4,9\r\n373=DT,8,8\r\n76=AN,1,22\r\n.CODES\r\n143=810=850\r\n");
			try {
				BKY[] sets = new BKt().M(path);
				Assert.Single(sets);
				Assert.Equal(2, sets[0].E());
				BKC st = (BKC)sets[0].D(0);
				Assert.Equal("ST", st.JO());
				BNo st01 = (BNo)(object)st.u(0);
				Assert.Equal(3, st01.M());
				Assert.Equal(3, st01.Js());
				Assert.True(st01.n("810"));
				Assert.False(st01.n("999"));
				BNo big02 = (BNo)(object)((BKC)sets[0].D(1)).u(1);
				Assert.Equal(2, big02.M());
				Assert.Equal(5, big02.Js());
			} finally {
				File.Delete(path);
			}
		}

		private sealed class PartnerEvents : BLi {
			public readonly StringBuilder Seen = new StringBuilder();
			public void FireError(int errorCode, string description) { Seen.Append("error " + errorCode + ";"); }
			public void FirePartner(string name, string value) { Seen.Append(name + " " + value + ";"); }
			public void FireProperty(string name, string value) { Seen.Append(name + "=" + value + ";"); }
			public void FirePartnerDirectory(string name, string[] path) { }
		}

		[Fact]
		public void As2PartnerProfilesAreSavedListedAndLoaded() {
			// The profile manager engine (BwP) keeps each partner in an encoded folder of the data
			// directory as XML read back through eix; listing fires one event per partner.
			string dir = Path.Combine(Path.GetTempPath(), "as2profiles" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try {
				PartnerEvents events = new PartnerEvents();
				BwP manager = new BwP(events, new object());
				Assert.Equal(602, Assert.Throws<ewr>(() => manager.hW("Acme & Co")).E());
				manager.z(dir);
				manager.cj("Acme & Co");
				manager.cS("http://acme.test/as2");
				manager.R("Note", "<b>");
				etP blob = new etP(3, AsTestCerts.SenderPfx, "pw", "*");
				manager.cF(blob); // a certificate given as a blob is kept as text the profile reads back
				manager.hW("Acme & Co");
				Assert.True(File.Exists(Path.Combine(dir, "Acme %26 Co", "partner.cfg")));
				BwP reader = new BwP(events, new object());
				reader.z(dir);
				reader.BU();
				Assert.Equal(1, reader.F());
				Assert.Equal("Acme & Co http://acme.test/as2;", events.Seen.ToString());
				reader.hp("Acme & Co");
				Assert.Equal("<b>", reader.hd("Note"));
				etP loaded = reader.BP();
				Assert.Equal(3, loaded.vd());
				Assert.Equal(blob.vh(), loaded.vh());
				Assert.True(loaded.Uv());
				Assert.Equal(606, Assert.Throws<ewr>(() => reader.hp("Nobody")).E());
			} finally {
				Directory.Delete(dir, true);
			}
		}

		// ---- EDI engines (readers and the translator behind the sync EDI components) ----

		/// <summary>Records the reader's events as the component behind it would see them.</summary>
		private sealed class EdiEvents : BiP {
			public readonly StringBuilder Seen = new StringBuilder();
			public void FireError(int code, string description) { Seen.Append("error " + code + ";"); }
			public void FireWarning(int code, string message, int segmentNumber, string segmentTag, string technicalErrorCode, string segmentErrorCode, string elementErrorCode, int elementPosition) { Seen.Append("warning " + code + ";"); }
			public void FireResolveSchema(string transactionCode, string standardVersion) { Seen.Append("schema " + transactionCode + " " + standardVersion + ";"); }
			public void FireStartInterchange(string tag, string controlNumber, string fullSegment) { Seen.Append(tag + " " + controlNumber + ";"); }
			public void FireStartFunctionalGroup(string tag, string controlNumber, string fullSegment) { Seen.Append(tag + " " + controlNumber + ";"); }
			public void FireStartTransaction(string tag, string controlNumber, string code, string fullSegment) { Seen.Append(tag + " " + controlNumber + " " + code + ";"); }
			public void FireStartLoop(string name) { Seen.Append("loop " + name + ";"); }
			public void FireEndLoop() { Seen.Append("/loop;"); }
			public void FireEndTransaction(string tag, string controlNumber, int count, string fullSegment) { Seen.Append(tag + " " + controlNumber + " " + count + ";"); }
			public void FireEndFunctionalGroup(string tag, string controlNumber, int count, string fullSegment) { Seen.Append(tag + " " + controlNumber + " " + count + ";"); }
			public void FireEndInterchange(string tag, string controlNumber, string fullSegment) { Seen.Append(tag + " " + controlNumber + ";"); }
			public void FireSegment(string tag, string name, string loopName, string fullSegment) { Seen.Append(fullSegment + ";"); }
		}

		private static BSi Input(string text) {
			return new BSi(new MemoryStream(Encoding.ASCII.GetBytes(text)));
		}

		private static string Isa(string authorization) {
			return "ISA*00*" + authorization.PadRight(10) + "*00*" + authorization.PadRight(10) + "*ZZ*" + "SENDER".PadRight(15) + "*ZZ*"
				+ "RECEIVER".PadRight(15) + "*261213*1200*U*00401*000000007*0*T*>~";
		}

		[Fact]
		public void X12InterchangeIsReadEnvelopeByEnvelope() {
			// The delimiters come from the ISA; the version from GS08; a missing schema is an error
			// event, not a stop; an interchange cut short is an open transaction set (1015).
			EdiEvents events = new EdiEvents();
			Bxu reader = new Bxu(events, new object());
			reader.z(Input(Isa("") + "GS*IN*SENDER*RECEIVER*20261213*1200*3*X*004010~ST*810*0001~BIG*20261213*A>B~SE*3*0001~GE*1*3~IEA*1*000000007~"));
			Assert.Equal("ISA 000000007;GS 3;schema 810 004010;error 1005;ST 0001 810;BIG*20261213*A>B~;SE 0001 3;GE 3 1;IEA 000000007;", events.Seen.ToString());
			Assert.Equal("004010", reader.L());
			reader.uD();
			Assert.Contains("<BIG tag=\"BIG\" BIG01=\"20261213\" BIG02=\"A&gt;B\"/>", reader.uI());
			Bxu cut = new Bxu(null, new object());
			cut.z(Input(Isa("") + "GS*IN*SENDER*RECEIVER*20261213*1200*3*X*004010~ST*810*0001~BIG*1~"));
			Assert.Equal(1015, Assert.Throws<ewr>(() => cut.uD()).E());
		}

		[Fact]
		public void EdifactTakesDelimitersFromUnaAndHonoursTheReleaseCharacter() {
			EdiEvents events = new EdiEvents();
			BdC reader = new BdC(events, new object());
			reader.z(Input("UNA:*.? ~UNB*UNOA:1*SENDER*RECEIVER*261213:1200*42~UNH*1*INVOIC:D:96A:UN~BGM*380*INV?*1~UNT*3*1~UNZ*1*42~"));
			Assert.Equal("UNB 42;schema INVOIC D96A;error 1005;UNH 1 INVOIC;BGM*380*INV?*1~;UNT 1 3;UNZ 42;", events.Seen.ToString());
			Assert.Contains("BGM02=\"INV*1\"", reader.uI());
		}

		[Fact]
		public void X12TranslatesToXmlAndBack() {
			// X12 -> XML (the XML format writes the tags) -> X12 (eix hands the XML to the format
			// as its owner); ISA16 keeps the component separator, '&' survives the XML.
			string x12 = Isa("AUTHORIZED") + "GS*IN*SENDER*RECEIVER*20261213*1200*3*X*004010~ST*810*0001~BIG*20261213*INV&1~SE*3*0001~GE*1*3~IEA*1*000000007~";
			Bxf toXml = new Bxf(null, new object());
			toXml.X(x12);
			toXml.t(3);
			toXml.u(0);
			toXml.oa();
			string xml = toXml.n();
			Assert.Contains("<BIG02>INV&amp;1</BIG02>", xml);
			Assert.Contains("<ISA16 desc=\"Component Element Separator\">&gt;</ISA16>", xml);
			Bxf toX12 = new Bxf(null, new object());
			toX12.X(xml);
			toX12.t(0);
			toX12.u(3);
			toX12.oa();
			Assert.Equal(x12, toX12.n().Replace("\r", "").Replace("\n", ""));
		}
	}
}
