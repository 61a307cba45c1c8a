/*
 * Shared tables of byte values, each a public static array that other classes read directly. The
 * arrays are not readonly, so an element written or an array reassigned anywhere is seen by every
 * other reader; they are meant to be treated as constants.
 */
using alviVia;
namespace alviVia
{
	sealed class JNP
	{
		/// <summary>
		/// These first seven tables hold one-byte values with no common length, from three entries
		/// up to eight.
		/// </summary>
		public static byte[] W = new byte[]{(byte)0x02, (byte)0x08, (byte)0x09, (byte)0x0A, (byte)0x0B, (byte)0x01, (byte)0x03}; //ReversedHashAlgorithmTags
		public static byte[] u = new byte[]{(byte)0x08, (byte)0x09, (byte)0x0A, (byte)0x02}; //ReversedSymetricKeyAlgorithmTags
		public static byte[] G = new byte[]{(byte)0x01, (byte)0x10, (byte)0x11, (byte)0x13, (byte)0x16}; //ReversedPubKeyAlgorithmTags
		public static byte[] J = new byte[]{(byte)0x01, (byte)0x11, (byte)0x13}; //ReverseSignatureKeyAlgorithTag
		public static byte[] f = new byte[]{(byte)0x03, (byte)0x02, (byte)0x09, (byte)0x08, (byte)0x07, (byte)0x04, (byte)0x0A, (byte)0x01}; //ReversedHashAlgorithmTags_v3
		public static byte[] Q = new byte[]{(byte)0x02, (byte)0x09, (byte)0x08, (byte)0x07}; //ReversedSymetricKeyAlgorithmTags_v3
		/// <summary>
		/// JNJ.M writes this array to its target with a count of 4, its full length, when JNh.a
		/// reports true for the self signature.
		/// </summary>
		public static byte[] Y = new byte[]{(byte)0x01, (byte)0x02, (byte)0x03, (byte)0x00}; //ReverseSignatureTypes_v3
		/// <summary>
		/// The tables from here on differ in length, from five to ten bytes, so a reader needs each
		/// array's own Length rather than a fixed size.
		/// </summary>
		public static byte[] D = new byte[]{(byte)0x2A, (byte)0x86, (byte)0x48, (byte)0xCE, (byte)0x3D, (byte)0x03, (byte)0x01, (byte)0x07}; //P1 - NIST P-256
		public static byte[] K = new byte[]{(byte)0x2B, (byte)0x81, (byte)0x04, (byte)0x00, (byte)0x22}; //P2 - NIST P-384
		public static byte[] o = new byte[]{(byte)0x2B, (byte)0x81, (byte)0x04, (byte)0x00, (byte)0x23}; //P3 - NIST P-521
		public static byte[] I = new byte[]{(byte)0x2B, (byte)0x81, (byte)0x04, (byte)0x00, (byte)0x0A}; //C1 - SECP256k1
		public static byte[] r = new byte[]{(byte)0x2B, (byte)0x06, (byte)0x01, (byte)0x04, (byte)0x01, (byte)0xDA, (byte)0x47, (byte)0x0F, (byte)0x01}; //Ed25519
		public static byte[] a = new byte[]{(byte)0x2B, (byte)0x06, (byte)0x01, (byte)0x04, (byte)0x01, (byte)0x97, (byte)0x55, (byte)0x01, (byte)0x05, (byte)0x01}; //Cv25519
		public static byte[] M = new byte[]{(byte)0x2B, (byte)0x24, (byte)0x03, (byte)0x03, (byte)0x02, (byte)0x08, (byte)0x01, (byte)0x01, (byte)0x07}; //B1 - Brainpool P-256r1
		public static byte[] V = new byte[]{(byte)0x2B, (byte)0x24, (byte)0x03, (byte)0x03, (byte)0x02, (byte)0x08, (byte)0x01, (byte)0x01, (byte)0x0B}; //B2 - Brainpool P-384r1
		public static byte[] l = new byte[]{(byte)0x2B, (byte)0x24, (byte)0x03, (byte)0x03, (byte)0x02, (byte)0x08, (byte)0x01, (byte)0x01, (byte)0x0D}; //B3 - Brainpool P-512r1
	}
}
