using System.IO;

namespace alviVia {
	/// <summary>Engine stream reading bytes held in memory (a JaJ over a MemoryStream on the array).</summary>
	internal sealed class JaB : JaJ {
		public JaB(byte[] data) : base(new MemoryStream(data, false)) {
		}

		public JaB(byte[] data, int offset, int count) : base(new MemoryStream(data, offset, count, false)) {
		}
	}
}
