namespace alviVia
{
	/// <summary>
	/// What an EncryptedKey element of an AS4 message says (read by BxM, and by BxB for a key agreement):
	/// j the cipher value; Y the digest, r the MGF and w the OAEP parameters of RSA-OAEP; d the key
	/// wrap algorithm; s the agreement method, t the derivation method and u its digest; A the
	/// originator's public key, v its curve; e and f the recipient's X509 issuer and serial number.
	/// </summary>
	internal sealed class Bxe
	{
		public string j = "", Y = "", r = "", w = "", d = "", s = "", t = "", u = "", A = "", v = "", e = "", f = "";
	}
}
