/*
 * Parses a spec file and the records file it imports into a JPK. ApplyFileName sets the type,
 * service and sender from the file name. ParseSpec skips tokens until a from-import of a name
 * starting with "records", loads that file's recorddefs table, and then parses the structure list
 * into a block tree. Record fields (C) and blocks (L) are parsed by recursive descent over JPf
 * tokens, and both accept optional trailing commas.
 */
using System;
using System.Collections;
using System.Globalization;

namespace alviVia
{
	sealed class JPh : Jqr
	{
		/// <summary>
		/// a: three digits, five digits, one more digit, then .py. o: six word characters, four
		/// letters or digits, two word characters, then .py.
		/// </summary>
		internal static Jqa a = new Jqa("(\\d{3,3})(\\d{5,5})\\d\\.py");
		internal static Jqa o = new Jqa("(\\w{6,6})([a-zA-Z0-9]{4,4})\\w\\w\\.py");

		/// <summary>
		/// The scanner is closed in finally whether parsing succeeds or throws, and an IOException
		/// is rethrown wrapped in Jqo.
		/// </summary>
		public static JPK S(string paf) {
			Jox halFile = new Jox(paf);
			JPf lex = null;
			try {
				lex = new JPf(new Jaw(halFile));
				return ParseSpec(lex, halFile);
			} catch (System.IO.IOException e) {
				throw new Jqo(e);
			} finally {
				if (lex != null) {
					lex.B();
				}
			}
		}

		/// <summary>
		/// Parses one field such as ['DTM01','C',(1,35),'AN'], giving name DTM01, usage 'C',
		/// lengths 1..35 and type AN. An opening '[' is optional, and a leading ']' returns null to
		/// end the enclosing list.
		/// </summary>
		protected internal static JPN C(JPf lex) {
			if (lex.j()) return null;
			string w = lex.o();
			if (lex.n(w, "[")) {
				w = lex.o();
			} else if (lex.n(w, "]")) {
				return null;
			}
			lex.S(w, "element name");
			JPN field = new JPN();
			field.t(w);
			lex.g(lex.o(), ",");

			w = lex.E("element usage");
			// Only the first character of the usage token is kept.
			field.w(w[0]);
			lex.g(lex.o(), ",");

			// A third item of '[' starts a sub-field list. That field then gets no lengths or data
			// type, and its own closing ']' is read after the list.
			w = lex.E("element max length, '(' or '['");
			if (lex.n(w, "[")) {
				ReadSubFields(field, lex);
				lex.g(lex.o(), "]");
				return field;
			}
			if (lex.n(w, "(")) {
				w = lex.E("element min length");
				field.H(Jwq.w(w));
				lex.g(lex.o(), ",");
				w = lex.E("element max length");
				field.o(Jwq.w(w));
				lex.g(lex.o(), ")");
			} else {
				// A plain number sets only the maximum length, so the minimum stays at 1.
				field.o(Jwq.w(w));
			}
			lex.g(lex.o(), ",");

			w = lex.o();
			lex.S(w, "element data type");
			field.C(w);
			lex.g(lex.o(), "]");
			return field;
		}

		/// <summary>
		/// Stops when C returns null on a ']' or when a ']' follows a sub-field; any other
		/// separator must be a comma.
		/// </summary>
		private static void ReadSubFields(JPN parent, JPf lex) {
			while (true) {
				JPN field = C(lex);
				if (field == null) break;
				parent.M(field);

				string w = lex.o();
				if (lex.n(w, "]")) {
					break;
				}
				lex.g(w, ",");
			}
		}



		public static Hashtable Y(Jox iif) {
			JPf lex = new JPf(new Jaw(iif));
			try {
				return w(lex);
			} finally {
				lex.B();
			}
		}

		/// <summary>
		/// Skips tokens until recorddefs, expects '=' and '{', then stores each record under its
		/// id, stopping at '}'.
		/// </summary>
		public static Hashtable w(JPf lex) {
			Hashtable records = new Hashtable();

			string w = null;

			// looking for the start of the ID-recorddef mappings
			while (true) {
				w = lex.o();
				lex.S(w, "recorddefs");
				if (lex.n(w, "recorddefs")) {
					break;
				}
			}
			lex.g(lex.o(), "=");
			lex.g(lex.o(), "{");

			// process mapping declarations (ex. '"0000": [ ... ], 0001": [ ... ], ... }')
			while (true) {
				JPC rec = M(lex);

				if (rec == null) {
					break;
				}
				Jq.l(records, rec.B(), rec);

				w = lex.E(", or }");
				if (lex.n(w, "}")) {
					break;
				}
				lex.g(w, ",");
			}
			return records;
		}

		public static JPC M(JPf lex) {
			if (lex.j()) return null;
			string w = lex.o();
			if (Jwq.j(w) || lex.n(w, "}")) {
				return null;
			}
			string id = w;
			lex.g(lex.o(), ":");

			JPC rec = new JPC(id);

			// The token after ':' is skipped unchecked; the next token must be '[' before any
			// field is read.
			w = lex.o(); // '{'
			w = lex.o(); // "PC1":[..
			lex.g(w, "[");
			while (true) {
				JPN field = C(lex);
				if (field == null) {
					break;
				}
				rec.n(field);

				w = lex.E(", or ]");
				if (lex.n(w, "]")) {
					break;
				}
				lex.g(w, ",");
			}
			return rec;
		}

		/// <summary>
		/// Reads one {KEY: value, ...} block; a leading ']' returns null, which ends a LEVEL list
		/// or a trailing comma. ID, MIN, MAX and LEVEL are matched with KQ.
		/// </summary>
		public static JPu L(JPf lex) {
			if (lex.j()) return null;
			string w = lex.o();
			if (lex.n(w, "{")) {
				w = lex.o();
			} else if (lex.n(w, "]")) {
				return null;
			}
			JPu block = new JPu();
			while (true) {
				string tok2 = w;
				lex.g(lex.o(), ":");
				if (JqY.KQ(tok2, "ID")) {
					block.n(lex.E("segment tag"));
				} else if (JqY.KQ(tok2, "MIN")) {
					block.S(Jwq.w(lex.E("min occurs")));
				} else if (JqY.KQ(tok2, "MAX")) {
					block.g(Jwq.w(lex.E("max occurs")));
				} else if (JqY.KQ(tok2, "LEVEL")) {
					ParseLevel(lex, block);
				}
				w = lex.o();
				if (lex.n(w, "}")) {
					break;
				}
				lex.g(w, ",");
				w = lex.E("field name");
			}
			return block;
		}

		/// <summary>
		/// After each block, ']' ends the list. Any other token is taken as the separator without a
		/// check, and the next call to L then reads the '{'.
		/// </summary>
		private static void ParseLevel(JPf lex, JPu parent) {
			string w = null;
			lex.g(lex.o(), "[");
			while (true) {
				JPu block = L(lex);
				if (block == null) return;
				parent.M(block);

				w = lex.E(", or ]");
				if (lex.n(w, "]")) {
					return;
				}
			}
		}

		private static JPK ParseSpec(JPf lex, Jox iif) {
			string w = null;
			JPK spec = new JPK();

			ApplyFileName(spec, iif.C());

			bool recordDefsFound = false;

			// find and parse the records file declarations
			while (true) {
				w = lex.E("records file name");

				// Any token other than "from" is skipped, so scanning goes on through the file.
				if (!lex.n("from", w)) continue;

				w = lex.E("import file name");
				// The import must name a file that begins with "records"; it is loaded from the
				// spec's own folder with .py added.
				if (w.StartsWith("records", StringComparison.Ordinal)) {
					Jox rif = new Jox(iif.w(), w + ".py");
					spec.C(Y(rif));
					recordDefsFound = true;
					break;
				}
			}

			if (!recordDefsFound) {
				throw Jwq.dY("Could not locate import statement for records file.");
			}

			// find and parse the starting message/segment
			while (true) {
				w = lex.o();
				lex.S(w, "structure");
				if (lex.n(w, "structure")) {
					break;
				}
			}
			lex.g(lex.o(), "=");
			lex.g(lex.o(), "[");
			spec.q(L(lex));
			// if there's a trailing comma, we'll consume it and look for the closing ']'
			w = lex.o();
			if (w.Equals(",")) {
				w = lex.o();
			}
			lex.g(w, "]");
			return spec;
		}

		/// <summary>
		/// The X12 pattern is tried first. For example, 123456789.py gives service 123 and sender
		/// 45678, and a name like abcdefGHIJxy.py falls through to the second pattern, which gives
		/// ABCDEF and GHIJ. If neither pattern matches, the type keeps its default of 0 and the
		/// service and sender stay null.
		/// </summary>
		private static void ApplyFileName(JPK spec, string iifFileName) {
			Jqv matcher = a.P(iifFileName);
			if (matcher.j()) {
				spec.R(0); // X12
				spec.k(matcher.n(1).ToUpper(CultureInfo.InvariantCulture));
				spec.g(matcher.n(2).ToUpper(CultureInfo.InvariantCulture));
			} else {
				Jqv matcher2 = o.P(iifFileName);
				if (matcher2.j()) {
					spec.R(1); // EDIFACT
					spec.k(matcher2.n(1).ToUpper(CultureInfo.InvariantCulture));
					spec.g(matcher2.n(2).ToUpper(CultureInfo.InvariantCulture));
				}
			}
		}
	}
}
