using System;
using System.IO;
using System.Text;

namespace alviVia {
	/// <summary>Static platform helpers of the async engine: array copy, the clock in milliseconds, a text reader.</summary>
	internal static class Jod {
		private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		/// <summary>Copies count items from source at sourceIndex to target at targetIndex.</summary>
		public static void B(Array source, int sourceIndex, Array target, int targetIndex, int count) {
			Array.Copy(source, sourceIndex, target, targetIndex, count);
		}

		/// <summary>The current time in milliseconds since 1970-01-01 UTC.</summary>
		public static long S() {
			return (long)(DateTime.UtcNow - Epoch).TotalMilliseconds;
		}

		/// <summary>A reader of the stream's text in the given encoding.</summary>
		public static StreamReader L(Stream stream, Encoding encoding) {
			return new StreamReader(stream, encoding);
		}
	}
}
