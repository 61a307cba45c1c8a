using System;
using System.IO;
using System.Threading.Tasks;
using Org.BouncyCastle.Utilities.Bzip2;

namespace alviVia
{
	/// <summary>
	/// The bzip2 compressor of zip entries (method 12, block size 1 to 9 in 100 kB): input given to H
	/// is compressed as it comes and the output handed to the target (NG, the zip writer AsyncZipWriter) itself,
	/// so AK gives nothing. BouncyCastle's CBZip2OutputStream does the work.
	/// </summary>
	internal sealed class Jfw : JfM, Jfu
	{
		private readonly int blockSize;
		private JfC target;
		private CBZip2OutputStream bzip2;
		private long total;
		private bool ended;

		public Jfw(int blockSize)
		{
			this.blockSize = Math.Max(1, Math.Min(9, blockSize));
		}

		public void NG(JfC value)
		{
			target = value;
		}

		/// <summary>Starts a new entry; its stream (and header) begins with the first input.</summary>
		public void mc()
		{
			bzip2 = null;
			total = 0;
			ended = false;
		}

		private CBZip2OutputStream Stream()
		{
			return bzip2 ?? (bzip2 = new CBZip2OutputStream(new Sink(this), blockSize));
		}

		public void w(int level)
		{
		}

		public void H(byte[] buffer, int offset, int count)
		{
			Stream().Write(buffer, offset, count);
		}

		public void AQ(byte[] buffer, int offset, int count)
		{
			H(buffer, offset, count);
		}

		public bool V()
		{
			return true;
		}

		public void Y()
		{
			if (!ended) Stream().Dispose();
			ended = true;
		}

		public bool M()
		{
			return ended;
		}

		public int AK(byte[] buffer, int offset, int count)
		{
			return 0;
		}

		public Task<int> AI(byte[] buffer, int offset, int count)
		{
			return Task.FromResult(0);
		}

		public long t()
		{
			return total;
		}

		private sealed class Sink : Stream
		{
			private readonly Jfw owner;

			public Sink(Jfw owner)
			{
				this.owner = owner;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				owner.total += count;
				owner.target.AQ(Jqg.Part(buffer, offset, count), 0, count);
			}

			public override void Flush() { }
			public override bool CanRead { get { return false; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return true; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
		}
	}
}
