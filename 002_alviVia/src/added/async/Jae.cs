using System.IO;

namespace alviVia {
	/// <summary>Engine stream collecting written bytes in memory (a JaJ over a MemoryStream); i() hands them out.</summary>
	internal sealed class Jae : JaJ {
		public Jae() : base(new MemoryStream()) {
		}

		/// <summary>A copy of the bytes written so far (kept after close).</summary>
		public byte[] i() {
			return ((MemoryStream)a).ToArray();
		}
	}
}
