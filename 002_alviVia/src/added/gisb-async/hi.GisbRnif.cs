namespace alviVia
{
	/// <summary>Members of the async HTTP client that the async GISB and RNIF senders (AsyncGisbSenderEngine, AsyncRnifSenderEngine) use.</summary>
	internal partial class hi
	{
		/// <summary>The status line of the last reply (the async GISB and RNIF senders log it).</summary>
		public string sF()
		{
			return sz();
		}

		/// <summary>
		/// A redirect to location, before it is followed (the Redirect event); set accept[0] to false
		/// to stop there. The sync twin is etf.QJ.
		/// </summary>
		public virtual void cW(string location, bool[] accept)
		{
		}
	}
}
