using System.IO;
using Org.BouncyCastle.Cms;

namespace alviVia {
	/// <summary>
	/// Reads a stream as CMS compressed data (RFC 3274, zlib), the form OFTP 2 sends a compressed
	/// file in (twin of the async JhK); BouncyCastle's CMS generator does the work. The input is
	/// read when the first byte is asked for; the password and log of the callers are not used.
	/// </summary>
	internal sealed class eoK : BSi {
		private readonly BSi input;
		private MemoryStream encoded;

		public eoK(BSi input, string password, eaC log) {
			this.input = input;
		}

		private MemoryStream Encoded() {
			if (encoded == null) {
				MemoryStream content = new MemoryStream();
				byte[] buffer = new byte[65536];
				int read;
				while ((read = input.Af(buffer, 0, buffer.Length)) > 0) content.Write(buffer, 0, read);
				CmsCompressedData data = new CmsCompressedDataGenerator().Generate(new CmsProcessableByteArray(content.ToArray()), CmsCompressedDataGenerator.ZLib);
				encoded = new MemoryStream(data.GetEncoded());
			}
			return encoded;
		}

		public override int vW() {
			return Encoded().ReadByte();
		}

		public override int Af(byte[] data, int offset, int length) {
			if (length == 0) return 0;
			int read = Encoded().Read(data, offset, length);
			return read > 0 ? read : -1;
		}

		public override int TJ(byte[] data) {
			return Af(data, 0, data.Length);
		}

		public override void vQ() {
			input.vQ();
		}
	}
}
