namespace alviVia
{
	/// <summary>
	/// The EDI payload of the async GISB engines (the sender AsyncGisbSenderEngine, the receiver GisbReceiverEngine; the
	/// public GISBData wraps it): an EDI data object (Jex) whose input format starts as X12 and whose
	/// file name starts as edi.dat, as its sync twin BgN does over BdK.
	/// </summary>
	internal sealed class JBt : Jex
	{
		public JBt()
		{
			w("X12");
			R("edi.dat");
		}
	}
}
