namespace alviVia
{
	/// <summary>A certificate found in a certificate store (aw): its subject and its encoding.</summary>
	internal interface ot
	{
		string B();
		byte[] j();
	}
}
