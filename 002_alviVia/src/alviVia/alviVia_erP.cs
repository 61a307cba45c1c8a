/*
 * Holds three stream helpers. erP computes the Adler-32 checksum with modulus 65521 and sums
 * starting at 1 and 0; erJ calls source.R() when reader.D() holds and then returns reader.E(8);
 * ere sends written data through an err built over a BPB on the target stream and an era codec at
 * the given level.
 */
namespace alviVia
{
	using System.IO;

    internal sealed class erP : eif
	{
		internal int G;
		internal int w;
		internal int M = 65521;

		public erP()
		{
			G = 1;
			w = 0;
		}


		public void WK(byte[] data, int offset, int length)
		{
			for (int index = offset; index < offset + length; index++)
			{
				// Both sums stay below 65521; for the single byte 97, G becomes 98 and w becomes
				// 98, so Ur gives 0x00620062.
				G = (G + (data[index] & 255)) % M;
				w = (w + G) % M;
			}
		}

		public long Ur()
		{
			return ((long)w << 16) + G;
		}

		public byte[] Ux()
		{
			long checksum = Ur();
			byte[] result = new byte[4];
			for (int index = 0; index < 4; index++)
			{
				// The four bytes are written most significant first.
				result[index] = (byte)((checksum >> (24 - (8 * index))) & 255);
			}
			return result;
		}
	}

    internal sealed class erJ : BSi
	{
		private ezh reader = null;
		private ezC source = null;

		public erJ(ezh reader, ezC source)
		{
			this.reader = reader;
			this.source = source;
		}


		public override int vW()
		{
			if (this.reader.D())
			{
				this.source.R();
			}
			return this.reader.E(8);
		}
	}

    internal sealed class ere : erz, ezd
	{
		public ere(BSi stream, int level, ezd handler) : base ()
		{
			this.R = new BPB(stream, handler);
            era codec = new era(level);
            codec.rO(this);
			this.t = new err(this.R, codec);
			this.M = true;
		}

		protected internal override void xb()
		{
		}

		public override void WQ(byte[] data, int offset, int length)
		{
			this.t.g(data, offset, length);
		}

		protected internal override void xA()
		{
		}

		public void Wh(byte[] data, int offset, int length)
		{
			try
			{
				// Write errors in this path are passed on to the caller.
				this.t.M(data, length);
			}
			catch (IOException)
			{
				throw;
			}
		}
	}

}
