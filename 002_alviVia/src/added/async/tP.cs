using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace alviVia {
	/// <summary>
	/// An HMAC of the async engine by name ("HMACSHA1", "HMACSHA224", "HMACSHA256", "HMACSHA384",
	/// "HMACSHA512", "HMACRIPEMD160"), as a KeyedHashAlgorithm: the one the crypto factory dL.q is
	/// to hand out, and that the EC engine dr's ECIES keys with H. BouncyCastle's HMAC does the work
	/// (.NET has no HMAC-SHA224).
	/// </summary>
	internal sealed class tP : KeyedHashAlgorithm {
		private readonly IMac mac;

		public tP(string algorithm) {
			mac = MacUtilities.GetMac(algorithm);
			HashSizeValue = mac.GetMacSize() * 8;
			H(new byte[0]);
		}

		/// <summary>Sets the key and starts over.</summary>
		public void H(byte[] key) {
			KeyValue = (byte[])key.Clone();
			mac.Init(new KeyParameter(KeyValue));
		}

		public override byte[] Key {
			get { return (byte[])KeyValue.Clone(); }
			set { H(value); }
		}

		public override void Initialize() {
			mac.Reset();
		}

		protected override void HashCore(byte[] array, int ibStart, int cbSize) {
			mac.BlockUpdate(array, ibStart, cbSize);
		}

		protected override byte[] HashFinal() {
			byte[] result = new byte[mac.GetMacSize()];
			mac.DoFinal(result, 0);
			return result;
		}
	}
}
