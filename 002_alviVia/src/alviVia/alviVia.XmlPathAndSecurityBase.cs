/*
 * Matches nodes against a slash-separated path while a tree is walked, and provides a base class
 * with XML signature and encryption algorithm tables, string helpers and forwarding to an owner. A
 * JLe parses a path once through M. The walker then calls E(parent, node) as each node is entered,
 * and afterwards w(node) to ask whether that node matches. JLJ records, for one level of the walk,
 * which step is due next and how many children have been seen. JLB maps W3C algorithm URIs to
 * short names and back. It routes log and progress calls to its owner E when one is set.
 */
namespace alviVia {
	/// <summary>
	/// Holds the state for one level of the walk: the node whose children are being counted, the
	/// latest child seen, and the path step those children must satisfy.
	/// </summary>
	sealed class JLJ {
		Jxr startNode;
		Jxr currentNode;
		/// <summary>
		/// Counts every child passed to S since the last reset, and is used for positional steps
		/// that carry no name test.
		/// </summary>
		int visitCount;
		/// <summary>
		/// Counts only children whose name matches nextName, and is used for positional steps that
		/// also test a name.
		/// </summary>
		int matchCount;
		int stepIndex;
		JoP nextName = new JoP();

		/// <exclude/>
		public JLJ() {
			E();
		}

		/// <exclude/>
		public void E() {
			nextName.H();
			this.visitCount = 0;
			matchCount = 0;
			// A value of -1 means no step has been assigned yet; JLe sets the real index through n
			// before the state is used.
			stepIndex = -1;
			startNode = null;
			currentNode = null;
		}

		/// <exclude/>
		public int P() {
			return stepIndex;
		}

		/// <exclude/>
		public Jxr j() {
			return startNode;
		}

		/// <exclude/>
		public Jxr D() {
			return currentNode;
		}

		/// <exclude/>
		public void n(int index) {
			stepIndex = index;
		}

		/// <exclude/>
		public void i(Jxr node) {
			startNode = node;
		}

		/// <exclude/>
		public void E(string name) {
			nextName.M(name);
		}

		/// <exclude/>
		public void S(Jxr node) {
			// The child becomes the candidate that B later checks. Both counters rise before any
			// check, so a positional test sees the 1-based position of this child.
			currentNode = node;
			this.visitCount++;
			if (nextName.L() > 0 && NameMatches(node, nextName.F())) {
				matchCount++;
			}
		}

		/// <exclude/>
		public bool B(Jxr node, JLP step) {
			// A step can only be checked against the child S saw last; any other node fails at
			// once, which is why E(parent, node) must run before w(node).
			if (!object.ReferenceEquals(currentNode, node))
				return false;
			else {
				if (step.u()) {
					if (!NameMatches(node, step.E()))
						return false;
				}
				// For a step with both a name and a position, the position counts matching
				// siblings only. For example, the third child may be the second child with that
				// name, and it passes an index of 2.
				if (step.P()) {
					if (!step.u()) {
						if (!(this.visitCount == step.B()))
							return false;
					} else {
						if (!(matchCount == step.B()))
							return false;
					}
				}
				if (step.H()) {
					if (!step.X(node))
						return false;
				}
				return true;
			}
		}

		/// <summary>
		/// Compares the node name to the pattern first. If that fails, it accepts the node only
		/// when its name is longer than ':' followed by the pattern and ww holds for that suffix.
		/// </summary>
		bool NameMatches(Jxr node, string name) {
			JoP pattern = new JoP();
			pattern.M(name);
			if (pattern.z(node.S()))
				return true;
			else {
				JoP nodeName = new JoP();
				nodeName.j(node.S());
				JoP suffix = new JoP();
				suffix.j(":");
				suffix.j(pattern.F());
				if (suffix.L() < nodeName.L() && nodeName.ww(suffix.F())) {
					return true;
				} else
					return false;
			}
		}
	}
	/// <summary>
	/// Compiles a path into one of four modes and tracks the walk as a stack-like list of JLJ
	/// states, one per level that is still matching.
	/// </summary>
	sealed class JLe {
		/// <summary>
		/// 0 is a single step starting with '@', 1 is a single step without '@', 2 is a
		/// '/'-separated path held in steps, and 3 matches every node.
		/// </summary>
		int mode;
		JoP expression = new JoP();
		JLP singleStep = new JLP();
		Joi steps = new Joi();
		Joi states = new Joi();

		/// <exclude/>
		public JLe() {
			F();
		}

		/// <exclude/>
		public void F() {
			mode = 0;
			expression.H();
			singleStep.k();
			steps.Clear();
			states.Clear();
		}

		/// <exclude/>
		public string n() {
			return expression.F();
		}

		/// <exclude/>
		public int M(string path) {
			// Each parse starts from a full reset, so no steps or states from an earlier path
			// survive.
			F();
			JoP trimmed = new JoP();
			trimmed.M(path);
			trimmed.E();

			expression.M(path);
			int result = 0;
			// An empty path or a bare "/" needs no parsing and selects mode 3, which matches
			// everything.
			if (trimmed.L() == 0 || trimmed.z("/")) {
				mode = 3;
			} else if (trimmed.wL("@")) {
				result = singleStep.E(path);
				if (result == 0)
					mode = 0;
			} else if (trimmed.wL("/")) {
				JoP part = new JoP();
				Jow tokenizer = new Jow();
				tokenizer.S(path, "/");
				while (tokenizer.j()) {
					part.M(tokenizer.F());
					part.E();
					if (part.L() > 0) {
						JLP step = new JLP();
						result = step.E(part.F());
						if (result != 0)
							return result;
						steps.Add(step);
					}
				}
				if (result == 0)
					mode = 2;
			} else {
				result = singleStep.E(path);
				// A lone step may not carry H() or P(), because there is no sibling context to
				// evaluate them in, so it is reported as result 1.
				if (singleStep.H() || singleStep.P())
					result = 1;
				if (result == 0)
					mode = 1;
			}
			return result;
		}

		/// <exclude/>
		public bool w(Jxr node) {
			if (mode == 3) {
				return true;
			} else if (mode == 0) {
				return singleStep.X(node);
			} else if (mode == 1) {
				return singleStep.w(node);
			} else if (mode == 2) {
				// In mode 2 nothing matches until E(null, root) has created the first state.
				if (states.Count == 0)
					return false;
				JLJ state = (JLJ)Joq.M(states);
				// No child has been seen at this level yet. The node matches only when every step
				// was already used up by the root, for example "/a" with root a, where the index
				// is 1 and equals the step count.
				if (state.D() == null) {
					if (!(state.P() < steps.Count))
						return true;
				} else {
					JLP step = (JLP)steps[state.P()];
					// A step that passes on the last step means the whole path has matched.
					// Otherwise a new state is pushed, rooted at this node and expecting the next
					// step among its children, and this call returns false.
					if (state.B(node, step)) {
						if (state.P() == steps.Count - 1)
							return true;
						JLJ next = new JLJ();
						next.i(node);
						next.n(state.P() + 1);
						if (steps.Count > state.P() + 1) {
							JLP nextStep = (JLP)steps[state.P() + 1];
							next.E(nextStep.E());
						}
						states.Add(next);
					}
				}
			} else {
				return false;
			}
			return false;
		}

		/// <exclude/>
		public void E(Jxr parent, Jxr node) {
			if (!(mode == 2))
				return;
			// A null parent marks the root, which rebuilds the state list from scratch for a new
			// walk.
			if (parent == null) {
				states.Clear();
				JLJ state = new JLJ();
				state.i(node);
				JLP first = (JLP)steps[0];
				bool matched = false;
				// When the first step carries H() or P(), it cannot be decided on the root alone,
				// so index 0 leaves it for the children. Otherwise the root must satisfy it and
				// the walk resumes at step 1.
				if (first.H() || first.P()) {
					state.n(0);
					matched = true;
				} else {
					if (first.w(node)) {
						state.n(1);
						matched = true;
					}
				}
				if (matched && steps.Count > state.P()) {
					JLP nextStep = (JLP)steps[state.P()];
					state.E(nextStep.E());
				}
				if (matched) {
					states.Add(state);
				}
			} else {
				// The state rooted at the parent records the new child. Every state after it is
				// removed, because entering a sibling ends any deeper match that began under the
				// previous child.
				for (int i = 0; i < states.Count; i++) {
					JLJ current = (JLJ)states[i];
					if (object.ReferenceEquals(current.j(), parent)) {
						current.S(node);
						for (int k = states.Count - 1; k > i; k--) {
							states.RemoveAt(k);
						}
					}
				}
			}
		}
	}
	/// <summary>
	/// Base for components that map algorithm identifiers, format text and report to an owner JLN
	/// held in E. With no owner, each reporting method does nothing.
	/// </summary>
	class JLB : oB {
		protected internal JLN E;
		/// <summary>
		/// Shared by the text helpers below. Every call overwrites it, so one instance's helpers
		/// must not be used from two threads at once.
		/// </summary>
		JoP scratch = new JoP();
		protected internal JoP c = new JoP();
		protected internal JoP hzh = new JoP();

		/// <exclude/>
		public JLB() : base(null, new object()) {
			E = null;
		}

		/// <exclude/>
		public JLB(object owner, object state) : base(owner, state) {
			E = null;
		}

		/// <exclude/>
		public void X(string uri, JoP result) {
			// Known transform URIs become short names. Any other URI is passed through unchanged.
			if (g(uri, "http://www.w3.org/2000/09/xmldsig#enveloped-signature")) {
				result.M("ENVELOPED");
			} else if (g(uri, "http://www.w3.org/2000/09/xmldsig#base64")) {
				result.M("BASE64");
			} else if (g(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315")) {
				result.M("C14N");
			} else if (g(uri, "http://www.w3.org/TR/2001/REC-xml-c14n-20010315#WithComments")) {
				result.M("C14N_COMMENTS");
			} else if (g(uri, "http://www.w3.org/2006/12/xml-c14n11")) {
				result.M("C14N11");
			} else if (g(uri, "http://www.w3.org/2006/12/xml-c14n11#WithComments")) {
				result.M("C14N11_COMMENTS");
			} else if (g(uri, "http://www.w3.org/2001/10/xml-exc-c14n#")) {
				result.M("EXC_C14N");
			} else if (g(uri, "http://www.w3.org/2001/10/xml-exc-c14n#WithComments")) {
				result.M("EXC_C14N_COMMENTS");
			} else
				result.M(uri);
		}

		/// <exclude/>
		public void w(string uri, JoP result) {
			// Unlike X, an unrecognised digest URI leaves result as it was instead of copying the
			// URI.
			if (g(uri, "http://www.w3.org/2000/09/xmldsig#sha1")) {
				result.M("SHA1");
			} else if (g(uri, "http://www.w3.org/2001/04/xmldsig-more#sha224")) {
				result.M("SHA224");
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#sha256")) {
				result.M("SHA256");
			} else if (g(uri, "http://www.w3.org/2001/04/xmldsig-more#sha384")) {
				result.M("SHA384");
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#sha512")) {
				result.M("SHA512");
			}
		}

		/// <exclude/>
		public void n(string uri, JoP result) {
			if (g(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha1")) {
				result.M("SHA1");
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha224")) {
				result.M("SHA224");
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha256")) {
				result.M("SHA256");
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha384")) {
				result.M("SHA384");
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#mgf1sha512")) {
				result.M("SHA512");
			}
		}

		/// <exclude/>
		public void C(string name, JoP result) {
			if (g(name, "ENVELOPED")) {
				result.M("http://www.w3.org/2000/09/xmldsig#enveloped-signature");
			} else if (g(name, "BASE64")) {
				result.M("");
			} else if (g(name, "C14N")) {
				result.M("");
			} else if (g(name, "C14N_COMMENTS")) {
				result.M("");
			} else if (g(name, "C14N11")) {
				result.M("");
			} else if (g(name, "C14N11_COMMENTS")) {
				result.M("");
			} else if (g(name, "EXC_C14N")) {
				result.M("");
			} else if (g(name, "EXC_C14N_COMMENTS")) {
				result.M("http://www.w3.org/2001/10/xml-exc-c14n#WithComments");
			} else
				result.M(name);
		}

		/// <exclude/>
		public void j(string name, JoP result) {
			if (g(name, "SHA1")) {
				result.M("");
			} else if (g(name, "SHA224")) {
				result.M("");
			} else if (g(name, "SHA256")) {
				result.M("http://www.w3.org/2001/04/xmlenc#sha256");
			} else if (g(name, "SHA384")) {
				result.M("");
			} else if (g(name, "SHA512")) {
				result.M("http://www.w3.org/2001/04/xmlenc#sha512");
			} else if (g(name, "MD5")) {
				result.M("");
			}
		}

		/// <exclude/>
		public void M(string name, JoP result) {
			if (g(name, "RSA-SHA1")) {
				result.M("http://www.w3.org/2000/09/xmldsig#rsa-sha1");
			} else if (g(name, "RSA-SHA224")) {
				result.M("http://www.w3.org/2001/04/xmldsig-more#rsa-sha224");
			} else if (g(name, "RSA-SHA256")) {
				result.M("http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
			} else if (g(name, "RSA-SHA384")) {
				result.M("http://www.w3.org/2001/04/xmldsig-more#rsa-sha384");
			} else if (g(name, "RSA-SHA512")) {
				result.M("http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
			} else if (g(name, "RSA-MD5")) {
				result.M("http://www.w3.org/2001/04/xmldsig-more#rsa-md5");
			} else if (g(name, "DSA-SHA1")) {
				result.M("http://www.w3.org/2000/09/xmldsig#dsa-sha1");
			} else if (g(name, "HMAC-SHA1")) {
				result.M("http://www.w3.org/2000/09/xmldsig#hmac-sha1");
			} else if (g(name, "ECDSA-SHA1")) {
				result.M("http://www.w3.org/2009/xmldsig11#ecdsa-sha1");
			} else if (g(name, "ECDSA-SHA224")) {
				result.M("http://www.w3.org/2009/xmldsig11#ecdsa-sha224");
			} else if (g(name, "ECDSA-SHA256")) {
				result.M("http://www.w3.org/2009/xmldsig11#ecdsa-sha256");
			} else if (g(name, "ECDSA-SHA384")) {
				result.M("http://www.w3.org/2009/xmldsig11#ecdsa-sha384");
			} else if (g(name, "ECDSA-SHA512")) {
				result.M("http://www.w3.org/2009/xmldsig11#ecdsa-sha512");
			}
		}

		/// <exclude/>
		public static void S(string name, JoP result) {
			// Any name other than the four listed, including "SHA1" or an unknown one, yields the
			// SHA-1 MGF1 URI.
			if (g(name, "SHA224")) {
				result.M("http://www.w3.org/2009/xmlenc11#mgf1sha224");
			} else if (g(name, "SHA256")) {
				result.M("http://www.w3.org/2009/xmlenc11#mgf1sha256");
			} else if (g(name, "SHA384")) {
				result.M("http://www.w3.org/2009/xmlenc11#mgf1sha384");
			} else if (g(name, "SHA512")) {
				result.M("http://www.w3.org/2009/xmlenc11#mgf1sha512");
			} else
				result.M("http://www.w3.org/2009/xmlenc11#mgf1sha1");
		}

		/// <exclude/>
		public string Y(string uri) {
			// An unrecognised cipher URI falls back to "3DES" rather than failing.
			if (g(uri, "http://www.w3.org/2001/04/xmlenc#tripledes-cbc")) {
				return "3DES";
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#aes128-cbc")) {
				return "AES128";
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#aes192-cbc")) {
				return "AES192";
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#aes256-cbc")) {
				return "AES256";
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#des-cbc")) {
				return "DES";
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#aes128-gcm")) {
				return "AES128GCM";
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#aes192-gcm")) {
				return "AES192GCM";
			} else if (g(uri, "http://www.w3.org/2009/xmlenc11#aes256-gcm")) {
				return "AES256GCM";
			} else
				return "3DES";
		}

		/// <exclude/>
		public void t(string name, JoP result) {
			if (g(name, "3DES")) {
				result.M("http://www.w3.org/2001/04/xmlenc#tripledes-cbc");
			} else if (g(name, "AES128")) {
				result.M("");
			} else if (g(name, "AES192")) {
				result.M("");
			} else if (g(name, "AES256")) {
				result.M("");
			} else if (g(name, "AES128GCM")) {
				result.M("");
			} else if (g(name, "AES192GCM")) {
				result.M("");
			} else if (g(name, "AES256GCM")) {
				result.M("");
			} else if (g(name, "DES")) {
				result.M("http://www.w3.org/2001/04/xmlenc#des-cbc");
			}
		}

		/// <exclude/>
		public int H(string uri) {
			// Only the Content type URI gives 1; the Element URI and any other value give 0.
			if (g(uri, "http://www.w3.org/2001/04/xmlenc#Element")) {
				return 0;
			} else if (g(uri, "http://www.w3.org/2001/04/xmlenc#Content")) {
				return 1;
			} else
				return 0;
		}

		/// <exclude/>
		public void u(int type, JoP result) {
			if (type == 0) {
				result.M("http://www.w3.org/2001/04/xmlenc#Element");
			} else if (type == 1) {
				result.M("http://www.w3.org/2001/04/xmlenc#Content");
			}
		}

		/// <exclude/>
		public int M(string algorithm) {
			// An unknown algorithm returns 0, the same as "SHA1".
			if (g(algorithm, "SHA1")) {
				return 0;
			} else if (g(algorithm, "SHA224")) {
				return 1;
			} else if (g(algorithm, "SHA384")) {
				return 3;
			} else if (g(algorithm, "SHA256")) {
				return 2;
			} else if (g(algorithm, "SHA512")) {
				return 4;
			} else if (g(algorithm, "MD5")) {
				return 7;
			} else
				return 0;
		}

		/// <exclude/>
		public void n(string name, JoP prefix, JoP localName) {
			// Both outputs start as the full name and are then cut at the colon. For example,
			// "ds:Sig" gives prefix "ds" and local name "Sig". A leading colon only drops that
			// character, and a name without a colon leaves the prefix empty.
			localName.M(name);
			prefix.M(name);
			int colon = localName.wc(":");
			if (colon > 0) {
				localName.F(colon + 1);
				prefix.F(0, colon);
			} else if (colon == 0) {
				localName.F(1);
				prefix.H();
			} else {
				prefix.H();
			}
		}

		/// <exclude/>
		public void S(string text, string separator, Joe list) {
			JoP item = new JoP();
			Jow tokenizer = new Jow();
			// The list is prepared with w() before tokens are added. Items with length zero after
			// E() are not added.
			list.w();
			tokenizer.S(text, separator);
			while (tokenizer.j()) {
				item.M(tokenizer.F());
				item.E();
				if (item.L() > 0) {
					list.mI(item.F());
				}
			}
		}

		/// <exclude/>
		public static bool g(string value, string other) {
			// g compares with wj while L compares with z, so the two can disagree on the same pair
			// of strings.
			JoP buffer = new JoP();
			buffer.M(value);
			return buffer.wj(other);
		}

		/// <exclude/>
		public bool L(string value, string other) {
			JoP buffer = new JoP();
			buffer.M(value);
			return buffer.z(other);
		}

		/// <exclude/>
		public bool fI(string text, string value) {
			this.scratch.M(text);
			return this.scratch.wL(value);
		}

		/// <exclude/>
		public string ff(string format, string arg0) {
			this.scratch.M(format);
			this.scratch.Qe("{0}", arg0);
			return this.scratch.F();
		}

		/// <exclude/>
		public string g(string format, string arg0, string arg1) {
			this.scratch.M(format);
			this.scratch.Qe("{0}", arg0);
			this.scratch.Qe("{1}", arg1);
			return this.scratch.F();
		}

		/// <exclude/>
		public string M(string format, string arg0, string arg1, int number) {
			JoP numberText = new JoP();
			numberText.L(number);
			this.scratch.M(format);
			this.scratch.Qe("{0}", arg0);
			this.scratch.Qe("{1}", arg1);
			this.scratch.Qe("{2}", numberText.F());
			return this.scratch.F();
		}

		/// <exclude/>
		public string fe(string text, string suffix) {
			this.scratch.M(text);
			this.scratch.j(suffix);
			return this.scratch.F();
		}

		/// <exclude/>
		public string fv(string text, int start) {
			this.scratch.M(text);
			// A start at or past the end yields an empty string instead of reaching F(start). For
			// example, "abc" with start 3 returns empty.
			if (!(start < this.scratch.L())) {
				this.scratch.H();
				return this.scratch.F();
			} else {
				this.scratch.F(start);
				return this.scratch.F();
			}
		}

		/// <exclude/>
		public string M(string text, int start, int length) {
			this.scratch.M(text);
			this.scratch.F(start, length);
			return this.scratch.F();
		}

		/// <exclude/>
		public string fO(string format, int number) {
			JoP numberText = new JoP();
			numberText.L(number);
			return this.ff(format, numberText.F());
		}

		/// <exclude/>
		public int t(string text, string value, int start) {
			this.scratch.M(text);
			return this.scratch.QG(value, start);
		}

		/// <exclude/>
		public static bool D(string algorithm) {
			return g(algorithm, "http://www.w3.org/2001/04/xmlenc#rsa-oaep-mgf1p") || g(algorithm, "http://www.w3.org/2009/xmlenc11#rsa-oaep");
		}

		/// <exclude/>
		public JLN S() {
			return E;
		}

		/// <exclude/>
		public void F(JLN owner) {
			E = owner;
		}

		/// <exclude/>
		public void fX(string message, int level) {
			// Levels 1, 2 and 3 are used by t, B and X respectively.
			if (E != null) {
				E.Wx(message, level);
			}
		}

		/// <exclude/>
		public void t(string message) {
			this.fX(message, 1);
		}

		/// <exclude/>
		public void B(string message) {
			this.fX(message, 2);
		}

		/// <exclude/>
		public void X(string message) {
			this.fX(message, 3);
		}

		/// <exclude/>
		public void L(int value) {
			if (E != null) {
				JLN owner = E;
				owner.le(value);
			}
		}

		/// <exclude/>
		public void n(int value) {
			if (E != null) {
				JLN owner = E;
				owner.ll(value);
			}
		}

		/// <exclude/>
		public void fh(int first, int second) {
			if (E != null) {
				// A new bool array already holds false in both slots, so only flags[0] is set
				// explicitly.
				bool[] flags = new bool[2];
				flags[0] = false;
				E.l(E.lK(), E.lI(), E.ly(), first, second, flags);
			}
		}

		/// <exclude/>
		public void w(int first, int second, int third, int fourth) {
			if (E != null) {
				bool[] flags = new bool[2];
				flags[0] = false;
				E.l(E.lK(), first, second, third, fourth, flags);
			}
		}

		/// <exclude/>
		public void fr(long offset, int count) {
			if (E != null) {
				bool[] flags = new bool[2];
				flags[0] = false;
				E.ly(E.lK() + offset);
				E.bp(E.lK(), count, flags);
			}
		}

		/// <exclude/>
		public void B(oB element, string path, string attribute, JoP result) {
			// When element.iz(path) is false, result is left as it was, so callers should set a
			// default first. V and C follow the same rule.
			if (element.iz(path)) {
				element.Bi(path);
				result.M(element.P(attribute, true));
			}
		}

		/// <exclude/>
		public void V(oB element, string path, JoP result) {
			if (element.iz(path)) {
				element.Bi(path);
				result.M(element.yf());
			}
		}

		/// <exclude/>
		public void C(oB element, string path, JoP result) {
			if (element.iz(path)) {
				element.Bi(path);
				result.M(element.yd());
			}
		}

		/// <exclude/>
		public void fQ(JoJ list, int value) {
			if (list.F() == value) {
				list.V();
			} else {
				list.V(value);
			}
		}

		/// <exclude/>
		public void u(JoP result) {
			// Only the path produced by Jox.Y is kept; M() is called on the Jox before that path
			// is returned in result.
			Jox file = Jox.Y("ipw", "tmp");
			string path = file.fX();
			file.M();
			result.M(path);
		}

		/// <exclude/>
		public void j(string path) {
			// A null or empty path is ignored, and any exception from Jox is swallowed, so this
			// method never throws.
			if (path == null || path.Length == 0)
				return;
			try {
				new Jox(path).M();
			} catch (System.Exception) {
			}
		}
	}
}
