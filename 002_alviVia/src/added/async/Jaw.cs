using System.IO;

namespace alviVia {
	/// <summary>Engine stream reading a file (a JaJ over a read-only FileStream).</summary>
	internal sealed class Jaw : JaJ {
		public Jaw(string path) : base(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
		}

		public Jaw(Jox file) : this(file.fX()) {
		}
	}
}
