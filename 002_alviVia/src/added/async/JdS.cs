namespace alviVia
{
	/// <summary>
	/// Event sink of the Cargotranslator component: the error and schema-resolution events of Jdh (the engine raises them on its owner).
	/// </summary>
	internal interface JdS : Jdh
	{
	}
}
