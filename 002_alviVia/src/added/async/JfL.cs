using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// Reads a gzip file (RFC 1952), one member at a time (the async gzip component JuY extracts
	/// through it): t tells whether a member starts here, H reads its header (name Y, comment j,
	/// modification time w in ms, decoded with the encoding C), reads give its data and -1 at its end,
	/// mQ reads its trailer and throws error 127 when the CRC-32 or size differ, i moves on to the
	/// next member. Y() of JYP tells whether the input has run out; Nl counts the compressed bytes
	/// read, u the data bytes of the member. X(false) leaves the source open when QN closes.
	/// BouncyCastle's ZStream does the inflating.
	/// </summary>
	internal sealed class JfL : JYP, JfS {
		private readonly JaJ source;
		private readonly byte[] input = new byte[8192];
		private int inputPos;
		private int inputLen;
		private long consumed;
		private bool closeSource = true;
		private string encoding = "";
		private bool headerRead;
		private bool dataEnded;
		private bool trailerRead;
		private string name = "";
		private string comment = "";
		private long modified;
		private ZStream inflater;
		private readonly Yq crc = new Yq();
		private long produced;
		private long storedSize;

		public JfL(JaJ source) {
			this.source = source;
		}

		public void X(bool value) {
			closeSource = value;
		}

		public void C(string value) {
			encoding = value ?? "";
		}

		/// <summary>True when at least count input bytes are buffered (reading more if needed).</summary>
		private bool Have(int count) {
			if (inputLen - inputPos >= count) return true;
			System.Array.Copy(input, inputPos, input, 0, inputLen - inputPos);
			inputLen -= inputPos;
			inputPos = 0;
			while (inputLen < count) {
				int read = source.T(input, inputLen, input.Length - inputLen);
				if (read <= 0) {
					ended = true;
					return false;
				}
				inputLen += read;
			}
			return true;
		}

		private int Next() {
			if (!Have(1)) throw new IOException("Unexpected end of the gzip data.");
			consumed++;
			return input[inputPos++];
		}

		public bool t() {
			return Have(2) && input[inputPos] == 0x1f && input[inputPos + 1] == 0x8b;
		}

		public void H() {
			if (headerRead) return;
			if (Next() != 0x1f || Next() != 0x8b) throw new Jqo(102, "Invalid gzip header.");
			if (Next() != 8) throw new Jqo(102, "Unsupported gzip compression method.");
			int flags = Next();
			long seconds = 0;
			for (int i = 0; i < 4; i++) seconds |= (long)Next() << (8 * i);
			Next();
			Next();
			if ((flags & 4) != 0) {
				int length = Next() | (Next() << 8);
				for (int i = 0; i < length; i++) Next();
			}
			name = (flags & 8) != 0 ? ReadText() : "";
			comment = (flags & 16) != 0 ? ReadText() : "";
			if ((flags & 2) != 0) {
				Next();
				Next();
			}
			modified = seconds * 1000L;
			inflater = new ZStream();
			inflater.inflateInit(true);
			headerRead = true;
		}

		private string ReadText() {
			MemoryStream bytes = new MemoryStream();
			int b;
			while ((b = Next()) != 0) bytes.WriteByte((byte)b);
			Encoding decoder = JqY.bL(encoding) ? Encoding.GetEncoding("ISO-8859-1") : Encoding.GetEncoding(encoding);
			return decoder.GetString(bytes.ToArray());
		}

		public new string Y() {
			return name;
		}

		public string j() {
			return comment;
		}

		public long w() {
			return modified;
		}

		public long u() {
			return trailerRead ? storedSize : produced;
		}

		public long Nl() {
			return consumed;
		}

		public override int T(byte[] buffer, int offset, int count) {
			if (count == 0) return 0;
			if (!headerRead) H();
			if (dataEnded) return -1;
			inflater.next_out = buffer;
			inflater.next_out_index = offset;
			inflater.avail_out = count;
			while (inflater.avail_out == count) {
				if (!Have(1)) throw new IOException("Unexpected end of the gzip data.");
				inflater.next_in = input;
				inflater.next_in_index = inputPos;
				inflater.avail_in = inputLen - inputPos;
				int rc = inflater.inflate(JZlib.Z_NO_FLUSH);
				consumed += inflater.next_in_index - inputPos;
				inputPos = inflater.next_in_index;
				if (rc == JZlib.Z_STREAM_END) {
					dataEnded = true;
					break;
				}
				if (rc != JZlib.Z_OK && rc != JZlib.Z_BUF_ERROR) throw new IOException("Invalid gzip data: " + inflater.msg);
			}
			int read = count - inflater.avail_out;
			if (read == 0) return -1;
			crc.cW(buffer, offset, read);
			produced += read;
			return read;
		}

		public override Task<int> l(byte[] buffer, int offset, int count, CancellationToken token = default(CancellationToken)) {
			return Task.FromResult(T(buffer, offset, count));
		}

		public void mQ() {
			if (trailerRead) return;
			byte[] rest = new byte[4096];
			while (T(rest, 0, rest.Length) > 0) {
			}
			long storedCrc = 0;
			for (int i = 0; i < 4; i++) storedCrc |= (long)Next() << (8 * i);
			storedSize = 0;
			for (int i = 0; i < 4; i++) storedSize |= (long)Next() << (8 * i);
			trailerRead = true;
			if (storedCrc != crc.IA() || storedSize != (produced & 0xffffffffL)) throw new Jqo(127, "The CRC checksum is incorrect.");
		}

		public void i() {
			if (inflater != null) inflater.inflateEnd();
			inflater = null;
			headerRead = dataEnded = trailerRead = false;
			name = comment = "";
			modified = 0;
			crc.S();
			produced = storedSize = 0;
		}

		public override void QN() {
			if (closeSource) source.QN();
		}
	}
}
