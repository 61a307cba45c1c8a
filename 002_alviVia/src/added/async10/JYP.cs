using System.IO;
using System.IO.Compression;

namespace alviVia {
	/// <summary>
	/// Reads the raw deflate data (RFC 1951; OpenPGP compression algorithm 1, ZIP) of another stream
	/// decompressed. Jiv (the compressed-data packet) reads through it; System.IO.Compression does the work.
	/// </summary>
	internal sealed class JYP : JaJ {
		public JYP(JaJ source) : base(new DeflateStream((Stream)source, CompressionMode.Decompress)) {
		}
	}
}
