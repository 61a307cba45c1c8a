/*
 * Unit tests that each drive one engine helper with fixed input and compare the result with values
 * worked out independently, by the .NET crypto and compression classes or by hand. FakeRequest
 * supplies request properties through a context subclass, so the capture code runs without a web
 * server. Several tests feed data in pieces or keep using an object after draining it, to check
 * that state carried between calls is kept. Failures are asserted by exception type and, for Jqo,
 * by its numeric code.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the further async-family engine classes (src/added/async), driven
	/// where possible through the first commit's code that runs on them: the HTTP request capture
	/// over a web context, the hashing stream, the PDF line reader, plus the crypto factory, file
	/// name patterns, algorithm identifiers and the zlib reader.
	/// </summary>
	public class AsyncEngineExtraTests {
		private static string Hex(byte[] data) {
			return BitConverter.ToString(data).Replace("-", "");
		}

		// a classic ASP.NET request as the context wrapper reads it (by its property names)
		public sealed class FakeRequest {
			public NameValueCollection Headers { get; set; }
			public Stream InputStream { get; set; }
			public string UserHostAddress { get; set; }
			public string PhysicalApplicationPath { get; set; }
		}

		private sealed class FakeContext : eS {
			private readonly eN request;
			public FakeContext(object request) { this.request = new eN(request, true, true); }
			public override eN ce() { return request; }
		}

		[Fact]
		public void RequestCaptureReadsHeadersAndBodyFromTheContext() {
			Assert.Null(eS.j()); // no System.Web request here
			// The body is 5000 filler bytes plus END, 5003 in all, so the length check below shows
			// that the whole stream was read, not only a first part.
			FakeRequest request = new FakeRequest {
				Headers = new NameValueCollection { { "Content-Type", "application/edi-x12" }, { "AS2-From", "a" } },
				InputStream = new MemoryStream(Encoding.ASCII.GetBytes(new string('x', 5000) + "END")),
				UserHostAddress = "10.1.2.3"
			};
			JPz capture = new JPz(new FakeContext(request)); // reads the request at once
			Assert.Equal("Content-Type: application/edi-x12\r\nAS2-From: a\r\n", capture.g());
			Assert.Equal(5003, capture.V().Length);
			Assert.Equal("10.1.2.3", new FakeContext(request).ce().cs());
			// Without a context the constructor is expected to fail at once with code 704.
			Jqo missing = Assert.Throws<Jqo>(() => new JPz(null));
			Assert.Equal(704, missing.n());
		}

		[Fact]
		public void HashingStreamDigestsWhatItPassesOn() {
			MemoryStream sink = new MemoryStream();
			BLg hasher = new BLg("SHA-256", new BSi(sink));
			byte[] data = Encoding.ASCII.GetBytes("ISA*00*~");
			hasher.WQ(data, 0, data.Length);
			Assert.Equal(Hex(SHA256.Create().ComputeHash(data)), Hex(hasher.X()));
			Assert.Equal(data, sink.ToArray());
			Assert.Throws<ewr>(() => JzP.F("sha3-999"));
			Yq crc = new Yq(); // zip and yEnc checksum
			byte[] check = Encoding.ASCII.GetBytes("123456789");
			// Feeding 123456789 in pieces of 4 and 5 bytes must still give the standard CRC-32
			// check value 0xCBF43926, so the running value carries across calls; S() then brings
			// it back to 0.
			crc.cW(check, 0, 4);
			crc.cW(check, 4, 5);
			Assert.Equal(0xCBF43926L, crc.IA());
			crc.S();
			Assert.Equal(0L, crc.IA());
		}

		[Fact]
		public void Rc4CipherMatchesTheKnownVector() {
			SymmetricAlgorithm rc4 = JzP.a("RC4");
			// RC4 takes no IV, so null is passed; the key Key applied to Plaintext gives the known
			// nine-byte result asserted below.
			ICryptoTransform enc = rc4.CreateEncryptor(Encoding.ASCII.GetBytes("Key"), null);
			byte[] cipher = enc.TransformFinalBlock(Encoding.ASCII.GetBytes("Plaintext"), 0, 9);
			Assert.Equal("BBF316E8D940AF0AD3", Hex(cipher));
			Assert.Throws<ewr>(() => JzP.a("blowfish"));
		}

		[Fact]
		public void RsaKeyTransportAcceptsDerLengthParameters() {
			using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(1024)) {
				RSAParameters key = rsa.ExportParameters(true);
				byte[] secret = Encoding.ASCII.GetBytes("0123456789abcdef");
				// With true, RSACryptoServiceProvider pads with OAEP over SHA-1, which is the hash
				// named in both slots of the first JzP.p call below.
				byte[] wrapped = rsa.Encrypt(secret, true);
				// as read from DER: a sign byte before the modulus, D without its leading zeros
				RSAParameters der = key;
				// Prefix makes the modulus one byte longer than the key size, and D loses any
				// leading zeros, so the two no longer share a length.
				der.Modulus = Prefix(key.Modulus);
				der.D = Strip(Prefix(key.D));
				Assert.Equal(secret, JzP.p(der, wrapped, true, null, "sha1", "sha1"));
				Assert.Equal(secret, JzP.p(der, rsa.Encrypt(secret, false), false, null, null, null));
				Assert.Throws<ewr>(() => JzP.p(der, wrapped, true, new byte[] { 1 }, "sha1", null));
			}
		}

		private static byte[] Prefix(byte[] v) {
			byte[] r = new byte[v.Length + 1];
			Buffer.BlockCopy(v, 0, r, 1, v.Length);
			return r;
		}

		private static byte[] Strip(byte[] v) {
			int i = 0;
			while (i < v.Length - 1 && v[i] == 0) i++;
			byte[] r = new byte[v.Length - i];
			Buffer.BlockCopy(v, i, r, 0, r.Length);
			return r;
		}

		[Fact]
		public void FileNamePatternsMatchLikeAShell() {
			// The pattern must cover the whole name, so *.x12 matches orders.x12 but not
			// orders.x12.bak.
			Assert.True(JoM.n("orders.x12", "*.x12"));
			Assert.False(JoM.n("orders.x12.bak", "*.x12"));
			Assert.True(JoM.n("in_7.edi", "in_?.edi"));
			// [a-c] takes one letter from the range and [!0] any character but 0, so b1 matches
			// and a0 fails on its second character.
			Assert.True(JoM.n("b1", "[a-c][!0]"));
			Assert.False(JoM.n("a0", "[a-c][!0]"));
			Assert.True(JoM.n("a[1]", "a\\[1]"));
			Assert.False(JoM.B("ORDERS.X12", "*.x12", false));
			Assert.True(JoM.B("ORDERS.X12", "*.x12", true));
		}

		[Fact]
		public void AlgorithmNamesAndIdentifiersMapBothWays() {
			// These are the standard identifiers for AES-256-CBC, triple-DES CBC and SHA-256;
			// lower-case and hyphenated names are accepted, and the reverse lookup gives the
			// upper-case name.
			Assert.Equal("2.16.840.1.101.3.4.1.42", JSL.n("aescbc256"));
			Assert.Equal("1.2.840.113549.3.7", JSL.n("3DES"));
			Assert.Equal("2.16.840.1.101.3.4.2.1", JSL.n("SHA-256"));
			Assert.Equal("AESCBC256", JSL.j("2.16.840.1.101.3.4.1.42"));
			Assert.Equal("1.9.9", JSL.n("1.9.9"));
			Assert.Equal("SHA256", av.i("2.16.840.1.101.3.4.2.1"));
			Assert.Equal(192, av.a("2.16.840.1.101.3.4.1.22"));
			Assert.Equal(-1, av.a("1.9.9"));
			// 1.2.840.113549.1.1.11 is the standard identifier for sha256WithRSAEncryption, and
			// the test expects it to give the same value as sha-256.
			Assert.Equal(av.E("sha-256"), av.E("1.2.840.113549.1.1.11"));
			Assert.Equal(av.E("SHA1"), av.E("sha1WithRSAEncryption"));
			Assert.NotEqual(av.E("sha1"), av.E("sha256"));
		}

		[Fact]
		public void PdfLineReaderWalksTheRandomAccessData() {
			// The data uses CRLF, a lone CR and a lone LF as line ends; each is expected to end
			// exactly one line, and none appears in the returned text.
			Jhi reader = new Jhi(Encoding.ASCII.GetBytes("%PDF-1.4\r\nxref\r0 6\n-12.5 obj"));
			Assert.Equal("%PDF-1.4", reader.R());
			Assert.Equal("xref", reader.R());
			Assert.Equal("0 6", reader.R());
			// start is the offset of -12.5, just after the LF; reading that five-character number
			// moves the offset to start + 5.
			long start = ((JYr)reader).D();
			Assert.Equal("-12.5", reader.H());
			Assert.Equal(start + 5, ((JYr)reader).D()); // the space is left for the next read
			Assert.Equal(" obj", reader.R());
			Assert.Null(reader.R());
			((JYr)reader).j(start);
			Assert.Equal(-12.5, Jhd.w(reader.H(), 0d));
		}

		[Fact]
		public void ZlibReaderInflatesAndRejectsOtherData() {
			byte[] text = Encoding.ASCII.GetBytes("BT /F1 12 Tf (Hello) Tj ET");
			MemoryStream z = new MemoryStream();
			// 0x78 0x9C is the usual zlib header, written by hand because DeflateStream writes
			// only raw deflate data after it.
			z.WriteByte(0x78); z.WriteByte(0x9C);
			using (DeflateStream d = new DeflateStream(z, CompressionMode.Compress, true)) d.Write(text, 0, text.Length);
			JaJ reader = new Jqh(new JaJ(new MemoryStream(z.ToArray())));
			byte[] buffer = new byte[256];
			int read = reader.T(buffer, 0, buffer.Length);
			Assert.Equal(text.Length, read);
			Assert.Equal(Encoding.ASCII.GetString(text), Encoding.ASCII.GetString(buffer, 0, read));
			Assert.Throws<IOException>(() => new Jqh(new JaJ(new MemoryStream(text))));
		}
	
		private sealed class JsonEvents : oq {
			public readonly StringBuilder Log = new StringBuilder();
			public void KG() { Log.Append("<doc>"); }
			public void Km(string name) { Log.Append("<" + name + ">"); }
			public void KI(string text) { Log.Append(text); }
			public System.Threading.Tasks.Task Ky(string text) { KI(text); return System.Threading.Tasks.Task.FromResult(0); }
			public void Ke(string name) { Log.Append("</" + name + ">"); }
			public System.Threading.Tasks.Task Kl(string name) { Ke(name); return System.Threading.Tasks.Task.FromResult(0); }
			public void KN(string text) { }
			public void Kr() { Log.Append("</doc>"); }
			public System.Threading.Tasks.Task Kx() { Kr(); return System.Threading.Tasks.Task.FromResult(0); }
			public void FireError(int code, string message) { Log.Append("!" + code); }
		}

		[Fact]
		public void JsonParserReadsPiecesIntoEventsAndPaths() {
			JsonEvents events = new JsonEvents();
			Ct parser = new Ct(events, new object());
			parser.w(true);
			parser.L(true);
			// tokens and escapes split across the pieces
			foreach (string piece in new[] { "{\"Release\":\"40", "10\",\"Segments\":{\"ISA\":{\"desc\":\"a\\u00", "41\\\"\"}}, \"n\":[1", "2,true,null]}" })
				parser.Ud(piece);
			Assert.Equal("<doc><json><Release>4010</Release><Segments><ISA><desc>aA\"</desc></ISA></Segments><n><>12</><>true</><>null</></n></json></doc>", events.Log.ToString());
			Assert.True(parser.Ue("/json/Release"));
			Assert.Equal("4010", parser.Ur());
			Assert.Equal("ISA", parser.UK("/json/Segments").t().H());
			// Array indexes in paths start at 1, so [2] picks true, the item after 12.
			Assert.Equal("true", parser.UK("/json/n/[2]").JJ());
			Assert.False(parser.Ue("/json/Missing"));
			Ct quoted = new Ct(null, null);
			quoted.w(true);
			quoted.Ud("{\"a\":\"x\"}");
			Assert.Equal("\"x\"", quoted.UK("/json/a").JJ());
			Assert.Throws<Jqo>(() => new Ct(null, null).Ud("{\"a\":1,}"));
			JsonEvents lenient = new JsonEvents();
			Ct tolerant = new Ct(lenient, null);
			// In this setup the missing comma in [1 2] is expected to be reported through
			// FireError as 202 rather than thrown.
			tolerant.M(false);
			tolerant.Ud("[1 2]");
			Assert.EndsWith("!202", lenient.Log.ToString());
		}

		[Fact]
		public void JsonWriterKeepsSeparatorsAcrossDrains() {
			CM writer = new CM(null, new object());
			writer.g();
			writer.aa();
			writer.P("meta");
			writer.aa();
			writer.a("type", "IS\"A", 2);
			writer.aW();
			Assert.Equal("{\"meta\":{\"type\":\"IS\\\"A\"}", writer.X(true));
			// The comma at the start of the next drained text shows that the writer remembers a
			// member was written before the drain.
			writer.P("segments");
			writer.ax();
			writer.aa(); writer.a("value", null, 5); writer.aW();
			writer.aa(); writer.aW();
			writer.ap();
			writer.aW();
			Assert.Equal(",\"segments\":[{\"value\":null},{}]}", writer.X(true));
			Assert.Throws<Jqo>(() => writer.aW());
			writer.R("{\"json\":0,\"b\":[\"x\"]}");
			writer.U("StringProcessingOptions=3").GetAwaiter().GetResult();
			writer.q().GetAwaiter().GetResult();
			writer.a("/json/b");
			Assert.Equal("x", writer.a().cE(0).JJ());
		}
	}
}
