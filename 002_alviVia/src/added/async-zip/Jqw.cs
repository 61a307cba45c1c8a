using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// Appends entries to a zip archive file: the archive is read (as a JqJ), then the new entries
	/// are written over its central directory and a new one, naming the old entries and the new,
	/// goes after them. Each new entry marks where it starts, so k (on cancel) cuts the entry being
	/// written off and finishes the archive without it.
	/// </summary>
	internal sealed class Jqw : JqJ, IAsyncZipArchiveWriter
	{
		private readonly string file;
		private readonly JfM compressor;
		private Jqx writer;

		public Jqw(string path, JfM compressor, string encoding, JfN owner) : base(path, encoding, owner, false)
		{
			file = path;
			this.compressor = compressor;
			X();
			E();
		}

		private Jqx Writer()
		{
			if (writer != null) return writer;
			Jag archive = new Jag(file, "rw");
			writer = new Jqx(archive, compressor, encoding);
			writer.zip.S(I);
			writer.ms(directory);
			writer.NZ(U);
			return writer;
		}

		public void Nh(int value) { compressor.w(value); }
		public void Nx(bool flag) { Writer().Nx(flag); }

		public void NJ(JqP item)
		{
			Writer().zip.B();
			writer.NJ(item);
		}

		public Task Np(JqP item)
		{
			Writer().zip.B();
			return writer.Np(item);
		}

		public void me() { Writer().me(); }
		public Task ml() { return Writer().ml(); }
		public void Nf(bool flag) { Writer().Nf(flag); }
		public void O(byte[] buffer, int offset, int count) { Writer().O(buffer, offset, count); }
		public Task Al(byte[] buffer, int offset, int count) { return Writer().Al(buffer, offset, count); }
		public void Wr(int value) { Writer().Wr(value); }
		public void NZ(string text) { Writer().NZ(text); }
		public void ms(long value) { }

		public void mN()
		{
			Writer().mN();
			QN();
		}

		public async Task mm()
		{
			await Writer().mm();
			QN();
		}

		/// <summary>Cancels: the entry being written is cut off and the archive finished without it.</summary>
		public async Task k()
		{
			await Writer().zip.o();
			writer.output.a();
			QN();
		}

		public void QN()
		{
			if (writer != null) writer.QN();
			writer = null;
		}

		public override void q()
		{
			QN();
			base.q();
		}
	}
}
