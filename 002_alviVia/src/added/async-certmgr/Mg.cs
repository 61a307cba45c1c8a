using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace alviVia {
	/// <summary>
	/// The Windows CryptoAPI and CNG calls of the certificate manager (AsyncCertManagerEngine), reached only on Windows:
	/// key containers (bwk acquire, I release, j exists, F public key, n import, M delete, bwm / bwl
	/// provider and key parameters, v / t the algorithm of a key), CNG key enumeration (o, W, P),
	/// system stores (O with the callback JU) and chain status (q, g, V), B the last error.
	/// </summary>
	internal static class Mg {
		/// <summary>The callback of CertEnumSystemStore.</summary>
		public delegate bool JU(IntPtr pvSystemStore, uint dwFlags, IntPtr pStoreInfo, IntPtr pvReserved, IntPtr pvArg);

		/// <summary>A chain's trust status: h the error bits, Y the information bits.</summary>
		[StructLayout(LayoutKind.Sequential)]
		public struct JL {
			public int h;
			public int Y;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private struct NCryptKeyName {
			public IntPtr pszName;
			public IntPtr pszAlgid;
			public int dwLegacyKeySpec;
			public int dwFlags;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct ChainPara {
			public int cbSize;
			public int dwType;
			public int cUsageIdentifier;
			public IntPtr rgpszUsageIdentifier;
		}

		[DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true, EntryPoint = "CryptAcquireContextW")]
		private static extern bool CryptAcquireContext(ref IntPtr hProv, string container, string provider, uint provType, uint flags);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptReleaseContext(IntPtr hProv, uint flags);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptGetProvParam(IntPtr hProv, uint param, byte[] data, ref int length, uint flags);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptGetKeyParam(IntPtr hKey, uint param, byte[] data, ref int length, uint flags);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptGetUserKey(IntPtr hProv, uint keySpec, ref IntPtr hKey);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptExportKey(IntPtr hKey, IntPtr hExpKey, uint blobType, uint flags, byte[] data, ref int length);
		[DllImport("advapi32.dll", SetLastError = true)] private static extern bool CryptDestroyKey(IntPtr hKey);
		[DllImport("crypt32.dll", SetLastError = true)] private static extern bool CertEnumSystemStore(uint flags, IntPtr location, IntPtr arg, JU callback);
		[DllImport("crypt32.dll", SetLastError = true)] private static extern bool CertGetCertificateChain(IntPtr engine, IntPtr cert, IntPtr time, IntPtr store, ref ChainPara para, uint flags, IntPtr reserved, ref IntPtr chain);
		[DllImport("crypt32.dll")] private static extern void CertFreeCertificateChain(IntPtr chain);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptOpenStorageProvider(ref IntPtr provider, string name, uint flags);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptEnumKeys(IntPtr provider, string scope, ref IntPtr keyName, ref IntPtr state, uint flags);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptOpenKey(IntPtr provider, ref IntPtr key, string name, uint keySpec, uint flags);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptImportKey(IntPtr provider, IntPtr importKey, string blobType, IntPtr parameters, ref IntPtr key, byte[] data, int length, uint flags);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptSetProperty(IntPtr obj, string property, byte[] value, int length, uint flags);
		[DllImport("ncrypt.dll", CharSet = CharSet.Unicode)] private static extern int NCryptFinalizeKey(IntPtr key, uint flags);
		[DllImport("ncrypt.dll")] private static extern int NCryptDeleteKey(IntPtr key, uint flags);
		[DllImport("ncrypt.dll")] private static extern int NCryptFreeObject(IntPtr obj);
		[DllImport("ncrypt.dll")] private static extern int NCryptFreeBuffer(IntPtr buffer);

		private const string KeyStorageProvider = "Microsoft Software Key Storage Provider";

		/// <summary>Acquires a key container (CryptAcquireContext).</summary>
		public static bool bwk(ref IntPtr hProv, string container, string provider, uint provType, uint flags) {
			return CryptAcquireContext(ref hProv, container, provider, provType, flags);
		}

		/// <summary>Releases a key container.</summary>
		public static void I(IntPtr hProv, uint flags) {
			CryptReleaseContext(hProv, flags);
		}

		/// <summary>A parameter of a provider (CryptGetProvParam).</summary>
		public static bool bwm(IntPtr hProv, uint param, byte[] data, ref int length, uint flags) {
			return CryptGetProvParam(hProv, param, data, ref length, flags);
		}

		/// <summary>A parameter of a key (CryptGetKeyParam).</summary>
		public static bool bwl(IntPtr hKey, uint param, byte[] data, ref int length, uint flags) {
			return CryptGetKeyParam(hKey, param, data, ref length, flags);
		}

		/// <summary>The little-endian number of size + 1 bytes at offset (an ALG_ID).</summary>
		public static int v(uint size, byte[] data, int offset) {
			int value = 0;
			for (int i = (int)size; i >= 0; i--) value = (value << 8) | data[offset + i];
			return value;
		}

		/// <summary>The name of an ALG_ID.</summary>
		public static string t(int algId) {
			switch (algId) {
				case 0x2400: return "RSA_SIGN";
				case 0xA400: return "RSA_KEYX";
				case 0x2200: return "DSS_SIGN";
				case 0xAA02: return "DH_EPHEM";
				case 0xAA01: return "DH_SF";
				default: return "0x" + algId.ToString("X");
			}
		}

		/// <summary>Whether a key container of the name exists (default provider, user store).</summary>
		public static bool j(string keyName) {
			IntPtr hProv = IntPtr.Zero;
			if (!CryptAcquireContext(ref hProv, keyName, null, 1, 0x40)) return false;
			CryptReleaseContext(hProv, 0);
			return true;
		}

		/// <summary>The public key blob of a key container's exchange key.</summary>
		public static byte[] F(string keyName) {
			IntPtr hProv = IntPtr.Zero, hKey = IntPtr.Zero;
			if (!CryptAcquireContext(ref hProv, keyName, null, 1, 0x40)) throw new Jqo(221, "Could not open key: " + B());
			try {
				if (!CryptGetUserKey(hProv, 1, ref hKey) && !CryptGetUserKey(hProv, 2, ref hKey)) throw new Jqo(221, "Could not open key: " + B());
				int length = 0;
				CryptExportKey(hKey, IntPtr.Zero, 6, 0, null, ref length);
				byte[] blob = new byte[length];
				if (!CryptExportKey(hKey, IntPtr.Zero, 6, 0, blob, ref length)) throw new Jqo(221, "Could not export key: " + B());
				return blob;
			} finally {
				if (hKey != IntPtr.Zero) CryptDestroyKey(hKey);
				CryptReleaseContext(hProv, 0);
			}
		}

		/// <summary>Imports a PKCS#8 private key as a named, persisted CNG key (flags: 128 overwrite, 32 machine).</summary>
		public static void n(string keyName, byte[] pkcs8, uint flags, int keyType) {
			IntPtr provider = IntPtr.Zero, key = IntPtr.Zero;
			Check(NCryptOpenStorageProvider(ref provider, KeyStorageProvider, 0));
			try {
				Check(NCryptImportKey(provider, IntPtr.Zero, "PKCS8_PRIVATEKEY", IntPtr.Zero, ref key, pkcs8, pkcs8.Length, 0x200 | (flags & 0x80)));
				byte[] name = System.Text.Encoding.Unicode.GetBytes(keyName + "\0");
				Check(NCryptSetProperty(key, "Name", name, name.Length, 0));
				Check(NCryptFinalizeKey(key, 0));
			} finally {
				if (key != IntPtr.Zero) NCryptFreeObject(key);
				NCryptFreeObject(provider);
			}
		}

		/// <summary>Deletes a named CNG key (flags: 32 machine).</summary>
		public static void M(string keyName, uint flags) {
			IntPtr provider = IntPtr.Zero, key = IntPtr.Zero;
			Check(NCryptOpenStorageProvider(ref provider, KeyStorageProvider, 0));
			try {
				Check(NCryptOpenKey(provider, ref key, keyName, 0, flags));
				Check(NCryptDeleteKey(key, 0));
				key = IntPtr.Zero;
			} finally {
				if (key != IntPtr.Zero) NCryptFreeObject(key);
				NCryptFreeObject(provider);
			}
		}

		/// <summary>Opens the CNG key storage provider for enumerating keys.</summary>
		public static IntPtr o() {
			IntPtr provider = IntPtr.Zero;
			Check(NCryptOpenStorageProvider(ref provider, KeyStorageProvider, 0));
			return provider;
		}

		/// <summary>The next CNG key: name, algorithm, length (0 here) and legacy key spec; false at the end.</summary>
		public static bool W(IntPtr provider, ref IntPtr state, uint flags, ref string keyName, ref string algorithm, ref int keyLength, ref int keySpec) {
			IntPtr item = IntPtr.Zero;
			if (NCryptEnumKeys(provider, null, ref item, ref state, flags) != 0) return false;
			NCryptKeyName name = (NCryptKeyName)Marshal.PtrToStructure(item, typeof(NCryptKeyName));
			keyName = Marshal.PtrToStringUni(name.pszName);
			algorithm = Marshal.PtrToStringUni(name.pszAlgid);
			keySpec = name.dwLegacyKeySpec;
			keyLength = 0;
			NCryptFreeBuffer(item);
			return true;
		}

		/// <summary>Frees a CNG object.</summary>
		public static void P(IntPtr handle) {
			NCryptFreeObject(handle);
		}

		/// <summary>Enumerates the system stores of a location (CertEnumSystemStore).</summary>
		public static bool O(uint flags, IntPtr location, IntPtr arg, JU callback) {
			return CertEnumSystemStore(flags, location, arg, callback);
		}

		/// <summary>The chain of a certificate context.</summary>
		public static IntPtr q(IntPtr certContext) {
			ChainPara para = new ChainPara();
			para.cbSize = Marshal.SizeOf(typeof(ChainPara));
			IntPtr chain = IntPtr.Zero;
			if (!CertGetCertificateChain(IntPtr.Zero, certContext, IntPtr.Zero, IntPtr.Zero, ref para, 0, IntPtr.Zero, ref chain)) throw new Jqo(280, "Cannot build the certificate chain: " + B());
			return chain;
		}

		/// <summary>The trust status of a chain context (after its size field).</summary>
		public static JL g(IntPtr chainContext) {
			return (JL)Marshal.PtrToStructure(chainContext + 4, typeof(JL));
		}

		/// <summary>Frees a chain context.</summary>
		public static void V(IntPtr chainContext) {
			CertFreeCertificateChain(chainContext);
		}

		/// <summary>The text of the last Windows error.</summary>
		public static string B() {
			return new Win32Exception(Marshal.GetLastWin32Error()).Message;
		}

		private static void Check(int status) {
			if (status != 0) throw new Jqo(221, new Win32Exception(status).Message);
		}
	}
}
