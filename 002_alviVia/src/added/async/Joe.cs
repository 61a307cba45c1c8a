using System.Collections.Generic;

namespace alviVia {
	/// <summary>
	/// List of strings of the async engine, each item with a number beside it (a flag or count
	/// that some callers keep per item, e.g. whether a configured element was found).
	/// </summary>
	internal sealed class Joe {
		private readonly List<string> texts = new List<string>();
		private readonly List<long> numbers = new List<long>();

		/// <summary>Number of items.</summary>
		public int t() {
			return texts.Count;
		}

		/// <summary>Removes every item.</summary>
		public void w() {
			texts.Clear();
			numbers.Clear();
		}

		/// <summary>Sets the number of items: cuts the tail, or pads with "" and 0.</summary>
		public void my(int count) {
			if (count < texts.Count) {
				texts.RemoveRange(count, texts.Count - count);
				numbers.RemoveRange(count, numbers.Count - count);
			}
			while (texts.Count < count) mI("");
		}

		/// <summary>Adds text (its number 0).</summary>
		public void mI(string text) {
			QI(text, 0);
		}

		/// <summary>Adds text with its number.</summary>
		public void QI(string text, long number) {
			texts.Add(text);
			numbers.Add(number);
		}

		/// <summary>The text at index.</summary>
		public string mQ(int index) {
			return texts[index];
		}

		/// <summary>Sets the text at index.</summary>
		public void Qy(int index, string text) {
			texts[index] = text;
		}

		/// <summary>The number at index.</summary>
		public int me(int index) {
			return (int)numbers[index];
		}

		/// <summary>The number at index.</summary>
		public long ml(int index) {
			return numbers[index];
		}

		/// <summary>Sets the number at index.</summary>
		public void Qe(int index, int number) {
			numbers[index] = number;
		}

		/// <summary>Index of the first item with this text (ordinal), or -1.</summary>
		public int mN(string text) {
			return texts.IndexOf(text);
		}
	}
}
