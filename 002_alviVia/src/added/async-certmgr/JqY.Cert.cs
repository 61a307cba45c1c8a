using System;

namespace alviVia {
	/// <summary>JqY members of the certificate manager: QN keeps the last count characters of a text (a friendly name from a tick count), UK gives a store name as the manager lists it (upper case).</summary>
	internal static partial class JqY {
		public static string QN(int count, string value) {
			if (value == null) return "";
			return value.Length <= count ? value : value.Substring(value.Length - count);
		}

		public static string UK(string name) {
			return (name ?? "").ToUpperInvariant();
		}
	}
}
