using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// A random-access file of the async engine ("r" read-only, "rw" read-write, created when missing):
	/// a file pointer that reads and writes move on.
	/// </summary>
	internal sealed class Jag
	{
		private readonly FileStream stream;

		public Jag(string path, string mode)
		{
			if (mode == "r")
				stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			else if (mode == "rw")
				stream = new FileStream(path, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read);
			else
				throw new IOException("Invalid file mode: " + mode);
		}

		public Jag(Jox file, string mode) : this(file.fX(), mode)
		{
		}

		/// <summary>Moves the file pointer (past the end, a write there extends the file).</summary>
		public void P(long position)
		{
			stream.Seek(position, SeekOrigin.Begin);
		}

		/// <summary>The file pointer.</summary>
		public long S()
		{
			return stream.Position;
		}

		/// <summary>Cuts or extends the file to the length.</summary>
		public void a(long length)
		{
			stream.SetLength(length);
		}

		/// <summary>Writes count bytes at the file pointer.</summary>
		public Task j(byte[] buffer, int offset, int count)
		{
			return stream.WriteAsync(buffer, offset, count);
		}

		/// <summary>Writes count bytes at the file pointer at once.</summary>
		public void O(byte[] buffer, int offset, int count)
		{
			stream.Write(buffer, offset, count);
		}

		/// <summary>Reads up to count bytes; the number read, or -1 at the end.</summary>
		public async Task<int> D(byte[] buffer, int offset, int count)
		{
			if (count == 0) return 0;
			int read = await stream.ReadAsync(buffer, offset, count).ConfigureAwait(false);
			return read == 0 ? -1 : read;
		}

		/// <summary>The next line without its end (CR, LF or CRLF), one char a byte; "" at the end of the file.</summary>
		public string C()
		{
			StringBuilder line = new StringBuilder();
			int value;
			while ((value = stream.ReadByte()) != -1)
			{
				if (value == '\n') break;
				if (value == '\r')
				{
					int next = stream.ReadByte();
					if (next != '\n' && next != -1) stream.Position--;
					break;
				}
				line.Append((char)value);
			}
			return line.ToString();
		}

		/// <summary>Closes the file.</summary>
		public void k()
		{
			stream.Dispose();
		}
	}
}
