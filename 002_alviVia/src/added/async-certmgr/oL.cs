namespace alviVia {
	/// <summary>The events of the async certificate manager (AsyncCertManagerEngine): the chain, certificates, keys and stores it lists, errors and log lines.</summary>
	internal interface oL {
		void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
		void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
		void FireKeyList(string keyContainer, int keyType, string algorithm, int keyLength);
		void FireError(int errorCode, string description);
		void FireStoreList(string certStore);
		void FireLog(int logLevel, string message, string logType);
	}
}
