using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// A random-access file of the engine (read-only "r" or read-write "rw"), or the same over bytes
	/// in memory: a file pointer that reads and writes move on, seeking and resizing.
	/// </summary>
	internal class JYr
	{
		private readonly Stream stream;
		private readonly bool owned = true;

		public JYr(byte[] data)
		{
			this.stream = new MemoryStream(data ?? new byte[0], false);
		}

		public JYr(string path, string mode)
		{
			bool write = mode != null && mode.IndexOf('w') >= 0;
			this.stream = write
				? new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite)
				: new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
		}

		public JYr(Jox file, string mode) : this(file.fX(), mode)
		{
		}

		/// <summary>
		/// Over an engine stream: the stream itself when it can seek, else a copy of what is left of
		/// it. The caller's stream stays open (S does not close it), so the file can be read again.
		/// </summary>
		public JYr(JaJ source)
		{
			Stream inner = source.a;
			if (inner == null || !inner.CanSeek)
			{
				MemoryStream copy = new MemoryStream();
				((Stream)source).CopyTo(copy);
				copy.Position = 0;
				inner = copy;
			}
			this.stream = inner;
			this.owned = false;
		}

		/// <summary>The next byte, or -1 at the end.</summary>
		public int a()
		{
			return this.stream.ReadByte();
		}

		/// <summary>The next byte (0 at the end).</summary>
		public byte j()
		{
			int value = this.stream.ReadByte();
			return value < 0 ? (byte)0 : (byte)value;
		}

		/// <summary>Reads up to count bytes; the number read, or -1 at the end.</summary>
		public async Task<int> a(byte[] buffer, int offset, int count)
		{
			int read = await this.stream.ReadAsync(buffer, offset, count).ConfigureAwait(false);
			return read == 0 && count > 0 ? -1 : read;
		}

		/// <summary>Reads up to buffer.Length bytes; the number read, or -1 at the end.</summary>
		public Task<int> i(byte[] buffer)
		{
			return a(buffer, 0, buffer.Length);
		}

		/// <summary>Reads up to count bytes at once; the number read, or -1 at the end.</summary>
		public int M(byte[] buffer, int offset, int count)
		{
			int read = this.stream.Read(buffer, offset, count);
			return read == 0 && count > 0 ? -1 : read;
		}

		/// <summary>Reads up to buffer.Length bytes at once; the number read, or -1 at the end.</summary>
		public int n(byte[] buffer)
		{
			return M(buffer, 0, buffer.Length);
		}

		/// <summary>Skips up to count bytes (not past the end); the number skipped.</summary>
		public int E(int count)
		{
			long skip = Math.Max(0, Math.Min(count, this.stream.Length - this.stream.Position));
			this.stream.Position += skip;
			return (int)skip;
		}

		/// <summary>Writes the bytes at the file pointer.</summary>
		public void S(byte[] data)
		{
			this.stream.Write(data, 0, data.Length);
		}

		/// <summary>Writes count bytes at the file pointer.</summary>
		public Task S(byte[] data, int offset, int count)
		{
			return this.stream.WriteAsync(data, offset, count);
		}

		/// <summary>The file pointer.</summary>
		public long D()
		{
			return this.stream.Position;
		}

		/// <summary>Moves the file pointer.</summary>
		public void j(long position)
		{
			this.stream.Position = position;
		}

		/// <summary>The length of the file.</summary>
		public long V()
		{
			return this.stream.Length;
		}

		/// <summary>Sets the length of the file (cuts it or extends it).</summary>
		public void a(long length)
		{
			this.stream.SetLength(length);
		}

		/// <summary>Closes the file (one opened over a caller's stream stays open).</summary>
		public void S()
		{
			if (this.owned) this.stream.Dispose();
		}
	}
}
