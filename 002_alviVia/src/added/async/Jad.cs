using System.IO;

namespace alviVia {
	/// <summary>Engine stream writing a file (a JaJ over a FileStream): a new file, or appended to when append is set.</summary>
	internal sealed class Jad : JaJ {
		public Jad(string path) : this(path, false) {
		}

		public Jad(string path, bool append) : base(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read)) {
		}

		public Jad(Jox file) : this(file.fX(), false) {
		}

		public Jad(Jox file, bool append) : this(file.fX(), append) {
		}
	}
}
