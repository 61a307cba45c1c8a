using System;
using BigInteger = Org.BouncyCastle.Math.BigInteger;
using Org.BouncyCastle.Math.EC.Rfc7748;

namespace alviVia {
	/// <summary>
	/// Edwards-curve arithmetic of the async EC engine dr (static). Ed25519: u reduces a 64-byte
	/// hash to a scalar, nA multiplies the base point, L and C encode a point, nU decodes a public
	/// key negated, M gives a*(-A) + b*B for a verification, E the signature half S = (a*b + c) mod L.
	/// Ed448, on scalars of 14 32-bit words: Uf and sJ read a scalar (Uf: 0 when it is not below the
	/// group order), y adds a product, so writes a scalar; UJ and sg multiply the base point, Ux a
	/// point, nz adds, nH encodes and nW decodes a point, Ug compares. J and sd are X25519 and X448.
	/// Scalars and encodings are little-endian as RFC 8032 and 7748 define them; points are held
	/// affine, so the conversions (Up, UU) copy and z has nothing left to do. The numbers are
	/// BouncyCastle's; X25519 and X448 are its own.
	/// </summary>
	internal static class gC {
		private sealed class Curve {
			public BigInteger P, D, A, L, Bx, By;
			public int Size;
		}

		private static readonly Curve Ed25519 = Make(
			BigInteger.One.ShiftLeft(255).Subtract(BigInteger.ValueOf(19)), BigInteger.ValueOf(-121665), BigInteger.ValueOf(121666), -1,
			BigInteger.One.ShiftLeft(252).Add(new BigInteger("27742317777372353535851937790883648493")),
			"15112221349535400772501151409588531511454012693041857206046113283949847762202",
			"46316835694926478169428394003475163141307993866256225615783033603165251855960", 32);

		private static readonly Curve Ed448 = Make(
			BigInteger.One.ShiftLeft(448).Subtract(BigInteger.One.ShiftLeft(224)).Subtract(BigInteger.One), BigInteger.ValueOf(-39081), BigInteger.One, 1,
			BigInteger.One.ShiftLeft(446).Subtract(new BigInteger("13818066809895115352007386748515426880336692474882178609894547503885")),
			"224580040295924300187604334099896036246789641632564134246125461686950415467406032909029192869357953282578032075146446173674602635247710",
			"298819210078481492676017930443930673437544040154080242095928241372331506189835876003536878655418784733982303233503462500531545062832660", 57);

		private static Curve Make(BigInteger p, BigInteger dNumerator, BigInteger dDenominator, int a, BigInteger order, string bx, string by, int size) {
			Curve curve = new Curve();
			curve.P = p;
			curve.D = dNumerator.Multiply(dDenominator.ModInverse(p)).Mod(p);
			curve.A = BigInteger.ValueOf(a).Mod(p);
			curve.L = order;
			curve.Bx = new BigInteger(bx);
			curve.By = new BigInteger(by);
			curve.Size = size;
			return curve;
		}

		// ---- Ed25519 ----

		/// <summary>Reduces the 64-byte little-endian number s modulo the group order into its first 32 bytes.</summary>
		public static void u(byte[] s) {
			BigInteger value = Read(s, 0, 64).Mod(Ed25519.L);
			Array.Clear(s, 0, 64);
			Write(value, s, 0, 32);
		}

		/// <summary>h = a * B (a: 32-byte scalar).</summary>
		public static void nA(ref ge h, byte[] a) {
			BigInteger[] point = Multiply(Ed25519, Read(a, 0, 32), Ed25519.Bx, Ed25519.By);
			h.X = point[0];
			h.Y = point[1];
		}

		/// <summary>Writes the encoding of h into the first 32 bytes of s.</summary>
		public static void L(byte[] s, ge h) {
			Encode(Ed25519, h.X, h.Y, s, 0);
		}

		/// <summary>Writes the encoding of h into the first 32 bytes of s.</summary>
		public static void C(byte[] s, gJ h) {
			Encode(Ed25519, h.X, h.Y, s, 0);
		}

		/// <summary>S = (a * b + c) mod L, written at offset of s (a, b, c: 32-byte scalars).</summary>
		public static void E(byte[] s, int offset, byte[] a, byte[] b, byte[] c) {
			BigInteger value = Read(a, 0, 32).Multiply(Read(b, 0, 32)).Add(Read(c, 0, 32)).Mod(Ed25519.L);
			Write(value, s, offset, 32);
		}

		/// <summary>Decodes the public key s, negated, into h; false when s is no point.</summary>
		public static bool nU(ref ge h, byte[] s) {
			BigInteger[] point = Decode(Ed25519, s);
			if (point == null) return false;
			h.X = Ed25519.P.Subtract(point[0]).Mod(Ed25519.P);
			h.Y = point[1];
			return true;
		}

		/// <summary>r = a * A + b * B (a, b: 32-byte scalars).</summary>
		public static void M(ref gJ r, byte[] a, ge A, byte[] b) {
			BigInteger[] first = Multiply(Ed25519, Read(a, 0, 32), A.X, A.Y);
			BigInteger[] second = Multiply(Ed25519, Read(b, 0, 32), Ed25519.Bx, Ed25519.By);
			BigInteger[] sum = Add(Ed25519, first[0], first[1], second[0], second[1]);
			r.X = sum[0];
			r.Y = sum[1];
		}

		/// <summary>X25519: the shared secret of a private key and a peer's public key.</summary>
		public static void J(byte[] privateKey, byte[] publicKey, byte[] shared) {
			X25519.ScalarMult(privateKey, 0, publicKey, 0, shared, 0);
		}

		/// <summary>X448: the shared secret of a private key and a peer's public key.</summary>
		public static void sd(byte[] privateKey, byte[] publicKey, byte[] shared) {
			X448.ScalarMult(privateKey, 0, publicKey, 0, shared, 0);
		}

		// ---- Ed448 ----

		/// <summary>
		/// Reads the 56 low bytes of s as a scalar into words; 0 when s has a nonzero 57th byte or
		/// the scalar is not below the group order, else 1.
		/// </summary>
		public static int Uf(ref uint[] words, byte[] s) {
			BigInteger value = Read(s, 0, Math.Min(s.Length, 56));
			words = Words(value, 14);
			return (s.Length <= 56 || s[56] == 0) && value.CompareTo(Ed448.L) < 0 ? 1 : 0;
		}

		/// <summary>Reads the first length bytes of s reduced modulo the group order into words.</summary>
		public static void sJ(ref uint[] words, byte[] s, int length) {
			words = Words(Read(s, 0, length).Mod(Ed448.L), 14);
		}

		/// <summary>r = (r + a * b) mod L on the first rn, an and bn words (the caller gives -1 for sign).</summary>
		public static void y(ref uint[] r, int rn, uint[] a, int an, uint[] b, int bn, int sign) {
			r = Words(Number(r, rn).Add(Number(a, an).Multiply(Number(b, bn))).Mod(Ed448.L), r.Length);
		}

		/// <summary>The first length bytes of the words, little-endian.</summary>
		public static void so(ref byte[] s, uint[] words, int length) {
			Write(Number(words, words.Length), s, 0, length);
		}

		/// <summary>p = k * B.</summary>
		public static void UJ(gt p, uint[] k) {
			BigInteger[] point = Multiply(Ed448, Number(k, k.Length), Ed448.Bx, Ed448.By);
			p.X = point[0];
			p.Y = point[1];
		}

		/// <summary>p = k * B, k taken on its low bits bits.</summary>
		public static void sg(ref gx p, uint[] k, int bits) {
			BigInteger scalar = Number(k, k.Length);
			if (scalar.BitLength > bits) scalar = scalar.Mod(BigInteger.One.ShiftLeft(bits));
			BigInteger[] point = Multiply(Ed448, scalar, Ed448.Bx, Ed448.By);
			p.X = point[0];
			p.Y = point[1];
		}

		/// <summary>Writes the encoding of p into the first 57 bytes of s.</summary>
		public static void nH(byte[] s, gt p) {
			Encode(Ed448, p.X, p.Y, s, 0);
		}

		/// <summary>Decodes the first 57 bytes of s into p; false when they are no point.</summary>
		public static bool nW(ref gt p, byte[] s) {
			BigInteger[] point = Decode(Ed448, s);
			if (point == null) return false;
			p.X = point[0];
			p.Y = point[1];
			return true;
		}

		/// <summary>dst = src.</summary>
		public static void Up(ref gx dst, gt src) {
			dst.X = src.X;
			dst.Y = src.Y;
		}

		/// <summary>dst = src.</summary>
		public static void UU(ref gi dst, gx src) {
			dst.X = src.X;
			dst.Y = src.Y;
		}

		/// <summary>p = k * p.</summary>
		public static void Ux(ref gx p, uint[] k) {
			BigInteger[] point = Multiply(Ed448, Number(k, k.Length), p.X, p.Y);
			p.X = point[0];
			p.Y = point[1];
		}

		/// <summary>p = p + q.</summary>
		public static void nz(ref gx p, gi q) {
			BigInteger[] point = Add(Ed448, p.X, p.Y, q.X, q.Y);
			p.X = point[0];
			p.Y = point[1];
		}

		/// <summary>Normalises p; affine points already are.</summary>
		public static void z(gx p) {
		}

		/// <summary>Whether a and b are the same point.</summary>
		public static bool Ug(gx a, gx b) {
			return a.X.Equals(b.X) && a.Y.Equals(b.Y);
		}

		// ---- the curves ----

		/// <summary>The sum on a*x^2 + y^2 = 1 + d*x^2*y^2 (complete: no special cases).</summary>
		private static BigInteger[] Add(Curve curve, BigInteger x1, BigInteger y1, BigInteger x2, BigInteger y2) {
			BigInteger p = curve.P;
			BigInteger t = curve.D.Multiply(x1).Multiply(x2).Multiply(y1).Multiply(y2).Mod(p);
			BigInteger x = x1.Multiply(y2).Add(y1.Multiply(x2)).Multiply(BigInteger.One.Add(t).ModInverse(p)).Mod(p);
			BigInteger y = y1.Multiply(y2).Subtract(curve.A.Multiply(x1).Multiply(x2)).Multiply(BigInteger.One.Subtract(t).Mod(p).ModInverse(p)).Mod(p);
			return new BigInteger[] { x, y };
		}

		/// <summary>k * (x, y), in projective coordinates (X:Y:Z) and one inversion at the end.</summary>
		private static BigInteger[] Multiply(Curve curve, BigInteger k, BigInteger x, BigInteger y) {
			BigInteger[] result = { BigInteger.Zero, BigInteger.One, BigInteger.One };
			BigInteger[] point = { x, y, BigInteger.One };
			for (int bit = k.BitLength - 1; bit >= 0; bit--) {
				result = Add(curve, result, result);
				if (k.TestBit(bit)) result = Add(curve, result, point);
			}
			BigInteger inverse = result[2].ModInverse(curve.P);
			return new BigInteger[] { result[0].Multiply(inverse).Mod(curve.P), result[1].Multiply(inverse).Mod(curve.P) };
		}

		private static BigInteger[] Add(Curve curve, BigInteger[] first, BigInteger[] second) {
			BigInteger p = curve.P;
			BigInteger a = first[2].Multiply(second[2]).Mod(p);
			BigInteger b = a.Multiply(a).Mod(p);
			BigInteger c = first[0].Multiply(second[0]).Mod(p);
			BigInteger d = first[1].Multiply(second[1]).Mod(p);
			BigInteger e = curve.D.Multiply(c).Multiply(d).Mod(p);
			BigInteger f = b.Subtract(e);
			BigInteger g = b.Add(e);
			BigInteger x = a.Multiply(f).Multiply(first[0].Add(first[1]).Multiply(second[0].Add(second[1])).Subtract(c).Subtract(d)).Mod(p);
			BigInteger y = a.Multiply(g).Multiply(d.Subtract(curve.A.Multiply(c))).Mod(p);
			return new BigInteger[] { x, y, f.Multiply(g).Mod(p) };
		}

		/// <summary>y little-endian, with the low bit of x in the top bit of the last byte.</summary>
		private static void Encode(Curve curve, BigInteger x, BigInteger y, byte[] s, int offset) {
			Array.Clear(s, offset, curve.Size);
			Write(y, s, offset, curve.Size);
			if (x.TestBit(0)) s[offset + curve.Size - 1] |= 0x80;
		}

		/// <summary>The point of an encoding; null when y is not below p, or no x fits.</summary>
		private static BigInteger[] Decode(Curve curve, byte[] s) {
			if (s.Length < curve.Size) return null;
			int last = s[curve.Size - 1];
			bool sign = (last & 0x80) != 0;
			// Ed448's last byte carries only the sign bit.
			if (curve.Size == 57 && (last & 0x7F) != 0) return null;
			byte[] copy = new byte[curve.Size];
			Array.Copy(s, copy, curve.Size);
			copy[curve.Size - 1] &= 0x7F;
			BigInteger p = curve.P;
			BigInteger y = Read(copy, 0, curve.Size);
			if (y.CompareTo(p) >= 0) return null;
			// x^2 = (1 - y^2) / (a - d*y^2)
			BigInteger yy = y.Multiply(y).Mod(p);
			BigInteger denominator = curve.A.Subtract(curve.D.Multiply(yy)).Mod(p);
			if (denominator.SignValue == 0) return null;
			BigInteger xx = BigInteger.One.Subtract(yy).Multiply(denominator.ModInverse(p)).Mod(p);
			BigInteger x = SquareRoot(p, xx);
			if (x == null) return null;
			if (x.SignValue == 0 && sign) return null;
			if (x.TestBit(0) != sign) x = p.Subtract(x);
			return new BigInteger[] { x, y };
		}

		private static BigInteger SquareRoot(BigInteger p, BigInteger value) {
			BigInteger root;
			if (p.TestBit(1)) {
				// p = 3 mod 4
				root = value.ModPow(p.Add(BigInteger.One).ShiftRight(2), p);
			} else {
				// p = 5 mod 8
				root = value.ModPow(p.Add(BigInteger.Three).ShiftRight(3), p);
				if (!root.Multiply(root).Mod(p).Equals(value)) root = root.Multiply(BigInteger.Two.ModPow(p.Subtract(BigInteger.One).ShiftRight(2), p)).Mod(p);
			}
			return root.Multiply(root).Mod(p).Equals(value) ? root : null;
		}

		// ---- little-endian numbers ----

		private static BigInteger Read(byte[] data, int offset, int length) {
			byte[] bigEndian = new byte[length];
			for (int i = 0; i < length; i++) bigEndian[i] = data[offset + length - 1 - i];
			return new BigInteger(1, bigEndian);
		}

		private static void Write(BigInteger value, byte[] data, int offset, int length) {
			byte[] bigEndian = value.ToByteArrayUnsigned();
			for (int i = 0; i < length; i++) data[offset + i] = i < bigEndian.Length ? bigEndian[bigEndian.Length - 1 - i] : (byte)0;
		}

		private static BigInteger Number(uint[] words, int count) {
			BigInteger value = BigInteger.Zero;
			for (int i = Math.Min(count, words.Length) - 1; i >= 0; i--) value = value.ShiftLeft(32).Add(BigInteger.ValueOf(words[i]));
			return value;
		}

		private static uint[] Words(BigInteger value, int count) {
			uint[] words = new uint[count];
			for (int i = 0; i < count; i++) words[i] = (uint)value.ShiftRight(32 * i).IntValue;
			return words;
		}
	}
}
