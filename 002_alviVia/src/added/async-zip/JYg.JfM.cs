namespace alviVia
{
	/// <summary>The deflate compressor JYg is the zip component's compressor of method 8 (AsyncZipEngine.o).</summary>
	internal sealed partial class JYg : JfM
	{
	}
}
