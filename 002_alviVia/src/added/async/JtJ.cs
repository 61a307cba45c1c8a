namespace alviVia
{
	/// <summary>
	/// Event sink of the X12writer component: the writer events of Jdz (the engine raises them on its owner).
	/// </summary>
	internal interface JtJ : Jdz
	{
	}
}
