namespace alviVia {
	/// <summary>
	/// The parameters of a Weierstrass curve of the async EC engine dr (the key dv hands them out),
	/// as big-endian numbers: dct the field prime (dcz 24577), or the field polynomial of a binary
	/// curve y^2 + xy = x^3 + ax^2 + b (dcz 24578); O and y the coefficients a and b; dcu and c the
	/// base point; dcv its order and dcx the cofactor; Q the curve size in bits.
	/// </summary>
	internal sealed class gh {
		public const int PrimeField = 24577;
		public const int BinaryField = 24578;

		public int dcz;
		public byte[] dct;
		public byte[] O;
		public byte[] y;
		public byte[] dcu;
		public byte[] c;
		public byte[] dcv;
		public int dcx;
		public int Q;

		/// <summary>Whether every parameter is there, on a field the engine knows.</summary>
		public bool D() {
			return (dcz == PrimeField || dcz == BinaryField) && Set(dct) && Set(O) && Set(y) && Set(dcu) && Set(c) && Set(dcv);
		}

		private static bool Set(byte[] value) {
			return value != null && value.Length != 0;
		}

		/// <summary>The field size in bits (a binary field's polynomial has one bit more).</summary>
		public int P() {
			int bits = V(dct);
			return dcz == BinaryField ? bits - 1 : bits;
		}

		/// <summary>The number of bits of a big-endian number.</summary>
		public static int V(byte[] value) {
			return new Org.BouncyCastle.Math.BigInteger(1, value).BitLength;
		}

		/// <summary>A field element from its big-endian bytes, reduced below the prime.</summary>
		public static void M(byte[] value, tY prime, ref tY result) {
			tY.j(value, 0, value.Length, result);
			if (tY.P(result, prime)) tY.Z(result, prime, ref result);
		}
	}
}
