namespace alviVia
{
	/// <summary>A key (the part that public and private keys share; Bq, Bz and MP join it).</summary>
	internal interface BM
	{
	}
}
