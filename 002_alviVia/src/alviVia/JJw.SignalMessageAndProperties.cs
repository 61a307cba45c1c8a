/*
 * Reads an ebMS SignalMessage into per-message fields and verifies a received receipt against the
 * original outgoing message. C walks the signal's children, records which kinds it saw as bits in
 * hjq, and stores the message id and timestamp under the field set for the winning kind. A shared
 * logger (j) filters by level, can append to a ".log" output, and always forwards to the
 * overridable bc. The element and attribute readers M, B and k throw Jqo 1201 when a required item
 * is missing and return "" or null otherwise. The nested IAsyncStateMachine classes run the
 * asynchronous steps; gWm resumes through numbered states while it parses the looked-up original,
 * the receipt and the original message, then compares digests or UserMessage content.
 */
using System;
using System.Text;

namespace alviVia {

	internal abstract partial class JJw : hi, Jeu, Jgh {
		/// <summary>
		/// Error children use the refToMessageId read so far, so a MessageInfo that comes after an
		/// Error in document order does not reach that error.
		/// </summary>
		private void C(oB document, oJ signal, int messageIndex) {
			// A null signal returns before anything is logged or any flag in hjq is set.
			if (signal == null) {
				return;
			}
			j(2, "Found SignalMessage element.");
			string messageId = "";
			string timestamp = "";
			string refToMessageId = "";
			bool hasError = false;
			bool hasPullRequest = false;
			int receiptCount = 0;
			JeM receipt = null;
			for (int index = 0; index < signal.fJ(); index++) {
				oJ child = signal.Bl(index);
				if (child.F("MessageInfo")) {
					j(2, "Found MessageInfo element.");
					// MessageId and Timestamp are required, so M throws Jqo 1201 if either is
					// absent; a missing RefToMessageId becomes "".
					messageId = this.M(child, "MessageId", true);
					timestamp = this.M(child, "Timestamp", true);
					refToMessageId = this.M(child, "RefToMessageId", false);
					j(2, "\tMessageId: " + messageId + ", Timestamp: " + timestamp);
					if (!JqY.bL(refToMessageId)) {
						j(2, "\tRefToMessageId: " + refToMessageId);
					}
				}
				else if (child.F("Error")) {
					// hjq gathers bits across children with OR: 8 for Error, 1 for PullRequest, 4
					// for Receipt, so an Error followed by a Receipt leaves 12.
					this.hjq |= 8;
					hasError = true;
					j(2, "Found Error element.");
					JeJ error = this.lc(child);
					error.S(refToMessageId);
					// The refToMessageInError attribute is optional and is passed to S after the
					// MessageInfo value, so when present it comes second.
					string refToMessageInError = this.k(child, "refToMessageInError", false);
					if (!JqY.bL(refToMessageInError)) {
						error.S(refToMessageInError);
					}
					this.hiy.Add(error);
					error.H(false);
					j(2, "\t@errorCode: " + error.Y() + ", @severity: " + lz(error.R()) + ", Description: " + error.D());
				}
				else if (child.F("PullRequest")) {
					this.hjq |= 1;
					hasPullRequest = true;
					this.w(document, child);
				}
				else if (child.F("Receipt")) {
					// receiptCount gives each Receipt its 1-based position, so the second Receipt
					// is passed 2.
					receiptCount++;
					this.hjq |= 4;
					receipt = this.cW(document, child, messageIndex, receiptCount);
				} else  {
					j(2, "Unknown element " + child.L());
				}
			}
			// Only one target gets the id and timestamp, with precedence Error, then PullRequest,
			// then Receipt; a signal with both an Error and a Receipt fills tw/tG and skips
			// receipt.B.
			if (hasError) {
				this.tw = messageId;
				this.tG = timestamp;
			}
			else if (hasPullRequest) {
				this.hio = messageId;
				this.hip = timestamp;
			}
			else if (receipt != null) {
				this.tt = messageId;
				this.tx = timestamp;
				// receipt holds the last Receipt child when several are present.
				receipt.B(refToMessageId);
			}
		}
		/// <summary>
		/// Resets the per-message string fields to "" and empties the hxw, hiv, hiw and hix
		/// collections; hjq, hiy and the tw/tt/hio fields are left unchanged.
		/// </summary>
		private void BQ() {
			this.hil = "";
			this.e = "";
			this.f = "";
			this.him = "";
			this.hxw.M();
			this.hiv.M();
			this.tU = "";
			this.to = "";
			this.tJ = "";
			this.ts = "";
			this.td = "";
			this.tr = "";
			this.tC = "";
			this.hiw.Clear();
			this.hix.Clear();
		}
		/// <summary>
		/// Captures this, target and content in a giL machine, sets its state to -1 (not started),
		/// starts it and returns the builder's task; the work runs in giL.MoveNext.
		/// </summary>
		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giL))]
		private System.Threading.Tasks.Task L(string target, string content) {
			JJw.giL machine = new JJw.giL();
			machine.a = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.k = this;
			machine.Y = target;
			machine.R = content;
			machine.v = -1;
			machine.a.Start<JJw.giL>(ref machine);
			return machine.a.Task;
		}
		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.giS))]
		private System.Threading.Tasks.Task<string> lX(string source) {
			JJw.giS machine = new JJw.giS();
			machine.I = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
			machine.A = this;
			machine.Y = source;
			machine.s = -1;
			machine.I.Start<JJw.giS>(ref machine);
			return machine.I.Task;
		}
		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gia))]
		private System.Threading.Tasks.Task<string> lt(string messageId) {
			JJw.gia machine = new JJw.gia();
			machine.h = System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string>.Create();
			machine.B = this;
			machine.s = messageId;
			machine.e = -1;
			machine.h.Start<JJw.gia>(ref machine);
			return machine.h.Task;
		}
		/// <summary>
		/// After a successful verification gWm calls this with tH; the file name is the id plus
		/// ".msg", e.g. "abc" gives "abc.msg".
		/// </summary>
		private void lH(string messageId) {
			string fileName = messageId + ".msg";
			// When JqY.bL reports hic, nothing is done.
			if (JqY.bL(this.hic)) {
			}
			else  {
				Jox directory = new Jox(this.hic);
				// A missing directory or file returns quietly, so only an existing file reaches
				// file.M().
				if (!directory.fh()) {
					return;
				}
				Jox file = new Jox(directory.fv(), fileName);
				if (!file.fr()) {
					return;
				}
				file.M();
			}
		}
		protected internal void Bn() {
			// Walks backwards so RemoveAt does not shift entries still to be visited; only errors
			// whose n() is true remain.
			for (int index = this.hiy.Count - 1; index >= 0; index--) {
				if (!((JeJ)this.hiy[index]).n()) {
					this.hiy.RemoveAt(index);
				}
			}
		}
		[System.Runtime.CompilerServices.AsyncStateMachine(typeof(JJw.gib))]
		protected internal System.Threading.Tasks.Task lD(string receipt) {
			JJw.gib machine = new JJw.gib();
			machine.O = System.Runtime.CompilerServices.AsyncTaskMethodBuilder.Create();
			machine.v = this;
			machine.A = receipt;
			machine.s = -1;
			machine.O.Start<JJw.gib>(ref machine);
			return machine.O.Task;
		}
		/// <summary>
		/// Level 0 is ERROR, 1 INFO, 2 DEBUG; a message passes only when its level is at most cG(),
		/// so with cG() at 1 DEBUG lines are dropped.
		/// </summary>
		protected internal void j(int level, string message) {
			if (level > this.cG()) {
				return;
			}
			// The ".log" write needs both wA() non-null and hjt.pv("log"); bc is called either
			// way.
			if (this.wA() != null && this.hjt.pv("log")) {
				this.hjg.M(".log", "[" + lM(level) + "]" + message + "\r\n");
			}
			this.bc(lM(level), "[" + this.v + "]" + message);
		}
		/// <summary>
		/// Returns the text of the named child from fT, or "" when an optional child is missing.
		/// </summary>
		protected internal string M(oJ parent, string name, bool required) {
			oJ element = this.B(parent, name, required);
			return element != null ? element.fT() : "";
		}
		/// <summary>
		/// A missing required child throws Jqo 1201; a missing optional one returns null, which
		/// callers must handle.
		/// </summary>
		protected internal oJ B(oJ parent, string name, bool required) {
			oJ element = parent.BB(name);
			if (element == null && required) {
				throw new Jqo(1201, "The " + name + " element is REQUIRED.");
			}
			return element;
		}
		/// <summary>
		/// Scans gir in order and stops at the first attribute whose H matches, so a duplicate name
		/// yields the first value.
		/// </summary>
		protected internal string k(oJ element, string name, bool required) {
			qv attribute = null;
			for (int index = 0; index < element.gir.Count; index++) {
				if (((qv)element.gir[index]).H(name)) {
					attribute = (qv)element.gir[index];
					break;
				}
			}
			if (attribute == null && required) {
				throw new Jqo(1201, "The " + name + " attribute is REQUIRED.");
			}
			return attribute != null ? attribute.n() : "";
		}
		public static string lM(int level) {
			switch (level) {
			case 2:
				return "DEBUG";
			case 1:
				return "INFO";
			case 0:
				return "ERROR";
			default:
				return "";
			}
		}
		/// <summary>
		/// Only "failure" maps to 1; "warning" and any other text map to 0, so unknown severities
		/// are treated as warnings; lz turns 0 and 1 back into text.
		/// </summary>
		public static int lP(string severity) {
			if (Jwq.g(severity, "warning")) {
				return 0;
			}
			else if (Jwq.g(severity, "failure")) {
				return 1;
			}
			else  {
				return 0;
			}
		}
		public static string lz(int severity) {
			switch (severity) {
			case 0:
				return "WARNING";
			case 1:
				return "FAILURE";
			}
			return "";
		}
		/// <summary>
		/// Builds a line from values up to CR, LF or a negative value (end of input); the
		/// terminator is not included. After CR one more value is read and dropped, so "ab\r\ncd"
		/// returns "ab" and leaves the reader at 'c'.
		/// </summary>
		protected internal static string Ob(JaJ reader) {
			StringBuilder line = new StringBuilder();
			for (int value = reader.Ql(); value >= 0; value = reader.Ql()) {
				if (value == 13) {
					reader.Ql();
					break;
				}
				if (value == 10) {
					break;
				}
				line.Append((char)value);
			}
			return line.ToString();
		}
		/// <summary>
		/// Does nothing here; j always calls it, so a subclass override receives every message that
		/// passes the level filter.
		/// </summary>
		public virtual void bc(string level, string message) {
		}
		public void bc(string level, byte[] data) {
			// Byte data is logged only when hkh is set, converted to text with JqY.Uh.
			if (this.hkh) {
				this.bc(level, JqY.Uh(data));
			}
		}
		public virtual void cQ(string first, string second, string third, string fourth) {
			this.hjt.L(this.Gl());
		}
		public virtual void cK(string first, string second, string third, byte[] data) {
			this.hjt.gk(this.wJ());
		}
		public virtual void cI(string first, string[] names, string third, bool[] flags) {
		}
		public void Ov(string value) {
			this.y = value;
		}
		public string BT() {
			return this.y;
		}
		public void Ol(string value) {
			this.hij = value;
		}
		public string Bf() {
			return this.hij;
		}
		public void OO(string value) {
			this.hjg.j(value);
		}
		public string Bh() {
			return this.hjg.M();
		}
		public string Bs() {
			return this.hjg.F();
		}
		/// <summary>
		/// Writes the value for the given name into target with mQ and returns true; an
		/// unrecognised name, or an id that JqY.bL rejects, returns false.
		/// </summary>
		public virtual bool bs(JaP target, string name) {
			if (JqY.KQ(name, "AS4From")) {
				// Uses the first hxw entry with every ':' replaced by '_', e.g. "a:b:c" becomes
				// "a_b_c"; with no entries JMa.n() supplies the value.
				if (this.hxw.j() > 0) {
					string from = this.hxw.C(0);
					from = from.Replace(":", "_");
					target.mQ(from);
				}
				else  {
					target.mQ(JMa.n());
				}
				return true;
			}
			string id = null;
			if (JqY.KQ(name, "MessageId")) {
				// The id is produced with Bi once and kept in hil, so later lookups return the
				// same id until BQ clears it.
				if (JqY.bL(this.hil)) {
					this.hil = this.Bi();
				}
				id = this.hil;
			}
			if (JqY.KQ(name, "receiptMessageId")) {
				id = this.tt;
			}
			if (JqY.bL(id)) {
				return false;
			}
			// Drops one leading '<' and one trailing '>': for the 7-character "<abc@x>" start is 1
			// and end is 6 before UO, JPa.Id and the surrounding braces.
			int start = 0;
			if (id.Length > 0 && id[0] == '<') {
				start++;
			}
			int end = id.Length;
			if (id[end - 1] == '>') {
				end--;
			}
			id = JqY.UO(id, start, end);
			target.mQ("{" + JPa.Id(id) + "}");
			return true;
		}
		public string Bp() {
			return this.x;
		}
		public void On(string value) {
			this.x = value;
		}
		public string BR() {
			return this.hio;
		}
		public bool Bl() {
			return this.hid;
		}
		public void OS(bool value) {
			this.hid = value;
		}
		public string BV() {
			return this.r;
		}
		public override int cG() {
			return this.hjh;
		}
		/// <summary>
		/// Rejects anything outside 0 to 2 with Jqo 1223 before storing it, and passes the level to
		/// hjt only when wx() is non-null.
		/// </summary>
		public override void cl(int level) {
			if (level < 0 || level > 2) {
				throw new Jqo(1223, "Only 0, 1 or 2 is valid for log level.");
			}
			this.hjh = level;
			if (this.wx() != null) {
				this.hjt.pi(level);
			}
		}
		public void OI(bool value) {
			this.Q = value;
		}
		public void OK(bool value) {
			this.hjn = value;
		}
		public void OW(string value) {
			this.tB = value;
		}
		public string Bu() {
			return this.tB;
		}
		public void Og(int value) {
			this.hjo = value;
		}
		public int BA() {
			return this.hjo;
		}
		public void Oy(string value) {
			this.tk = value;
		}
		public string Bx() {
			return this.tk;
		}
		public bool Bc() {
			return this.hjp;
		}
		public void Or(bool value) {
			this.hjp = value;
		}
		/// <summary>
		/// Forwards the request to the base class U.
		/// </summary>
		private System.Threading.Tasks.Task<string> OU(Jqu request) => base.U(request);
		/// <summary>
		/// Runs Km synchronously in its single MoveNext pass; an exception faults the task,
		/// otherwise it completes. The state ends at -2 either way.
		/// </summary>
		private sealed class gWW : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int n;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder v;
			public JJw hkk;
			public gWW() {
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				try {
					hkk.Km();
				} catch (System.Exception ex) {
					n = -2;
					this.v.SetException(ex);
					return;
				}
				n = -2;
				this.v.SetResult();
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
		}
		/// <summary>
		/// Awaits a.t(v, t, ""). State 0 means suspended with the awaiter stored in pendingAwaiter;
		/// on resume it is cleared and GetResult rethrows any failure into the task.
		/// </summary>
		private sealed class gWi : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int f;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder hkl;
			public string v;
			public string t;
			public JJw a;
			private System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
			public gWi() {
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int state = f;
				try {
					System.Runtime.CompilerServices.TaskAwaiter awaiter;
					if (state != 0) {
						awaiter = a.t(this.v, this.t, "").GetAwaiter();
						if (!awaiter.IsCompleted) {
							f = state = 0;
							this.pendingAwaiter = awaiter;
							JJw.gWi machine = this;
							hkl.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, JJw.gWi>(ref awaiter, ref machine);
							return;
						}
					}
					else  {
						awaiter = this.pendingAwaiter;
						this.pendingAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						f = state = -1;
					}
					awaiter.GetResult();
				} catch (System.Exception ex) {
					f = -2;
					hkl.SetException(ex);
					return;
				}
				f = -2;
				hkl.SetResult();
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
		}
		/// <summary>
		/// Runs receipt creation only while NFd is below 3.
		/// </summary>
		private sealed class gWt : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int G;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder v;
			public string hkm;
			public string t;
			public string x;
			public JJw a;
			private System.Runtime.CompilerServices.TaskAwaiter pendingAwaiter;
			public gWt() {
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int state = G;
				try {
					System.Runtime.CompilerServices.TaskAwaiter awaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
					bool creating = true;
					if (state == 0) {
						awaiter = this.pendingAwaiter;
						this.pendingAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
						G = state = -1;
					}
					else if (a.NFd < 3) {
						// NFd is set to 3 only after H completes without throwing, so a failed
						// attempt leaves it below 3 and a later run tries again.
						a.j(1, "Creating receipt.");
						awaiter = a.H(this.hkm, this.t, this.x).GetAwaiter();
						if (!awaiter.IsCompleted) {
							G = state = 0;
							this.pendingAwaiter = awaiter;
							JJw.gWt machine = this;
							v.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, JJw.gWt>(ref awaiter, ref machine);
							return;
						}
					}
					else  {
						a.j(2, "The receipt is already created and will not be re-created.");
						creating = false;
					}
					if (creating) {
						awaiter.GetResult();
						a.NFd = 3;
						a.j(1, "Finished creating receipt.");
					}
				} catch (System.Exception ex) {
					G = -2;
					v.SetException(ex);
					return;
				}
				G = -2;
				v.SetResult();
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
		}
		/// <summary>
		/// Checks a received receipt (I) against the original message. States: -1 running, 0
		/// waiting for the lookup, 1 to 3 waiting for the lookup, receipt and original parses, -2
		/// finished. Each phase method returns true when it has suspended.
		/// </summary>
		private sealed class gWm : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int a;
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder k;
			public JeM I;
			public JJw b;
			private oB receiptDocument;
			private oB originalDocument;
			private string refToMessageId;
			private oB lookupDocument;
			private string userMessagePath;
			private string lookupResult;
			private oJ userMessage;
			private oJ nonRepudiation;
			private oJ signedInfo;
			private int referenceIndex;
			private oJ reference;
			private string referenceUri;
			private bool referenceFound;
			private int partIndex;
			private oJ partInfo;
			private oJ partReference;
			private string partUri;
			private oJ originalUserMessage;
			private string receiptUserMessage;
			private string originalUserMessageText;
			private string originalCanonical;
			private System.Runtime.CompilerServices.TaskAwaiter<string> lookupAwaiter;
			private System.Runtime.CompilerServices.TaskAwaiter parseAwaiter;
			public gWm() {
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.MoveNext() {
				int state = a;
				try {
					bool suspended;
					// On resume the stored awaiter for the state is taken back, the state is reset
					// to -1, and the phase that follows that await continues.
					switch (state) {
					case 0:
						suspended = this.AfterLookup(this.ResumeLookup());
						break;
					case 1:
						suspended = this.AfterLookupParsed(this.ResumeParse());
						break;
					case 2:
						suspended = this.AfterReceiptParsed(this.ResumeParse());
						break;
					case 3:
						suspended = this.AfterOriginalParsed(this.ResumeParse());
						break;
					default:
						suspended = this.Begin();
						break;
					}
					if (suspended) {
						return;
					}
				} catch (System.Exception ex) {
					a = -2;
					k.SetException(ex);
					return;
				}
				a = -2;
				k.SetResult();
			}
			/// <summary>
			/// Empty receipt content (I.n()) finishes without any check; an empty RefToMessageId
			/// calls la(1214) and throws Jqo 1214.
			/// </summary>
			private bool Begin() {
				if (JqY.bL(this.I.n())) {
					return false;
				}
				if (JqY.bL(this.I.S())) {
					b.la(1214);
					throw new Jqo(1214, "RefToMessageId of the receipt is empty.");
				}
				// The original is looked up through lt only when tH or tp is missing and hic is
				// set; with hic empty, CheckOriginal throws unless both are already set.
				if (JqY.bL(b.tH) || JqY.bL(b.tp)) {
					if (!JqY.bL(this.b.hic)) {
						this.refToMessageId = this.I.S();
						if (!JqY.bL(this.refToMessageId)) {
							System.Runtime.CompilerServices.TaskAwaiter<string> awaiter = b.lt(this.refToMessageId).GetAwaiter();
							if (!awaiter.IsCompleted) {
								a = 0;
								this.lookupAwaiter = awaiter;
								JJw.gWm machine = this;
								this.k.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter<string>, JJw.gWm>(ref awaiter, ref machine);
								return true;
							}
							return this.AfterLookup(awaiter);
						}
						this.refToMessageId = null;
					}
					this.CheckOriginal();
				}
				return this.VerifyReceipt();
			}
			/// <summary>
			/// A lookup that returns nothing is fatal (1214). Otherwise the text goes into tp and
			/// is parsed into a separate document to read the UserMessage MessageId in the ebMS 3.0
			/// core namespace.
			/// </summary>
			private bool AfterLookup(System.Runtime.CompilerServices.TaskAwaiter<string> awaiter) {
				this.lookupResult = awaiter.GetResult();
				b.tp = this.lookupResult;
				this.lookupResult = null;
				if (JqY.bL(this.b.tp)) {
					b.j(0, "Original message was not found in the AsyncReceiptInfoDir: " + b.Gk());
					b.la(1214);
					throw new Jqo(1214, "Original message was not found in the AsyncReceiptInfoDir.");
				}
				this.lookupDocument = new oB(null, new object());
				this.lookupDocument.ik(true);
				System.Runtime.CompilerServices.TaskAwaiter parse = this.lookupDocument.ij(b.tp).GetAwaiter();
				if (!parse.IsCompleted) {
					return this.Suspend(1, parse);
				}
				return this.AfterLookupParsed(parse);
			}
			private bool AfterLookupParsed(System.Runtime.CompilerServices.TaskAwaiter awaiter) {
				awaiter.GetResult();
				this.userMessagePath = "/Envelope/Header/Messaging/UserMessage";
				// If the lookup document has no UserMessage, tH keeps its earlier value and
				// CheckOriginal rejects it if it is still empty.
				if (this.lookupDocument.iz(this.userMessagePath)) {
					this.userMessage = this.lookupDocument.Bt(this.userMessagePath);
					b.tH = JMa.j(this.userMessage, "MessageId", "http://docs.oasis-open.org/ebxml-msg/ebms/v3.0/ns/core/200704/");
					this.userMessage = null;
				}
				this.lookupDocument = null;
				this.userMessagePath = null;
				this.refToMessageId = null;
				this.CheckOriginal();
				return this.VerifyReceipt();
			}
			private void CheckOriginal() {
				if (JqY.bL(b.tH) || JqY.bL(b.tp)) {
					b.la(1214);
					throw new Jqo(1214, "OriginalSOAPMessage is empty.");
				}
			}
			private bool VerifyReceipt() {
				// The original id must equal the receipt's RefToMessageId exactly; Equals is
				// ordinal and case-sensitive.
				if (!b.tH.Equals(this.I.S())) {
					b.la(1214);
					throw new Jqo(1214, "The message Id in the receipt does not match the original message Id.");
				}
				// The receipt and the original are parsed one after the other, states 2 and 3,
				// with the same b and b.biz arguments.
				this.receiptDocument = new oB(b, b.biz);
				this.receiptDocument.ik(true);
				System.Runtime.CompilerServices.TaskAwaiter parse = this.receiptDocument.ij(this.I.n()).GetAwaiter();
				if (!parse.IsCompleted) {
					return this.Suspend(2, parse);
				}
				return this.AfterReceiptParsed(parse);
			}
			private bool AfterReceiptParsed(System.Runtime.CompilerServices.TaskAwaiter awaiter) {
				awaiter.GetResult();
				this.originalDocument = new oB(b, b.biz);
				this.originalDocument.ik(true);
				System.Runtime.CompilerServices.TaskAwaiter parse = this.originalDocument.ij(b.tp).GetAwaiter();
				if (!parse.IsCompleted) {
					return this.Suspend(3, parse);
				}
				return this.AfterOriginalParsed(parse);
			}
			private bool AfterOriginalParsed(System.Runtime.CompilerServices.TaskAwaiter awaiter) {
				awaiter.GetResult();
				// Signed receipt: each Reference in the original's SignedInfo needs a
				// MessagePartNRInformation with the same URI and an equal DigestValue. For
				// example, with references "#a" and "#b", both must appear in the receipt; receipt
				// parts not in SignedInfo are not checked.
				if (this.receiptDocument.iz("/Receipt/NonRepudiationInformation")) {
					this.nonRepudiation = this.receiptDocument.Bt("/Receipt/NonRepudiationInformation");
					this.signedInfo = this.originalDocument.Bt("/Envelope/Header/Security/Signature/SignedInfo");
					if (this.signedInfo == null) {
						b.la(1214);
						throw new Jqo(1214, "The original message was not signed, but the receipt is signed.");
					}
					this.referenceIndex = 0;
					for (; this.referenceIndex < this.signedInfo.fJ(); this.reference = null, this.referenceIndex++) {
						this.reference = this.signedInfo.Bl(this.referenceIndex);
						if (this.reference.F("Reference")) {
							this.referenceUri = b.k(this.reference, "URI", true);
							this.referenceFound = false;
							this.partIndex = 0;
							for (; this.partIndex < this.nonRepudiation.fJ(); this.partInfo = null, this.partIndex++) {
								this.partInfo = this.nonRepudiation.Bl(this.partIndex);
								if (this.partInfo.F("MessagePartNRInformation")) {
									this.partReference = b.B(this.partInfo, "Reference", true);
									this.partUri = b.k(this.partReference, "URI", true);
									if (this.referenceUri.Equals(this.partUri)) {
										this.referenceFound = true;
										if (!b.M(this.reference, "DigestValue", true).Equals(b.M(this.partReference, "DigestValue", true))) {
											b.la(1214);
											throw new Jqo(1214, "Receipt digest does not match (part " + this.referenceUri + ").");
										}
									}
									this.partReference = null;
									this.partUri = null;
								}
							}
							if (!this.referenceFound) {
								b.la(1214);
								throw new Jqo(1214, "Receipt digest does not match (part " + this.referenceUri + ").");
							}
							this.referenceUri = null;
						}
					}
					this.nonRepudiation = null;
					this.signedInfo = null;
				}
				else  {
					// Unsigned receipt: the UserMessage is accepted if any of these matches, tried
					// in order: the original's exact text, that text with CRLF turned into LF, the
					// JMa.n exclusive-canonicalized original, the JMa.M forms of both, or JMa.k.
					// Only when all fail is 1214 thrown.
					this.originalUserMessage = b.B(this.originalDocument.Bt("/Envelope/Header/Messaging"), "UserMessage", true);
					this.receiptUserMessage = JMa.n(this.I.n(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
					this.originalUserMessageText = this.originalDocument.D(this.originalUserMessage.k(), this.originalUserMessage.P());
					if (!this.receiptUserMessage.Equals(this.originalUserMessageText) && !this.receiptUserMessage.Equals(this.originalUserMessageText.Replace("\r\n", "\n"))) {
						this.originalCanonical = JMa.n(b.tp, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "");
						if (!this.receiptUserMessage.Equals(this.originalCanonical)) {
							this.receiptUserMessage = JMa.M(this.I.n(), "/Receipt/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
							this.originalCanonical = JMa.M(b.tp, "/Envelope/Header/Messaging/UserMessage", "http://www.w3.org/2001/10/xml-exc-c14n#", "", false, false);
							if (!this.receiptUserMessage.Equals(this.originalCanonical)) {
								if (!JMa.k(this.originalCanonical, this.receiptUserMessage)) {
									b.la(1214);
									throw new Jqo(1214, "The UserMessage in the receipt does not match the original message.");
								}
							}
						}
						this.originalCanonical = null;
					}
					this.originalUserMessage = null;
					this.receiptUserMessage = null;
					this.originalUserMessageText = null;
				}
				// Reached only when every check passed; lH is then called with the original
				// message id.
				b.lH(b.tH);
				this.receiptDocument = null;
				this.originalDocument = null;
				return false;
			}
			/// <summary>
			/// Records the next state and awaiter, schedules MoveNext as the continuation, and
			/// returns true so the current MoveNext exits without completing the task.
			/// </summary>
			private bool Suspend(int state, System.Runtime.CompilerServices.TaskAwaiter awaiter) {
				a = state;
				this.parseAwaiter = awaiter;
				JJw.gWm machine = this;
				this.k.AwaitUnsafeOnCompleted<System.Runtime.CompilerServices.TaskAwaiter, JJw.gWm>(ref awaiter, ref machine);
				return true;
			}
			private System.Runtime.CompilerServices.TaskAwaiter<string> ResumeLookup() {
				System.Runtime.CompilerServices.TaskAwaiter<string> awaiter = this.lookupAwaiter;
				this.lookupAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter<string>);
				a = -1;
				return awaiter;
			}
			private System.Runtime.CompilerServices.TaskAwaiter ResumeParse() {
				System.Runtime.CompilerServices.TaskAwaiter awaiter = this.parseAwaiter;
				this.parseAwaiter = default(System.Runtime.CompilerServices.TaskAwaiter);
				a = -1;
				return awaiter;
			}
			void System.Runtime.CompilerServices.IAsyncStateMachine.SetStateMachine(System.Runtime.CompilerServices.IAsyncStateMachine stateMachine) {
			}
		}
		private sealed partial class gWZ : System.Runtime.CompilerServices.IAsyncStateMachine {
			public int Y;
			/// <summary>
			/// The builder yields the string result of this machine's task; s is the owning JJw.
			/// </summary>
			public System.Runtime.CompilerServices.AsyncTaskMethodBuilder<string> k;
			public Jqu hkw;
			public JJw s;
			private int R;
			private int G;
			private int X;
			private int B;
			private int a;
			private JeP d;
			private int m;
			private string hkx;
			private string P;
			private System.Runtime.CompilerServices.TaskAwaiter<string> hky;
			public gWZ() {
			}
		}
	}
}
