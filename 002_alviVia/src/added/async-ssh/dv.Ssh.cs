using System;

namespace alviVia {
	/// <summary>
	/// dv as the EC key of an SSH key or certificate (No.oL() as MP, No.oj() as Bz; it is its own
	/// domain Me and point MJ), made from a curve and a public key as the other end sends it (the
	/// raw key, or the encoded point), and X, which sizes a signature value to a coordinate width.
	/// </summary>
	internal partial class dv : MP, Bz, Me, MJ {
		public dv() {
		}

		/// <summary>A public key of the curve: the raw key on the raw curves, else an encoded point (04 x y).</summary>
		public dv(int curve, byte[] publicKey) {
			I = curve;
			if (curve >= 3 && curve <= 6) dbr = publicKey;
			else C(publicKey);
		}

		/// <summary>The private scalar.</summary>
		public L bN() {
			return U == null ? null : new L(1, U);
		}

		public Me be() {
			return this;
		}

		public MJ bl() {
			return this;
		}

		/// <summary>An unsigned big-endian value cut or padded to width bytes (the leading zeros of an mpint dropped).</summary>
		public static byte[] X(byte[] value, int width) {
			int start = 0;
			while (start < value.Length - 1 && value[start] == 0 && value.Length - start > width) start++;
			byte[] result = new byte[width];
			int count = Math.Min(width, value.Length - start);
			Buffer.BlockCopy(value, value.Length - count, result, width - count, count);
			return result;
		}

		/// <summary>Two EC keys are equal when curve and public key are.</summary>
		public override bool Equals(object other) {
			dv key = other as dv;
			if (key == null || key.I != I) return false;
			try {
				return JqY.Qr(key.S(false), S(false));
			} catch (Jqo) {
				return false;
			}
		}

		public override int GetHashCode() {
			return I;
		}
	}
}
