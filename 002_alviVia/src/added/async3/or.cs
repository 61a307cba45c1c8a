namespace alviVia
{
	/// <summary>
	/// Event sink of the Pop component and of the engines that read mail over POP (JPo, JPq); the SSL
	/// events come from ae. No engine of this part calls its own POP events through it yet.
	/// </summary>
	internal interface @or : ae
	{
	}
}
