/*
 * Turns a parsed schema into one BKY per set. M and a load the schema through BKd, wrapping
 * IOException in ewr, and S converts every entry of the sets table. convertSet walks each set's
 * items, sending groups to convertGroup, which recurses, and segments to convertSegment.
 * convertSegment looks up the segment definition, builds elements or composites from its element
 * uses, then applies position overrides, code rules and delimiter rules. The fields current_set,
 * current_seq, multipler and used_names carry state across this walk, so results depend on the
 * order in which items are visited.
 */
using System;
using System.Collections;

namespace alviVia {

	/// <summary>
	/// convert a schema class to an internal schema class, common to all readers.
	/// schemaconvert
	/// </summary>
	internal sealed class BKt
		: ede
	{
		/// <summary>
		/// Set by convertSet; applyCodeRules takes its name for rule matching.
		/// </summary>
		private global::alviVia.BKi current_set;
		/// <summary>
		/// Last segment begun by convertSegment; it supplies the segment name and ordinal to
		/// applyCodeRules.
		/// </summary>
		private global::alviVia.BKL current_seq;
		/// <summary>
		/// Non-null only while convertComposite runs, so code rules inside a composite take its q()
		/// as position and the element use's q() as sub-position.
		/// </summary>
		private global::alviVia.BKJ multipler;
		/// <summary>
		/// Cleared for each set, so BLw.w numbering of repeated names restarts per set.
		/// </summary>
		private global::System.Collections.Hashtable used_names = new global::System.Collections.Hashtable();
		public BKt()
		{
			current_set = null;
			current_seq = null;
			multipler = null;
		}
		/// <summary>
		/// Both loaders convert through S, so an empty schema fails the same way for each.
		/// </summary>
		public BKY[] M(string path)
		{
			BKe schema;
			try
			{
				global::alviVia.BKd reader = new global::alviVia.BKd();
				schema = reader.n(path);
			}
			catch (global::System.IO.IOException ex)
			{
				throw new global::alviVia.ewr(ex);
			}
			return S(schema);
		}
		public global::alviVia.BKY[] a(global::alviVia.BSi source)
		{
			global::alviVia.BKe schema = null;
			try
			{
				global::alviVia.BKd reader = new global::alviVia.BKd();
				schema = reader.i(source);
			}
			catch (global::System.IO.IOException ex)
			{
				throw new global::alviVia.ewr(ex);
			}
			return S(schema);
		}
		/// <summary>
		/// Throws ewr 1044 when the table holds no sets.
		/// </summary>
		public global::alviVia.BKY[] S(global::alviVia.BKe schema)
		{
			global::System.Collections.Hashtable sets = schema.H();
			global::alviVia.BKY[] result = new global::alviVia.BKY[global::alviVia.ewz.R(sets)];
			used_names.Clear();
			int index = 0;
			global::System.Collections.IEnumerator keys = global::alviVia.ewz.j(sets);
			while (keys.MoveNext())
			{
				string name = (string)keys.Current;
				global::alviVia.BKi set = (global::alviVia.BKi) global::alviVia.ewz.g(sets, name);
				result[index++] = convertSet(set, schema);
			}
			if (result.Length == 0)
				throw new global::alviVia.ewr(1044, "" + "Error while reading schema file.");
			return result;
		}
		/// <summary>
		/// The id joins three of the result's values with underscores, after the standard name, set
		/// name and schema.t() value have been stored.
		/// </summary>
		private global::alviVia.BKY convertSet(global::alviVia.BKi set, global::alviVia.BKe schema)
		{
			used_names.Clear();
			current_set = set;
			global::alviVia.BKY result = new global::alviVia.BKY();
			result.n(standardName(schema.F()));
			result.F(set.R());
			result.M(schema.t());
			string id = result.B() + "_" + result.D() + "_" + result.w();
			result.j(id);
			global::alviVia.Bha items = set.i();
			for (int index = 0; index < items.Count; index++)
			{
				object item = items[index];
				if (item is global::alviVia.BKM)
					result.L(convertGroup((global::alviVia.BKM)item, schema));
				else if (item is global::alviVia.BKL)
					result.L(convertSegment((global::alviVia.BKL)item, schema));
			}
			return result;
		}
		private global::alviVia.BNf convertGroup(global::alviVia.BKM group, global::alviVia.BKe schema)
		{
			global::alviVia.BNS loop = new global::alviVia.BNS();
			loop.F(group.w());
			loop.Y(1);
			global::alviVia.Bha items = group.g();
			for (int index = 0; index < items.Count; index++)
			{
				object item = items[index];
				if (item is global::alviVia.BKM)
					loop.L(convertGroup((global::alviVia.BKM)item, schema));
				else if (item is global::alviVia.BKL)
					loop.L(convertSegment((global::alviVia.BKL)item, schema));
				// After the first child is added, the loop takes that child's n, a and g values. A
				// group with no children keeps the initial 1.
				if (index == 0)
				{
					global::alviVia.BNf first = loop.D(loop.E() - 1);
					loop.Y(first.n());
					loop.i(first.a());
					loop.o(first.g());
				}
			}

			// increment (1) if this has already been defined
			loop.j(BLw.w(used_names, loop.JO() + "Loop", true));
			return loop;
		}
		private global::alviVia.BNf convertSegment(global::alviVia.BKL sup, global::alviVia.BKe schema)
		{
			// Set before any element is converted so that applyCodeRules sees this segment.
			current_seq = sup;
			global::alviVia.BKC segment = new global::alviVia.BKC();
			segment.P(sup.S());
			segment.j(BLw.w(used_names, sup.S(), false));

			global::alviVia.BKx def = schema.M(sup.S());
			if (def == null)
				throw BLw.nU("Could not find segment " + sup.S());

			segment.Y(S(sup, def) ? 1 : 0);
			segment.F(sup.X());
			segment.o(isDotMarked(sup));
			segment.i(sup.j());
			global::alviVia.Bha positions = getPositions(def.V(), sup.n());
			global::alviVia.Bha eups = def.i();
			for (int index = 0; index < eups.Count; index++)
			{
				global::alviVia.BKJ eup = (global::alviVia.BKJ)eups[index];
				global::alviVia.BKP element = schema.H(eup.g());
				global::alviVia.Bxo field;
				// An element use with no element definition is treated as a composite. Elements
				// are named from the segment name and a one-based index.
				if (element == null)
					field = convertComposite(eup, schema);
				else
					field = convertElement(BLw.S(segment.JO(), index + 1), element, eup, schema);
				// Runs after conversion, so the position string overrides the required flag and
				// bounds taken from the definitions.
				applyPosition(field, eup, positions, index, schema);
				segment.o(field);
			}
			global::alviVia.Bha delims = def.B();
			for (int index = 0; index < delims.Count; index++)
			{
				global::alviVia.BKK delim = (global::alviVia.BKK)delims[index];
				global::alviVia.BNC rule = convertDelim(delim, schema, segment.JO());
				segment.X(rule);
			}
			return segment;
		}
		/// <summary>
		/// Uses are matched to positions by index, and uses beyond the list keep their values.
		/// Later checks win: with pQ '@' and pK 'C' the field ends up not required. For elements,
		/// -2 means the schema gave no value and the current one stays.
		/// </summary>
		private void applyPosition(global::alviVia.Bxo field, global::alviVia.BKJ eup, global::alviVia.Bha positions, int index, global::alviVia.BKe schema)
		{
			if (!(index < positions.Count))
				return;
			global::alviVia.BKw pos = (global::alviVia.BKw)positions[index];
			if (pos.pQ() == '#' || pos.pQ() == '-') {
				field.w(0); // not required
			}

			if (pos.pQ() == '@') {
				field.w(1); // setrequired
			}

			if (pos.pK() == 'M') {
				field.w(1); // setrequired 
			}

			if (pos.pK() == 'C' || pos.pK() == 'X') {
				field.w(0); // not required
			}

			if (field.fZ() == 1) {
				global::alviVia.BNo element = (global::alviVia.BNo)(object)field;
				if (!(pos.pI() == -2))
					element.P(pos.pI());
				if (!(pos.py() == -2))
					element.k(pos.py());
				if (!(pos.pe() == -2))
					element.t(pos.pe());
			}
			else {
				global::alviVia.Bde composite = (global::alviVia.Bde)(object)field;
				if (pos.pl() > 0)
					this.applyCompositePositions(composite, eup, pos.pl(), schema);
			}
		}
		/// <summary>
		/// Reaches only one composite level, because inner elements are passed a null use and stop
		/// here.
		/// </summary>
		private void applyCompositePositions(global::alviVia.Bde composite, global::alviVia.BKJ eup, int positionIndex, global::alviVia.BKe schema)
		{
			if (eup == null)
				return;
			global::alviVia.BNz def = schema.w(eup.g());
			global::alviVia.Bha positions = getPositions(def.t(), positionIndex);
			if (positions != null)
			{
				for (int index = 0; index < composite.a(); index++)
				{
					global::alviVia.BNo element = (global::alviVia.BNo)(object)composite.F(index);
					applyPosition(element, null, positions, index, schema);
				}
			}
		}
		/// <summary>
		/// The first rule whose n call matches replaces what convertElement passed to element.D,
		/// and the search stops there. With no match, the codeset list stays.
		/// </summary>
		private void applyCodeRules(global::alviVia.BNo element, global::alviVia.BKJ eup, global::alviVia.BNa codeset)
		{
			global::alviVia.Bha rules = codeset.E();
			if (rules.Count == 0)
				return;
			string setName = (current_set == null) ? ("") : (current_set.R());
			string segName = (current_seq == null) ? ("") : (current_seq.S());
			int ordinal = (current_seq == null) ? (0) : (current_seq.o());
			for (int index = 0; index < rules.Count; index++)
			{
				global::alviVia.BNr rule = (global::alviVia.BNr)rules[index];
				int position = eup.q();
				int subPosition = 0;
				if (multipler != null)
				{
					position = multipler.q();
					subPosition = eup.q();
				}
				if (rule.n(setName, segName, ordinal, position, subPosition))
				{
					element.D(rule.a());
					return;
				}
			}
		}
		/// <summary>
		/// number is one-based, so 2 parses list[1]. Zero, negative or out-of-range numbers, or
		/// empty text, yield the shared empty list, which must stay unmodified.
		/// </summary>
		private global::alviVia.Bha getPositions(global::alviVia.Bha list, int number)
		{
			if (number > 0)
				if (!(list.Count < number))
				{
					string text = (string)list[number - 1];
					if (text != null && text.Length > 0)
						return global::alviVia.BKg.t(text);
				}
			return empty_positions;
		}
		private global::alviVia.BNC convertDelim(global::alviVia.BKK delim, global::alviVia.BKe schema, string name)
		{
			global::alviVia.BNC rule = new global::alviVia.BNC();
			rule.E(mapDelimType(delim.S()));
			for (int index = 0; index < delim.C(); index++)
			{
				string code = delim.P(index);

				// Format 1 is the one standardName calls EFACT; its codes pass through
				// ewa.Bl(code, 0, 2) before conversion.
				if (schema.F() == 1)
					code = ewa.Bl(code, 0, 2);

				rule.P(BLw.S(name, BLw.g(code)));
			}
			return rule;
		}
		/// <summary>
		/// Types 1 to 7 pass through unchanged, and anything else becomes 0.
		/// </summary>
		private int mapDelimType(int type)
		{
			switch (type)
			{
				case 1:
					return 1;
				case 2:
					return 2;
				case 3:
					return 3;
				case 4:
					return 4;
				case 5:
					return 5;
				case 6:
					return 6;
				case 7:
					return 7;
				default:
					return 0;
			}
		}
		private global::alviVia.Bxo convertElement(string name, global::alviVia.BKP def, global::alviVia.BKJ eup, global::alviVia.BKe schema)
		{
			global::alviVia.BNo element = new global::alviVia.BNo();
			element.H(name);
			element.a(global::alviVia.BLw.t(def.w()));
			// A use's value replaces the definition's only when it is zero or more, so a negative
			// value marks it unset.
			if (eup.a() >= 0)
				element.P(eup.a());
			else
				element.P(def.B());
			if (eup.E() >= 0)
				element.k(eup.E());
			else
				element.k(def.D());

			element.t(eup.X());
			element.w(j(eup, def) ? 1 : 0);
			global::alviVia.BNa codeset = schema.QB(eup.g());
			if (codeset != null)
			{
				element.D(codeset.i());
				this.applyCodeRules(element, eup, codeset);
			}
			return element;
		}
		private global::alviVia.Bxo convertComposite(global::alviVia.BKJ eup, global::alviVia.BKe schema)
		{
			// Set before sub-elements are converted so their code rules see the composite, and
			// cleared at the end.
			multipler = eup;
			global::alviVia.BNz def = schema.w(eup.g());
			if (def == null)
				throw BLw.nU("Could not find composite " + eup.g());
			global::alviVia.Bde composite = new global::alviVia.Bde();
			composite.H(eup.g());
			composite.t(eup.X());
			composite.w(i(eup, def) ? 1 : 0);
			global::alviVia.Bha elements = def.Y();
			for (int index = 0; index < elements.Count; index++)
			{
				global::alviVia.BKJ sub = (global::alviVia.BKJ)elements[index];
				// Sub-elements are named from the composite name and a one-based index.
				composite.t((global::alviVia.BNo)(object)this.convertElement(BLw.S(composite.k(), index + 1), schema.H(sub.g()), sub, schema));
			}

			global::alviVia.Bha delims = def.w();
			for (int index = 0; index < delims.Count; index++)
			{
				global::alviVia.BKK delim = (global::alviVia.BKK)delims[index];
				global::alviVia.BNC rule = this.convertDelim(delim, schema, eup.g());
				composite.H(rule);
			}
			multipler = null;
			return composite;
		}
		/// <summary>
		/// Maps the schema format number to the name stored on each result; other numbers give
		/// "Unknown".
		/// </summary>
		private string standardName(int standard)
		{
			switch (standard)
			{
				case 1:
					return "EFACT";
				case 0:
					return "X12";
				case 3:
					return "TRADACOMS";
				default:
					return "Unknown";
			}
		}
		/// <summary>
		/// 46 is the code of '.', as stored by BKL.M.
		/// </summary>
		private static bool isDotMarked(global::alviVia.BKL sup)
		{
			int prefix = sup.P();
			if (prefix == 46)
				return true;
			return false;
		}
		public static bool S(global::alviVia.BKL sup, global::alviVia.BKx seg)
		{
			int prefix = sup.P();
			char usage = sup.u();
			return n(prefix, usage);
		}
		public static bool j(global::alviVia.BKJ eup, global::alviVia.BKP element)
		{
			int prefix = eup.n();
			char usage = eup.S();
			return n(prefix, usage);
		}
		public static bool i(global::alviVia.BKJ eup, global::alviVia.BNz composite)
		{
			int prefix = eup.n();
			char usage = eup.S();
			return n(prefix, usage);
		}
		/// <summary>
		/// A nonzero prefix decides on its own: only 33, the code of '!', counts as required.
		/// Without a prefix, only usage 'M' counts, and a missing usage becomes 'O'. So prefix '.'
		/// with usage 'M' gives false.
		/// </summary>
		public static bool n(int prefix, char usage)
		{
			if (prefix != 0)
			{
				if (prefix == 33)
					return true;
				return false;
			}
			if (usage == 0)
				usage = 'O';
			if (usage == 'M')
				return true;
			return false;
		}
		/// <summary>
		/// Shared by every getPositions call that finds nothing.
		/// </summary>
		static private global::alviVia.Bha empty_positions = new global::alviVia.Bha();
	}
}
