namespace alviVia
{
	/// <summary>
	/// Event sink of the X12validator and Vdavalidator components: the validator events of Jdr (the engine raises them on its owner).
	/// </summary>
	internal interface JtP : Jdr
	{
	}
}
