using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The schemas the async Cargo engine (JJx) has loaded, by message name, with the code lists
	/// (twin of the sync BwS). j loads a schema file (JJS.n) and, the first time after yI, the
	/// codes.json beside it (JJC).
	/// </summary>
	internal sealed class JJi {
		private readonly Dictionary<string, JJS> schemas = new Dictionary<string, JJS>();
		private JJC codes = null;

		/// <summary>Forgets the schemas and the code lists.</summary>
		public void yI() {
			schemas.Clear();
			codes = null;
		}

		/// <summary>Loads a schema file; a bad one throws 1000.</summary>
		public async Task j(string path) {
			JJS schema = await JJS.n(path);
			if (schema.U.Length == 0 || schema.U == "json") throw new Jqo(1000, "invalid name of the schema file");
			if (!schema.w()) throw new Jqo(1000, "No line schema found");
			for (JJS line = schema.l; line != null; line = line.v) {
				if (!line.w()) throw new Jqo(1000, "No element schema found");
			}
			schemas[schema.U] = schema;
			if (codes == null) {
				string codesPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "codes.json");
				if (!File.Exists(codesPath)) throw new Jqo(1000, "The file \"" + codesPath + "\" is missing.");
				codes = await JJC.n(codesPath);
			}
		}

		/// <summary>The schema of the message name, or null.</summary>
		public JJS Y(string name) {
			JJS schema;
			return schemas.TryGetValue(name, out schema) ? schema : null;
		}

		/// <summary>The code lists (null before a schema is loaded).</summary>
		public JJC yy() {
			return codes;
		}
	}
}
