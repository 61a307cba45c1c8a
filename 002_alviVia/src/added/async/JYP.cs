using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Reads the raw deflate data (RFC 1951; OpenPGP compression algorithm 1, ZIP) of another stream
	/// decompressed. Jiv (the compressed-data packet) reads through it; System.IO.Compression does the work.
	/// Y tells whether the end of the data has been reached. The gzip reader JfL derives from it.
	/// </summary>
	internal class JYP : JaJ {
		protected bool ended;

		public JYP(JaJ source) : base(new DeflateStream((Stream)source, CompressionMode.Decompress)) {
		}

		protected JYP() {
		}

		public bool Y() {
			return ended;
		}

		public override int T(byte[] buffer, int offset, int count) {
			int read = base.T(buffer, offset, count);
			if (read < 0) ended = true;
			return read;
		}

		public override async Task<int> l(byte[] buffer, int offset, int count, CancellationToken token = default(CancellationToken)) {
			int read = await base.l(buffer, offset, count, token);
			if (read < 0) ended = true;
			return read;
		}
	}
}
