/*
 * Keeps a registry of loaded schemas and finds the one matching a header and transaction. Schemas
 * are read from a file or a stream by a format-specific parser. Three lists stay index-aligned:
 * schemas holds each result, schemaKeys holds an uppercased key built from it, and schemaFileKeys
 * holds a key built from the source file name. The lookup method o matches a key built from the
 * header against schemaKeys. Depending on the header's standard, it can then fall back to a CONTRL
 * key or to the file-name keys.
 */
namespace alviVia {
	using System;
	using System.IO;
	using System.Threading.Tasks;

	internal sealed class JtK : Jqr {
		/// <summary>
		/// One entry per schema, added by AddSchemaKey on every load path, so index i here always
		/// describes schemas[i].
		/// </summary>
		private Joi schemaKeys = new Joi();
		/// <summary>
		/// Filled only by the path-based loader a(job, format); it is padded with empty strings so
		/// its indexes still line up with schemas after stream loads.
		/// </summary>
		private Joi schemaFileKeys = new Joi();

		private Joi schemas = new Joi();
		private string loopName = "";
		private string xsdOption = "";
		private string defaultVersion = "";
		private string defaultTransaction = "";
		private string jsonOption = "";

		/// <summary>
		/// loopName defaults to "Loop" and, like xsdOption, is passed to each JPY parser before it
		/// reads an XSD.
		/// </summary>
		public JtK() : base() {
			loopName = "Loop";
		}

		public void B(string value) {
			loopName = value;
		}

		public void o(string value) {
			xsdOption = value;
		}

		/// <summary>
		/// V and j set the fallback version and transaction that AddSchemaKey uses; the fallback
		/// applies only when both are non-empty.
		/// </summary>
		public void V(string value) {
			defaultVersion = value;
		}

		public void j(string value) {
			defaultTransaction = value;
		}

		/// <summary>
		/// jsonOption is passed as the option to Jtd whenever format 6 loads JSON.
		/// </summary>
		public void F(string value) {
			jsonOption = value;
		}

		/// <summary>
		/// Returns the live collection itself, so callers see later loads.
		/// </summary>
		public Joi a() {
			return schemas;
		}

		/// <summary>
		/// Format 0 detects the type: the binary header check runs first, then the extensions .xsd,
		/// .py, .config and .json in that order, with BA as the final default. Formats 1 to 6 pick
		/// a loader directly, and any other value throws error 1044.
		/// </summary>
		public async Task a(string job, int format) {
			try {
				// Remembers how many schemas existed so that only the ones added by this call get
				// file keys.
				int start = schemas.Count;
				if (format == 0) {
					if (await IsBinarySchemaAsync(job)) {
						await P(job);
					} else if (IsXsdFile(job)) {
						await t(job);
					} else if (IsPythonFile(job)) {
						q(job);
					} else if (IsConfigFile(job)) {
						await g(job);
					} else if (IsJsonFile(job)) {
						await R(job, null, jsonOption);
					} else {
						await BA(job);
					}
				} else if (format == 1) {
					await P(job);
				} else if (format == 2) {
					await t(job);
				} else if (format == 3) {
					await BA(job);
				} else if (format == 4) {
					q(job);
				} else if (format == 5) {
					await g(job);
				} else if (format == 6) {
					await R(job, null, jsonOption);
				} else {
					throw new Jqo(1044, "Invalid schema format.");
				}
				// Stream loads add schemas without file keys; padding here restores the alignment,
				// e.g. 3 schemas but 1 file key adds two "" entries.
				while (schemaFileKeys.Count < start) {
					schemaFileKeys.Add("");
				}
				// BA can add several schemas from one file, and each gets the same file key.
				for (int i = start; i < schemas.Count; i++) {
					BF(job);
				}
			} catch (IOException e) {
				throw new Jqo(e);
			}
		}

		/// <summary>
		/// Returns the first loaded schema whose key matches, in load order, or null when nothing
		/// matches.
		/// </summary>
		public JxS o(Jwz header, string transaction) {
			string key = header.ey();
			string fullKey = null;
			// A key longer than five characters is kept whole in fullKey, e.g. a six-character key
			// K gives "K-TRANS" uppercased, and the shortened form is matched as well.
			if (key.Length > 5) {
				fullKey = (key + "-" + transaction).ToUpper(System.Globalization.CultureInfo.InvariantCulture);
				key = JqY.UO(key, 0, 5);
			}
			// For Jxu headers, or headers whose parent is Jxu, a key like "0401" becomes "00401".
			// Keys starting with "00" are left alone.
			if ((header is Jxu || (header.el() != null && header.el() is Jxu)) && key != null && key.Length > 2 && key[0] == '0' && key[1] != '0') {
				key = "0" + key;
				if (key.Length > 5) {
					key = JqY.UO(key, 0, 5);
				}
			}
			key = key + "-" + transaction;
			key = key.ToUpper(System.Globalization.CultureInfo.InvariantCulture);

			int count = schemaKeys.Count;
			for (int i = 0; i < count; i++) {
				if ((fullKey != null && fullKey.Equals(schemaKeys[i])) || key.Equals(schemaKeys[i])) {
					return (JxS) schemas[i];
				}
			}
			// The parent's standard overrides the header's own when a parent exists.
			int standard = header.eA();
			Jwz parent = header.el();
			if (parent != null) {
				standard = parent.eA();
			}
			// For standard 1, a CONTRL transaction with no exact match falls back to any schema
			// whose key ends in "CONTRL".
			if (standard == 1 && Jwq.w(transaction, "CONTRL")) {
				count = schemaKeys.Count;
				for (int i = 0; i < count; i++) {
					key = (string) schemaKeys[i];
					if (key.EndsWith("CONTRL", StringComparison.Ordinal)) {
						return (JxS) schemas[i];
					}
				}
			}
			// For standard 4, the fallback is a substring search of the built key inside each
			// file-name key, and the first hit wins.
			if (standard == 4) {
				count = schemaFileKeys.Count;
				for (int i = 0; i < count; i++) {
					String fileKey = (string) schemaFileKeys[i];
					if (fileKey.IndexOf(key, StringComparison.Ordinal) >= 0) {
						return (JxS) schemas[i];
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Path loaders append the schema before its key; the stream loaders below do the reverse,
		/// but both end with one entry in each list.
		/// </summary>
		public async Task P(string path) {
			JPL parser = new JPL();
			JxS schema = await parser.X(path);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		public async Task t(string path) {
			JPY parser = new JPY();
			parser.R(loopName);
			parser.i(xsdOption);
			JxS schema = await parser.S(path);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		public void q(string path) {
			JPS parser = new JPS();
			JxS schema = parser.IO(path);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		public async Task g(string path) {
			Schema parser = new Schema();
			JxS schema = await parser.ConvertAsync(path);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		/// <summary>
		/// JxM may return several schemas, and each one is registered separately.
		/// </summary>
		public async Task BA(string path) {
			JxM parser = new JxM();
			JxS[] loaded = await parser.lA(path);
			for (int i = 0; i < loaded.Length; i++) {
				schemas.Add(loaded[i]);
				AddSchemaKey(loaded[i]);
			}
		}

		/// <summary>
		/// R and Y serve both file and stream input; callers pass null for whichever source is not
		/// used.
		/// </summary>
		public async Task R(string path, JaJ stream, string option) {
			Jtd parser = new Jtd();
			JxS schema = await parser.g(path, stream, option);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		public void Y(string path, JaJ stream, string option) {
			Jtd parser = new Jtd();
			JxS schema = parser.k(path, stream, option);
			schemas.Add(schema);
			AddSchemaKey(schema);
		}

		/// <summary>
		/// Synchronous stream entry. Only formats 1, 2, 3 and 6 are accepted; 0, 4 and 5 need a
		/// path and throw error 1044.
		/// </summary>
		public void w(JaJ stream, int format) {
			if (format == 0) {
				throw new Jqo(1044, "Schema format (automatic) cannot be used with input stream.");
			}
			if (format == 1) {
				BB(stream);
			} else if (format == 2) {
				Bo(stream);
			} else if (format == 3) {
				Bj(stream);
			} else if (format == 4) {
				throw new Jqo(1044, "Schema format (BOTS) cannot be used with input stream.");
			} else if (format == 6) {
				Y(null, stream, jsonOption);
			} else if (format == 5) {
				throw new Jqo(1044, "Schema format (Altova) cannot be used with input stream.");
			} else {
				throw new Jqo(1044, "Invalid schema format.");
			}
		}

		/// <summary>
		/// Async counterpart of w, with the same accepted formats and the same errors.
		/// </summary>
		public async Task n(JaJ stream, int format) {
			if (format == 0) {
				throw new Jqo(1044, "Schema format (automatic) cannot be used with input stream.");
			}
			if (format == 1) {
				await Bl(stream);
			} else if (format == 2) {
				await BV(stream);
			} else if (format == 3) {
				await BN(stream);
			} else if (format == 4) {
				throw new Jqo(1044, "Schema format (BOTS) cannot be used with input stream.");
			} else if (format == 6) {
				await R(null, stream, jsonOption);
			} else if (format == 5) {
				throw new Jqo(1044, "Schema format (Altova) cannot be used with input stream.");
			} else {
				throw new Jqo(1044, "Invalid schema format.");
			}
		}

		/// <summary>
		/// No file key is added here; the padding in a(job, format) covers the gap on the next path
		/// load.
		/// </summary>
		public async Task Bl(JaJ stream) {
			JPL parser = new JPL();
			JxS schema = await parser.n(stream);
			AddSchemaKey(schema);
			schemas.Add(schema);
		}

		public async Task BV(JaJ stream) {
			JPY parser = new JPY();
			parser.R(loopName);
			parser.i(xsdOption);
			JxS schema = await parser.E(stream);
			AddSchemaKey(schema);
			schemas.Add(schema);
		}

		public async Task BN(JaJ stream) {
			JxM parser = new JxM();
			JxS[] loaded = await parser.lQ(stream);
			for (int i = 0; i < loaded.Length; i++) {
				AddSchemaKey(loaded[i]);
				schemas.Add(loaded[i]);
			}
		}

		public void BB(JaJ stream) {
			JPL parser = new JPL();
			JxS schema = parser.w(stream);
			AddSchemaKey(schema);
			schemas.Add(schema);
		}

		public void Bo(JaJ stream) {
			JPY parser = new JPY();
			parser.R(loopName);
			parser.i(xsdOption);
			JxS schema = parser.B(stream);
			AddSchemaKey(schema);
			schemas.Add(schema);
		}

		public void Bj(JaJ stream) {
			JxM parser = new JxM();
			JxS[] loaded = parser.lW(stream);
			for (int i = 0; i < loaded.Length; i++) {
				AddSchemaKey(loaded[i]);
				schemas.Add(loaded[i]);
			}
		}

		/// <summary>
		/// Converts backslashes to '/' and passes the position after the last '/' to JqY.KW. With
		/// no slash, LastIndexOf gives -1, so the position is 0. It then turns '_' into '-' and
		/// uppercases.
		/// </summary>
		public void BF(string path) {
			string name = path.Replace("\\", "/");
			name = JqY.KW(name, name.LastIndexOf('/') + 1).Replace("_", "-").ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			schemaFileKeys.Add(name);
		}

		/// <summary>
		/// Hides the base method. It copies the settings and rebuilds all three lists from source,
		/// so this object's lists stay separate while holding the same entries.
		/// </summary>
		public new void IG(JtK source) {
			base.IG(source);
			loopName = source.loopName;
			xsdOption = source.xsdOption;
			defaultVersion = source.defaultVersion;
			defaultTransaction = source.defaultTransaction;
			jsonOption = source.jsonOption;
			schemaKeys.Clear();
			for (int count = source.schemaKeys.Count, i = 0; i < count; i++) {
				schemaKeys.Add(source.schemaKeys[i]);
			}
			schemas.Clear();
			for (int i = 0; i < source.schemas.Count; i++) {
				schemas.Add(source.schemas[i]);
			}
			schemaFileKeys.Clear();
			for (int i = 0; i < source.schemaFileKeys.Count; i++) {
				schemaFileKeys.Add(source.schemaFileKeys[i]);
			}
		}

		/// <summary>
		/// An empty or "-" key from R() is replaced by the default version (shortened when over
		/// five characters) plus "-" plus the default transaction. If either default is empty, the
		/// key is kept as is.
		/// </summary>
		private void AddSchemaKey(JxS schema) {
			string key = schema.R();
			if (key.Length <= 0 || key.Equals("-")) {
				if (defaultVersion.Length > 0 && defaultTransaction.Length > 0) {
					key = defaultVersion;
					if (key.Length > 5) {
						key = JqY.UO(key, 0, 5);
					}
					key = key + "-" + defaultTransaction;
				}
			}
			key = key.ToUpper(System.Globalization.CultureInfo.InvariantCulture);
			schemaKeys.Add(key);
		}

		/// <summary>
		/// EndsWith here is ordinal, so the extension match is case-sensitive on whatever Jwq.Y
		/// returns.
		/// </summary>
		private bool IsXsdFile(string path) {
			return Jwq.Y(path).EndsWith(".xsd", StringComparison.Ordinal);
		}

		private bool IsPythonFile(string path) {
			return Jwq.Y(path).EndsWith(".py", StringComparison.Ordinal);
		}

		private bool IsConfigFile(string path) {
			return Jwq.Y(path).EndsWith(".config", StringComparison.Ordinal);
		}

		private bool IsJsonFile(string path) {
			return Jwq.Y(path).EndsWith(".json", StringComparison.Ordinal);
		}

		/// <summary>
		/// Reads the first two bytes. The pair 7,2 means a loadable binary schema, and 7,1 throws
		/// error 1044 asking for recompilation. QN is called in finally even when the read or the
		/// check throws.
		/// </summary>
		private async Task<bool> IsBinarySchemaAsync(string path) {
			JaJ stream = null;
			try {
				stream = new Jaw(path);
				byte[] header = new byte[2];
				await stream.k(header, 0, header.Length);
				if (header[0] == 7 && header[1] == 2) {
					return true;
				}
				if (header[0] == 7 && header[1] == 1) {
					throw new Jqo(1044, "Invalid binary schema format. This binary schema is not compatible with this edition. Please recompile the schema.");
				}
				return false;
			} finally {
				if (stream != null) {
					stream.QN();
				}
			}
		}
	}
}
