/*
 * Tracks the open XML elements on a stack of Jxr levels and decides which parser events are passed
 * on to cs. Z receives every event. Type 1 pushes a level and fills it from the pending names in
 * gjo. Type 2 forwards the event and then pops the level. Any other type is only forwarded. Skip
 * filters are JLe objects that w builds from a comma-separated list. applySkipFilters shows them
 * each new level, and once one matches, its n() text is kept in mSkipToAfterText until the level
 * it marked closes. isSkipped combines that state with the mode set by g.
 */
namespace alviVia {
	using System.Threading.Tasks;

	internal class AsyncXmlFilterProcessor : JLM {
		/// <summary>
		/// Skip mode read by isSkipped, expected to be 0, 1 or 2. IT and Im set it back to 0 after
		/// their base calls.
		/// </summary>
		private int mSkipToTextLevels;
		private Joi xmlLevels = new Joi();
		private Joi skipToAfterText2 = new Joi();
		private JoP mSkipToAfterText = new JoP();

		/// <summary>
		/// If the first IT call throws a Jqo, the exception is swallowed and construction still
		/// succeeds.
		/// </summary>
		public AsyncXmlFilterProcessor(object lexerCallback, object parserCallback) : base(lexerCallback, parserCallback) {
			try {
				IT();
			}
			catch (Jqo) {
			}
		}

		public string M() {
			return mSkipToAfterText.F();
		}

		public void w(string s) {
			Joe tokens = new Joe();
			// Each comma-separated token becomes one JLe. Filters from an earlier call are
			// discarded first.
			S(s, ",", tokens);
			skipToAfterText2.Clear();
			for (int i = 0; i < tokens.t(); i++) {
				JLe item = new JLe();
				item.M(tokens.mQ(i));
				skipToAfterText2.Add(item);
			}
		}

		public void g(int skipToTextLevels) {
			mSkipToTextLevels = skipToTextLevels;
		}

		public int a() {
			return xmlLevels.Count;
		}

		public string getAttributeValue(string name) {
			c.H();
			if (xmlLevels.Count > 0) {
				Jxr xmlLevel = S();
				xmlLevel.getAttributeValue(name, c);
			}
			return c.F();
		}

		public string getNamespaceForPrefix(string prefix, bool includeCurrent) {
			c.H();
			// With includeCurrent false the search starts at the parent level, so a declaration on
			// the top level is ignored. With too few levels the loop never runs, and c's value
			// after H is returned.
			int start = includeCurrent ? xmlLevels.Count - 1 : xmlLevels.Count - 2;
			for (int i = start; i >= 0; i--) {
				Jxr item = (Jxr)xmlLevels[i];
				if (item.getNamespace(prefix, c)) return c.F();
			}
			return c.F();
		}

		public string getNamespaceForPrefix(string prefix, int fromLevel) {
			c.H();
			// fromLevel must be a valid stack index. The search runs from that level toward the
			// root and stops at the first level that declares the prefix.
			for (int i = fromLevel; i >= 0; i--) {
				Jxr item = (Jxr)xmlLevels[i];
				if (item.getNamespace(prefix, c)) return c.F();
			}
			return c.F();
		}

		public void getInScopePrefixes(Joe prefixes) {
			// Starts at the parent level, so prefixes declared only on the top level are not
			// collected.
			for (int i = xmlLevels.Count - 2; i >= 0; i--) {
				Jxr item = (Jxr)xmlLevels[i];
				item.getNamespacePrefixes(prefixes, true);
			}
		}

		public Jxr S() {
			if (xmlLevels.Count == 0) return null;
			return (Jxr)(Joq.M(xmlLevels));
		}

		public Jxr getXmlLevel(int index) {
			if (xmlLevels.Count == 0) return null;
			return (Jxr)xmlLevels[index];
		}

		public bool S(string qualifiedName, string localName, string namespaceUri) {
			JoP nsAttribute = new JoP();
			JoP local = new JoP();
			JoP prefix = new JoP();
			// For "a:b" the declaration resolved is "xmlns:a". An unprefixed name resolves through
			// "xmlns".
			n(qualifiedName, prefix, local);
			if (prefix.L() > 0) {
				nsAttribute.M("xmlns:");
				nsAttribute.j(prefix.F());
			} else {
				nsAttribute.M("xmlns");
			}
			return local.z(localName) && L(getNamespaceForPrefix(nsAttribute.F(), true), namespaceUri);
		}

		public override async Task Im() {
			await base.Im();
			mSkipToTextLevels = 0;
		}

		public override void IT() {
			base.IT();
			mSkipToTextLevels = 0;
		}

		private void nameValuesToStrings(Joe names, Joe values) {
			// The loop bound is a local c that hides the field c. Names and values are added in
			// pairs, so their indexes stay aligned.
			for (int c = gjo.Count, i = 0; i < c; i++) {
				JoP temp = new JoP();
				qv nameInfo = (qv)gjo[i];

				string namePrefix = nameInfo.getPrefix();
				string nameValue = nameInfo.j();
				string nameValue2 = nameInfo.n();

				temp.M(namePrefix);
				if (temp.L() > 0) {
					temp.j(":");
				}
				temp.j(nameValue);
				names.mI(temp.F());
				values.mI(nameValue2);
			}
		}

		private void setLevelData(Jxr xmlLevel, string name) {
			Joe names = new Joe();
			Joe values = new Joe();
			xmlLevel.setName(name);
			nameValuesToStrings(names, values);
			for (int i = 0; i < names.t(); i++) {
				string itemName = names.mQ(i);
				string value = values.mQ(i);
				if (fI(itemName, "xmlns")) {
					xmlLevel.setNamespace(itemName, value);
				} else {
					xmlLevel.setAttribute(itemName, value);
				}
			}
		}

		private bool applySkipFilters(Jxr xmlLevel) {
			for (int i = 0; i < skipToAfterText2.Count; i++) {
				// Every filter sees each new level together with its parent before any match is
				// checked. The parent is null when the new level is the only one.
				Jxr parent = xmlLevels.Count < 2 ? null : (Jxr)xmlLevels[xmlLevels.Count - 2];
				JLe item = (JLe)skipToAfterText2[i];
				item.E(parent, xmlLevel);
			}
			// While a match is active no filter can start another one, so matches never nest.
			if (mSkipToAfterText.L() > 0) {
				return false;
			}
			for (int i = 0; i < skipToAfterText2.Count; i++) {
				JLe skipToText = (JLe)skipToAfterText2[i];
				if (skipToText.w(xmlLevel)) {
					mSkipToAfterText.M(skipToText.n());
					return true;
				}
			}
			return false;
		}

		private bool isSkipped() {
			// With no filters nothing is skipped. Mode 2 passes everything. Mode 1 drops events
			// while a match is active. Mode 0 drops them until a match starts. Any other value
			// passes everything.
			if (skipToAfterText2.Count > 0) {
				switch (mSkipToTextLevels) {
					case 2:
						return false;
					case 1:
						return mSkipToAfterText.L() > 0;
					case 0:
						return mSkipToAfterText.L() == 0;
				}
			}
			return false;
		}

		protected internal override void Z(int eventType, string text, string kind, string value, string endName) {
			if (eventType == 1) {
				Jxr newLevel = new Jxr();
				xmlLevels.Add(newLevel);
				Jxr xmlLevel = S();
				// The filters run only after the level is named and filled, because they inspect
				// its data.
				setLevelData(xmlLevel, value);
				if (applySkipFilters(xmlLevel)) {
					xmlLevel.setFilterRoot(true);
				}
				if (!isSkipped()) {
					cs(eventType, text, kind, value, endName);
				}
			} else if (eventType == 2) {
				// cs runs before the pop so the closing element's level is still on top while it
				// is handled.
				if (!isSkipped()) {
					cs(eventType, text, kind, value, endName);
				}
				Jxr xmlLevel = S();
				// Closing the level that a match marked with setFilterRoot calls H on
				// mSkipToAfterText, which lets a new match start.
				if (xmlLevel.g()) {
					mSkipToAfterText.H();
				}
				xmlLevels.RemoveAt(xmlLevels.Count - 1);
			} else {
				if (!isSkipped()) {
					cs(eventType, text, kind, value, endName);
				}
			}
		}
	}
}
