using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Base of the zip writer AsyncZipWriter: the archive output s, the compressor P of entry data, and the
	/// traditional encryption keys v (null when the entry is not encrypted that way), which every
	/// compressed byte passes through on its way out. X, R and B write little-endian numbers.
	/// </summary>
	internal abstract class Jfg
	{
		protected internal JqK s;
		protected internal JfM P;
		protected internal JYz v;
		private readonly byte[] buffer = new byte[65536];
		private readonly byte[] number = new byte[8];

		protected Jfg(JqK output, JfM compressor)
		{
			s = output;
			P = compressor;
		}

		protected internal void X(int value)
		{
			Number(value, 4);
		}

		protected internal void R(int value)
		{
			Number(value, 2);
		}

		protected internal void B(long value)
		{
			Number(value, 8);
		}

		private void Number(long value, int count)
		{
			for (int i = 0; i < count; i++) number[i] = (byte)(value >> (8 * i));
			s.AN(number, 0, count);
		}

		/// <summary>Writes count compressed bytes of the buffer, encrypted when v is set.</summary>
		public void QI(byte[] data, int count)
		{
			s.AN(Encrypt(data, count), 0, count);
		}

		private Task QIAsync(byte[] data, int count)
		{
			return s.Am(Encrypt(data, count), 0, count);
		}

		private byte[] Encrypt(byte[] data, int count)
		{
			if (v == null) return data;
			byte[] output = new byte[count];
			for (int i = 0; i < count; i++)
			{
				output[i] = (byte)(data[i] ^ v.o());
				v.j(data[i]);
			}
			return output;
		}

		/// <summary>Ends the entry's data: the compressor's last bytes go out.</summary>
		public virtual void mb()
		{
			P.Y();
			while (!P.M())
			{
				int count = P.AK(buffer, 0, buffer.Length);
				if (count > 0) QI(buffer, count);
			}
		}

		public virtual async Task mA()
		{
			P.Y();
			while (!P.M())
			{
				int count = await P.AI(buffer, 0, buffer.Length);
				if (count > 0) await QIAsync(buffer, count);
			}
		}

		/// <summary>Ends the data and closes the output.</summary>
		public virtual async Task mW()
		{
			await mA();
			s.mv();
		}

		public virtual void Ay(byte[] data, int offset, int count)
		{
			P.H(data, offset, count);
			while (!P.V())
			{
				int done = P.AK(buffer, 0, buffer.Length);
				if (done > 0) QI(buffer, done);
			}
		}

		public virtual async Task Ae(byte[] data, int offset, int count)
		{
			P.H(data, offset, count);
			while (!P.V())
			{
				int done = await P.AI(buffer, 0, buffer.Length);
				if (done > 0) await QIAsync(buffer, done);
			}
		}
	}
}
