namespace alviVia
{
	/// <summary>The value that a secure connection's WI setter (aB) takes.</summary>
	internal interface qK
	{
	}
}
