using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia {
	/// <summary>
	/// The compressor of the async bzip2 component Juh: S writes bytes bzip2-compressed (block size
	/// 1 to 9, in 100 kB) into the output, w finishes the data and leaves the output open (Juh closes
	/// it). The JfC owner Juh passes (when writing to the progress event) gets every compressed byte
	/// too. BouncyCastle's CBZip2OutputStream does the work.
	/// </summary>
	internal sealed class Jui {
		private readonly CBZip2OutputStream compressor;
		private bool finished;

		public Jui(JaJ output, int blockSize, object owner) {
			compressor = new CBZip2OutputStream(new Jfi.Output(output, owner as JfC), blockSize < 1 ? 1 : blockSize > 9 ? 9 : blockSize);
		}

		public void S(byte[] buffer, int offset, int count) {
			compressor.Write(buffer, offset, count);
		}

		public void w() {
			if (finished) return;
			finished = true;
			compressor.Finish();
		}
	}
}
