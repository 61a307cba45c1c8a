using System;
using System.IO;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// A deflate decompressor (raw RFC 1951 data) on the served BouncyCastle zlib, for gzip data
	/// (AsyncAs2SenderEngine, after the gzip header) and SSH's zlib compression (AsyncSshTransport): M hands it compressed input, w
	/// writes out what it expands, P is what is still to be handed out (expanded bytes not yet
	/// written out plus input not yet expanded).
	/// </summary>
	internal sealed class Jfq {
		private readonly ZStream z = new ZStream();
		private readonly MemoryStream output = new MemoryStream();
		private int taken;

		public Jfq() {
			z.inflateInit(true);
		}

		public void M(byte[] buffer, int offset, int count) {
			byte[] chunk = new byte[Math.Max(4096, count * 4)];
			z.next_in = buffer;
			z.next_in_index = offset;
			z.avail_in = count;
			while (true) {
				z.next_out = chunk;
				z.next_out_index = 0;
				z.avail_out = chunk.Length;
				int status = z.inflate(JZlib.Z_SYNC_FLUSH);
				if (status != JZlib.Z_OK && status != JZlib.Z_STREAM_END && status != JZlib.Z_BUF_ERROR) throw new Jqo(1, "Decompression error: " + z.msg + ".");
				output.Seek(0, SeekOrigin.End);
				output.Write(chunk, 0, chunk.Length - z.avail_out);
				if (status == JZlib.Z_STREAM_END || z.avail_out != 0) break;
			}
		}

		public int w(byte[] buffer, int offset, int count) {
			int length = (int)Math.Min(count, output.Length - taken);
			Buffer.BlockCopy(output.GetBuffer(), taken, buffer, offset, length);
			taken += length;
			if (taken == output.Length) {
				output.SetLength(0);
				taken = 0;
			}
			return length;
		}

		public int P() {
			return (int)(output.Length - taken) + z.avail_in;
		}
	}
}
