/*
 * Buffers bytes from one of three sources (a supplied JaJ stream, a named file opened through Jaw,
 * or an in-memory byte array) and serves reads, peeks, skips and pushback over that buffer. The
 * setters Y, R and X each reset the reader first, so only the newest source is set, and OpenInput
 * picks the stream, then the file, then the data when the first fill needs it. Reads advance
 * position, while the peek methods copy from position without moving it. QN closes the opened
 * input and empties the buffer, and Qy does that and also clears every source.
 */
using System;

namespace alviVia
{
	internal class wJ : JaJ
	{
		/// <summary>
		/// Closes any opened input, swallowing failures so a broken source cannot stop the reset,
		/// then restores every field to its initial value. Each source setter calls it first.
		/// </summary>
		public virtual void Qy() 
		{
			try
			{
				QN();
			}
			catch (Exception)
			{
			}
			this.data = JY.bil;
			this.fileName = string.Empty;
			this.stream = null;
			this.closeStream = true;
			this.input = null;
			this.buffer = new byte[1024];
			this.limit = 0;
			this.position = 0;
		}

		public string M() 
		{
			return JqY.Uv(this.data);
		}

		public void Y(string b) 
		{
			this.Qy();
			if (b == null)
				b = string.Empty;
			this.data = JqY.Up(b);
		}

		public string w() 
		{
			return this.fileName;
		}

		public void R(string b) 
		{
			this.Qy();
			if (b == null)
				b = string.Empty;
			this.fileName = b;
		}

		public void X(JaJ b) 
		{
			this.Qy();
			this.stream = b;
		}

		public bool B() 
		{
			return this.closeStream;
		}

		/// <summary>
		/// Only decides whether QN closes a stream passed to X; inputs opened from a file name or
		/// the byte array are closed regardless.
		/// </summary>
		public void B(bool b) 
		{
			this.closeStream = b;
		}

		private void OpenInput() 
		{
			// QN sets input back to null, so the next fill opens it again from the source fields.
			if (this.input == null)
			{
				if (this.stream != null)
				{
					this.input = this.stream;
				}
				else if (this.fileName.Length > 0)
				{
					this.input = new Jaw(this.fileName);
				}
				else
					this.input = new JaB(this.data);
			}
		}

		/// <summary>
		/// Before the first fill this reports the whole size of the chosen source; once open, it is
		/// the unread buffered bytes plus whatever the input reports.
		/// </summary>
		public override int Qe() 
		{
			if (this.input != null)
			{
				return this.Buffered() + this.input.Qe();
			}
			else
			{
				if (this.stream != null)
				{
					return this.stream.Qe();
				}
				else if (this.fileName.Length > 0)
				{
					long bLength = new Jox(this.fileName).S();
					if (bLength > int.MaxValue)
					{
						throw new System.IO.IOException("the file's size is bigger than int.MaxValue(0x7FFFFFFF)");
					}
					return (int)bLength;
				}
				else
					return this.data.Length;
			}
		}

		public override int Ql() 
		{
			byte[] one = new byte[1];
			int count = this.T(one, 0, 1);
			if (count > 0)
			{
				// Masks to 0–255 so byte 0xFF gives 255 rather than a negative; end of input
				// throws Jqo instead of returning a sentinel.
				return one[0] & 0xFF;
			}
			else
				throw new Jqo(0, "no more data to read");
		}

		public override int Wd(byte[] b) 
		{
			return this.T(b, 0, b.Length);
		}

		public override async System.Threading.Tasks.Task<int> WG(byte[] b) 
		{
			return await ((JaJ)this).k(b, 0, b.Length);
		}

		/// <summary>
		/// Loops until d bytes are copied or a fill adds nothing, so it returns fewer than d at end
		/// of input and 0 when none remain; c and d are the offset and count in b.
		/// </summary>
		public override int T(byte[] b, int c, int d) 
		{
			if (d == 0)
			{
				return 0;
			}

			int nread = 0;
			while (d > 0)
			{
				if (this.Buffered() == 0)
				{
					this.FillBuffer();
					if (this.Buffered() == 0)
						break;
				}
				int copy = Math.Min(d, this.Buffered());
				Array.Copy(this.buffer, this.position, b, c, copy);
				this.position += copy;
				c += copy;
				d -= copy;
				nread += copy;
			}
			return nread;
		}

		public override async System.Threading.Tasks.Task<int> l(byte[] b, int c, int d, System.Threading.CancellationToken cancellationToken) 
		{
			if (d == 0)
			{
				return 0;
			}

			int nread = 0;
			while (d > 0)
			{
				if (this.Buffered() == 0)
				{
					await this.FillBufferAsync();
					if (this.Buffered() == 0)
						break;
				}
				int copy = Math.Min(d, this.Buffered());
				Array.Copy(this.buffer, this.position, b, c, copy);
				this.position += copy;
				c += copy;
				d -= copy;
				nread += copy;
			}
			return nread;
		}

		public override void QN() 
		{
			this.buffer = new byte[1024];
			this.position = 0;
			this.limit = 0;
			if (this.input != null)
			{
				// A stream the caller supplied is closed only when closeStream is set; file and
				// byte-array inputs opened here are always closed.
				if (this.stream == null)
				{
					this.input.QN();
				}
				else if (this.closeStream)
				{
					this.input.QN();
				}
				this.input = null;
			}
		}

		public async System.Threading.Tasks.Task<int> k() 
		{
			int skipped = 0;
			byte[] one = new byte[1];
			// Peeks one byte with this.k and consumes it through the base-class k reached by the
			// cast only when it is space, tab, CR or LF; the first other byte stays unread.
			while (await this.k(one, 0, one.Length) > 0)
			{
				char ch = (char)(one[0] & 0xFF);
				if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n')
					break;
				skipped++;
				await ((JaJ)this).k(one, 0, 1);
			}
			return skipped;
		}

		/// <summary>
		/// Peek: copies from position without advancing it. The buffer first grows to hold d bytes,
		/// and a single fill runs when fewer are buffered, so the count can be less than d.
		/// </summary>
		public async System.Threading.Tasks.Task<int> k(byte[] b, int c, int d) 
		{
			if (d > this.buffer.Length)
			{
				this.EnsureCapacity(d);
			}
			int count = d;
			if (this.Buffered() < d)
			{
				await this.FillBufferAsync();
				count = Math.Min(d, this.Buffered());
			}
			Array.Copy(this.buffer, this.position, b, c, count);
			return count;
		}

		public async System.Threading.Tasks.Task<string> a(int b) 
		{
			byte[] nextBuf = new byte[b];
			int nread = await this.k(nextBuf, 0, nextBuf.Length);
			// A short peek is an error here, unlike u, which returns what it got.
			if (nread < b)
			{
				throw new Jqo(0, "No enough bytes to peek.");
			}
			return JqY.Uj(nextBuf);
		}

		public async System.Threading.Tasks.Task<string> w(char b) 
		{
			int nBufferSize = 0;
			while (true)
			{
				// The scan offset is relative to position, so it stays valid after FillBufferAsync
				// compacts unread bytes to the start; the buffer grows by 1024 once the scanned
				// bytes fill it.
				if ((nBufferSize + this.position) == this.limit)
				{
					if (nBufferSize >= this.buffer.Length)
						this.EnsureCapacity(this.buffer.Length + 1024);
					await this.FillBufferAsync();
				}
				// If a fill added nothing, input ended before the delimiter and the empty string
				// is returned.
				if (this.limit > (nBufferSize + this.position))
				{
					if (this.buffer[nBufferSize + this.position] == b)
					{
						// Returns the bytes from position through the delimiter without consuming
						// them: with "ab\n" buffered and b '\n', the length is 3.
						return JqY.UC(this.buffer, this.position, nBufferSize + 1);
					}
				}
				else
					return string.Empty;
				nBufferSize++;
			}
		}

		public async System.Threading.Tasks.Task<string> u(int b) 
		{
			byte[] buf = new byte[b];
			int nread = await this.k(buf, 0, buf.Length);
			return JqY.UC(buf, 0, nread);
		}

		public async System.Threading.Tasks.Task P(int b) 
		{
			byte[] local_buf = new byte[4096];
			while (b > 0)
			{
				// Consumes through the base-class k reached by the cast, in chunks of at most 4096
				// bytes, and throws Jqo if input ends before b bytes are skipped.
				int nread = await ((JaJ)this).k(local_buf, 0, Math.Min(b, local_buf.Length));
				if (nread == 0)
					break;
				b = b - nread;
			}
			if (b > 0)
				throw new Jqo(0, "No enough bytes to skip.");
		}

		public void H(byte[] b) 
		{
			// When the bytes fit in the consumed space before position they are written just ahead
			// of it; otherwise the unread bytes shift right by b.Length and b goes to offset 0,
			// e.g. position 2, 5 unread, 3 pushed gives limit 8.
			if (b.Length <= this.position)
			{
				this.position -= b.Length;
				Array.Copy(b, 0, this.buffer, this.position, b.Length);
			}
			else
			{
				int oldCur = this.Buffered();
				if (b.Length + oldCur > this.buffer.Length)
				{
					this.EnsureCapacity(b.Length + oldCur);
				}
				if (oldCur > 0)
				{
					Array.Copy(this.buffer, this.position, this.buffer, b.Length, oldCur);
				}
				Array.Copy(b, 0, this.buffer, 0, b.Length);
				this.limit = oldCur + b.Length;
				this.position = 0;
			}
		}

		private int Buffered() 
		{
			return this.limit - this.position;
		}

		private void FillBuffer() 
		{
			// Compacts unread bytes to offset 0 so the read can use the space after them; with
			// none left, position and limit simply return to 0.
			if (this.position > 0)
			{
				int remains = this.Buffered();
				if (remains > 0)
				{
					Array.Copy(this.buffer, this.position, this.buffer, 0, remains);
					this.position = 0;
					this.limit = remains;
				}
				else
				{
					this.position = 0;
					this.limit = 0;
				}
			}
			// A failure to open or read the input is thrown, so it is not taken for end of input.
			try
			{
				if (this.input == null)
				{
					this.OpenInput();
				}
				// Reads at most the free tail, so a full buffer asks the input for 0 bytes.
				int nbytes = this.input.T(this.buffer, this.limit, this.buffer.Length - this.limit);
				if (nbytes > 0)
				{
					this.limit += nbytes;
				}
			}
			catch (Exception ex)
			{
				throw new Jqo(ex);
			}
		}

		private async System.Threading.Tasks.Task FillBufferAsync() 
		{
			if (this.position > 0)
			{
				int remains = this.Buffered();
				if (remains > 0)
				{
					Array.Copy(this.buffer, this.position, this.buffer, 0, remains);
					this.position = 0;
					this.limit = remains;
				}
				else
				{
					this.position = 0;
					this.limit = 0;
				}
			}
			try
			{
				if (this.input == null)
				{
					this.OpenInput();
				}
				int nbytes = await this.input.k(this.buffer, this.limit, this.buffer.Length - this.limit);
				if (nbytes > 0)
				{
					this.limit += nbytes;
				}
			}
			catch (Exception ex)
			{
				throw new Jqo(ex);
			}
		}

		private void EnsureCapacity(int b) 
		{
			if (b > this.buffer.Length)
			{
				// Rounds up to a multiple of 1024, e.g. 1500 becomes 2048; unread bytes move to
				// offset 0 of the new array.
				int newLength = (b + 1024 - 1) / 1024 * 1024;
				byte[] newBuf = new byte[newLength];
				if (this.Buffered() > 0)
				{
					Array.Copy(this.buffer, this.position, newBuf, 0, this.Buffered());
					// Buffered is read before position is zeroed, so limit gets the old unread
					// count.
					this.limit = this.Buffered();
					this.position = 0;
					this.buffer = newBuf;
				}
				else
				{
					this.buffer = newBuf;
					this.position = 0;
					this.limit = 0;
				}
			}
		}

		private byte[] data = JY.bil;
		private string fileName = string.Empty;

		private JaJ stream = null;

		private bool closeStream = true;

		private JaJ input = null;

		private byte[] buffer = new byte[1024];

		/// <summary>
		/// Unread bytes are buffer[position..limit), with 0 &lt;= position &lt;= limit &lt;=
		/// buffer.Length.
		/// </summary>
		private int limit = 0;

		private int position = 0;
	}
}
