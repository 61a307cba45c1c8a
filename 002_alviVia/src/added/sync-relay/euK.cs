namespace alviVia
{
	/// <summary>
	/// The events of a connection, each one a hook that a derived sink (EventRelay) answers; t is
	/// the owner the sink passes them on to.
	/// </summary>
	internal abstract class euK
	{
		protected eux t;

		protected euK(object owner, object source, object options)
		{
		}

		public abstract void Km(int code, string text);
		public abstract void WO(string name, int level, string value);
		public abstract void KT(int code, string text);
		public abstract void FireError(int code, string description);
		public abstract void Wv(int code, string first, string second);
		public abstract void Ub(long count);
		public abstract void UA(long count);
		public abstract void AJ(long position, byte[] buffer, int offset, int length);
		public abstract void UW(long count);
		public abstract void UQ(string message);
		public abstract void cp(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept);
	}
}
