using System;
using Org.BouncyCastle.Math.EC;
using BigInteger = Org.BouncyCastle.Math.BigInteger;

namespace alviVia {
	/// <summary>
	/// Point arithmetic of the async EC engine dr on affine coordinates (tY): I and g multiply and
	/// add on a prime curve y^2 = x^3 + ax + b, b and p on a binary curve y^2 + xy = x^3 + ax^2 + b
	/// over the field of the polynomial f; X writes a number big-endian. The point at infinity is
	/// (0, 0). The coefficient b that a call does not pass follows from the point given, which lies
	/// on the curve. BouncyCastle's curves do the work; the curve size argument is not needed.
	/// </summary>
	internal static class gS {
		/// <summary>(rx, ry) = k * (x, y) on the prime curve.</summary>
		public static void I(tY x, tY y, tY p, tY a, tY k, int size, ref tY rx, ref tY ry) {
			ECCurve curve = PrimeCurve(p.N, a.N, x.N, y.N);
			Result(Point(curve, x, y).Multiply(k.N), ref rx, ref ry);
		}

		/// <summary>(x, y) = (x1, y1) + (x2, y2) on the prime curve.</summary>
		public static void g(tY x1, tY y1, tY x2, tY y2, tY p, tY a, int size, ref tY x, ref tY y) {
			ECCurve curve = tY.k(x1) && tY.k(y1) ? PrimeCurve(p.N, a.N, x2.N, y2.N) : PrimeCurve(p.N, a.N, x1.N, y1.N);
			Result(Point(curve, x1, y1).Add(Point(curve, x2, y2)), ref x, ref y);
		}

		/// <summary>(rx, ry) = k * (x, y) on the binary curve of f.</summary>
		public static void b(tY x, tY y, tY a, tY b, tY f, tY k, int size, ref tY rx, ref tY ry) {
			ECCurve curve = BinaryCurve(f.N, a.N, b.N);
			Result(Point(curve, x, y).Multiply(k.N), ref rx, ref ry);
		}

		/// <summary>(x, y) = (x1, y1) + (x2, y2) on the binary curve of f.</summary>
		public static void p(tY x1, tY y1, tY x2, tY y2, tY a, tY f, int size, ref tY x, ref tY y) {
			BigInteger px = x1.N, py = y1.N;
			if (px.SignValue == 0 && py.SignValue == 0) {
				px = x2.N;
				py = y2.N;
			}
			// b = y^2 + xy + x^3 + ax^2 in the field
			ECCurve field = BinaryCurve(f.N, a.N, BigInteger.One);
			ECFieldElement ex = field.FromBigInteger(px), ey = field.FromBigInteger(py), ea = field.FromBigInteger(a.N);
			ECFieldElement eb = ey.Square().Add(ex.Multiply(ey)).Add(ex.Square().Multiply(ex)).Add(ea.Multiply(ex.Square()));
			ECCurve curve = BinaryCurve(f.N, a.N, eb.ToBigInteger());
			Result(Point(curve, x1, y1).Add(Point(curve, x2, y2)), ref x, ref y);
		}

		/// <summary>The number big-endian in length bytes.</summary>
		public static byte[] X(tY a, int length) {
			return Org.BouncyCastle.Utilities.BigIntegers.AsUnsignedByteArray(length, a.N);
		}

		private static ECCurve PrimeCurve(BigInteger p, BigInteger a, BigInteger x, BigInteger y) {
			// b = y^2 - x^3 - ax (mod p)
			BigInteger b = y.Multiply(y).Subtract(x.Multiply(x).Multiply(x)).Subtract(a.Multiply(x)).Mod(p);
			return new FpCurve(p, a.Mod(p), b, null, null);
		}

		private static ECCurve BinaryCurve(BigInteger f, BigInteger a, BigInteger b) {
			// f = x^m + x^k3 + x^k2 + x^k1 + 1 (a trinomial has k1 alone)
			int m = f.BitLength - 1;
			int[] k = new int[3];
			int count = 0;
			for (int bit = m - 1; bit > 0; bit--) {
				if (f.TestBit(bit)) {
					if (count == 3) throw new System.Security.Cryptography.CryptographicException("Unsupported field polynomial");
					k[count++] = bit;
				}
			}
			if (count == 1) return new F2mCurve(m, k[0], 0, 0, a, b);
			if (count == 3) return new F2mCurve(m, k[2], k[1], k[0], a, b);
			throw new System.Security.Cryptography.CryptographicException("Unsupported field polynomial");
		}

		private static ECPoint Point(ECCurve curve, tY x, tY y) {
			if (tY.k(x) && tY.k(y)) return curve.Infinity;
			return curve.CreatePoint(x.N, y.N);
		}

		private static void Result(ECPoint point, ref tY x, ref tY y) {
			point = point.Normalize();
			if (point.IsInfinity) {
				x.N = BigInteger.Zero;
				y.N = BigInteger.Zero;
				return;
			}
			x.N = point.AffineXCoord.ToBigInteger();
			y.N = point.AffineYCoord.ToBigInteger();
		}
	}
}
