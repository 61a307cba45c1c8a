/*
 * Secret-key packet variant that passes 7 to the base instead of 5.
 */
namespace alviVia
{
	internal sealed class JNz : JNr
	{
		public JNz()
		{
			base.j(7);
		}
	}
}
