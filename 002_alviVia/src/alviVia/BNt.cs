using System;
using System.Collections;
using ver220016Libaef;
using ver220016Libibe;
using ver220016Libces;

namespace alviVia
{
	internal sealed class BNt : ede
	{
		/// <summary>
		/// When true, dictionaries are taken from and stored in dictionaryCache instead of being
		/// parsed on every call.
		/// </summary>
		public static bool I = false;
		/// <summary>
		/// Maps a dictionary path to the Hashtable of segments parsed from it; static, so it is
		/// shared by all calls.
		/// </summary>
		private static Hashtable dictionaryCache = new Hashtable();

		/// <summary>
		/// Parse schema file in JSON format.
		/// </summary>
		public static BNg a(string schemaId, BSi schemaXml, string dictFile)
		{
			// ParseDictionary sets up its own parser with the same four settings.
			exh jparser = new exh(null, new object());
			jparser.B(true);
			jparser.H(true);
			jparser.w(true);
			jparser.a(false);
			try
			{
				return ParseSchema(jparser, schemaId, schemaXml, dictFile);
			}
			catch (System.IO.IOException ex)
			{
				// Only IOException is wrapped; other exceptions, including ewr errors raised while
				// parsing, propagate unchanged.
				throw new ewr(ex);
			}
		}

		/// <summary>
		/// Clear schema cache.
		/// </summary>
		public static void t()
		{
			lock (dictionaryCache)
			{
				dictionaryCache.Clear();
			}
		}

		/// <summary>
		/// Start reading JSON file.
		/// </summary>
		private static BNg ParseSchema(exh parser, string schemaIdOrUrl, BSi schemaXml, string dictFile)
		{
			BNg schema = new BNg();
			// LoadJson must run first, because every RY and RR lookup below reads the document it
			// has fed into the parser.
			LoadJson(parser, schemaIdOrUrl, schemaXml);
			string release = "";
			// Release is needed both on the schema and to form the dictionary file name, so a
			// missing Release aborts with 1044 before any dictionary lookup.
			if (parser.RY("/json/Release"))
			{
				release = parser.Ey();
				schema.Y(release);
			}
			else
			{
				throw new ewr(1044, "Invalid schema.");
			}
			if (parser.RY("/json/DocumentType"))
			{
				schema.u(parser.Ey());
			}
			else
			{
				throw new ewr(1044, "Invalid schema.");
			}
			// A null or empty dictFile selects the lookup beside the schema; otherwise dictFile is
			// used as given.
			if (dictFile == null || dictFile.Length <= 0)
			{
				// With no dictionary given, it is looked up next to the schema, first as
				// MelmeTro_<release>.json and then as <release>.json.
				string urlDic = schemaIdOrUrl == null ? "./" : new Bhq(schemaIdOrUrl).px() + "/";
				string file = urlDic + "MelmeTro_" + release + ".json";
				if (!BLw.nA(file))
				{
					file = urlDic + release + ".json";
				}
				// Existence is checked again after the fallback, so error 1000 is raised only when
				// neither candidate exists.
				if (!BLw.nA(file))
				{
					throw new ewr(1000, "Could not find dictionary file MelmeTro_" + release + ".json or " + release + ".json.");
				}
				if (I)
				{
					Hashtable dictMap = GetDictionary(file);
					schema.a(dictMap);
				}
				else
				{
					schema.a(ParseDictionary(file));
				}
			}
			else
			{
				if (I)
				{
					Hashtable dictMap = GetDictionary(dictFile);
					schema.a(dictMap);
				}
				else
				{
					schema.a(ParseDictionary(dictFile));
				}
			}
			// ParseSequences starts at the first child of the TransactionSet node and does not
			// consult the dictionary.
			schema.o(ParseSequences(parser.RR("/json/TransactionSet").R()));
			return schema;
		}

		/// <summary>
		/// Read an element definition.
		/// </summary>
		private static BNd ParseElement(exK elemElements, Hashtable qual, string schemaVersion, int seqCounter)
		{
			BNd segment = new BNd();
			// Each recognised key among the element's child nodes sets one property; unrecognised
			// keys are skipped.
			exK elemNode = elemElements.R();

			// The components and syntax nodes are only remembered during the walk and parsed
			// afterwards, once the name is final, because both use this element's name as their
			// namespace.
			exK eComp = null;
			exK eSyntax = null;
			while (elemNode != null)
			{
				string jndName = BLw.S(elemNode.B());
				string key = elemNode.GG();

				if (jndName.Equals("id"))
				{
					segment.w(key);
				}
				else if (jndName.Equals("name"))
				{
					segment.n(key);
				}
				else if (jndName.Equals("desc"))
				{
					segment.C(key);
				}
				else if (jndName.Equals("required"))
				{
					segment.j(key);
				}
				else if (jndName.Equals("repeat"))
				{
					// This reads elemNode.GG() again, which is the same text already held in key.
					segment.M(BLw.g(elemNode.GG()));
				}
				else if (jndName.Equals("datatype"))
				{
					segment.X(key);
				}
				else if (jndName.Equals("length"))
				{
					// length sets minLength and maxLength to the same value; a later minlength or
					// maxlength entry in the same node overrides one side.
					segment.S(BLw.g(key));
					segment.t(segment.L());
				}
				else if (jndName.Equals("minlength"))
				{
					segment.S(BLw.g(key));
				}
				else if (jndName.Equals("maxlength"))
				{
					segment.t(BLw.g(key));
				}
				else if (jndName.Equals("qualifiers"))
				{
					// An inline qualifiers node becomes a new BNx, while qualifierref shares an
					// instance from the dictionary's qualifier table.
					segment.ff(ParseQualifier(elemNode));
				}
				else if (jndName.Equals("count"))
				{
					segment.u(BLw.g(key));
				}
				else if (jndName.Equals("components"))
				{
					eComp = elemNode;
				}
				else if (jndName.Equals("syntax"))
				{
					eSyntax = elemNode;
				}
				else if (jndName.Equals("qualifierref"))
				{
					string qualDicKey = key;
					qualDicKey = qualDicKey.Trim();
					// The reference is trimmed before lookup, and an unknown name aborts the whole
					// schema with 1044.
					BNx cq = (BNx)ewz.g(qual, qualDicKey);
					if (cq == null)
					{
						throw new ewr(1044, "Invalid schema: Cannot find Qualifier \"" + qualDicKey + "\".");
					}
					segment.ff(cq);
				}

				elemNode = elemNode.V();
			}

			// An explicit name only has '#' turned into '_'; otherwise a name is built by BLw.V
			// from the parent name and seqCounter + 1. For example, a component parsed while two
			// are already attached gets counter 2, so BLw.V(parentName, 3).
			segment.n(GetElementName(segment, schemaVersion, seqCounter));
			segment.w(GetElementId(segment));

			// Syntax rules are only read when components exist; a syntax node on an element
			// without components is ignored.
			if (eComp != null)
			{
				// segment has Components
				ParseComponents(segment, eComp, qual);
				if (eSyntax != null)
				{
					segment.fh(ParseSyntaxRules(eSyntax, segment.X()));
				}
			}
			return segment;
		}

		/// <summary>
		/// Setup components of an element.
		/// </summary>
		private static void ParseComponents(BNd normMap, exK node, Hashtable qual)
		{
			exK n1 = node.R();
			while (n1 != null)
			{
				// Each component gets this element's name as its namespace and the current
				// component count as its counter, so generated names count up from 1 in document
				// order.
				BNd cSeg = ParseElement(n1, qual, normMap.X(), normMap.i());
				// A null result stops reading the remaining components.
				if (cSeg == null)
				{
					break;
				}
				normMap.L(cSeg);
				n1 = n1.V();
			}
		}

		/// <summary>
		/// Parse schema file.
		/// </summary>
		private static void LoadJson(exh parser, string url, BSi streamxml)
		{
			bool needFree = false;
			// With no stream given, the url picks the source. A leading '*' selects an in-memory
			// BSK built from the url text through ewa.UM and ewa.Bh; anything else is resolved by
			// Bhq and opened as a BSS.
			if (streamxml == null)
			{
				if (url.StartsWith("*", System.StringComparison.Ordinal))
				{
					string str = ewa.UM(url, 1);
					streamxml = new BSK(ewa.Bh(str));
				}
				else
				{
					try
					{
						url = new Bhq(url).he();
						streamxml = new BSS(url);
					}
					catch (System.IO.IOException e)
					{
						throw new ewr(1000, "Could not parse file: " + ewr.n(e));
					}
				}
				// Only a stream opened here is closed in finally; a caller-supplied stream is left
				// open.
				needFree = true;
			}
			try
			{
				byte[] buf = new byte[10000];
				int inLen;
				// The input is fed in chunks of up to 10000 bytes until TJ returns 0 or less, each
				// chunk converted by ewa.Bo before reaching the parser.
				while ((inLen = streamxml.TJ(buf)) > 0)
				{
					parser.RG(ewa.Bo(buf, 0, inLen));
				}
			}
			catch (System.IO.IOException e)
			{
				throw new ewr(1000, "Could not parse file: " + ewr.n(e));
			}
			finally
			{
				if (needFree && streamxml != null)
				{
					try
					{
						streamxml.vQ();
					}
					catch (System.IO.IOException)
					{
					}
				}
			}
		}

		/// <summary>
		/// Parse dictionary file in JSON format.
		/// </summary>
		private static Hashtable ParseDictionary(string schemaDictFile)
		{
			Hashtable segmentMapDict = new Hashtable();

			exh dicParser = new exh(null, new object());
			dicParser.B(true);
			dicParser.H(true);
			dicParser.w(true);
			dicParser.a(false);
			LoadJson(dicParser, schemaDictFile, null);
			// Qualifiers are parsed before segments because qualifierref entries inside elements
			// are looked up in qualifierMap; the Qualifiers node is optional.
			Hashtable qualifierMap = new Hashtable();
			exK qq = dicParser.RR("/json/Qualifiers");
			exK node = null;
			if (qq != null)
			{
				node = qq.R();
				while (node != null)
				{
					BNx cq = ParseQualifier(node);
					ewz.Y(qualifierMap, cq.Y(), cq);
					node = node.V();
				}
			}

			qq = dicParser.RR("/json/Segments");
			// The Segments node is mandatory; without it the dictionary is rejected with 1044.
			if (qq == null)
			{
				throw new ewr(1044, "Invalid schema.");
			}
			node = qq.R();
			while (node != null)
			{
				BNi seg = ParseSegment(node, qualifierMap);
				// A segment node without a name makes ParseSegment return null, which ends the
				// loop, so later segments are not read.
				if (seg == null)
				{
					break;
				}
				ewz.Y(segmentMapDict, seg.S(), seg);
				node = node.V();
			}

			return segmentMapDict;
		}

		/// <summary>
		/// Generate NormalMap for Qualifier.
		/// </summary>
		private static BNx ParseQualifier(exK node)
		{
			BNx qualifier = new BNx();
			exK nn = node;
			// The node's own name becomes the qualifier id. Each child adds its name as a value
			// and its text as a description at the same index, which BNx.B() later pairs up.
			qualifier.fd(nn.B());

			nn = nn.R();
			while (nn != null)
			{
				qualifier.fr(nn.B());
				qualifier.fG(nn.GG());
				nn = nn.V();
			}
			return qualifier;
		}

		/// <summary>
		/// Generate NormalMap for Segment.
		/// </summary>
		private static BNi ParseSegment(exK node, Hashtable qualifiers)
		{
			string segname = node.B();
			if (segname == null)
			{
				return null;
			}
			BNi rsm = new BNi(segname);
			exK nn = node.R();
			while (nn != null)
			{
				string jndNodeName = BLw.S(nn.B());
				if (jndNodeName.Equals("desc"))
				{
					rsm.S(nn.GG());
				}
				else if (jndNodeName.Equals("elements"))
				{
					// elements node
					exK elem = nn.R();
					// Each element gets the segment name as its namespace and rsm.Y() as its
					// counter.
					while (elem != null)
					{
						// element
						BNd normMap = ParseElement(elem, qualifiers, segname, rsm.Y());
						if (normMap == null)
						{
							break;
						}
						rsm.Y(normMap);
						elem = elem.V();
					}
				}
				else if (jndNodeName.Equals("syntax"))
				{
					// Segment-level syntax rules prefix every referenced position with the segment
					// name.
					rsm.w(ParseSyntaxRules(nn, segname));
				}
				nn = nn.V();
			}

			return rsm;
		}

		/// <summary>
		/// Build sequence.
		/// </summary>
		private static Bha ParseSequences(exK node)
		{
			Bha normseq = new Bha();
			// Walks the given node and its following siblings, so each one becomes a top-level
			// sequence in document order.
			while (node != null)
			{
				BNN nms = ParseSequence(node);
				normseq.Add(nms);
				node = node.V();
			}
			return normseq;
		}

		/// <summary>
		/// Build sequence.
		/// </summary>
		private static BNN ParseSequence(exK node)
		{
			BNN normSeq = new BNN();

			exK elemNode = node.R();

			exK eSyntax = null;
			while (elemNode != null)
			{
				string tag = BLw.S(elemNode.B());
				string key = elemNode.GG();

				if (tag.Equals("id"))
				{
					normSeq.k(key);
				}
				else if (tag.Equals("min"))
				{
					int value = BLw.g(key);
					normSeq.P(value);
				}
				else if (tag.Equals("max"))
				{
					// Quotes are stripped first. "unbounded" maps to 999999, and any value BLw.g
					// turns into 0 or less becomes 1; for example "0" gives 1 and "5" gives 5.
					string x = key.Replace("\"", "");
					if (ewa.UT(x, "unbounded"))
					{
						normSeq.H(999999);
					}
					else
					{
						int value = BLw.g(x);
						normSeq.H(value <= 0 ? 1 : value);
					}
				}
				else if (tag.Equals("syntax"))
				{
					// syntax
					eSyntax = elemNode;
				}
				else if (tag.Equals("loop"))
				{
					ParseChildren(elemNode, normSeq);
				}
				else if (tag.Equals("choice"))
				{
					// choice marks the sequence and then reads its children exactly as loop does.
					normSeq.u(true);
					ParseChildren(elemNode, normSeq);
				}

				elemNode = elemNode.V();
			}

			// Syntax is parsed after the walk with normSeq.j() as its namespace, so its position
			// among the keys does not matter.
			if (eSyntax != null)
			{
				normSeq.B(ParseSyntaxRules(eSyntax, normSeq.j()));
			}

			return normSeq;
		}

		/// <summary>
		/// Build sequence.
		/// </summary>
		private static void ParseChildren(exK node, BNN normSeq)
		{
			exK n1 = node.R();

			while (n1 != null)
			{
				// Children are parsed by ParseSequence itself, so loops and choices can nest to
				// any depth.
				BNN childSeq = ParseSequence(n1);
				if (childSeq == null)
				{
					break;
				}
				normSeq.E(childSeq);
				n1 = n1.V();
			}
		}

		/// <summary>
		/// Get a cached dictionary, reading it when not yet cached.
		/// </summary>
		private static Hashtable GetDictionary(string url)
		{
			// On a miss, the dictionary is parsed outside the lock, and only the store into the
			// cache is done while holding dictionaryCache.
			if (dictionaryCache.ContainsKey(url))
			{
				return (Hashtable)ewz.g(dictionaryCache, url);
			}
			else
			{
				Hashtable dict = ParseDictionary(url);
				lock (dictionaryCache)
				{
					ewz.Y(dictionaryCache, url, dict);
				}
				return dict;
			}
		}

		private static Bha ParseSyntaxRules(exK node, string wordNamespace)
		{
			Bha codes = new Bha();
			exK part = node.R();
			while (part != null)
			{
				BNC syntax = ParseSyntaxRule(part, wordNamespace);
				// A rule is dropped when ParseSyntaxRule returns null or its M() is not positive.
				if (syntax != null && syntax.M() > 0)
				{
					codes.Add(syntax);
				}
				part = part.V();
			}
			return codes;
		}

		private static BNC ParseSyntaxRule(exK node, string wordNamespace)
		{
			string synStr = node.GG();
			// A rule is one type letter followed by two-character position codes, so a usable
			// string has an odd length of at least 3. For "P0102" the type is 2 and ewa.Bl is
			// called with (1, 3) and then (3, 5), each result prefixed with wordNamespace.
			if ((synStr == null || synStr.Length < 3) || synStr.Length % 2 == 0)
			{
				return null;
			}

			BNC codes = new BNC();

			codes.E(GetSyntaxType(synStr[0]));
			for (int i = 1; i < synStr.Length; i += 2)
			{
				int end = i + 2;
				string nodeWord = wordNamespace + ewa.Bl(synStr, i, end);
				codes.P(nodeWord);
			}

			return codes;
		}

		private static int GetSyntaxType(char p)
		{
			// An unknown letter maps to 0 rather than failing, so the rule is still built.
			switch (p)
			{
				case 'E':
					return 1;
				case 'P':
					return 2;
				case 'R':
					return 3;
				case 'O':
					return 4;
				case 'C':
					return 5;
				case 'L':
					return 6;
				case 'F':
					return 7;
				default: return 0;
			}
		}

		private static string GetElementName(BNd normMap, string streamNameSpace, int counter)
		{
			if (!BLw.n(normMap.X()))
			{ // the name is specified, but counter cannot be shared
				return FixKey(normMap.X());
			}
			else
			{
				return BLw.V(streamNameSpace, counter + 1); // parent's name + counter (+ 1 for composite)
			}
		}

		private static string GetElementId(BNd normMap)
		{
			// Without an id the element id becomes an empty string; a given id gets the same '#'
			// replacement as names.
			if (!BLw.n(normMap.V()))
			{
				return FixKey(normMap.V());
			}
			else
			{
				return "";
			}
		}

		/// <summary>
		/// Change invalid char in qualifier or element for generate use.
		/// </summary>
		private static string FixKey(string key)
		{
			// For example, "A#1" becomes "A_1".
			return key.Replace('#', '_');
		}
	}
}
