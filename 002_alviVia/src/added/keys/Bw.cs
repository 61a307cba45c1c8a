namespace alviVia
{
	/// <summary>A public key (a certificate's No.oj(); Bq, Bz and IContentElement join it).</summary>
	internal interface Bw
	{
	}
}
