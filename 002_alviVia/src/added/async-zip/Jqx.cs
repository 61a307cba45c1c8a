using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Writes a zip archive to a file (a Jag) through the zip writer AsyncZipWriter: headers are patched in place
	/// once an entry's data is written, and finishing cuts the file after the central directory.
	/// </summary>
	internal sealed class Jqx : IAsyncZipArchiveWriter
	{
		internal readonly JqL output;
		internal readonly AsyncZipWriter zip;
		private readonly Jag file;
		private readonly JfM compressor;

		public Jqx(Jag file, JfM compressor, string encoding)
		{
			this.file = file;
			this.compressor = compressor;
			output = new JqL(file);
			zip = new AsyncZipWriter(output, compressor, encoding ?? "");
		}

		public void Nh(int value) { compressor.w(value); }
		public void Nx(bool flag) { zip.a(flag); }
		public void NJ(JqP item) { zip.q(item); }
		public Task Np(JqP item) { return zip.E(item); }
		public void me() { zip.V(); }
		public Task ml() { return zip.j(); }
		public void Nf(bool flag) { output.mc(flag); }
		public void O(byte[] buffer, int offset, int count) { zip.Ay(buffer, offset, count); }
		public Task Al(byte[] buffer, int offset, int count) { return zip.Ae(buffer, offset, count); }
		public void Wr(int value) { zip.Ay(new[] { (byte)value }, 0, 1); }
		public void NZ(string text) { zip.M(text); }
		public void QN() { output.mv(); }

		public void mN()
		{
			zip.mb();
			output.a();
		}

		public async Task mm()
		{
			await zip.mA();
			output.a();
		}

		/// <summary>The archive starts this far into the file (after what is there already).</summary>
		public void ms(long value)
		{
			zip.k(value);
			file.P(value);
		}
	}
}
