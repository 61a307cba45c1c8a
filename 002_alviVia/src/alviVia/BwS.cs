/*
 * Holds the loaded schemas by name, the loaded paths and names, and one code table shared by all
 * schemas. S(path) checks and registers a schema file and, only while no table is loaded, reads a
 * codes.json found through the path; S() clears everything.
 */
using System;
using System.IO;
using System.Collections;

namespace alviVia
{
	internal sealed class BwS
	{
		public void S()
		{
			codes = null;
			schemas = new Hashtable();
			files = new Bha();
		}

		/// <summary>
		/// A schema named empty or 'json', one without lines, or a line without children is
		/// rejected with ewr 1000. A missing codes file throws after the schema is already
		/// registered.
		/// </summary>
		public void S(string path)
		{
			BwY schema = BwY.n(path);
			if (schema.B.Equals("") || schema.B.Equals("json"))
				throw new ewr(1000, "invalid name of the schema file");
			if (!schema.w())
			{
				throw new ewr(1000, "No line schema found");
			}
			for (BwY line = schema.O; line != null; line = line.E)
			{
				if (!line.w())
				{
					throw new ewr(1000, "No element schema found");
				}
			}
			ewz.Y(schemas, schema.B, schema);
			files.Add(path);
			files.Add(schema.B);
			if (codes == null)
			{
				string codesPath = Path.Combine(new Bhq(path).px() ?? "", "codes.json");
				if (new Bhq(codesPath).pp())
				{
					codes = Bwq.o(codesPath);
				}
				else
				{
					throw new ewr(1000, "The file \"" + codesPath + "\" is missing.");
				}
			}
		}

		public BwY i(string name)
		{
			try
			{
				// Any lookup failure becomes null.
				return (BwY)ewz.g(schemas, name);
			}
			catch (Exception)
			{
				return null;
			}
		}

		public Bwq C()
		{
			return codes;
		}

		private Bwq codes = null;
		private Hashtable schemas = new Hashtable();
		private Bha files = new Bha();
	}
}
