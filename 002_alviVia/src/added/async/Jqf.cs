using System;

namespace alviVia {
	/// <summary>Constants of the async engine: line ends, separators and the empty byte array.</summary>
	internal static class Jqf {
		/// <summary>An empty byte array (a value that is never null).</summary>
		public static readonly byte[] k = new byte[0];

		/// <summary>A line end (CR LF) as text.</summary>
		public static readonly string O = "\r\n";

		/// <summary>A line end (CR LF) as bytes.</summary>
		public static readonly byte[] R = new byte[] { 13, 10 };

		/// <summary>The blank line that ends a header block (CR LF CR LF).</summary>
		public static readonly byte[] njj = new byte[] { 13, 10, 13, 10 };

		/// <summary>A line feed as text.</summary>
		public static readonly string f = "\n";

		/// <summary>A line feed as bytes.</summary>
		public static readonly byte[] p = new byte[] { 10 };

		/// <summary>The platform the engine runs on, for messages.</summary>
		public static string H() {
			return Environment.OSVersion.ToString();
		}
	}
}
