namespace alviVia
{
	/// <summary>
	/// What the async IMAP client (Sa) reports to the Imap component: connection steps, errors, the
	/// protocol trail, transfers, headers, mailbox lists and rights, message info and parts, and
	/// what the server says while idling (a handler may stop the idle); the SSL events come from ae.
	/// </summary>
	internal interface oC : ae
	{
		void FireConnectionStatus(string connectionEvent, int statusCode, string description);
		void FireError(int errorCode, string description);
		void FirePITrail(int direction, string message);
		void FireStartTransfer(int direction);
		void FireTransfer(int direction, long bytesTransferred, int percentDone, string text);
		void FireEndTransfer(int direction);
		void FireHeader(string field, string value);
		void FireIdleInfo(string message, bool[] cancel);
		void FireMailboxACL(string mailbox, string user, string rights);
		void FireMailboxList(string mailbox, string separator, string flags);
		void FireMessageInfo(string messageId, string subject, string messageDate, string from, string flags, long size);
		void FireMessagePart(string partId, long size, string contentType, string filename, string contentEncoding, string parameters, string multipartMode, string contentId, string contentDisposition);
	}
}
