using System;
using System.IO;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Zlib;

namespace alviVia {
	/// <summary>
	/// A zlib stream (RFC 1950) compressed or expanded piece by piece, on the served BouncyCastle
	/// zlib: after w(level) R compresses each piece with a sync flush (so the other end can expand
	/// it at once); L expands a piece; t / F feed compressed data whose expansion i then reads out;
	/// n ends the stream.
	/// </summary>
	internal sealed class JuC {
		private ZStream deflater;
		private ZStream inflater;
		private readonly MemoryStream expanded = new MemoryStream();
		private int offset;

		/// <summary>Starts compressing at level (0-9).</summary>
		public void w(int level) {
			n();
			deflater = new ZStream();
			deflater.deflateInit(Math.Max(0, Math.Min(9, level)));
		}

		/// <summary>Compresses count bytes of data from index.</summary>
		public Task<byte[]> R(byte[] data, int index, int count) {
			if (deflater == null) w(6);
			return Task.FromResult(Run(deflater, data, index, count, true));
		}

		/// <summary>Expands count bytes of compressed data from index.</summary>
		public Task<byte[]> L(byte[] data, int index, int count) {
			return Task.FromResult(Expand(data, index, count));
		}

		/// <summary>Feeds compressed data; its expansion is read with i.</summary>
		public void t(byte[] data, int index, int count) {
			byte[] more = Expand(data, index, count);
			expanded.Seek(0, SeekOrigin.End);
			expanded.Write(more, 0, more.Length);
		}

		public Task F(byte[] data, int index, int count) {
			t(data, index, count);
			return Task.FromResult(0);
		}

		/// <summary>Reads expanded data fed with t / F (0 when all is read).</summary>
		public Task<int> i(byte[] buffer, int index, int count) {
			int length = (int)Math.Min(count, expanded.Length - offset);
			Buffer.BlockCopy(expanded.GetBuffer(), offset, buffer, index, length);
			offset += length;
			if (offset == expanded.Length) {
				expanded.SetLength(0);
				offset = 0;
			}
			return Task.FromResult(length);
		}

		/// <summary>Ends the stream.</summary>
		public void n() {
			if (deflater != null) deflater.deflateEnd();
			if (inflater != null) inflater.inflateEnd();
			deflater = null;
			inflater = null;
			expanded.SetLength(0);
			offset = 0;
		}

		private byte[] Expand(byte[] data, int index, int count) {
			if (inflater == null) {
				inflater = new ZStream();
				inflater.inflateInit();
			}
			return Run(inflater, data, index, count, false);
		}

		private static byte[] Run(ZStream z, byte[] data, int index, int count, bool compress) {
			MemoryStream result = new MemoryStream();
			byte[] chunk = new byte[Math.Max(4096, count * 2)];
			z.next_in = data;
			z.next_in_index = index;
			z.avail_in = count;
			while (true) {
				z.next_out = chunk;
				z.next_out_index = 0;
				z.avail_out = chunk.Length;
				int status = compress ? z.deflate(JZlib.Z_SYNC_FLUSH) : z.inflate(JZlib.Z_SYNC_FLUSH);
				if (status != JZlib.Z_OK && status != JZlib.Z_STREAM_END && status != JZlib.Z_BUF_ERROR) {
					throw new Jqo(1, "Compressed data error: " + z.msg + ".");
				}
				result.Write(chunk, 0, chunk.Length - z.avail_out);
				if (z.avail_out != 0 || status == JZlib.Z_STREAM_END) break;
			}
			return result.ToArray();
		}
	}
}
