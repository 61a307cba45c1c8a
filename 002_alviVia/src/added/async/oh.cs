namespace alviVia
{
	/// <summary>
	/// Mail-sending events the HTML mailer engine raises on its owner (the Htmlmailer component);
	/// the SSL events come from ae.
	/// </summary>
	internal interface oh : ae
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
	}
}
