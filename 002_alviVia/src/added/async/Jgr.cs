namespace alviVia
{
	/// <summary>
	/// Event sink of the X12reader, Edifactreader and Vdareader components: the parser events of Jda (the engine raises them on its owner).
	/// </summary>
	internal interface Jgr : Jda
	{
	}
}
