namespace alviVia
{
	/// <summary>A decompressing reader of the sync engine (the bzip2 decoder erd is one).</summary>
	internal interface ezw
	{
	}
}
