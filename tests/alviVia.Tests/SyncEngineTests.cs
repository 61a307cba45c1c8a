/*
 * Drives the certificate, header, timestamp, MIME, digest, encoding and JSON classes directly, and
 * each fact builds its own objects, so nothing carries over between tests. Most values are checked
 * by round trip: headers written back after parsing, timestamps read again from their compact
 * form, MIME bodies parsed after writing, and encoded bytes decoded again. The certificate
 * constants feed only the first fact, where two bare certificates are wrapped as PEM and joined
 * into one store text. JSON is fed in small pieces to show that partial input is carried from one
 * call to the next.
 */
using System;
using System.Text;
using alviVia;
using Xunit;

namespace alviVia.Tests {
	/// <summary>
	/// Rules of the sync engine classes that the engines rest on: picking a certificate
	/// out of a store by subject (the signing, encryption and TLS certificates of AS2/AS3/OFTP),
	/// message header blocks as the MIME and HTTP code reads and writes them, and the compact
	/// date/time form that OFTP splits into its date and time fields.
	/// </summary>
	public class SyncEngineTests {
		// Self-signed RSA certificates made with openssl for these tests (100-year validity): "Beta Partner"
		// with its private key in a PKCS#12 blob (password "pw"), and the public parts of "Alpha" and "Beta".
		private static readonly byte[] BetaPfx = Convert.FromBase64String(
			"MIIGSQIBAzCCBg8GCSqGSIb3DQEHAaCCBgAEggX8MIIF+DCCAvcGCSqGSIb3DQEHBqCCAugwggLkAgEAMIIC3QYJKoZIhvcNAQcB" +
			"MBwGCiqGSIb3DQEMAQMwDgQIM287EhBpH/wCAggAgIICsARPrV7j4DqIecsPjM10Sn/575kha7pRJR7mQNS+S3ZcstnVjJ5VQoAU" +
			"fb2RsH5qRlvg2anu7HOVthJrFk7rP/YJRKF0nyIirytU3gMhyMvOKNwwkC61I+q51bsICBOE2n9IrA/8zIvIbNz8hXo+JAv/mT+/" +
			"0H0nBiGHI2c50yey+QNxUe2IlOk7u4ZoF3WPTaSFZ1a9ZbXY5I2mA2f0Ig4yqoWWonajrgUgA6zpj9+BK2N1xABJIFw29RqVe8YO" +
			"xn1yteREa1m65YGnF4aBjm1eIrRbD9JFmTuvbqYwZeooG1BDt037DwHxceuAeCIEapZKyqAVs5XM5Jd5ALaDRcINenDull5EVJfZ" +
			"RxzdYn1YfjoNkmkgzzuhJ8gJbVDrs6cbvOpmtvPEIQ3/nIp/BmxCwZ9e0BMl3sp8oz/2W8MSmRmTwU9zWrgft0auwNwnfBil7y3E" +
			"2EBeuH4831/Qpf6l55njcKXUPeND9MatQQu9Xt+lO8gAFDdbMTn5ukJn0TR4BzPM4NyyquVy1fskMMyvyqv8ZRLTBaZENa3ir121" +
			"yoE6N8EZMVgrmIPbpNVFuJbuOxkJE/wN8DEuUrmgIB6e/xppmdfXQ8I/Ptfz+7sTehRQfRf9GlqGqlCY66snUd5BKCumoCQYfzab" +
			"W4hBvzZI9qtJmiHJDkx0cwFsA2fYh0SZh0jBfQAjdo7HyVJqrTxHn0Yn6vlB2I1+9L+eb9CNbZoYJISBYt2+xxSBiI7JZFNmWrOy" +
			"9Z7oaSNwKAODll96Jb7VImLvKzLSeHzu7bBGZt1W8WHIydLRBy/tAxCUtTsyj25xfF07fjuJwqRAYSIrGCjkBWz9DRwoEYdc52Oi" +
			"ViWMkLnqmku19gYcCEGX76XKceA5TLVm+w2BlGEFg1hljKdXwBz1+h+SfhR//wAwggL5BgkqhkiG9w0BBwGgggLqBIIC5jCCAuIw" +
			"ggLeBgsqhkiG9w0BDAoBAqCCAqYwggKiMBwGCiqGSIb3DQEMAQMwDgQIqWhnXkSpZy4CAggABIICgKLHPuHnsdaSGHPdLcFVHlK9" +
			"ZH1PFlQikr+pAV1z9iO0O5ehJB6F9fFfQJh1VPZkoi/lY6CsyUGEOqU7+yfQe335grekdFC1Q2iJRFKydlOKEByivfz4S46dyT2E" +
			"T4YAP30SFytTKwLg2Q7pODXE2IQSprfGD+W43CjpWzI/wzqiRvxzEPrlHccb+O9nB7QFQ72ZRextcMpWGacvVQBOkZCXp38TOHjU" +
			"oLe0By8U+VUivNRRc3u/2OwMvJo2v1xvXI9LOleJkKjkJqNf838m3cff9VbRY7UzlUhxgDKObGQSvLuiJ8vna6+k3+h3OcC65q78" +
			"oxc+6M/ws55wgwgn6awvsJA1KF8v1IzOCX1rsSQvYLN0+8HCG+eCoqCHNjVWmt5vjAjk4+9YlejWbYc/M5XYPg+XXJp+GeDoIzYU" +
			"Qh6U7/6iVeGS0nG2A11a5H/5ayvu2Gx+QNlAjq/ZLNnWMi/yDZQOVtSjWPupwIMBw5TYRVJYfd/GnTbwVJ2xQH2c1km3HSx32A8F" +
			"b6fSKAFLAqIB52iXWqk/M/WxxE59dD+uSfa+qCf3eMA9lAFnMHXnh+HTwnFufevG1qG2KpcIeKBgN+Jei3FfXRLC1QAeU/7lwWw5" +
			"CN1MxeDZ85CRhL0CNsi++evzMhTEt4lm2OLEbz6eZWih+xm+PwpI/JVK/Pi0Y+Mkqzce4rnIo/jbH8C2c/LPPcbodEar3FsPVWnN" +
			"Fv/f4MF+4EknE+dDZxOEnf4YXd5ZdffRhoxt9kpaJ3ky85ZfjKc6VDyxqgZQNPTr8F9eD6SUXhAWiOZDkmL6LUwka0q2yjXTjIeY" +
			"wGzODXW8eLzi0FxH3jVmK8Rsj46Tz1sxJTAjBgkqhkiG9w0BCRUxFgQUdlPmU/mTrddFqA5nMHhThruUan0wMTAhMAkGBSsOAwIa" +
			"BQAEFAzv9iziugj+SHiN0iAIi2t6TVTOBAgbPaoAgOUJ4AICCAA=");

		private const string AlphaDer =
			"MIICNjCCAZ+gAwIBAgIUGbzRaDXkelrjaCpET01osU7n0XswDQYJKoZIhvcNAQELBQAwLDELMAkGA1UEBhMCVVMxDTALBgNVBAoM" +
			"BFRlc3QxDjAMBgNVBAMMBUFscGhhMCAXDTI2MTIxMzE4NDI1M1oYDzIxMjYxMTE5MTg0MjUzWjAsMQswCQYDVQQGEwJVUzENMAsG" +
			"A1UECgwEVGVzdDEOMAwGA1UEAwwFQWxwaGEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAPHIxCSAWKcMV2IpEcSiLed1or5n" +
			"EAmqduQBtse5ybiA1fftrO/goTKu+Rp3kRtGJf+CPPLfsAFuyyOCfQI3a+56mtsPx5GM+ssZ9vBR19+8M7QaGjsFaIh/VxQP8p8A" +
			"HaqaaW1Odp9nWxMWMq4fcvOm5H4WGJO/0AsRl97j0oQnAgMBAAGjUzBRMB0GA1UdDgQWBBQmYbP7VjUeNGSeq7VD8IWTadXHsDAf" +
			"BgNVHSMEGDAWgBQmYbP7VjUeNGSeq7VD8IWTadXHsDAPBgNVHRMBAf8EBTADAQH/MA0GCSqGSIb3DQEBCwUAA4GBAEWR8/eSuIJx" +
			"bZcXOJRCltqsDBG6DI30LBJno66XccrzhuEcImTww+QwJ9mON8q3i/bFfVTCA/7Sz1Bhv4FpV4/A2NyHb+0cxcG+3LmizOHGtSCY" +
			"rwucmtMC8d6dDI0RDAGlOmP1Xp8zAXww3mJppEUQsE9XAB9YjpU6e64+a9X/";

		private const string BetaDer =
			"MIICTjCCAbegAwIBAgIUVe286iNvLyMIhHvT3UnGDiRYcFUwDQYJKoZIhvcNAQELBQAwODEVMBMGA1UEAwwMQmV0YSBQYXJ0bmVy" +
			"MR8wHQYJKoZIhvcNAQkBFhBiZXRhQGV4YW1wbGUuY29tMCAXDTI2MTIxMzE4NDI1M1oYDzIxMjYxMTE5MTg0MjUzWjA4MRUwEwYD" +
			"VQQDDAxCZXRhIFBhcnRuZXIxHzAdBgkqhkiG9w0BCQEWEGJldGFAZXhhbXBsZS5jb20wgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJ" +
			"AoGBALJHabPieN/sib1Snm3gsvH1tLYM7I33hhhnNNFXWK3Uq52kWSOAJ9Wg9J/qXQBPJdGJJlMMuuPIVBSqpktMxoIbbBDgBUyr" +
			"e6HCZeRXdpf54uRk3eACWUJgRvUWmke7C+T/YVhX37cRMsQYYEAjmdT+1RKE+mQjmqxXJB7/SkV/AgMBAAGjUzBRMB0GA1UdDgQW" +
			"BBQt/q4Dc8k0VT6MvCNz8u+WkeJYFzAfBgNVHSMEGDAWgBQt/q4Dc8k0VT6MvCNz8u+WkeJYFzAPBgNVHRMBAf8EBTADAQH/MA0G" +
			"CSqGSIb3DQEBCwUAA4GBAHZeDsaeRCdB0yAqrU/A0zaZ1idYmb2bmwVm111NlGcW74ykGdcqfz9s/9N861ym5hMdVGUq9dNLI8Bj" +
			"1xFl1Aj1FYq0nvnjj/AT8g4fv7wxAx+0eLA/QOvqhWF2kHi7ZJKu6pnYGYWMOYUtpl8LRCfN/y11ow7Qt0qKD+seM9w1";

		/// <summary>
		/// The trailing CRLF lets two results be joined into one store text without the END line of
		/// one running into the BEGIN line of the next.
		/// </summary>
		private static string Pem(string der) {
			return "-----BEGIN CERTIFICATE-----\r\n" + der + "\r\n-----END CERTIFICATE-----\r\n";
		}

		[Fact]
		public void CertificateIsPickedFromAStoreBySubject() {
			// A selector naming only the CN still matches, even though the name checked next also
			// carries an e-mail part.
			etP beta = new etP(3, BetaPfx, "pw", "CN=Beta Partner");
			Assert.Equal("E=beta@example.com, CN=Beta Partner", beta.Ul());
			Assert.True(beta.Uv());
			Assert.Equal(1, beta.UJ());
			Assert.Equal(20, beta.Us().Length);
			// A wrong password fails to open the blob, and that failure comes out as ewr even with
			// the wildcard selector.
			Assert.Throws<ewr>(() => new etP(3, BetaPfx, "wrong", "*"));

			// A store of two public certificates as PEM text: picked by a name part, a common-name
			// prefix or an e-mail address; neither carries a private key.
			string store = Pem(AlphaDer) + Pem(BetaDer);
			// The lower-case selector still reaches the certificate whose common name starts with
			// an upper-case letter, so the prefix match ignores case.
			etP alpha = new etP(9, store, "", "alp");
			Assert.Equal("CN=Alpha, O=Test, C=US", alpha.Ul());
			// The same name is expected in two spellings, one with a space after each comma and
			// one without, so a comparison must use the matching form.
			Assert.Equal("CN=Alpha,O=Test,C=US", alpha.UT());
			Assert.False(alpha.Uv());
			Assert.Equal(0, alpha.Ue());
			etP publicBeta = new etP(9, store, "", "beta@example.com");
			// The e-mail selector on the public store reaches the same Beta certificate that the
			// PKCS#12 blob holds, compared here through UZ.
			Assert.Equal(beta.UZ(), publicBeta.UZ());
			// A selector of several parts matches even when it gives them in the reverse order, in
			// lower case and with a mixed-case address.
			Assert.Equal(beta.dA(), new etP(9, store, "", "cn=beta partner, e=BETA@example.com").dA());
			Assert.False(publicBeta.Uv());
			// The wildcard takes the first certificate in the store text, which is Alpha because
			// its PEM comes first.
			Assert.Equal("CN=Alpha, O=Test, C=US", new etP(9, store, "", "*").Ul());
			Assert.Equal(2, alpha.vr().Length);
			// A selector that matches no certificate raises error 281 instead of giving an empty
			// result.
			Assert.Equal(281, Assert.Throws<ewr>(() => new etP(9, store, "", "CN=Gamma")).E());
		}

		[Fact]
		public void HeaderBlocksParseFoldedLinesAndWriteBack() {
			Bha headers = new Bha();
			// The input has a line folded with CRLF and a tab, spaces around a quoted value, and
			// then a blank line, and text after the blank line is body, not a header.
			eLh.n(headers, "Content-Type: multipart/signed;\r\n\tprotocol=\"application/pkcs7-signature\"\r\nAS2-From:  \"Sender\" \r\n\r\nBody: not a header");
			Assert.Equal(2, headers.Count);
			// The lookup ignores case, and the CRLF-tab fold is joined with a single space.
			Assert.Equal("multipart/signed; protocol=\"application/pkcs7-signature\"", eLh.S(headers, "content-type"));
			Assert.Equal("Sender", eLh.t(eLh.S(headers, "AS2-FROM")));
			Assert.False(eLh.i(headers, "Body"));
			// A missing header yields an empty string rather than null.
			Assert.Equal("", eLh.S(headers, "Missing"));
			// Writing back puts one space after each colon, keeps the quotes but not the outer
			// spaces, puts each folded value on one line, and ends every header with CRLF, with no
			// blank line after the block.
			Assert.Equal("Content-Type: multipart/signed; protocol=\"application/pkcs7-signature\"\r\nAS2-From: \"Sender\"\r\n", eLh.C(headers));

			string[] errors = new string[1];
			// With an errors array, a bad first line puts a message in errors[0] and leaves the
			// collection empty: the two earlier headers and the valid line after the bad one are
			// all gone.
			eLh.n(headers, "Not a header line\r\nA: b", errors);
			Assert.NotNull(errors[0]);
			Assert.Empty(headers);
			// Without an errors array the same bad line is kept, and it is written back with a
			// leading space and no colon.
			eLh.n(headers, "Not a header line");
			Assert.Equal(" Not a header line\r\n", eLh.C(headers));
		}

		[Fact]
		public void CompactTimestampsRoundTripForOftpFields() {
			edz stamp = new edz(edz.B("20240229235958", false));
			string compact = stamp.P("");
			// The written form adds four zero digits after the seconds, giving 18 digits, and its
			// first eight are the date part that OFTP takes.
			Assert.Equal("202402292359580000", compact);
			Assert.Equal("20240229", compact.Substring(0, 8));
			// Reading the 18-digit form gives the same value as the 14-digit input, so the extra
			// digits are accepted on input.
			Assert.Equal(stamp.D(), new edz(edz.B(compact, false)).D());
			// A slash-separated month/day/year text with a spaced time reaches the same value, so
			// both layouts are accepted.
			Assert.Equal(edz.B("02/29/2024 23:59:58", false), stamp.D());
			// The +01:00 offset is taken off, so 23:59:58 is expected as 22:59:58.
			Assert.Equal("2024-02-29 22:59:58", new edz(edz.B("20240229235958+01:00", false)).t("yyyy-MM-dd HH:mm:ss"));
			Assert.True(new edz().g(5).BA(edz.w()) > 0);
		}
			[Fact]
		public void MimeMessagesRoundTripThroughTheirParts() {
			exY writer = new exY(null, new object());
			writer.C("multipart/related");
			writer.S("b-1");
			// The body holds a non-ASCII character, an equals sign and a CRLF, which the round
			// trip later has to keep exactly.
			exv text = new exv("Content-Type: text/plain\r\nContent-Description: note", 1, Encoding.UTF8.GetBytes("caf\u00e9 = 1\r\nend"));
			text.S("<p1>");
			exv binary = new exv();
			binary.gg(new byte[] { 0, 1, 2, 255, 13, 10 });
			binary.i("application/octet-stream");
			binary.u(2);
			binary.vQ("data.bin");
			binary.R("attachment");
			writer.fd().Add(text);
			writer.fd().Add(binary);
			// Only after writer.g() are the top-level headers and the body read back, each
			// separately.
			writer.g();
			// The boundary is quoted as a Content-Type parameter, and that is the only top-level
			// header line.
			Assert.Equal("Content-Type: multipart/related; boundary=\"b-1\"\r\n", writer.fh());
			// The body opens with CRLF before the first delimiter, and the text part is written
			// quoted-printable.
			Assert.StartsWith("\r\n--b-1\r\nContent-Type: text/plain\r\nContent-Transfer-Encoding: quoted-printable\r\n", Encoding.ASCII.GetString(writer.fO()));

			exY reader = new exY(null, new object());
			reader.o(writer.fh());
			reader.Y(writer.fO());
			// The reader is given the headers and the body separately, and the parts are read only
			// after u() runs.
			reader.u();
			Assert.Equal("multipart/related", reader.fe());
			Assert.Equal(2, reader.fd().Count);
			// Decoding the quoted-printable text restores the accented character and the CRLF
			// exactly.
			Assert.Equal("caf\u00e9 = 1\r\nend", Encoding.UTF8.GetString(reader.JP(0).ca()));
			Assert.Equal("<p1>", reader.JP(0).a());
			Assert.Equal("note", eLh.S(reader.JP(0).n(), "Content-Description"));
			// The binary part keeps the zero, 255, CR and LF bytes unchanged through encoding and
			// decoding.
			Assert.Equal(new byte[] { 0, 1, 2, 255, 13, 10 }, reader.JP(1).ca());
			Assert.Equal("data.bin", reader.JP(1).UO());
			Assert.Equal("application/octet-stream", reader.JP(1).F());

			// A body that is not multipart is one part carrying the message's own headers.
			reader.o("Content-Type: application/xml; charset=utf-8\r\n");
			// The same reader is reused: the new headers and body replace the earlier two-part
			// message.
			reader.Y(Encoding.ASCII.GetBytes("<a/>"));
			reader.u();
			Assert.Single(reader.fd());
			// The part's content type is expected without its charset parameter.
			Assert.Equal("application/xml", reader.JP(0).F());
			Assert.Equal("<a/>", Encoding.ASCII.GetString(reader.JP(0).ca()));

			// Parameter lookup ignores case in the name and strips the quotes around the value,
			// and the later format parameter does not affect it.
			Assert.Equal("utf-8", exP.g(exP.B("text/plain; charset=\"utf-8\"; format=flowed"), "CHARSET"));
		}
			[Fact]
		public void DigestsAlgorithmNamesAndEncodings() {
			// A lower-case name with a hyphen is accepted, as the later "SHA256" shows the form
			// without one is too.
			eiC digest = new eiC("sha-224");
			digest.k();
			digest.H(Encoding.ASCII.GetBytes("a"));
			// Only bytes 1 and 2 of "xbcx" are added, so the digest covers "abc" fed in two pieces
			// and matches the well-known SHA-224 value of "abc".
			digest.B(Encoding.ASCII.GetBytes("xbcx"), 1, 2);
			Assert.Equal("23097d223405d8228642a477bda255b32aadbce4bda0b3f7e36c9da7", ewa.Bt(digest.g()));
			Assert.Equal("ba7816bf8f01cfea414140de5dae2223b00361a396177a9cb410ff61f20015ad", ewa.Bt(eiC.S("SHA256", Encoding.ASCII.GetBytes("abc"))));
			// The expected text is the base64 form of the SHA-1 digest of "abc".
			Assert.Equal("qZk+NkcGgWq6PiVxeFDCbJzQ2J0=", Encoding.ASCII.GetString(eiC.Y(Encoding.ASCII.GetBytes("abc"))));
			// The expected text is the standard OID of AES-256 in CBC mode.
			Assert.Equal("2.16.840.1.101.3.4.1.42", eaL.a("aescbc256"));
			// Mapping the OID back yields the upper-case name.
			Assert.Equal("3DES", eaL.o(eaL.a("3des")));
			// Text that is already a dotted OID comes back unchanged.
			Assert.Equal("1.2.3", eaL.a("1.2.3"));

			eLw coder = new eLw(null, new object());
			coder.M(3);
			coder.w(Encoding.UTF8.GetBytes("a b*/\u00e9"));
			coder.tG(2);
			// Space, slash and each UTF-8 byte of the accented character become %XX with
			// upper-case hex, while the asterisk stays as it is.
			Assert.Equal("a%20b*%2F%C3%A9", Encoding.ASCII.GetString(coder.Ux()));
			// Feeding the encoded output back in and running the other direction restores the
			// original bytes.
			coder.H(coder.Ux());
			coder.tG(1);
			Assert.Equal("a b*/\u00e9", Encoding.UTF8.GetString(coder.Ur()));
			coder.M(1);
			coder.B(8);
			coder.w(new byte[9]);
			coder.tG(2);
			// Nine zero bytes give twelve base64 characters with no padding, since 9 is a multiple
			// of 3, and the output breaks after eight characters with CRLF.
			Assert.Equal("AAAAAAAA\r\nAAAA", Encoding.ASCII.GetString(coder.Ux()));
			coder.M(14);
			coder.w(new byte[] { 251, 255 });
			coder.tG(2);
			// Bytes 251 and 255 are "+/8=" in standard base64, and here they come out with - and _
			// in place of + and /, and no trailing =.
			Assert.Equal("-_8", Encoding.ASCII.GetString(coder.Ux()));
		}
			[Fact]
		public void JsonWriterPutsCommasBetweenItemsAcrossPieces() {
			exL writer = new exL(null, new object());
			writer.D();
			writer.M();
			writer.C("meta");
			writer.M();
			writer.j("type", "ISA", 2);
			writer.j("text", "a\"b", 2);
			writer.V();
			// The text taken here ends inside the still-open outer object, and the writer keeps
			// track that meta came before it.
			string first = writer.g(true);
			writer.C("segments");
			writer.H();
			writer.M();
			writer.V();
			writer.M();
			writer.V();
			writer.k();
			writer.V();
			// A quote inside a value is escaped with a backslash.
			Assert.Equal("{\"meta\":{\"type\":\"ISA\",\"text\":\"a\\\"b\"}", first);
			// The second piece starts with the comma that separates segments from meta, and the
			// two empty objects in the array are comma-separated too.
			Assert.Equal(",\"segments\":[{},{}]}", writer.g(true));

			// The expected steps are a, the bracketed step kept whole despite the slash inside its
			// quotes, and then c, with no empty step for the double slash. After c the test
			// expects false from steps.B().
			edx steps = new edx("/a/b[@n='x/y']//c", "/");
			steps.g(true);
			Assert.Equal("a", steps.E());
			Assert.Equal("b[@n='x/y']", steps.E());
			Assert.Equal("c", steps.E());
			Assert.False(steps.B());
		}
			/// <summary>
			/// Writes each parse event as markup-like text so that a whole run can be compared with
			/// one string, with an error shown as ! and its code.
			/// </summary>
			private sealed class JsonEvents : eNJ {
			public readonly StringBuilder Seen = new StringBuilder();
			public void UN() { Seen.Append("<doc>"); }
			public void Um() { Seen.Append("</doc>"); }
			public void vA(string name) { Seen.Append("<" + name + ">"); }
			public void vs(string text) { Seen.Append(text); }
			public void vc(string name) { Seen.Append("</" + name + ">"); }
			public void FireError(int code, string description) { Seen.Append("!" + code); }
		}

		[Fact]
		public void JsonIsParsedInPiecesIntoElementsAndATree() {
			JsonEvents events = new JsonEvents();
			exh parser = new exh(events, new object());
			parser.w(true);
			parser.B(true);
			string json = "{\"Release\": \"4010\", \"TransactionSet\": [{\"id\": \"ST\"}, {\"id\": \"B\\u0045G\", \"max\": 1}], \"ok\": true}";
			for (int i = 0; i < json.Length; i += 7) parser.RG(json.Substring(i, Math.Min(7, json.Length - i)));
			// Array items appear as elements with an empty name, and the escape decodes to E,
			// giving BEG.
			Assert.Equal("<doc><json><Release>4010</Release><TransactionSet><><id>ST</id></><><id>BEG</id><max>1</max></></TransactionSet><ok>true</ok></json></doc>", events.Seen.ToString());
			Assert.True(parser.RY("/json/Release"));
			Assert.Equal("4010", parser.Ey());
			exK second = parser.RR("/json/TransactionSet").R().V();
			Assert.Equal("BEG", second.R().GG());
			Assert.Equal("max", second.R().V().B());
			// A path to a missing element gives false rather than an error.
			Assert.False(parser.RY("/json/Missing"));

			JsonEvents broken = new JsonEvents();
			exh lenient = new exh(broken, new object());
			// On this parser, the bad literal is reported as error event 201 rather than thrown.
			lenient.RG("{\"a\": tru }");
			Assert.EndsWith("!201", broken.Seen.ToString());
			exh strict = new exh(null, new object());
			// This parser has H(true) set and no event sink, and the test expects the doubled
			// comma to throw ewr.
			strict.H(true);
			Assert.Throws<ewr>(() => strict.RG("[1,,2]"));
		}
	}
}
