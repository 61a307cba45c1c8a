/*
 * Holds one record definition: its id (read by B) and the field definitions that n appends in
 * order.
 */
namespace alviVia
{
	sealed class JPC : Jqr
	{

		private string id;
		private Joi fields = new Joi();

		public JPC(string id) {
			this.id = id;
		}

		public string B() {
			return this.id;
		}

		public Joi o() {
			return this.fields;
		}

		public void n(JPN rec) {
			this.fields.Add(rec);
		}
	}
}
