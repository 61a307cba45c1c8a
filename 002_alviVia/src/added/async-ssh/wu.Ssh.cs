namespace alviVia {
	/// <summary>wu members of SSH's AES-GCM packets (JCg): the tag size B, the additional data k (the packet length) and the tag g a decryptor checks.</summary>
	internal partial class wu {
		private byte[] aad;
		private byte[] expectedTag;

		/// <summary>The tag size in bits.</summary>
		public int B() {
			return tagBits;
		}

		/// <summary>The additional authenticated data of the next transform.</summary>
		public void k(byte[] value) {
			aad = value;
		}

		protected byte[] Aad() {
			return aad;
		}

		protected byte[] Tag() {
			return expectedTag;
		}

		/// <summary>The tag the next decryptor checks.</summary>
		public void g(byte[] tag) {
			expectedTag = tag;
		}
	}
}
