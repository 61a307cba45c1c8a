using System;
using System.Numerics;

namespace alviVia
{
    /// <summary>
    /// Arbitrary-precision integer of the sync engine (serial numbers, RSA key parts);
    /// System.Numerics.BigInteger does the work. Byte forms are big-endian: JaY(bytes) reads
    /// two's complement, JaY(sign, magnitude) reads unsigned bytes with a separate sign, and i()
    /// gives the shortest two's-complement form.
    /// </summary>
    internal sealed class JaY
    {
        private readonly BigInteger value;

        private JaY(BigInteger value)
        {
            this.value = value;
        }

        /// <summary>Two's-complement big-endian bytes.</summary>
        public JaY(byte[] bytes)
        {
            byte[] little = (byte[])bytes.Clone();
            Array.Reverse(little);
            value = new BigInteger(little);
        }

        /// <summary>Unsigned big-endian magnitude with a sign (-1, 0 or 1).</summary>
        public JaY(int sign, byte[] magnitude)
        {
            byte[] little = new byte[magnitude.Length + 1];
            for (int index = 0; index < magnitude.Length; index++)
                little[index] = magnitude[magnitude.Length - 1 - index];
            BigInteger unsigned = new BigInteger(little);
            value = sign < 0 ? -unsigned : sign == 0 ? BigInteger.Zero : unsigned;
        }

        /// <summary>The shortest two's-complement big-endian bytes.</summary>
        public byte[] i()
        {
            byte[] bytes = value.ToByteArray();
            Array.Reverse(bytes);
            return bytes;
        }

        /// <summary>-1, 0 or 1 as this is less than, equal to or greater than other.</summary>
        public int nC(JaY other)
        {
            return value.CompareTo(other.value);
        }

        /// <summary>The inverse of this modulo modulus (extended Euclid).</summary>
        public JaY H(JaY modulus)
        {
            BigInteger m = modulus.value;
            if (m.Sign <= 0) throw new ArithmeticException("Modulus not positive.");
            BigInteger r0 = m, r1 = BigInteger.Remainder(value, m);
            if (r1.Sign < 0) r1 += m;
            BigInteger t0 = BigInteger.Zero, t1 = BigInteger.One;
            while (!r1.IsZero)
            {
                BigInteger q = BigInteger.Divide(r0, r1);
                BigInteger r2 = r0 - q * r1; r0 = r1; r1 = r2;
                BigInteger t2 = t0 - q * t1; t0 = t1; t1 = t2;
            }
            if (!r0.IsOne) throw new ArithmeticException("Not invertible.");
            if (t0.Sign < 0) t0 += m;
            return new JaY(t0);
        }

        /// <summary>Decimal digits.</summary>
        public override string ToString()
        {
            return value.ToString();
        }
    }
}
