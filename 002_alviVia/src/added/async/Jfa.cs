using System.IO;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia {
	/// <summary>
	/// The bzip2 decoder (OpenPGP compression algorithm 3) that Jiv hands to the decoding reader
	/// JYJ: t opens a stream of the decompressed data over the compressed one. BouncyCastle's
	/// CBZip2InputStream does the work.
	/// </summary>
	internal sealed class Jfa {
		public Stream t(Stream compressed) {
			return new CBZip2InputStream(compressed);
		}
	}
}
