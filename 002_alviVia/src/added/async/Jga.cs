namespace alviVia
{
	/// <summary>
	/// Event sink of the Vdawriter component: the writer events of Jdz (the engine raises them on its owner).
	/// </summary>
	internal interface Jga : Jdz
	{
	}
}
