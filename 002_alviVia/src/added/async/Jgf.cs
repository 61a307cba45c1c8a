namespace alviVia
{
	/// <summary>
	/// Event sink of the Tradacomswriter component: the writer events of Jdz (the engine raises them on its owner).
	/// </summary>
	internal interface Jgf : Jdz
	{
	}
}
