using System;
using System.Globalization;

namespace alviVia
{
	/// <summary>Token helpers of the PDF reader: numbers with a fallback, trimming, whitespace, hex.</summary>
	internal static class Jhd
	{
		/// <summary>Appends one byte to the buffer.</summary>
		public static void C(Jqz buffer, int value)
		{
			buffer.B(value);
		}

		/// <summary>The integer in the text, or the fallback when it is not one.</summary>
		public static int n(string text, int fallback)
		{
			int value;
			return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		/// <summary>The long integer in the text, or the fallback when it is not one.</summary>
		public static long X(string text, long fallback)
		{
			long value;
			return text != null && long.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		/// <summary>The real number in the text ("1.4", "-.5"), or the fallback when it is not one.</summary>
		public static double w(string text, double fallback)
		{
			double value;
			return text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : fallback;
		}

		/// <summary>The text without surrounding whitespace (null stays null).</summary>
		public static string NA(string text)
		{
			return text == null ? null : text.Trim(' ', '\t', '\r', '\n', '\f', '\0');
		}

		/// <summary>Whether the byte is PDF whitespace: NUL, tab, LF, FF, CR or space.</summary>
		public static bool Nc(int c)
		{
			return c == 0 || c == 9 || c == 10 || c == 12 || c == 13 || c == 32;
		}

		/// <summary>The bytes of a hexadecimal text ("4A" gives 0x4A); an odd last digit counts as its high half.</summary>
		public static byte[] NW(string hex)
		{
			if (hex == null) return new byte[0];
			byte[] result = new byte[(hex.Length + 1) / 2];
			for (int i = 0; i < hex.Length; i++)
			{
				int digit = Convert.ToInt32(hex[i].ToString(), 16);
				result[i / 2] |= (byte)(i % 2 == 0 ? digit << 4 : digit);
			}
			return result;
		}
	}
}
