/*
 * Collects written bytes in the 131072-byte array k, with W as the next free index, and passes k
 * and W to channel only when the array is full or on a flush. O and N copy byte by byte through
 * Wr(int), so on both paths a full buffer is emptied through the synchronous M. Only Wx goes
 * through the awaited w.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using alviVia;

namespace alviVia
{
	// Buffered output stream that writes its data through a channel.
	internal sealed class Jir : JaJ
	{
		protected internal int W;	//Index of next data byte in the buffer.
		private Jiv channel = null;
		protected internal byte[] k = new byte[131072];
		
		internal Jir(Jiv target) : base()
		{
			channel = target;
		}
		
		// Write a byte to the output stream.
		public override void Wr(int value)
		{
			if (!(W < 131072))
			{
				M();
			}
			k[W++] = (byte)(value & 0xff);
		}
		
		public override void Wr(byte[] buffer)
		{
			O(buffer, 0, buffer.Length);
		}
		
		public override void O(byte[] buffer, int offset, int count)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			else if (!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length) || (offset + count) < 0)
			{
				throw new Exception();
			}
			else if (count == 0)
			{
				return ;
			}
			
			for (int index = 0; index < count; index++)
			{
				Wr(buffer[offset + index]);
			}
		}
		
		public override async Task N(byte[] buffer, int offset, int count, CancellationToken cancellationToken)
		{
			if (buffer == null)
			{
				throw new NullReferenceException();
			}
			else if (!(offset >= 0 && offset <= buffer.Length && count >= 0 && offset + count <= buffer.Length) || (offset + count) < 0)
			{
				throw new Exception();
			}
			else if (count == 0)
			{
				return ;
			}
			
			for (int index = 0; index < count; index++)
			{
				Wr(buffer[offset + index]);
			}
		}
		
		public override void Wr(string text)
		{
			Wr(JqY.Ux(text));
		}
		
		public override void Wr(long value)
		{
			// Narrowed to int and then masked to its low 8 bits in Wr(int), so 0x1234 stores 0x34.
			Wr((int) value);
		}
		
		public override void Wr(char value)
		{
			Wr((int) value);
		}
		
		public override void QT()
		{
			M();
		}
		
		public override async Task Wx(CancellationToken cancellationToken)
		{
			await w().ConfigureAwait(false);
		}
		
		public override void QN()
		{
			M();
		}
		
		// Flush the internal buffer.
		protected internal void M()
		{
			if (channel == null)
			{
				throw new Jqo(106, Jiu.YP(106));
			}
			
			// W is reset only after channel.j returns, so if that call throws, W keeps its count
			// of bytes in k.
			channel.j(k, W);
			W = 0;
		}
		
		protected internal async Task w()
		{
			if (channel == null)
			{
				throw new Jqo(106, Jiu.YP(106));
			}
			
			await channel.D(k, W);
			W = 0;
		}
	}
}
