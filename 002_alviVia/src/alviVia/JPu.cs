/*
 * One node of the structure tree: a segment tag, an occurrence range, and child blocks that M adds
 * in order. The child list is made on first add, so V returns null until then; o reports whether
 * any children exist.
 */
namespace alviVia
{
	sealed class JPu : Jqr
	{
		private string tag;

		private int minOccurs;

		private int maxOccurs;

		private Joi blocks;

		public string E() {
			return this.tag;
		}

		public void n(string tag) {
			this.tag = tag;
		}

		public int X() {
			return minOccurs;
		}

		public void S(int minOccurs) {
			this.minOccurs = minOccurs;
		}

		public int w() {
			return maxOccurs;
		}

		public void g(int maxOccurs) {
			this.maxOccurs = maxOccurs;
		}

		public Joi V() {
			return blocks;
		}

		public void M(JPu block) {
			if (blocks == null) {
				blocks = new Joi();
			}
			blocks.Add(block);
		}

		public bool o() {
			return blocks != null && blocks.Count > 0;
		}
	}
}
