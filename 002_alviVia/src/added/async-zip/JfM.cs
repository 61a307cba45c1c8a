using System.Threading.Tasks;

namespace alviVia
{
	/// <summary>
	/// A compressor of zip entry data (AsyncZipEngine.o picks one by method: JYg deflate, Jfx PPMd, Jfw bzip2).
	/// mc starts a new entry, H hands it input, AK (AI) compresses what it can into the buffer and
	/// returns the count, until V (all input taken); Y ends the input, and AK then gives the rest until
	/// M (finished). A compressor that is also a Jfu hands its output to its target itself instead.
	/// t is the count of compressed bytes since mc.
	/// </summary>
	internal interface JfM
	{
		void mc();
		void w(int level);
		void H(byte[] buffer, int offset, int count);
		bool V();
		void Y();
		bool M();
		int AK(byte[] buffer, int offset, int count);
		Task<int> AI(byte[] buffer, int offset, int count);
		long t();
	}
}
