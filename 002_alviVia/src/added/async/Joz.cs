using System.Text;

namespace alviVia {
	/// <summary>Text and bytes in a named charset, for the public event arguments (the engine's single-byte encoding when none is named).</summary>
	internal static class Joz {
		private static Encoding Get(string charset) {
			return string.IsNullOrEmpty(charset) ? JqY.F() : Encoding.GetEncoding(charset);
		}

		/// <summary>The bytes as text in charset (null stays null).</summary>
		public static string Y(byte[] data, string charset) {
			return data == null ? null : Get(charset).GetString(data);
		}

		/// <summary>The text as bytes in charset (null stays null).</summary>
		public static byte[] j(string text, string charset) {
			return text == null ? null : Get(charset).GetBytes(text);
		}
	}
}
