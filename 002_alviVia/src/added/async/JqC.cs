using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// Writes what it is given zlib-compressed (RFC 1950; OpenPGP compression algorithm 2, ZLIB) into a
	/// sink; a sets the level (0 to 9) before the first write, QN finishes the data and closes the
	/// sink. Jiv (the compressed-data packet) writes through it; BouncyCastle's ZOutputStream does the work.
	/// </summary>
	internal sealed class JqC : JaJ {
		private readonly JaJ sink;
		private int level = JZlib.Z_DEFAULT_COMPRESSION;
		private ZOutputStream deflater;

		public JqC(JaJ sink) {
			this.sink = sink;
		}

		public void a(int level) {
			this.level = level;
		}

		private ZOutputStream Deflater() {
			if (deflater == null) deflater = new ZOutputStream((Stream)sink, level, false);
			return deflater;
		}

		public override void O(byte[] buffer, int offset, int count) {
			Deflater().Write(buffer, offset, count);
		}

		public override Task N(byte[] buffer, int offset, int count, CancellationToken token) {
			return Deflater().WriteAsync(buffer, offset, count, token);
		}

		public override void QT() {
			Deflater().Flush();
		}

		public override void QN() {
			Deflater().Dispose();
		}
	}
}
