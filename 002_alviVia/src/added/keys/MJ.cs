namespace alviVia
{
	/// <summary>A point of an elliptic curve (the public point of Bz).</summary>
	internal interface MJ
	{
	}
}
