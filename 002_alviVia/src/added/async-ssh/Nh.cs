using System.IO;
using Org.BouncyCastle.Asn1;

namespace alviVia {
	/// <summary>
	/// A DER builder: elements added in order (vl an OID, P an OCTET STRING, vS another Nh), encoded by
	/// ie as they are or, after iM, as one SEQUENCE.
	/// </summary>
	internal class Nh {
		private readonly MemoryStream content = new MemoryStream();
		private bool sequence;

		/// <summary>Makes the encoding a SEQUENCE of the elements.</summary>
		public void iM() {
			sequence = true;
		}

		/// <summary>Adds an OBJECT IDENTIFIER (dotted form).</summary>
		public void vl(string oid) {
			Add(new DerObjectIdentifier(oid).GetEncoded());
		}

		/// <summary>Adds an OCTET STRING.</summary>
		public void P(byte[] value) {
			Add(new DerOctetString(value ?? new byte[0]).GetEncoded());
		}

		/// <summary>Adds another builder's encoding.</summary>
		public void vS(Nh element) {
			Add(element.ie());
		}

		private void Add(byte[] der) {
			content.Write(der, 0, der.Length);
		}

		/// <summary>The DER encoding.</summary>
		public byte[] ie() {
			byte[] body = content.ToArray();
			if (!sequence) return body;
			MemoryStream result = new MemoryStream();
			result.WriteByte(0x30);
			if (body.Length < 128) {
				result.WriteByte((byte)body.Length);
			} else {
				int size = body.Length, count = 0;
				for (int n = size; n > 0; n >>= 8) count++;
				result.WriteByte((byte)(0x80 | count));
				for (int i = count - 1; i >= 0; i--) result.WriteByte((byte)(size >> (8 * i)));
			}
			result.Write(body, 0, body.Length);
			return result.ToArray();
		}
	}
}
