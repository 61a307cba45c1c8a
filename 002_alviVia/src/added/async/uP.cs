using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Delimited reader of the async engine, used to take a MIME entity apart: it reads a stream
	/// up to a delimiter (R; a blank line ends a header block, "--" and the boundary end a body
	/// part). C gives the bytes before the next delimiter and steps over it. With k(true) a
	/// delimiter counts only at the start of a line (as a MIME boundary must stand), so the line
	/// end before it stays with the data.
	/// </summary>
	internal sealed class uP {
		private readonly JaJ input;
		private byte[] delimiter;
		private bool lineStart;
		private byte[] buffer = new byte[8192];
		private int start;
		private int end;
		private bool atEnd;
		private bool atLineStart = true;

		public uP(JaJ input, byte[] delimiter) {
			this.input = input;
			this.delimiter = delimiter ?? Jqf.k;
		}

		/// <summary>Whether a delimiter counts only at the start of a line.</summary>
		public void k(bool value) {
			lineStart = value;
		}

		/// <summary>Sets the delimiter and reads ahead enough of the input to recognise it.</summary>
		public async Task R(byte[] value) {
			delimiter = value ?? Jqf.k;
			await Fill(delimiter.Length);
		}

		/// <summary>
		/// The bytes up to the next delimiter, which is read past; at the end of the input, what
		/// is left (null once nothing is left).
		/// </summary>
		public async Task<byte[]> C() {
			MemoryStream result = new MemoryStream();
			bool any = false;
			while (true) {
				await Fill(delimiter.Length);
				if (start == end) {
					return any ? result.ToArray() : null;
				}
				any = true;
				if (delimiter.Length > 0 && (!lineStart || atLineStart) && end - start >= delimiter.Length && Matches()) {
					start += delimiter.Length;
					atLineStart = delimiter[delimiter.Length - 1] == 10;
					return result.ToArray();
				}
				// Every byte that cannot begin a delimiter is data; a byte that may begin one
				// waits for enough input to tell (at the end of the input it is data too).
				if (delimiter.Length > 0 && end - start < delimiter.Length && !atEnd) {
					continue;
				}
				byte b = buffer[start++];
				result.WriteByte(b);
				atLineStart = b == 10;
			}
		}

		private bool Matches() {
			for (int i = 0; i < delimiter.Length; i++) {
				if (buffer[start + i] != delimiter[i]) {
					return false;
				}
			}
			return true;
		}

		/// <summary>Reads on until at least wanted + 1 bytes are buffered, or the input ends.</summary>
		private async Task Fill(int wanted) {
			while (!atEnd && end - start < wanted + 1) {
				if (start > 0) {
					Buffer.BlockCopy(buffer, start, buffer, 0, end - start);
					end -= start;
					start = 0;
				}
				if (end == buffer.Length) {
					Array.Resize(ref buffer, buffer.Length * 2);
				}
				int count = await input.k(buffer, end, buffer.Length - end);
				if (count <= 0) {
					atEnd = true;
				} else {
					end += count;
				}
			}
		}
	}
}
