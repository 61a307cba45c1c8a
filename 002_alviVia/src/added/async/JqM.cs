namespace alviVia {
	/// <summary>
	/// Reads one entry's data out of a tar file (the async tar component Jur extracts through it):
	/// length bytes from offset of the random-access file, then the end (-1).
	/// </summary>
	internal sealed class JqM : JaJ {
		private readonly JYr file;
		private long position;
		private long left;

		public JqM(JYr file, long offset, long length) {
			this.file = file;
			this.position = offset;
			this.left = length;
		}

		public override int T(byte[] buffer, int offset, int count) {
			if (count == 0) return 0;
			if (left <= 0) return -1;
			file.j(position);
			int read = file.M(buffer, offset, (int)System.Math.Min(count, left));
			if (read <= 0) return -1;
			position += read;
			left -= read;
			return read;
		}

		public override async System.Threading.Tasks.Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken token = default(System.Threading.CancellationToken)) {
			if (count == 0) return 0;
			if (left <= 0) return -1;
			file.j(position);
			int read = await file.a(buffer, offset, (int)System.Math.Min(count, left));
			if (read <= 0) return -1;
			position += read;
			left -= read;
			return read;
		}

		public override int Qe() {
			return (int)System.Math.Min(int.MaxValue, left);
		}
	}
}
