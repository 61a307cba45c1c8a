namespace alviVia
{
	/// <summary>
	/// Event sink of the Tradacomsreader component: the parser events of Jda (the engine raises them on its owner).
	/// </summary>
	internal interface JgS : Jda
	{
	}
}
