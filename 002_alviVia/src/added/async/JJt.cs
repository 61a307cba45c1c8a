namespace alviVia {
	/// <summary>
	/// An error of the async Cargo engine (JJx, JJu): where it was found in the message (line,
	/// offset in the line, position in the message) and its text. The public CargoError wraps it.
	/// </summary>
	internal sealed class JJt {
		private readonly int line;
		private readonly int offset;
		private readonly int position;
		private readonly string message;

		public JJt(int line, int offset, int position, string message) {
			this.line = line;
			this.offset = offset;
			this.position = position;
			this.message = message ?? "";
		}

		/// <summary>The line (0 for the first).</summary>
		public int Y() {
			return line;
		}

		/// <summary>The offset in the line.</summary>
		public int M() {
			return offset;
		}

		/// <summary>The position in the message.</summary>
		public int L() {
			return position;
		}

		/// <summary>The text of the error.</summary>
		public string j() {
			return message;
		}
	}
}
