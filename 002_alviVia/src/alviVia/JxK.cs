/*
 * Parses text one character at a time into segments with a small state machine: state 0 gathers a
 * tag, 1 reads the segment body, 2 an element and 3 a component, all sharing one text buffer. Each
 * character goes through R(tb, c), which handles escaping first, dispatches on the state, records
 * locations on the current segment and, on a terminating character, hands the finished segment to
 * the owner and resets. eU hands over a segment still open when input ends.
 */
namespace alviVia {
	using System;
	using System.Text;
	using System.Threading.Tasks;

	
	internal class JxK : Jqr {

		private int state;
		private JBe current;
		private JBe lastSegment;
		/// <summary>
		/// True right after an escape character; the next character is then appended as is and
		/// skips all state handling.
		/// </summary>
		private bool escaped;
		private JxN schema;
		/// <summary>
		/// Receives tag and segment notifications; when null, parsing still runs but nothing is
		/// reported.
		/// </summary>
		private JgK owner;
		private StringBuilder buffer = new StringBuilder();
		private Jwf delimiters = new Jwf();

		public JxK() {
			X();
			state = 0;
			escaped = false;
			current = null;
			lastSegment = null;
			schema = null;
			owner = null;
		}

		/// <summary>
		/// Unlike R(), this also drops lastSegment before attaching the new owner.
		/// </summary>
		public void a(JgK c) {
			X();
			owner = c;
			current = null;
			lastSegment = null;
			schema = null;
		}

		public void o(Jwf c) {
			delimiters.IG(c);
		}

		public virtual void eW(JxN c) {
			schema = c;
		}

		public JBe Y() {
			return lastSegment;
		}

		/// <summary>
		/// Returns to tag reading and drops current and schema; owner, delimiters and lastSegment
		/// are kept.
		/// </summary>
		public void R() {
			ResetState(0);
			current = null;
			schema = null;
		}

		public void X() {
			R();
		}

		public virtual async Task eU() {
			if (current != null) {
				await R(current);
				R();
			}
		}

		public async Task Y(JdP tb, string text) {
			for (int i = 0; (i < text.Length); i++) {
				await R(tb, text[i]);
			}

		}

		public async Task R(JdP tb, char c) {
			// Kept so the location step below can detect the move from state 0 to 1 that ends a
			// tag.
			int previousState = state;
			if (escaped) {
				buffer.Append(c);
				escaped = false;
				return ;
			}

			if ((c == delimiters.S())) {
				escaped = true;
				return ;
			}

			switch (state) {
				case 0:
					await bl(tb, c);
					break;
				case 1:
					await eI(c);
					break;
				case 2:
					ReadElement(c);
					break;
				case 3:
					ReadComponent(c);
					break;
			}

			// Runs after the state handler, so a segment created by bN on this same character gets
			// its first location here.
			if (current != null) {
				if (((previousState == 0) && (state == 1))
							|| (c == delimiters.M())
							|| (c == delimiters.j())) {
					current.z(new JeL(tb.Y, tb.R));
				} else if (c == delimiters.C()) {
					current.Jv();
				}
			}

			// On a terminator, text still pending in body state is passed through w before the
			// owner is notified and the parser returns to state 0.
			if (eQ(c)) {
				if (current != null) {
					if ((state == 1)
								&& (buffer.Length > 0)) {
						w(c);
					}
					await R(current);
				}
				R();
			}
		}
	
		/// <summary>
		/// Gathers characters up to '&gt;' and parses the whole buffer with Y.j; a null result with
		/// an empty message throws nothing, a non-empty message throws with code 1099.
		/// </summary>
		public async Task X(JdP tb, char c, JdJ Y) {
			buffer.Append(c);
			if ((c == '>')) {
				string[] errors = new string[1];
				JBe segment = Y.j(buffer.ToString(), errors);
				Jwq.z(buffer, 0);
				if (segment != null) {
					current = segment;
					await R(current);
					R();
				}
				else if ((errors[0] != null)
					 && (errors[0].Length > 0)) {
					throw new Jqo(1099, errors[0]);
				}
			}

		}

		/// <summary>
		/// Same flow as X, ending at '}' and parsing with y.R.
		/// </summary>
		public async Task w(JdP tb, char c, Jwa y) {
			buffer.Append(c);
			if ((c == '}')) {
				string[] errors = new string[1];
				JBe segment = y.R(buffer.ToString(), errors);
				Jwq.z(buffer, 0);
				if (segment != null) {
					current = segment;
					await R(current);
					R();
				}
				else if ((errors[0] != null)
					 && (errors[0].Length > 0)) {
					throw new Jqo(1099, errors[0]);
				}
			}

		}
	
		protected internal virtual bool eQ(char c) {
			return delimiters.j(c);
		}
	
		protected internal virtual bool eK(char c) {
			return delimiters.P(c);
		}
	
		protected internal virtual async Task bl(JdP tb, char c) {
			// Characters for which Jwq.n holds are skipped while reading a tag, except one equal
			// to delimiters.j().
			if ((Jwq.n(c) && (c != delimiters.j()))) {
				return ;
			} else {
				if (eK(c)) {
					await bN(tb, true);
					return ;
				}
				
				// Line breaks before any tag text are ignored, so blank lines between segments add
				// nothing.
				if (((buffer.Length == 0) 
							&& ((c == '\r') 
							|| (c == '\n')))) {
					return ;
				}
				
				buffer.Append(c);
			}

		}

		protected internal virtual async Task bN(JdP tb, bool terminated) {
			// With tb.R at 10 and a three-character tag, a terminated tag starts at 10 - 3 - 1 =
			// 6, an unterminated one at 7.
			int position = ((tb.R - buffer.Length) - 1);
			if (!terminated) {
				position++;
			}
			current = new JBe(tb.Y, position);
			current.i(buffer.ToString());
			await k(current.E());
			if (schema != null) {
				current.t(schema);
			}
			ResetState(1);
		}

		protected internal virtual async Task eI(char c) {
			if (delimiters.o(c)
						|| delimiters.P(c)) {
				w(c);
			} else {
				buffer.Append(c);
			}
		}

		protected internal void w(char c) {
			bool readElement = false;
			// If o(c) fails, the H() flag of the entry at index a() - 1 decides whether the text
			// is read as an element; otherwise it is stored on the latest location.
			Jwu element = current.B(current.a() - 1);
			if (delimiters.o(c)) {
				readElement = true;
			} else if (element != null) {
				readElement = element.H();
			}
			JeL location = current.z();
			location.w(element);
			if (readElement) {
				state = 2;
				ReadElement(c);
			} else {
				location.F(buffer.ToString());
				ResetState(1);
			}
		}

		protected internal int B() {
			return buffer.Length;
		}

		protected internal string a() {
			return buffer.ToString();
		}

		protected internal int w() {
			return state;
		}

		protected internal JxN u() {
			return schema;
		}

		protected internal async Task n(Jwz c) {
			if (owner != null) {
				await owner.FireResolveSchema(c, current.E());
				// schema is read again after the await, so a value set through eW in the meantime
				// is applied.
				if (schema != null) {
					current.t(schema);
				}
			}
		}

		private void ReadElement(char c) {
			if (delimiters.D(c)) {
				Jeg element = new Jeg();
				element.j(buffer.ToString());
				current.Y(element, delimiters.P(c));
				// The element value is blanked and the same buffered text, not yet cleared,
				// becomes its component.
				if (delimiters.k(c)) {
					element.j("");
					ReadComponent(c);
				} else if (delimiters.P(c)) {
					current.JJ(delimiters);
					ResetState(1);
				} else {
					ResetState(2);
				}
			} else {
				buffer.Append(c);
			}
		}

		private void ReadComponent(char c) {
			if (delimiters.D(c)) {
				Jeg component = new Jeg();
				component.j(buffer.ToString());
				current.Jf(component);
				// The closing character also picks the next state: back to body state, a new
				// element, or another component.
				if (delimiters.H(c)) {
					if (delimiters.P(c)) {
						current.JJ(delimiters);
						ResetState(1);
					} else {
						current.JE(delimiters);
						ResetState(2);
					}
				} else {
					ResetState(3);
				}
			} else {
				buffer.Append(c);
			}
		}

		private void ResetState(int newState) {
			state = newState;
			escaped = false;
			Jwq.z(buffer, 0);
		}

		protected internal async Task R(JBe segment) {
			// Set even when there is no owner; yl is then awaited before yy.
			lastSegment = segment;
			if (owner != null) {
				await owner.yl(segment);
				await owner.yy(segment);
			}
		}

		protected internal async Task k(string tag) {
			if (owner != null) {
				await owner.ye(tag);
			}
		}

	}

}
