using System;
using System.IO;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// A deflate compressor (raw RFC 1951 data, no zlib or gzip wrapper) on the served BouncyCastle
	/// zlib, for zip entries (AsyncZipEngine) and SSH's zlib compression (AsyncSshTransport, which writes the zlib header
	/// itself). mc starts a new stream; H(data) compresses input as it comes; H() flushes what was
	/// given so far to a byte boundary (sync flush, as SSH needs after each packet); Y ends the stream;
	/// AK / AI / t(buffer, ...) hand the compressed bytes out; V: every byte handed out; M: ended and
	/// handed out; t(): the compressed bytes since mc.
	/// </summary>
	internal sealed partial class JYg {
		private ZStream z;
		private int level = 6;
		private readonly MemoryStream output = new MemoryStream();
		private int taken;
		private long total;
		private bool pending;
		private bool ended;

		public void mc() {
			if (z != null) z.deflateEnd();
			z = new ZStream();
			z.deflateInit(level, true);
			output.SetLength(0);
			taken = 0;
			total = 0;
			pending = false;
			ended = false;
		}

		/// <summary>Sets the compression level (0-9) of the next stream.</summary>
		public void w(int value) {
			level = Math.Max(0, Math.Min(9, value));
		}

		public void H(byte[] buffer, int offset, int count) {
			if (z == null) mc();
			Run(buffer, offset, count, JZlib.Z_NO_FLUSH);
			pending = true;
		}

		public void H() {
			if (z == null || !pending) return;
			Run(new byte[0], 0, 0, JZlib.Z_SYNC_FLUSH);
			pending = false;
		}

		public void Y() {
			if (z == null) mc();
			if (ended) return;
			Run(new byte[0], 0, 0, JZlib.Z_FINISH);
			ended = true;
		}

		public bool V() {
			return taken == output.Length;
		}

		public bool M() {
			return ended && V();
		}

		public int AK(byte[] buffer, int offset, int count) {
			int length = (int)Math.Min(count, output.Length - taken);
			Buffer.BlockCopy(output.GetBuffer(), taken, buffer, offset, length);
			taken += length;
			if (taken == output.Length) {
				output.SetLength(0);
				taken = 0;
			}
			return length;
		}

		public Task<int> AI(byte[] buffer, int offset, int count) {
			return Task.FromResult(AK(buffer, offset, count));
		}

		public int t(byte[] buffer, int offset, int count) {
			return AK(buffer, offset, count);
		}

		public long t() {
			return total;
		}

		private void Run(byte[] data, int offset, int count, int flush) {
			byte[] chunk = new byte[Math.Max(4096, count + 1024)];
			z.next_in = data;
			z.next_in_index = offset;
			z.avail_in = count;
			while (true) {
				z.next_out = chunk;
				z.next_out_index = 0;
				z.avail_out = chunk.Length;
				int status = z.deflate(flush);
				if (status != JZlib.Z_OK && status != JZlib.Z_STREAM_END && status != JZlib.Z_BUF_ERROR) throw new Jqo(1, "Compression error: " + z.msg + ".");
				int produced = chunk.Length - z.avail_out;
				output.Seek(0, SeekOrigin.End);
				output.Write(chunk, 0, produced);
				total += produced;
				if (z.avail_in == 0 && z.avail_out != 0) break;
			}
		}
	}
}
