namespace alviVia
{
	/// <summary>
	/// Event sink of the Edifactvalidator component: the validator events of Jdr (the engine raises them on its owner).
	/// </summary>
	internal interface Jdq : Jdr
	{
	}
}
