namespace alviVia
{
	/// <summary>
	/// Event sink of the Imap component; the SSL events come from ae. No engine of this part calls
	/// its own IMAP events through it yet.
	/// </summary>
	internal interface oC : ae
	{
	}
}
