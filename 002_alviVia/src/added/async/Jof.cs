using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Buffered reading stream of the async engine: reads the stream it wraps in blocks and hands
	/// the bytes out from its buffer. What is buffered counts as available (Qe).
	/// </summary>
	internal sealed class Jof : JaJ {
		private const int BlockSize = 8192;
		private readonly JaJ inner;
		private readonly byte[] buffer = new byte[BlockSize];
		private int position;
		private int count;

		public Jof(JaJ inner) {
			this.inner = inner;
		}

		public Jof(Stream inner) : this((JaJ)inner) {
		}

		private bool Fill() {
			position = 0;
			count = Math.Max(0, inner.T(buffer, 0, buffer.Length));
			return count > 0;
		}

		private async Task<bool> FillAsync(CancellationToken token) {
			position = 0;
			count = Math.Max(0, await inner.l(buffer, 0, buffer.Length, token));
			return count > 0;
		}

		private int Take(byte[] target, int offset, int length) {
			int n = Math.Min(length, count - position);
			Buffer.BlockCopy(buffer, position, target, offset, n);
			position += n;
			return n;
		}

		public override int Ql() {
			if (position >= count && !Fill()) return -1;
			return buffer[position++];
		}

		public override int T(byte[] target, int offset, int length) {
			if (length == 0) return 0;
			if (position >= count) {
				if (length >= BlockSize) return inner.T(target, offset, length);
				if (!Fill()) return -1;
			}
			return Take(target, offset, length);
		}

		public override async Task<int> l(byte[] target, int offset, int length, CancellationToken token) {
			if (length == 0) return 0;
			if (position >= count) {
				if (length >= BlockSize) return await inner.l(target, offset, length, token);
				if (!await FillAsync(token)) return -1;
			}
			return Take(target, offset, length);
		}

		public override int Qe() {
			return (count - position) + inner.Qe();
		}

		/// <summary>Moves by length bytes: forward through the buffer first; back only when the inner stream can seek.</summary>
		public override long KT(long length) {
			int buffered = count - position;
			if (length >= 0 && length <= buffered) {
				position += (int)length;
				return length;
			}
			position = count = 0;
			return buffered + inner.KT(length - buffered);
		}

		public override bool Kh() {
			return inner.Kh();
		}

		public override void QN() {
			inner.QN();
		}
	}
}
