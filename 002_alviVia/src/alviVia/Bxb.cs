/*
 * Builds up the key-agreement details of an XML Encryption EncryptedKey in the public Bxe held in
 * j, as the eix callbacks Ar and Ax are called for each element name. Ar sets a boolean flag for
 * each container element and Ax clears it, so the flags record which containers are currently
 * open. Algorithm and URI attributes are read through Gw inside Ar. The PublicKey, X509IssuerName
 * and X509SerialNumber values come from hd() inside Ax.
 */
using System;

namespace alviVia
{
	internal sealed class BxB : eix
	{
		/// <summary>
		/// Receives every captured value; fields stay at their defaults when the matching element
		/// never appears inside the required containers.
		/// </summary>
		public Bxe j = new Bxe();
		private bool inEncryptedKey = false;
		private bool inEncryptionMethod = false;
		private bool inKeyInfo = false;
		private bool inAgreementMethod = false;
		private bool inKeyDerivationMethod = false;
		private bool inConcatKdfParams = false;
		private bool inOriginatorKeyInfo = false;
		private bool inKeyValue = false;
		private bool inECKeyValue = false;
		private bool inRecipientKeyInfo = false;
		private bool inX509Data = false;
		private bool inX509IssuerSerial = false;
		public BxB(object owner, object context) : base(owner, context)
		{
		}
		/// <summary>
		/// Clears the container flag named by localName, or stores hd() into j for the three value
		/// elements.
		/// </summary>
		public override void Ax(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (localName.Equals("EncryptedKey"))
			{
				inEncryptedKey = false;
			}
			else if (localName.Equals("EncryptionMethod"))
			{
				inEncryptionMethod = false;
			}
			else if (localName.Equals("KeyInfo"))
			{
				inKeyInfo = false;
			}
			else if (localName.Equals("AgreementMethod"))
			{
				inAgreementMethod = false;
			}
			else if (localName.Equals("KeyDerivationMethod"))
			{
				inKeyDerivationMethod = false;
			}
			else if (localName.Equals("ConcatKDFParams"))
			{
				inConcatKdfParams = false;
			}
			else if (localName.Equals("OriginatorKeyInfo"))
			{
				inOriginatorKeyInfo = false;
			}
			else if (localName.Equals("KeyValue"))
			{
				inKeyValue = false;
			}
			else if (localName.Equals("ECKeyValue"))
			{
				this.inECKeyValue = false;
			}
			else if (localName.Equals("PublicKey"))
			{
				// All six flags must be set, so a PublicKey under RecipientKeyInfo is ignored
				// because inOriginatorKeyInfo is false there.
				if (inEncryptedKey && inKeyInfo && inAgreementMethod && inOriginatorKeyInfo && inKeyValue && this.inECKeyValue)
				{
					j.A = this.hd();
				}
			}
			else if (localName.Equals("RecipientKeyInfo"))
			{
				inRecipientKeyInfo = false;
			}
			else if (localName.Equals("X509Data"))
			{
				inX509Data = false;
			}
			else if (localName.Equals("X509IssuerSerial"))
			{
				inX509IssuerSerial = false;
			}
			else if (localName.Equals("X509IssuerName"))
			{
				// X509IssuerName and X509SerialNumber use the same six-flag guard, so both come
				// only from RecipientKeyInfo/X509Data/X509IssuerSerial within the AgreementMethod.
				if (inEncryptedKey && inKeyInfo && inAgreementMethod && inRecipientKeyInfo && inX509Data && inX509IssuerSerial)
				{
					j.f = this.hd();
				}
			}
			else if (localName.Equals("X509SerialNumber"))
			{
				if (inEncryptedKey && inKeyInfo && inAgreementMethod && inRecipientKeyInfo && inX509Data && inX509IssuerSerial)
				{
					j.e = this.hd();
				}
			}
		}
		/// <summary>
		/// Sets the container flag for localName and copies attributes once the needed enclosing
		/// flags are set.
		/// </summary>
		public override void Ar(string namespaceUri, string localName, string qualifiedName, bool isEmpty)
		{
			if (localName.Equals("EncryptedKey"))
			{
				inEncryptedKey = true;
			}
			else if (localName.Equals("EncryptionMethod"))
			{
				inEncryptionMethod = true;
				if (inEncryptedKey)
				{
					// The Algorithm of an EncryptionMethod outside an EncryptedKey is not stored
					// in j.
					j.d = Gw("Algorithm");
				}
			}
			else if (localName.Equals("KeyInfo"))
			{
				inKeyInfo = true;
			}
			else if (localName.Equals("AgreementMethod"))
			{
				inAgreementMethod = true;
				if (inEncryptedKey && inKeyInfo)
				{
					j.s = Gw("Algorithm");
				}
			}
			else if (localName.Equals("KeyDerivationMethod"))
			{
				inKeyDerivationMethod = true;
				if (inEncryptedKey && inKeyInfo && inAgreementMethod)
				{
					j.t = Gw("Algorithm");
				}
			}
			else if (localName.Equals("ConcatKDFParams"))
			{
				inConcatKdfParams = true;
			}
			else if (localName.Equals("DigestMethod"))
			{
				// Requires the ConcatKDFParams flag as well, so a DigestMethod anywhere else
				// inside the EncryptedKey does not set j.u.
				if (inEncryptedKey && inKeyInfo && inAgreementMethod && inKeyDerivationMethod && inConcatKdfParams)
				{
					j.u = Gw("Algorithm");
				}
			}
			else if (localName.Equals("OriginatorKeyInfo"))
			{
				inOriginatorKeyInfo = true;
			}
			else if (localName.Equals("KeyValue"))
			{
				inKeyValue = true;
			}
			else if (localName.Equals("ECKeyValue"))
			{
				this.inECKeyValue = true;
			}
			else if (localName.Equals("NamedCurve"))
			{
				// Uses the same originator-key guard as PublicKey, pairing the curve URI with that
				// key.
				if (inEncryptedKey && inKeyInfo && inAgreementMethod && inOriginatorKeyInfo && inKeyValue && this.inECKeyValue)
				{
					j.v = Gw("URI");
				}
			}
			else if (localName.Equals("RecipientKeyInfo"))
			{
				inRecipientKeyInfo = true;
			}
			else if (localName.Equals("X509Data"))
			{
				inX509Data = true;
			}
			else if (localName.Equals("X509IssuerSerial"))
			{
				inX509IssuerSerial = true;
			}
		}
	}
}
