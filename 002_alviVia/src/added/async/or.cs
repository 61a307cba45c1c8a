namespace alviVia {
	/// <summary>
	/// What the async POP client (uN) reports to its owner (the Pop component, or the AS1 engines
	/// that read receipts and messages with it): connection steps, errors, the protocol trail, each
	/// header of a retrieved message, each entry of a message list and the message text as it comes.
	/// </summary>
	internal interface @or : ae {
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireHeader(string field, string value);
		void FireMessageList(int messageNumber, string messageUID, int messageSize);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text, bool EOL);
	}
}
