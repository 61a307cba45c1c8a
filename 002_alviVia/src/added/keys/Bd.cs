namespace alviVia
{
	/// <summary>A private key (a certificate's No.oL(); MP and the private-key interfaces of CallbackHelpers join it).</summary>
	internal interface Bd
	{
	}
}
