namespace alviVia {
	/// <summary>
	/// The members of the async OpenPGP key Jig that the engine Jix uses and Jig.cs lacks, for the
	/// automatic choices before a message is written (Jix.cs, NN): j, the name of the key's public-key
	/// algorithm, and F, the fewest hash bits its signatures need (both for Jiu.H, which picks a
	/// DSA/ECDSA hash), and g, the key's feature flags (0: the key announces no modification
	/// detection, so the message is encrypted without it). Each reads the secret part first, else
	/// the public part, as the other key facts do; the transferable key JNw holds the values
	/// (X: algorithm id, M: fewest hash bits, S: feature flags).
	/// </summary>
	internal sealed partial class Jig {
		public string j() {
			if (this.nullKey()) return "";
			return Jiu.mQ(PublicSecretKey(true).X());
		}

		public int F() {
			if (this.nullKey()) return 0;
			return PublicSecretKey(true).M();
		}

		public int g() {
			if (this.nullKey()) return 0;
			return PublicSecretKey(true).S();
		}
	}
}
