using System;
using System.IO;
using System.Threading.Tasks;
using SharpCompress.Compressors.PPMd;

namespace alviVia
{
	/// <summary>
	/// The PPMd compressor of zip entries (method 98, PPMd variant I revision 1: the model order and
	/// the memory in MB, written as the 2-byte header of the data). Decoder reads such data.
	/// SharpCompress's PpmdStream does the work.
	/// </summary>
	internal sealed class Jfx : JfM
	{
		private readonly PpmdProperties properties;
		private MemoryStream sink = new Sink();
		private PpmdStream ppmd;
		private long read;
		private long total;
		private bool ended;

		public Jfx(int modelOrder, int memory)
		{
			properties = new PpmdProperties(Math.Max(1, Math.Min(256, memory)) << 20, Math.Max(2, Math.Min(16, modelOrder)));
		}

		/// <summary>Reads PPMd data of a zip entry (its header first).</summary>
		internal static Stream Decoder(Stream data)
		{
			byte[] header = new byte[2];
			if (data.Read(header, 0, 1) != 1 || data.Read(header, 1, 1) != 1) throw new Jqo(1, "Invalid PPMd data.");
			return new PpmdStream(new PpmdProperties(header), data, false);
		}

		public void mc()
		{
			sink = new Sink();
			sink.Write(properties.Properties, 0, 2);
			ppmd = new PpmdStream(properties, sink, true);
			read = 0;
			total = 0;
			ended = false;
		}

		public void w(int level)
		{
		}

		public void H(byte[] buffer, int offset, int count)
		{
			if (ppmd == null) mc();
			ppmd.Write(buffer, offset, count);
		}

		public bool V()
		{
			return read == sink.Length;
		}

		public void Y()
		{
			if (ppmd == null) mc();
			if (!ended) ppmd.Dispose();
			ended = true;
		}

		public bool M()
		{
			return ended && V();
		}

		public int AK(byte[] buffer, int offset, int count)
		{
			int n = (int)Math.Min(count, sink.Length - read);
			Array.Copy(sink.GetBuffer(), read, buffer, offset, n);
			read += n;
			total += n;
			if (read == sink.Length && !ended)
			{
				sink.SetLength(0);
				read = 0;
			}
			return n;
		}

		public Task<int> AI(byte[] buffer, int offset, int count)
		{
			return Task.FromResult(AK(buffer, offset, count));
		}

		public long t()
		{
			return total;
		}

		/// <summary>Where the compressed bytes wait; closing the compressor leaves it open.</summary>
		private sealed class Sink : MemoryStream
		{
			protected override void Dispose(bool disposing)
			{
			}
		}
	}
}
