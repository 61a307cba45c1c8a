/*
 * Turns DER certificate bytes into Security.framework objects, evaluates them as one chain under
 * an SSL client policy and returns the raw result type. The calls must run in order: one CFData
 * and certificate per chain entry, then the array, then the policy, then the trust object built
 * from both, then the evaluation. Every handle created on the way is released in the finally
 * block, whether the call returns or throws.
 */
using System;
using System.Runtime.InteropServices;

namespace nsoftware.Sys.Internal.Public {
	/// <summary>
	/// macOS's trust evaluation (Security.framework) for the certificate manager's chain check:
	/// IsCFAvailable tells whether the framework is there (macOS only), ClientTrustEvaluate
	/// evaluates a chain (DER certificates, leaf first) with the SSL client policy and gives the
	/// SecTrustResultType (1 proceed, 4 unspecified: trusted).
	/// </summary>
	internal static class CFLib {
		/// <summary>
		/// Absolute framework binary paths, used as the library names of the imports below;
		/// IsCFAvailable also probes the Security path on disk.
		/// </summary>
		private const string Security = "/System/Library/Frameworks/Security.framework/Security";
		private const string CoreFoundation = "/System/Library/Frameworks/CoreFoundation.framework/CoreFoundation";

		[DllImport(CoreFoundation)] private static extern IntPtr CFDataCreate(IntPtr allocator, byte[] bytes, IntPtr length);
		[DllImport(CoreFoundation)] private static extern IntPtr CFArrayCreate(IntPtr allocator, IntPtr[] values, IntPtr count, IntPtr callbacks);
		[DllImport(CoreFoundation)] private static extern void CFRelease(IntPtr value);
		[DllImport(Security)] private static extern IntPtr SecCertificateCreateWithData(IntPtr allocator, IntPtr data);
		[DllImport(Security)] private static extern IntPtr SecPolicyCreateSSL(bool server, IntPtr hostname);
		[DllImport(Security)] private static extern int SecTrustCreateWithCertificates(IntPtr certificates, IntPtr policies, out IntPtr trust);
		[DllImport(Security)] private static extern int SecTrustEvaluate(IntPtr trust, out int result);

		public static bool IsCFAvailable() {
			// Either condition is enough: the runtime reporting MacOSX, or the Security binary
			// being present at its framework path.
			return Environment.OSVersion.Platform == PlatformID.MacOSX || System.IO.File.Exists(Security);
		}

		public static int ClientTrustEvaluate(byte[][] chain) {
			IntPtr[] certificates = new IntPtr[chain.Length];
			IntPtr array = IntPtr.Zero, policy = IntPtr.Zero, trust = IntPtr.Zero;
			try {
				for (int i = 0; i < chain.Length; i++) {
					// The CFData wrapper is released as soon as its certificate object exists, so
					// only the certificate handles outlive the loop.
					IntPtr data = CFDataCreate(IntPtr.Zero, chain[i], (IntPtr)chain[i].Length);
					certificates[i] = SecCertificateCreateWithData(IntPtr.Zero, data);
					CFRelease(data);
				}
				// With a null callbacks pointer the array holds the raw certificate pointers
				// without retaining them, which is why those handles are still released one by one
				// in the finally block.
				array = CFArrayCreate(IntPtr.Zero, certificates, (IntPtr)certificates.Length, IntPtr.Zero);
				policy = SecPolicyCreateSSL(false, IntPtr.Zero);
				int result;
				// A nonzero status from creating or evaluating the trust gives 0, which is neither
				// of the trusted result values.
				if (SecTrustCreateWithCertificates(array, policy, out trust) != 0 || SecTrustEvaluate(trust, out result) != 0) return 0;
				return result;
			} finally {
				foreach (IntPtr certificate in certificates) if (certificate != IntPtr.Zero) CFRelease(certificate);
				if (trust != IntPtr.Zero) CFRelease(trust);
				if (policy != IntPtr.Zero) CFRelease(policy);
				if (array != IntPtr.Zero) CFRelease(array);
			}
		}
	}
}
