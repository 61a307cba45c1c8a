/*
 * Describes one field of a record: its name, a usage letter, its minimum and maximum lengths, and
 * its data type. A field can also hold sub-fields, which makes it a composite. Both lengths start
 * at 1 until set.
 */
namespace alviVia
{
	sealed class JPN : Jqr
	{
		private char usage = '\0';

		private int minLength = 1, maxLength = 1;

		private Joi contents = null;

		private string name;

		private string dataType;

		public string t() {
			return name;
		}

		public void t(string name) {
			this.name = name;
		}

		public char w() {
			return this.usage;
		}

		public void w(char usage) {
			this.usage = usage;
		}

		public int H() {
			return minLength;
		}

		public void H(int minLen) {
			minLength = minLen;
		}

		public int o() {
			return maxLength;
		}

		public void o(int maxLen) {
			maxLength = maxLen;
		}

		public string C() {
			return this.dataType;
		}

		public void C(string dataType) {
			this.dataType = dataType;
		}

		public bool M() {
			return contents != null && contents.Count > 0;
		}

		public Joi B() {
			return contents;
		}

		/// <summary>
		/// The sub-field list is made on first use, so B returns null and M() is false until a
		/// sub-field is added. Adding one also clears the data type to an empty string.
		/// </summary>
		public void M(JPN content) {
			if (contents == null) contents = new Joi();
			contents.Add(content);
			this.dataType = "";
		}
	}
}
