using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia {
	/// <summary>
	/// Reads a bzip2 archive decompressed (the async bzip2 component Juh extracts through it): E tells
	/// whether a bzip2 stream ("BZh") is there to read, q (or n(false)) starts decoding it, n(true)
	/// marks the data as ended; reads give -1 at the end. a is the size of the archive (for progress),
	/// S(false) leaves the source open when QN closes. BouncyCastle's CBZip2InputStream does the work.
	/// </summary>
	internal sealed class JuN : JaJ {
		private readonly Source input;
		private readonly long size;
		private CBZip2InputStream decoder;
		private bool ended;
		private bool closeSource = true;

		public JuN(JaJ source) : this(source, source.Qe()) {
		}

		public JuN(JaJ source, long size) {
			this.input = new Source(source);
			this.size = size;
		}

		public void S(bool value) {
			closeSource = value;
		}

		public long a() {
			return size;
		}

		public bool E() {
			if (decoder != null) return !ended;
			return input.Peek(0) == 'B' && input.Peek(1) == 'Z' && input.Peek(2) == 'h';
		}

		public void q() {
			if (decoder == null) decoder = new CBZip2InputStream(input);
			ended = false;
		}

		public void n(bool value) {
			if (value) ended = true;
			else q();
		}

		public override int T(byte[] buffer, int offset, int count) {
			if (count == 0) return 0;
			if (ended) return -1;
			q();
			int read = decoder.Read(buffer, offset, count);
			if (read <= 0) {
				ended = true;
				return -1;
			}
			return read;
		}

		public override int Ql() {
			byte[] one = new byte[1];
			return T(one, 0, 1) == 1 ? one[0] : -1;
		}

		public override void QN() {
			if (closeSource) input.Inner.QN();
		}

		/// <summary>The compressed source as a Stream that can look ahead a few bytes.</summary>
		private sealed class Source : Stream {
			internal readonly JaJ Inner;
			private readonly byte[] ahead = new byte[4];
			private int aheadCount;

			internal Source(JaJ inner) {
				Inner = inner;
			}

			internal int Peek(int index) {
				while (aheadCount <= index) {
					int b = Inner.Ql();
					if (b < 0) return -1;
					ahead[aheadCount++] = (byte)b;
				}
				return ahead[index];
			}

			public override int Read(byte[] buffer, int offset, int count) {
				if (count == 0) return 0;
				if (aheadCount > 0) {
					int n = System.Math.Min(count, aheadCount);
					System.Array.Copy(ahead, 0, buffer, offset, n);
					System.Array.Copy(ahead, n, ahead, 0, aheadCount - n);
					aheadCount -= n;
					return n;
				}
				int read = Inner.T(buffer, offset, count);
				return read > 0 ? read : 0;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new System.NotSupportedException(); } }
			public override long Position { get { throw new System.NotSupportedException(); } set { throw new System.NotSupportedException(); } }
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
			public override void SetLength(long value) { throw new System.NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
		}
	}
}
