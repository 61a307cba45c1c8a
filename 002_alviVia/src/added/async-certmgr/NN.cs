using Org.BouncyCastle.Asn1;

namespace alviVia {
	/// <summary>A BIT STRING (a key usage value): s holds the bits, first byte first; L gives its DER with trailing zero bits dropped.</summary>
	internal sealed class NN : NJ {
		internal override void Write(Ber w) {
			int length = s.Length;
			while (length > 0 && s[length - 1] == 0) length--;
			byte[] bits = new byte[length];
			System.Array.Copy(s, bits, length);
			int pad = 0;
			if (length > 0) while (pad < 7 && (bits[length - 1] & (1 << pad)) == 0) pad++;
			w.Raw(new DerBitString(bits, pad).GetDerEncoded());
		}
	}
}
