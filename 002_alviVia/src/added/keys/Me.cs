namespace alviVia
{
	/// <summary>The domain parameters of an elliptic-curve key (Br.be()).</summary>
	internal interface Me
	{
	}
}
