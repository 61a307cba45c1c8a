using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Stream base of the async engine (twin of the sync family's BSi), with read and write members
	/// and their Task-based forms. Built on a .NET Stream (a), every member hands on to it;
	/// subclasses that produce or consume the bytes themselves override the members they serve.
	/// Reads return -1 at the end of the data.
	/// </summary>
	internal class JaJ {
		/// <summary>The "binary" transfer encoding of a MIME part's content (see ue.D).</summary>
		public const int Binary = 4;

		private readonly Stream stream;

		public JaJ() {
		}

		public JaJ(Stream stream) {
			this.stream = stream;
		}

		/// <summary>The .NET stream underneath (null for a stream that works on its own).</summary>
		public Stream a {
			get { return stream; }
		}

		private Stream Inner() {
			if (stream == null) throw new NotSupportedException("This stream does not support the operation.");
			return stream;
		}

		// ----- read -----

		/// <summary>Reads one byte, or -1 at the end.</summary>
		public virtual int Ql() {
			return Inner().ReadByte();
		}

		/// <summary>Reads up to count bytes into buffer at offset; the number read, or -1 at the end.</summary>
		public virtual int T(byte[] buffer, int offset, int count) {
			if (count == 0) return 0;
			int read = Inner().Read(buffer, offset, count);
			return read > 0 ? read : -1;
		}

		/// <summary>Reads up to buffer.Length bytes; the number read, or -1 at the end.</summary>
		public virtual int Wd(byte[] buffer) {
			return T(buffer, 0, buffer.Length);
		}

		/// <summary>Reads up to count bytes into buffer at offset; the number read, or -1 at the end.</summary>
		public virtual async Task<int> l(byte[] buffer, int offset, int count, CancellationToken token = default(CancellationToken)) {
			if (count == 0) return 0;
			if (stream == null) return T(buffer, offset, count);
			int read = await stream.ReadAsync(buffer, offset, count, token);
			return read > 0 ? read : -1;
		}

		/// <summary>Reads up to buffer.Length bytes; the number read, or -1 at the end.</summary>
		public virtual Task<int> WG(byte[] buffer) {
			return l(buffer, 0, buffer.Length, CancellationToken.None);
		}

		/// <summary>Reads up to count bytes into buffer at offset; the number read, or -1 at the end.</summary>
		public Task<int> l(byte[] buffer, int offset, int count) {
			return l(buffer, offset, count, CancellationToken.None);
		}

		/// <summary>Reads up to count bytes into buffer at offset; the number read, or -1 at the end.</summary>
		public Task<int> k(byte[] buffer, int offset, int count) {
			return l(buffer, offset, count, CancellationToken.None);
		}

		/// <summary>Bytes that can be read without waiting (what is left of a seekable stream, else 0).</summary>
		public virtual int Qe() {
			if (stream == null || !stream.CanSeek) return 0;
			return (int)Math.Min(int.MaxValue, Math.Max(0L, stream.Length - stream.Position));
		}

		/// <summary>
		/// Moves by count bytes (back when negative) and returns how far it moved. A stream that
		/// cannot seek skips forward by reading and does not move back.
		/// </summary>
		public virtual long KT(long count) {
			Stream s = Inner();
			if (s.CanSeek) {
				long target = Math.Max(0L, Math.Min(s.Length, s.Position + count));
				long moved = target - s.Position;
				s.Position = target;
				return moved;
			}
			if (count <= 0) return 0;
			byte[] buffer = new byte[(int)Math.Min(count, 65536L)];
			long skipped = 0;
			while (skipped < count) {
				int read = s.Read(buffer, 0, (int)Math.Min(buffer.Length, count - skipped));
				if (read <= 0) break;
				skipped += read;
			}
			return skipped;
		}

		/// <summary>The stream can seek (so KT can move back).</summary>
		public virtual bool Kh() {
			return stream != null && stream.CanSeek;
		}

		// ----- write -----

		/// <summary>Writes count bytes of buffer from offset.</summary>
		public virtual void O(byte[] buffer, int offset, int count) {
			Inner().Write(buffer, offset, count);
		}

		/// <summary>Writes one byte.</summary>
		public virtual void Wr(int value) {
			O(new byte[] { (byte)value }, 0, 1);
		}

		/// <summary>Writes all of buffer.</summary>
		public virtual void Wr(byte[] buffer) {
			O(buffer, 0, buffer.Length);
		}

		/// <summary>Writes text, one byte per char.</summary>
		public virtual void Wr(string text) {
			Wr(JqY.F().GetBytes(text));
		}

		/// <summary>Writes the low byte of value.</summary>
		public virtual void Wr(long value) {
			Wr((int)value);
		}

		/// <summary>Writes the low byte of value.</summary>
		public virtual void Wr(char value) {
			Wr((int)value);
		}

		/// <summary>Writes count bytes of buffer from offset.</summary>
		public virtual async Task N(byte[] buffer, int offset, int count, CancellationToken token) {
			if (stream == null) {
				O(buffer, offset, count);
				return;
			}
			await stream.WriteAsync(buffer, offset, count, token);
		}

		/// <summary>Writes count bytes of buffer from offset.</summary>
		public Task Al(byte[] buffer, int offset, int count) {
			return N(buffer, offset, count, CancellationToken.None);
		}

		/// <summary>Flushes what is written to the .NET stream underneath.</summary>
		public virtual void QT() {
			if (stream != null) stream.Flush();
		}

		/// <summary>Flushes what is written to the .NET stream underneath.</summary>
		public virtual async Task Wx(CancellationToken token) {
			if (stream == null) {
				QT();
				return;
			}
			await stream.FlushAsync(token);
		}

		/// <summary>Flushes what is written.</summary>
		public Task t() {
			return Wx(CancellationToken.None);
		}

		// ----- close -----

		/// <summary>Closes the .NET stream underneath.</summary>
		public virtual void QN() {
			if (stream != null) stream.Dispose();
		}

		// ----- conversions -----

		/// <summary>A System.IO.Stream view of a JaJ (reads and writes go through it).</summary>
		public static implicit operator Stream(JaJ stream) {
			if (stream == null) return null;
			return stream.stream != null && stream.GetType() == typeof(JaJ) ? stream.stream : new Adapter(stream);
		}

		/// <summary>A JaJ over a System.IO.Stream (the JaJ itself when the stream is a view of one).</summary>
		public static explicit operator JaJ(Stream stream) {
			if (stream == null) return null;
			Adapter view = stream as Adapter;
			return view != null ? view.Source : new JaJ(stream);
		}

		private sealed class Adapter : Stream {
			internal readonly JaJ Source;

			internal Adapter(JaJ source) {
				Source = source;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }

			public override int Read(byte[] buffer, int offset, int count) {
				int n = Source.T(buffer, offset, count);
				return n < 0 ? 0 : n;
			}

			public override async Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token) {
				int n = await Source.l(buffer, offset, count, token);
				return n < 0 ? 0 : n;
			}

			public override void Write(byte[] buffer, int offset, int count) {
				Source.O(buffer, offset, count);
			}

			public override Task WriteAsync(byte[] buffer, int offset, int count, CancellationToken token) {
				return Source.N(buffer, offset, count, token);
			}

			public override void Flush() {
				Source.QT();
			}

			public override Task FlushAsync(CancellationToken token) {
				return Source.Wx(token);
			}

			protected override void Dispose(bool disposing) {
				if (disposing) Source.QN();
				base.Dispose(disposing);
			}

			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
