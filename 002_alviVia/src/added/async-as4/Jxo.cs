using System.Security.Cryptography;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Hash of data given in blocks (JLt hashes the output of its pipe's last stage with it): SHA-256.
	/// w (or t) adds a block and, when last, completes the hash; n is the hash value, base64-encoded
	/// unless P(false) was set. Only the members JLt uses.
	/// </summary>
	internal sealed class Jxo : JY {
		private HashAlgorithm hash = SHA256.Create();
		private bool encode = true;
		private byte[] value = null;

		public Jxo(object owner, object context) : base(context) {
		}

		/// <summary>Whether n returns the hash base64-encoded.</summary>
		public void P(bool encodeHash) {
			encode = encodeHash;
		}

		/// <summary>Adds a block; the last block completes the hash, and the next block starts a new one.</summary>
		public void w(byte[] data, bool last) {
			if (value != null) {
				hash.Initialize();
				value = null;
			}
			data = data ?? new byte[0];
			if (last) {
				hash.TransformFinalBlock(data, 0, data.Length);
				value = hash.Hash;
			} else if (data.Length > 0) {
				hash.TransformBlock(data, 0, data.Length, null, 0);
			}
		}

		public Task t(byte[] data, bool last) {
			w(data, last);
			return Task.CompletedTask;
		}

		/// <summary>The hash value (empty until the last block).</summary>
		public byte[] n() {
			if (value == null) return new byte[0];
			return encode ? JqY.F(value) : (byte[])value.Clone();
		}
	}
}
