using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// Writes what it is given as one gzip member (RFC 1952) into a sink: the header carries the name
	/// (E), the comment (i) and the modification time (n, ms since 1970) in the given encoding, a sets
	/// the level (0 to 9, -1 the default); QN writes the CRC-32 and size trailer and closes the sink
	/// when M(true) asked it to. The async gzip and tar components (JuY, Jur) write through it; the
	/// JfC owner they pass (when writing to the progress event) gets every compressed byte too.
	/// BouncyCastle's ZOutputStream does the deflating.
	/// </summary>
	internal sealed class Jfi : JaJ {
		private readonly Output output;
		private readonly string encoding;
		private string name = "";
		private string comment = "";
		private long modified;
		private int level = JZlib.Z_DEFAULT_COMPRESSION;
		private ZOutputStream deflater;
		private readonly Yq crc = new Yq();
		private long size;
		private bool finished;

		/// <summary>A member without name or comment (JJw compresses payloads so).</summary>
		public Jfi(JaJ sink) : this(sink, "UTF-8", null) {
		}

		public Jfi(JaJ sink, string encoding, object owner) {
			this.output = new Output(sink, owner as JfC);
			this.encoding = encoding;
		}

		public void E(string value) {
			name = value ?? "";
		}

		public void i(string value) {
			comment = value ?? "";
		}

		public void n(long milliseconds) {
			modified = milliseconds;
		}

		public void a(int value) {
			level = value;
		}

		public void M(bool closeSink) {
			output.CloseSink = closeSink;
		}

		private ZOutputStream Deflater() {
			if (deflater != null) return deflater;
			byte[] nameBytes = Encode(name), commentBytes = Encode(comment);
			int flags = (nameBytes.Length > 0 ? 8 : 0) | (commentBytes.Length > 0 ? 16 : 0);
			long seconds = modified > 0 ? modified / 1000 : 0;
			byte[] header = { 0x1f, 0x8b, 8, (byte)flags, (byte)seconds, (byte)(seconds >> 8), (byte)(seconds >> 16), (byte)(seconds >> 24), 0, 255 };
			output.Write(header, 0, header.Length);
			if (nameBytes.Length > 0) { output.Write(nameBytes, 0, nameBytes.Length); output.WriteByte(0); }
			if (commentBytes.Length > 0) { output.Write(commentBytes, 0, commentBytes.Length); output.WriteByte(0); }
			deflater = new ZOutputStream(output, level, true);
			return deflater;
		}

		private byte[] Encode(string text) {
			if (text.Length == 0) return new byte[0];
			return JqY.bL(encoding) ? Encoding.GetEncoding("ISO-8859-1").GetBytes(text) : Encoding.GetEncoding(encoding).GetBytes(text);
		}

		public override void O(byte[] buffer, int offset, int count) {
			Deflater().Write(buffer, offset, count);
			crc.cW(buffer, offset, count);
			size += count;
		}

		public override Task N(byte[] buffer, int offset, int count, CancellationToken token) {
			O(buffer, offset, count);
			return Task.CompletedTask;
		}

		public override void QN() {
			if (finished) return;
			finished = true;
			Deflater().Finish();
			long sum = crc.IA();
			byte[] trailer = { (byte)sum, (byte)(sum >> 8), (byte)(sum >> 16), (byte)(sum >> 24), (byte)size, (byte)(size >> 8), (byte)(size >> 16), (byte)(size >> 24) };
			output.Write(trailer, 0, trailer.Length);
			output.Close();
		}

		/// <summary>
		/// Where the compressed bytes of Jfi, Jut and Jui go: the sink (if any) and the JfC owner
		/// (if any); closing closes the sink only when CloseSink is set.
		/// </summary>
		internal sealed class Output : Stream {
			private readonly JaJ sink;
			private readonly JfC owner;
			internal bool CloseSink;

			internal Output(JaJ sink, JfC owner) {
				this.sink = sink;
				this.owner = owner;
			}

			public override void Write(byte[] buffer, int offset, int count) {
				if (count == 0) return;
				if (sink != null) sink.O(buffer, offset, count);
				if (owner != null) {
					byte[] copy = new byte[count];
					System.Array.Copy(buffer, offset, copy, 0, count);
					owner.AQ(copy, 0, count);
				}
			}

			public override void Flush() {
				if (sink != null) sink.QT();
			}

			public override void Close() {
				if (CloseSink && sink != null) sink.QN();
				base.Close();
			}

			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new System.NotSupportedException(); } }
			public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
			public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
			public override void SetLength(long value) { throw new System.NotSupportedException(); }
		}
	}
}
