/*
 * Hands out bytes from the 131072-byte array M, where kkf is the next index to read and i how many
 * entries are valid. When those run out, t calls channel.E with M and 131072 and takes a positive
 * result as the new i. Ql returns one byte as 0 to 255, or -1 when that refill yields nothing. T
 * and l both build on Ql, so both read synchronously.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using alviVia;

namespace alviVia
{
	// Buffered input stream that reads its data through a channel.
	internal sealed class Jiz : JaJ
	{
		protected internal int kkf;				//current index from which to read from buffer
		protected internal int i;					//number of bytes currently in the buffer
		private Jiv channel = null;
		protected internal byte[] M = new byte[131072];
		
		internal Jiz(Jiv source) : base()
		{
			this.channel = source;
		}
		
		// Read the next byte from the input stream.
		public override int Ql()
		{
			int value = - 1;
			
			if (!(kkf < this.i))
			{
				t();
				if (this.i == 0)
					return value;
			}
			
			value = M[kkf++] & 0xff;
			return value;
		}
		
		public override int Wd(byte[] buffer)
		{
			return T(buffer, 0, buffer.Length);
		}
		
		public override async Task<int> WG(byte[] buffer)
		{
			return await k(buffer, 0, buffer.Length).ConfigureAwait(false);
		}
		
		
		public override int T(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			else if (!(offset >= 0 && count >= 0) || count > buffer.Length - offset)
			{
				throw new Exception();
			}
			else if (count == 0)
			{
				return 0;
			}
			
			// -1 comes back only when not even the first byte is available. After that, an end or
			// an IOException just stops the loop, and the count read so far is returned. Example:
			// count 10 with 3 bytes left returns 3; the next call returns -1 if the channel still
			// yields nothing.
			int value = Ql();
			if (value == - 1)
				return - 1;
			buffer[offset] = (byte) value;

			int read = 1;
			
			try
			{
				for (; read < count; read++)
				{
					value = Ql();
					if (value == - 1)
						break;
					buffer[offset + read] = (byte) value;
				}
			}
			catch (IOException)
			{
			}
			return read;
		}
		
		public override async Task<int> l(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			else if (!(offset >= 0 && count >= 0) || count > buffer.Length - offset)
			{
				throw new Exception();
			}
			else if (count == 0)
			{
				return 0;
			}
			
			int value = Ql();
			if (value == - 1)
				return - 1;
			buffer[offset] = (byte) value;

			int read = 1;
			
			try
			{
				for (; read < count; read++)
				{
					value = Ql();
					if (value == - 1)
						break;
					buffer[offset + read] = (byte) value;
				}
			}
			catch (IOException)
			{
			}
			return read;
		}
			
		protected internal void t()
		{
			if (this.channel == null)
			{
				throw new Jqo(105, Jiu.YP(105));
			}
			kkf = 0;
			this.i = 0;
			int read = this.channel.E(this.M, 131072);
			if (read > 0)
			{
				this.i = read;
			}
		}
		
		protected internal async Task w()
		{
			if (channel == null)
			{
				throw new Jqo(105, Jiu.YP(105));
			}
			kkf = 0;
			this.i = 0;
			int read = await channel.P(M, 131072);
			if (read > 0)
			{
				this.i = read;
			}
		}
	}
}
