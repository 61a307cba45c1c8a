namespace alviVia {
	using System.Threading.Tasks;

	internal sealed class MD_SimpleParser : MD_Parser
	{
		private int mCanonicalMode;
		private bool mNeedNewLine;
		private bool mHasOutput;
		private bool mPreserveWhitespace;
		private bool mNormalizeLineBreaks;
		private bool mPreserveCData;
		private int mPass;
		private int mElementIndex;
		private StringList inclusivePrefixes = new StringList();
		private ObjectList namespaceScopes = new ObjectList();

		public MD_SimpleParser(object lexerCallback, object parserCallback) : base(lexerCallback, parserCallback)
		{
			reset();
		}

		public void setCanonicalMode(int mode)
		{
			mCanonicalMode = mode;
			setBufferInput(isExclusive());
		}

		public void setSkipText(string text)
		{
			setSkipToAfterText(text);
		}

		public void setInclusivePrefixes(string prefixes)
		{
			inclusivePrefixes.clear();
			if (prefixes == null || strLength(prefixes) == 0)
			{
				return;
			}
			tokenize(prefixes, " ", inclusivePrefixes);
		}

		public void setPreserveWhitespace(bool value)
		{
			mPreserveWhitespace = value;
		}

		public void setNormalizeLineBreaks(bool value)
		{
			mNormalizeLineBreaks = value;
		}

		public void setPreserveCData(bool value)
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
			mNormalizeLineBreaks = true;
			mPreserveCData = false;
		}

		private string normalizeText(string text)
		{
			TextBuffer normalized = new TextBuffer();
			int length;
			if (mNormalizeLineBreaks)
			{
				length = strLength(text);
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
					normalized.append(ch);
				}
				text = normalized.Get();
			}

			TextBuffer decoded = new TextBuffer();
			decodeXml(text, decoded);
			text = decoded.Get();

			if (getXmlLevelCount() == 0)
			{
				length = strLength(text);
				int start = 0;
				for (; start < length; start++)
				{
					if (!isWhitespace(text[start]))
					{
						break;
					}
				}
				if (start < length)
				{
					text = StringUtil.substringFrom(text, start);
				}
				else
				{
					return "";
				}
			}

			TextBuffer escaped = new TextBuffer();
			length = strLength(text);
			for (int i = 0; i < length; i++)
			{
				char ch = text[i];
				if (ch == '\r')
				{
					escaped.append("");
				}
				else
				{
					escaped.append(ch);
				}
			}
			tempBuffer.Assign(escaped.Get());
			return tempBuffer.Get();
		}

		private string normalizeProcessingInstruction(string text)
		{
			TextBuffer result = new TextBuffer();
			int state = 0;
			int length = strLength(text);
			int i = 0;
			while (i < length)
			{
				char ch = text[i];
				switch (state)
				{
					case 0:
						if (ch == '<')
						{
							result.append(ch);
							state = 1;
						}
						break;
					case 1:
						if (ch == '?')
						{
							result.append(ch);
							state = 2;
						}
						break;
					case 2:
						if (isWhitespace(ch))
						{
							break;
						}
						result.append(ch);
						state = ch == '?' ? 6 : 3;
						break;
					case 3:
						if (ch == '\r')
						{
							if (length > i + 1 && text[i + 1] == '\n')
							{
								if (mNormalizeLineBreaks)
								{
									result.append('\n');
								}
								else
								{
									result.append("\r\n");
								}
								i++;
							}
							else
							{
								result.append(mNormalizeLineBreaks ? '\n' : ch);
							}
							state = 4;
						}
						else if (ch == '\n')
						{
							result.append(ch);
							state = 4;
						}
						else if (isWhitespace(ch))
						{
							state = 5;
						}
						else
						{
							result.append(ch);
						}
						break;
					case 4:
						result.append(ch);
						if (ch == '?')
						{
							state = 6;
						}
						break;
					case 5:
						if (isWhitespace(ch))
						{
							break;
						}
						if (ch == '?')
						{
							result.append(ch);
							state = 6;
						}
						else
						{
							result.append(' ');
							result.append(ch);
							state = 3;
						}
						break;
					case 6:
						result.append(ch);
						state = ch == '>' ? 7 : 3;
						break;
					case 7:
						break;
				}
				i++;
			}
			tempBuffer.Assign(result.Get());
			return tempBuffer.Get();
		}

		private string formatCData(string kind, string content, string raw)
		{
			TextBuffer result = new TextBuffer();
			result.Assign(content);
			if (textEquals(kind, "CDATA") && !mPreserveCData)
			{
				result.replace("&", "&amp;");
				result.replace("<", "&lt;");
				result.replace(">", "&gt;");
			}
			else
			{
				result.Assign(raw);
			}
			tempBuffer.Assign(result.Get());
			return tempBuffer.Get();
		}

		private void buildAttributes(StringList nsNames, StringList attributeNames, StringList nsValues, StringList attributeValues)
		{
			TextBuffer temp = new TextBuffer();
			MD_XmlLevelInfo xmlLevel = getXmlLevel();
			xmlLevel.getNamespaceNames(nsNames);
			xmlLevel.getAttributeNames(attributeNames);
			filterNamespaces(nsNames);
			sortNodes(nsNames);
			sortAttributeNodes(attributeNames);
			for (int i = 0; i < nsNames.count(); i++)
			{
				if (textEquals(nsNames.getItem(i), ""))
				{
					nsValues.add("");
				}
				else
				{
					escapeAttributeValue(getNamespaceForPrefix(nsNames.getItem(i), true), temp);
					nsValues.add(temp.Get());
				}
			}
			for (int i = 0; i < attributeNames.count(); i++)
			{
				escapeAttributeValue(getAttributeValue(attributeNames.getItem(i)), temp);
				attributeValues.add(temp.Get());
			}
		}

		private void writeEndTag(string name, TextBuffer output)
		{
			output.append("</");
			output.append(name);
			output.append(">");
		}

		private void sortNodes(StringList nameValues)
		{
			TextBuffer item1Name = new TextBuffer();
			TextBuffer item2Name = new TextBuffer();

			for (int j = 0; j < nameValues.count() - 1; j++)
			{
				for (int i = 0; i < nameValues.count() - j - 1; i++)
				{
					item1Name.Assign(nameValues.getItem(i));
					item2Name.Assign(nameValues.getItem(i + 1));
					if (TextBuffer.compare(item1Name.Get(), item2Name.Get()) > 0)
					{
						nameValues.setItem(i, item2Name.Get());
						nameValues.setItem(i + 1, item1Name.Get());
					}
				}
			}
		}

		private void sortAttributeNodes(StringList nameValues)
		{
			TextBuffer item1Prefix = new TextBuffer();
			TextBuffer item1Local = new TextBuffer();
			TextBuffer item2Prefix = new TextBuffer();
			TextBuffer item2Local = new TextBuffer();
			TextBuffer item1Name = new TextBuffer();
			TextBuffer item2Name = new TextBuffer();

			for (int j = 0; j < nameValues.count() - 1; j++)
			{
				for (int i = 0; i < nameValues.count() - j - 1; i++)
				{
					item1Name.Assign(nameValues.getItem(i));
					item2Name.Assign(nameValues.getItem(i + 1));
					splitQName(item1Name.Get(), item1Prefix, item1Local);
					splitQName(item2Name.Get(), item2Prefix, item2Local);
					if (!(item1Prefix.eq("") || !item2Prefix.eq(""))
						|| item1Prefix.eq("") && item2Prefix.eq("") && TextBuffer.compare(item1Local.Get(), item2Local.Get()) > 0)
					{
						nameValues.setItem(i, item2Name.Get());
						nameValues.setItem(i + 1, item1Name.Get());
					}
					if (!item1Prefix.eq("") && !item2Prefix.eq(""))
					{
						item1Prefix.Assign(getNamespaceForPrefix(concat("xmlns:", item1Prefix.Get()), true));
						item2Prefix.Assign(getNamespaceForPrefix(concat("xmlns:", item2Prefix.Get()), true));
						if (TextBuffer.compare(item1Prefix.Get(), item2Prefix.Get()) > 0
							|| TextBuffer.compare(item1Prefix.Get(), item2Prefix.Get()) == 0 && TextBuffer.compare(item1Local.Get(), item2Local.Get()) > 0)
						{
							nameValues.setItem(i, item2Name.Get());
							nameValues.setItem(i + 1, item1Name.Get());
						}
					}
				}
			}
		}

		private void escapeAttributeValue(string value, TextBuffer result)
		{
			TextBuffer temp = new TextBuffer();
			TextBuffer decoded = new TextBuffer();
			result.Clear();
			temp.Assign(value);
			decodeXml(temp.Get(), decoded);
			value = decoded.Get();

			for (int length = strLength(value), i = 0; i < length; i++)
			{
				char ch = value[i];
				if (ch == '"')
				{
					result.append("&quot;");
				}
				else if (isControlCode(ch))
				{
					addEscapedChar(result, ch);
				}
				else
				{
					result.append(ch);
				}
			}
		}

		private void filterNamespaces(StringList names)
		{
			MD_XmlLevelInfo xmlLevel = getXmlLevel();
			if (isExclusive())
			{
				MD_NamespaceScope scope = findScope(mElementIndex);
				if (scope == null)
				{
					names.clear();
				}
				else
				{
					scope.getPrefixes(names);
				}
				if (inclusivePrefixes.count() > 0)
				{
					TextBuffer nsValue = new TextBuffer();
					TextBuffer nsName = new TextBuffer();
					StringList inScope = new StringList();
					getInScopePrefixes(inScope);
					StringList used = new StringList();
					for (int i = 0; i < inclusivePrefixes.count(); i++)
					{
						nsName.Assign("");
						nsName.append(inclusivePrefixes.getItem(i));
						nsValue.Clear();
						if (nsName.eq("xmlns:#default"))
						{
							nsName.Assign("");
						}
						xmlLevel.getNamespace(nsName.Get(), nsValue);
						if (!(nsValue.getLength() > 0))
						{
							int index = inScope.indexOf(nsName.Get());
							if (index != -1)
							{
								nsValue.Assign(getNamespaceForPrefix(nsName.Get(), false));
							}
						}
						if (nsValue.getLength() > 0)
						{
							if (names.indexOf(nsName.Get()) < 0)
							{
								names.add(nsName.Get());
							}
							used.addInt(i);
							if (isExclusive())
							{
								scope.addPrefix(nsName.Get());
								removeRenderedPrefix(nsName.Get(), nsValue.Get());
							}
						}
					}
					if (used.count() > 0)
					{
						StringList remaining = new StringList();
						for (int i = 0; i < inclusivePrefixes.count(); i++)
						{
							bool found = false;
							for (int j = 0; j < used.count(); j++)
							{
								if (used.getInt(j) == i)
								{
									found = true;
									break;
								}
							}
							if (!found)
							{
								remaining.add(inclusivePrefixes.getItem(i));
							}
						}
						inclusivePrefixes.clear();
						for (int i = 0; i < remaining.count(); i++)
						{
							inclusivePrefixes.add(remaining.getItem(i));
						}
					}
				}
			}
			else
			{
				if (xmlLevel.isFilterRoot())
				{
					StringList inScope = new StringList();
					getInScopePrefixes(inScope);
					for (int i = 0; i < inScope.count(); i++)
					{
						string prefix = inScope.getItem(i);
						TextBuffer current = new TextBuffer();
						if (!xmlLevel.getNamespace(prefix, current))
						{
							xmlLevel.setNamespace(prefix, getNamespaceForPrefix(prefix, false));
							names.add(prefix);
						}
					}
				}
				TextBuffer value = new TextBuffer();
				for (int i = 0; i < names.count(); i++)
				{
					string name = names.getItem(i);
					if (!xmlLevel.getNamespace(name, value) || isNamespaceRedundant(name, value.Get()))
					{
						names.setItem(i, "");
					}
				}
			}
		}

		private int decodeEntity(string text, int index, TextBuffer result)
		{
			if (index + 5 < strLength(text) && strEq(substring(text, index, index + 6), "&apos;"))
			{
				result.Assign("'");
				return index + 6;
			}
			else if (index + 5 < strLength(text) && strEq(substring(text, index, index + 6), "&quot;"))
			{
				result.Assign("\"");
				return index + 6;
			}
			else if (!(index + 3 < strLength(text)))
			{
				return -1;
			}
			else if (strEq(substring(text, index, index + 3), "&#x"))
			{
				int end = indexOf(text, ";", index + 3);
				if (end < 0)
				{
					return -1;
				}
				int code = 0;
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
				result.Clear();
				result.append((char)code);
				return end + 1;
			}
			else if (strEq(substring(text, index, index + 2), "&#"))
			{
				int end = indexOf(text, ";", index + 2);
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
				if (code > 65535)
				{
					return -1;
				}
				result.Clear();
				result.append((char)code);
				return end + 1;
			}
			return -1;
		}

		private void decodeXml(string text, TextBuffer result)
		{
			TextBuffer entity = new TextBuffer();
			while (true)
			{
				int pos = indexOf(text, "&", 0);
				if (pos < 0)
				{
					result.append(text);
					return;
				}
				result.append(substring(text, 0, pos));
				int next = decodeEntity(text, pos, entity);
				if (next < 0)
				{
					result.append("&");
					text = strFrom(text, pos + 1);
				}
				else
				{
					result.append(entity.Get());
					text = strFrom(text, next);
				}
			}
		}

		private void addEscapedChar(TextBuffer output, char ch)
		{
			output.append("&#x");
			StringList digits = new StringList();
			string[] hexDigits = new string[] { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "A", "B", "C", "D", "E", "F" };
			int code = ch & 255;
			while (code > 0)
			{
				int digit = code % 16;
				code /= 16;
				digits.add(hexDigits[digit]);
			}
			for (int i = digits.count() - 1; i >= 0; i--)
			{
				output.append(digits.getItem(i));
			}
			output.append(";");
		}

		private void writeStartTag(string name, StringList nsNames, StringList attributeNames, StringList nsValues, StringList attributeValues, TextBuffer output)
		{
			output.append("<");
			output.append(name);
			for (int i = 0; i < nsNames.count(); i++)
			{
				if (strEq(nsNames.getItem(i), ""))
				{
					continue;
				}
				output.append(" ");
				output.append(nsNames.getItem(i));
				output.append("=\"");
				output.append(nsValues.getItem(i));
				output.append("\"");
			}
			for (int i = 0; i < attributeNames.count(); i++)
			{
				output.append(" ");
				output.append(attributeNames.getItem(i));
				output.append("=\"");
				output.append(attributeValues.getItem(i));
				output.append("\"");
			}
			output.append(">");
		}

		private bool isControlCode(char ch)
		{
			int code = ch & 255;
			return code == 127 || code >= 0 && code <= 31;
		}

		private bool isNamespaceRedundant(string prefix, string value)
		{
			MD_XmlLevelInfo xmlLevel = getXmlLevel();
			if (xmlLevel.isFilterRoot())
			{
				return false;
			}
			TextBuffer parentValue = new TextBuffer();
			int start = getXmlLevelCount() - 2;
			bool reachedRoot = false;
			for (int i = start; i >= 0; i--)
			{
				if (reachedRoot)
				{
					break;
				}
				MD_XmlLevelInfo item = getXmlLevel(i);
				if (item.isFilterRoot())
				{
					reachedRoot = true;
				}
				if (item.getNamespace(prefix, parentValue))
				{
					return parentValue.eq(value);
				}
			}
			return strLength(value) == 0;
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
					TextBuffer current = new TextBuffer();
					scope.getNamespace(prefix, current);
					if (current.getLength() <= 0 || current.eq(value))
					{
						scope.removePrefix(prefix);
					}
				}
			}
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
				if ((object)scope == (object)target)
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
				StringList usedPrefixes = new StringList();
				MD_NamespaceScope newScope = new MD_NamespaceScope();
				namespaceScopes.Add(newScope);
				MD_NamespaceScope scope = (MD_NamespaceScope)ListUtil.lastItem(namespaceScopes);
				MD_XmlLevelInfo xmlLevel = getXmlLevel();
				xmlLevel.setId(mElementIndex);
				scope.setId(mElementIndex);
				getUsedPrefixes(xmlLevel, usedPrefixes);
				for (int i = 0; i < usedPrefixes.count(); i++)
				{
					if (!isPrefixRendered(usedPrefixes.getItem(i)))
					{
						scope.addPrefix(usedPrefixes.getItem(i));
					}
				}
				if (inclusivePrefixes.count() > 0)
				{
					StringList nsNames = new StringList();
					xmlLevel.getNamespaceNames(nsNames);
					for (int i = 0; i < nsNames.count(); i++)
					{
						TextBuffer prefix = new TextBuffer();
						prefix.Assign(nsNames.getItem(i));
						if (prefix.startsWith(""))
						{
							prefix.Assign(strFrom(prefix.Get(), 5));
							if (prefix.startsWith(":"))
							{
								prefix.Assign(strFrom(prefix.Get(), 1));
							}
						}
						if (inclusivePrefixes.indexOf(prefix.Get()) != -1)
						{
							scope.addPrefix(nsNames.getItem(i));
						}
					}
				}
				scope.setLevel(xmlLevel);
			}
			else if (eventType == 2)
			{
				MD_XmlLevelInfo xmlLevel = getXmlLevel();
				MD_NamespaceScope scope = findScope(xmlLevel.getId());
				if (scope.count() == 0)
				{
					removeScope(scope);
				}
			}
		}

		private void getUsedPrefixes(MD_XmlLevelInfo xmlLevel, StringList prefixes)
		{
			TextBuffer name = new TextBuffer();
			TextBuffer prefix = new TextBuffer();
			StringList attributeNames = new StringList();
			prefixes.clear();
			int colon = -1;
			xmlLevel.getAttributeNames(attributeNames);
			for (int i = 0; i < attributeNames.count(); i++)
			{
				prefix.Assign("");
				name.Assign(attributeNames.getItem(i));
				colon = name.indexOf(":");
				if (colon > 0)
				{
					name.keepRange(0, colon);
					prefix.append(":");
					prefix.append(name.Get());
					if (prefixes.indexOf(prefix.Get()) < 0)
					{
						prefixes.add(prefix.Get());
					}
				}
			}
			prefix.Assign("");
			name.Assign(xmlLevel.getName());
			colon = name.indexOf(":");
			if (colon > 0)
			{
				name.keepRange(0, colon);
				prefix.append(":");
				prefix.append(name.Get());
			}
			if (prefixes.indexOf(prefix.Get()) < 0)
			{
				prefixes.add(prefix.Get());
			}
		}

		private bool isPrefixRendered(string prefix)
		{
			for (int i = getXmlLevelCount() - 2; i >= 0; i--)
			{
				MD_XmlLevelInfo item = getXmlLevel(i);
				MD_NamespaceScope scope = findScope(item.getId());
				if (scope != null)
				{
					if (scope.containsPrefix(prefix))
					{
						TextBuffer rendered = new TextBuffer();
						rendered.Assign(getNamespaceForPrefix(prefix, i));
						return rendered.eq(getNamespaceForPrefix(prefix, true));
					}
				}
			}
			return textEquals("", getNamespaceForPrefix(prefix, true));
		}

		protected internal override void onFilteredEvent(int eventType, string text, string kind, string value, string endName)
		{
			if (eventType == 1)
			{
				mElementIndex++;
			}
			if (isExclusive() && mPass == 0)
			{
				collectNamespaces(eventType);
			}
			else if (eventType == 1)
			{
				StringList nsNames = new StringList();
				StringList attributeNames = new StringList();
				StringList nsValues = new StringList();
				StringList attributeValues = new StringList();
				TextBuffer output = new TextBuffer();
				buildAttributes(nsNames, attributeNames, nsValues, attributeValues);
				writeStartTag(value, nsNames, attributeNames, nsValues, attributeValues, output);
				writeEvent(eventType, output.Get());
			}
			else if (eventType == 2)
			{
				TextBuffer output = new TextBuffer();
				writeEndTag(endName, output);
				writeEvent(eventType, output.Get());
			}
			else if (eventType == 5)
			{
				TextBuffer instruction = new TextBuffer();
				instruction.Assign(normalizeProcessingInstruction(text));
				if (instruction.contains("xml version"))
				{
					return;
				}
				if (instruction.getLength() == 0)
				{
					return;
				}
				writeEvent(eventType, instruction.Get());
			}
			else if (eventType == 3)
			{
				if (mCanonicalMode == 1 || mCanonicalMode == 3 || mCanonicalMode == 5)
				{
					writeEvent(eventType, text);
				}
			}
			else if (eventType == 0)
			{
				writeEvent(eventType, normalizeText(text));
			}
			else if (eventType == 6)
			{
				writeEvent(eventType, formatCData(kind, value, text));
			}
			else if (eventType == 4)
			{
				if (mPreserveWhitespace)
				{
					writeEvent(eventType, normalizeText(text));
				}
			}
		}

		protected internal override void onEndDocument()
		{
			if (isExclusive())
			{
				if (mPass == 0)
				{
					mPass = 1;
					mElementIndex = 0;
					rewind();
					reparse();
				}
				else
				{
					mPass = 0;
					mElementIndex = 0;
					namespaceScopes.Clear();
					base.onEndDocument();
				}
			}
			else
			{
				base.onEndDocument();
			}
		}

		protected internal override async Task onEndDocumentAsync()
		{
			if (isExclusive())
			{
				if (mPass == 0)
				{
					mPass = 1;
					mElementIndex = 0;
					rewind();
					await reparseAsync();
				}
				else
				{
					mPass = 0;
					mElementIndex = 0;
					namespaceScopes.Clear();
					await base.onEndDocumentAsync();
				}
			}
			else
			{
				await base.onEndDocumentAsync();
			}
		}

		protected internal override void writeEvent(int eventType, string text)
		{
			if ((eventType == 5 || eventType == 3) && getXmlLevelCount() == 0)
			{
				if (mHasOutput)
				{
					writeOutput("\n");
				}
				writeOutput(text);
				mNeedNewLine = true;
			}
			else
			{
				if (mNeedNewLine && strLength(text) > 0)
				{
					writeOutput("\n");
					mNeedNewLine = false;
				}
				writeOutput(text);
			}
			if (!mHasOutput && strLength(text) > 0)
			{
				mHasOutput = true;
			}
		}
	}
}
