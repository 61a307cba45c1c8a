namespace alviVia
{
	/// <summary>
	/// The owner that an EventRelay hands a connection's events to (connected, disconnected,
	/// errors, logs, byte counts, data, and the SSL events of ae).
	/// </summary>
	internal interface eux : ae
	{
		void Ke(int code, string text);
		void Wm(string name, int level, string value);
		void Kl(int code, string text);
		void KN(int code, string description);
		void WT(int code, string first, string second);
		void Uc(long count);
		void vZ(long count);
		void Af(long position, byte[] buffer, int offset, int length);
		void Us(long count);
	}
}
