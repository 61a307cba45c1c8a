using System;

namespace alviVia {
	/// <summary>A CryptoAPI key container of the certificate manager (Windows): n acquires it, E is its handle, w opens its key of a key spec, P that key's handle; D the provider type of a provider name.</summary>
	internal sealed class ML {
		private IntPtr provider;
		private IntPtr key;

		/// <summary>The provider type of a provider name (RSA full, DSS, RSA AES); an empty name becomes the default RSA provider.</summary>
		public static uint D(ref string name) {
			if (string.IsNullOrEmpty(name)) name = "Microsoft Base Cryptographic Provider v1.0";
			if (name.IndexOf("DSS", StringComparison.Ordinal) >= 0) return name.IndexOf("Diffie", StringComparison.Ordinal) >= 0 ? 13u : 3u;
			if (name.IndexOf("AES", StringComparison.Ordinal) >= 0) return 24u;
			return 1u;
		}

		/// <summary>Acquires the container of a provider.</summary>
		public void n(string providerName, string container, uint flags) {
			string name = providerName;
			uint type = D(ref name);
			if (!Mg.bwk(ref provider, container, name, type, flags)) throw new Jqo(221, "Could not open key container: " + Mg.B());
		}

		public IntPtr E() {
			return provider;
		}

		/// <summary>Opens the container's key of a key spec (1 exchange, 2 signature); false when it has none.</summary>
		public bool w(int keySpec) {
			key = IntPtr.Zero;
			return CryptGetUserKey(provider, (uint)keySpec, ref key);
		}

		public IntPtr P() {
			return key;
		}

		[System.Runtime.InteropServices.DllImport("advapi32.dll", SetLastError = true)]
		private static extern bool CryptGetUserKey(IntPtr hProv, uint keySpec, ref IntPtr hKey);
	}
}
