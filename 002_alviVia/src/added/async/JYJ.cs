using System;
using System.IO;

namespace alviVia {
	/// <summary>
	/// Reads another stream through a decoder (Jfa, bzip2): the compressed bytes are fetched in
	/// blocks of bufferSize; limit, when above 0, caps the decoded bytes handed out; with leaveOpen
	/// false, QN closes the source too. Jiv (the compressed-data packet) reads through it.
	/// </summary>
	internal sealed class JYJ : JaJ {
		private readonly bool leaveOpen;
		private readonly long limit;
		private long done;

		public JYJ(JaJ source, Jfa decoder, int bufferSize, int limit, bool leaveOpen)
			: base(decoder.t(new BufferedStream((Stream)source, bufferSize))) {
			this.limit = limit;
			this.leaveOpen = leaveOpen;
		}

		public override int T(byte[] buffer, int offset, int count) {
			if (limit > 0) {
				if (done >= limit) return -1;
				count = (int)Math.Min(count, limit - done);
			}
			int read = base.T(buffer, offset, count);
			if (read > 0) done += read;
			return read;
		}

		public override async System.Threading.Tasks.Task<int> l(byte[] buffer, int offset, int count, System.Threading.CancellationToken token = default(System.Threading.CancellationToken)) {
			if (limit > 0) {
				if (done >= limit) return -1;
				count = (int)Math.Min(count, limit - done);
			}
			int read = await base.l(buffer, offset, count, token);
			if (read > 0) done += read;
			return read;
		}

		// Closing the decoder closes the source under it, so with leaveOpen nothing is closed.
		public override void QN() {
			if (!leaveOpen) base.QN();
		}
	}
}
