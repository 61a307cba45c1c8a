namespace alviVia
{
	/// <summary>
	/// File-transfer (FTP) events the FTP engine raises on its owner (the Ftp component, or an
	/// engine that drives an FTP transfer itself); the SSL events come from ae.
	/// </summary>
	internal interface oK : ae
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime);
		void FireEndTransfer(int direction);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text);
	}
}
