/*
 * Exercises the engine's building blocks one test at a time: a multipart message built, serialized
 * and parsed back by a second instance, MIME parameter and header block parsing, a packet buffer
 * written and read in the same order, a digest fed in pieces, date arithmetic, namespace-aware XML
 * output, the engine core's error and setting handling, and a content buffer that moves to a
 * temporary file as it grows. Each test builds its own objects, so no state is shared between
 * tests.
 */
using System;
using System.IO;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the async engine classes (src/added/async): MIME entities
	/// written and read back, MIME parameters as the first commit's JeP reads them, header blocks,
	/// the SSH packet buffer, SHA-224, dates, the XML writer's namespaces, the engine core's error
	/// and settings handling and the spilling content buffer.
	/// </summary>
	public class AsyncEngineTests {
		private static byte[] Latin1(string text) {
			return Encoding.GetEncoding(28591).GetBytes(text);
		}

		[Fact]
		public void MultipartWrittenIsReadBackWithItsEncodingsUndone() {
			Cr message = new Cr(null, new object());
			ue text = new ue();
			text.w("text/plain; charset=\"utf-8\"");
			text.D(1);
			// The text holds a non-ASCII letter, an equals sign, a trailing space and a CRLF, so
			// the read-back comparison fails if any transfer encoding is not fully undone.
			text.z(Encoding.UTF8.GetBytes("h\u00e9llo = world \r\nline2"));
			ue binary = new ue("Content-Type: application/octet-stream", 2, new byte[] { 0, 1, 2, 255 });
			binary.KO("data.bin");
			binary.H("attachment");
			message.nV().Add(text);
			message.nV().Add(binary);
			message.nn("multipart/related");
			message.nU();

			// A separate instance parses the header and body produced above, so nothing is shared
			// with the writing side.
			Cr parser = new Cr(null, new object());
			parser.np(message.nJ());
			parser.nA(message.nO());
			parser.z();
			Assert.Equal("multipart/related", parser.ng());
			Assert.Equal(2, parser.nV().Count);
			ue first = parser.nO(0);
			Assert.Equal("h\u00e9llo = world \r\nline2", Encoding.UTF8.GetString(first.E()));
			Assert.Equal("utf-8", first.Kp());
			ue second = parser.nO(1);
			// The binary part includes 0 and 255, the extreme byte values.
			Assert.Equal(new byte[] { 0, 1, 2, 255 }, second.E());
			Assert.Equal("data.bin", second.KJ());
			Assert.Equal("attachment", second.D());
			Assert.Equal(2, second.L());
		}

		[Fact]
		public void MimeParametersAreReadWithQuotesAndSeparators() {
			// JeP keeps the last charset of a Content-Type.
			JeP part = new JeP();
			// The quoted semicolon inside the name must not split the parameter, and charset
			// appears twice: the later, unquoted utf-8 is the one kept.
			part.a("text/plain; name=\"a;b.txt\"; charset=\"iso-8859-1\"; charset=utf-8");
			Assert.Equal("utf-8", part.Kp());
			// The backslash-escaped quote inside the filename comes back as a plain quote.
			Joi parameters = hd.B("attachment; filename=\"x\\\"y.edi\"; size=10");
			// Parameter names match regardless of case, and a missing one yields an empty string
			// rather than null.
			Assert.Equal("x\"y.edi", hd.n(parameters, "FILENAME"));
			Assert.Equal("", hd.n(parameters, "name"));
		}

		[Fact]
		public void HeaderBlocksUnfoldAndStopAtTheEmptyLine() {
			Joi headers = new Joi();
			// The tab-indented second line continues Content-Type, the line without a colon is
			// dropped, and the empty line ends the block, so Body is never read.
			Ya.S(headers, "Content-Type: multipart/signed;\r\n\tprotocol=\"application/pkcs7-signature\"\r\nbad line\r\nAS2-To: partner\r\n\r\nBody: no");
			Assert.Equal(2, headers.Count);
			// Lookup ignores case, and the folded continuation is joined with a single space.
			Assert.Equal("multipart/signed; protocol=\"application/pkcs7-signature\"", Ya.w(headers, "content-type"));
			Assert.Equal("Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"\r\nAS2-To: partner", Ya.j(headers));
			string[] error = new string[1];
			// With an error slot passed in, the line without a colon is reported instead of being
			// skipped.
			Ya.E(new Joi(), "Subject: x\r\nnot a header", error);
			Assert.NotNull(error[0]);
		}

		[Fact]
		public void SshPacketBufferWritesAndReadsWireTypes() {
			Kf writer = new Kf();
			writer.UC(20);
			writer.Ur("diffie-hellman-group14-sha1,ext-info-c");
			writer.UO(true);
			writer.UA(-2);
			writer.UK(1L << 40);
			writer.D("caf\u00e9", "UTF-8");
			Kf reader = new Kf(writer.k());
			Assert.Equal(20, reader.F());
			Assert.Equal("diffie-hellman-group14-sha1,ext-info-c", reader.Yo());
			Assert.True(reader.n());
			Assert.Equal(-2, reader.YD());
			Assert.Equal(1L << 40, reader.Yx());
			Assert.Equal("caf\u00e9", reader.UQ("UTF-8"));
			// Once every value has been read back in write order nothing is left, and one more
			// read throws.
			Assert.Equal(0, reader.o());
			// 38 is the length of the algorithm list, whose length field begins at offset 1, right
			// after the single byte 20.
			Assert.Equal(38, writer.w(1));
			Assert.Throws<Jqo>(() => reader.F());
		}

		[Fact]
		public void Sha224IsComputedInPieces() {
			ox digest = new ox("sha-224");
			digest.j();
			byte[] data = Encoding.ASCII.GetBytes("abc");
			// One byte goes in from an offset range and the other two as an array; the result must
			// equal the digest of the whole input.
			digest.cK(data, 0, 1);
			digest.Y(new byte[] { data[1], data[2] });
			// The expected hex is the SHA-224 digest of the three bytes abc.
			Assert.Equal("23097D223405D8228642A477BDA255B32AADBCE4BDA0B3F7E36C9DA7", BitConverter.ToString(digest.w()).Replace("-", ""));
			// Both ways of getting a SHA-1 digest of the same data must agree.
			Assert.Equal(ox.Y("sha1", data), ox.B(data));
		}

		[Fact]
		public void DatesKeepTheirZoneAndParseTheEngineForms() {
			// 90061 seconds is 86400 + 3600 + 60 + 1, which is one day, one hour, one minute and
			// one second past the epoch. That gives 1970-01-02 01:01:01 and 90061000 milliseconds.
			NC epoch = new NC("19700101000000+00:00").u(90061);
			Assert.Equal("1970-01-02 01:01:01", epoch.M("yyyy-MM-dd HH:mm:ss"));
			Assert.Equal(90061000L, epoch.j());
			Assert.Equal("+00:00", epoch.R());
			// One second after the epoch, in the compact form, is 1000 milliseconds.
			Assert.Equal(1000L, NC.h("19700101000001+00:00", false));
			// The slash-separated form is parsed as well.
			Assert.True(new NC(NC.h("12/31/2030 23:59:59", false)).g(NC.g()) > 0);
		}

		[Fact]
		public void XmlWriterDeclaresEachNamespaceOnce() {
			og writer = new og(null, new object());
			// Both eb elements share urn:eb, so the expected output declares it only on the outer
			// element. The wsu prefix is declared beside it, where its attribute is written.
			writer.Y("eb:Messaging", "urn:eb").Wait();
			writer.a("wsu:Id", "urn:wsu", "a<b").Wait();
			writer.Y("eb:Ref", "urn:eb").Wait();
			// Markup characters are escaped: the < in the attribute becomes &lt; and the & in the
			// text becomes &amp;.
			writer.L("x & y").Wait();
			writer.cn().Wait();
			writer.F().Wait();
			Assert.Equal("<eb:Messaging xmlns:eb=\"urn:eb\" xmlns:wsu=\"urn:wsu\" wsu:Id=\"a&lt;b\"><eb:Ref>x &amp; y</eb:Ref></eb:Messaging>",
				Encoding.UTF8.GetString(writer.j()));
		}

		[Fact]
		public void EngineCoreRaisesTheFirstRecordedErrorAndTakesCommonSettings() {
			JY engine = new JY(new object());
			// Two errors are recorded, but only the first one, 201, is raised. The next check then
			// passes, so the record is cleared once it has been raised.
			engine.N(new Jqo(201, "first"));
			engine.N(new Jqo(202, "second"));
			Jqo raised = Assert.Throws<Jqo>(() => engine.V());
			Assert.Equal(201, raised.n());
			engine.V();
			// Setting a value answers an empty string. After CodePage is set to 65001 it reads
			// back as utf-8, under which é takes two bytes and text survives an encode-decode
			// round trip.
			Assert.Equal("", engine.U("CodePage=65001").Result);
			Assert.Equal("utf-8", engine.U("CodePage").Result);
			Assert.Equal("caf\u00e9", engine.a().i(engine.a().k("caf\u00e9")));
			Assert.Equal(2, engine.a().k("\u00e9").Length);
			// An unknown setting also answers an empty string rather than throwing.
			Assert.Equal("", engine.U("NoSuchSetting=1").Result);
			System.Threading.CancellationTokenSource cancel = new System.Threading.CancellationTokenSource();
			// After the registered token is cancelled, the next check raises an error wrapping
			// TaskCanceledException.
			engine.n(cancel.Token);
			cancel.Cancel();
			Assert.IsType<System.Threading.Tasks.TaskCanceledException>(Assert.Throws<Jqo>(() => engine.V()).InnerException);
		}

		[Fact]
		public void ContentBufferSpillsToAFileAndKeepsItsBytes() {
			string folder = Path.Combine(Path.GetTempPath(), "jmv" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try {
				// The buffer works in the temporary folder created above, which the finally block
				// deletes whatever happens.
				JMv buffer = new JMv(folder, "t");
				JaJ output = buffer.R();
				buffer.w();
				// Two writes of 700000 bytes give 1400000 in total. Only the chunk's first byte is
				// 7, so byte 700000, the start of the second copy, must read back as 7.
				byte[] chunk = new byte[700000];
				chunk[0] = 7;
				output.O(chunk, 0, chunk.Length);
				output.O(chunk, 0, chunk.Length);
				output.QN();
				buffer.M();
				Assert.Equal(1400000L, buffer.i());
				// A single file in the folder shows the data has moved to disk at this size.
				Assert.Single(Directory.GetFiles(folder));
				Jqz copy = new Jqz();
				buffer.n(copy).Wait();
				Assert.Equal(1400000, copy.D());
				Assert.Equal(7, copy.nn(700000));
				// After this call the spill file is gone from the folder.
				buffer.B();
				Assert.Empty(Directory.GetFiles(folder));
				Assert.True(buffer.D());
			} finally {
				Directory.Delete(folder, true);
			}
		}
	}
}
