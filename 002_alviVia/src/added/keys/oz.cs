namespace alviVia
{
	/// <summary>The item that a secure connection's Wv (aB) takes: where the TLS session's log lines go.</summary>
	internal interface oz
	{
		void Log(string line);
	}
}
