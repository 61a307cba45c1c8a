/*
 * Models one MIME attachment for WS-Security SOAP-with-Attachments processing, holding its header
 * values and its body in up to three temporary buffers (content, originalContent, encodedContent)
 * created under tempPath. Bodies arrive as raw content or through sourceStream, which is pulled
 * into content lazily. EncodeAsync, Encode or em move bytes between content (or originalContent)
 * and encodedContent. ED and the byte readers ev/eU emit the cached header block followed by the
 * encoded body. w hashes the body, optionally prefixed by headers, for signing. V replaces content
 * with JMa.E output and, under the Attachment-Complete scope, parses headers and body back out of
 * it.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace alviVia
{	
	internal sealed class JMq:Jqr
	{
		private JoP description = new JoP();

		private JoP disposition = new JoP();

		private JoP contentId = new JoP();

		private JoP location = new JoP();

		private JoP contentType = new JoP();

		private JoP partName = new JoP();

		private JoP fileName = new JoP();

		private JoP headerText = new JoP();

		/// <summary>
		/// -1 until EE or Ey sets it; 2 makes BuildHeaders write base64 and sends Encode,
		/// EncodeAsync and em through the uB encoder, while any other value is labelled binary and
		/// copied unchanged.
		/// </summary>
		private int transferEncoding = -1;

		private JoP digestAlgorithm = new JoP();

		private JoP signatureTransform = new JoP();

		private JoP encryptionScope = new JoP();

		private bool transformEnabled = false;

		private JoP tempPath = new JoP();

		/// <summary>
		/// content is the working body, originalContent holds JMa.S output or the pre-V body, and
		/// encodedContent holds the transfer-encoded form; each is created lazily from tempPath.
		/// </summary>
		private JMv content = null;

		private JMv originalContent = null;

		private JMv encodedContent = null;

		/// <summary>
		/// When set, k copies straight from this stream, and X, Encode, EncodeAsync and g pull it
		/// into content only when content.D() holds.
		/// </summary>
		private JaJ sourceStream = null;

		private bool closeSource = true;

		private JaJ pendingStream = null;

		private bool processed = false;

		private bool enabled = true;

		private bool required = false;

		private JoP contentFile = new JoP();

		/// <summary>
		/// Built once by BuildHeaders (it returns early once this has length), then reused by ED,
		/// ev and eU.
		/// </summary>
		private JoP headerBlock = new JoP();

		/// <summary>
		/// Shared by ev and eU: positions below the header length index headerBlock, and later
		/// positions read from contentReader.
		/// </summary>
		private long readPosition = 0L;

		private JaJ contentReader = null;

		private JoP scratch = new JoP();

		private bool initialized = false;

		private bool quoteParameters = true;

		public JMq()
		{
			// Sets the default Attachment-Content-Signature-Transform; with the Content-Only
			// encryption scope and sha256 digest below, these defaults stay in force until q, n,
			// EW or L change them.
			q(0);
			encryptionScope.M("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Only");
			digestAlgorithm.M("sha256");
		}

		public JMq(string a): this()
		{
			contentFile.M(a);
		}

		public void E(string a)
		{
			// Only the first call takes effect, so the tempPath given here is the one every buffer
			// created later uses.
			if (initialized)
			{
				return;
			}
			initialized = true;
			tempPath.M(a);
			// When a content file name was given to the constructor, that file backs content;
			// otherwise a fresh temporary buffer is used.
			if (contentFile.L() > 0)
			{
				content = new JMv(contentFile.ToString());
				content.a(tempPath.F());
			}
			else
			{
				content = new JMv(tempPath.F(), "");
			}
		}

		public void P(bool a)
		{
			quoteParameters = a;
		}

		public void j(JoP a)
		{
			a.wb(description);
		}

		public void D(JoP a)
		{
			a.wb(disposition);
		}

		public void t(JoP a)
		{
			a.wb(location);
		}

		public void S(JoP a)
		{
			a.wb(contentId);
		}

		public void M(string a)
		{
			contentId.M(a);
		}

		public void V(JoP a)
		{
			a.wb(contentType);
		}

		public void H(string a)
		{
			contentType.M(a);
			headerBlock.H();
		}

		public async System.Threading.Tasks.Task k(Jqz a)
		{
			// A set sourceStream takes priority over content; only IOExceptions from the content
			// path are wrapped in Jqo.
			if (sourceStream != null)
			{
				await JMa.i(sourceStream, a);
				return;
			}
			try
			{
				await eK().n(a);
			}
			catch (IOException ex)
			{
				throw new Jqo(ex);
			}
		}

		public async System.Threading.Tasks.Task<byte[]> eA()
		{
			Jqz jqz = new Jqz();
			await k(jqz);
			return jqz.H();
		}

		public async System.Threading.Tasks.Task i(byte[] a)
		{
			await Y(a, 0, a.Length);
		}

		public async System.Threading.Tasks.Task Y(byte[] a, int m, int y)
		{
			try
			{
				await eK().B(a, m, y);
			}
			catch (IOException ex)
			{
				throw new Jqo(ex);
			}
		}

		public async System.Threading.Tasks.Task o(byte[] a, int m, int y)
		{
			// Passing false only ensures encodedContent exists, without running EncodeAsync, so
			// these bytes land in the encoded buffer as they are.
			JMv encoded = await GetEncodedAsync(false);
			await encoded.R().Al(a, m, y);
		}

		public bool g(string a)
		{
			// Both IDs are wrapped in angle brackets when missing before comparison, e.g. stored
			// part1 and argument <part1> both become <part1> and so match.
			if (JqY.bL(a))
			{
				return true;
			}
			string text = contentId.F();
			if (!text.StartsWith("<", StringComparison.Ordinal))
			{
				text = "<" + text + ">";
			}
			if (!a.StartsWith("<", StringComparison.Ordinal))
			{
				a = "<" + a + ">";
			}
			return JqY.KQ(text, a);
		}

		/// <summary>
		/// Writes Content-Description, -Disposition, -ID, -Location and -Type lines in that fixed
		/// order, each only when present and each ended by Jqf.R; this output feeds both
		/// BuildHeaders and the complete-transform digest in w.
		/// </summary>
		public void B(JoP a)
		{
			JoP descriptionText = new JoP();
			j(descriptionText);
			descriptionText.M(Ya.i(descriptionText.F()));
			if (descriptionText.L() > 0)
			{
				a.j("Content-Description: ");
				a.w(descriptionText.t());
				a.w(Jqf.R);
			}
			JoP dispositionText = new JoP();
			D(dispositionText);
			if (dispositionText.L() > 0)
			{
				a.j("Content-Disposition: ");
				a.w(dispositionText.t());
				a.w(Jqf.R);
			}
			JoP idText = new JoP();
			S(idText);
			if (idText.L() > 0)
			{
				// The ID is bracketed only when neither the < test nor the > test passes, so a
				// value carrying just one bracket is written as is.
				if (!idText.wL("<") && !idText.ww(">"))
				{
					JoP bracketed = new JoP();
					bracketed.j("<");
					bracketed.j(idText.F());
					bracketed.j(">");
					idText.wb(bracketed);
				}
				a.j("Content-ID: ");
				a.w(idText.t());
				a.w(Jqf.R);
			}
			JoP locationText = new JoP();
			t(locationText);
			if (locationText.L() > 0)
			{
				locationText.M(Ya.i(locationText.F()));
				a.j("Content-Location: ");
				a.w(locationText.t());
				a.w(Jqf.R);
			}
			JoP typeText = new JoP();
			V(typeText);
			if (typeText.L() > 0)
			{
				a.j("Content-Type: ");
				a.w(typeText.t());
				a.w(Jqf.R);
			}
		}

		public bool eW()
		{
			return transformEnabled;
		}

		public void X(bool a)
		{
			transformEnabled = a;
		}

		public void L(string a)
		{
			digestAlgorithm.M(a);
		}

		public void n(string a)
		{
			signatureTransform.M(a);
		}

		public string eQ()
		{
			return signatureTransform.F();
		}

		public void q(int a)
		{
			// 1 selects the Complete transform, which makes w hash the headers too; 0 and every
			// other value select the Content transform.
			switch (a)
			{
			case 0:
				signatureTransform.M("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
				break;
			case 1:
				signatureTransform.M("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform");
				break;
			default:
				signatureTransform.M("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Content-Signature-Transform");
				break;
			}
		}

		public void EW(string a)
		{
			encryptionScope.M(a);
		}

		public async System.Threading.Tasks.Task<JaJ> X(bool a, JMv m, Jqz y, bool z)
		{
			JaJ result = null;
			JMv current = eK();
			// When a is true, a pending sourceStream is first pulled into content.
			if (a && er() != null && content.D())
			{
				await LoadSourceAsync();
			}
			result = current.V();
			current.M();
			// Only text/xml and application/xml bodies take this branch: the raw bytes are
			// collected into y, the text is run through JMa.n with the Exclusive XML
			// Canonicalization URI, and the result replaces either content (z false) or the
			// caller's buffer m (z true).
			if (JMq.EB(contentType.F()))
			{
				await JMa.i(result, y);
				string text = JMa.n(y.F(), "", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
				if (z)
				{
					current.M();
					await m.g(JqY.Ux(text));
					m.M();
					result = m.V();
				}
				else
				{
					current.w();
					await current.g(JqY.Ux(text));
					current.M();
					result = current.V();
				}
				text = null;
			}
			return result;
		}

		public async System.Threading.Tasks.Task<bool> w(JoP a, bool m, JoP y, bool z)
		{
			// m both builds the header block and lets X load a pending sourceStream.
			if (m)
			{
				BuildHeaders();
			}
			JMv buffer = new JMv(tempPath.F(), "");
			Jqz canonical = new Jqz();
			JaJ stream = await X(m, buffer, canonical, z);
			HashAlgorithm hash = null;
			HashAlgorithm canonicalHash = null;
			try
			{
				hash = dL.F(digestAlgorithm.F());
				// canonical only receives bytes in X's XML branch, so other content types get a
				// single digest.
				if (canonical.D() > 0)
				{
					canonicalHash = dL.F(digestAlgorithm.F());
				}
				// Under the Complete transform, the header lines plus JY.g are fed into both
				// digests before any body bytes, so the digest covers the headers as well as the
				// body.
				if (signatureTransform.z("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete-Signature-Transform"))
				{
					JoP headers = new JoP();
					B(headers);
					byte[] headerBytes = headers.t();
					hash.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
					hash.TransformBlock(JY.g, 0, JY.g.Length, null, 0);
					if (canonicalHash != null)
					{
						canonicalHash.TransformBlock(headerBytes, 0, headerBytes.Length, null, 0);
						canonicalHash.TransformBlock(JY.g, 0, JY.g.Length, null, 0);
					}
				}
			}
			catch (CryptographicException)
			{
				// A digest algorithm name that dL.F cannot turn into a hash returns false instead
				// of throwing.
				return false;
			}
			try
			{
				await Jv.P(hash, stream);
				if (canonicalHash != null)
				{
					byte[] canonicalBytes = canonical.H();
					canonicalHash.TransformFinalBlock(canonicalBytes, 0, canonicalBytes.Length);
				}
			}
			catch (Exception)
			{
				// Any failure while hashing the stream or canonical bytes is reported as false,
				// and a and y are left untouched.
				return false;
			}
			a.E(dL.L(hash));
			if (canonicalHash != null && y != null)
			{
				y.E(dL.L(canonicalHash));
			}
			return true;
		}

		public void EE(ue a)
		{
			contentType.M(a.B());
			contentId.M(a.t());
			disposition.M(a.D());
			// Header names are matched exactly, so a later matching header overwrites an earlier
			// one, and differently cased names are ignored.
			for (int i = 0; i < a.Y().Count; i++)
			{
				hw header = (hw)a.Y()[i];
				if (header.n().Equals("Content-Location"))
				{
					location.M(header.i());
				}
				else if (header.n().Equals("Content-Description"))
				{
					description.M(header.i());
				}
			}
			headerText.M(a.X());
			transferEncoding = a.L();
			partName.M(a.u());
			fileName.M(a.KJ());
		}

		public void EO(JoP a)
		{
			a.wb(headerText);
		}

		public void Ey(int a)
		{
			transferEncoding = a;
		}

		public JMv eK()
		{
			if (content == null)
			{
				content = new JMv(tempPath.F(), "");
			}
			return content;
		}

		public void EP(JMv a)
		{
			if (content != null && !object.ReferenceEquals(content, a))
			{
				// The previous buffer gets B called on it unless the same instance is being set
				// again.
				content.B();
			}
			content = a;
		}

		private void LoadSource()
		{
			Jqz a = new Jqz();
			JMa.j(er(), a);
			content.S(a.H());
		}

		private async System.Threading.Tasks.Task LoadSourceAsync()
		{
			Jqz buffer = new Jqz();
			await JMa.i(er(), buffer);
			await content.g(buffer.H());
		}

		private JMv GetOriginalContent()
		{
			if (originalContent == null)
			{
				originalContent = new JMv(tempPath.F(), "");
			}
			return originalContent;
		}

		private void Encode()
		{
			JaJ source = null;
			JMv original = GetOriginalContent();
			// Bytes placed in originalContent (by g) take precedence over content as the encoding
			// source.
			if (!original.D())
			{
				original.M();
				source = original.V();
			}
			if (source == null)
			{
				if (er() != null && eK().D())
				{
					LoadSource();
				}
				content.M();
				source = content.V();
			}
			JaJ target = encodedContent.R();
			encodedContent.w();
			uB encoder = new uB(null, new object());
			encoder.o(source);
			encoder.H(target);
			// With transferEncoding 2 the uB encoder does the whole transfer; otherwise the body
			// is copied unchanged in 4096-byte chunks.
			if (transferEncoding == 2)
			{
				encoder.L(1);
				encoder.V();
				return;
			}
			byte[] array = new byte[4096];
			int num;
			while ((num = source.Wd(array)) > 0)
			{
				target.O(array, 0, num);
			}
		}

		private async System.Threading.Tasks.Task EncodeAsync()
		{
			JaJ source = null;
			JMv original = GetOriginalContent();
			if (!original.D())
			{
				original.M();
				source = original.V();
			}
			if (source == null)
			{
				if (er() != null && eK().D())
				{
					await LoadSourceAsync();
				}
				content.M();
				source = content.V();
			}
			JaJ target = encodedContent.R();
			encodedContent.w();
			uB encoder = new uB(null, new object());
			await encoder.V(source);
			await encoder.C(target);
			if (transferEncoding == 2)
			{
				encoder.L(1);
				await encoder.M();
				return;
			}
			byte[] array = new byte[4096];
			int num;
			while ((num = await source.WG(array)) > 0)
			{
				await target.Al(array, 0, num);
			}
		}

		public async System.Threading.Tasks.Task em()
		{
			// Reverses EncodeAsync: encodedContent is read back into content, decoded through uB
			// when transferEncoding is 2, otherwise copied unchanged.
			encodedContent.M();
			JaJ source = encodedContent.V();
			JaJ target = eK().R();
			content.w();
			uB decoder = new uB(null, new object());
			await decoder.V(source);
			await decoder.C(target);
			if (transferEncoding == 2)
			{
				decoder.L(1);
				await decoder.B();
				return;
			}
			byte[] array = new byte[4096];
			int num;
			while ((num = await source.WG(array)) > 0)
			{
				await target.Al(array, 0, num);
			}
		}

		private void BuildDisposition()
		{
			// Disposition is rebuilt as attachment plus name and filename parameters, quoted
			// unless P(false) was called; partName a and fileName b.txt give attachment; name="a";
			// filename="b.txt".
			if (partName.L() > 0 || fileName.L() > 0)
			{
				disposition.M("attachment");
				if (partName.L() > 0)
				{
					if (quoteParameters)
					{
						disposition.j("; name=\"" + partName.F() + "\"");
					}
					else
					{
						disposition.j("; name=" + partName.F());
					}
				}
				if (fileName.L() > 0)
				{
					if (quoteParameters)
					{
						disposition.j("; filename=\"" + fileName.F() + "\"");
					}
					else
					{
						disposition.j("; filename=" + fileName.F());
					}
				}
			}
		}

		private void BuildHeaders()
		{
			if (headerBlock.L() != 0)
			{
				return;
			}
			BuildDisposition();
			B(headerBlock);
			// The header block ends with Jqf.R twice, so the blank line separating headers from
			// body is part of headerBlock.
			headerBlock.w(JqY.Ux("Content-Transfer-Encoding: "));
			if (transferEncoding == 2)
			{
				headerBlock.w(JqY.Ux("base64"));
			}
			else
			{
				headerBlock.w(JqY.Ux("binary"));
			}
			headerBlock.w(Jqf.R);
			headerBlock.w(Jqf.R);
		}

		private JMv GetEncoded(bool encodeIfEmpty)
		{
			if (encodedContent == null)
			{
				encodedContent = new JMv(tempPath.F(), "");
			}
			if (encodeIfEmpty && encodedContent.D())
			{
				Encode();
			}
			return encodedContent;
		}

		private async System.Threading.Tasks.Task<JMv> GetEncodedAsync(bool encodeIfEmpty)
		{
			if (encodedContent == null)
			{
				encodedContent = new JMv(tempPath.F(), "");
			}
			if (encodeIfEmpty && encodedContent.D())
			{
				await EncodeAsync();
			}
			return encodedContent;
		}

		public async System.Threading.Tasks.Task ED(JaJ a)
		{
			BuildHeaders();
			// Headers are written first; GetEncodedAsync(true) then encodes the body if the
			// encoded buffer is empty, and that buffer has B called on it after streaming.
			a.Wr(headerBlock.t());
			JMv encoded = await GetEncodedAsync(true);
			byte[] buf = new byte[4096];
			encoded.M();
			JaJ source = encoded.V();
			int num;
			while ((num = await source.WG(buf)) > 0)
			{
				await a.Al(buf, 0, num);
			}
			encoded.B();
		}

		public int ev()
		{
			BuildHeaders();
			// For a 50-byte header block, calls 0 to 49 return header bytes, and call 50 opens the
			// encoded body and returns its first byte.
			if (readPosition >= 0 && readPosition < headerBlock.L())
			{
				int result = headerBlock.t()[(int)readPosition];
				readPosition++;
				return result;
			}
			if (readPosition == headerBlock.L())
			{
				JMv encoded = GetEncoded(true);
				encoded.M();
				contentReader = encoded.V();
			}
			readPosition++;
			if (contentReader != null)
			{
				return contentReader.Ql();
			}
			// Before the body reader is opened (for example, readPosition was moved negative), -1
			// is returned.
			return -1;
		}

		public async System.Threading.Tasks.Task<int> eU()
		{
			BuildHeaders();
			if (readPosition >= 0 && readPosition < headerBlock.L())
			{
				int result = headerBlock.t()[(int)readPosition];
				readPosition++;
				return result;
			}
			if (readPosition == headerBlock.L())
			{
				JMv encoded = await GetEncodedAsync(true);
				encoded.M();
				contentReader = encoded.V();
			}
			readPosition++;
			if (contentReader != null)
			{
				return contentReader.Ql();
			}
			return -1;
		}

		public async System.Threading.Tasks.Task V(JoJ a, string m, JoP y)
		{
			// The current body moves to originalContent, releasing any earlier original, so the
			// pre-transform bytes stay available.
			if (originalContent != null)
			{
				originalContent.B();
			}
			originalContent = content;
			originalContent.M();
			JMv decrypted = new JMv(tempPath.F(), "");
			try
			{
				JMa.E(originalContent.V(), decrypted.R(), m, a);
			}
			catch (Exception ex)
			{
				decrypted.B();
				throw new Jqo(ex);
			}
			if (encryptionScope.z("http://docs.oasis-open.org/wss/oasis-wss-SwAProfile-1.1#Attachment-Complete"))
			{
				decrypted.M();
				try
				{
					uP parser = new uP(decrypted.V(), Jqf.njj);
					parser.k(false);
					await parser.R(Jqf.njj);
					byte[] headers = await parser.C();
					Jqq jqq = new Jqq(false);
					if (headers == null || !JMa.t(this, headers, jqq))
					{
						throw new Jqo(1224, "Cannot parse the decrypted attachment heaaders.");
					}
					try
					{
						// JwP.M writes the parsed body into encodedContent, so a fresh buffer is
						// swapped in temporarily and then adopted as content; the caller's encoded
						// buffer is restored afterwards.
						JMv saved = encodedContent;
						encodedContent = new JMv(tempPath.F(), "");
						await JwP.M(this, parser, y);
						content = encodedContent;
						encodedContent = saved;
					}
					catch (IOException)
					{
						throw new Jqo(1224, "Cannot parse the decrypted attachment content.");
					}
				}
				finally
				{
					decrypted.B();
				}
			}
			else
			{
				content = decrypted;
			}
		}

		public async System.Threading.Tasks.Task g(JoJ a, string m)
		{
			// Writes the JMa.S output of the body into originalContent, which Encode and
			// EncodeAsync then prefer as their source.
			if (er() != null && content.D())
			{
				await LoadSourceAsync();
			}
			content.M();
			JaJ source = content.V();
			JaJ target = GetOriginalContent().R();
			JMa.S(source, target, m, a);
		}

		public bool ed()
		{
			return processed;
		}

		public void Et(bool a)
		{
			processed = a;
		}

		public bool eG()
		{
			return enabled;
		}

		public void ES(bool a)
		{
			required = a;
		}

		public JaJ er()
		{
			return sourceStream;
		}

		public void EM(JaJ a)
		{
			sourceStream = a;
		}

		public async System.Threading.Tasks.Task EV(byte[] a)
		{
			await eK().g(a);
		}

		public async System.Threading.Tasks.Task EH(Jqz a)
		{
			await eK().n(a);
		}

		public void ex()
		{
			// When EX(false) was called, the stream is left open; otherwise it is closed once,
			// with IOException ignored, and cleared so repeat calls do nothing.
			if (!closeSource)
			{
				return;
			}
			if (sourceStream != null)
			{
				try
				{
					sourceStream.QN();
				}
				catch (IOException)
				{
				}
				sourceStream = null;
			}
		}

		public override string ToString()
		{
			return contentId.F() + ":" + contentType.F();
		}

		public void ef()
		{
			// Calls B on each buffer that exists, then closes the source stream subject to the
			// closeSource setting.
			if (content != null)
			{
				content.B();
			}
			if (originalContent != null)
			{
				originalContent.B();
			}
			if (encodedContent != null)
			{
				encodedContent.B();
			}
			ex();
		}

		public void EU(JoP a)
		{
			a.wb(partName);
		}

		public void Ek(string a)
		{
			partName.M(a);
		}

		public void Ei(JoP a)
		{
			a.wb(fileName);
		}

		public void Eg(string a)
		{
			fileName.M(a);
		}

		public static bool EB(string a)
		{
			// The match is done by JqY.KQ against exactly text/xml and application/xml; this
			// decides whether X canonicalizes the body.
			if (!JqY.KQ(a, "text/xml"))
			{
				return JqY.KQ(a, "application/xml");
			}
			return true;
		}

		public void EX(bool a)
		{
			closeSource = a;
		}
	}
}
