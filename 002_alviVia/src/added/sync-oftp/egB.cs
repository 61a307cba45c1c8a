namespace alviVia {
	/// <summary>
	/// A buffered reader over the stream of a file being sent (twin of the async NY): reads fill the
	/// buffer asked for as far as the stream goes, and E tells whether more data follows, so the
	/// sender knows which data ends the last record.
	/// </summary>
	internal sealed class egB : BSi {
		private readonly BSi inner;
		private readonly byte[] buffer = new byte[65536];
		private int count;
		private int position;

		public egB(BSi stream) {
			inner = stream;
		}

		/// <summary>Whether at least one more byte can be read.</summary>
		public bool E() {
			if (position >= count) {
				count = inner.TJ(buffer);
				position = 0;
			}
			return position < count;
		}

		public override int vW() {
			return E() ? buffer[position++] : -1;
		}

		public override int TJ(byte[] data) {
			return Af(data, 0, data.Length);
		}

		/// <summary>Reads length bytes unless the stream ends first; -1 when nothing was left.</summary>
		public override int Af(byte[] data, int offset, int length) {
			int total = 0;
			while (total < length) {
				if (!E()) return total == 0 ? -1 : total;
				int chunk = System.Math.Min(count - position, length - total);
				System.Array.Copy(buffer, position, data, offset + total, chunk);
				position += chunk;
				total += chunk;
			}
			return total;
		}

		public override int vA() {
			return count - position + inner.vA();
		}

		public override void vQ() {
			inner.vQ();
		}
	}
}
