namespace alviVia {
	/// <summary>The key exchange states of an SSH session (AsyncSshTransport.mcm): none, lists exchanged, server verified, keys in use.</summary>
	internal static class MessageType {
		public const int Undefined = 0;
		public const int DataExchange = 1;
		public const int VerifyServer = 3;
		public const int EnableSession = 4;
	}
}
