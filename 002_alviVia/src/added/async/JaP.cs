using System.Text;

namespace alviVia {
	/// <summary>Text builder of the async engine: appends return the builder, so calls chain. StringBuilder does the work.</summary>
	internal sealed class JaP {
		private readonly StringBuilder text;

		public JaP() {
			text = new StringBuilder();
		}

		public JaP(int capacity) {
			text = new StringBuilder(capacity);
		}

		/// <summary>Appends text.</summary>
		public JaP mQ(string value) {
			text.Append(value);
			return this;
		}

		/// <summary>Appends a char.</summary>
		public JaP mQ(char value) {
			text.Append(value);
			return this;
		}

		/// <summary>Appends the text form of value.</summary>
		public JaP mQ(object value) {
			text.Append(value);
			return this;
		}

		/// <summary>Appends count chars of chars from offset.</summary>
		public void AT(char[] chars, int offset, int count) {
			text.Append(chars, offset, count);
		}

		/// <summary>Number of chars.</summary>
		public int B() {
			return text.Length;
		}

		/// <summary>Sets the number of chars (cuts the tail, or pads with '\0').</summary>
		public void Y(int length) {
			text.Length = length;
		}

		/// <summary>The text built.</summary>
		public string V() {
			return text.ToString();
		}
	}
}
