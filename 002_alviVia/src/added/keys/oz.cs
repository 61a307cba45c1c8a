namespace alviVia
{
	/// <summary>The item that a secure connection's Wv (aB) takes.</summary>
	internal interface oz
	{
	}
}
