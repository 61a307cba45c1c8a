using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia {
	/// <summary>The ChaCha20 stream (64-bit nonce and block counter) that encrypts SSH packet lengths (JCg): n resets, k keys it at a block (a 4-byte nonce, the packet sequence number, taken as 8 bytes), M transforms bytes in place.</summary>
	internal sealed class xP {
		private ChaChaEngine engine;

		public void n() {
			engine = null;
		}

		public void k(byte[] key, byte[] nonce, long block) {
			engine = new ChaChaEngine();
			engine.Init(true, new ParametersWithIV(new KeyParameter(key), tt.Nonce(nonce)));
			byte[] skip = new byte[64];
			for (long i = 0; i < block; i++) engine.ProcessBytes(skip, 0, 64, skip, 0);
		}

		public void M(byte[] data) {
			engine.ProcessBytes(data, 0, data.Length, data, 0);
		}
	}
}
