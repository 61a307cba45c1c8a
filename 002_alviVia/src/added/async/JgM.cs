namespace alviVia
{
	/// <summary>
	/// Event sink of the Hl7validator component: the validator events of Jdr (the engine raises them on its owner).
	/// </summary>
	internal interface JgM : Jdr
	{
	}
}
