using System;

namespace alviVia {
	/// <summary>
	/// The stream a received file's data is written to when it goes to the caller's stream through
	/// the S/MIME decoder (twin of the async JBa): closing it finishes the decoder and, when the
	/// stream is the engine's to close, releases it.
	/// </summary>
	internal sealed class BtP : BSi {
		private readonly eor decoder;
		private readonly bool owns;

		public BtP(eor decoder, bool owns) {
			this.decoder = decoder;
			this.owns = owns;
		}

		public override void vK(int value) {
			WQ(new byte[] { (byte)value }, 0, 1);
		}

		public override void vK(byte[] data) {
			WQ(data, 0, data.Length);
		}

		public override void WQ(byte[] data, int offset, int length) {
			decoder.S(data, offset, length, false);
		}

		public override void vQ() {
			try {
				decoder.S(new byte[0], 0, 0, true);
			} finally {
				if (owns) decoder.lg();
			}
		}
	}
}
