using System;
using System.Globalization;
using System.Numerics;

namespace alviVia {
	/// <summary>
	/// Arbitrary-precision integer of the key exchange and key code (System.Numerics.BigInteger
	/// does the work). Byte forms are big-endian: V() gives the shortest two's-complement form (a
	/// positive number whose top bit is set gets a leading zero byte, as SSH mpints need), and
	/// L(sign, magnitude) reads unsigned bytes with a separate sign.
	/// </summary>
	internal sealed class L {
		private readonly BigInteger value;

		private L(BigInteger value) {
			this.value = value;
		}

		/// <summary>Two's-complement big-endian bytes.</summary>
		public L(byte[] bytes) {
			byte[] little = (byte[])bytes.Clone();
			Array.Reverse(little);
			value = new BigInteger(little);
		}

		/// <summary>Unsigned big-endian magnitude with a sign (-1, 0 or 1).</summary>
		public L(int sign, byte[] magnitude) {
			byte[] little = new byte[magnitude.Length + 1];
			for (int i = 0; i < magnitude.Length; i++) {
				little[i] = magnitude[magnitude.Length - 1 - i];
			}
			BigInteger unsigned = new BigInteger(little);
			value = sign < 0 ? -unsigned : sign == 0 ? BigInteger.Zero : unsigned;
		}

		/// <summary>Digits in the given radix (2 to 36), optionally after a '-'.</summary>
		public L(string digits, int radix) {
			string text = digits.Trim();
			bool negative = text.StartsWith("-", StringComparison.Ordinal);
			if (negative) {
				text = text.Substring(1);
			}
			BigInteger result = BigInteger.Zero;
			if (radix == 10) {
				result = BigInteger.Parse(text, NumberStyles.None, CultureInfo.InvariantCulture);
			} else if (radix == 16) {
				result = BigInteger.Parse("0" + text, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
			} else {
				foreach (char c in text) {
					int digit = char.IsDigit(c) ? c - '0' : char.ToLowerInvariant(c) - 'a' + 10;
					if (digit < 0 || digit >= radix) {
						throw new FormatException("Invalid digit '" + c + "' for radix " + radix + ".");
					}
					result = result * radix + digit;
				}
			}
			value = negative ? -result : result;
		}

		/// <summary>Shortest two's-complement big-endian bytes.</summary>
		public byte[] V() {
			byte[] bytes = value.ToByteArray();
			Array.Reverse(bytes);
			return bytes;
		}

		/// <summary>The number in the given radix, lower-case digits, '-' for a negative one.</summary>
		public string V(int radix) {
			if (radix == 10) {
				return value.ToString(CultureInfo.InvariantCulture);
			}
			BigInteger rest = BigInteger.Abs(value);
			if (rest.IsZero) {
				return "0";
			}
			System.Text.StringBuilder digits = new System.Text.StringBuilder();
			while (!rest.IsZero) {
				int digit = (int)(rest % radix);
				digits.Insert(0, (char)(digit < 10 ? '0' + digit : 'a' + digit - 10));
				rest /= radix;
			}
			if (value.Sign < 0) {
				digits.Insert(0, '-');
			}
			return digits.ToString();
		}

		/// <summary>this ^ exponent mod modulus.</summary>
		public L c(L exponent, L modulus) {
			BigInteger result = BigInteger.ModPow(value, exponent.value, modulus.value);
			return new L(result.Sign < 0 ? result + modulus.value : result);
		}

		/// <summary>this * other.</summary>
		public L M(L other) {
			return new L(value * other.value);
		}

		/// <summary>Bits in the shortest two's-complement form, without the sign bit.</summary>
		public int D() {
			BigInteger magnitude = value.Sign < 0 ? -value - 1 : value;
			int bits = 0;
			while (!magnitude.IsZero) {
				magnitude >>= 1;
				bits++;
			}
			return bits;
		}

		/// <summary>Below 0, 0 or above 0 as this is less than, equal to or greater than other.</summary>
		public int D(L other) {
			return value.CompareTo(other.value);
		}

		/// <summary>Decimal digits.</summary>
		public override string ToString() {
			return value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
