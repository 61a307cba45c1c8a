namespace alviVia
{
	/// <summary>
	/// Event sink of the Hl7translator component: the translator events of Jdv (the engine raises them on its owner).
	/// </summary>
	internal interface JgB : Jdv
	{
	}
}
