/*
 * Converts EDI segments to and from a nested, key-named document and hands format-specific work to
 * an inner handler chosen by R(int). On output, Y writes one segment at a time through a CM writer
 * into a StringBuilder. The first-group, first-set and first-segment flags make sure the array
 * keys for groups, sets and segments open only once per parent. On input, R(string) feeds text to
 * a Ct parser that calls back Km, KI and Ke; these drive a ParseNode state machine, which leaves a
 * finished JBe in currentNode.result for R to take. The key names used by both directions come
 * from the public string fields, so reading and writing only agree while the same names are in
 * effect.
 */
namespace alviVia {
	using System;
	using nsoftware.IPWorksEDI;
   internal sealed class Jwa : Jwz, oq {
		/// <summary>
		/// Inner handler that most overrides forward to; it is null until R(int) picks a type, and
		/// o sets it back to null, after which the overrides return "" or the base result.
		/// </summary>
		private Jwz format;
		/// <summary>
		/// Passed to the Jxu constructor when R(int) is called with 0, so it must be set before
		/// that call.
		/// </summary>
		private bool x12Mode;
		private bool x12Option;
		/// <summary>
		/// Becomes true once a parsed delimiters key has been applied through yZ in Ke or Kl.
		/// </summary>
		private bool delimitersRead;
		/// <summary>
		/// Passed to g or P on each element and component before its name is read with k.
		/// </summary>
		private bool altNames;

		public void a(string prefix) {
			if (prefix.Length > 1) prefix = JqY.UO(prefix, 0, 1);
			V = prefix + "meta";
			X = prefix + "type";
			J = prefix + "desc";
			U = prefix + "value";
			jjn = prefix + "name";
			q = prefix + "delimiters";
		}

		/// <summary>
		/// ParseNode compares incoming keys against these fields, so changing them changes what the
		/// reader accepts as well as what Y writes.
		/// </summary>
		public string h = "transactionsets";
		public string g = "functionalgroups";
		public string p = "segments";
		public string V = "meta";
		public string X = "type";
		public string J = "desc";
		public string U = "value";
		public string jjn = "name";
		public string q = "delimiters";
		/// <summary>
		/// Created in eW with this instance as its handler; R(string) depends on eW having run,
		/// which the constructor does through o.
		/// </summary>
		private Ct parser = null;
		/// <summary>
		/// Cleared to null before each parse and set only by FireError, so after R it holds the
		/// last message reported during that parse.
		/// </summary>
		private string lastError = "";
		/// <summary>
		/// These stay true until Y has written the matching array key, and that key is written only
		/// while the flag is still set.
		/// </summary>
		private bool firstGroup = true;
		private bool firstSet = true;
		private bool firstSegment = true;
		private bool includeDescriptions = true;
		/// <summary>
		/// Set when a trailer segment is written as its own keyed entry; while set, the next
		/// structure end in Y skips the writer.ap that would otherwise close the segments array.
		/// </summary>
		private bool trailerOpen = false;
		/// <summary>
		/// The root owns the node pool; currentNode moves down on Km and back up on Ke or Kl.
		/// </summary>
		private ParseNode rootNode = null;
		private ParseNode currentNode = null;

		// constructors
		public Jwa() {
			InitStructureNames();
			// o calls eW, which forces x12Mode to true, and then sets it to false; the next
			// assignment makes it true again, so the order of these lines decides the final
			// values.
			o(false);
			delimitersRead = false;
			x12Mode = true;
			altNames = false;
			// A root that is its own root is the only node with a pool; every child shares it
			// through root.
			rootNode = new ParseNode();
			rootNode.Init(rootNode, this);
			currentNode = rootNode;
		}

		// properties
		public void o(bool mode) {
			// eW runs before the assignments below, so the mode passed in overrides eW's default
			// for x12Mode.
			eI();
			eW();
			format = null;
			x12Mode = mode;
			x12Option = true;
			altNames = false;
		}

		public void w(bool mode) {
			x12Mode = mode;
		}

		public void n(bool option) {
			x12Option = option;
		}

		public override void es(bool value) {
			// The value is forwarded only when it differs from S(), and it is passed on to the
			// inner format so both stay in step.
			if (!(value == this.S())) {
				base.es(value);
				if (format != null) format.es(value);
			}
		}

		public void S(bool value) {
			altNames = value;
		}

		public bool k() {
			return delimitersRead;
		}

		public void Y(int value) {
			// The value is passed on only while the inner format reports Jwy.DS, which is when it
			// is cast to Jwo; in every other case the call does nothing.
			if (format != null && format.eA() == Jwy.DS) {
				Jwo edifact = (Jwo)format;
				edifact.S(value);
			}
		}

		public int P() {
			// Returns 1 whenever there is no inner format or it is not the Jwy.DS kind.
			if (format != null && format.eA() == Jwy.DS) {
				Jwo edifact = (Jwo)format;
				return edifact.Y();
			} else return 1;
		}

		public void B(bool value) {
			includeDescriptions = value;
		}

		// methods
		public override int eA() {
			return Jwy.SUBELEMENT;
		}

		public override void yv(Jwf delimiters) {
			// All five delimiter slots are set to character 0.
			delimiters.a((char)0);
			delimiters.w((char)0);
			delimiters.X((char)0);
			delimiters.R((char)0);
			delimiters.Y((char)0);
		}

		public override string yU(JBe segment) {
			if (format != null) return format.yU(segment); else return "";
		}

		public override string yd(JBe segment) {
			if (format != null) return format.yd(segment); else return "";
		}

		public override string yG(JBe segment) {
			if (format != null) return format.yG(segment); else return "";
		}

		public override string yr(JBe segment) {
			if (format != null) return format.yr(segment); else return "";
		}

		public override string ey() {
			if (format != null) return format.ey(); else return base.ey();
		}

		protected internal override void ec(string value) {
			if (format != null) format.ec(value);
			base.ec(value);
		}

		public override JxN yf(string tag) {
			if (format != null) return format.yf(tag); else return null;
		}

		public override string eb(JBe segment) {
			if (format != null) return format.eb(segment); else return base.eb(segment);
		}

		public override bool ee() {
			return format != null ? format.ee() : base.ee();
		}

		public override Jwz el() {
			return format;
		}

		public override void yx(JBe segment) {
			if (format != null) format.yx(segment);
		}

		/// <summary>
		/// The body does not await, so it runs synchronously and passes no error array, which
		/// discards any parse message.
		/// </summary>
		public override async System.Threading.Tasks.Task<JBe> be(JdP source, string data) 
		{
			return R(data, null);
		}

		public override string eK() {
			return "";
		}

		public override void yJ(JBe segment) {
			// The inner format handles the segment first; i then replaces the tag with j(), so the
			// tag the format set does not survive. The methods below follow the same pattern with
			// their own names.
			if (format != null) format.yJ(segment);
			segment.i(j());
		}

		public override void yp(JBe segment) {
			if (format != null) format.yp(segment);
			segment.i(a());
		}

		public override void cZ(JxS source, string tag, JBe segment) {
			if (format != null) format.cZ(source, tag, segment);
			segment.i(F());
		}

		public override void yh(JBe segment) {}

		public override void ch(JBe header, JBe trailer, int count) {
			if (format != null) format.ch(header, trailer, count);
			trailer.i(cn());
		}

		public override void bs(JBe header, JBe trailer, int count) {
			if (format != null) format.bs(header, trailer, count);
			trailer.i(z());
		}

		public override void cr(JxS source, JBe header, JBe trailer, int count) {
			if (format != null) format.cr(source, header, trailer, count);
			trailer.i(M());
		}

		public override void eW() {
			// The base reset runs first, and a new parser replaces the old one, so a partly read
			// document is dropped.
			base.eW();
			delimitersRead = false;
			x12Mode = true;
			x12Option = true;
			altNames = false;
			firstGroup = true;
			firstSet = true;
			firstSegment = true;
			includeDescriptions = true;
			parser = new Ct(this, new Object());
			parser.L(true);
			parser.M(false);
		}

		public void R(int formatType) {
			// Codes 0, 1, 3, 4, 5 and 7 each build a different handler, and any other code leaves
			// format null. Codes 0 and 1 copy the current S() value into the new handler.
			if (formatType == 0) {
				Jxu defaultFormat = null;
				format = defaultFormat = new Jxu(x12Mode);
				format.es(S());
				defaultFormat.i(false);
				defaultFormat.L(x12Option);
			} else if (formatType == 7) {
				format = new JwY();
			} else if (formatType == 1) {
				format = new Jwo();
				format.es(S());
			} else if (formatType == 3) {
				format = new Jxh();
			} else if (formatType == 4) {
				format = new JxC();
			} else if (formatType == 5) {
				format = new JdM();
			} else format = null;
		}

		public JBe R(string data, string[] errors) {
			JBe result = null;
			lastError = null;
			parser.Ud(data);
			// errors[0] receives lastError, which is null when no error fired during this parse.
			if (errors != null && errors.Length > 0) errors[0] = lastError;
			// The result is taken and cleared so the same segment is not returned by a later call.
			// The method returns null when the data did not complete a segment or a structure end.
			if (currentNode.result != null) {
				result = currentNode.result;
				currentNode.result = null;
			}
			return result;
		}

		public void Y(JBe segment, bool allElements, bool validate, System.Text.StringBuilder output, CM writer) {
			string tag = segment.E();
			JxN info = segment.H();
			// When M or S is true for the tag, it closes a structure. M resets all three flags so
			// the next interchange opens new group, set and segment arrays; S resets only the
			// segment flag.
			if (M(tag) || S(tag)) {
				if (S(tag)) {
					if (!trailerOpen) writer.ap();
					writer.aW();
					firstSegment = true;
				}
				if (M(tag)) {
					if (!trailerOpen) writer.ap();
					writer.aW();
					firstGroup = true;
					firstSet = true;
					firstSegment = true;
				}
				output.Append(writer.X(true));
			} else if (t(tag)) {
				firstSegment = true;
				if (!trailerOpen) writer.ap();
				writer.aW();
				output.Append(writer.X(true));
			} else {
				// When P is true for the tag, an interchange header is written as a meta object
				// holding its type and delimiters; this also clears trailerOpen from any previous
				// interchange.
				if (P(tag)) {
					trailerOpen = false;
					writer.g();
					writer.aa();
					writer.P(V);
					writer.aa();
					writer.a(X, tag, 2);
					WriteDelimiters(writer);
				} else if (j(tag)) {
					if (!firstSegment) writer.ap();
					firstSet = true;
					if (firstGroup) {
						writer.P(g);
						writer.ax();
					}
					firstGroup = false;
					writer.aa();
					writer.P(V);
					writer.aa();
					writer.a(X, tag, 2);
				} else if (D(tag)) {
					firstSegment = true;
					if (firstSet) {
						writer.P(h);
						writer.ax();
					}
					firstSet = false;
					writer.aa();
					writer.P(V);
					writer.aa();
					writer.a(X, tag, 2);
				} else {
					// A trailer tag recognised by the inner format closes the segments array and
					// is written under its own tag as the key, not as an array item.
					if (!IsTrailer(tag)) {
						if (firstSegment) {
							writer.P(p);
							writer.ax();
						}
						firstSegment = false;
						writer.aa();
						writer.a(X, "Segment", 2);
						writer.a(jjn, tag, 2);
					} else {
						trailerOpen = true;
						writer.ap();
						writer.P(tag);
						writer.aa();
						writer.a(X, "Segment", 2);
					}
					if (info != null && includeDescriptions) {
						WriteDescription(info.L(), output, writer);
					}
				}
				// This one-slot array carries the previous element name through WriteElement and
				// WriteComposite, so two neighbouring elements with the same name can be told
				// apart.
				string[] lastName = new string[1];
				// The allElements flag chooses between the two counts, a() and D(); the repetition
				// count below is chosen the same way.
				int elementCount = allElements ? segment.a() : segment.D();
				for (int index = 0; index < elementCount; index++) {
					JeL element = segment.Y(index);
					int repeatCount = allElements ? element.u() : element.n();
					if (element.w()) {
						// A repeated element is written once under its name, and each repetition
						// becomes an unkeyed item with inArray true.
						if (repeatCount > 1) {
							element.g(altNames);
							string compositeName = Jwq.C(element.k());
							writer.P(compositeName);
							writer.ax();
							for (int rep = 0; rep < repeatCount; rep++) {
								WriteComposite(output, element, rep, lastName, allElements, validate, true, writer);
							}
							writer.ap();
						} else {
							WriteComposite(output, element, -1, lastName, allElements, validate, false, writer);
						}
					} else {
						if (repeatCount > 1) {
							element.g(altNames);
							string elementName = Jwq.C(element.k());
							writer.P(elementName);
							writer.ax();
							for (int rep = 0; rep < repeatCount; rep++) {
								WriteElement(output, element, rep, lastName, validate, true, writer);
							}
							writer.ap();
						} else {
							WriteElement(output, element, -1, lastName, validate, false, writer);
						}
					}
				}
				// This closes the segment object, and the buffered text is appended to output.
				writer.aW();
				output.Append(writer.X(true));
			}
		}

		// helper methods
		private void InitStructureNames() {
			// The trailer names here match the tags that ParseNode puts on the trailer segments it
			// builds.
			I = new String[] {"Interchange", "FunctionalGroup", "TransactionSet", "/TransactionSet", "/FunctionalGroup", "/Interchange"};
		}

		private bool IsTrailer(string tag) {
			if (format != null) {
				// Returns true when the inner format treats the tag as any of the three trailer
				// kinds, and false when there is no format.
				return (format.M(tag) || format.S(tag) || format.t(tag));
			} else return false;
		}

		private void WriteDescription(string description, System.Text.StringBuilder output, CM writer) {
			// Null or empty descriptions write nothing.
			if (description == null || !(description.Length > 0)) return;
			writer.a(J, description, 2);
		}

		private void WriteComposite(System.Text.StringBuilder output, JeL composite, int repetition, string[] lastName, bool allElements, bool validate, bool inArray, CM writer) {
			Jwu definition = composite.a();
			System.Text.StringBuilder value = null;
			System.Text.StringBuilder subValue = null;
			composite.g(altNames);
			string name = Jwq.C(composite.k());
			if (!inArray) writer.P(name);
			writer.aa();
			writer.a(X, "Composite", 2);
			// When the name equals the previous element's name, the item is marked with repeat
			// "false", except for repetitions after the first in an array. For example, with A
			// then A, the second A is marked, but A's second repetition is not.
			if (!Jwq.w(lastName[0], name)) {
				lastName[0] = name;
			} else if (repetition == -1 || repetition == 0) {
				writer.a("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions) {
				WriteDescription(definition.V(), output, writer);
			}
			// The repetition is selected only after the name has been read, but before the
			// component counts and values are read.
			if (repetition != -1) {
				composite.t(repetition);
			}
			int count = allElements ? composite.L() : composite.gk();
			for (int index = 0; index < count; index++) {
				Jeg component = composite.o(index);
				component.P(altNames);
				string componentName = Jwq.C(component.k());
				// Unnamed components are named by position; for example, composite "C1" with an
				// unnamed third component gives "C1.3".
				if (!(componentName.Length > 0)) {
					componentName = name + "." + (index + 1).ToString();
				}
				Jwu componentDef = component.D();
				bool isComposite = componentDef != null && componentDef.H();
				writer.P(componentName);
				writer.aa();
				if (componentDef != null && includeDescriptions) {
					WriteDescription(componentDef.V(), output, writer);
				}
				if (isComposite) {
					writer.a(X, "Composite", 2);
				}
				if (!isComposite) {
					value = new System.Text.StringBuilder();
					value.Append(component.a());
					// le runs on the value only when descriptions or validation are on. Either
					// branch writes the value exactly once.
					if (componentDef != null && (includeDescriptions | validate)) {
						string error = ((Jtu)componentDef).le(component.a());
						if (!Jwq.j(error)) {
							writer.a(U, value.ToString(), 2);
							value = null;
						}
					}
				} else {
					value = null;
					// A component whose definition reports H() is written as a nested object, and
					// its unnamed sub-components are named by position the same way.
					for (int subCount = allElements ? component.S() : component.j(), subIndex = 0; subIndex < subCount; subIndex++) {
						Jeg subComponent = component.n(subIndex);
						subComponent.P(altNames);
						string subName = Jwq.C(subComponent.k());
						if (!(subName.Length > 0)) {
							subName = componentName + "." + (subIndex + 1).ToString();
						}
						Jtu subDef = (Jtu)subComponent.D();
						writer.P(subName);
						writer.aa();
						if (subDef != null && includeDescriptions) {
							WriteDescription(((Jwu)subDef).V(), output, writer);
						}
						subValue = new System.Text.StringBuilder();
						subValue.Append(subComponent.a());
						if (subDef != null && (includeDescriptions | validate)) {
							string subError = subDef.le(subComponent.a());
							if (!Jwq.j(subError)) {
								writer.a(U, subValue.ToString(), 2);
								subValue = null;
							}
						}
						if (subValue != null) {
							writer.a(U, subValue.ToString(), 2);
						}
						writer.aW();
					}
				}
				if (value != null) {
					writer.a(U, value.ToString(), 2);
				}
				writer.aW();
			}
			writer.aW();
		}

		private void WriteElement(System.Text.StringBuilder output, JeL element, int repetition, string[] lastName, bool validate, bool inArray, CM writer) {
			// The repetition is selected before the definition, name and value are read, so each
			// of those reflects that repetition.
			if (repetition != -1) element.t(repetition);
			Jtu definition = (Jtu)element.a();
			element.g(altNames);
			string name = Jwq.C(element.k());
			if (!inArray) writer.P(name);
			writer.aa();
			if (!name.Equals(lastName[0])) {
				lastName[0] = name;
			} else if (repetition == -1 || repetition == 0) {
				writer.a("repeat", "false", 2);
			}
			if (definition != null && includeDescriptions) {
				WriteDescription(((Jwu)definition).V(), output, writer);
			}
			System.Text.StringBuilder value = new System.Text.StringBuilder();
			value.Append(element.i());
			if (!(value.Length > 0)) {
				// An empty value is written as null with kind 5 when the definition's C() is true
				// and Y() is positive; otherwise it is written as an empty string.
				if (definition != null && definition.C() && definition.Y() > 0) writer.a(U, null, 5); else writer.a(U, "", 2);
				writer.aW();
			} else {
				if (definition != null && (includeDescriptions | validate) && !definition.H()) {
					Jtu checkDef = definition;
					string error = checkDef.le(element.i());
					if (!Jwq.j(error)) {
						writer.a(U, value.ToString(), 2);
						value = null;
					}
				}
				if (value != null) {
					writer.a(U, value.ToString(), 2);
				}
				writer.aW();
			}
		}

		private void WriteDelimiters(CM writer) {
			Jwf delimiters = i();
			if (delimiters != null && !delimiters.F()) {
				// For the Jwy.BEGIN and Jwy.COMPE format kinds the release character is replaced
				// by a space, and a zero repetition character is also written as a space.
				char release = ((format.eA() == Jwy.BEGIN || format.eA() == Jwy.COMPE) ? ' ' : delimiters.S());
				char repetition = delimiters.C();
				if (repetition == 0) {
					repetition = ' ';
				}
				// The text always has at least five characters; for example, '+' and ':' with
				// release '?' and no repetition give "+:.? ". This is the five characters the
				// delimiters reader needs once "UNA" is put in front.
				string text = delimiters.Y() + "" + delimiters.M() + "." + release + "" + repetition;
				char terminator = delimiters.L();
				if (terminator != 0) {
					text = text + terminator;
				}
				writer.a(q, text, 2);
			}
		}

		public void Km(string name) {
			currentNode = currentNode.Enter(name);
		}

		public void KI(string text) {
			// A literal "null" is stored as an empty string, so it cannot be told apart from an
			// empty value.
			if (text.Equals("null")) currentNode.text = ""; else currentNode.text = text;
		}

		public async System.Threading.Tasks.Task Ky(string text)
		{
			if (text.Equals("null")) currentNode.text = ""; else currentNode.text = text;
		}

		public void Ke(string name) {
			// Exit returns this node to the pool, so only its parent is used afterwards.
			currentNode = currentNode.Exit();
			// Delimiters read under a meta key are held on that meta node until its child closes;
			// they are applied once and then cleared so they are not applied again.
			if (currentNode.delimiters != null) {
				yZ(currentNode.delimiters);
				delimitersRead = true;
				currentNode.delimiters = null;
			}
		}

		public async System.Threading.Tasks.Task Kl(string name)
		{
			currentNode = currentNode.Exit();
			if (currentNode.delimiters != null) {
				yZ(currentNode.delimiters);
				delimitersRead = true;
				currentNode.delimiters = null;
			}
		}

		public void FireError(int code, String message) {
			// Only the message is kept; the code is ignored, and a later error overwrites an
			// earlier one.
			lastError = message;
		}

		public void KN(String text) {
		}

		public void KG() {
		}

		public void Kr() {
			// Reset()
			eW();
		}

		public async System.Threading.Tasks.Task Kx()
		{
			// Reset()
			eW();
		}
	}
	internal sealed class ParseNode {
		/// <summary>
		/// Only the root calls Init, so it alone holds the pool that every descendant reuses.
		/// </summary>
		public void Init(ParseNode root, Jwa owner) {
			this.root = root;
			pool = new Joi();
			this.owner = owner;
		}

		private ParseNode Clear() {
			// The parent, root and owner links are not cleared here; Enter sets them again
			// whenever a pooled node is reused.
			state = 0;
			segment = null;
			element = null;
			subElement = null;
			name = "";
			text = "";
			result = null;
			delimiters = null;
			return this;
		}

		private ParseNode TakeFromPool() {
			// Nodes are reused last in, first out; the method returns null when the pool is empty.
			if (root.pool.Count > 0) {
				int last = root.pool.Count - 1;
				ParseNode node = (ParseNode)root.pool[last];
				root.pool.RemoveAt(last);
				return node;
			} else return null;
		}

		private void ReturnToPool(ParseNode node) {
			root.pool.Add(node.Clear());
		}

		public ParseNode Enter(string key) {
			ParseNode child = TakeFromPool();
			if (child == null) {
				child = new ParseNode();
			}
			child.name = key;
			child.root = root;
			child.parent = this;
			child.owner = owner;
			// The parent's state decides the child's state. A key that is not recognised leaves
			// the child at state 0.
			switch (state) {
				case (0):
					child.state = 1;
					break;
				case (1):
					// Inside the document object, a meta key starts the interchange header
					// segment, and a key the inner format treats as an interchange trailer starts
					// a trailer segment tagged "/Interchange". The last test calls el(), so it
					// needs an inner format.
					if (key.Equals(owner.V)) {
						child.state = 2;
						child.segment = new JBe();
					} else if (key.Equals(owner.g)) {
						child.state = 6;
					} else if (key.Equals(owner.h)) {
						child.state = 11;
					} else if (key.Equals(owner.p)) {
						child.state = 16;
					} else if (owner.el().M(key)) {
						child.state = 28;
						child.segment = new JBe();
						child.segment.i("/Interchange");
					}
					break;
				case (2):
					// Inside a header meta object, every key other than type and delimiters
					// becomes an element named by its key.
					if (key.Equals(owner.X)) child.state = 3; else if (key.Equals(owner.q)) {
						child.state = 4;
					} else {
						child.state = 5;
						child.element = new JeL();
						child.element.j(key);
					}
					break;
				case (10):
				case (15):
				case (5):
				case (20):
					// Inside an element, type makes it a composite and value sets its text; an
					// empty key opens an array item.
					if (key.Equals(owner.X)) child.state = 24; else if (key.Equals(owner.U)) child.state = 23; else if (!key.Equals(owner.J) && key.Equals("")) child.state = 29;
					break;
				case (29):
					if (key.Equals(owner.X)) child.state = 31; else if (key.Equals(owner.U)) child.state = 30; else if (key.Equals(owner.J)) break;
					break;
				case (6):
					if (key.Length == 0) child.state = 7;
					break;
				case (7):
					if (key.Equals(owner.V)) {
						child.state = 8;
						child.segment = new JBe();
					} else if (key.Equals(owner.h)) {
						child.state = 11;
					} else if (owner.el().S(key)) {
						child.state = 28;
						child.segment = new JBe();
						child.segment.i("/FunctionalGroup");
					}
					break;
				case (8):
					if (key.Equals(owner.X)) child.state = 9; else {
						child.state = 10;
						child.element = new JeL();
						child.element.j(key);
					}
					break;
				case (11):
					if (key.Length == 0) child.state = 12;
					break;
				case (12):
					if (key.Equals(owner.V)) {
						child.state = 13;
						child.segment = new JBe();
					} else if (key.Equals(owner.p)) {
						child.state = 16;
					} else if (owner.el().t(key)) {
						child.state = 28;
						child.segment = new JBe();
						child.segment.i("/TransactionSet");
					}
					break;
				case (13):
					if (key.Equals(owner.X)) child.state = 14; else {
						child.state = 15;
						child.element = new JeL();
						child.element.j(key);
					}
					break;
				case (22):
				case (16):
					if (key.Length == 0) {
						child.state = 17;
						child.segment = new JBe();
					}
					break;
				case (28):
				case (17):
					if (key.Equals(owner.X)) {
						child.state = 18;
					} else if (!key.Equals(owner.J)) {
						if (key.Equals(owner.jjn)) {
							child.state = 19;
						} else {
							child.state = 20;
							child.element = new JeL();
						}
					}
					break;
				case (21):
					// The children of a loop object lead to state 22, which accepts segment items
					// the same way a segments array does.
					child.state = 22;
					break;
				case (25):
					if (key.Equals(owner.J)) {
					} else {
						child.subElement = new Jeg();
						child.subElement.g(key);
						child.state = 26;
					}
					break;
				case (26):
					if (key.Equals(owner.U)) child.state = 27;
					break;
			}
			return child;
		}

		public ParseNode Exit() {
			switch (state) {
				case (3):
					MarkStructure("Interchange");
					// The type text becomes the tag of the header segment.
					parent.segment.i(text);
					break;
				case (4):
					string una = "UNA" + text;
					// The text is parsed only when "UNA" plus the text is at least 8 characters
					// long, which means the text has 5 or more.
					if (!(una.Length < 8)) {
						Jwf parsedDelimiters = new Jwf();
						Jwo.t(una, parsedDelimiters);
						parent.delimiters = parsedDelimiters;
					}
					break;
				case (9):
					MarkStructure("FunctionalGroup");
					parent.segment.i(text);
					break;
				case (14):
					MarkStructure("TransactionSet");
					parent.segment.i(text);
					break;
				case (18):
					// A type of "Loop" drops the segment being built and switches the parent to
					// state 21, so its contents are read as nested segments.
					if (text.Equals("Loop")) {
						parent.segment = null;
						parent.state = 21;
					} else MarkStructure("Segment");
					break;
				case (19):
					parent.segment.i(text);
					break;
				case (5):
				case (10):
				case (15):
				case (25):
				case (20):
					// Any element or composite node appends its element to the segment when it
					// closes, and ga is called first when u() is above 1.
					if (element.u() > 1) element.ga();
					parent.segment.z(element);
					break;
				case (23):
					parent.element.F(text);
					break;
				case (27):
					parent.subElement.j(text);
					break;
				case (26):
					parent.element.u(subElement);
					break;
				case (24):
					// Composite fields are recognised only after the type key has closed, so type
					// must come before the component keys.
					MarkStructure("Composite");
					parent.state = 25;
					break;
				case (31):
					MarkStructure("Composite");
					// The grandparent element is switched to state 32, so when it closes it
					// appends its element without the u() check.
					parent.parent.state = 32;
					break;
				case (30):
					parent.parent.element.F(text);
					break;
				case (32):
					parent.segment.z(element);
					break;
				case (29):
					parent.element.gi();
					break;
				case (28):
					// The trailer goes on the grandparent, which is the node the enclosing
					// structure checks, so no bare trailer is built for that structure.
					parent.parent.result = segment;
					break;
				case (12):
					// When the structure had no explicit trailer, a segment holding only the
					// trailer tag is supplied.
					if (parent.result == null) parent.result = EndTransactionSet();
					break;
				case (7):
					if (parent.result == null) parent.result = EndFunctionalGroup();
					break;
				case (1):
					if (parent.result == null) parent.result = EndInterchange();
					break;
				case (2):
				case (8):
				case (13):
				case (17):
					// A finished header or segment becomes the parent's result, where R(string)
					// picks it up.
					parent.result = segment;
					break;
			}
			// The node is cleared and pooled before its parent is returned, so callers must not
			// keep it.
			ReturnToPool(this);
			return parent;
		}

		private void MarkStructure(string structure) {
		}

		private JBe EndTransactionSet() {
			JBe trailer = new JBe();
			trailer.i("/TransactionSet");
			return trailer;
		}

		private JBe EndFunctionalGroup() {
			JBe trailer = new JBe();
			trailer.i("/FunctionalGroup");
			return trailer;
		}

		private JBe EndInterchange() {
			JBe trailer = new JBe();
			trailer.i("/Interchange");
			return trailer;
		}

		private Int32 state = 0;
		private ParseNode parent = null;
		private ParseNode root = null;
		private JBe segment = null;
		private JeL element = null;
		private Jeg subElement = null;
		private Joi pool = null;
		private Jwa owner = null;
		public string name = "";
		public string text = "";
		public JBe result = null;
		public Jwf delimiters = null;
	}
}
