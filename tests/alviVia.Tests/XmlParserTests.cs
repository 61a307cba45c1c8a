using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the async engine's XML parser (oB): paths and source offsets as the CEM,
	/// ebMS and XSD readers use them, and the streaming callbacks as the derived parsers (schema,
	/// XML-to-EDI, canonicalizer pipe) override them.
	/// </summary>
	public class XmlParserTests {
		/// <summary>Records the callbacks the way the first commit's derived parsers receive them.</summary>
		private sealed class Recorder : oB {
			public readonly List<string> Events = new List<string>();
			public bool DropElements;

			public Recorder() : base(null, new object()) {
			}

			public override void p(string uri, string name, string qname, bool isEmpty) {
				Events.Add("start " + uri + "|" + name + "|" + it("k") + "|" + Ih());
			}

			public override void h(string uri, string name, string qname, bool isEmpty) {
				Events.Add("end " + name + (isEmpty ? " empty" : "") + "|" + (yp() == null ? "" : yp().fT()) + "|" + Ih());
				if (DropElements && name == "s") z(true);
			}

			public override async Task Z(string uri, string name, string qname, bool isEmpty) {
				await Task.FromResult(0);
				Events.Add("async end " + name + (isEmpty ? " empty" : ""));
			}

			public override void IA(string text) {
				Events.Add("text " + text);
			}

			public override void IQ(string text) {
				Events.Add("space");
			}

			public override void II(string text) {
				Events.Add("comment" + text);
			}

			public override void cU(string name, string data) {
				Events.Add("section " + name + "|" + data);
			}

			public override void cv(string name, JaP value) {
				if (name == "nbsp") value.mQ("_");
			}
		}

		private const string Envelope = "<?xml version=\"1.0\"?>\r\n<S:Envelope xmlns:S=\"urn:s\" xmlns=\"urn:d\">"
			+ "<Header id=\"7\"><M>one &amp; two</M><M>three</M></Header><Body/></S:Envelope>";

		[Fact]
		public void PathsSelectElementsAndOffsetsGiveTheSourceBack() {
			oB xml = new oB(null, new object());
			xml.iQ(Envelope);
			// Names match as written or by local name; [n] counts from 1, ".." goes up.
			xml.Bi("/Envelope/Header/M[2]");
			Assert.Equal("three", xml.yf());
			xml.Bi("../[1]");
			Assert.Equal("one & two", xml.yf());
			xml.Bi("..");
			Assert.Equal("Header", xml.yG());
			Assert.Equal(2, xml.yr());
			Assert.Equal("7", xml.u("id"));
			Assert.Equal("", xml.u("none"));
			Assert.Throws<Jqo>(() => xml.P("none", false));
			Assert.True(xml.iz("/S:Envelope/Header[@id='7']"));
			Assert.False(xml.iz("/Envelope/Header[@id='8']"));
			// A missing path is an error for Bi and false for BB; the current element stays.
			Assert.Equal(207, Assert.Throws<Jqo>(() => xml.Bi("/Envelope/Nothing")).n());
			Assert.False(xml.BB("/Envelope/Nothing"));
			Assert.Equal("Header", xml.yG());
			// Offsets: the element with its tags, and its content, as written.
			oJ header = xml.Bt("/Envelope/Header");
			Assert.Equal("<Header id=\"7\"><M>one &amp; two</M><M>three</M></Header>", xml.D(header.k(), header.P()));
			Assert.Equal("<M>one &amp; two</M><M>three</M>", xml.D(header.u(), header.H()));
			Assert.Equal(xml.D(header.k(), header.P()), xml.yU());
			Assert.Equal("/Envelope/Header/M[2]", xml.Bt("/Envelope/Header/M[2]").i());
			JoP value = new JoP();
			xml.t("/Envelope/Header/M", value);
			Assert.Equal("one & two", value.F());
			xml.a("/Envelope/Header", "id", value);
			Assert.Equal("7", value.F());
			// Namespaces: the prefix, the URIs, and the declarations in scope.
			Assert.Equal("urn:s", xml.Bt("/").a());
			Assert.Equal("urn:d", xml.Bt("/Envelope/Body").a());
			xml.Bi("/Envelope");
			Assert.Equal("S", xml.yx());
			Assert.Equal(2, xml.yy());
			Assert.True(xml.iy(0).S("urn:s"));
		}

		[Fact]
		public void ChunksReachTheCallbacksAsTheirTokensComplete() {
			Recorder parser = new Recorder();
			parser.Ib("<r><s k='1'>x&nbsp;");
			parser.Ib("y&lt;</s> <!-- c --><![CDATA[<z>]]><s k='2'/></r>");
			parser.IN();
			Assert.Equal(new string[] {
				"start |r||<r>", "start |s|1|<s k='1'>", "text x_y<", "end s|x_y<|</s>", "space", "comment c ",
				"section CDATA|<z>", "start |s|2|<s k='2'/>", "end s empty||", "end r|<z>|</r>" }, parser.Events);
			Assert.Equal(2, parser.Bt("/r").fJ());
			// An element a callback takes out of the tree (z) is gone once parsed.
			Recorder dropping = new Recorder();
			dropping.DropElements = true;
			dropping.iQ("<r><s>1</s><t/><s>2</s></r>");
			Assert.Equal(1, dropping.Bt("/r").fJ());
			Assert.Equal("t", dropping.Bt("/r/[1]").L());
		}

		[Fact]
		public async Task AsyncParsesReportEndTagsThroughZ() {
			Recorder parser = new Recorder();
			await parser.ij("<r><e/></r>");
			Assert.Equal(new string[] { "start |r||<r>", "start |e||<e/>", "async end e empty", "async end r" }, parser.Events);
		}

		[Fact]
		public async Task WellFormednessRules() {
			oB strict = new oB(null, new object());
			Assert.Equal(101, Assert.Throws<Jqo>(() => strict.iQ("<a><b></a>")).n());
			Assert.Throws<Jqo>(() => new oB(null, new object()).iQ("<a>1 < 2</a>"));
			Assert.Throws<Jqo>(() => new oB(null, new object()).iQ("<a><b>"));
			// Not validating: an end tag closes the elements left open inside it.
			Recorder loose = new Recorder();
			loose.iw(false);
			loose.iQ("<a><b>t</a>");
			Assert.Equal(new string[] { "start |a||<a>", "start |b||<b>", "text t", "end b empty|t|", "end a||</a>" }, loose.Events);
			// HTML settings: conditional comments are sections, iu(false) closes what is left open,
			// and a '<' that starts no markup is text.
			Recorder sections = new Recorder();
			await sections.U(new Jqu("HTMLComments=true"));
			sections.Ib("<p><![if !mso]>a<![endif]><br>");
			sections.iu(false);
			Assert.Contains("section if !mso|", sections.Events);
			Assert.Equal("end p empty|a|", sections.Events[sections.Events.Count - 1]);
			oB html = new oB(null, new object());
			await html.U(new Jqu("ValidateLessThanSign=false"));
			html.iQ("<p>1 < 2</p>");
			Assert.Equal("1 < 2", html.Bt("/p").fT());
			Assert.Equal("False", await html.U(new Jqu("ValidateLessThanSign")));
		}

		[Fact]
		public async Task TreeBuiltInCodeIsWrittenAndLoadedBack() {
			Joi attributes = new Joi();
			attributes.Add(new qv("name", "", "", "a<b"));
			oJ root = new oJ(null, "", "ts", "", "ts", attributes, new Joi(), 0, 0);
			root.q(new oJ(null, "", "seg", "", "seg", new Joi(), new Joi(), 0, 0));
			oB writer = new oB(null, new object());
			writer.B(root);
			string file = Path.Combine(Path.GetTempPath(), "oB" + Guid.NewGuid().ToString("N") + ".xml");
			try {
				await writer.iS(file);
				oB reader = new oB(null, new object());
				reader.ik(false);
				await reader.iN(file);
				Assert.Equal("a<b", reader.gjp.B("name"));
				Assert.Equal("seg", reader.gjp.z().L());
			} finally {
				File.Delete(file);
			}
		}
	}
}
