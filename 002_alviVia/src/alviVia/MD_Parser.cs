namespace alviVia {
	using System.Threading.Tasks;

	internal class MD_Parser : MD_Lexer {
		private int mSkipToTextLevels;
		private ObjectList xmlLevels = new ObjectList();
		private ObjectList skipToAfterText2 = new ObjectList();
		private TextBuffer mSkipToAfterText = new TextBuffer();

		public MD_Parser(object lexerCallback, object parserCallback) : base(lexerCallback, parserCallback) {
			try {
				Init();
			}
			catch (IPWorksEDIException) {
			}
		}

		public string getSkipToAfterText() {
			return mSkipToAfterText.Get();
		}

		public void setSkipToAfterText(string s) {
			StringList tokens = new StringList();
			tokenize(s, ",", tokens);
			skipToAfterText2.Clear();
			for (int i = 0; i < tokens.count(); i++) {
				MD_SkipToAfterText item = new MD_SkipToAfterText();
				item.setText(tokens.getItem(i));
				skipToAfterText2.Add(item);
			}
		}

		public void setSkipToTextLevels(int skipToTextLevels) {
			mSkipToTextLevels = skipToTextLevels;
		}

		public int getXmlLevelCount() {
			return xmlLevels.Count;
		}

		public string getAttributeValue(string name) {
			tempBuffer.Clear();
			if (xmlLevels.Count > 0) {
				MD_XmlLevelInfo xmlLevel = getXmlLevel();
				xmlLevel.getAttributeValue(name, tempBuffer);
			}
			return tempBuffer.Get();
		}

		public string getNamespaceForPrefix(string prefix, bool includeCurrent) {
			tempBuffer.Clear();
			int start = includeCurrent ? xmlLevels.Count - 1 : xmlLevels.Count - 2;
			for (int i = start; i >= 0; i--) {
				MD_XmlLevelInfo item = (MD_XmlLevelInfo)xmlLevels[i];
				if (item.getNamespace(prefix, tempBuffer)) return tempBuffer.Get();
			}
			return tempBuffer.Get();
		}

		public string getNamespaceForPrefix(string prefix, int fromLevel) {
			tempBuffer.Clear();
			for (int i = fromLevel; i >= 0; i--) {
				MD_XmlLevelInfo item = (MD_XmlLevelInfo)xmlLevels[i];
				if (item.getNamespace(prefix, tempBuffer)) return tempBuffer.Get();
			}
			return tempBuffer.Get();
		}

		public void getInScopePrefixes(StringList prefixes) {
			for (int i = xmlLevels.Count - 2; i >= 0; i--) {
				MD_XmlLevelInfo item = (MD_XmlLevelInfo)xmlLevels[i];
				item.getNamespacePrefixes(prefixes, true);
			}
		}

		public MD_XmlLevelInfo getXmlLevel() {
			if (xmlLevels.Count == 0) return null;
			return (MD_XmlLevelInfo)(ListUtil.lastItem(xmlLevels));
		}

		public MD_XmlLevelInfo getXmlLevel(int index) {
			if (xmlLevels.Count == 0) return null;
			return (MD_XmlLevelInfo)xmlLevels[index];
		}

		public bool matchesName(string qualifiedName, string localName, string namespaceUri) {
			TextBuffer nsAttribute = new TextBuffer();
			TextBuffer local = new TextBuffer();
			TextBuffer prefix = new TextBuffer();
			splitQName(qualifiedName, prefix, local);
			if (prefix.getLength() > 0) {
				nsAttribute.Assign("");
				nsAttribute.append(prefix.Get());
			} else {
				nsAttribute.Assign("");
			}
			return local.eq(localName) && textEquals(getNamespaceForPrefix(nsAttribute.Get(), true), namespaceUri);
		}

		public override async Task InitAsync() {
			await base.InitAsync();
			mSkipToTextLevels = 0;
		}

		public override void Init() {
			base.Init();
			mSkipToTextLevels = 0;
		}

		private void nameValuesToStrings(StringList names, StringList values) {
			for (int c = elementNames.Count, i = 0; i < c; i++) {
				TextBuffer temp = new TextBuffer();
				MD_Name nameInfo = (MD_Name)elementNames[i];

				string namePrefix = nameInfo.getPrefix();
				string nameValue = nameInfo.getValue();
				string nameValue2 = nameInfo.getValue2();

				temp.Assign(namePrefix);
				if (temp.getLength() > 0) {
					temp.append(":");
				}
				temp.append(nameValue);
				names.add(temp.Get());
				values.add(nameValue2);
			}
		}

		private void setLevelData(MD_XmlLevelInfo xmlLevel, string name) {
			StringList names = new StringList();
			StringList values = new StringList();
			xmlLevel.setName(name);
			nameValuesToStrings(names, values);
			for (int i = 0; i < names.count(); i++) {
				string itemName = names.getItem(i);
				string value = values.getItem(i);
				if (strStartsWith(itemName, "")) {
					xmlLevel.setNamespace(itemName, value);
				} else {
					xmlLevel.setAttribute(itemName, value);
				}
			}
		}

		private bool applySkipFilters(MD_XmlLevelInfo xmlLevel) {
			for (int i = 0; i < skipToAfterText2.Count; i++) {
				MD_XmlLevelInfo parent = xmlLevels.Count < 2 ? null : (MD_XmlLevelInfo)xmlLevels[xmlLevels.Count - 2];
				MD_SkipToAfterText item = (MD_SkipToAfterText)skipToAfterText2[i];
				item.process(parent, xmlLevel);
			}
			if (mSkipToAfterText.getLength() > 0) {
				return false;
			}
			for (int i = 0; i < skipToAfterText2.Count; i++) {
				MD_SkipToAfterText skipToText = (MD_SkipToAfterText)skipToAfterText2[i];
				if (skipToText.isMatch(xmlLevel)) {
					mSkipToAfterText.Assign(skipToText.getText());
					return true;
				}
			}
			return false;
		}

		private bool isSkipped() {
			if (skipToAfterText2.Count > 0) {
				switch (mSkipToTextLevels) {
					case 2:
						return false;
					case 1:
						return mSkipToAfterText.getLength() > 0;
					case 0:
						return mSkipToAfterText.getLength() == 0;
				}
			}
			return false;
		}

		protected internal override void onParserEvent(int eventType, string text, string kind, string value, string endName) {
			if (eventType == 1) {
				MD_XmlLevelInfo newLevel = new MD_XmlLevelInfo();
				xmlLevels.Add(newLevel);
				MD_XmlLevelInfo xmlLevel = getXmlLevel();
				setLevelData(xmlLevel, value);
				if (applySkipFilters(xmlLevel)) {
					xmlLevel.setFilterRoot(true);
				}
				if (!isSkipped()) {
					onFilteredEvent(eventType, text, kind, value, endName);
				}
			} else if (eventType == 2) {
				if (!isSkipped()) {
					onFilteredEvent(eventType, text, kind, value, endName);
				}
				MD_XmlLevelInfo xmlLevel = getXmlLevel();
				if (xmlLevel.isFilterRoot()) {
					mSkipToAfterText.Clear();
				}
				xmlLevels.RemoveAt(xmlLevels.Count - 1);
			} else {
				if (!isSkipped()) {
					onFilteredEvent(eventType, text, kind, value, endName);
				}
			}
		}
	}
}
