using Org.BouncyCastle.Security;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>
	/// A non-negative big integer of the async EC engine dr (ECDSA and ECDH on prime and binary
	/// curves): v is its length in 32-bit words (0 for zero, which also stands for the point at
	/// infinity), and the static members do the arithmetic, writing into the given result. The
	/// numbers are BouncyCastle's.
	/// </summary>
	internal sealed class tY {
		internal BigInteger N = BigInteger.Zero;

		/// <summary>The length in 32-bit words.</summary>
		public int v {
			get { return (N.BitLength + 31) >> 5; }
		}

		/// <summary>Reads length big-endian bytes of data from offset into result.</summary>
		public static void j(byte[] data, int offset, int length, tY result) {
			result.N = new BigInteger(1, data, offset, length);
		}

		/// <summary>The number of bits.</summary>
		public static int t(tY a) {
			return a.N.BitLength;
		}

		/// <summary>Whether a is at least b.</summary>
		public static bool P(tY a, tY b) {
			return a.N.CompareTo(b.N) >= 0;
		}

		/// <summary>Whether a is zero.</summary>
		public static bool k(tY a) {
			return a.N.SignValue == 0;
		}

		/// <summary>Whether a and b are equal.</summary>
		public static bool H(tY a, tY b) {
			return a.N.Equals(b.N);
		}

		/// <summary>result = a mod m.</summary>
		public static void Z(tY a, tY m, ref tY result) {
			result.N = a.N.Mod(m.N);
		}

		/// <summary>result = a.</summary>
		public static void D(ref tY result, tY a) {
			result.N = a.N;
		}

		/// <summary>result = a * b.</summary>
		public static void h(tY a, tY b, ref tY result) {
			result.N = a.N.Multiply(b.N);
		}

		/// <summary>result = a + b.</summary>
		public static void x(tY a, tY b, tY result) {
			result.N = a.N.Add(b.N);
		}

		/// <summary>result = a + b.</summary>
		public static void r(tY a, uint b, tY result) {
			result.N = a.N.Add(BigInteger.ValueOf(b));
		}

		/// <summary>Shifts a right by bits.</summary>
		public static void a(tY a, int bits) {
			a.N = a.N.ShiftRight(bits);
		}

		/// <summary>inverse = a^-1 mod m (work is scratch).</summary>
		public static void w(tY a, tY m, ref tY work, ref tY inverse) {
			work.N = a.N.Mod(m.N);
			inverse.N = work.N.ModInverse(m.N);
		}

		private static readonly SecureRandom Random = new SecureRandom();

		/// <summary>A random number of words 32-bit words into result.</summary>
		public static void Y(tY result, int words) {
			result.N = new BigInteger(words * 32, Random);
		}
	}
}
