using System.IO;
using System.IO.Compression;

namespace alviVia
{
	/// <summary>
	/// Reads the zlib (RFC 1950) data of another stream decompressed, as in PDF FlateDecode: the
	/// header is checked and skipped, the deflate data handed on to System.IO.Compression.
	/// </summary>
	internal sealed class Jqh : JaJ
	{
		public Jqh(JaJ source) : base(Open(source))
		{
		}

		private static Stream Open(JaJ source)
		{
			int cmf = source.Ql(), flg = source.Ql();
			if (cmf < 0 || flg < 0 || (cmf & 0x0F) != 8 || ((cmf << 8) | flg) % 31 != 0)
				throw new IOException("Invalid zlib header.");
			// a preset dictionary id follows the header when FDICT is set
			if ((flg & 0x20) != 0)
				for (int i = 0; i < 4; i++) source.Ql();
			return new DeflateStream((Stream)source, CompressionMode.Decompress);
		}
	}
}
