namespace alviVia
{
	/// <summary>
	/// Event sink of the Tradacomsvalidator component: the validator events of Jdr (the engine raises them on its owner).
	/// </summary>
	internal interface Jgu : Jdr
	{
	}
}
