/*
 * Writes a canonical text form of the parsed events. cs turns each event into text, and Wd sends
 * it out through fr, adding newlines around items that sit outside every element. Start tags get
 * their namespace declarations filtered by filterNamespaces, then namespaces and attributes are
 * sorted and escaped. In modes 2 and 3 the work takes two passes. In pass 0, cs only records an
 * MD_NamespaceScope per element through collectNamespaces. eh or eZ then switch to pass 1 and call
 * IO with E or C, and pass 1 writes output using the recorded scopes. Scopes are matched to
 * elements by mElementIndex, which both passes count up from zero.
 */
namespace alviVia {
	using System.Threading.Tasks;

	internal sealed class AsyncXmlCanonicalizer : AsyncXmlFilterProcessor
	{
		/// <summary>
		/// Mode 2 or 3 counts as exclusive and uses two passes. Comments, event type 3, are written
		/// only in modes 1, 3 and 5.
		/// </summary>
		private int mCanonicalMode;
		/// <summary>
		/// Set after output written outside every element, so the next non-empty output is preceded
		/// by a newline.
		/// </summary>
		private bool mNeedNewLine;
		private bool mHasOutput;
		private bool mPreserveWhitespace;
		private bool mNormalizeLineBreaks;
		private bool mPreserveCData;
		/// <summary>
		/// 0 while scopes are collected, 1 while output is written. It is only used in exclusive
		/// modes.
		/// </summary>
		private int mPass;
		/// <summary>
		/// One-based count of type 1 events in the current pass. It serves as the id shared by a
		/// level and its scope.
		/// </summary>
		private int mElementIndex;
		private Joe inclusivePrefixes = new Joe();
		/// <summary>
		/// Kept in ascending id order when filterNamespaces inserts a scope.
		/// </summary>
		private Joi namespaceScopes = new Joi();

		public AsyncXmlCanonicalizer(object lexerCallback, object parserCallback) : base(lexerCallback, parserCallback)
		{
			reset();
		}

		public void B(int mode)
		{
			mCanonicalMode = mode;
			// ff is told whether the new mode is exclusive.
			ff(isExclusive());
		}

		public void o(string text)
		{
			w(text);
		}

		public void V(string prefixes)
		{
			// The old list is emptied even when the new value is null or has a B of 0.
			inclusivePrefixes.w();
			if (prefixes == null || ((JY)this).B(prefixes) == 0)
			{
				return;
			}
			// Splits on single spaces. An entry "#default" is later mapped to the unprefixed
			// "xmlns" declaration.
			S(prefixes, " ", inclusivePrefixes);
		}

		public void j(bool value)
		{
			mPreserveWhitespace = value;
		}

		public void F(bool value)
		{
			mNormalizeLineBreaks = value;
		}

		public void P(bool value)
		{
			mPreserveCData = value;
		}

		private void reset()
		{
			mCanonicalMode = 0;
			mNeedNewLine = false;
			mHasOutput = false;
			mPass = 0;
			mElementIndex = 0;
			namespaceScopes.Clear();
			mPreserveWhitespace = false;
			// Line-break normalization is the only option on by default. reset does not clear
			// inclusivePrefixes.
			mNormalizeLineBreaks = true;
			mPreserveCData = false;
		}

		private string normalizeText(string text)
		{
			JoP normalized = new JoP();
			int length;
			// CRLF becomes LF and a lone CR becomes LF, so "a\r\nb" gives "a\nb".
			if (mNormalizeLineBreaks)
			{
				length = ((JY)this).B(text);
				for (int i = 0; i < length; i++)
				{
					char ch = text[i];
					if (ch == '\r')
					{
						if (i + 1 < length && text[i + 1] == '\n')
						{
							continue;
						}
						ch = '\n';
					}
					normalized.q(ch);
				}
				text = normalized.F();
			}

			JoP decoded = new JoP();
			decodeXml(text, decoded);
			text = decoded.F();

			// Text outside every element loses its leading whitespace. If it is all whitespace, it
			// is dropped as "".
			if (a() == 0)
			{
				length = ((JY)this).B(text);
				int start = 0;
				for (; start < length; start++)
				{
					if (!IsSpace(text[start]))
					{
						break;
					}
				}
				if (start < length)
				{
					text = JqY.KW(text, start);
				}
				else
				{
					return "";
				}
			}

			JoP escaped = new JoP();
			length = ((JY)this).B(text);
			// Runs after decoding, so "&" and "<" are still in entity form from decodeXml, while
			// CR and ">" are escaped here.
			for (int i = 0; i < length; i++)
			{
				char ch = text[i];
				if (ch == '\r')
				{
					escaped.j("&#xD;");
				}
				else if (ch == '>')
				{
					escaped.j("&gt;");
				}
				else
				{
					escaped.q(ch);
				}
			}
			hzh.M(escaped.F());
			return hzh.F();
		}

		private string normalizeProcessingInstruction(string text)
		{
			JoP result = new JoP();
			// The state machine works like this. States 0 and 1 drop everything before "<" and
			// "?". State 2 skips whitespace before the target. State 3 copies the target. State 5
			// collapses the whitespace after the target to one space. State 4 copies the data.
			// State 6 follows a "?". State 7 drops everything after "?>". For example, "<?pi
			// data ?>" gives "<?pi data ?>" and "<?pi   ?>" gives "<?pi?>".
			int state = 0;
			int length = ((JY)this).B(text);
			int i = 0;
			while (i < length)
			{
				char ch = text[i];
				switch (state)
				{
					case 0:
						if (ch == '<')
						{
							result.q(ch);
							state = 1;
						}
						break;
					case 1:
						if (ch == '?')
						{
							result.q(ch);
							state = 2;
						}
						break;
					case 2:
						if (IsSpace(ch))
						{
							break;
						}
						result.q(ch);
						state = ch == '?' ? 6 : 3;
						break;
					case 3:
						// A line break right after the target is copied, normalized only when
						// mNormalizeLineBreaks is set. Its CRLF pair is consumed as one character
						// by the extra i++.
						if (ch == '\r')
						{
							if (length > i + 1 && text[i + 1] == '\n')
							{
								if (mNormalizeLineBreaks)
								{
									result.q('\n');
								}
								else
								{
									result.j("\r\n");
								}
								i++;
							}
							else
							{
								result.q(mNormalizeLineBreaks ? '\n' : ch);
							}
							state = 4;
						}
						else if (ch == '\n')
						{
							result.q(ch);
							state = 4;
						}
						else if (IsSpace(ch))
						{
							state = 5;
						}
						else
						{
							result.q(ch);
						}
						break;
					case 4:
						result.q(ch);
						if (ch == '?')
						{
							state = 6;
						}
						break;
					case 5:
						if (IsSpace(ch))
						{
							break;
						}
						if (ch == '?')
						{
							result.q(ch);
							state = 6;
						}
						else
						{
							result.q(' ');
							result.q(ch);
							state = 4;
						}
						break;
					case 6:
						result.q(ch);
						// A "?" not followed by ">" returns to data copying, so only "?>" ends the
						// instruction.
						state = ch == '>' ? 7 : 4;
						break;
					case 7:
						break;
				}
				i++;
			}
			hzh.M(result.F());
			return hzh.F();
		}

		private string formatCData(string kind, string content, string raw)
		{
			JoP result = new JoP();
			result.M(content);
			// The content is escaped only for kind "CDATA" with mPreserveCData off. In every other
			// case the raw text replaces the content.
			if (L(kind, "CDATA") && !mPreserveCData)
			{
				result.Qe("&", "&amp;");
				result.Qe("<", "&lt;");
				result.Qe(">", "&gt;");
			}
			else
			{
				result.M(raw);
			}
			hzh.M(result.F());
			return hzh.F();
		}

		private void buildAttributes(Joe nsNames, Joe attributeNames, Joe nsValues, Joe attributeValues)
		{
			JoP temp = new JoP();
			Jxr xmlLevel = S();
			xmlLevel.getNamespaceNames(nsNames);
			xmlLevel.getAttributeNames(attributeNames);
			filterNamespaces(nsNames);
			// Namespaces are blanked before sorting, so blank entries take part in the sort, and
			// writeStartTag skips them.
			sortNodes(nsNames);
			sortAttributeNodes(attributeNames);
			for (int i = 0; i < nsNames.t(); i++)
			{
				// nsValues is kept index-aligned with nsNames by adding an empty value for each
				// blanked name.
				if (L(nsNames.mQ(i), ""))
				{
					nsValues.mI("");
				}
				else
				{
					escapeAttributeValue(getNamespaceForPrefix(nsNames.mQ(i), true), temp);
					nsValues.mI(temp.F());
				}
			}
			for (int i = 0; i < attributeNames.t(); i++)
			{
				escapeAttributeValue(getAttributeValue(attributeNames.mQ(i)), temp);
				attributeValues.mI(temp.F());
			}
		}

		private void writeEndTag(string name, JoP output)
		{
			output.j("</");
			output.j(name);
			output.j(">");
		}

		private void sortNodes(Joe nameValues)
		{
			JoP item1Name = new JoP();
			JoP item2Name = new JoP();

			// Bubble sort using JqY.KK. After pass j the last j+1 entries are in their final
			// place.
			for (int j = 0; j < nameValues.t() - 1; j++)
			{
				for (int i = 0; i < nameValues.t() - j - 1; i++)
				{
					item1Name.M(nameValues.mQ(i));
					item2Name.M(nameValues.mQ(i + 1));
					if (JqY.KK(item1Name.F(), item2Name.F()) > 0)
					{
						nameValues.Qy(i, item2Name.F());
						nameValues.Qy(i + 1, item1Name.F());
					}
				}
			}
		}

		private void sortAttributeNodes(Joe nameValues)
		{
			JoP item1Prefix = new JoP();
			JoP item1Local = new JoP();
			JoP item2Prefix = new JoP();
			JoP item2Local = new JoP();
			JoP item1Name = new JoP();
			JoP item2Name = new JoP();

			for (int j = 0; j < nameValues.t() - 1; j++)
			{
				for (int i = 0; i < nameValues.t() - j - 1; i++)
				{
					item1Name.M(nameValues.mQ(i));
					item2Name.M(nameValues.mQ(i + 1));
					n(item1Name.F(), item1Prefix, item1Local);
					n(item2Name.F(), item2Prefix, item2Local);
					// The first test moves unprefixed attributes ahead of prefixed ones and orders
					// unprefixed ones by local name. The second test orders prefixed ones by
					// resolved namespace, then by local name. A pair never meets both tests.
					if (!(item1Prefix.z("") || !item2Prefix.z(""))
						|| item1Prefix.z("") && item2Prefix.z("") && JqY.KK(item1Local.F(), item2Local.F()) > 0)
					{
						nameValues.Qy(i, item2Name.F());
						nameValues.Qy(i + 1, item1Name.F());
					}
					if (!item1Prefix.z("") && !item2Prefix.z(""))
					{
						item1Prefix.M(getNamespaceForPrefix(fe("xmlns:", item1Prefix.F()), true));
						item2Prefix.M(getNamespaceForPrefix(fe("xmlns:", item2Prefix.F()), true));
						if (JqY.KK(item1Prefix.F(), item2Prefix.F()) > 0
							|| JqY.KK(item1Prefix.F(), item2Prefix.F()) == 0 && JqY.KK(item1Local.F(), item2Local.F()) > 0)
						{
							nameValues.Qy(i, item2Name.F());
							nameValues.Qy(i + 1, item1Name.F());
						}
					}
				}
			}
		}

		private void escapeAttributeValue(string value, JoP result)
		{
			JoP temp = new JoP();
			JoP decoded = new JoP();
			result.H();
			temp.M(value);
			decodeXml(temp.F(), decoded);
			value = decoded.F();

			// Decoding first keeps an entity already in the value from being escaped twice. Quotes
			// become &quot; and control codes become hex references.
			for (int length = ((JY)this).B(value), i = 0; i < length; i++)
			{
				char ch = value[i];
				if (ch == '"')
				{
					result.j("&quot;");
				}
				else if (isControlCode(ch))
				{
					addEscapedChar(result, ch);
				}
				else
				{
					result.q(ch);
				}
			}
		}

		private void filterNamespaces(Joe names)
		{
			Jxr xmlLevel = S();
			if (isExclusive())
			{
				// In pass 1 each element looks up the scope that pass 0 stored under the same
				// index. Without one the element renders no namespaces, and an empty scope is
				// inserted in id order.
				MD_NamespaceScope scope = findScope(mElementIndex);
				if (scope == null)
				{
					names.w();
					scope = new MD_NamespaceScope();
					scope.setId(mElementIndex);
					scope.setLevel(xmlLevel);
					int at = 0;
					while (at < namespaceScopes.Count && ((MD_NamespaceScope)namespaceScopes[at]).getId() < mElementIndex) at++;
					namespaceScopes.Insert(at, scope);
				}
				else
				{
					scope.getPrefixes(names);
				}
				// Each inclusive prefix is rendered on the first element where it resolves, either
				// from this level or from an in-scope ancestor. It is then taken out of
				// inclusivePrefixes, so later elements do not repeat it.
				if (inclusivePrefixes.t() > 0)
				{
					JoP nsValue = new JoP();
					JoP nsName = new JoP();
					Joe inScope = new Joe();
					getInScopePrefixes(inScope);
					Joe used = new Joe();
					for (int i = 0; i < inclusivePrefixes.t(); i++)
					{
						nsName.M("xmlns:");
						nsName.j(inclusivePrefixes.mQ(i));
						nsValue.H();
						if (nsName.z("xmlns:#default"))
						{
							nsName.M("xmlns");
						}
						xmlLevel.getNamespace(nsName.F(), nsValue);
						if (!(nsValue.L() > 0))
						{
							int index = inScope.mN(nsName.F());
							if (index != -1)
							{
								nsValue.M(getNamespaceForPrefix(nsName.F(), false));
							}
						}
						if (nsValue.L() > 0)
						{
							// A prefix already in names is not added a second time.
							if (names.mN(nsName.F()) < 0)
							{
								names.mI(nsName.F());
							}
							used.QI("", i);
							if (isExclusive())
							{
								scope.addPrefix(nsName.F());
								removeRenderedPrefix(nsName.F(), nsValue.F());
							}
						}
					}
					if (used.t() > 0)
					{
						Joe remaining = new Joe();
						for (int i = 0; i < inclusivePrefixes.t(); i++)
						{
							bool found = false;
							for (int j = 0; j < used.t(); j++)
							{
								if (used.me(j) == i)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								remaining.mI(inclusivePrefixes.mQ(i));
							}
						}
						inclusivePrefixes.w();
						for (int i = 0; i < remaining.t(); i++)
						{
							inclusivePrefixes.mI(remaining.mQ(i));
						}
					}
				}
			}
			else
			{
				// For a level that g() marks, ancestor declarations it lacks are copied onto it,
				// so the element restates the context it inherits.
				if (xmlLevel.g())
				{
					Joe inScope = new Joe();
					getInScopePrefixes(inScope);
					for (int i = 0; i < inScope.t(); i++)
					{
						string prefix = inScope.mQ(i);
						JoP current = new JoP();
						if (!xmlLevel.getNamespace(prefix, current))
						{
							xmlLevel.setNamespace(prefix, getNamespaceForPrefix(prefix, false));
							names.mI(prefix);
						}
					}
				}
				JoP value = new JoP();
				for (int i = 0; i < names.t(); i++)
				{
					string name = names.mQ(i);
					// A name that does not resolve on this level, or only repeats what an ancestor
					// renders, is blanked rather than removed, so indexes stay stable.
					if (!xmlLevel.getNamespace(name, value) || isNamespaceRedundant(name, value.F()))
					{
						names.Qy(i, "");
					}
				}
			}
		}

		private int decodeEntity(string text, int index, JoP result)
		{
			// Returns the index just past the entity, or -1 when it is not one of the recognized
			// forms. The forms are &apos;, &quot;, &#x hex; and &# decimal;, with a code of at
			// most 255. For example, "&#x41;" at 0 returns 6 and "&#65;" returns 5. &amp;, &lt;
			// and &gt; are not recognized.
			if (index + 5 < ((JY)this).B(text) && g(M(text, index, index + 6), "&apos;"))
			{
				result.M("'");
				return index + 6;
			}
			else if (index + 5 < ((JY)this).B(text) && g(M(text, index, index + 6), "&quot;"))
			{
				result.M("\"");
				return index + 6;
			}
			else if (!(index + 3 < ((JY)this).B(text)))
			{
				return -1;
			}
			else if (g(M(text, index, index + 3), "&#x"))
			{
				int end = t(text, ";", index + 3);
				if (end < 0)
				{
					return -1;
				}
				int code = 0;
				// Any character that is not a hex digit makes the whole entity unrecognized.
				for (int i = index + 3; i < end; i++)
				{
					char ch = text[i];
					if (ch >= '0' && ch <= '9')
					{
						code = code * 16 + (ch - '0');
					}
					else if (ch >= 'a' && ch <= 'f')
					{
						code = code * 16 + (ch - 'a' + 10);
					}
					else if (ch >= 'A' && ch <= 'F')
					{
						code = code * 16 + (ch - 'A' + 10);
					}
					else
					{
						return -1;
					}
				}
				if (code > 255)
				{
					return -1;
				}
				result.H();
				result.q((char)code);
				return end + 1;
			}
			else if (g(M(text, index, index + 2), "&#"))
			{
				int end = t(text, ";", index + 2);
				if (end < 0)
				{
					return -1;
				}
				int code = 0;
				for (int i = index + 2; i < end; i++)
				{
					char ch = text[i];
					if (ch >= '0' && ch <= '9')
					{
						code = code * 10 + (ch - '0');
					}
					else
					{
						return -1;
					}
				}
				if (code > 255)
				{
					return -1;
				}
				result.H();
				result.q((char)code);
				return end + 1;
			}
			return -1;
		}

		private void decodeXml(string text, JoP result)
		{
			JoP entity = new JoP();
			while (true)
			{
				int pos = t(text, "&", 0);
				if (pos < 0)
				{
					result.j(text);
					return;
				}
				result.j(M(text, 0, pos));
				int next = decodeEntity(text, pos, entity);
				// An unrecognized "&" is kept as-is and the scan resumes after it.
				if (next < 0)
				{
					result.j("&");
					text = fv(text, pos + 1);
				}
				else
				{
					// A decoded "&" or "<" is written back as an entity, so "&#38;" becomes
					// "&amp;" while "&quot;" becomes a plain quote.
					result.j(entity.z("&") ? "&amp;" : entity.z("<") ? "&lt;" : entity.F());
					text = fv(text, next);
				}
			}
		}

		private void addEscapedChar(JoP output, char ch)
		{
			output.j("&#x");
			Joe digits = new Joe();
			string[] hexDigits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
			// Hex digits are collected lowest first and written in reverse, so 10 gives "&#xA;"
			// and 31 gives "&#x1F;".
			int code = ch & 255;
			while (code > 0)
			{
				int digit = code % 16;
				code /= 16;
				digits.mI(hexDigits[digit]);
			}
			for (int i = digits.t() - 1; i >= 0; i--)
			{
				output.j(digits.mQ(i));
			}
			output.j(";");
		}

		private void writeStartTag(string name, Joe nsNames, Joe attributeNames, Joe nsValues, Joe attributeValues, JoP output)
		{
			output.j("<");
			output.j(name);
			for (int i = 0; i < nsNames.t(); i++)
			{
				if (g(nsNames.mQ(i), ""))
				{
					continue;
				}
				output.j(" ");
				output.j(nsNames.mQ(i));
				output.j("=\"");
				output.j(nsValues.mQ(i));
				output.j("\"");
			}
			for (int i = 0; i < attributeNames.t(); i++)
			{
				output.j(" ");
				output.j(attributeNames.mQ(i));
				output.j("=\"");
				output.j(attributeValues.mQ(i));
				output.j("\"");
			}
			output.j(">");
		}

		private bool isControlCode(char ch)
		{
			int code = ch;
			return code == 127 || code >= 0 && code <= 31;
		}

		private bool isNamespaceRedundant(string prefix, string value)
		{
			Jxr xmlLevel = S();
			// A level that g() marks always counts as not redundant.
			if (xmlLevel.g())
			{
				return false;
			}
			JoP parentValue = new JoP();
			int start = a() - 2;
			bool reachedRoot = false;
			// The walk stops after the first ancestor that g() marks. The first ancestor declaring
			// the prefix decides: the name is redundant if that ancestor's value is the same. If
			// no ancestor declares it, the name is redundant only when B(value) is 0.
			for (int i = start; i >= 0; i--)
			{
				if (reachedRoot)
				{
					break;
				}
				Jxr item = getXmlLevel(i);
				if (item.g())
				{
					reachedRoot = true;
				}
				if (item.getNamespace(prefix, parentValue))
				{
					return parentValue.z(value);
				}
			}
			return ((JY)this).B(value) == 0;
		}

		private bool isExclusive()
		{
			return mCanonicalMode == 3 || mCanonicalMode == 2;
		}

		private MD_NamespaceScope findScope(int id)
		{
			for (int i = namespaceScopes.Count - 1; i >= 0; i--)
			{
				MD_NamespaceScope scope = (MD_NamespaceScope)namespaceScopes[i];
				if (scope.getId() == id)
				{
					return scope;
				}
			}
			return null;
		}

		private void removeRenderedPrefix(string prefix, string value)
		{
			bool found = false;
			// Starting with the scope after the first one that contains the prefix, each later
			// scope drops the prefix if it lacks a value there or has the same value.
			for (int i = 0; i < namespaceScopes.Count; i++)
			{
				MD_NamespaceScope scope = (MD_NamespaceScope)namespaceScopes[i];
				if (!found)
				{
					if (scope.containsPrefix(prefix))
					{
						found = true;
					}
				}
				else
				{
					JoP current = new JoP();
					scope.getNamespace(prefix, current);
					if (current.L() <= 0 || current.z(value))
					{
						scope.removePrefix(prefix);
					}
				}
			}
			// Scopes left with a count of 0 are then discarded.
			for (int i = namespaceScopes.Count - 1; i >= 0; i--)
			{
				MD_NamespaceScope scope = (MD_NamespaceScope)namespaceScopes[i];
				if (scope.count() == 0)
				{
					namespaceScopes.RemoveAt(i);
				}
			}
		}

		private void removeScope(MD_NamespaceScope target)
		{
			for (int i = namespaceScopes.Count - 1; i >= 0; i--)
			{
				MD_NamespaceScope scope = (MD_NamespaceScope)namespaceScopes[i];
				if (scope == target)
				{
					namespaceScopes.RemoveAt(i);
					return;
				}
			}
		}

		private void collectNamespaces(int eventType)
		{
			if (eventType == 1)
			{
				// Pass 0 only. The new scope gets the prefixes this element uses that are not yet
				// rendered, plus its own declarations that are listed as inclusive.
				Joe usedPrefixes = new Joe();
				MD_NamespaceScope newScope = new MD_NamespaceScope();
				namespaceScopes.Add(newScope);
				MD_NamespaceScope scope = (MD_NamespaceScope)Joq.M(namespaceScopes);
				Jxr xmlLevel = S();
				xmlLevel.setId(mElementIndex);
				scope.setId(mElementIndex);
				getUsedPrefixes(xmlLevel, usedPrefixes);
				for (int i = 0; i < usedPrefixes.t(); i++)
				{
					if (!isPrefixRendered(usedPrefixes.mQ(i)))
					{
						scope.addPrefix(usedPrefixes.mQ(i));
					}
				}
				if (inclusivePrefixes.t() > 0)
				{
					Joe nsNames = new Joe();
					xmlLevel.getNamespaceNames(nsNames);
					for (int i = 0; i < nsNames.t(); i++)
					{
						JoP prefix = new JoP();
						prefix.M(nsNames.mQ(i));
						// "xmlns:a" is reduced to "a" and "xmlns" to "" before the inclusive list
						// is checked.
						if (prefix.wL("xmlns"))
						{
							prefix.M(fv(prefix.F(), 5));
							if (prefix.wL(":"))
							{
								prefix.M(fv(prefix.F(), 1));
							}
						}
						if (inclusivePrefixes.mN(prefix.F()) != -1)
						{
							scope.addPrefix(nsNames.mQ(i));
						}
					}
				}
				scope.setLevel(xmlLevel);
			}
			else if (eventType == 2)
			{
				Jxr xmlLevel = S();
				MD_NamespaceScope scope = findScope(xmlLevel.getId());
				// On close, a scope that collected no prefixes is discarded, so findScope in pass
				// 1 returns null for that element.
				if (scope.count() == 0)
				{
					removeScope(scope);
				}
			}
		}

		private void getUsedPrefixes(Jxr xmlLevel, Joe prefixes)
		{
			JoP name = new JoP();
			JoP prefix = new JoP();
			Joe attributeNames = new Joe();
			prefixes.w();
			int colon = -1;
			xmlLevel.getAttributeNames(attributeNames);
			for (int i = 0; i < attributeNames.t(); i++)
			{
				prefix.M("xmlns");
				name.M(attributeNames.mQ(i));
				// Only a colon past position 0 counts, so ":x" adds no prefix.
				colon = name.wc(":");
				if (colon > 0)
				{
					name.F(0, colon);
					prefix.j(":");
					prefix.j(name.F());
					if (prefixes.mN(prefix.F()) < 0)
					{
						prefixes.mI(prefix.F());
					}
				}
			}
			// The element name always contributes a declaration: "a:x" gives "xmlns:a" and "x"
			// gives "xmlns".
			prefix.M("xmlns");
			name.M(xmlLevel.S());
			colon = name.wc(":");
			if (colon > 0)
			{
				name.F(0, colon);
				prefix.j(":");
				prefix.j(name.F());
			}
			if (prefixes.mN(prefix.F()) < 0)
			{
				prefixes.mI(prefix.F());
			}
		}

		private bool isPrefixRendered(string prefix)
		{
			// The nearest ancestor whose scope holds the prefix decides whether it is rendered: it
			// counts when that ancestor's namespace equals the current one. With no such ancestor,
			// it counts only when the current namespace matches "".
			for (int i = a() - 2; i >= 0; i--)
			{
				Jxr item = getXmlLevel(i);
				MD_NamespaceScope scope = findScope(item.getId());
				if (scope != null)
				{
					if (scope.containsPrefix(prefix))
					{
						JoP rendered = new JoP();
						rendered.M(getNamespaceForPrefix(prefix, i));
						return rendered.z(getNamespaceForPrefix(prefix, true));
					}
				}
			}
			return L("", getNamespaceForPrefix(prefix, true));
		}

		protected internal override void cs(int eventType, string text, string kind, string value, string endName)
		{
			if (eventType == 1)
			{
				// Counted in both passes, before the branch, so ids from pass 0 line up with pass
				// 1.
				mElementIndex++;
			}
			if (isExclusive() && mPass == 0)
			{
				collectNamespaces(eventType);
			}
			else if (eventType == 1)
			{
				Joe nsNames = new Joe();
				Joe attributeNames = new Joe();
				Joe nsValues = new Joe();
				Joe attributeValues = new Joe();
				JoP output = new JoP();
				buildAttributes(nsNames, attributeNames, nsValues, attributeValues);
				writeStartTag(value, nsNames, attributeNames, nsValues, attributeValues, output);
				Wd(eventType, output.F());
			}
			else if (eventType == 2)
			{
				JoP output = new JoP();
				writeEndTag(endName, output);
				Wd(eventType, output.F());
			}
			else if (eventType == 5)
			{
				JoP instruction = new JoP();
				instruction.M(normalizeProcessingInstruction(text));
				// XML declarations and instructions that normalize to nothing are not written.
				if (instruction.contains("xml version"))
				{
					return;
				}
				if (instruction.L() == 0)
				{
					return;
				}
				Wd(eventType, instruction.F());
			}
			else if (eventType == 3)
			{
				if (mCanonicalMode == 1 || mCanonicalMode == 3 || mCanonicalMode == 5)
				{
					Wd(eventType, text);
				}
			}
			else if (eventType == 0)
			{
				Wd(eventType, normalizeText(text));
			}
			else if (eventType == 6)
			{
				Wd(eventType, formatCData(kind, value, text));
			}
			else if (eventType == 4)
			{
				if (mPreserveWhitespace)
				{
					Wd(eventType, normalizeText(text));
				}
			}
		}

		protected internal override void eh()
		{
			if (isExclusive())
			{
				if (mPass == 0)
				{
					// The first pass has ended. The pass and index reset before IO and E run, so
					// the next run of cs writes output.
					mPass = 1;
					mElementIndex = 0;
					IO();
					E();
				}
				else
				{
					// The second pass has ended. State is reset so another document starts again
					// at pass 0.
					mPass = 0;
					mElementIndex = 0;
					namespaceScopes.Clear();
					base.eh();
				}
			}
			else
			{
				base.eh();
			}
		}

		protected internal override async Task eZ()
		{
			if (isExclusive())
			{
				if (mPass == 0)
				{
					mPass = 1;
					mElementIndex = 0;
					IO();
					await C();
				}
				else
				{
					mPass = 0;
					mElementIndex = 0;
					namespaceScopes.Clear();
					await base.eZ();
				}
			}
			else
			{
				await base.eZ();
			}
		}

		protected internal override void Wd(int eventType, string text)
		{
			// Instructions and comments outside every element go on their own line. A newline is
			// written before them after earlier output, and the next non-empty output then starts
			// on a new line, as in "<?pi?>\n<root>".
			if ((eventType == 5 || eventType == 3) && a() == 0)
			{
				if (mHasOutput)
				{
					fr("\n");
				}
				fr(text);
				mNeedNewLine = true;
			}
			else
			{
				if (mNeedNewLine && ((JY)this).B(text) > 0)
				{
					fr("\n");
					mNeedNewLine = false;
				}
				fr(text);
			}
			if (!mHasOutput && ((JY)this).B(text) > 0)
			{
				mHasOutput = true;
			}
		}
	}
}
