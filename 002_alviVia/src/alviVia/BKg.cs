using System;

namespace alviVia {
	/// <summary>
	/// Parses one line of the schema notation per entry point, each reading tokens from the shared
	/// tokenizer and failing with a line/column error on bad input.
	/// </summary>
	internal sealed class BKg {
		public static BKP B(BKh parser) {
			// Element number=, then data type, then min, max  5,5

			String numstr = parser.k('=');
			// Only checks the token is non-empty; the number itself is kept as text.
			parser.P(numstr, "Element number");

			String datatype = parser.S();
			parser.P(datatype, "Element data type");

			parser.a(parser.S(), ",");
			String mins = parser.S();
			int min = BLw.g(mins);
			parser.P(mins, "Element min length");

			parser.a(parser.S(), ",");
			String maxs = parser.S();
			int max = BLw.g(maxs);
			parser.P(maxs, "Element max length");

			return new BKP(numstr, datatype, min, max);
		}

		/// <summary>
		/// Reads an element's code list followed by any number of bracketed rules; a name of % or
		/// end of input ends the code list.
		/// </summary>
		public static BNa o(BKh parser) {

			// Expect number=name=name=name like this
			// CC002=ISA01=A=B=C=ZZ
			String elemnum = parser.S();
			parser.P(elemnum, "Element number");

			parser.a(parser.S(), "=");

			// special case for element with zero codes
			// CC033=Commodity Code Qualifier=%
			String s = null;
			BNa codeset = new BNa(elemnum);

			for (; ; ) {
				String name = parser.S();
				if (name.Length <= 0 || name.Equals("%"))
					break;

				// Check for special case for element name with no code list
				s = parser.S();
				// A name followed by nothing or % is the last code, so the loop stops after adding
				// it.
				if (BLw.n(s) || BLw.k(s, "%")) {
					codeset.S(name);
					break;
				}

				// Note some names have a : like 31:Street
				if (BLw.k(s, ":")) {
					s = parser.S();
					codeset.S(name + ":" + s);
					parser.S();
				}
				else
					codeset.S(name);
			}

			// Now the rules region is like [rule]\n [(number)#] [(number)-#]\n [(number):#]
			// Expect [ or \n
			String[] nextname = new String[1];
			nextname[0] = parser.S();
			// Rules without an explicit (n) source are numbered 1, 2, 3...; an explicit number
			// resets the count so the next unnumbered rule follows it, e.g. (12) then an
			// unnumbered rule gives 13.
			int rulenum = 1;

			while (nextname[0].Length > 0) {
				// Each call consumes through the closing ] and any + places, leaving the next
				// token in nextname[0].
				BNr rule = k(parser, nextname);

				if (rule.M() == 0) {
					rule.P(rulenum);
					rulenum++;
				}
				else
					rulenum = rule.M() + 1;

				codeset.C(rule);
			}

			return codeset;
		}

		// =[CC2-CC5=T,CC6-CC8=Q][CC9-CC12=S] 
		// =[X12:CC1-CC3=R]
		// =[CC2-CC3=P][CC4=G][CC5=F][CC6-CC7=I][CC8-CC9=X]
		//
		// =[ S93Files:CC1 = BMP590
		//   S93Files:CC2 = 134105
		//   S93Files:CC3 = 737]
		// Codelists can be vertical or horizonal
		// CC009=Component Code Type
		// 
		// [CC0005=PMCHAR]
		// [CC0002=IP0280]
		// =[CC0002=IP0281,CC0003=INS0777]+2/1/2/2-2[CC0009=CL08]+1/1/3/2

		public static BNr k(BKh parser, String[] nextname) {

			BNr rule = new BNr();
			// nextname is a one-element array so the current token can be handed back to the
			// caller after the rule is consumed.
			parser.a(nextname[0], "[");
			nextname[0] = parser.S();

			// Optional source as in: [(12)CC30000=018]
			if (parser.k(nextname[0], "(")) {
				nextname[0] = parser.S();
				rule.P(BLw.g(nextname[0]));
				nextname[0] = parser.S();
				parser.a(nextname[0], ")");
				nextname[0] = parser.S();
			}


			// {}
			bool curlyon = false;
			bool minus = false;

			while (nextname[0].Length > 0) {
				// done if we hit the end
				if (parser.k(nextname[0], "]")) {
					break;
				}
				if (parser.k(nextname[0], "{")) {
					curlyon = true;
				}
				else if (parser.k(nextname[0], "}")) {
					curlyon = false;
				}
				// Star * only at end of group
				else if (parser.k(nextname[0], "*")) {
					rule.D(true);

					String nn = parser.Y(); // Do not consume
					// A star may only close a group; a following dash, bracket or # token is
					// rejected.
					if ("-[#".Contains(nn))
						parser.i("Failed to parse CodeSet.");
				}
				// Found a dash, could be a number or text value   Like NOT -    1-8   PP-  
				else if (parser.k(nextname[0], "-")) {

					// must be followed by text or number or star
					minus = true;

					String nn = parser.Y(); // Do not consume
					if (!parser.o(nn))
						parser.i("Failed to parse CodeSet.");

					// Everything after a dash is collected by the following iterations as excluded
					// values, up to the closing ].
				}
				else if (parser.k(nextname[0], ",")) {
					// Get rid of commas
				}
				else if (parser.k(nextname[0], "#")) {
					// # is value, can be minus
					nextname[0] = parser.S();
					rule.a(BLw.g(nextname[0]));
				}
				else if (parser.k(nextname[0], "|")) {
					parser.i("Failed to parse CodeSet.'|' is not supported.");
				}
				else {
					// Alphanumeric CC0003 is ok
					String peeknext = parser.Y();

					// Joins split tokens such as CC1-CC3 or S93Files:CC1 back into one value
					// before it is stored.
					if (parser.k(peeknext, "-") || parser.k(peeknext, ":")) {
						parser.S();
						String n = parser.S();
						if (!parser.o(n))
							parser.i("Failed to parse CodeSet.");


						nextname[0] = nextname[0] + peeknext + n;
					}

					// Once a dash has been seen, values go to the excluded list instead of the
					// included list.
					if (minus) {
						rule.V(nextname[0]);
					}
					else
						rule.n(nextname[0], curlyon);
				}

				nextname[0] = parser.S();
			}


			// Now check for optional ECODE+1/1/2/1-1/1/1/1 rules
			nextname[0] = parser.S();
			while (nextname[0].Length > 0) {
				if (parser.k(nextname[0], "+")) {
					rule.S(g(parser, nextname));
				}
				else
					break;
			}

			return rule;
		}

		/// <summary>
		/// Reads one +place. A leading / marks the EDIFACT form +/x/id//n[-r]; otherwise it is the
		/// X12 form +seg/n///n[-r].
		/// </summary>
		public static BNv g(BKh parser, String[] nextname) {

			BNv place = new BNv();

			parser.a(nextname[0], "+");
			nextname[0] = parser.S();

			if (parser.k(nextname[0], "/")) {
				// EDIFACT
				place.i = 1;

				nextname[0] = parser.S();
				parser.a(nextname[0], "/");

				nextname[0] = parser.S();
				if (!parser.o(nextname[0]))
					// process and end of file
					parser.i("Failed to parse CodeSetUsedPlace.");
				place.Y = nextname[0];

				nextname[0] = parser.S();
				parser.a(nextname[0], "/");

				nextname[0] = parser.S();
				parser.a(nextname[0], "/");

				// DE position
				nextname[0] = parser.S();
				place.D = BLw.g(nextname[0]);

				// Optionally look for Repeat Occurence
				nextname[0] = parser.S();
				// The repeat occurrence is optional; when absent the token already read stays in
				// nextname[0] for the caller.
				if (parser.k(nextname[0], "-")) {
					nextname[0] = parser.S();
					place.H = BLw.g(nextname[0]);
					nextname[0] = parser.S();
				}
			}
			else {
				if (!parser.o(nextname[0]))
					// process and end of file
					parser.i("Failed to parse CodeSetUsedPlace.");

				place.h = nextname[0];

				nextname[0] = parser.S();
				parser.a(nextname[0], "/");
				nextname[0] = parser.S();
				place.R = BLw.g(nextname[0]);

				nextname[0] = parser.S();
				parser.a(nextname[0], "/");
				nextname[0] = parser.S();
				parser.a(nextname[0], "/");
				nextname[0] = parser.S();
				parser.a(nextname[0], "/");

				nextname[0] = parser.S();
				place.D = BLw.g(nextname[0]);

				// Optionally look for Repeat Occurence
				nextname[0] = parser.S();
				// Repeat count
				if (parser.k(nextname[0], "-")) {
					nextname[0] = parser.S();
					place.H = BLw.g(nextname[0]);
					nextname[0] = parser.S();
				}
			}

			return place;
		}

		/// <summary>
		/// Reads one bracketed element reference such as [CC0002,M,0:1@3]. seqptr carries the
		/// running ordinal across calls.
		/// </summary>
		public static BKJ R(BKh parser, int[] seqptr) {
			BKJ eup = new BKJ();

			// Elementnums like CC0002 are ok, so is [CC0002

			String numstr = parser.S();
			if (parser.k(numstr, "["))
				numstr = parser.S();
			if (BLw.n(numstr))
				// no ending ] found
				return null;

			// TX200012-TX200013
			if (parser.C(numstr)) {
				// a single punctuation char comes before the ID
				eup.P(numstr[0]);
				// now expect X should be the ID
				numstr = parser.S();
				parser.P(numstr, "ID");
			}
			eup.M(numstr);

			// Loop through each  
			numstr = parser.S();
			bool lastWasComma = false;
			bool explicitOrdinal = false;

			while (!parser.k(numstr, "]") && !BLw.n(numstr)) // 1035*CC00100003] CC001003]

			{
				if (parser.k(numstr, "@")) {
					numstr = parser.S();
					parser.P(numstr, "Ordinal");
					seqptr[0] = BLw.g(numstr);
					eup.w(seqptr[0]);

					explicitOrdinal = true;
				}
				else if (parser.k(numstr, ";")) {
					// start point within element
					numstr = parser.S();

					// A punctuation token here means the value was omitted, so it is re-examined
					// without being consumed again.
					if (parser.C(numstr))
						continue;

					eup.g(BLw.g(numstr));

				}
				else if (parser.k(numstr, ":")) {
					// end point within element
					numstr = parser.S();

					if (parser.C(numstr))
						continue;

					eup.t(BLw.g(numstr));
				}
				else if (parser.k(numstr, ",")) {
					// Now just roll giving us the X12 like segment,elem,elem or edifact comp+elem+elem
					numstr = parser.S();

					// Consecutive commas mean an empty field; the first non-empty field after a
					// comma is the usage character and later ones are numeric.
					if (parser.C(numstr)) {
						lastWasComma = true;
						continue;
					}
					if (!lastWasComma) {
						eup.B(numstr[0]);
						lastWasComma = true;
					}
					else {
						eup.L(BLw.g(numstr));
					}
				}
				numstr = parser.S();
			}

			// expect ] 
			if (parser.k(numstr, "]")) {
				// if no ordinal by @n was provided, take the next one in sequence
				if (!explicitOrdinal) {
					// Without @n, the ordinal is one more than the last one assigned, so an
					// explicit @5 makes the next implicit one 6.
					seqptr[0]++;
					eup.w(seqptr[0]);
				}
				return eup;
			}
			// Returns null when the input ends before ], and callers add that null as it is.
			return null;
		}

		/// <summary>
		/// Collects element references; {n ... } repeats the enclosed list n times, e.g. {2[A][B]}
		/// adds A, B, A, B. The token that ended the list is left in nextname[0].
		/// </summary>
		public static void g(BKh parser, Bha eups, String[] nextname, int[] seqptr) {
			for (; ; ) {
				nextname[0] = parser.S();
				if (parser.k(nextname[0], "[")) {
					eups.Add(R(parser, seqptr));
				}
				else if (parser.k(nextname[0], "{")) {
					Bha subs = new Bha();
					nextname[0] = parser.S();
					int repeatctr = BLw.g(nextname[0]);

					g(parser, subs, nextname, seqptr);
					// The same reference objects are added for each repeat, not copies.
					for (int i = 0; i < repeatctr; i++) {
						for (int j = 0; j < subs.Count; j++)
							eups.Add(subs[j]);
					}
				}
				else
					break;
			}
		}

		public static BNz V(BKh parser) {

			// Expect number=name=name=name like this
			// C001=EN0312=%

			String compozonenum = parser.S();
			parser.P(compozonenum, "Composite Number");
			BNz codeset = new BNz(compozonenum);

			// Expect an =
			parser.a(parser.S(), "=");

			// Loop through each element used in pattern
			Bha eups = codeset.Y();

			// variables passed by reference
			string[] nextname = new String[1];
			int[] seqptr = new int[1];

			g(parser, eups, nextname, seqptr);

			// Delimiter rules follow a + until j finds a punctuation character it does not
			// recognise.
			if (parser.k(nextname[0], "+")) { // optional
				while (true) {
					BKK delim = j(parser);
					if (delim == null)
						break;
					codeset.X(delim);
				}
				nextname[0] = parser.S();
			}
			if (parser.k(nextname[0], ",")) {

				while (true) {
					// Formats are   1  or 0:10  or 3:   or  0:>  or 1,A,B 
					String n = parser.k(',');
					// An empty entry is only treated as the end when input is exhausted; empty
					// entries in the middle are kept.
					if (BLw.n(n) && parser.M())
						break;
					codeset.w(n);
				}
			}

			return codeset;
		}

		/// <summary>
		/// Reads one delimiter rule: either D followed by a letter and a parenthesised list, or a
		/// single letter followed by letters and digits. Returns null at punctuation or end of
		/// input.
		/// </summary>
		public static BKK j(BKh parser) {
			BKK delim = new BKK();
			char ch = parser.C();
			if (ch == 'D') {
				String val = parser.S();
				String chars = parser.k(')');

				delim.k(val, chars);
				return delim;
			}
			if (!parser.q(ch)) {
				String after = parser.g(1);
				delim.k(ch.ToString(), after);
				return delim;
			}
			return null;
		}

		public static BKx F(BKh parser) {
			// Expect number=name=name=name like this
			// TX14=Received Date
			String segnum = parser.S();
			parser.P(segnum, "Composite Number");
			BKx seg = new BKx(segnum);

			// Expect an =
			parser.a(parser.S(), "=");

			// Loop through each element used in pattern
			Bha eups = seg.i();
			string[] nextname = new String[1];
			int[] seqptr = new int[1];

			g(parser, eups, nextname, seqptr); // Does a next

			if (parser.k(nextname[0], "+")) { // optional 
				while (true) {
					BKK delim = j(parser);
					if (delim == null)
						break;
					seg.n(delim);
				}
				// needed
				nextname[0] = parser.S();
			}
			if (parser.k(nextname[0], ",")) {

				while (true) {
					// Formats are   1  or 0:10  or 3:   or  0:>  or 1,A,B 
					String n = parser.k(',');
					if (BLw.n(n) && parser.M())
						break;
					seg.S(n);
				}
			}

			return seg;
		}

		/// <summary>
		/// Reads a segment reference inside a set, e.g. [0:&gt;,C027]; * sets a mask and a &gt; max
		/// use is stored as 200000.
		/// </summary>
		public static BKL q(BKh parser, int[] seqptr) {
			BKL sup = new BKL();

			String numstr = parser.S();
			if (parser.k(numstr, "["))
				numstr = parser.S();
			if (BLw.n(numstr))
				// no ending ] found
				return null;

			// TX200012-TX200013
			if (parser.C(numstr)) {
				// a single punctuation char comes before the ID
				sup.M(numstr[0]);
				// now expect X should be the ID
				numstr = parser.S();
				parser.P(numstr, "ID");
			}
			sup.w(numstr);

			// Loop through each  
			numstr = parser.S();
			bool lastWasComma = false;
			bool explicitOrdinal = false;

			while (!parser.k(numstr, "]") && !BLw.n(numstr)) // 1035*CC00100003] CC001003]
			{
				if (parser.k(numstr, "*")) {
					numstr = parser.S();
					parser.P(numstr, "Mask");
					sup.B(BLw.g(numstr));

				}
				else if (parser.k(numstr, "@")) {
					numstr = parser.S();
					parser.P(numstr, "Ordinal");
					seqptr[0] = BLw.g(numstr);
					sup.D(seqptr[0]);

					explicitOrdinal = true;
				}
				else if (parser.k(numstr, ",")) {

					numstr = parser.S();
					if (parser.k(numstr, ",")) {
						lastWasComma = true;
						continue;
					}
					if (!lastWasComma) {
						sup.w(numstr[0]);
						lastWasComma = true;
					}
					else {
						if (parser.k(numstr, ">")) {
							parser.S();
							// The token after > is consumed and dropped.
							sup.k(200000);
						}
						else
							sup.k(BLw.g(numstr));
					}
				}
				numstr = parser.S();
			}

			// expect ] 
			if (parser.k(numstr, "]")) {
				// if no ordinal by @n was provided, take the next one in sequence
				if (!explicitOrdinal) {
					seqptr[0]++;
					sup.D(seqptr[0]);
				}
				return sup;
			}
			return null;
		}

		/// <summary>
		/// Walks a transaction set definition recursively. +n and -n set the step added to the
		/// running position counter before each segment, so with step 10 segments get positions 10,
		/// 20, 30.
		/// </summary>
		public static void M(BKh parser, Bha sups, String[] nextname, int[] repeatcnt, int[] repeatstep, int[] seqptr) {

			for (; ; ) {
				nextname[0] = parser.S();

				// ^ markers delimit position hints and carry nothing for this pass.
				if (parser.k(nextname[0], "^")) {
					//Z002476[1,1,10]^+1+1^[1-10,ST-SE]^}+10+10^{[0:,C029]+10^[0:,C030][0:,C030]}+10+10^}+10+10^[0:>,C027][0:>>,C030][0:,C030]^}
					
				}
				else if (parser.k(nextname[0], "+")) {
					// +10
					nextname[0] = parser.S();
					repeatstep[0] = BLw.g(nextname[0]);
				}
				else if (parser.k(nextname[0], "-")) {
					nextname[0] = parser.S();
					repeatstep[0] = -1 * BLw.g(nextname[0]);

				}
				else if (parser.k(nextname[0], "{")) {
					// {[1:,C001] [0:,C002]} 
					BKM subgroup = new BKM();

					nextname[0] = parser.Y();
					// A loop may start with an ID token before its optional min:max.
					if (!parser.C(nextname[0])) {
						subgroup.w(parser.S());
						nextname[0] = parser.Y(); // 1: or 1> peek ahead
					}
					if (parser.k(nextname[0], ":")) {
						// subgroup has min:max
						nextname[0] = parser.S();

						nextname[0] = parser.S();
						if (parser.k(nextname[0], ">")) {
							nextname[0] = parser.S();
							// 0:> instead of 0:n are handled specially
							subgroup.n(int.MaxValue);
						}
						else
							subgroup.n(BLw.g(nextname[0]));

						// peek again for } or ]
						nextname[0] = parser.Y();
					}

					// The counters are shared arrays, so positions keep increasing across nested
					// loops.
					M(parser, subgroup.g(), nextname, repeatcnt, repeatstep, seqptr);

					subgroup.P();
					sups.Add(subgroup);

				}
				else if (parser.k(nextname[0], "}") || parser.M()) {
					break;

				}
				else {
					BKL sup = q(parser, seqptr);

					// The counter advances even when q returns null.
					repeatcnt[0] += repeatstep[0];

					if (sup != null) {
						sup.H(repeatcnt[0]);
						sups.Add(sup);
					}

				}


			}
		}

		public static BKi P(BKh parser) {

			String setname = parser.S();
			parser.P(setname, "Set Name");
			BKi set = new BKi(setname);

			// An = should be next
			parser.a(parser.S(), "=");

			int[] repeatcnt = new int[1];
			// The position step starts at 10 until a +n or -n changes it.
			int[] repeatstep = new int[1] { 10 };
			int[] seqptr = new int[1];
			Bha sups = set.i();
			string[] nextname = new string[1];

			M(parser, sups, nextname, repeatcnt, repeatstep, seqptr);

			return set;
		}

		/// <summary>
		/// Splits a position string into one entry per position; a missing schema value stays -2.
		/// </summary>
		public static Bha t(String str) {
			Bha poss = new Bha();
			BKh parser = new BKh(str);

			for (; ; ) {
				BKw pos = parsePosition(parser);
				if (pos == null)
					break;
				poss.Add(pos);
			}
			return poss;
		}

		static private BKw parsePosition(BKh parser) {
			// Ninth position may be ^+1+1^
			// ^[1,1,10]+1+1^[1-10,ST-SE]
			// ^}[3,2]}+10+10^{[0:,C001][0:,C002][0:,C003][0:,C004][0:,C009]
			// {[0:,C038]}+10+40^[0:>,C0412]

			// Conditionals begin with a char, as in ^E
			// Then a delim, as in ^E*

			String s = parser.S();
			if (BLw.n(s))
				return null;

			char cond = '\0';
			char delim = '\0';
			int min = -2; // -2 means not in the schema
			int max = -2;
			int truemin = -2;
			int repmax = -2;

			cond = s[0];

			s = parser.Y(); // peek ahead

			// An optional punctuation delimiter may follow the condition character.
			if (!BLw.n(s) && s.Length > 0 && BLw.nS(s[0])) {
				delim = s[0];
				parser.S();
				s = parser.Y(); // peek ahead
			}
			if (parser.k(s, "[")) {
				parser.S();
				s = parser.k(']');

				// Bracket contents are min:max:truemin; empty or missing parts stay -2, e.g. [1:]
				// sets only min.
				string[] stuff = BLw.D(s, ':');
				if (stuff.Length != 0 && stuff[0].Length > 0)
					min = BLw.g(stuff[0]);
				if (stuff.Length > 1 && stuff[1].Length > 0)
					max = BLw.g(stuff[1]);
				if (stuff.Length > 2 && stuff[2].Length > 0)
					truemin = BLw.g(stuff[2]);
			}
			else if (parser.k(s, "*")) {
				parser.S();
				repmax = BLw.g(parser.S());
			}

			return new BKw(cond, delim, min, max, truemin, repmax);
		}

		/// <summary>
		/// Reads a text transform line: WHERE,HOWMANY,replacement. WHERE is split on ~ and its
		/// layout depends on type 0 to 3.
		/// </summary>
		public static BKB C(BKh parser, int type) {

			String who = parser.k(',');
			parser.P(who, "WHERE the text is");

			String howmany = parser.k(',').Trim();
			parser.P(howmany, "WHAT the text is");

			if (!isNum(howmany))
				parser.i(howmany + " cannot be parsed as integer");

			// could have \r or \n, the rest of the line is the replacement text
			String with = parser.k('\0').Replace("\\r", "\r").Replace("\\n", "\n");

			BKB xform = new BKB();
			xform.k(type);
			xform.w(with);
			xform.F(BLw.g(howmany));

			// ~ delimited parts of the WHERE text
			Bha more = new Bha();
			munch(who, "~", more);

			int prevSyntaxNumParms = more.Count;

			switch (type) {
			case 0:
				if (prevSyntaxNumParms > 0)
					xform.g((string)more[0]);
				if (prevSyntaxNumParms > 1)
					xform.R(BLw.g((string)more[1]));
				if (prevSyntaxNumParms > 2)
					xform.q(BLw.g((string)more[2]));
				if (prevSyntaxNumParms > 3) {
					// The part after the fixed fields is either a number, taken as an explicit
					// element position, or the text match that otherwise comes next; everything
					// after it shifts by one.
					if (isNum((string)more[3])) {
						xform.C(BLw.g((string)more[3]));
						if (prevSyntaxNumParms > 4)
							xform.o((string)more[4]);

						if (prevSyntaxNumParms > 5)
							xform.S(BLw.g((string)more[5]));
						if (prevSyntaxNumParms > 6)
							xform.i(BLw.g((string)more[6]));
					}
					else {
						xform.o((string)more[3]);
						if (prevSyntaxNumParms > 4)
							xform.S(BLw.g((string)more[4]));
						if (prevSyntaxNumParms > 5)
							xform.i(BLw.g((string)more[5]));
					}
				}

				break;
			case 1:
				if (prevSyntaxNumParms > 0)
					xform.a((string)more[0]);
				if (prevSyntaxNumParms > 1)
					xform.q(BLw.g((string)more[1]));
				if (prevSyntaxNumParms > 2) {

					// this might be an explicit de or the offset of final element parm
					if (isNum((string)more[2])) {
						xform.C(BLw.g((string)more[2]));
						if (prevSyntaxNumParms > 3)
							xform.o((string)more[3]);
						if (prevSyntaxNumParms > 4)
							xform.S(BLw.g((string)more[4]));
						if (prevSyntaxNumParms > 5)
							xform.i(BLw.g((string)more[5]));
					}
					else {
						xform.o((string)more[2]);
						if (prevSyntaxNumParms > 3)
							xform.S(BLw.g((string)more[3]));
						if (prevSyntaxNumParms > 4)
							xform.i(BLw.g((string)more[4]));
					}
				}

				break;
			case 2:
				if (prevSyntaxNumParms > 0)
					xform.u((string)more[0]);
				if (prevSyntaxNumParms > 1) {
					if (isNum((string)more[1])) {
						xform.C(BLw.g((string)more[1]));
						if (prevSyntaxNumParms > 2)
							xform.o((string)more[2]);
						if (prevSyntaxNumParms > 3)
							xform.S(BLw.g((string)more[3]));
						if (prevSyntaxNumParms > 4)
							xform.i(BLw.g((string)more[4]));
					}
					else {
						xform.o((string)more[1]);
						if (prevSyntaxNumParms > 2)
							xform.S(BLw.g((string)more[2]));
						if (prevSyntaxNumParms > 3)
							xform.i(BLw.g((string)more[3]));
					}
				}
				break;
			case 3:
				if (prevSyntaxNumParms > 0)
					xform.n((string)more[0]);
				if (prevSyntaxNumParms > 1) {
					if (isNum((string)more[1])) {
						xform.C(BLw.g((string)more[1]));
						if (prevSyntaxNumParms > 2)
							xform.o((string)more[2]);
						if (prevSyntaxNumParms > 3)
							xform.S(BLw.g((string)more[3]));
						if (prevSyntaxNumParms > 4)
							xform.i(BLw.g((string)more[4]));
					}
					else {
						xform.o((string)more[1]);
						if (prevSyntaxNumParms > 2)
							xform.S(BLw.g((string)more[2]));
						if (prevSyntaxNumParms > 3)
							xform.i(BLw.g((string)more[3]));
					}
				}
				break;
			default:
				break;
			}

			return xform;
		}

		private static void munch(string s, string delim, Bha elems) {
			edx se = new edx(s, delim, false);
			while (se.B())
				elems.Add(se.i().Trim());
		}

		/// <summary>
		/// Uses exceptions, so any text int.Parse rejects, including overflow, counts as
		/// non-numeric.
		/// </summary>
		private static bool isNum(string s) {
			try {
				int.Parse(s);
				return true;
			}
			catch (Exception) {
				return false;
			}
		}
	}
}
