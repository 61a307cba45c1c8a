namespace alviVia
{
	/// <summary>
	/// Event sink of the X12translator, Edifacttranslator, Tradacomstranslator and Vdatranslator components: the translator events of Jdv (the engine raises them on its owner).
	/// </summary>
	internal interface JdY : Jdv
	{
	}
}
