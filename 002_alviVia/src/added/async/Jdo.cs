namespace alviVia
{
	/// <summary>
	/// Event sink of the Edifactwriter component: the writer events of Jdz (the engine raises them on its owner).
	/// </summary>
	internal interface Jdo : Jdz
	{
	}
}
