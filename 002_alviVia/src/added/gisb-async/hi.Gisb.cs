namespace alviVia
{
	internal partial class hi
	{
		/// <summary>The status line of the last reply (the async GISB and RNIF senders log it).</summary>
		public string sF()
		{
			return sz();
		}
	}
}
