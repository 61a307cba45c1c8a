using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Reader of the .codelist includes of an Altova (MapForce) EDI configuration (twin of the
	/// sync BMt): each Field element names a field and its Value elements carry the allowed codes
	/// in their Code attribute; at the end of the Field the list is handed to the JPw.
	/// </summary>
	internal sealed class JPM : oB {
		private readonly JPw target;
		private Joi values;
		private string fieldName;

		public JPM(JPw config) : base(null, new object()) {
			target = config;
		}

		/// <summary>Reads the code-list file at path.</summary>
		public void g(string path) {
			fieldName = null;
			values = null;
			IT();
			ik(false);
			iH(path);
		}

		/// <summary>Reads the code-list file at path (async parse).</summary>
		public async Task L(string path) {
			fieldName = null;
			values = null;
			await Im();
			ik(false);
			await iF(path);
		}

		public override void p(string uri, string name, string qname, bool isEmpty) {
			if (JqY.KQ(name, "Field")) {
				values = new Joi();
				fieldName = it("Name");
			} else if (JqY.KQ(name, "Value")) {
				values.Add(it("Code"));
			}
		}

		public override void h(string uri, string name, string qname, bool isEmpty) {
			if (JqY.KQ(name, "Field")) {
				target.B(fieldName, values);
				fieldName = null;
				values = null;
			}
		}
	}
}
