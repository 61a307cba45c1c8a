namespace alviVia
{
	/// <summary>The value that a secure connection's WI setter (aB) takes: decides on the peer's certificate, given the chain check's status ("OK" or what is wrong).</summary>
	internal interface qK
	{
		bool Accept(No certificate, string status);
	}
}
