/*
 * Turns characters, fed one at a time, into segments and runs an envelope state machine over them.
 * F tracks line and column and keeps the raw text. In parseState 0 it hands each char to B, which
 * fills segmentBuffer until the current mode's terminator rule fires, then builds a segment with
 * format.be and passes it to processSegment. In parseState 1 chars go to elementLexer instead.
 * processSegment sorts each segment by the format's tag predicates into interchange, group and
 * transaction boundaries or body segments, keeps three counters and the control numbers, walks the
 * schema cursor and forwards events to parent; g must have set a format before any char arrives.
 */
using System;

using System.Text;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Derives from JgK and hands itself to the element lexer, so lexer callbacks and its own
	/// events both pass up through the forwarding methods at the end of the class.
	/// </summary>
	internal sealed class Jgt : JgK {

		/// <summary>
		/// Set back to 0 by u(), by ye for some tags, and when a segment takes the
		/// interchange-closing branch of processSegment.
		/// </summary>
		private int parseState; // 0 = looking for the interchange start, 1 = lexing elements
		/// <summary>
		/// Incremented for every non-null segment in processSegment, synthesized ones included;
		/// schema messages use segmentIndex + 1 as the number of the segment being matched.
		/// </summary>
		private int segmentIndex; // doc segment count

		private bool headerSeen; // edi header seen
		private bool inInterchange; // interchange entered
		private bool inTransaction; // transaction entered

		private string interchangeControlNumber; // interchange control num
		private string groupControlNumber; // functional group control num
		private string transactionControlNumber; // transaction control num

		/// <summary>
		/// Filled only on the parseState 0 path (B), or preloaded by ye with a tag and a separator.
		/// </summary>
		private System.Text.StringBuilder segmentBuffer = new System.Text.StringBuilder(); // segment lexer buffer
		/// <summary>
		/// Collects every char F receives and is passed to Jwq.z at the end of processSegment; L()
		/// returns it, and a synthesized transaction header takes it as element 0.
		/// </summary>
		private System.Text.StringBuilder rawBuffer = new System.Text.StringBuilder(); // raw text of the current segment
		/// <summary>
		/// Index 0 is reset at a transaction start and incremented per body segment. Index 1 is
		/// reset at interchange and group starts and incremented per transaction start. Index 2 is
		/// reset at an interchange start and incremented per group start.
		/// </summary>
		private int[] counters = new int[3]; // segment count, message count, group count

		/// <summary>
		/// Replaced in g according to usesDefinitions, so lexer state does not survive a format
		/// change.
		/// </summary>
		private JxK elementLexer = new JxK();
		/// <summary>
		/// When null, all events raised by the forwarding methods are dropped.
		/// </summary>
		private JgK parent = null;
		/// <summary>
		/// Reused scratch segment that carries only a tag, so a definition can be matched in the
		/// schema before the real segment's elements are lexed.
		/// </summary>
		private JBe lookupSegment = new JBe();

		/// <summary>
		/// Only its first char is used, by the BEGIN-mode check in B; an empty string turns that
		/// check off.
		/// </summary>
		private string elementSeparator; // interchange element sep

		private bool checkTrailingDelimiters; // trailing delim
		private bool preserveData; // preserve data
		private bool newlineTerminates; // segment term follows element sep

		private bool elementValidation;
		private Jwz format;
		private JxS schema;
		private JtC schemaCursor;
		private Jgv errorHandler;
		/// <summary>
		/// The constructor never assigns this, so it starts at 0 and all count, control-number and
		/// element checks stay off until u(int) or u() sets it.
		/// </summary>
		private int validationLevel; // validation level

		/// <summary>
		/// Y counts newlines and R counts chars since the last newline; CR advances neither.
		/// </summary>
		private JdP position;

		/// <summary>
		/// Leaves format null, so calling F, j or a before g would dereference null.
		/// </summary>
		public Jgt(JgK parent) {
			this.parent = parent;
			this.elementLexer.a(this);

			this.format = null;
			this.errorHandler = null;
			this.schema = null;

			this.parseState = 0;

			this.segmentIndex = 0;

			this.position = new JdP();

			this.headerSeen = false;
			this.inInterchange = false;
			this.inTransaction = false;
			this.checkTrailingDelimiters = false;
			this.preserveData = false;
			this.newlineTerminates = false;

			this.elementSeparator = "";

			this.elementValidation = true;

			this.schemaCursor = null;

			this.resetCounter(0);
			this.resetCounter(1);
			this.resetCounter(2);
		}

		public string Y() {
			return interchangeControlNumber;
		}

		public string H() {
			return transactionControlNumber;
		}

		public bool M() {
			return headerSeen;
		}

		public void k(bool value) {
			headerSeen = value;
		}

		/// <summary>
		/// Builds a Jde from the format when format.ev() is positive, otherwise a plain JxK, and
		/// re-links the new lexer to this object. Anything the previous lexer held is lost.
		/// </summary>
		public void g(Jwz value) {
			format = value;

			if (this.usesDefinitions()) {
				this.elementLexer = new Jde(format);
			} else {
				this.elementLexer = new JxK();
			}

			this.elementLexer.a(this);
		}

		public void R(JxS value) {
			schema = value;
		}

		public void q(Jgv value) {
			errorHandler = value;
		}

		public bool D() {
			return checkTrailingDelimiters;
		}

		public void C(bool value) {
			checkTrailingDelimiters = value;
		}

		public bool F() {
			return preserveData;
		}

		public void o(bool value) {
			preserveData = value;
		}

		public bool t() {
			return newlineTerminates;
		}

		public void S(bool value) {
			newlineTerminates = value;
		}

		public string B() {
			return elementSeparator;
		}
		public void i(string value) {
			elementSeparator = value;
		}

		public bool X() {
			return elementValidation;
		}
		public void a(bool value) {
			elementValidation = value;
		}

		/// <summary>
		/// Returns the text received since the last processed segment, or an empty string when
		/// nothing is buffered.
		/// </summary>
		public string L() {
			if (rawBuffer.Length > 0) {
				return rawBuffer.ToString();
			} else {
				return "";
			}
		}

		public int n() {
			return validationLevel;
		}

		public void u(int value) {
			validationLevel = value;
		}

		/// <summary>
		/// Resets parse state for reuse but keeps format, errorHandler, checkTrailingDelimiters and
		/// elementValidation. Unlike the constructor, it sets validationLevel to 1, which turns
		/// validation on.
		/// </summary>
		public void u() {
			this.schema = null;

			this.parseState = 0;

			this.segmentIndex = 0;

			this.position = new JdP();

			this.headerSeen = false;
			this.inInterchange = false;
			this.inTransaction = false;

			this.preserveData = false;
			this.newlineTerminates = false;

			this.elementSeparator = "";

			this.schemaCursor = null;

			this.validationLevel = 1;

			this.elementLexer.X();

			Jwq.z(segmentBuffer, 0);
			Jwq.z(rawBuffer, 0);

			this.resetCounter(0);
			this.resetCounter(1);
			this.resetCounter(2);

			interchangeControlNumber = "";
			groupControlNumber = "";
			transactionControlNumber = "";

		}

		/// <summary>
		/// In state 0, unless format.eN() holds, synthesizes an opening segment through
		/// openInterchange and switches to element lexing, so later chars bypass B.
		/// </summary>
		public async Task j() {
			if (this.parseState == 0 && !this.format.eN()) {
				await this.openInterchange();
				this.parseState = 1;
			}
		}

		/// <summary>
		/// Flushes the lexer with eU, then closes at most one level. An open interchange is closed
		/// when em() is false; otherwise an open transaction is closed when eO() is false.
		/// </summary>
		public async Task a() {
			await this.elementLexer.eU();
			if (this.inInterchange && !this.format.em()) {
				await this.closeInterchange();
			} else if (this.inTransaction && !this.format.eO()) {
				await this.closeTransaction();
			}
		}

		/// <summary>
		/// Awaits each char in order, because position, buffers and state are shared between calls.
		/// </summary>
		public async Task n(string text) { // call for each of the chars in text
			for (int i = 0; i < text.Length; i++) {
				await this.F(text[i]);
			}
		}

		/// <summary>
		/// Position is updated before the char is stored or parsed, so a segment built on this char
		/// carries a position that already includes it. CR does not move the column, so a CRLF pair
		/// counts as one line break.
		/// </summary>
		public async Task F(char c) { // call for each char
			bool handled = false;

			if (c == '\n') {
				this.position.Y += 1;
				this.position.R = 0;
			} else if (c != '\n' && c != '\r') {
				this.position.R += 1;
			}

			this.rawBuffer.Append(c);

			handled = false;

			switch (this.parseState) {
				case 0:
					// B returns true only after a segment has gone through processSegment, so the
					// switch to state 1 follows any state change made there.
					handled = await this.B(this.position, c);
					if (handled) {
						this.parseState = 1;
					}
					break;
				case 1:
					// TAG and SUBELEMENT formats use their own lexer entry points with the format
					// cast to JdJ or Jwa; every other mode uses R.
					if (this.format.eA() == Jwy.TAG) {
						await this.elementLexer.X(this.position, c, (JdJ)this.format);
					} else if (this.format.eA() == Jwy.SUBELEMENT) {
						await this.elementLexer.w(this.position, c, (Jwa)this.format);
					} else {
						await this.elementLexer.R(this.position, c);
					}
					break;
			}
		}

		/// <summary>
		/// Returns true when the char completed a segment that was processed. In TAG and SUBELEMENT
		/// modes it also needs format.be to return non-null.
		/// </summary>
		public async Task<bool> B(JdP pos, char c) {
			// Segment terminator and white space are only skipped in the
			// beginning of an interchange.
			if (segmentBuffer.Length == 0 && (char.IsWhiteSpace(c) || c == '\uFEFF')) {
				return false;
			}

			segmentBuffer.Append(c);

			if (this.format.eA() == Jwy.BEGIN) {
				// In BEGIN mode, once 106 chars are buffered the buffer is emitted as a segment
				// whatever it contains.
				if (segmentBuffer.Length >= 106) {
					await this.emitSegment(pos);
					Jwq.z(segmentBuffer, 0);
					return true;
				}

				// When t() holds, a CR, an LF or the element separator's first char also ends the
				// BEGIN segment early.
				if (this.t() && ((c == '\r') || (c == '\n') || this.elementSeparator.Length > 0 && c == this.elementSeparator[0])) {
					// If segment term is '\n' or '\r\n', we won't hit BEGIN mode
					// until we see the next segment.
					// If the true segment term is '\n', then we may have
					// lexed past it. If the true segment terminator
					// is '\r\n', then the character we stopped at is actually
					// the first char of the segment terminator. Don't fix
					// the position for subsequent segment constructions - it's
					// too messy.
					if (this.format.eA() == Jwy.BEGIN) {
						((Jxu)this.format).q(true);
					}
					// The length passed is one less than the buffer for CR or LF and the full
					// length for the separator. For example, 40 buffered chars ending in '\n' give
					// 39.
					Jwq.z(segmentBuffer, segmentBuffer.Length - ((this.elementSeparator.Length > 0 && c == this.elementSeparator[0]) ? 0 : 1));
					await this.emitSegment(pos);
					Jwq.z(segmentBuffer, 0);
					return true;
				}
				return false;
			}

			if (this.format.eA() == Jwy.SEGMENT) {
				// In SEGMENT mode, the char from format.i().L(), a CR or an LF ends the segment.
				if ((c == this.format.i().L()) || (c == '\r') || (c == '\n')) {
					await this.emitSegment(pos);
					Jwq.z(segmentBuffer, 0);
					return true;
				}
				return false;
			} else if (this.format.eA() == Jwy.DS) {
				// In DS mode, once headerSeen is set, any char accepted by separators.j ends a
				// segment, and the lexer then gets the separators as they stand after processing.
				if (headerSeen) {
					Jwf separators = this.format.i();
					if (separators.j(c)) {
						JBe segment = await this.format.be(pos, segmentBuffer.ToString());

						await this.processSegment(segment);
						this.elementLexer.o(this.format.i());

						Jwq.z(segmentBuffer, 0);
						return true;
					}
					separators = null;
					return false;
				} else {
					// Look for UNA.
					if (segmentBuffer.Length == 9) {
						if (segmentBuffer.ToString().IndexOf("UNA", StringComparison.Ordinal) == 0) {
							await this.format.be(pos, segmentBuffer.ToString());

							Jwq.z(segmentBuffer, 0);
						}

						headerSeen = true;
					}
					return false;
				}
			} else if (this.format.eA() == Jwy.COMPE) {
				// previous is '\0' when fewer than 2 chars are buffered, so a terminator that is
				// the first buffered char never ends a segment.
				char previous = (segmentBuffer.Length < 2 ? '\0' : segmentBuffer[segmentBuffer.Length - 2]);

				// Look for composite element terminator
				Jwf separators = this.format.i();

				// A char accepted by j ends the segment only when the char before it is rejected
				// by S; otherwise it stays in the buffer as data.
				if (separators.j(c) && previous != '\0' && !separators.S(previous)) {
					JBe segment = await this.format.be(pos, segmentBuffer.ToString());

					await this.processSegment(segment);
					this.elementLexer.o(this.format.i());

					Jwq.z(segmentBuffer, 0);
					return true;
				} else {
					return false;
				}
			} else if (this.format.eA() == Jwy.ELEMENT) {
				// In ELEMENT mode only CR ends a segment. If no interchange is open and format.P
				// rejects the tag, an opening segment is synthesized first, so the segment arrives
				// inside an interchange.
				if (c == '\r') {

					JBe segment = await this.format.be(pos, segmentBuffer.ToString());

					if (!this.inInterchange && !this.format.P(segment.E())) {
						await this.openInterchange();
					}
					await this.processSegment(segment);

					this.elementLexer.o(this.format.i());
					this.elementLexer.R();

					Jwq.z(segmentBuffer, 0);
					return true;
				}
				return false;
			} else if (this.format.eA() == Jwy.TAG) {
				// The buffer is reset before the null check, so when be returns null for a '>' the
				// text is discarded and B returns false.
				if (c == '>') {

					JBe segment = await this.format.be(pos, segmentBuffer.ToString());

					Jwq.z(segmentBuffer, 0);
					if (segment != null) {
						JdJ tagFormat = (JdJ)this.format;
						this.k(tagFormat.X());
						await this.processSegment(segment);
						return true;
					}
				}
				return false;
			} else if (this.format.eA() == Jwy.SUBELEMENT) {
				// Same as TAG mode but on '}', with headerSeen taken from the Jwa format's k().
				if (c == '}') {

					JBe segment = await this.format.be(pos, segmentBuffer.ToString());

					Jwq.z(segmentBuffer, 0);
					if (segment != null) {
						Jwa subFormat = (Jwa)this.format;
						this.k(subFormat.k());
						await this.processSegment(segment);
						return true;
					}
				}
				return false;
			}

			return false;
		}

		/// <summary>
		/// Shared by BEGIN and SEGMENT modes. It reads format.i() after processSegment, so the
		/// lexer gets separators as they are once the segment has been handled.
		/// </summary>
		private async Task emitSegment(JdP pos) {
			JBe segment = await this.format.be(pos, segmentBuffer.ToString());

			await this.processSegment(segment);

			this.elementLexer.o(this.format.i());
		}

		/// <summary>
		/// schema is cleared before the event fires, so unless a parent sets it again through R,
		/// FireResolveSchema leaves schemaCursor null and schema matching is skipped.
		/// </summary>
		private async Task resolveSchema(JBe segment) {
			schema = null;
			string tag = this.format.yr(segment);

			await this.FireResolveSchema(this.format, tag);
		}

		/// <summary>
		/// Moves schemaCursor forward until X accepts the segment. On each miss it first tries a
		/// second cursor from fk(), stepped with fJ(); this happens only when w() holds and E() is
		/// not positive or z() is below E(), and a hit stops the search with that cursor kept as
		/// loopStart. Otherwise the miss is reported through j when H() is false and validation is
		/// on. When fJ() returns false, yp fires if P() or H() holds and the cursor moves to ff();
		/// a null cursor reports the segment as unexpected and ends the match.
		/// </summary>
		private async Task matchSchema(JBe segment) {
			if (this.schemaCursor == null) {
				return;
			}

			JtC loopStart = null;

			while (!this.schemaCursor.X(segment)) {
				if (this.schemaCursor.w() && (this.schemaCursor.E() <= 0 || this.schemaCursor.z() < this.schemaCursor.E())) {
					loopStart = this.schemaCursor.fk();

					while (!loopStart.X(segment)) {
						if (!loopStart.fJ()) {
							loopStart = null;
							break;
						}
					}
					if (loopStart != null) {
						break;
					}
				}

				if (!this.schemaCursor.H() && this.n() != 0) {
					this.schemaCursor.j(this.errorHandler, this.segmentIndex + 1, segment);
				}

				if (!this.schemaCursor.fJ()) {
					if (this.schemaCursor.P() || this.schemaCursor.H()) {
						await this.yp();
					}

					this.schemaCursor = this.schemaCursor.ff();

					if (this.schemaCursor == null) {
						this.reportUnexpectedSegment(segment);
						return;
					}
				}
			}

			// While the matched position answers M() or w(), each level fires yI with the name
			// from L() or a(), calls i() and S, then moves to fk(), or once to loopStart, until a
			// plain position is reached.
			while (this.schemaCursor.M() || this.schemaCursor.w()) {
				string loopName = this.schemaCursor.M() ? this.schemaCursor.L() : this.schemaCursor.a();

				await this.yI(loopName);

				this.schemaCursor.i();

				if (this.n() != 0) {
					this.schemaCursor.S(this.errorHandler, this.segmentIndex + 1, this.schemaCursor.u(), segment.q(0), segment.o(0));
				}

				if (loopStart == null) {
					this.schemaCursor = this.schemaCursor.fk(); // Check for end of a grouping of segments.
				} else {
					this.schemaCursor = loopStart;
					loopStart = null;
				}
			}

			// The segment's index is set to segmentIndex + 1 for M and t and then restored, so
			// errors raised there carry that number while the segment keeps its own index.
			JxN definition = this.schemaCursor.C();
			int savedIndex = segment.L();
			segment.H(this.segmentIndex + 1);
			// M runs only without format definitions and with validation on; t always attaches the
			// definition.
			if (!this.usesDefinitions() && this.n() != 0) {
				segment.M(definition, this.errorHandler);
			}
			segment.t(definition);
			segment.H(savedIndex);

			this.schemaCursor.i();
		}

		/// <summary>
		/// Ignores null. Otherwise it numbers the segment, attaches a definition if none is set,
		/// and runs format.yx, with errors from yx handled below. It then dispatches on the tag and
		/// finishes with element validation.
		/// </summary>
		private async Task processSegment(JBe segment) {
			if (segment == null) {
				return;
			}

			this.segmentIndex = this.segmentIndex + 1;
			segment.H(this.segmentIndex);

			Jqo error = null;
			try {
				if (segment.H() == null) {
					segment.t(this.format.yf(segment.E()));
				}
				this.format.yx(segment);
			} catch (Jqo e) {
				error = e;
			}

			// With a handler, codes 1101, 1103 and 1104 are reported and processing continues.
			// Code 1102 is reported when a handler exists, yc fires with the segment (failures
			// ignored), and then it is rethrown like every other code, or like any code when no
			// handler is set.
			if (error != null) {
				// The element number passed to the handler is segment.a() + 1.
				int element = segment.a() + 1;
				if (error.n() == 1101 && this.errorHandler != null) {
					this.errorHandler.c(10, Jqo.B(error), segment.L(), segment.E(), "024", "8", "1", element, segment.q(element), segment.o(element));
				} else if (error.n() == 1103 && this.errorHandler != null) {
					this.errorHandler.c(12, Jqo.B(error), segment.L(), segment.E(), "014", "8", "8", element, segment.q(element), segment.o(element));
				} else if (error.n() == 1104 && this.errorHandler != null) {
					this.errorHandler.c(12, Jqo.B(error), segment.L(), segment.E(), "015", "8", "9", element, segment.q(element), segment.o(element));
				} else {
					if (error.n() == 1102) {
						try {
							if (this.errorHandler != null) {
								this.errorHandler.c(10, Jqo.B(error), segment.L(), segment.E(), "022", "8", "1", element, segment.q(element), segment.o(element));
							}
							await this.yc(segment);
						} catch (Exception) {
						}
					}
					throw error;
				}
			}

			string tag = segment.E();

			// P branch: an open interchange is closed first unless em() holds. The group and
			// message counters restart, and the control number is stored for the trailer check.
			if (this.format.P(tag)) {
				if (this.inInterchange && !this.format.em()) {
					await this.closeInterchange();
				}
				this.inInterchange = true;
				await this.yc(segment);
				this.resetCounter(2);
				this.resetCounter(1);
				this.interchangeControlNumber = this.format.yU(segment);
			} else if (this.format.M(tag)) {
				if (this.inTransaction && !this.format.eO()) {
					await this.closeTransaction();
				}
				this.inInterchange = false;
				await this.yb(segment);
				if (this.n() != 0) {
					this.checkCount(3, segment, 2);
					this.checkControlNumber(4, segment, this.interchangeControlNumber);
				}
				this.interchangeControlNumber = "";
				this.groupControlNumber = "";
				this.transactionControlNumber = "";
				this.parseState = 0;
			} else if (this.format.j(tag)) {
				await this.yA(segment);
				this.resetCounter(1);
				this.incrementCounter(2);
				this.groupControlNumber = "";
				try {
					this.groupControlNumber = this.format.yd(segment);
				} catch (Jqo e) {
					// Error 1011 while reading the group control number is reported to the error
					// handler, and the number stays empty. Without a handler, or for any other
					// error, it propagates.
					if (e.n() == 1011 && this.errorHandler != null) {
						int element = segment.a() + 1;
						this.errorHandler.c(10, Jqo.B(e), segment.L(), segment.E(), "024", "8", "1", element, segment.q(element), segment.o(element));
					} else {
						throw;
					}
				}
			} else if (this.format.S(tag)) {
				if (this.inTransaction && !this.format.eO()) {
					await this.closeTransaction();
				}
				await this.yW(segment);
				if (this.n() != 0) {
					this.checkCount(2, segment, 1);
					this.checkControlNumber(5, segment, this.groupControlNumber);
				}
			} else if (this.format.D(tag)) {
				if (this.inTransaction && !this.format.eO()) {
					await this.closeTransaction();
				}
				this.inTransaction = true;
				if (!(tag.Equals("TXS") && this.schema != null)) {
					await this.resolveSchema(segment);
				}
				if (this.schemaCursor != null && segment.H() == null) {
					segment.t(this.schemaCursor.C());
					this.schemaCursor.k();
				}
				await this.yQ(segment);
				this.resetCounter(0);
				this.incrementCounter(1);
				// Uses format.el() when it is non-null, otherwise the format itself;
				// checkControlNumber chooses the same way.
				Jwz envelope = (this.format.el() != null) ? this.format.el() : this.format;
				if (envelope.eT()) {
					this.incrementCounter(0);
				}
				this.transactionControlNumber = this.format.yG(segment);
			} else if (this.format.t(tag)) {
				// Before closing, unwinds the cursor, firing yp for each position where P() or H()
				// holds, until it reaches one where neither holds or null.
				while (this.schemaCursor != null && (this.schemaCursor.P() || this.schemaCursor.H())) {
					await this.yp();
					this.schemaCursor = this.schemaCursor.ff();
				}
				this.inTransaction = false;
				// A "TXE" tag drops the schema, so the next "TXS" resolves afresh.
				if (tag.Equals("TXE")) {
					this.schema = null;
				}
				await this.yK(segment);
				if (this.format.eO()) {
					this.incrementCounter(0);
				}
				if (this.n() != 0) {
					// The trailer's count is compared with counter 0, which includes the trailer
					// itself when eO() holds.
					this.checkCount(1, segment, 0);
					this.checkControlNumber(6, segment, this.transactionControlNumber);
				}
			} else {
				// A body segment outside a transaction, when eT() is false, gets a synthesized
				// transaction header built from the raw text by cZ. That header passes through the
				// D branch recursively, which resolves the schema and clears rawBuffer. The
				// segment is then matched and run through yx again.
				if (!this.inTransaction && !this.format.eT()) {
					JBe header = new JBe(this.position.Y, this.position.R);
					header.C(0, this.rawBuffer.ToString());
					this.format.cZ(null, segment.E(), header);
					header.i(this.format.F());
					await this.processSegment(header);
					if (this.schemaCursor != null && segment.H() == null) {
						await this.matchSchema(segment);
						this.format.yx(segment);
					}
				}
				// Body segments are counted before being forwarded, so counter 0 already includes
				// this one when the trailer check runs.
				this.incrementCounter(0);
				await this.gJ(segment);
				if (this.schemaCursor != null && this.n() != 0) {
					if (this.usesDefinitions() && segment.H() != null) {
						segment.M(segment.H(), this.errorHandler);
					}
					this.schemaCursor.S(this.errorHandler, segment.L(), segment.E(), segment.q(0), segment.o(0));
				}
				// With more than 2 schema entries, a transaction is closed automatically when the
				// last entry has n() == 1 and Y() <= 0 and its es() matches this tag.
				if (this.inTransaction && !this.format.eO() && this.schema != null && this.schema.Y() > 2) {
					Jth last = this.schema.Y(this.schema.Y() - 1);
					if (last.n() == 1 && last.Y() <= 0 && Jwq.w(last.es(), tag)) {
						await this.closeTransaction();
					}
				}
			}

			if (this.n() != 0) {
				// A "TXE" segment whose a() is 0 skips element validation.
				if (!(segment.E().Equals("TXE") && segment.a() == 0)) {
					segment.X(this.preserveData);
					segment.w(this.errorHandler, this.elementValidation);
					if (this.checkTrailingDelimiters) {
						segment.Jv(this.errorHandler);
					}
				}
			}
			// Passed to Jwq.z after each segment, so L() reflects only text received since.
			Jwq.z(this.rawBuffer, 0);
		}

		private void incrementCounter(int index) {
			this.counters[index] = this.counters[index] + 1;
		}

		private void resetCounter(int index) {
			this.counters[index] = 0;
		}

		private int getCounter(int index) {
			return this.counters[index];
		}

		/// <summary>
		/// Skips trailers whose a() is not positive. Otherwise element 0's S() value is the
		/// declared count.
		/// </summary>
		private void checkCount(int errorCode, JBe segment, int index) {
			if (segment.a() <= 0) {
				return;
			}

			JeL countElement = segment.Y(0);
			int declaredCount = countElement.S();
			int actualCount = this.getCounter(index);

			// An interchange with no groups is checked against transactions instead. For example,
			// 3 transactions and 0 groups give an actual count of 3.
			if (index == 2 && this.getCounter(2) == 0) {
				actualCount = this.getCounter(1);
			}

			if (declaredCount != actualCount) {
				string errorText = countElement.k() + " has an invalid total count number. Actual count was " + this.getCounter(index);
				reportError(errorCode, segment, errorText, "000","8","7");
			}
		}

		private void checkControlNumber(int errorCode, JBe segment, string expected) {
			Jwz envelope = (format.el() != null) ? format.el() : format;

			// Returns without checking when the envelope's ee() is false.
			if (!envelope.ee()) {
				return;	// control number not verified
			}

			string actual = "";

			JeL controlElement = null;
			// Any exception leaves actual as "" and controlElement null, so a non-empty expected
			// value is then reported with segment.w() naming the segment.
			try {
				actual = format.eb(segment);
				controlElement = segment.Y(1); // could throw exception
			} catch (Exception) {
			}

			if (!expected.Equals(actual)) {
				string errorText = ((controlElement == null) ? segment.w() : controlElement.k()) + " has an invalid control number. Expected value was: " + expected;
				// The code field is "001" for error 4 and "000" for 5 and 6.
				reportError(errorCode, segment, errorText, (errorCode == 4)?"001":"000","8","7");
			}
		}

		/// <summary>
		/// Without a handler the error is dropped. The element position passed is always 0.
		/// </summary>
		private void reportError(int errorCode, JBe segment, string text, string code, string level, string reason) {
			if (this.errorHandler != null) {
				this.errorHandler.c(errorCode, text, segment.L(), segment.E(), code, level, reason, 0, segment.q(0), segment.o(0));
			}
		}

		/// <summary>
		/// Chooses the lexer type in g and decides whether matchSchema calls M or leaves element
		/// checks to the body-segment path.
		/// </summary>
		private bool usesDefinitions() {
			return (format != null) && (format.ev() > 0);
		}

		/// <summary>
		/// The synthesized trailer takes counter 0 as its count and goes through processSegment, so
		/// its events and checks run like those of a read segment.
		/// </summary>
		private async Task closeTransaction() {
			JBe trailer = new JBe(this.position.Y, this.position.R);

			format.cr(null, trailer, trailer, this.getCounter(0));
			trailer.i(format.M());

			await this.processSegment(trailer);
		}

		/// <summary>
		/// The header is filled by format.yJ at the current position and then processed like a read
		/// segment.
		/// </summary>
		private async Task openInterchange() {
			JBe header = new JBe(this.position.Y, this.position.R);
			format.yJ(header);
			header.i(this.format.j());
			await this.processSegment(header);
		}

		private async Task closeInterchange() {
			JBe trailer = new JBe(this.position.Y, this.position.R);

			// The count is the group counter, or the transaction counter when no group was seen,
			// matching the fallback in checkCount. For example, 0 groups and 2 transactions give
			// 2.
			format.ch(trailer, trailer, (this.getCounter(2) == 0) ? this.getCounter(1) : this.getCounter(2));
			trailer.i(format.cn());

			await this.processSegment(trailer);
		}

		/// <summary>
		/// These methods forward each event to parent when one is set and otherwise drop it.
		/// </summary>
		public async Task yc(JBe segment) {
			if (parent != null) {
				await parent.yc(segment);
			}
		}

		public async Task yb(JBe segment) {
			if (parent != null) {
				await parent.yb(segment);
			}
		}
		public async Task yA(JBe segment) {
			if (parent != null) {
				await parent.yA(segment);
			}
		}
		public async Task yW(JBe segment) {
			if (parent != null) {
				await parent.yW(segment);
			}

		}
		public async Task yQ(JBe segment) {
			if (parent != null) {
				await parent.yQ(segment);
			}
		}
		public async Task yK(JBe segment) {
			if (parent != null) {
				await parent.yK(segment);
			}
		}

		public async Task yI(string name) {
			if (parent != null) {
				await parent.yI(name);
			}
		}

		public async Task yp() {
			if (parent != null) {
				await parent.yp();
			}
		}
		/// <summary>
		/// Forwards to parent.yy, not parent.gJ; in this class yy runs processSegment, so a Jgt
		/// used as parent processes the segment as its own input.
		/// </summary>
		public async Task gJ(JBe segment) {
			if (parent != null) {
				await parent.yy(segment);
			}
		}

		public async Task yy(JBe segment) {
			await this.processSegment(segment);
		}

		/// <summary>
		/// Notifies the parent first so it can install a schema through R, then rebuilds the cursor
		/// at the schema's start. Outside a transaction, and when eT() is false, the tag is matched
		/// at once and its definition given to the lexer.
		/// </summary>
		public async Task FireResolveSchema(Jwz source, string tag) {
			if (parent != null) {
				await parent.FireResolveSchema(source, tag);
			}

			this.schemaCursor = null;
			if (this.schema != null) {
				this.schemaCursor = new JtC(null, this.schema, 0);
				if (!this.inTransaction && !this.format.eT()) {
					this.lookupSegment.E(null);
					this.lookupSegment.i(tag);
					await this.matchSchema(this.lookupSegment);
					this.elementLexer.eW(this.lookupSegment.H());
				}
			}
		}

		public async Task ye(string tag) {
			// In ELEMENT mode, FHS, BHS and MSH restart segment collection: the buffer is seeded
			// with the tag and separators.M(), and state 0 lets B collect the rest until CR.
			if (this.format.eA() == Jwy.ELEMENT && (Jwq.w(tag, "FHS") || Jwq.w(tag, "BHS") || Jwq.w(tag, "MSH"))) {
				Jwf separators = this.format.i();
				Jwq.z(this.rawBuffer, 0);
				Jwq.z(this.segmentBuffer, 0);
				this.segmentBuffer.Append(tag);
				this.segmentBuffer.Append(separators.M());
				this.parseState = 0;
				return;
			}

			// Otherwise a definition comes from the format by tag, or from schema matching when
			// definitions exist and a cursor is set; if neither applies the lexer gets null.
			JxN definition = this.format.yf(tag);
			if (definition != null) {
				this.elementLexer.eW(definition);
			} else if (this.schemaCursor != null && this.format.ev() > 0) {
				this.lookupSegment.E(null);
				this.lookupSegment.i(tag);
				await this.matchSchema(this.lookupSegment);
				this.elementLexer.eW(this.lookupSegment.H());
			} else {
				this.elementLexer.eW(null);
			}
		}

		/// <summary>
		/// Only segments with no definition yet are matched, so a definition already set is not
		/// overwritten.
		/// </summary>
		public async Task yl(JBe segment) {
			if (segment.H() == null) {
				await this.matchSchema(segment);
			}
		}

		/// <summary>
		/// Builds the message with the ordinal segmentIndex + 1 and attaches error 1004 to the
		/// segment through w without throwing.
		/// </summary>
		private void reportUnexpectedSegment(JBe segment) {
			string s = "The " + (segmentIndex + 1).ToString() + "th segment with tag " + segment.E();

			if (schema != null) {
				bool found = false;
				// A fresh cursor scans the whole schema to tell a tag defined elsewhere (out of
				// order) from one not defined at all.
				JtC cursor = new JtC(null, schema, 0);

				while (cursor != null && !(found = cursor.X(segment))) {
					if (cursor.M() || cursor.w()) {
						cursor = cursor.fk();
					} else {
						// Steps with ff() while fJ() returns false; the loop ends once fJ()
						// succeeds or the cursor is null.
						for (; cursor != null && !cursor.fJ(); cursor = cursor.ff()) {
						}
					}
				}

				if (found) {
					s = s + " is not in a valid position in the specified schema (" + schema.D() + " " + schema.i() + "). " +
											"This may indicate that the input file contains segments that are out of order.";
				} else {
					s = s + " is not defined in the specified schema (" + schema.D() + " " + schema.i() + ").";
				}
			} else {
				s += " is not defined in the specified schema.";
			}

			segment.w(new Jqo(1004, s));
		}

	}
}
