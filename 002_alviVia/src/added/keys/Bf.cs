namespace alviVia
{
	/// <summary>A DSA key: its domain parameters (Bq joins it).</summary>
	internal interface Bf
	{
		Bu bK();
	}
}
