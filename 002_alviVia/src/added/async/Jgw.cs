namespace alviVia
{
	/// <summary>
	/// Event sink of the Hl7writer component: the writer events of Jdz (the engine raises them on its owner).
	/// </summary>
	internal interface Jgw : Jdz
	{
	}
}
