using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Writes a zip archive as a stream through the zip writer AsyncZipWriter: to an engine stream, and to the
	/// component (a JfC) that gets every byte of it when it streams the archive itself (either may be
	/// null). Nothing can be patched afterwards, so every entry's CRC and sizes follow its data in a
	/// data descriptor.
	/// </summary>
	internal sealed class Jqi : IAsyncZipArchiveWriter, JqK
	{
		private readonly JaJ stream;
		private readonly JfC target;
		private readonly JfM compressor;
		private readonly AsyncZipWriter zip;
		private bool close = true;

		public Jqi(JaJ stream, JfM compressor, string encoding, JfC target)
		{
			this.stream = stream;
			this.target = target;
			this.compressor = compressor;
			zip = new AsyncZipWriter(this, compressor, encoding ?? "");
		}

		public void Nh(int value) { compressor.w(value); }
		public void Nx(bool flag) { zip.a(flag); }
		public void NJ(JqP item) { zip.q(item); }
		public Task Np(JqP item) { return zip.E(item); }
		public void me() { zip.V(); }
		public Task ml() { return zip.j(); }
		public void Nf(bool flag) { close = flag; }
		public void O(byte[] buffer, int offset, int count) { zip.Ay(buffer, offset, count); }
		public Task Al(byte[] buffer, int offset, int count) { return zip.Ae(buffer, offset, count); }
		public void Wr(int value) { zip.Ay(new[] { (byte)value }, 0, 1); }
		public void mN() { zip.mb(); }
		public Task mm() { return zip.mA(); }
		public void QN() { mv(); }
		public void NZ(string text) { zip.M(text); }
		public void ms(long value) { zip.k(value); }

		public void mc(bool flag)
		{
			close = flag;
		}

		public void AN(byte[] buffer, int offset, int count)
		{
			if (stream != null) stream.O(buffer, offset, count);
			Report(buffer, offset, count);
		}

		public async Task Am(byte[] buffer, int offset, int count)
		{
			if (stream != null) await stream.Al(buffer, offset, count);
			Report(buffer, offset, count);
		}

		/// <summary>Hands the bytes to the component (which takes them from the start of a buffer).</summary>
		private void Report(byte[] buffer, int offset, int count)
		{
			if (target != null) target.AQ(offset == 0 ? buffer : Jqg.Part(buffer, offset, count), 0, count);
		}

		public void mb(int value)
		{
			AN(new[] { (byte)value }, 0, 1);
		}

		public void mT()
		{
			if (stream != null) stream.QT();
		}

		public Task mO()
		{
			return stream != null ? stream.t() : Task.FromResult(0);
		}

		public void mv()
		{
			if (close && stream != null) stream.QN();
		}

		public void mA(string text)
		{
		}

		public bool mW(string text)
		{
			return false;
		}

		public void mU()
		{
		}

		/// <summary>The CRC and sizes go in a data descriptor.</summary>
		public bool md()
		{
			return true;
		}
	}
}
