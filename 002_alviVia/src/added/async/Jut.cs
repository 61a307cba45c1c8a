using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia {
	/// <summary>
	/// Writes what it is given bzip2-compressed (OpenPGP compression algorithm 3, BZip2) into a
	/// sink, with the block size (1 to 9, in 100 kB) given; QN finishes the data and closes the sink
	/// unless M(false) asked it to leave it open. Jiv (the compressed-data packet) writes through it
	/// and gives null as the third value; the tar component Jur gives itself there when it writes to
	/// its progress event, and then gets every compressed byte too (JfC.AQ). BouncyCastle's
	/// CBZip2OutputStream does the work.
	/// </summary>
	internal sealed class Jut : JaJ {
		private readonly Jfi.Output output;
		private readonly CBZip2OutputStream compressor;

		public Jut(JaJ sink, int blockSize, object owner) {
			output = new Jfi.Output(sink, owner as JfC);
			output.CloseSink = true;
			compressor = new CBZip2OutputStream(output, blockSize < 1 ? 1 : blockSize > 9 ? 9 : blockSize);
		}

		public void M(bool closeSink) {
			output.CloseSink = closeSink;
		}

		public override void O(byte[] buffer, int offset, int count) {
			compressor.Write(buffer, offset, count);
		}

		public override Task N(byte[] buffer, int offset, int count, CancellationToken token) {
			return compressor.WriteAsync(buffer, offset, count, token);
		}

		public override void QT() {
			compressor.Flush();
		}

		public override void QN() {
			compressor.Dispose();
		}
	}
}
