using System;

namespace alviVia {
	/// <summary>
	/// Licence helper of the asynchronous components (twin of the sync family's Jai). No runtime licence key
	/// was ever issued for this build and no key format is known, so no key is found and every check refuses:
	/// a component runs only behind a licence that this library cannot grant.
	/// </summary>
	internal static class M {
		/// <summary>
		/// Looks up the runtime licence key of a component (its RuntimeLicense getter and its licence provider).
		/// There is none: returns null, and n gets a non-zero status (a provider reads 0 as a key found).
		/// </summary>
		public static string G(int code, Type type, ref int n) {
			n = -1;
			return null;
		}

		/// <summary>
		/// The RTKCheck: refuses the component's runtime licence key with the public exception the
		/// component's callers catch. It never returns, since no key can be valid.
		/// </summary>
		public static void k(int code, Type type, string rtk) {
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIException(null, -1, type.Name + " is not licensed: " + W(rtk, true));
		}

		/// <summary>The "LicenseInfo" setting: what is known of the component's licence. extra is "" at every caller.</summary>
		public static string W(int code, Type type, string rtk, string extra) {
			return type.Name + ": " + W(rtk, false);
		}

		/// <summary>
		/// Setting UseFIPSCompliantAPI checks that the runtime licence key allows it; with no valid key it
		/// refuses like the RTKCheck.
		/// </summary>
		public static void N(string rtk) {
			throw new nsoftware.async.IPWorksEDI.IPWorksEDIException(null, -1, "UseFIPSCompliantAPI needs a licensed component: " + W(rtk, true));
		}

		private static string W(string rtk, bool refusal) {
			if (string.IsNullOrEmpty(rtk))
				return refusal ? "no runtime license key is set." : "no runtime license key.";
			return "the runtime license key is not valid.";
		}
	}
}
