namespace alviVia {
	/// <summary>
	/// Monitor of the async OpenPGP key code: the keyring reader (JNx, field x) and a key (Jig, field W)
	/// report to it. FireError: an error code and text; P(text) and j(text): info and detail log lines;
	/// j(key, isPublic, isSecret): a key was read; P(9 values): one user-id signature (user id, signer
	/// key id, user id, public-key algorithm, signer user id, hash algorithm, time, signature type,
	/// status); g(keyId): the signer key the owner holds for a key id, or null; w(requestId): selects
	/// the key for a request id.
	/// </summary>
	internal interface JiS {
		void FireError(int code, string description);
		void P(string message);
		void j(string message);
		void j(Jig key, bool isPublic, bool isSecret);
		void P(string userIdText, string keyId, string userId, string publicKeyAlgorithm, string signerUserId, string hashAlgorithm, string time, int signatureType, int status);
		Jig g(string keyId);
		void w(string requestId);
	}
}
